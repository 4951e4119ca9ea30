/*
 * Form model for editing an existing user. It adds an optional new-password field to UserBase, and
 * leaving it empty keeps the stored password.
 */
using System.Web.UI.WebControls;
using Esnek.BLL;
using Esnek.DAL;


namespace Esnek.Admin
{
    /// <summary>
    /// Provides a class for editing existing users
    /// </summary>
    public class User : UserBase
    {
        [TitledTextBox(Title = "Yeni Şifre :", TextMode = TextBoxMode.Password, MemberOf = typeof(makm_user), BoundPropertyName = "CurrentUser", SortNo = 40)]
        public string Password { get { return string.Empty; } set { if (value != string.Empty) CurrentUser.Password = value; } }
    }
}
