/*
 * Gives administrators a list of the stored versions of the content item named by ContentID, as
 * links back to Default.aspx. The rows come from ContentDataAccess.GetVersions. The prompt line
 * and one link per row are appended to a Literal's text, which is rendered through an
 * HtmlTextWriter into a StringBuilder and written out. Other users get an empty body.
 */
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Esnek.DAL;

namespace Esnek.BLL
{
    public class Versions : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            NameValueCollection query;
            string contentId;
            ContentDataAccess data;
            DataTable dt;
            Literal litVersions;

            context.Response.ContentType = "text/plain";

            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            //Only administrators get the list of versions.
            if (context.User.IsInRole("Administrator"))
            {
                query = context.Request.QueryString;
                StringBuilder outputHtml = new StringBuilder();

                contentId = query["ContentID"];

                litVersions = new Literal();

                data = new ContentDataAccess();

                litVersions.Text = "Please selecet a version to restore.";

                // If no rows come back, the output is only the prompt followed by a trailing
                // break.
                dt = data.GetVersions(contentId);

                foreach (DataRow dr in dt.Rows)
                {
                    // {0} is the version number, used both in the query and as the link text, and
                    // {1} is the content id. For example, version 3 of content 12 gives <a
                    // href="Default.aspx?ContentID=12&DataVersionNumber=3">3</a></br>.
                    litVersions.Text += string.Format(@"<a href=""Default.aspx?ContentID={1}&DataVersionNumber={0}"">{0}</a></br>",
                            dr["DataVersionNumber"].ToString(), contentId);
                }

                litVersions.Text += "</br>";

                // The StringWriter writes into outputHtml, so the builder holds the rendered
                // markup once the block ends.
                using (StringWriter stringWriter = new StringWriter(outputHtml))
                {
                    HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
                    litVersions.RenderControl(htmlWriter);
                }

                context.Response.Write(outputHtml.ToString());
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
