/*
 * Builds the editing markup for a property whose value is a SharedControlFactory: a titled
 * container, a list with one item per output in its Controls, and an Add button. For each output,
 * properties carrying attributes derived from DisplayablePropertyAttribute are gathered, sorted by
 * SortNo and rendered. An attribute that is IDisplayable renders its own control plus a hidden
 * type field; any other gets a hidden field holding type and escaped value. Hidden field IDs chain
 * the field name, output ID and property name, so posted fields can be traced back to their output
 * and property. Client script addSharedControlOutput and the removeoutput links add and remove
 * items in the browser.
 */
using System.Web.UI.WebControls;
using System.Web;
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Reflection;

namespace Esnek.BLL
{
    public class SharedControlFactoryAttribute : DisplayablePropertyAttribute
    {
        /// <summary>
        /// Output kinds the Add button may create; the first entry goes to the client script, and a
        /// "Menubar" entry turns on the menu count check.
        /// </summary>
        string[] _OutputTypes = null;
        public string[] OutputTypes
        {
            get
            {
                return _OutputTypes;
            }
            set
            {
                _OutputTypes = value;
            }
        }
        string _Title = null;
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }
        string _CssClass = null;
        public string CssClass
        {
            get
            {
                return _CssClass;
            }
            set
            {
                _CssClass = value;
            }
        }

        public override Control CreateControl(object PropertyOwner, object value, string name)
        {
            // The value is cast directly, so a value of any other type throws
            // InvalidCastException.
            var sharedControl = (SharedControlFactory)value;

            var parentContainer = new HtmlGenericControl("div");
            // When CssClass is null the class becomes "controldiv " with only a trailing space.
            parentContainer.Attributes["class"] = "controldiv " + CssClass;

            var divTitle = new HtmlGenericControl("div");
            divTitle.InnerText = Title;
            parentContainer.Controls.Add(divTitle);

            var outputList = new HtmlGenericControl("div");
            outputList.ID = "outputs_" + name;
            outputList.Attributes["class"] = "outputlist";

            if (this.IsRequired)
            {
                // Required lists also get a span with id "outputs_{name}_title" holding the title,
                // so name "Footer" gives "outputs_Footer_title".
                outputList.Attributes["class"] = outputList.Attributes["class"] + " required";

                var lblTitle = new Literal();
                lblTitle.Text = string.Format("<span id=\"{0}_title\">{1}</span>", outputList.ID, Title);
                outputList.Controls.Add(lblTitle);
            }

            foreach (ISharedControlFactoryOutput output in sharedControl.Controls)
            {
                var outputType = output.GetType();
                var properties = outputType.GetProperties();
                List<ObjectProperty> objectProperties = new List<ObjectProperty>();

                foreach (var property in properties)
                {
                    // Inherited attributes are skipped. Each matching attribute yields its own
                    // entry, so a property with two such attributes is rendered twice, and the
                    // cast below expects every one to implement IDatabaseMappedProperty.
                    object[] attributes = property.GetCustomAttributes(typeof(DisplayablePropertyAttribute), false);
                    foreach (var attribute in attributes)
                    {
                        var objectProperty = new ObjectProperty();
                        objectProperty.Property = property;
                        objectProperty.DBProperty = (IDatabaseMappedProperty)attribute;
                        if (attribute is DisplayablePropertyAttribute)
                            objectProperty.SortNo = ((DisplayablePropertyAttribute)attribute).SortNo;
                        objectProperties.Add(objectProperty);
                    }
                }

                // List.Sort is not stable, so properties with equal SortNo can come out in any
                // order.
                objectProperties.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));

                var itemContainer = new HtmlGenericControl("div");

                var hdOutput = new HiddenField();
                hdOutput.ID = string.Format("{0}_{1}_gizlifield", name, output.ID.ToString());
                // Nested type "+" becomes "." and the "System.Web.UI." prefix is dropped, so
                // "Esnek.BLL.Outer+Inner" in assembly Esnek yields "Esnek.BLL.Outer.Inner, Esnek".
                hdOutput.Value = string.Format("{0}, {1}", outputType.FullName.Replace("System.Web.UI.", "").Replace("+", "."), outputType.Assembly.GetName().Name);

                itemContainer.ID = "div_" + hdOutput.ID;
                itemContainer.Attributes["class"] = "outputitem";
                itemContainer.Controls.Add(hdOutput);

