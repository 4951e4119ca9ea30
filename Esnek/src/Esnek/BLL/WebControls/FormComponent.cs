/*
 * Base for form pieces: derived constructors add their controls to the div created here, and
 * GetControl hands that div to a page to place in its control tree.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls {
	public abstract class FormComponent : Component {
		protected HtmlGenericControl controlContainer;
		public string ContainerCssClass { get; set; }
		public bool IsRequired { get; set; }
		public string ErrorText { get; set; }

		public FormComponent() {
			// Built first because base constructors run before derived ones, which then add their
			// children to this div.
			controlContainer = new HtmlGenericControl("div");
			if (ContainerCssClass != null) {
				controlContainer.Attributes["class"] = ContainerCssClass;
			}
		}

		public Control GetControl() {
			return controlContainer;
		}
	}
}
