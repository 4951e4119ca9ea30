/*
 * Replaces a user's AuthorizedRoles string with a single role name. If the current page user's
 * username equals the superuser name, the change goes straight through a SubSonic repository.
 * Anyone else goes through WebCopyDAL instead, which cannot change users whose RoleNames equal the
 * admin or authorizer role.
 */
using System;
using System.Linq;
using Esnek.DAL;
using Esnek.BLL;
using SubSonic.Repository;

namespace Esnek.Admin
{
    public class RoleUpdater
    {

        public void AddUserRole(string roleName, string userID)
        {
            // An empty role name makes the whole call do nothing, and the user ID is never parsed
            // in that case.
            if (roleName != string.Empty)
            {
                makm_user user;
                string superuser = Common.GetSuperUsername();
                string currentuser = ((UserProfile)Common.GetPageData(PageDataItems.User)).SimpleUser.Username;
                // The match is an exact string comparison of usernames.
                if (superuser == currentuser)
                {
                    int userid = Convert.ToInt32(userID);
                    SimpleRepository rep = new SimpleRepository("esn", SimpleRepositoryOptions.RunMigrations);
                    user = rep.Single<makm_user>(userid);
                    user.AuthorizedRoles = roleName;
                    rep.Update(user);
                }
                else
                {
                    using (WebCopyDAL dal = new WebCopyDAL())
                    {
                        user = dal.GetUserByUserID(Convert.ToInt32(userID));
                        if (user != null)
                        {
                            // A user who is not found, or whose RoleNames is exactly the admin or
                            // authorizer role, is left unchanged and no error is raised.
                            if (user.RoleNames != Constants.AdminRoleName && user.RoleNames != Constants.AuthorizerRoleName)
                            {
                                user.AuthorizedRoles = roleName;
                                dal.Update(user);
                            }
                        }
                    }
                }
            }
        }
    }
}
