/*
 * Serves HTML fragments of tree controls to administrators, choosing the fragment from the
 * query-string key t and writing the rendered control straight into an uncached text/html
 * response. A t equal to the ObjectTypes.Page name yields a tab strip holding a links tree and a
 * files tree. "link" and "file" each yield a single tree, and any other value leaves the body
 * empty.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using SubSonic;
using Esnek.BLL.WebControls;

namespace Esnek.BLL
{
    public class LinkHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";

            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // Callers outside the Administrators role get an empty body and no error.
            if (!context.User.IsInRole("Administrators"))
            {
                return;
            }

            NameValueCollection qs = context.Request.QueryString;

            string t = qs["t"];
            string rootID = qs["p"];
            string o = qs["o"];

            if (ObjectTypes.Page.ToString() == t)
            {
                Tabs tabs = new Tabs();
                tabs.ID = o;

                LinksTreeView ltv = new LinksTreeView(rootID, ObjectTypes.Page);
                tabs.Add(ltv, TabNames.Pages);

                FilesTreeView ftv = new FilesTreeView();
                tabs.Add(ftv, TabNames.Files);

                context.Response.Write(CommonMethods.RenderControl(tabs));
            }
            else if ("link" == t)
            {
                // Enum.Parse is case-sensitive and throws when lt is missing or names no
                // ObjectTypes member.
                ObjectTypes linkType = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), qs["lt"]);

                LinksTreeView ltv = new LinksTreeView(rootID, linkType);
                context.Response.Write(CommonMethods.RenderControl(ltv));
            }
            else if ("file" == t)
            {
                FilesTreeView ftv = new FilesTreeView(qs["fn"], qs["tn"]);
                context.Response.Write(CommonMethods.RenderControl(ftv));
            }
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
