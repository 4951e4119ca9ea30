/*
 * Builds the editor for an image URL property: a div with a title label, a text box, an optional
 * required marker, a clickable square and a hidden file input. The text box ID is set from the
 * name argument. Every client-side hook (data-for, showModal, the upload id, __shtIgm) is derived
 * from that ID, so the name links all the pieces.
 */
#region

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

#endregion

namespace Esnek.BLL
{
   public class ImageUrlPropertyAttribute : DisplayablePropertyAttribute
   {
      public string DefaultValue { get; set; }

      public string Title { get; set; }

      public override Control CreateControl(object PropertyOwner, object value, string name)
      {
         var div = new HtmlGenericControl("div");
         div.Attributes["class"] = "image-url-property";
         Label label = new Label();
         label.Text = Title;
         label.CssClass = "title";
         div.Controls.Add(label);

         TextBox textBox1 = new TextBox();
         textBox1.ID = name;
         // DefaultValue is used only when the converted value is null; an empty string from the
         // conversion is kept.
         textBox1.Text = CommonMethods.ModifyValue<string>(value) ?? DefaultValue;
         div.Controls.Add(textBox1);

         if (IsRequired)
         {
            // Appending keeps any existing classes. The span's data-for holds the same ID, so the
            // marker stays matched to this box.
            textBox1.CssClass = textBox1.CssClass + " required-area";
            var literal = new Literal();
            literal.Text = string.Format("<span class='required-message' data-for='{0}'>{1}</span>",
                                         textBox1.ID, Title);
            div.Controls.Add(literal);
         }

         var newImageContainer = new HtmlGenericControl("fieldset");
         newImageContainer.Attributes["style"] =
            "cursor: pointer; padding:0px; border:1px solid gray; height:52px; width:52px;";
         newImageContainer.Attributes["onclick"] = string.Format("showModal('{0}');", textBox1.ID);
         newImageContainer.Attributes["title"] = "Seç";
         div.Controls.Add(newImageContainer);

         var uploadContainer = new HtmlGenericControl("span");
         uploadContainer.Attributes["style"] = "display:none";
         var fileInput = new HtmlGenericControl("input");
         // For name "logo", the file input's id and name are both "imageUpload_logo".
         string uploadId = "imageUpload_" + textBox1.ID;
         fileInput.Attributes["type"] = "file";
         fileInput.Attributes["name"] = uploadId;
         fileInput.Attributes["id"] = uploadId;
         fileInput.Attributes["onchange"] = string.Format("uploadImage('{0}');", uploadId);
         fileInput.Attributes["onclick"] = string.Format("__shtIgm(\"{0}\");", textBox1.ID);
         uploadContainer.Controls.Add(fileInput);
         div.Controls.Add(uploadContainer);

         return div;
      }
   }
}
