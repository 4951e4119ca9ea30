namespace Esnek.DAL.Membership
{
    /// <summary>
    /// Provider settings used when web.config gives none.
    /// </summary>
    public static class Configuration
    {
        public static class Membership
        {
            public const string DefaultApplicationName = Constant.APPLICATION_NAME;
        }
    }
}
