using System.Web;
using Esnek.DAL;
using System.Collections.Specialized;

namespace Esnek.BLL
{
    /// <summary>
    /// Ajax request handler for the saving operations.
    /// </summary>
    public class SaveHandler : IHttpHandler
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            HttpResponse response = context.Response;
            response.ContentType = "text/html";
            // Caching is turned off so every save reaches the server instead of reusing an earlier
            // reply.
            response.Cache.SetCacheability(HttpCacheability.NoCache);

            //if the user is an administrator...
            if (context.User.IsInRole("Admins") == true)
            {

                NameValueCollection querystring = context.Request.QueryString;
                ContentDataAccess dataAccess = new ContentDataAccess();
                if (querystring["saveContentPart"] == null)
                {
                    response.Write("undefined request");
                }
                else
                {
                    //operation start content part
                    string requestType = querystring["type"];

                    // Only editor saves with a non-empty part name are handled; any other type
                    // gets an empty response.
                    if (requestType != null && requestType == "ckeditor" && !string.IsNullOrEmpty(querystring["partName"]))
                    {
                        string partName = querystring["partName"];

                        // The content comes from the posted form body, not the query string, so
                        // the editor must post it.
                        string content = context.Request.Form["content"];

                        //try to save the newly created or changed part text
                        string result = dataAccess.SavePartText(partName, content, context);

                        // SavePartText gives the text back only when it rewrote it (its embedded
                        // images were stored as files), so the editor gets the new text; a plain
                        // save writes nothing.
                        if (result != null)
                        {
                            //if the operation is failed, show with a message box
                            response.Write(result);
                        }
                    }
                }//operation end content part
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }

        #endregion
    }
}
