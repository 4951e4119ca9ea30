namespace Esnek.Web
{
    /// <summary>
    /// Session keys of the live-edit module.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// The user whose details are being edited.
        /// </summary>
        public const string SESSION_USER = "User";
    }
}
