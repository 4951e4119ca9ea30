#pragma warning disable 1591
#region Using Directives
using System;
using System.Web;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.SessionState;
using System.Xml.XPath;
using HtmlAgilityPack;
using Esnek.DAL;
using SubSonic;
#endregion
namespace Esnek.BLL
{
	public partial class GenericHandler : IHttpHandler, IObjectHandler
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UnWrapZones(HttpContext context, NameValueCollection QueryString)
		{
			int i = 0;
			List<WTZ> wtzs = new List<WTZ>();
			while (QueryString[String.Concat("zone", i.ToString())] != null)
			{
				string param = (string)QueryString[String.Concat("param", i.ToString())];
				string[] paramValues = param.Split(',');
				string zoneKey = null;
				string width = null;
				string y = null;
				string height = null;
				string transparency = null;
				string cols = null;
				string rows = null;
				foreach (string paramValue in paramValues)
				{
					string[] parts = paramValue.Split('_');
					switch (parts[0])
					{
						case "x":
							zoneKey = parts[1];
							break;
						case "width":
							width = parts[1];
							break;
						case "y":
							y = parts[1];
							break;
						case "height":
							height = parts[1];
							break;
						case "transparency":
							transparency = parts[1];
							break;
						case "cols":
							cols = parts[1];
							break;
						case "rows":
							rows = parts[1];
							break;
					}
				}
				WTZ wtz = new WTZ();
				wtz.wt = (Zone)contentAccess.GetZone(zoneKey);
				wtz.y = y;
				wtz.height = height;
				wtz.transparency = transparency;
				wtz.cols = cols;
				wtz.width = width;
				wtz.rows = rows;
				wtzs.Add(wtz);
				i++;
			}

			Zone orgZone = (Zone)wtzs[0].wt;
			Zone parentZone = (Zone)contentAccess.GetZone(orgZone.OwnerID, false);

			for (i = 1; i < wtzs.Count; i++)
			{
				WTZ wtz = wtzs[i];
				((Zone)wtz.wt).OwnerID = parentZone.ID;
				contentAccess.UpdateZoneOwner(wtz.wt);
				if (i != 1)
				{
					string left = null;
					string top = null;
					contentAccess.SetZoneLocation((string)((Zone)wtzs[i - 1].wt).ID, 0, out left, out top);
					contentAccess.UpdateZoneSortNo(((Zone)wtz.wt).ID, Int32.Parse(top));
				}
				else
				{
					contentAccess.UpdateZoneSortNo(((Zone)wtz.wt).ID, orgZone.SortNo);
				}
			}

			contentAccess.DeleteZone2(((Zone)wtzs[0].wt).ID, false, false);

			for (i = 1; i < wtzs.Count; i++)
			{
				WTZ wtz = wtzs[i];
				Zone zone = (Zone)wtz.wt;
				bool yFound = false;
				bool heightFound = false;
				bool transparencyFound = false;
				bool colsFound = false;

				foreach (CssStyles cs in zone.CssStyles.Controls)
				{
					if (cs.StyleName == "y")
					{
						yFound = true;
						if (cs.StyleValue != wtz.y)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "y", wtz.y);
						}
					}
					else if (cs.StyleName == "height")
					{
						heightFound = true;
						if (cs.StyleValue != wtz.height)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "height", wtz.height);
						}
					}
					else if (cs.StyleName == "transparency")
					{
						transparencyFound = true;
						if (cs.StyleValue != wtz.transparency)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "transparency", wtz.transparency);
						}
					}
					else if (cs.StyleName == "cols")
					{
						colsFound = true;
						if (cs.StyleValue != wtz.cols)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "cols", wtz.cols);
						}
					}
					else if (cs.StyleName == "width" && wtz.width != string.Empty && wtz.width != "default")
					{
						contentAccess.RemoveControlFactoryProperty(cs.ID);
					}
					else if (cs.StyleName == "rows" && wtz.rows != string.Empty)
					{
						contentAccess.RemoveControlFactoryProperty(cs.ID);
					}
				}

				if (!yFound && wtz.y != "default")
				{
					contentAccess.AddCssStyle(wtz.wt, zone.CssStyles.ID, "y", wtz.y);
				}
				if (!heightFound && wtz.height != "default")
				{
					contentAccess.AddCssStyle(wtz.wt, zone.CssStyles.ID, "height", wtz.height);
				}
				if (!transparencyFound && wtz.transparency != "default")
				{
					contentAccess.AddCssStyle(wtz.wt, zone.CssStyles.ID, "transparency", wtz.transparency);
				}
				if (!colsFound && wtz.cols != "default")
				{
					contentAccess.AddCssStyle(wtz.wt, zone.CssStyles.ID, "cols", wtz.cols);
				}

				if (zone.Width.Value != wtz.width && wtz.width != "default" && wtz.width != string.Empty)
				{
					contentAccess.UpdateObjectProperty(zone.ID, "width", String.Concat("width:", wtz.width), ObjectTypes.Zone);
				}

				if (zone.RowsProperty.Value != wtz.rows && wtz.rows != string.Empty)
				{
					try
					{
						contentAccess.UpdateObjectProperty(zone.ID, "rows", String.Concat("rows:", wtz.rows), ObjectTypes.Zone);
					}
					catch
					{
						if (!contentAccess.ObjectPropertyExists(zone.ID, "rows", ObjectTypes.Zone))
						{
							contentAccess.InsertObjectProperty(zone.ID, "rows", String.Concat("rows:", wtz.rows), ObjectTypes.Zone, "Zone", zone.PageID, zone.ID);
						}
					}
				}
			}
		}
	}
}
