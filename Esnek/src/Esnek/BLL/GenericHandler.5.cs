using System.Web;

namespace Esnek.BLL {
	public partial class GenericHandler : IHttpHandler, IObjectHandler {
	}
}
