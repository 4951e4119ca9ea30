/*
 * Puts an unlabelled link button in the container div; Button exposes it so a page can attach a
 * click handler, and Text sets its caption.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls {
	public class SubmitButtonComponent : FormComponent {
		public string Text { get { return mButton.Text; } set { mButton.Text = value; } }
		public LinkButton Button { get { return mButton; } }

		private LinkButton mButton;

		public SubmitButtonComponent() {
			mButton = new LinkButton();
			controlContainer.Controls.Add(mButton);
		}
	}
}
