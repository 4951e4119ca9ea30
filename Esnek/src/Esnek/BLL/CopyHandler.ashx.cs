/*
 * Records a copy operation on the current user's clipboard, using source and destination paths
 * from the query string, and replies in uncached plain text.
 */
using System.Web;
using Esnek.DAL;
using System.Collections.Specialized;

namespace Esnek.BLL
{
    public class CopyHandler : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // Users outside the Administrator role get an empty response, and nothing is stored.
            if (context.User.IsInRole("Administrator"))
            {
                NameValueCollection query = context.Request.QueryString;
                ContentDataAccess dataAccess = new ContentDataAccess();

                // If destination is missing, a message is written instead of storing anything.
                // Source is passed on unchecked.
                if (query["destination"] == null)
                {
                    context.Response.Write("Yetki Gerekliyor!.");
                }
                else
                {
                    string path = query["source"];

                    dataAccess.SetClipboardData(context.User.Identity.Name, path, query["destination"], ClipboardOperationTypes.Copy);

                    context.Response.Write("OK");
                }
            }
        }

        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
