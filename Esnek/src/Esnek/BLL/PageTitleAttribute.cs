/*
 * Reuses the base class's titled text box editor. It finds the text box whose ID equals name and
 * adds a keyup script that copies a non-empty value into #editLink. It then appends a literal
 * whose text is that ID plus "_link".
 */
#region

using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace Esnek.BLL
{
   public class PageTitleAttribute : TitledTextBoxAttribute
   {
      public PageTitleAttribute()
      {
      }

      public override Control CreateControl(object PropertyOwner, object value, string name)
      {
         Control control;
         TextBox textBox;
         Literal literal;

         control = base.CreateControl(PropertyOwner, value, name);
         textBox = (TextBox) CommonMethods.FindControlRecursive(control, name);
         textBox.Attributes["onkeyup"] = "if($(this).val())$('#editLink').html($(this).val());";
         literal = new Literal();
         literal.Text = string.Format("{0}_link", textBox.ID);
         control.Controls.Add(literal);
         return control;
      }
   }
}
