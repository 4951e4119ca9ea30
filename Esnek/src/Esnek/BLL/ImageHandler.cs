/*
 * Answers HTTP requests by writing rendered markup chosen by the mode query value, with the
 * response marked not to be cached. Users outside a given role get an empty body. One mode builds
 * a label, a text box, a literal with the HTML-encoded value parameter, a default FilesTreeView
 * and a closing literal, then renders them all together. The other mode renders a FilesTreeView
 * built from two query values. Any other mode writes nothing.
 */
namespace Esnek.BLL
{
    using System.Web;
    using System.IO;
    using System.Drawing;
    using System.Web.UI.WebControls;

    /// <summary> Summary description for ImageHandler</summary>
    public partial class ImageHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            var response = context.Response;
            response.ContentType = HiddenStrings.Get(227010);
            response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
            // Returns before the query is read, so the body stays empty while the content type and
            // cache header are already set.
            if (!context.User.IsInRole(HiddenStrings.Get(227034)))
            {
                return;
            }

            var query = context.Request.QueryString;
            string mode = query[HiddenStrings.Get(227068)];
            var g = query[HiddenStrings.Get(227084)];
            var value = query[HiddenStrings.Get(227100)];
            if (mode == HiddenStrings.Get(227114))
            {
                Label label = new Label();
                label.CssClass = HiddenStrings.Get(227136);
                label.Text = HiddenStrings.Get(227150);
                System.Web.UI.Control container = new System.Web.UI.Control();
                container.Controls.Add(label);
                TextBox textBox = new TextBox();
                textBox.ID = HiddenStrings.Get(227182);
                container.Controls.Add(textBox);
                Literal litDummyHolder = new Literal();
                // The value parameter is HTML-encoded before it is formatted into the literal's
                // text.
                litDummyHolder.Text = string.Format(HiddenStrings.Get(227192), HttpUtility.HtmlEncode(value));
                container.Controls.Add(litDummyHolder);
                container.Controls.Add(new Esnek.BLL.WebControls.FilesTreeView());
                litDummyHolder = new Literal();
                litDummyHolder.Text = HiddenStrings.Get(227414);
                container.Controls.Add(litDummyHolder);
                // The container renders its children in the order they were added.
                response.Write(CommonMethods.RenderControl(container));
                return;
            }
            // Checked only when the first mode did not match; each branch returns after writing
            // its output.
            if (mode == HiddenStrings.Get(227452))
            {
                Esnek.BLL.WebControls.FilesTreeView filesTreeView = new Esnek.BLL.WebControls.FilesTreeView(query[HiddenStrings.Get(227472)], query[HiddenStrings.Get(227496)]);
                response.Write(CommonMethods.RenderControl(filesTreeView));
                return;
            }
        }

        /// <summary>
        /// Returning false keeps ASP.NET from reusing this instance for another request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public ImageHandler()
        {
            Tu1HjI4DqQNBCbaWYr.opy9hufcGmkRdNZV6o.NadmSwYzgvvvf();
        }
    }
}
