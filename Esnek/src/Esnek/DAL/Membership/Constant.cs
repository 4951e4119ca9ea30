namespace Esnek.DAL.Membership
{
    /// <summary>
    /// Names the providers use: the application name, and the keys ASP.NET puts into a profile's
    /// SettingsContext and into a SettingsProperty's attributes.
    /// </summary>
    public static class Constant
    {
        public const string APPLICATION_NAME = "/";
        public const string USER = "UserName";
        public const string AUTHENTICATED = "IsAuthenticated";
        public const string ALLOW_ANONYMOUS = "AllowAnonymous";
    }
}
