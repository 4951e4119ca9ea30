using System.Collections.Specialized;
using System.Web;
using System.Security.Principal;
using System.Web.Security;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Esnek.DAL;

namespace Esnek.BLL
{
    public class CutHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);

            if (!context.User.IsInRole("Management"))
                return;

            NameValueCollection QueryString = context.Request.QueryString;

            ContentDataAccess contentDataAccess = new ContentDataAccess();

            if (QueryString["path"] == null)
            {
                context.Response.Write("zeck-ui://access-denied");
                return;
            }

            string operation = QueryString["action"];

            // The action query value is passed through as given and may be null, while the
            // operation type is always Cut.
            contentDataAccess.SetClipboardData(
                context.User.Identity.Name, 
                operation, 
                QueryString["path"], 
                ClipboardOperationTypes.Cut
                );

            context.Response.Write("zeck-ui://homepage.aspx");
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
