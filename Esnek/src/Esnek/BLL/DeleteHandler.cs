using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using Esnek.DAL;

namespace Esnek.BLL
{
    public class DeleteHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            if (!context.User.IsInRole("Management"))
                return;

            NameValueCollection QueryString = context.Request.QueryString;
            if (QueryString["path"] == null)
            {
                context.Response.Write("zeck-ui://access-denied");
                return;
            }

            string operation = QueryString["action"];

            if (operation == "delete")
            {
                string url = QueryString["path"].ToString();
                ContentDataAccess contentDataAccess = new ContentDataAccess();

                // The default-page check runs before the URL is built, so deleting the default
                // page yields the not-authorised URL instead.
                if (contentDataAccess.IsDefaultPage(url))
                {
                    context.Response.Write("zeck-ui://page-delete-is-not-authorised");
                    return;
                }

                context.Response.Write(GetResultUrl(operation, url));
                return;
            }

            if (operation == "info")
            {
                string url = QueryString["path"].ToString();
                context.Response.Write(GetResultUrl(operation, url));
                return;
            }

            if (operation == "save")
            {
                // Save reads the filename query value rather than path, but path must still be
                // present to reach this point.
                string filename = QueryString["filename"].ToString();
                context.Response.Write(GetResultUrl(operation, filename));
            }
        }

        string GetResultUrl(string operation, string path)
        {
            string result = operation;

            if (result == "delete")
                result = "deleted";
            if (result == "info")
                result = "details";
            if (result == "save")
                result = "saved";

            return string.Format("zeck-ui://{0}/contents/{1}/{2}", operation.ToLower(), path, result);
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
