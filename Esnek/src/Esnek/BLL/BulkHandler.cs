/*
 * Runs one bulk action on content items and writes a plain-text result. The action is picked by
 * the NewSelection query value and applied to the comma-separated IDs in GuidList. Only members of
 * the ContentManagers role get past the first check. Each branch strips the tree prefix from the
 * IDs, then checks permission before it changes anything. After that it calls ContentDataAccess to
 * delete, publish or unpublish, and clears the cache. A missing GuidList or an unmatched
 * NewSelection leaves the response body empty.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using Esnek;
using Esnek.DAL;

namespace Esnek.BLL
{
    public class BulkHandler : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // Turns off caching, so repeating the same query string still reaches the handler
            // instead of replaying an earlier result.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            #region Authorization

            // Users outside the role get an empty body with no error text.
            if (!context.User.IsInRole("ContentManagers"))
            {
                return;
            }

            #endregion

            //Extract data from post message
            NameValueCollection oCollection = context.Request.QueryString;
            ContentDataAccess oContent = new ContentDataAccess();

            string NewSelection = oCollection["NewSelection"];
            string GuidListValue = oCollection["GuidList"];
            string SelectedPageID = oCollection["SelectedPageID"];

            if (GuidListValue == null)
            {
                return;
            }

            // An input such as "hdnTree_a,hdnTree_b" becomes two entries; an empty GuidList yields
            // one empty entry.
            string[] GuidList = GuidListValue.Split(',');
            string Message = "Success";

            // Fetched once, this profile is reused by every permission check below.
            UserProfile oProfile = oContent.GetUserProfile(HttpContext.Current.User.Identity.Name);

            if (NewSelection == "ActiveFilePageDelete")
            {
                #region Remove Pages

                for (int i = 0; i < GuidList.Length; i++)
                {
                    // Entries are rewritten in place, so the deletion loop below sees bare page
                    // IDs.
                    GuidList[i] = GuidList[i].Replace("hdnTree_", "");
                }

                // The whole set is checked in one call, so a refusal leaves every page untouched.
                if (!Security.UserHasPermission(ActionTypes.PageDelete.ToString(), oProfile, ObjectTypes.Page, null, GuidList))
                {
                    context.Response.Write("You are not authorized to delete the selected pages.");
                    return;
                }

                foreach (string PageID in GuidList)
                {
                    // Once set, "SelectedPageDeleted" is not reset by later IDs, and it is set
                    // even when that page is a default page that is not removed.
                    if (PageID == SelectedPageID)
                    {
                        Message = "SelectedPageDeleted";
                    }

                    // Default pages are skipped silently, so the response still reports success
                    // for them.
                    if (!oContent.IsDefaultPage(PageID))
                    {
                        // Both the published and the preview copy are removed; the two calls
                        // differ in the view mode and the fourth flag.
                        oContent.DeletePage(PageID, ViewMode.Published, true, false, false);
                        oContent.DeletePage(PageID, ViewMode.Preview, true, true, false);
                    }
                }

                oContent.SetSiteVersionID();
                oContent.ResetCache();
                context.Response.Write(Message);

                #endregion
            }
            else if (NewSelection == "TrashcanDelete")
            {
                #region Delete Items

                // This first pass checks every item before any is deleted, so the first refusal
                // stops the request with nothing removed.
                bool IsAuthorized = false;
                string ItemID;

                foreach (string ItemGuid in GuidList)
                {
                    ItemID = string.Empty;

                    if (ItemGuid.StartsWith("Page"))
                    {
                        // Each prefix is four characters long, so "Page123" becomes "123". The
                        // Zone and Part checks below also pass the owning page ID, which is looked
                        // up from the item.
                        ItemID = ItemGuid.Remove(0, 4);
                        IsAuthorized = Security.UserHasPermission(ActionTypes.PageDelete.ToString(), oProfile, ObjectTypes.Page, null, ItemID);
                    }
                    else if (ItemGuid.StartsWith("Zone"))
                    {
                        ItemID = ItemGuid.Remove(0, 4);
                        IsAuthorized = Security.UserHasPermission(ActionTypes.ZoneDelete.ToString(), oProfile, ObjectTypes.Zone, oContent.GetPageIDByZoneID(ItemID), ItemID);
                    }
                    else if (ItemGuid.StartsWith("Part"))
                    {
                        ItemID = ItemGuid.Remove(0, 4);
                        IsAuthorized = Security.UserHasPermission(ActionTypes.PartDelete.ToString(), oProfile, ObjectTypes.Part, oContent.GetPageIDByPartID(ItemID), ItemID);
                    }

                    if (!IsAuthorized)
                    {
                        context.Response.Write("You are not authorized to delete the selected items.");
                        return;
                    }
                }

                // This second pass deletes the items. An unknown prefix throws here, after the
                // earlier items in the list have already been deleted.
                foreach (string ItemGuid in GuidList)
                {
                    ObjectTypes ItemType;

                    //Determine ObjectType
                    if (ItemGuid.StartsWith("Page"))
                    {
                        ItemType = ObjectTypes.Page;
                    }
                    else if (ItemGuid.StartsWith("Zone"))
                    {
                        ItemType = ObjectTypes.Zone;
                    }
                    else if (ItemGuid.StartsWith("Part"))
                    {
                        ItemType = ObjectTypes.Part;
                    }
                    else
                    {
                        throw new Exception("Unknown trash item type.");
                    }

                    oContent.DeleteTrashItem(ItemType, ItemGuid.Remove(0, 4));
                    // The site version is updated after each item rather than once for the whole
                    // batch.
                    oContent.SetSiteVersionID();
                }

                context.Response.Write("Items deleted.");

                #endregion
            }
            else if (NewSelection == "ActiveFilePagePublish")
            {
                #region Publish Pages

                // The clone keeps the "-flag" suffix in GuidList for the publish loop. For
                // example, "hdnTree_abc-true" becomes "abc" in PageIDs but stays whole in
                // GuidList.
                string[] PageIDs = (string[])GuidList.Clone();

                for (int i = 0; i < PageIDs.Length; i++)
                {
                    PageIDs[i] = PageIDs[i].Replace("hdnTree_", "").Split('-')[0];
                }

                if (!Security.UserHasPermission(ActionTypes.PagePublish.ToString(), oProfile, ObjectTypes.Page, null, PageIDs))
                {
                    context.Response.Write("You are not authorized to publish the selected pages.");
                    return;
                }

                foreach (string GuidListItem in GuidList)
                {
                    string[] PublishInfo = GuidListItem.Replace("hdnTree_", "").Split('-');
                    // Text before the first hyphen is taken as the page ID and the second segment
                    // as the flag; Convert.ToBoolean accepts only "true" or "false", ignoring
                    // case.
                    oContent.Publish(PublishInfo[0], Convert.ToBoolean(PublishInfo[1]));
                }

                #region Normalize Sort Order

                // Sort numbers are normalized once, after all the pages are published.
                oContent.NormalizePublishedPageSortNo(GuidList);

                #endregion

                oContent.ResetCache();
                context.Response.Write(Message);

                #endregion
            }
            else if (NewSelection == "ActiveFilePageUnpublish")
            {
                #region UnPublish Pages

                // Cloning leaves GuidList as it is; the unpublish loop strips the prefix again on
                // its own.
                string[] PageIDs = (string[])GuidList.Clone();

                for (int i = 0; i < PageIDs.Length; i++)
                {
                    PageIDs[i] = PageIDs[i].Replace("hdnTree_", "");
                }

                if (!Security.UserHasPermission(ActionTypes.PageUnpublish.ToString(), oProfile, ObjectTypes.Page, null, PageIDs))
                {
                    context.Response.Write("You are not authorized to unpublish the selected pages.");
                    return;
                }

                foreach (string GuidListItem in GuidList)
                {
                    string PageID = GuidListItem.Replace("hdnTree_", "");

                    // Only the published copy is removed, so the preview copy stays, and the page
                    // status is then set to 0.
                    oContent.DeletePage(PageID, ViewMode.Published, true, false, false);
                    oContent.ChangePageStatus(PageID, 0);
                }

                oContent.ResetCache();
                context.Response.Write(Message);

                #endregion
            }
        }

        /// <summary>
        /// Returning false stops ASP.NET from pooling and reusing an instance across requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public BulkHandler()
        {
        }
    }
}
