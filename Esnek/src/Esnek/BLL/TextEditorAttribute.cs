/*
 * Renders a rich-text property as a div holding a title label, an editor div and a viewer div,
 * both seeded with the property's value. It then queues a jQuery ready script that gives the
 * client-side editor a flushEditor function, which copies the editor's text into both divs. The
 * editor ID is name + "_editor" and the viewer ID is name, and the script relies on these IDs.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Esnek.BLL;
using Esnek.DAL;

namespace Esnek.BLL
{	
    public class TextEditorAttribute : DisplayablePropertyAttribute
    {

		private System.String title;

		public System.String Title
		{
			get
			{
				return title;
			}

			set
			{
				title = value;
			}
		}

		private System.String height;

		public System.String Height
		{
			get
			{
				return height;
			}

			set
			{
				height = value;
			}
		}

		public override Control CreateControl(Object PropertyOwner, Object value, System.String name)
		{
			var panel = new HtmlGenericControl("div");
			panel.Attributes.Add("class", "form");

			var titleLabel = new Label();
			titleLabel.Text = this.Title;
			titleLabel.CssClass = ("htmlEditorLabel");
			panel.Controls.Add(titleLabel);

			var editor = new HtmlGenericControl("div");
			editor.ID = name + "_editor";
			editor.Attributes.Add("class", "formContainer");

			// Height goes into the CSS verbatim, so "300px" yields "z-index: 9999; height:
			// 300px;"; when it is null, no style attribute is added.
			if (this.Height != null)
			{
				editor.Attributes.Add("style", String.Format("z-index: 9999; height: {0};", this.Height));
			}

			editor.InnerHtml = CommonMethods.ModifyValue<string>(value);
			panel.Controls.Add(editor);

			var viewer = new HtmlGenericControl("div");
			viewer.ID = name;
			viewer.Attributes.Add("name", name);
			viewer.Attributes.Add("class", "formViewer");
			// The viewer starts with the same markup as the editor.
			viewer.InnerHtml = editor.InnerHtml;
			panel.Controls.Add(viewer);

			string tmpHolder;
			// Doubled braces are String.Format escapes for literal braces. GetEditor receives the
			// editor ID with hyphens turned into underscores, so "a-b_editor" becomes
			// "a_b_editor", while the jQuery selectors use the raw IDs.
			tmpHolder = String.Format(@"
			$(document).ready(function() {{
					GetEditor('{0}').flushEditor = function() {{
						var text = this.cp_oEditor.__inst.getText();
						$('#{1}').html(text);
						$('#{2}').html(text);
					}};
			}});", editor.ID.Replace('-', '_'), editor.ID, viewer.ID);
			// The script goes to ScriptBag instead of being added to the returned panel.
			ScriptBag.Add(tmpHolder);

			return panel;
		}
    }
}
