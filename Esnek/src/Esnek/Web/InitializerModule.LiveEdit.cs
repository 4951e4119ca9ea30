/*
 * Routes live-edit requests for parts, users, new users and versions to the content data layer,
 * then usually redirects back to the same URL so the page reloads with the new state. Each handler
 * reads the current HttpContext and session keys such as "UserName", "Messages" and
 * "CollectionKey", and compares the action string against ActionTypes names. When SaveObject
 * returns false, the part handler stops without updating user state or redirecting. UpdateViewMode
 * applies a "viewMode" parameter, and GetRequestData builds a column list from prefixed form keys
 * before reading a page, zone or part table.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Configuration;
using System.Web.Routing;
using Esnek.BLL;
using Esnek.DAL;
using Esnek.Web;

namespace Esnek.Web
{
    public partial class InitializerModule : IHttpModule
    {
        #region "live edit functions"

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void HandlePart(string action)
        {
            HttpRequest request = HttpContext.Current.Request;
            HttpResponse response = HttpContext.Current.Response;

            NameValueCollection query = request.QueryString;

            ContentDataAccess dal = new ContentDataAccess();

            string userName = (string)HttpContext.Current.Session["UserName"];

            // Actions match by enum member name, so the incoming string must equal, for example,
            // ActionTypes.PartGet.ToString() exactly, case included; an action that matches no
            // branch does nothing.
            if (action == ActionTypes.PartGet.ToString())
            {
                // On failure the method returns before updating user state, so no redirect
                // happens.
                if (!SaveObject(ObjectTypes.Part, true))
                {
                    return;
                }
                dal.UpdateUserState(userName, 2);
                // Response.Redirect with a single argument ends the current response, so nothing
                // after it runs for this request.
                response.Redirect(request.Url.ToString());
            }
            else if (action == ActionTypes.PartDelete.ToString())
            {
                // Permission is checked against the session's UserProfile and the part's
                // collection key taken from the query string.
                bool ok = Security.UserHasPermission(ActionTypes.PartDelete.ToString(), (UserProfile)HttpContext.Current.Session["UserProfile"], ObjectTypes.Part, userName, query[PartsTable.Name.CollectionKey]);

                if (!ok)
                {
                    String message = "You do not have permission to unpublish this part";
                    ((List<string>)HttpContext.Current.Session["Messages"]).Add(message);
                    return;
                }
                dal.DeletePart(request.QueryString[PartsTable.Name.CollectionKey]);
                dal.UpdateUserState(userName, 2);
                response.Redirect(request.Url.ToString());
            }
            else if (action == ActionTypes.PartSave.ToString())
            {
                if (!SaveObject(ObjectTypes.Part, false))
                {
                    return;
                }
                // Unlike the get and delete branches, state is updated for the part's owner as
                // returned by GetPartOwner, not for the session user.
                dal.UpdateUserState(dal.GetPartOwner(request.QueryString[PartsTable.Name.CollectionKey]), 2);
                response.Redirect(request.Url.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void HandleUser(string action)
        {

            HttpResponse response = HttpContext.Current.Response;

            if (action == ActionTypes.UserGet.ToString())
            {
                // The result of SaveObject is ignored here, so a failed save still lets the
                // request continue.
                SaveObject(ObjectTypes.User, true);
            }
            else if (action == ActionTypes.UserCancel.ToString())
            {
            }
            else if (action == ActionTypes.UserSave.ToString())
            {
                SaveObject(ObjectTypes.User, false);

                // After saving, a redirect to the site root happens only when the session still
                // holds SESSION_USER; otherwise the current page continues.
                bool ok = (HttpContext.Current.Session[AppConstants.SESSION_USER] == null);

                if (!ok)
                {
                    response.Redirect("~/");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void HandleNewUser(string action)
        {

            if (action == ActionTypes.NewUserGet.ToString())
            {
                SaveObject(ObjectTypes.NewUser, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void HandleVersion(string action)
        {
            HttpRequest request = HttpContext.Current.Request;
            HttpResponse response = HttpContext.Current.Response;

            // The collection key comes from the session, while the object id may come from the
            // query string, form, cookies or server variables through Params.
            string collectionKeyName = (string)HttpContext.Current.Session["CollectionKey"];
            string objectId = request.Params["ObjectId"];

            ContentDataAccess dal = new ContentDataAccess();

            if (action == ActionTypes.VersionSave.ToString())
            {
                dal.DeleteExisting(collectionKeyName, objectId);
                response.Redirect(request.Url.ToString());
            }
            else if (action == ActionTypes.VersionGet.ToString())
            {
                dal.EnableUseEndrevize(objectId);
                response.Redirect(request.Url.ToString());
            }
            else if (action == ActionTypes.VersionDelete.ToString())
            {
                // The delete and restore branches use only the session collection key, while the
                // save branch also passes objectId.
                dal.HardDeleteExisting(collectionKeyName);
                response.Redirect(request.Url.ToString());
            }
            else if (action == ActionTypes.VersionRestore.ToString())
            {
                dal.RestoreExisting(collectionKeyName);
                response.Redirect(request.Url.ToString());
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void UpdateViewMode(UserProfile userProfile, HttpRequest Request)
        {
            string currentViewMode;
            ContentDataAccess dal;
            ViewMode viewMode;

            // The query string is checked first; Params is the fallback, which also covers form
            // fields and cookies.
            currentViewMode = Request.QueryString["viewMode"];

            if (currentViewMode == null)
            {
                currentViewMode = Request.Params["viewMode"];
            }

            if (currentViewMode == null)
            {
                return;
            }

            // Without a publish profile that has a non-empty server URL, the mode is left
            // unchanged and no message is added.
            if (userProfile.PublishProfile == null || userProfile.PublishProfile.ServerUrl == string.Empty)
            {
                return;
            }

            dal = new ContentDataAccess();

            // Enum.Parse here is case-sensitive and throws ArgumentException for a value that
            // names no ViewMode member.
            viewMode = (ViewMode)Enum.Parse(typeof(ViewMode), currentViewMode);

            // Any non-Published mode is applied at once; Published is applied only when the page
            // URL carries the keep-on-site flag, otherwise a message is queued and the request
            // continues.
            if (viewMode != ViewMode.Published || dal.HasKeepOnSiteFlag(Request.Url.ToString(), ViewMode.Published))
            {
                dal.SetViewMode(viewMode, userProfile);
                HttpContext.Current.Response.Redirect(Request.Url.ToString());
            }
            else
            {
                ((List<string>)HttpContext.Current.Session["Messages"]).Add("The published view is not available for this page.");
            }
        }




        #region private methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataTable GetRequestData(ContentDataAccess dal, ObjectTypes objectType, bool isExisting, NameValueCollection form)
        {
            string sql = string.Empty;
            DataTable result = null;

            // Columns are collected only for new objects; for existing ones, sql stays empty and
            // that empty string is passed to ExecuteDataTable.
            if (!isExisting)
            {
                List<string> columns = new List<string>();

                foreach (string key in form.Keys)
                {
                    if (key.StartsWith("PF-") || key.StartsWith("UP-"))
                    {
                        // Both prefixes are three characters long, so Substring(3) strips either
                        // one; for example, "PF-Title" yields "Title".
                        string column = key.Substring(3);
                        // Only names made entirely of word characters are kept; "UP-First Name"
                        // becomes "First Name" and is dropped because of the space.
                        if (Regex.IsMatch(column, @"^\w+$"))
                        {
                            columns.Add(column);
                        }
                    }
                }

                if (columns.Count > 0)
                {
                    // Keys PF-Title and UP-Body yield "SELECT Title,Body " with a trailing space
                    // and no FROM clause; the table name is passed separately.
                    sql = string.Concat("SELECT ", String.Join(",", columns.ToArray()), " ");
                }
            }

            // Every other object type, including User and NewUser, gets null back, so callers must
            // handle a null table.
            if (objectType == ObjectTypes.Page || objectType == ObjectTypes.Zone || objectType == ObjectTypes.Part)
            {
                string tableName = dal.GetTableName(objectType);

                result = dal.ExecuteDataTable(sql, tableName);
                result.TableName = tableName;
            }

            return result;
        }

        #endregion
    }
}
