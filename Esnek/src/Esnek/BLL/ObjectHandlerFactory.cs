using Esnek.DAL;

namespace Esnek.BLL
{
    /// <summary>
    /// Creates the handlers that load rows of the content tables as objects.
    /// </summary>
    public static class ObjectHandlerFactory
    {
        public static ContentDataAccess.TemplateHandler CreateTemplateHandler() => new ContentDataAccess.TemplateHandler();
    }
}
