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
        // The names the other pieces give the data layer and the control stack of GenericHandler.cs.
        private ContentDataAccess ft { get => contentAccess; set => contentAccess = value; }
        private ContentDataAccess repository => contentAccess;
        private Stack<object> Ir12i2BVB { get => userControlDataStack; set => userControlDataStack = value; }

        public GenericHandler()
        {
            Ir12i2BVB = new Stack<object>();
            ft=new ContentDataAccess();
        }

        public void ChangeZoneLockStatus(HttpContext context, System.Collections.Specialized.NameValueCollection QueryString)
        {
            string strLock, ZoneID;
            strLock = QueryString[HiddenKey("eLv3xZkhd")];
            ZoneID = QueryString[HiddenKey("9Z1X0zJ5G")];
            ft.ChangeZoneLockStatus(ZoneID, strLock);
        }

        public System.Web.UI.Control LoadControl(string virtualPath)
        {
            System.Web.UI.Control c = new System.Web.UI.UserControl().LoadControl(virtualPath);
            return c;
        }

        #region Request Handler
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
