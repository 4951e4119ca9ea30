using System.Web;

namespace Esnek.Web
{
    public partial class InitializerModule : IHttpModule
    {
    }
}
