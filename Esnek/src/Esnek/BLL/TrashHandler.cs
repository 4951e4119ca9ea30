/*
 * Serves trash operations over HTTP, but only for users in the TrashManagers role, choosing an
 * action from the "task" query value. "trashtree" renders three TrashTreeView controls, one each
 * for pages, zones and parts, into one HTML fragment, and "subtree" renders the tree under one
 * trash item. "restore" and "delete" load the caller's profile and check the permission that
 * matches the object type; zones and parts are checked against their owning page. They then call
 * ContentDataAccess and reply with a short status token the client can match on. Restore also
 * requires an existing parent and, for pages, no live page with the same name.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Data;
using System.Web.Security;
using System.Security.Principal;

using HtmlAgilityPack;

using Esnek;
using Esnek.DAL;
using Esnek.BLL;
using Esnek.BLL.WebControls;

namespace Esnek.BLL
{
    /// <summary>
    /// TrashHandler is an HTTP Handler class. It provides utility methods for operations related to trash. Such as get trash tree, delete 
    /// permanently, restore etc.
    /// </summary>
    public class TrashHandler: IHttpHandler
    {
        #region IHttpHandler Members

        /// <summary>
        /// Process the incoming http request.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // Replies are not cached, so a tree fetched after a restore or delete shows the
            // current trash.
            context.Response.ContentType = "text/html; charset=UTF-8";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // Only users in the trash role may work with the trash
            if (!context.User.IsInRole("TrashManagers"))
                return;

            // All three inputs, task, TrashID and ObjectType, come from the query string.
            NameValueCollection collection = context.Request.QueryString;
            ContentDataAccess dac = new ContentDataAccess();

            string task = collection["task"];
            string result = "";

            // Trash tree
            if (task == "trashtree")
            {
                TrashTreeView view;
                // A bare Control serves as a container, so all three views render in one call.
                Control container = new Control();

                // Each view gets a null trash ID, and they are added in page, zone, part order,
                // which is the order they appear in the output.
                view = new TrashTreeView(null, ObjectTypes.Page);
                container.Controls.Add(view);
                view = new TrashTreeView(null, ObjectTypes.Zone);
                container.Controls.Add(view);
                view = new TrashTreeView(null, ObjectTypes.Part);
                container.Controls.Add(view);

                // The leading marker lets the client tell a tree reply apart from the short status
                // tokens written by the other tasks.
                result = "<!--trashtree-->";
                result = result + CommonMethods.RenderControl(container);
                context.Response.Write(result);
                return;
            }

            string trashID = collection["TrashID"];
            // Enum.Parse throws if ObjectType is missing or is not a member name, so every task
            // after trashtree needs a valid value, including subtree.
            ObjectTypes type = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), collection["ObjectType"]);

            UserProfile profile;

            if (task == "subtree") // sub tree of a trash item
            {
                TrashTreeView view = new TrashTreeView(trashID, type);
                result = CommonMethods.RenderControl(view);
                context.Response.Write(result);
            }
            else if (task == "restore") // restore
            {
                // The profile is looked up by the authenticated user's name and passed to each
                // permission check below.
                profile = dac.GetUserProfile(HttpContext.Current.User.Identity.Name);

                switch (type)
                {
                    case ObjectTypes.Page:
                        // For pages the page ID argument is null, while zones and parts pass the
                        // owning page ID looked up from the trash ID.
                        if (!Security.UserHasPermission(ActionTypes.PageRestore.ToString(), profile, type, null, trashID))
                        {
                            context.Response.Write("pagerestoredenied");
                            return;
                        }
                        break;
                    case ObjectTypes.Zone:
                        if (!Security.UserHasPermission(ActionTypes.ZoneRestore.ToString(), profile, type, dac.GetPageIDByZoneID(trashID), trashID))
                        {
                            context.Response.Write("zonerestoredenied");
                            return;
                        }
                        break;
                    case ObjectTypes.Part:
                        if (!Security.UserHasPermission(ActionTypes.PartRestore.ToString(), profile, type, dac.GetPageIDByPartID(trashID), trashID))
                        {
                            context.Response.Write("partrestoredenied");
                            return;
                        }
                        break;
                    // Any other ObjectTypes value ends the request with an empty body.
                    default:
                        return;
                }

                // The item can only be restored into an existing parent
                if (!dac.ParentExists(trashID, type))
                {
                    context.Response.Write("parentnotfound");
                    return;
                }

                // A page can not be restored over a page with the same name
                if (type == ObjectTypes.Page)
                {
                    DataTable trashItem = dac.GetTrashItem(trashID);
                    // The page name is taken from the item's Page row; indexing [0] throws if the
                    // table has no such row.
                    string pageName = trashItem.Select("ObjectType = 'Page'")[0]["Name"].ToString();

                    if (dac.PageExists(pageName))
                    {
                        // The name is appended after the colon, for example "pageexists:Home", so
                        // the client can show which page collides.
                        context.Response.Write(string.Format("pageexists:{0}", pageName));
                        return;
                    }
                }

                result = dac.RestoreTrashItem(trashID, type);
                // If RestoreTrashItem returns "42", the reply is "restored:42;".
                context.Response.Write("restored:" + result + ";");
            }
            else if (task == "delete") // delete permanently
            {
                profile = dac.GetUserProfile(HttpContext.Current.User.Identity.Name);

                switch (type)
                {
                    case ObjectTypes.Page:
                        if (!Security.UserHasPermission(ActionTypes.PageDelete.ToString(), profile, type, null, trashID))
                        {
                            context.Response.Write("pagedeletedenied");
                            return;
                        }
                        break;
                    case ObjectTypes.Zone:
                        if (!Security.UserHasPermission(ActionTypes.ZoneDelete.ToString(), profile, type, dac.GetPageIDByZoneID(trashID), trashID))
                        {
                            context.Response.Write("zonedeletedenied");
                            return;
                        }
                        break;
                    case ObjectTypes.Part:
                        if (!Security.UserHasPermission(ActionTypes.PartDelete.ToString(), profile, type, dac.GetPageIDByPartID(trashID), trashID))
                        {
                            context.Response.Write("partdeletedenied");
                            return;
                        }
                        break;
                    default:
                        return;
                }

                // Permanent deletion only checks permission; unlike restore, it has no parent or
                // name checks.
                dac.DeleteTrashItem(type, trashID);
                context.Response.Write("deleted");
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        #endregion
    }

}
