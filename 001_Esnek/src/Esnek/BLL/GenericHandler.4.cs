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
				wtz.wt = (Zone)ft.GetZone(zoneKey);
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
			Zone parentZone = (Zone)ft.LoadZone(orgZone.ParentKey, false);

			for (i = 1; i < wtzs.Count; i++)
			{
				WTZ wtz = wtzs[i];
				((Zone)wtz.wt).ParentKey = parentZone.Key;
				ft.UpdateZone(wtz.wt);
				if (i != 1)
				{
					string left = null;
					string top = null;
					ft.SetZoneLocation((string)((Zone)wtzs[i - 1].wt).Key, 0, out left, out top);
					ft.SetZoneTop(((Zone)wtz.wt).Key, Int32.Parse(top));
				}
				else
				{
					ft.SetZoneTop(((Zone)wtz.wt).Key, orgZone.Top);
				}
			}

			ft.CreateZone(((Zone)wtzs[0].wt).Key, false, false);

			for (i = 1; i < wtzs.Count; i++)
			{
				WTZ wtz = wtzs[i];
				Zone zone = (Zone)wtz.wt;
				bool yFound = false;
				bool heightFound = false;
				bool transparencyFound = false;
				bool colsFound = false;

				foreach (CssStyles cs in zone.StyleSheet.Styles)
				{
					if (cs.Name == "y")
					{
						yFound = true;
						if (cs.Value != wtz.y)
						{
							ft.UpdateStyle(cs.Key, "y", wtz.y);
						}
					}
					else if (cs.Name == "height")
					{
						heightFound = true;
						if (cs.Value != wtz.height)
						{
							ft.UpdateStyle(cs.Key, "height", wtz.height);
						}
					}
					else if (cs.Name == "transparency")
					{
						transparencyFound = true;
						if (cs.Value != wtz.transparency)
						{
							ft.UpdateStyle(cs.Key, "transparency", wtz.transparency);
						}
					}
					else if (cs.Name == "cols")
					{
						colsFound = true;
						if (cs.Value != wtz.cols)
						{
							ft.UpdateStyle(cs.Key, "cols", wtz.cols);
						}
					}
					else if (cs.Name == "width" && wtz.width != string.Empty && wtz.width != "default")
					{
						ft.DeleteStyle(cs.Key);
					}
					else if (cs.Name == "rows" && wtz.rows != string.Empty)
					{
						ft.DeleteStyle(cs.Key);
					}
				}

				if (!yFound && wtz.y != "default")
				{
					ft.AddStyle(wtz.wt, zone.StyleSheet.Key, "y", wtz.y);
				}
				if (!heightFound && wtz.height != "default")
				{
					ft.AddStyle(wtz.wt, zone.StyleSheet.Key, "height", wtz.height);
				}
				if (!transparencyFound && wtz.transparency != "default")
				{
					ft.AddStyle(wtz.wt, zone.StyleSheet.Key, "transparency", wtz.transparency);
				}
				if (!colsFound && wtz.cols != "default")
				{
					ft.AddStyle(wtz.wt, zone.StyleSheet.Key, "cols", wtz.cols);
				}

				if (zone.WidthProperty.Value != wtz.width && wtz.width != "default" && wtz.width != string.Empty)
				{
					ft.UpdateProperty(zone.Key, "width", String.Concat("width:", wtz.width), ObjectTypes.Zone);
				}

				if (zone.RowsProperty.Value != wtz.rows && wtz.rows != string.Empty)
				{
					try
					{
						ft.UpdateProperty(zone.Key, "rows", String.Concat("rows:", wtz.rows), ObjectTypes.Zone);
					}
					catch
					{
						if (!ft.PropertyExists(zone.Key, "rows", ObjectTypes.Zone))
						{
							ft.AddProperty(zone.Key, "rows", String.Concat("rows:", wtz.rows), ObjectTypes.Zone, "Zone", zone.PageKey, zone.Key);
						}
					}
				}
			}
		}
	}
}
