/*
 * Puts a plain text box after the inherited label inside the container div; Value reads and writes
 * the box's text directly.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls {
	public class UserNameComponent : TitledFormComponent {
		public string Value { get { return mInput.Text; } set { mInput.Text = value; } }

		private TextBox mInput;

		public UserNameComponent() {
			mInput = new TextBox();
			controlContainer.Controls.Add(mInput);
		}
	}
}
