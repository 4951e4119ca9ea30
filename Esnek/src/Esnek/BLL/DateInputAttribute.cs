/*
 * Produces a date-entry control by taking the titled text box layout from the base attribute,
 * adding an input-date CSS class to its inner text box and appending a fixed date input element to
 * the same container.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Esnek.BLL
{
    public class DateInputAttribute : TitledTextBoxAttribute
    {
        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            Control parent;
            TextBox inputBox;
            parent = base.CreateControl(PropertyOwner, value, name);
            inputBox = (TextBox)CommonMethods.FindControlRecursive(parent, name);
            AttributeCollection attr = inputBox.Attributes;
            // Appending keeps any classes the base already set; when there were none, the result
            // is " input-date" with a leading space.
            attr["class"] = attr["class"] + " input-date";
            parent.Controls.Add(new Literal { Text = string.Format(@"<input class=""form-control input-date text-box single-line"" data-val=""true""data-val-date=""The field Creation date must be a date."" data-val-required=""The Creation date field is required."" id=""CreationDate"" name=""CreationDate"" type=""text"" value="""" />", inputBox.ID) });
            return parent;
        }
    }
}
