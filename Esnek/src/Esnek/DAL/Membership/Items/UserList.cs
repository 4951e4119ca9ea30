/*
 * A user list type with only a parameterless constructor and no members.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;


namespace Esnek.DAL.Membership.Items
{
    public class UserList
    {
        public UserList() : base() { }
    }
}
