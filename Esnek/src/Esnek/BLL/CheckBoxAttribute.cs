/*
 * Builds the editing control for one property: a div that holds a label showing Title and then a
 * check box whose ID is the given name, with the check box set from the current value.
 */
namespace Esnek.BLL
{
    using System.Web.UI.WebControls;

    public class CheckBoxAttribute : DisplayablePropertyAttribute
    {
        private string _title;

        public string Title
        {
            get { return this._title; }
            set { this._title = value; }
        }

        public override System.Web.UI.Control CreateControl(object PropertyOwner, object value, string name)
        {
            System.Web.UI.HtmlControls.HtmlGenericControl div = new System.Web.UI.HtmlControls.HtmlGenericControl(HiddenStrings.Get(227516));
            div.Attributes[HiddenStrings.Get(227526)] = HiddenStrings.Get(227540);
            Label label = new Label();
            label.Text = Title;
            label.CssClass = HiddenStrings.Get(227570);
            div.Controls.Add(label);
            CheckBox checkBox = new CheckBox();
            checkBox.ID = name;
            // The initial checked state comes from passing the current value through
            // CommonMethods.ModifyValue as a bool.
            checkBox.Checked = CommonMethods.ModifyValue<bool>(value);
            div.Controls.Add(checkBox);
            return div;
        }
    }
}
