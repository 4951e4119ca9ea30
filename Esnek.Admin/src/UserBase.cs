/*
 * Base form model that binds name, surname, email and role fields to one makm_user held in
 * CurrentUser. The user is created or loaded on first access and then reused, so every property
 * reads and writes the same instance. Subclasses add the password field with SortNo 40.
 */
using System.Web.UI.WebControls;
using Esnek.BLL;
using Esnek.DAL;

namespace Esnek.Admin
{
    public class UserBase : Mapping
    {
        /// <summary>
        /// Backing field for CurrentUser. It stays null until the first access.
        /// </summary>
        makm_user currentUser;

        [DBProperty(MemberOf = typeof(makm_user))]
        public makm_user CurrentUser
        {
            get
            {
                // The user is resolved only once. Later changes to ID do not reload it.
                if (currentUser == null)
                {
                    // A null or empty ID means a new, unsaved user. Otherwise the user is loaded
                    // by numeric key through Database.GetUser.
                    if (string.IsNullOrEmpty(ID))
                        currentUser = new makm_user();
                    else
                    {
                        currentUser = Database.GetUser(ID);
                    }
                }
                return currentUser;
            }
        }

        [TitledTextBox(Title = "Ad :", MemberOf = typeof(makm_user), BoundPropertyName = "CurrentUser", IsRequired = true, SortNo = 10)]
        public string Name { get { return CurrentUser.Name; } set { CurrentUser.Name = value; } }

        [TitledTextBox(Title = "Soyad :", MemberOf = typeof(makm_user), BoundPropertyName = "CurrentUser", IsRequired = true, SortNo = 20)]
        public string Surname { get { return CurrentUser.Surname; } set { CurrentUser.Surname = value; } }

        [TitledTextBox(Title = "Email :", MemberOf = typeof(makm_user), BoundPropertyName = "CurrentUser", IsRequired = true, SortNo = 30)]
        public string Email { get { return CurrentUser.Email; } set { CurrentUser.Email = value; } }

        /// <summary>
        /// This is the same AuthorizedRoles string that RoleUpdater replaces with a single role
        /// name.
        /// </summary>
        [AllowedRoles(Title = "Roller :", MemberOf = typeof(makm_user), BoundPropertyName = "CurrentUser", SortNo = 10000)]
        public string AuthorizedRoles { get { return CurrentUser.AuthorizedRoles; } set { CurrentUser.AuthorizedRoles = value; } }

    }
}
