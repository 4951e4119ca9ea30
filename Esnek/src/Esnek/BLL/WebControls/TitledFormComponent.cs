/*
 * Adds a label element to the container before any derived constructor runs, so the label precedes
 * whatever input a subclass adds; Title reads and writes its text.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Esnek.BLL.WebControls {
	public abstract class TitledFormComponent : FormComponent {
		public string Title { get { return label.InnerText; } set { label.InnerText = value; } }

		protected HtmlGenericControl label;

		public TitledFormComponent() {
			label = new HtmlGenericControl("label");
			controlContainer.Controls.Add(label);
		}
	}
}
