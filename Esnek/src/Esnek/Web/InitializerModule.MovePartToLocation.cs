/*
 * Reads a stored location from a row of the table and, when apply is set, places a part relative
 * to a target part or inside a target zone, then writes the resulting location and details back
 * into the table. Two permission checks come first; a failed check adds a message to a list held
 * in the session and returns false. When the current user created the target zone, that zone is
 * split into new child zones so the user gets a zone of their own as the destination. The final
 * placement is done by dataAccess.SetPartLocation.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Caching;
using System.Collections.Generic;
using System.Collections.Specialized;
using Esnek.DAL;
using Esnek.BLL;
using HtmlAgilityPack;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Json;
namespace Esnek.Web
{
	public partial class InitializerModule : System.Web.IHttpModule
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool MovePartToLocation(ContentDataAccess dataAccess, DataTable table, ref string location, ref string reserved, ref string targetId, HttpRequest request, NameValueCollection form, bool apply)
		{
			// The filter must match at least one row, or indexing the empty result throws.
			DataRow row = (DataRow)((object[])SelectRows(table, StringTable.Get(173776)))[0];
			location = GetRowValue(row, StringTable.Get(173836)).ToString();
			// Without apply, only location is filled in and nothing is changed.
			if (!apply)
			{
				return true;
			}
			targetId = location;
			string details = string.Empty;
			int position = ParseInt(GetCollectionValue(form, StringTable.Get(173850)));
			string zoneId = string.Empty;
			// Position 2 means targetId already names a zone; for other values it names a part,
			// and that part's zone is looked up.
			bool newZone = position == 2;
			if (newZone)
			{
				zoneId = targetId;
			}
			else
			{
				Part targetPart = (Part)GetPart(dataAccess, targetId);
				zoneId = (string)GetPartZoneId(targetPart);
			}
			string user = (string)GetSessionValue(GetSession(GetCurrentContext()), StringTable.Get(173878));
			if (!HasPermission(ActionTypes.PartNew.ToString(), (UserProfile)GetSessionValue(GetSession(GetCurrentContext()), StringTable.Get(173900)), ObjectTypes.Part, user, zoneId))
			{
				((List<string>)GetSessionValue(GetSession(GetCurrentContext()), StringTable.Get(173932))).Add(StringTable.Get(173968));
				return false;
			}
			// This check blocks the move only when the user lacks role rights on the zone and the
			// table also has rows matching the second filter.
			if (!HasPermission(ActionTypes.ObjectRoles.ToString(), (UserProfile)GetSessionValue(GetSession(GetCurrentContext()), StringTable.Get(174068)), ObjectTypes.Zone, user, zoneId)
				&& ((Array)SelectRows(table, StringTable.Get(174100))).Length > 0)
			{
				((List<string>)GetSessionValue(GetSession(GetCurrentContext()), StringTable.Get(174168))).Add(StringTable.Get(174204));
				return false;
			}
			Zone zone = (Zone)GetZone(dataAccess, zoneId);
			// The zone is restructured only when its creator is the current user; otherwise the
			// target id and position pass through unchanged.
			if (AreEqual(user, GetZoneCreator(zone)))
			{
				if (newZone)
				{
					// The new child zone has Inheritance 0, is owned by the user, sits at position
					// 1 and becomes the target.
					Zone createdZone = new Zone();
					createdZone.Inheritance = new int?(0);
					SetZoneCreator(createdZone, user);
					SetParentId(createdZone, GetId(zone));
					SetPage(createdZone, GetPage(zone));
					SetCssStyle(createdZone, new CssStyle(StringTable.Get(174302)));
					SetTemplate(createdZone, GetTemplate(zone));
					SetPosition(createdZone, 1);
					SaveZone(dataAccess, createdZone);
					targetId = (string)GetId(createdZone);
				}
				else
				{
					List<Part> parts = dataAccess.GetPartBaseList((string)GetId(zone));
					// The comparison delegate is kept in a field, so it is created only once.
					if (partComparison == null)
					{
						partComparison = new Comparison<Part>(CompareParts);
					}
					parts.Sort(partComparison);
					List<Part> before = new List<Part>();
					List<Part> after = new List<Part>();
					List<Part> current = before;
					// With parts A, B, C and target B, position 0 gives before [A, B] and after
					// [C], and position 1 gives before [A] and after [B, C]. If no part matches
					// the target, every part stays in before.
					for (int i = 0; i < CountParts(parts); i++)
					{
						Part part = parts[i];
						if (!IsSameId(GetId(part), targetId))
						{
							current.Add(part);
							continue;
						}
						if (position == 0)
						{
							current.Add(part);
						}
						current = after;
						if (position == 1)
						{
							current.Add(part);
						}
					}
					if (CountParts(before) > 0)
					{
						// Parts before the split keep the original zone's inheritance, creator and
						// places.
						Zone firstZone = new Zone();
						firstZone.Inheritance = zone.Inheritance;
						SetZoneCreator(firstZone, GetZoneCreator(zone));
						SetParentId(firstZone, GetId(zone));
						SetPage(firstZone, GetPage(zone));
						SetCssStyle(firstZone, new CssStyle(StringTable.Get(174326)));
						SetTemplate(firstZone, GetTemplate(zone));
						SetPosition(firstZone, 1);
						SaveZone(dataAccess, firstZone);
						foreach (Part part in before)
						{
							MovePart(dataAccess, part, GetId(firstZone), GetPlace(part));
						}
					}
					// The user's zone goes between the other two, at position 2 when a before zone
					// exists.
					Zone middleZone = new Zone();
					middleZone.Inheritance = new int?(0);
					SetZoneCreator(middleZone, user);
					SetParentId(middleZone, GetId(zone));
					SetPage(middleZone, GetPage(zone));
					SetCssStyle(middleZone, new CssStyle(StringTable.Get(174350)));
					SetTemplate(middleZone, GetTemplate(zone));
					SetPosition(middleZone, CountParts(before) > 0 ? 2 : 1);
					SaveZone(dataAccess, middleZone);
					targetId = (string)GetId(middleZone);
					// Position 2 makes SetPartLocation place the part into the new zone itself.
					position = 2;
					if (CountParts(after) > 0)
					{
						Zone lastZone = new Zone();
						lastZone.Inheritance = zone.Inheritance;
						SetZoneCreator(lastZone, GetZoneCreator(zone));
						SetParentId(lastZone, GetId(zone));
						SetPage(lastZone, GetPage(zone));
						SetCssStyle(lastZone, new CssStyle(StringTable.Get(174374)));
						SetTemplate(lastZone, GetTemplate(zone));
						SetPosition(lastZone, CountParts(before) > 0 ? 3 : 2);
						SaveZone(dataAccess, lastZone);
						foreach (Part part in after)
						{
							// Places are renumbered from the split: with two parts before it, a
							// part at place 3 moves to place 1.
							MovePart(dataAccess, part, GetId(lastZone), GetPlace(part) - CountParts(before));
						}
					}
				}
			}
			// The new location and details come back through the out parameters.
			dataAccess.SetPartLocation(targetId, position, out location, out details);
			row = (DataRow)((object[])SelectRows(table, StringTable.Get(174398)))[0];
			SetRowValue(row, StringTable.Get(174458), location);
			DataRow[] rows = (DataRow[])SelectRows(table, StringTable.Get(174472));
			// With one matching row it receives the details; with several, the first one whose
			// field is DBNull; if none qualifies, the row selected above is reused.
			if (rows.Length == 1)
			{
				row = rows[0];
			}
			else
			{
				foreach (DataRow candidate in rows)
				{
					if (GetRowValue(candidate, StringTable.Get(174522)) == (object)DBNull.Value)
					{
						row = candidate;
						break;
					}
				}
			}
			// The details go into the row chosen above.
			SetRowValue(row, StringTable.Get(174540), details);
			return true;
		}
	}
}
