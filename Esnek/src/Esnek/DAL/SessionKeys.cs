/*
 * Names the session entry that holds the user profile.
 */
namespace Esnek.DAL
{
    internal static class SessionKeys
    {
        public const string UserProfile = "UserProfile";
    }
}
