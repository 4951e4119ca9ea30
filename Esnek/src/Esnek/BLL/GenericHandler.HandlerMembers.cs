/*
 * An ASP.NET handler that forwards a zone lock change read from the query string to the content
 * data layer, and loads user controls without a page.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Web.UI.WebControls;
using Esnek.BLL.Conversion;
using Esnek.DAL;
using System.Web.UI;

namespace Esnek.BLL
{
    public partial class GenericHandler : IHttpHandler, IObjectHandler
    {
        public GenericHandler()
        {
            // Each instance gets its own empty stack and data access object, unshared because
            // IsReusable is false.
            userControlDataStack = new Stack<object>();
            contentAccess = new ContentDataAccess();
        }

        public void ChangeZoneLockStatus(HttpContext context, System.Collections.Specialized.NameValueCollection QueryString)
        {
            string strLock, ZoneID;
            // Both keys pass through HiddenKey first; a missing key yields null, forwarded as is.
            strLock = QueryString[HiddenKey("eLv3xZkhd")];
            ZoneID = QueryString[HiddenKey("9Z1X0zJ5G")];
            contentAccess.ChangeZoneLockStatus(ZoneID, strLock);
        }

        public System.Web.UI.Control LoadControl(string virtualPath)
        {
            // A throwaway UserControl supplies LoadControl, since a handler has no page.
            return new System.Web.UI.UserControl().LoadControl(virtualPath);
        }

        #region Request Handler
        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET create a new handler for every request.
                return false;
            }
        }
        #endregion
    }
}
