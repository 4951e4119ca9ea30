/*
 * Same layout as the other titled inputs, but the text box is in password mode, so the browser
 * masks what is typed.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls {
	public class PasswordComponent : TitledFormComponent {
		public string Value { get { return mInput.Text; } set { mInput.Text = value; } }

		private TextBox mInput;

		public PasswordComponent() {
			mInput = new TextBox { TextMode = TextBoxMode.Password };
			controlContainer.Controls.Add(mInput);
		}
	}
}
