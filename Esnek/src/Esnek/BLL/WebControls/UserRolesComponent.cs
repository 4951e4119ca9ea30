/*
 * Lists the role provider's roles as check boxes after the inherited label and reports which ones
 * are checked; the layout properties pass straight through to the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls {
    public class UserRolesComponent : TitledFormComponent {
        private CheckBoxList mRoleSelector;

		/// <summary>
		/// Offers every role the role provider knows.
		/// </summary>
		public UserRolesComponent() {
			mRoleSelector = new CheckBoxList();
			// Roles are read only at construction, so roles added later appear only in a newly
			// built component; each name serves as both item text and value.
			foreach (string role in Roles.GetAllRoles()) {
				mRoleSelector.Items.Add(role);
			}
			controlContainer.Controls.Add(mRoleSelector);
		}

		public string[] SelectedRoles {
			get {
				List<string> selectedRoles = new List<string>();

				// Keeps list order and builds a new array on each call, empty when nothing is
				// checked: with roles A, B, C and B, C checked, it returns [B, C].
				foreach (ListItem item in mRoleSelector.Items) {
					if (item.Selected) {
						selectedRoles.Add(item.Value);
					}
				}

				return selectedRoles.ToArray();
			}
		}

		public RepeatLayout RepeatLayout { get { return mRoleSelector.RepeatLayout; } set { mRoleSelector.RepeatLayout = value; } }
		public RepeatDirection RepeatDirection { get { return mRoleSelector.RepeatDirection; } set { mRoleSelector.RepeatDirection = value; } }
	}
}
