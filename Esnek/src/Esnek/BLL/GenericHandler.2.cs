using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;
using Esnek.DAL;
using Esnek.BLL.Conversion;
using SubSonic;
using System.Runtime.CompilerServices;


namespace Esnek.BLL
{
    public partial class GenericHandler : IHttpHandler, IObjectHandler
    {
    }
}
