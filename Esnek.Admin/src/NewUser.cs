/*
 * Form model for creating a user. It adds a required, write-only password field to UserBase, and
 * an empty value leaves CurrentUser.Password unchanged.
 */
using System.Web.UI.WebControls;
using Esnek.BLL;
using Esnek.DAL;

namespace Esnek.Admin
{
    public class NewUser : UserBase
    {
        [TitledTextBox(Title = "Şifre :", TextMode = TextBoxMode.Password, MemberOf = typeof(makm_user), BoundPropertyName = "CurrentUser", IsRequired = true, SortNo = 40)]
        public string Password { get { return string.Empty; } set { if(value!=string.Empty) CurrentUser.Password = value; } }
    }
}
