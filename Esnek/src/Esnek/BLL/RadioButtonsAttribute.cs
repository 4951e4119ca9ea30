/*
 * Renders an integer-valued property as a titled group of HTML radio inputs. CreateControl builds
 * an options object from a class name, takes the group title from that object's Text property, and
 * makes one radio per public field, labelled through GetText. The incoming value either picks the
 * checked radio or, when it is a List<int>, limits which radios appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web;

namespace Esnek.BLL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RadioButtonsAttribute : DisplayablePropertyAttribute
    {
        /// <summary>
        /// Class name without a namespace. CreateControl prefixes "Esnek.BLL.", so the type must
        /// live there and have a public parameterless constructor.
        /// </summary>
        public string OptionsStructName
        {
            get { return mOptionsStructName; }
            set { mOptionsStructName = value; }
        }
        /// <summary>
        /// The radio with this value is checked when no single current value is given, which means
        /// value is null or a List&lt;int&gt;.
        /// </summary>
        public int DefaultOption
        {
            get { return mDefaultOption; }
            set { mDefaultOption = value; }
        }
        private int mDefaultOption;
        private IAttributeOptions mOptions;
        private string mOptionsStructName;
        public RadioButtonsAttribute()
        {
        }

        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            // Type.GetType returns null for an unknown name, and the CreateInstance call below
            // then throws.
            Type OptionsType = System.Type.GetType("Esnek.BLL." + this.OptionsStructName);
            this.mOptions = (IAttributeOptions)Activator.CreateInstance(OptionsType);
            string txtText = mOptions.GetType().GetProperty("Text").GetValue(mOptions, null) as string;
            HtmlGenericControl parent = new HtmlGenericControl("div");
            parent.Attributes["class"] = "radiobuttons";

            Label txt = new Label();
            txt.Text = txtText;
            txt.CssClass = "radiobuttons-title";
            parent.Controls.Add(txt);

            // Each public field becomes one radio, in the order reflection returns the fields.
            // Every field value must convert to int.
            FieldInfo[] Options = mOptions.GetType().GetFields();
            foreach (FieldInfo op in Options)
            {
                object opValueObject = op.GetValue(mOptions);
                int opValue = Convert.ToInt32(opValueObject);

                // A list acts as a filter. For example, with fields valued 1, 2 and 3 and value
                // {1, 3}, only the radios for 1 and 3 are rendered.
                if (value is List<int> && !((List<int>)value).Contains(opValue))
                {
                    continue;
                }

                HtmlGenericControl rbhold = new HtmlGenericControl("div");
                rbhold.Attributes["class"] = "radiobutton";

                Label rbText = new Label();
                rbText.Text = mOptions.GetText(opValue);
                rbhold.Controls.Add(rbText);

                HtmlGenericControl rb = new HtmlGenericControl("input");

                rb.Attributes["type"] = "radio";
                rb.Attributes["value"] = opValue.ToString();
                // All radios share the same name, so the browser posts back only the selected
                // value.
                rb.Attributes["name"] = name;

                if (value == null)
                {
                    if (this.mDefaultOption == opValue)
                    {
                        rb.Attributes["checked"] = "checked";
                    }
                }
                else if (value is List<int>)
                {
                    if (this.mDefaultOption == opValue)
                    {
                        rb.Attributes["checked"] = "checked";
                    }
                }
                else if (opValue == (int)value)
                {
                    rb.Attributes["checked"] = "checked";
                }

                rbhold.Controls.Add(rb);

                parent.Controls.Add(rbhold);
            }

            return parent;
        }
    }
}
