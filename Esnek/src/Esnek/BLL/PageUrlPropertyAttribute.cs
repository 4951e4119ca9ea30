/*
 * Builds the edit UI for a property that holds a page URL. CreateControl returns a "form-group"
 * div containing, in order, a label with Title, a text box named after the property, an extra
 * hidden-input literal when the property is required, and an input marked as a page tree view. The
 * tree input's data-type attribute carries the text box ID and an optional page-type filter.
 */
using System.Linq;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Esnek.DAL;


namespace Esnek.BLL
{
    public class PageUrlPropertyAttribute : DisplayablePropertyAttribute
    {
        public string DefaultValue { get; set; }
        public string Title { get; set; }
        public string[] PageTypeFilter { get; set; }

        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            TextBox txt = new TextBox();
            txt.ID = name;


            // If ModifyValue yields null, the text box falls back to DefaultValue.
            txt.Text = CommonMethods.ModifyValue<string>(value) ?? DefaultValue;

            Literal literal = null;

            if (IsRequired)
            {
                // The text box gets " form-control" only for required properties.
                txt.CssClass = txt.CssClass + " form-control";

                literal = new Literal();
                literal.Text = string.Format("<input type='hidden' onclick='return function(event){{reqiredFieldValidator(event, {0})}}' />", txt.ID, Title);
            }

            string filter = string.Empty;

            // The filter stays empty when PageTypeFilter is null. For example, {"A","B"} becomes
            // "[A,B]".
            if (PageTypeFilter != null) filter = string.Format("[{0}]", string.Join(",", PageTypeFilter));

            var tree = new HtmlGenericControl("input");
            tree.Attributes["data-page"] = "treeview";
            // For a text box "Url" with that filter, this gives "Url|[A,B]". With no filter it
            // gives "Url|".
            tree.Attributes["data-type"] = string.Format("{0}|{1}", txt.ID, filter);
            tree.Attributes["class"] = "page_tree tree form-control";

            var label = new Label();

            label.Text = Title;
            label.CssClass = "control-label";

            var main = new HtmlGenericControl("div");
            main.Attributes.Add("class", "form-group");



            main.Controls.Add(label);
            main.Controls.Add(txt);

            // The literal exists only when IsRequired was true, and it sits between the text box
            // and the tree.
            if (literal != null)
                main.Controls.Add(literal);

            main.Controls.Add(tree);

            return main;
        }
    }
}
