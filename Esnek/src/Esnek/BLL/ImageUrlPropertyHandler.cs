/*
 * Renders file-tree markup as an HTML fragment, but only for users in the Administrators role. The
 * "update" query value picks the output: "tabs" wraps a new FilesTreeView in a Tabs control whose
 * ID comes from "controlID", and "tree" renders a FilesTreeView built from "treeControlID" and
 * "selected". Other users, or any other "update" value, get an empty response.
 */
using System.Web;
using System.Collections.Specialized;
using Esnek.BLL.WebControls;
using System.Security.Principal;
using System.Web.UI;

namespace Esnek.BLL
{
    public class ImageUrlPropertyHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            // No caching, so every request renders the current tree.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            bool isAdmin = context.User.IsInRole("Administrators");

            if (isAdmin)
            {
                NameValueCollection QueryString = context.Request.QueryString;

                string update = QueryString["update"];
                string ControlID = QueryString["controlID"];

                // A missing or unknown "update" value writes nothing.
                if (update == "tabs")
                {
                    Tabs tabs = new Tabs() { ID = ControlID };

                    FilesTreeView filesTreeView = new FilesTreeView();

                    tabs.Add(filesTreeView, TabNames.Files);

                    string html = CommonMethods.RenderControl(tabs);

                    context.Response.Write(html);
                }
                else if (update == "tree")
                {
                    string treeControlID = QueryString["treeControlID"];
                    string selectedVal = QueryString["selected"];

                    FilesTreeView filesTreeView = new FilesTreeView(treeControlID, selectedVal);

                    string html = CommonMethods.RenderControl(filesTreeView);

                    context.Response.Write(html);
                }
            }
        }


        /// <summary>
        /// False makes ASP.NET use a fresh handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        #endregion
    }
}
