using Esnek.BLL;

namespace Esnek.DAL
{
    /// <summary>
    /// A handler that serves a whole site rather than one page. While one runs the request,
    /// ContentDataAccess.GetPart reads parts by the current site (GetPart_Site) and pushes their
    /// data on its UserControlDataStack. No handler of the site implements it, so GetPart takes
    /// GetPart_PH.
    /// </summary>
    public interface PHSite : IObjectHandler
    {
    }
}
