/*
 * Defines a sortable item holding a screen-width threshold, a property key and a value, plus the
 * attribute that turns such string properties into a labelled drop-down list on a form. Each
 * displayed property carries an attribute whose SortNo orders the field and whose Title and
 * Options feed CreateControl. CreateControl builds a span with a label and a list, splitting each
 * option on its comma into value and text. An application class is also declared, whose UserData
 * counter rises by one on every read.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Configuration;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Esnek.BLL
{
    public class MobileProperty : ControlFactoryOutputBase, ISortableControlFactoryOutput
    {
        int _SortNo;

        string _LTESize;

        string _PropertyName;

        string _PropertyValue;

        #region Constructors
        public MobileProperty()
		{

        }

        /// <summary>
        /// Builds the item from a data row by handing the row to the base constructor.
        /// </summary>
        public MobileProperty(DataRow CustomProperty)
            : base(CustomProperty)
        {
        }
        #endregion

        #region Properties
		/// <summary>
		/// These options hold no comma, so each width serves as both value and shown text: "320"
		/// gives value 320 and text 320. SortNo 200, 300 and 400 give the three form fields their
		/// relative order.
		/// </summary>
		[DropDownList(Title = "Bundan Küçük-Eşitse :", SortNo = 200, Options = 
            new string[] { 
                "266",
                "320",
                "360",
                "375",
                "384",
                "400",
                "414",
                "480",
                "533",
                "568",
                "569",
                "600",
                "601",
                "640",
                "667",
                "720",
                "736",
                "768",
                "800",
                "853",
                "962",
                "1024",
                "1280",
                "1366"
            })]
        public string LTESize
        {
            get { return _LTESize; }
            set
            {
                _LTESize = value;
            }
        }

        /// <summary>
        /// Each option is "key,label". CreateControl saves the part before the comma as the value,
        /// so choosing "scale,…" stores scale in PropertyName.
        /// </summary>
        [DropDownList(Title = "Özellik", SortNo = 300, Options = 
            new string[] { 
                "scale,Ölçek",
                "fit,Ekrana Sığdır",
                "broken-margin-top,Kırılınca Üst Sınır",
                "broken-margin-left,Kırılınca Sol Sınır",
                "broken-margin-right,Kırılınca Sağ Sınır",
                "margin-top,Üst Sınır",
                "margin-left,Sol Sınır",
                "margin-right,Sağ Sınır",
                "text-align-left,Metni Sola Daya",
                "text-align-right,Metni Sağa Daya",
                "text-align-center,Metni Sola-Sağa Daya",
                "text-align-justify,Metni Yay",
                "font-size,Font Büyüklüğü",
                "line-height,Satır Yüksekliği"
            })]
        public string PropertyName
        {
            get { return _PropertyName; }
            set
            {
                _PropertyName = value;
            }
        }

        [TitledTextBox(Title = "Değer :", SortNo=400)]
        public string PropertyValue
        {
            get { return _PropertyValue; }
            set
            {
                _PropertyValue = value;
            }
        }

		[DBProperty]
        public int SortNo
        {
            get { return _SortNo; }
            set
            {
                _SortNo = value;
            }
        }
        #endregion
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DropDownListAttribute : DisplayablePropertyAttribute
    {
        int _DefaultOption;

        string _Title;

        string[] _Options;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public string[] Options
        {
            get { return _Options; }
            set { _Options = value; }
        }

        public int DefaultOption
        {
            get { return _DefaultOption; }
            set { _DefaultOption = value; }
        }

        /// <summary>
        /// Returns a span holding the Title label followed by the list, with name as the list's ID.
        /// Options must be set, since its Length is read without a null check.
        /// </summary>
        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            HtmlGenericControl html = new HtmlGenericControl("span");
            html.Attributes["class"] = "IDEx_FormListItem";

            Label label = new Label();
            label.Text = Title;
            label.CssClass = "IDEx_FormLabel";

            html.Controls.Add(label);

            // Then, create the DropDownList server control.
            DropDownList dropDownList = new DropDownList();
            dropDownList.ID = name;

            string[] CBxOptions = this.Options;

            int i = 0;

            // Loop through the array of items.
            for (i = 0; i < CBxOptions.Length; i++)
            {
                // Pull out the current drop down list selection.
                string CBxOption = CBxOptions[i];

                // Set up the elements of a single ListItem server control.
                string Value = null;
                string Text = null;

                // Check if the drop-down-list item has a text 
                if (CBxOption.IndexOf(",") > 0)
                {
                    string[] CBxOption_details = CBxOption.Split(new char[] { ',' });

                    // Store the "value" and "text" of ListItem as separate string.
                    Value = CBxOption_details[0];
                    Text = CBxOption_details[1];
                }
                else
                {
                    Value = Text = CBxOption;
                }

                // Create a new ListItem server control in each pass  
                // through the For loop.
                ListItem item = new ListItem();

                // Set its Value and Text properties, for display on
                // the browser.
                item.Value = Value;
                item.Text = Text;

                // Add the new ListItem server control to the 
                // drop-down-list server control.
                dropDownList.Items.Add(item);
            }

            // With no stored value the first option is selected. Otherwise value is cast to
            // string, which throws InvalidCastException for non-strings. The string must also
            // equal some item's Value, or the SelectedValue setter throws
            // ArgumentOutOfRangeException.
            if (value == null)
            {
                dropDownList.SelectedIndex = 0;
            }
            else
            {
                dropDownList.SelectedValue = (string)value;
            }

            html.Controls.Add(dropDownList);

            return html;
        }
    }

    /// <summary>
    /// It has the same name as the ASP.NET base class, so the base is written fully qualified.
    /// </summary>
    public class HttpApplication : System.Web.HttpApplication
    {
        int UserID;

        /// <summary>
        /// Each read adds one to UserID and returns it as text, so successive reads on one instance
        /// give "1", "2", "3".
        /// </summary>
        public string UserData
        {
            get
            {
                UserID++;
                return UserID.ToString();
            }
        }

        private void Application_Error(object sender, EventArgs e)
        {
        }
    }
}
