/*
 * Splits a zone apart from a request: numbered query-string pairs zone0/param0, zone1/param1 and
 * so on are parsed into one item per index. Item 0 is the zone to remove, and the remaining items
 * are the zones to lift out. Those zones move to the removed zone's owner and receive sort numbers
 * in order, and then the first zone is deleted. Finally, each moved zone's y, height, transparency
 * and cols styles and its width and rows properties are brought in line with the parsed values.
 * All reads and writes go through the shared contentAccess object.
 */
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
			// The loop stops at the first index whose zoneN key is absent. Only the presence of
			// zoneN is checked; the zone itself is looked up from the x token in paramN.
			int i = 0;
			List<UnwrapZoneItem> items = new List<UnwrapZoneItem>();
			while (QueryString[String.Concat("zone", i.ToString())] != null)
			{
				string param = QueryString[String.Concat("param", i.ToString())];
				// paramN must be present for each sent zoneN and holds comma-separated name_value
				// tokens. For example, x_12,width_300,y_5 gives zoneKey 12, width 300 and y 5, and
				// leaves the other fields null.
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
					// Only the text between the first and second underscore is kept, so each token
					// needs an underscore. Unknown names are ignored.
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
				UnwrapZoneItem item = new UnwrapZoneItem();
				item.Zone = contentAccess.GetZone(zoneKey);
				item.y = y;
				item.height = height;
				item.transparency = transparency;
				item.cols = cols;
				item.width = width;
				item.rows = rows;
				items.Add(item);
				i++;
			}

			// Item 0 is the zone being unwrapped, so at least zone0 must be sent. Its owner
			// becomes the new owner of every other item.
			Zone orgZone = items[0].Zone;
			Zone parentZone = contentAccess.GetZone(orgZone.OwnerID, false);

			for (i = 1; i < items.Count; i++)
			{
				UnwrapZoneItem item = items[i];
				item.Zone.OwnerID = parentZone.ID;
				contentAccess.UpdateZoneOwner(item.Zone);
				// The first moved zone takes over the removed zone's sort number. Each later zone
				// is sorted by the top value that SetZoneLocation reports for the zone before it,
				// and that value must parse as an integer.
				if (i != 1)
				{
					string left = null;
					string top = null;
					contentAccess.SetZoneLocation(items[i - 1].Zone.ID, 0, out left, out top);
					contentAccess.UpdateZoneSortNo(item.Zone.ID, Int32.Parse(top));
				}
				else
				{
					contentAccess.UpdateZoneSortNo(item.Zone.ID, orgZone.SortNo);
				}
			}

			// The original zone is deleted only after the other zones have been moved to its
			// parent.
			contentAccess.DeleteZone2(items[0].Zone.ID, false, false);

			for (i = 1; i < items.Count; i++)
			{
				UnwrapZoneItem item = items[i];
				Zone zone = item.Zone;
				bool yFound = false;
				bool heightFound = false;
				bool transparencyFound = false;
				bool colsFound = false;

				// Existing style rows are rewritten only when their value differs. The flags
				// record which of the four styles already exist, so that missing ones can be added
				// below.
				foreach (CssStyles cs in zone.CssStyles.Controls)
				{
					if (cs.StyleName == "y")
					{
						yFound = true;
						if (cs.StyleValue != item.y)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "y", item.y);
						}
					}
					else if (cs.StyleName == "height")
					{
						heightFound = true;
						if (cs.StyleValue != item.height)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "height", item.height);
						}
					}
					else if (cs.StyleName == "transparency")
					{
						transparencyFound = true;
						if (cs.StyleValue != item.transparency)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "transparency", item.transparency);
						}
					}
					else if (cs.StyleName == "cols")
					{
						colsFound = true;
						if (cs.StyleValue != item.cols)
						{
							contentAccess.UpdateControlFactoryProperty(cs.ID, "cols", item.cols);
						}
					}
					else if (cs.StyleName == "width" && item.width != string.Empty && item.width != "default")
					{
						contentAccess.RemoveControlFactoryProperty(cs.ID);
					}
					else if (cs.StyleName == "rows" && item.rows != string.Empty)
					{
						contentAccess.RemoveControlFactoryProperty(cs.ID);
					}
				}

				// A missing style is created unless the request sent the literal value default.
				if (!yFound && item.y != "default")
				{
					contentAccess.AddCssStyle(item.Zone, zone.CssStyles.ID, "y", item.y);
				}
				if (!heightFound && item.height != "default")
				{
					contentAccess.AddCssStyle(item.Zone, zone.CssStyles.ID, "height", item.height);
				}
				if (!transparencyFound && item.transparency != "default")
				{
					contentAccess.AddCssStyle(item.Zone, zone.CssStyles.ID, "transparency", item.transparency);
				}
				if (!colsFound && item.cols != "default")
				{
					contentAccess.AddCssStyle(item.Zone, zone.CssStyles.ID, "cols", item.cols);
				}

				// Width is updated only when it differs from the stored value and is neither empty
				// nor default. It is stored with a width: prefix, for example width:300.
				if (zone.Width.Value != item.width && item.width != "default" && item.width != string.Empty)
				{
					contentAccess.UpdateObjectProperty(zone.ID, "width", String.Concat("width:", item.width), ObjectTypes.Zone);
				}

				if (zone.RowsProperty.Value != item.rows && item.rows != string.Empty)
				{
					// If updating the rows property throws, the property is inserted instead, but
					// only when none exists yet; otherwise the failure is swallowed.
					try
					{
						contentAccess.UpdateObjectProperty(zone.ID, "rows", String.Concat("rows:", item.rows), ObjectTypes.Zone);
					}
					catch
					{
						if (!contentAccess.ObjectPropertyExists(zone.ID, "rows", ObjectTypes.Zone))
						{
							contentAccess.InsertObjectProperty(zone.ID, "rows", String.Concat("rows:", item.rows), ObjectTypes.Zone, "Zone", zone.PageID, zone.ID);
						}
					}
				}
			}
		}
	}
}
