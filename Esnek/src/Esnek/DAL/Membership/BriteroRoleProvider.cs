/*
 * Implements the ASP.NET role provider by passing role queries and changes to static methods of
 * BriteroMembershipDataAccess, which holds the user and role data. The set of roles is fixed:
 * GetAllRoles returns BriteroMembershipDataAccess.DefaultRoles, and RoleExists checks names
 * against that list. Adding roles loads each user, merges the new names into its role list in
 * memory and saves it back, while removal is handed to the data layer in one call.
 */
using System;
using System.Web.Security;
using System.Collections.Generic;

namespace Esnek.DAL.Membership
{
    public class BriteroRoleProvider : RoleProvider
    {
        #region Properties

        private string _appName;
        public override string ApplicationName
        {
            get { return this._appName; }
            set { this._appName = value; }
        }
        #endregion

        public BriteroRoleProvider()
        {
            // The application name starts from configuration and can be replaced later through the
            // ApplicationName setter.
            this._appName = Configuration.Membership.DefaultApplicationName;
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            foreach (string username in usernames)
            {
                // The cast assumes GetUser returns an Items.User; each user is saved once, after
                // all requested roles have been merged in.
                Items.User user = (Items.User) BriteroMembershipDataAccess.GetUser(username);
                foreach (string roleName in roleNames)
                {
                    // Skipping roles the user already holds keeps the list free of duplicates, so
                    // a name repeated in roleNames is added only once.
                    if (!user.Roles.Contains(roleName))
                    {
                        user.Roles.Add(roleName);
                    }
                }
                BriteroMembershipDataAccess.SaveUserRoles(user);
            }
        }

        public override void CreateRole(string roleName)
        {
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            return true;
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            return null;
        }

        public override string[] GetAllRoles()
        {
            return BriteroMembershipDataAccess.DefaultRoles;
        }

        public override string[] GetRolesForUser(string username)
        {
            return BriteroMembershipDataAccess.GetRolesForUser(username);
        }

        public override string[] GetUsersInRole(string roleName)
        {
            return BriteroMembershipDataAccess.GetUsersInRole(roleName);
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            return BriteroMembershipDataAccess.IsUserInRole(username, roleName);
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            BriteroMembershipDataAccess.RemoveUsersFromRoles(usernames, roleNames);
        }

        public override bool RoleExists(string roleName)
        {
            // Array.IndexOf returns -1 when the name is absent, so a role found at index 0 still
            // gives true; the comparison is an exact, case-sensitive string match.
            return -1 < Array.IndexOf(this.GetAllRoles(), roleName);
        }

        private static string[] ToStringArray(IList<string> items)
        {
            string[] stringItems = new string[items.Count];
            items.CopyTo(stringItems, 0);
            return stringItems;
        }

        private static string[] ToStringArray(object users)
        {
            // Treats the object as a list of Items.User and copies each user's Name into the array
            // in the same order.
            string[] nameArray = new string[((System.Collections.ICollection) users).Count];
            for (int number = 0; number < nameArray.Length; number++)
            {
                nameArray[number] = ((Items.User) ((System.Collections.IList) users)[number]).Name;
            }
            return nameArray;
        }
    }

}
