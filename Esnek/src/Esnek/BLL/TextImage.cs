/*
 * Holds a title, image location, link and text, each with an editor attribute giving its label and
 * order, plus a stored SortNo. Both constructors finish with SetDefaultValues, so it runs after
 * the base constructor has been given the DataRow.
 */
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Esnek.BLL
{
    public class TextImage : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        #region Constructors

        public TextImage() { SetDefaultValues(); }
        public TextImage(DataRow CustomProperty) : base(CustomProperty) { SetDefaultValues(); }

        #endregion

        #region Properties

        [TitledTextBox(Title = "Başlık :", SortNo = 100)]
        public string Title { get; set; }
        [ImageUrlProperty(Title = "Resim Konumu :", SortNo = 200)]
        public string ImageUrl { get; set; }
        [UrlProperty(Title = "Bağlantı Adresi :", SortNo = 300)]
        public string ImageLink { get; set; }
        [TextEditor(Title = "Metin :", Height = "auto", SortNo = 400)]
        public string Text { get; set; }
        [DBProperty]
        public int SortNo { get; set; }
        #endregion

        /// <summary>
        /// Gives each editable text property that is still null the DefaultValue of its editor
        /// attribute, when the attribute has one.
        /// </summary>
        private void SetDefaultValues()
        {
            // Public properties, inherited ones included, are scanned.
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.PropertyType != typeof(string) || !property.CanWrite)
                    continue;

                // Attributes derived from DisplayablePropertyAttribute match too.
                foreach (object attribute in property.GetCustomAttributes(typeof(DisplayablePropertyAttribute), true))
                {
                    // DefaultValue is found by name on the attribute's runtime type, so attributes
                    // lacking it are skipped.
                    PropertyInfo defaultValue = attribute.GetType().GetProperty("DefaultValue");
                    // Only nulls are replaced. A non-null default from the first attribute stops
                    // later attributes from overriding it.
                    if (defaultValue != null && defaultValue.PropertyType == typeof(string) && property.GetValue(this, null) == null)
                        property.SetValue(this, defaultValue.GetValue(attribute, null), null);
                }
            }
        }
    }
}
