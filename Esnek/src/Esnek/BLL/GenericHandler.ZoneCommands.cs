using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using Esnek.DAL;

namespace Esnek.BLL
{
    /// <summary>
    /// The zone commands ProcessRequest dispatches to, and the row types WrapZones and UnWrapZones
    /// fill. Zones are named by the form's "zone_id" (the reference zone of a placement, as in
    /// NewHandler), pages by "page_id", and a placement by "location" as ZoneLocationOptions gives
    /// it (0 after, 1 before, 2 inside as the last child).
    /// </summary>
    public partial class GenericHandler
    {
        /// <summary>
        /// One zone of a wrap request and the styles asked for it.
        /// </summary>
        private class ZoneItem
        {
            public Zone Zone;
            public string Width;
            public string Height;
            public string Margin;
            public string Padding;
            public string CssClass;
            public string Skin;
        }

        /// <summary>
        /// One zone of an unwrap request and the styles asked for it.
        /// </summary>
        private class UnwrapZoneItem
        {
            public Zone Zone;
            public string y;
            public string height;
            public string transparency;
            public string cols;
            public string width;
            public string rows;
        }

        /// <summary>
        /// The wrap keys and their positions, built on the first wrap request.
        /// </summary>
        private static class Cache
        {
            public static Dictionary<string, int> ZoneKeys;
        }

        /// <summary>
        /// Writes the zone's HTML.
        /// </summary>
        public void GetZone(HttpContext context)
        {
            context.Response.Write(CommonMethods.GetZoneHtml(context.Request.Form["zone_id"], context.Request.Url));
        }

        /// <summary>
        /// Writes the address the site serves the page at: its path with ".aspx".
        /// </summary>
        public void GetPageUrl(HttpContext context)
        {
            context.Response.Write(contentAccess.GetPagePath(context.Request.Form["page_id"]) + ".aspx");
        }

        /// <summary>
        /// Adds an empty zone to the page at the location asked, next to or inside the reference
        /// zone, and writes the new zone's ID.
        /// </summary>
        public void AddZone(HttpContext context)
        {
            NameValueCollection form = context.Request.Form;
            string ownerID, sortNo;
            contentAccess.SetZoneLocation(form["zone_id"], Convert.ToInt32(form["location"]), out ownerID, out sortNo);

            Zone zone = new Zone();
            zone.Inheritance = 0;
            zone.PageID = form["page_id"];
            zone.OwnerID = ownerID;
            zone.SortNo = Convert.ToInt32(sortNo);
            context.Response.Write(contentAccess.AddZone(zone));
        }

        /// <summary>
        /// Pastes the zone on the user's clipboard at the location asked: a copied zone is copied
        /// there, a cut one moved. Writes "OK", or nothing when the clipboard holds no zone.
        /// </summary>
        public void PasteZone(HttpContext context)
        {
            NameValueCollection form = context.Request.Form;
            ClipboardOperationTypes operation;
            string zoneID = contentAccess.GetClipboardData(context.User.Identity.Name, ObjectTypes.Zone, out operation);
            if (string.IsNullOrEmpty(zoneID))
                return;

            Zone zone = contentAccess.GetZone(zoneID, true);
            string ownerID, sortNo;
            contentAccess.SetZoneLocation(form["zone_id"], Convert.ToInt32(form["location"]), out ownerID, out sortNo);

            if (operation == ClipboardOperationTypes.Copy)
            {
                Dictionary<string, string> inheritanceRoots = null;
                contentAccess.CopyZone2(zone, ownerID, sortNo, zone.ZoneContainerID, form["page_id"], true, ref inheritanceRoots);
            }
            else if (!contentAccess.MoveZone(zone, ownerID, sortNo, zone.ZoneContainerID, form["page_id"]))
                return;
            context.Response.Write("OK");
        }

        /// <summary>
        /// Sets whether the zone carries the "clft" class (Zone.HasClft) from the posted "value".
        /// </summary>
        public void UpdateClft(HttpContext context)
        {
            NameValueCollection form = context.Request.Form;
            contentAccess.UpdateInsertObjectProperty(form["zone_id"], "HasClft", Convert.ToBoolean(form["value"]).ToString(), "Boolean", ObjectTypes.Zone, null, null);
            context.Response.Write("OK");
        }

        /// <summary>
        /// Moves the zone to the location asked, next to or inside the reference zone "target_id",
        /// on its own page.
        /// </summary>
        public void UpdatePositioning(HttpContext context)
        {
            NameValueCollection form = context.Request.Form;
            Zone zone = contentAccess.GetZone(form["zone_id"], true);
            string ownerID, sortNo;
            contentAccess.SetZoneLocation(form["target_id"], Convert.ToInt32(form["location"]), out ownerID, out sortNo);
            context.Response.Write(contentAccess.MoveZone(zone, ownerID, sortNo, zone.ZoneContainerID, zone.PageID) ? "OK" : "");
        }

        /// <summary>
        /// Turns the zone named by "all_style" (the field ConvertTo reads) into a part with zones:
        /// a PartWithZones holding the zone is added where the zone sits, in its owner zone.
        /// </summary>
        public void ConvertToPartWithZones(HttpContext context, NameValueCollection QueryString)
        {
            Zone zone = contentAccess.GetZone(QueryString["all_style"]);
            PartWithZones part = new PartWithZones();
            part.ZoneID = zone.ID;
            part.PartType = typeof(PartWithZones).Name;
            part.ContainerID = zone.OwnerID;
            part.SortNo = zone.SortNo;
            contentAccess.AddPart(part);
        }
    }
}
