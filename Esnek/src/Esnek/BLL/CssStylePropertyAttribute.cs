using System;
using System.Web.UI;
using Esnek.BLL;
using SubSonic;
using System.Web.UI.WebControls;

namespace Esnek.BLL
{
    public class CssStylePropertyAttribute : TitledTextBoxAttribute
    {
        string cssStyleName;

        public string CssStyleName
        {
            get { return cssStyleName; }
            set { cssStyleName = value; }
        }

        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            #region specialHandling-Css Properties
            object style = value;
            if (value != null)
            {
                // Stored values look like "name:Npx;"; splitting at most once keeps any later
                // colons, and the unit and semicolon the script adds back are dropped, so
                // "width:12px;" shows "12" in the text box.
                string[] values = value.ToString().Split(new char[] { ':' }, 2);
                if (values.Length > 1)
                {
                    value = values[1].TrimEnd(';').Replace("px", "");
                }
            }
            #endregion

            Control control = base.CreateControl(PropertyOwner, value, name);

            HiddenField hide = new HiddenField();

            // The text box is located by the property name before the IDs are swapped, so it must
            // still carry that ID here.
            Control tb = CommonMethods.FindControlRecursive(control, name);

            // The hidden field takes the property name and the text box is renamed, so the posted
            // value is the rebuilt "name:Npx;" string, or the stored style while the box is unchanged.
            hide.ID = name;
            hide.Value = Convert.ToString(style);
            tb.ID = "txt" + name;

            string cssName = CssStyleName;

            //numericupdown
            ScriptBag.Add(string.Format(@"$(""#{1}"")[0].onchange = function() {{ 
                        $(""#{0}"").val('{2}:' + $(""#{1}"").val() + ""px"" + ';');
                        
                    }};", name, tb.ID, cssName));

            control.Controls.Add(hide);

            return control;
        }
    }
}
