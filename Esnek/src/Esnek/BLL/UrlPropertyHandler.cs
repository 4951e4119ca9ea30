/*
 * Returns HTML fragments for the url property trees to administrators, chosen by the callback
 * query value. With clearObjectContent it builds a Tabs control holding a page-level LinksTreeView
 * and an empty FilesTreeView. With getTypes it builds a LinksTreeView for the object type named in
 * currentType. With getPages it builds a FilesTreeView for a given file path and url name. Each
 * branch renders its control with CommonMethods.RenderControl and writes the markup to the
 * response. Any other callback value, or a user outside the role, gets an empty body.
 */
using System;
using System.Web;
using System.Collections.Specialized;

namespace Esnek.BLL
{
    public class UrlPropertyHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            NameValueCollection query;
            string fileFullName, fileUrlName, rootUrl, callback, outputHtml;
            WebControls.Tabs tabs;
            WebControls.LinksTreeView lkTreeViewPages;
            WebControls.FilesTreeView filesTreeView;
            ObjectTypes selectedTypeOfObject;
            WebControls.LinksTreeView lkTreeViewTypes;

            context.Response.ContentType = "text/plain";

            // NoCache makes each callback return freshly rendered trees rather than a stored copy.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            //Only administrators get the url property trees.
            if (!context.User.IsInRole("Administrator"))
            {
                // A user outside the role gets an empty body with the headers already set, not an
                // error status.
                return;
            }

            query = context.Request.QueryString;
            callback = query["callback"];
            fileUrlName = query["RootFileUrlName"];
            rootUrl = query["strRootUrl"];

            //Builds the tabs with the page level tree and an empty file level tree.
            if (callback == "clearObjectContent")
            {
                tabs = new Esnek.BLL.WebControls.Tabs();
                // The tab container's ID takes the strRootUrl query value as it stands.
                tabs.ID = rootUrl;

                lkTreeViewPages = new Esnek.BLL.WebControls.LinksTreeView(fileUrlName, ObjectTypes.Page);

                tabs.Add(lkTreeViewPages, TabNames.Pages);

                filesTreeView = new Esnek.BLL.WebControls.FilesTreeView();

                tabs.Add(filesTreeView, TabNames.Files);

                outputHtml = CommonMethods.RenderControl(tabs);

                context.Response.Write(outputHtml);

                return;
            }

            //This is the callback method for the data level tab.
            //It renders the links of the selected type of object.
            if (callback == "getTypes")
            {
                // Enum.Parse here is case-sensitive and throws when currentType is missing or is
                // not an ObjectTypes member name. It also accepts a numeric string.
                selectedTypeOfObject = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), query["currentType"]);

                lkTreeViewTypes = new Esnek.BLL.WebControls.LinksTreeView(fileUrlName, selectedTypeOfObject);

                outputHtml = CommonMethods.RenderControl(lkTreeViewTypes);

                context.Response.Write(outputHtml);
                return;
            }

            //This is the callback method for the file level tab.
            if (callback == "getPages")
            {
                // This is the last branch, so it needs no return.
                fileFullName = query["RootFileNameWithPath"];
                fileUrlName = query["RootFileUrlName"];
                filesTreeView = new Esnek.BLL.WebControls.FilesTreeView(fileFullName, fileUrlName);

                outputHtml = CommonMethods.RenderControl(filesTreeView);
                context.Response.Write(outputHtml);
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
