using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Web;
using Esnek.BLL;
using Esnek.DAL;

namespace Esnek.Web
{
    public partial class InitializerModule : IHttpModule
    {
        public void Init(System.Web.HttpApplication context)
        {
            context.PostResolveRequestCache += OnPostResolveRequestCache;
            context.PostAcquireRequestState += OnPostAcquireRequestState;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Gives the request the visitor's profile and, when its path names a stored page ("/",
        /// "/default.aspx" or "/&lt;path&gt;.aspx"), hands the request to that page's template.
        /// </summary>
        private void OnPostResolveRequestCache(object sender, EventArgs e)
        {
            HttpContext context = ((System.Web.HttpApplication)sender).Context;
            ContentDataAccess dal = new ContentDataAccess();
            UserProfile profile = dal.GetUserProfile(context.User == null ? null : context.User.Identity.Name);
            context.Items["UserProfile"] = profile;

            string path = context.Request.Path == "/" ? "/default.aspx" : context.Request.Path;
            if (!path.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
                return;
            path = path.Substring(0, path.Length - 5);
            DataRow row = dal.GetPageByPath(path, profile.ViewMode);
            if (row == null)
                return;

            string pageID = row["ID"].ToString();
            context.Items["PageUrl"] = path;
            context.RemapHandler(CommonMethods.LoadPage(pageID, dal.GetPageTemplateName(pageID), dal.GetTemplatesPath()));
        }

        /// <summary>
        /// Runs once the session is there: gives the request the state the live-edit actions read,
        /// switches the view mode a request names, and runs the live-edit action a request names.
        /// </summary>
        private void OnPostAcquireRequestState(object sender, EventArgs e)
        {
            HttpContext context = ((System.Web.HttpApplication)sender).Context;
            if (context.Session == null)
                return;
            UserProfile profile = (UserProfile)context.Items["UserProfile"];
            context.Session["UserProfile"] = profile;
            context.Session["UserName"] = profile.UserName;
            if (context.Session["Messages"] == null)
                context.Session["Messages"] = new List<string>();
            // The page an editor is on ("default" for "/default.aspx"): the page actions act on it.
            if (context.Items["PageUrl"] != null)
                context.Session["filename"] = ((string)context.Items["PageUrl"]).Substring(1);
            if (context.Request.Params[PartsTable.Name.CollectionKey] != null)
                context.Session["CollectionKey"] = context.Request.Params[PartsTable.Name.CollectionKey];

            UpdateViewMode(profile, context.Request);

            // A live-edit request names the kind of object and the action, as EditHandler reads them.
            string action = context.Request.Params["action"];
            switch (context.Request.Params["objectType"])
            {
                case "Page": HandlePage(action); break;
                case "Zone": HandleZone(action); break;
                case "Part": HandlePart(action); break;
                case "User": HandleUser(action); break;
                case "NewUser": HandleNewUser(action); break;
                case "Version": HandleVersion(action); break;
                default: return;
            }
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>
        /// Runs the posted form through the property pipeline for the given kind of object: reads
        /// its table, loads the posted properties into it, checks the required ones, saves the guest
        /// objects and the objects the page needs, and stores the table. isExisting is true when an
        /// existing object is fetched for editing, false when the posted values are saved. A missing
        /// required property adds its message to Session["Messages"] and gives false.
        /// </summary>
        protected bool SaveObject(ObjectTypes objectType, bool isExisting)
        {
            HttpContext context = HttpContext.Current;
            NameValueCollection form = context.Request.Form;
            ContentDataAccess dal = new ContentDataAccess();

            DataTable table = GetRequestData(dal, objectType, isExisting, form);
            Dictionary<string, object> guestProperties = new Dictionary<string, object>();
            LoadProperties(table, objectType, !isExisting, form, new Dictionary<string, string>(),
                new Dictionary<string, string>(), new Dictionary<string, string>(), guestProperties);

            PropertyInfo[] properties = GetObjectProperties(objectType, table);
            string error;
            if (!RequiredPropertiesExists(properties, table, guestProperties, out error))
            {
                ((List<string>)context.Session["Messages"]).Add(error);
                return false;
            }
            SaveGuestObjects(guestProperties, table);
            if (properties != null)
                AddRequiredUIObjects(properties, objectType, (string)context.Session["filename"], table);
            if (table != null)
                dal.Update(table, table.TableName);
            return true;
        }

        /// <summary>
        /// The address the editor asked to go back to after the action.
        /// </summary>
        protected string GetReturnUrl(HttpRequest request)
        {
            return request.QueryString["returnurl"];
        }
    }
}
