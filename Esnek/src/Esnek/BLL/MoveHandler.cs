/*
 * Handles an administrator's request to move a page zone or part to a new place next to or inside
 * a target item, answering in uncached plain text. Query string values pick the item and the
 * target. The position word becomes a numeric code, the data layer turns the target and code into
 * a location and following part, and the matching move call then applies them. Users outside the
 * Administrators role, the MainContentContainer type and any unmatched type get an empty response.
 */
using Esnek.DAL;
using System;
using System.Web;
using System.Web.UI;
using System.Collections.Generic;
namespace Esnek.BLL
{
    public class MoveHandler : IHttpHandler, IObjectHandler
    {
        /// <summary>
        /// Starts empty for each handler instance, and the property setter can replace it as a
        /// whole.
        /// </summary>
        private Stack<object> userControlDataStack;
        public Stack<object> UserControlDataStack
        {
            get
            {
                return userControlDataStack;
            }
            set
            {
                this.userControlDataStack = value;
            }
        }
        public MoveHandler()
        {
            this.userControlDataStack = new Stack<object>();
        }
        public void ProcessRequest(HttpContext context)
        {
            var response = context.Response;
            response.ContentType = "text/plain";
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            if (context.User.IsInRole("Administrators"))
            {
                var qs = context.Request.QueryString;
                var dal = new ContentDataAccess();
                // PartID must be present for either item type, even though a zone move looks up
                // its zone by ZoneID instead.
                if (qs["PartID"] == null)
                {
                    response.Write("false");
                    return;
                }
                string itemType = qs["Type"];
                if (itemType == "MainContentContainer")
                {
                    return;
                }
                string location;
                string postPart;
                if (itemType == "Zone")
                {
                    var zone = dal.GetZone(qs["ZoneID"]);
                    string targetPartID = qs["TargetID"];
                    string position = qs["Position"];
                    string destinationZoneID = qs["DestID"];
                    // The raw DestID is resolved to its container ID in preview view mode before
                    // it is passed to MoveZone.
                    destinationZoneID = dal.GetZoneContainerID(destinationZoneID, ViewMode.Preview);
                    string afterPartID = qs["AfterID"];
                    int destination = 0;
                    // Position codes are After 0, Before 1, Inside 2, as the data layer reads them;
                    // a missing or unknown value keeps 0 and so is handled as After.
                    switch (position)
                    {
                        case "After":
                            destination = 0;
                            break;
                        case "Before":
                            destination = 1;
                            break;
                        case "Inside":
                            destination = 2;
                            break;
                    }
                    // Fills location and postPart from the target ID and position code, and both
                    // go unchanged into the move call.
                    dal.SetZoneLocation(targetPartID, destination, out location, out postPart);
                    if (!dal.MoveZone(zone, location, postPart, destinationZoneID, zone.PageID))
                    {
                        // A failed zone move raises an exception with the message 404 rather than
                        // writing false.
                        throw new Exception("404");
                    }
                    response.Write("true");
                }
                else if (itemType == "Part")
                {
                    var part = dal.GetPart(qs["PartID"]);
                    string targetPartID = qs["TargetID"];
                    string position = qs["Position"];
                    int destination = 0;
                    switch (position)
                    {
                        case "After":
                            destination = 0;
                            break;
                        case "Before":
                            destination = 1;
                            break;
                        case "Inside":
                            destination = 2;
                            break;
                    }
                    dal.SetPartLocation(targetPartID, destination, out location, out postPart);
                    dal.MovePart(part, location, postPart);
                    response.Write("true");
                }
            }
        }
        public Control LoadControl(string virtualPath)
        {
            // A new UserControl instance serves only as the object that loads the control from the
            // virtual path.
            return new UserControl().LoadControl(virtualPath);
        }
        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler for each request, so each request
                // starts with its own empty user control data stack.
                return false;
            }
        }
    }
}
