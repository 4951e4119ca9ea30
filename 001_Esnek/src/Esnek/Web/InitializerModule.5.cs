using System;
using System.Collections.Generic;
using System.Data;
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
        /// Runs once the session is there: gives the request the state the live-edit actions read.
        /// </summary>
        private void OnPostAcquireRequestState(object sender, EventArgs e)
        {
            HttpContext context = ((System.Web.HttpApplication)sender).Context;
            if (context.Session == null)
                return;
            context.Session["UserProfile"] = context.Items["UserProfile"];
            if (context.Session["Messages"] == null)
                context.Session["Messages"] = new List<string>();
        }
    }
}
