/*
 * Builds the ASP.NET editing markup for a property that holds a ControlFactory: a wrapper div
 * containing a title, a div of the factory's current outputs, and a "Configure Outputs" button.
 * The factory comes from the passed value, or, when that is null, from the request's ContainerID
 * query parameter, which may be remapped through data access in preview mode. For each output,
 * reflection collects its database-mapped properties, sorts them by SortNo and emits either the
 * attribute's own control or a hidden field. Hidden fields carry pipe-separated metadata, and
 * inline script registers each output box with client-side code. The button is disabled for
 * HyperLink outputs when no menu data exists or every available menu already has an output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Esnek.DAL;
using System.Data;

namespace Esnek.BLL
{
    public class ControlFactoryAttribute : DisplayablePropertyAttribute
    {
        /// <summary>
        /// Must be non-null and non-empty: the list copy below throws on null, and the first entry
        /// is passed to the configure script.
        /// </summary>
        public string[] OutputTypes { get; set; }
        public string Title { get; set; }
        public string CssClass { get; set; }

        /// <summary>
        /// PropertyOwner must implement IObjectType, because its ID is written into every hidden
        /// field and the onclick script. If OutputTypes includes HyperLink, it must also be a
        /// Control placed on a Page. A non-null value must be a ControlFactory, or the cast throws.
        /// </summary>
        public override System.Web.UI.Control CreateControl(object PropertyOwner, object value, string name)
        {
            ControlFactory cf = null;
            object previewValue = null;
            bool isPreview = false;

            System.Web.UI.HtmlControls.HtmlGenericControl divWrapper = null;
            System.Web.UI.HtmlControls.HtmlGenericControl divTitle = null;
            System.Web.UI.HtmlControls.HtmlGenericControl divOutputs = null;
            System.Web.UI.HtmlControls.HtmlGenericControl divBox = null;
            System.Web.UI.WebControls.Literal litTitle = null;

            System.Web.UI.WebControls.HiddenField hfWrapper = null;
            System.Web.UI.WebControls.HiddenField hfVal = null;
            List<string> outputTypes = null;
            bool canConfigureOutputs = false;
            Esnek.DAL.ContentDataAccess dao = null;
            DataTable dtMenu = null;
            System.Web.UI.HtmlControls.HtmlGenericControl divSelectedOutputs = null;
            System.Web.UI.WebControls.Button btnConfigureOutputs = null;
            System.Web.UI.HtmlControls.HtmlGenericControl divInnerOutputs = null;

            if (value != null)
            {
                cf = (ControlFactory)value;
            }
            else
            {
                cf = new ControlFactory();
                cf.ContainerID = System.Web.HttpContext.Current.Request.QueryString["ContainerID"];
                previewValue = System.Web.HttpContext.Current.Request.QueryString["Preview"];
                isPreview = false;
                // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                // FormatException on other text; a missing parameter leaves preview off.
                if (previewValue != null)
                {
                    isPreview = Convert.ToBoolean(previewValue);
                }
                if (isPreview)
                {
                    dao = new Esnek.DAL.ContentDataAccess();
                    // In preview the container ID from the query string is replaced by the one
                    // data access resolves for ViewMode.Preview.
                    cf.ContainerID = dao.GetZoneContainerID(cf.ContainerID, ViewMode.Preview);
                }
            }

            divWrapper = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // With CssClass "menu" the class is "controlFactory menu"; a null CssClass leaves
            // "controlFactory ".
            divWrapper.Attributes["class"] = string.Concat("controlFactory ", CssClass);

            divTitle = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            divTitle.InnerText = Title;
            divWrapper.Controls.Add(divTitle);

            divOutputs = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // For name "Links" the ID is "wrapperLinks"; the onclick script below passes the same
            // ID.
            divOutputs.ID = string.Concat("wrapper", name);
            divOutputs.Attributes["class"] = "outputs";

            // The required marker span is itself a child of divOutputs, which the menu count check
            // further down subtracts.
            if (IsRequired)
            {
                divOutputs.Attributes["class"] = string.Concat(divOutputs.Attributes["class"], " required");
                litTitle = new System.Web.UI.WebControls.Literal();
                litTitle.Text = string.Format("<span id=\"{0}_required\" class=\"required\">{1}</span>", divOutputs.ID, Title);
                divOutputs.Controls.Add(litTitle);
            }

            foreach (IControlFactoryOutput output in cf.Controls)
            {
                Type outputType = output.GetType();
                System.Collections.Generic.List<ObjectProperty> ops = new System.Collections.Generic.List<ObjectProperty>();
                //gather properties of object
                foreach (System.Reflection.PropertyInfo pi in outputType.GetProperties())
                {
                    // With inherit set to false, only attributes declared directly on the property
                    // are read; a property carrying two mapping attributes yields two entries.
                    foreach (IDatabaseMappedProperty attrib in pi.GetCustomAttributes(typeof(IDatabaseMappedProperty), false))
                    {
                        ObjectProperty op = new ObjectProperty();
                        op.Property = pi;
                        op.DBProperty = attrib;
                        if (attrib is DisplayablePropertyAttribute)
                        {
                            // Mapping attributes that are not displayable keep ObjectProperty's
                            // default SortNo.
                            op.SortNo = (attrib as DisplayablePropertyAttribute).SortNo;
                        }
                        ops.Add(op);
                    }
                }

                // List.Sort is not stable, so properties with equal SortNo may appear in any
                // order.
                ops.Sort(delegate(ObjectProperty a, ObjectProperty b)
                {
                    return a.SortNo.CompareTo(b.SortNo);
                });

                hfVal = new System.Web.UI.WebControls.HiddenField();
                hfVal.ID = string.Concat("hf", output.ID);

                // Outputs from the assembly named "Dalmedor" are identified by their short class
                // name alone. Outputs from any other assembly get "Namespace.Class, AssemblyName",
                // so the type can be resolved from outside that assembly.
                if (outputType.Assembly.FullName.StartsWith("Dalmedor,"))
                {
                    // Four fields: type name, container ID, owner ID, owning object ID, e.g.
                    // "TextOutput|7|3|42".
                    hfVal.Value = string.Format("{0}|{1}|{2}|{3}", outputType.Name, cf.ContainerID, output.OwnerID, (PropertyOwner as IObjectType).ID);
                }
                else
                {
                    // Keeps the simple assembly name, the text before the first comma of the
                    // assembly's full name.
                    string AssemblyName = outputType.Assembly.FullName.Split(new char[] { ',' })[0];
                    string ClassNameWithNamespace = outputType.FullName;
                    string FullName = string.Concat(ClassNameWithNamespace, ", ", AssemblyName);
                    hfVal.Value = string.Format("{0}|{1}|{2}|{3}", FullName, cf.ContainerID, output.OwnerID, (PropertyOwner as IObjectType).ID);
                }

                divBox = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
                // For output ID 12 this gives "hf12" and the box "wrapperhf12".
                divBox.ID = string.Concat("wrapper", hfVal.ID);
                divBox.Attributes["class"] = "varWrapper";
                divBox.Controls.Add(hfVal);

                foreach (ObjectProperty op in ops)
                {
                    PropertyInfo pi = op.Property;
                    string propName = pi.Name;
                    // Only properties that have an entry in the output's PropertyIDs are rendered;
                    // that entry's value forms the field name.
                    if (!output.PropertyIDs.ContainsKey(propName))
                    {
                        continue;
                    }

                    IDatabaseMappedProperty dbProp = op.DBProperty;
                    // Hands this attribute's ScriptBag to the child attribute so scripts it
                    // registers collect in the same bag.
                    dbProp.ScriptBag = ScriptBag;
                    object propValue = pi.GetValue(output, null);

                    // Controls that need several inputs receive a dictionary. It holds the
                    // property's own value under "Value" and each named input property's
                    // value under that property's name. Every input name must be a property of the
                    // output type.
                    if (dbProp is IHasInputProperties)
                    {
                        Dictionary<string, object> dicPropValues = new Dictionary<string, object>();
                        dicPropValues["Value"] = propValue; // prop value of the actual object
                        foreach (string inputName in (dbProp as IHasInputProperties).InputProperties)
                        {
                            PropertyInfo piHasIP = outputType.GetProperty(inputName);
                            dicPropValues[inputName] = piHasIP.GetValue(output, null);
                        }
                        propValue = dicPropValues;
                    }

                    string type = pi.PropertyType.Name;
                    // Nullable types are reported by their underlying name, so int? gives "Int32"
                    // instead of "Nullable`1".
                    if (pi.PropertyType.IsGenericType && pi.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        type = pi.PropertyType.GetGenericArguments()[0].Name;
                    }

                    string fieldName = null;
                    // Displayable attributes render their own input and get a five-field hidden
                    // field without the value: name, container, type, output ID, object ID.
                    if (dbProp is IDisplayable)
                    {
                        fieldName = string.Concat("prop", output.PropertyIDs[propName].ToString());
                        divBox.Controls.Add((dbProp as IDisplayable).CreateControl(output, propValue, fieldName));

                        hfWrapper = new System.Web.UI.WebControls.HiddenField();
                        hfWrapper.ID = fieldName;
                        hfWrapper.Value = string.Format("{0}|{1}|{2}|{3}|{4}", propName, cf.ContainerID, type, output.ID, (PropertyOwner as IObjectType).ID);
                        divBox.Controls.Add(hfWrapper);
                    }
                    else
                    {
                        hfWrapper = new System.Web.UI.WebControls.HiddenField();
                        fieldName = string.Concat("prop", output.PropertyIDs[propName].ToString());
                        hfWrapper.ID = fieldName;
                        // Other attributes get six fields with the value first; Convert.ToString
                        // turns a null value into an empty string.
                        hfWrapper.Value = string.Format("{0}|{1}|{2}|{3}|{4}|{5}", Convert.ToString(propValue), propName, cf.ContainerID, type, output.ID, (PropertyOwner as IObjectType).ID);
                        divBox.Controls.Add(hfWrapper);
                    }
                }

                litTitle = new System.Web.UI.WebControls.Literal();
                // Registers the box with client-side code under the factory's name, after the
                // box's other controls are added.
                litTitle.Text = string.Format("<script type=\"text/javascript\">cpRegisterOutput('{0}', '{1}');</script>", divBox.ID, name);
                divBox.Controls.Add(litTitle);
                if (divBox.Controls.Count > 0)
                {
                    divOutputs.Controls.Add(divBox);
                }
            }
            divWrapper.Controls.Add(divOutputs);

            outputTypes = new List<string>(OutputTypes);
            canConfigureOutputs = true;
            if (outputTypes.IndexOf("HyperLink") >= 0)
            {
                dao = new Esnek.DAL.ContentDataAccess();
                // The menu lookup is keyed on the ID of the owner control's Page.
                dtMenu = dao.GetAvailableMenus((PropertyOwner as System.Web.UI.Control).Page.ID);
                if (dtMenu == null)
                {
                    canConfigureOutputs = false;
                }
                // The required title, when shown, is a child of divOutputs too and is no output.
                else if (dtMenu.Rows.Count == divOutputs.Controls.Count - (IsRequired ? 1 : 0))
                {
                    canConfigureOutputs = false;
                }
            }

            divSelectedOutputs = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            divSelectedOutputs.Attributes["class"] = "selectedOutputs";
            btnConfigureOutputs = new System.Web.UI.WebControls.Button();
            btnConfigureOutputs.ID = string.Concat("btnConfigureOutputs", name);
            btnConfigureOutputs.CssClass = "button";
            btnConfigureOutputs.Text = "Configure Outputs";
            if (!canConfigureOutputs)
            {
                btnConfigureOutputs.Enabled = false;
            }
            // Only the container ID is JavaScript-encoded; the other four arguments go into the
            // quoted script as they are.
            btnConfigureOutputs.Attributes["onclick"] = string.Format("cpConfigureOutputs('{0}', '{1}', '{2}', '{3}', '{4}');", divOutputs.ID, OutputTypes[0], name, System.Web.HttpUtility.JavaScriptStringEncode(Convert.ToString(cf.ContainerID)), (PropertyOwner as IObjectType).ID);
            divSelectedOutputs.Controls.Add(btnConfigureOutputs);

            divInnerOutputs = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Empty hidden div inside the selected-outputs section.
            divInnerOutputs.Attributes["style"] = "display:none";
            divSelectedOutputs.Controls.Add(divInnerOutputs);
            divWrapper.Controls.Add(divSelectedOutputs);

            // Children in order: title div, outputs div, selected-outputs div holding the button.
            return divWrapper;
        }
    }
}
