/*
 * Holds a user record and converts it to and from ASP.NET's MembershipUser. GetMembershipUser
 * builds the provider-facing object from these fields, and UpdateFromMembershipUser copies back
 * only the fields a provider may change.
 */
using System;
using System.Collections.Generic;
using System.Web.Security;
using Esnek.BLL;

namespace Esnek.DAL.Membership.Items
{
    /// <summary>
    /// One row of the Users table with the titles of its roles.
    /// </summary>
    public class User
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string PasswordQuestion { get; set; }
        public string PasswordAnswer { get; set; }
        public string ClipboardData { get; set; }
        public bool IsApproved { get; set; }
        public DateTime LastActivityDate { get; set; }
        public DateTime LastLoginDate { get; set; }
        public DateTime LastPasswordChangedDate { get; set; }
        public DateTime LastLockoutDate { get; set; }
        public DateTime Updated { get; set; }
        public ViewMode ViewMode { get; set; }
        public IList<string> Roles { get; set; }

        /// <summary>
        /// A new user starts with an empty ID and an empty role list, so roles can be added without
        /// a null check until Roles is replaced.
        /// </summary>
        public User()
        {
            ID = "";
            Roles = new List<string>();
        }

        public MembershipUser GetMembershipUser(string providerName)
        {
            // The comment is null, the creation date is DateTime.MinValue, and the user is always
            // reported as not locked out. Password, answer, Title, ClipboardData and ViewMode are
            // not passed on.
            return new MembershipUser(providerName, Name, ID, Email, PasswordQuestion, null, IsApproved, false,
                DateTime.MinValue, LastLoginDate, LastActivityDate, LastPasswordChangedDate, LastLockoutDate);
        }

        public void UpdateFromMembershipUser(MembershipUser user)
        {
            // Only these four values are copied back; the name, password, question and other dates
            // keep their current values.
            Email = user.Email;
            IsApproved = user.IsApproved;
            LastActivityDate = user.LastActivityDate;
            LastLoginDate = user.LastLoginDate;
        }
    }
}