                foreach (var objectProperty in objectProperties)
                {
                    var pi = objectProperty.Property;
                    IDatabaseMappedProperty mappedProperty = objectProperty.DBProperty;
                    // The nested attribute shares this attribute's ScriptBag, so script it
                    // registers ends up in the same bag.
                    mappedProperty.ScriptBag = ScriptBag;

                    object propertyValue = pi.GetValue(output, null);

                    if (mappedProperty is IHasInputProperties)
                    {
                        var inputValues = new Dictionary<string, object>();
                        // The property's own value is stored under "Value". An input property with
                        // that same name would overwrite it.
                        inputValues["Value"] = propertyValue;

                        var inputSource = mappedProperty as IHasInputProperties;
                        var inputProperties = inputSource.InputProperties;
                        // Each named input property is read from the same output by reflection, so
                        // the nested control receives this dictionary instead of the bare value.
                        for (var i = 0; i < inputProperties.Length; i++)
                        {
                            var inputPropertyName = inputProperties[i];
                            var inputProperty = outputType.GetProperty(inputPropertyName);
                            inputValues[inputPropertyName] = inputProperty.GetValue(output, null);
                        }

                        propertyValue = inputValues;
                    }

                    // Names extend the item's hidden ID: name "Footer", output ID 3 and property
                    // "Text" give "Footer_3_gizlifield_Text".
                    var fieldName = string.Format("{0}_{1}", hdOutput.ID, pi.Name);

                    if (mappedProperty is IDisplayable)
                    {
                        var displayable = mappedProperty as IDisplayable;
                        // The nested control carries the value, so the hidden field that follows
                        // records only the property type.
                        itemContainer.Controls.Add(displayable.CreateControl(PropertyOwner, propertyValue, fieldName));

                        var hdType = new HiddenField();
                        hdType.ID = fieldName;
                        hdType.Value = string.Format("{0}, {1}", pi.PropertyType.FullName.Replace("System.Web.UI.", "").Replace("+", "."), pi.PropertyType.Assembly.GetName().Name);
                        itemContainer.Controls.Add(hdType);
                    }
                    else
                    {
                        var hdValue = new HiddenField();
                        hdValue.ID = fieldName;
                        // Written as "Type, Assembly|value". Backslashes are doubled before bars
                        // are escaped, so "a|b" becomes "a\|b" and a reader can split on the first
                        // unescaped bar. Escaping bars first would have the added backslash
                        // doubled too.
                        hdValue.Value = string.Format("{0}, {1}|{2}",
                            pi.PropertyType.FullName.Replace("System.Web.UI.", "").Replace("+", "."),
                            pi.PropertyType.Assembly.GetName().Name,
                            propertyValue.ToString().Replace("\\", "\\\\").Replace("|", "\\|"));
                        itemContainer.Controls.Add(hdValue);
                    }
                }

                var lnkRemove = new Literal();
                // The data attributes give the removal script the item container ID and the field
                // name.
                lnkRemove.Text = string.Format("<a href=\"#\" class=\"removeoutput\" data-item=\"{0}\" data-field=\"{1}\">x</a>", itemContainer.ID, name);
                itemContainer.Controls.Add(lnkRemove);

                // The container already holds the hidden field and the link, so every output
                // passes this check.
                if (itemContainer.Controls.Count > 0)
                    outputList.Controls.Add(itemContainer);
            }

            parentContainer.Controls.Add(outputList);

            var outputTypes = new List<string>(OutputTypes);
            var addEnabled = true;

            // For menubars, Add is disabled when no menu table comes back or when the list's
            // control count equals the number of available menu rows.
            if (outputTypes.IndexOf("Menubar") >= 0)
            {
                var menuDataAccess = new Esnek.DAL.ContentDataAccess();
                // PropertyOwner is cast with as and dereferenced, so it must be a Control placed
                // on a Page.
                var menus = menuDataAccess.GetAvailableMenus((PropertyOwner as Control).Page.ID);

                if (menus == null || menus.Rows.Count == outputList.Controls.Count)
                    addEnabled = false;
            }

            var divButtons = new HtmlGenericControl("div");
            divButtons.Attributes["class"] = "controlbuttons";

            var btnAdd = new Button();
            btnAdd.ID = "btnAdd_" + name;
            btnAdd.CssClass = "button";
            btnAdd.Text = "Add";

            if (!addEnabled)
                btnAdd.Enabled = false;

            // Passes the list ID, the first output type, the name twice and the owner's ID, so
            // PropertyOwner must implement IObjectType. "return false" stops the button from
            // posting back.
            btnAdd.Attributes["onclick"] = string.Format("addSharedControlOutput('{0}', '{1}', '{2}', '{3}', '{4}'); return false;",
                outputList.ID, OutputTypes[0], name, name, (PropertyOwner as IObjectType).ID);
            divButtons.Controls.Add(btnAdd);

            var divClear = new HtmlGenericControl("div");
            divClear.Attributes["class"] = "clear";
            divButtons.Controls.Add(divClear);

            parentContainer.Controls.Add(divButtons);

            return parentContainer;
        }
    }
}
