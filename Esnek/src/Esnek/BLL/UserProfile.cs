using System.Collections.Generic;

namespace Esnek.BLL
{
    /// <summary>
    /// The signed-in (or anonymous) user of a request: identity, roles with their permissions,
    /// and the view mode the user sees the site in.
    /// </summary>
    public class UserProfile
    {
        public string UserSID { get; set; }
        public string UserName { get; set; }
        public string UserID { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public ViewMode ViewMode { get; set; }
        public Dictionary<string, HashSet<string>> Roles { get; set; }
        public PublishProfile PublishProfile { get; set; }

        public UserProfile()
        {
            Roles = new Dictionary<string, HashSet<string>>();
        }

        public UserProfile(string userName, string userID) : this()
        {
            UserName = userName;
            UserID = userID;
        }
    }

    /// <summary>
    /// Where a user's published pages are served from.
    /// </summary>
    public class PublishProfile
    {
        public string ServerUrl { get; set; }
    }
}
