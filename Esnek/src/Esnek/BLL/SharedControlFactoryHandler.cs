/*
 * Answers an HTTP request with an HTML fragment for one control. A type named in the query string
 * is looked up in the Esnek.BLL namespace and instantiated. Each of its properties marked with
 * DisplayablePropertyAttribute, taken in SortNo order, becomes either a rendered input control
 * plus a hidden type field, or a single hidden field holding both type and value. Role checks
 * guard the whole request and each property. All attributes write to one shared script list, which
 * is emitted as one script block after the counter and form-type elements, and the finished div is
 * written to the response.
 */
using Esnek.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Web;

namespace Esnek.BLL
{
    /// <summary>
    /// Javascript olaylarının işlenmesi.
    /// </summary>
    public class SharedControlFactoryHandler : IHttpHandler
    {
        #region IHttpHandler Members
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";

            var queryString = context.Request.QueryString;

            // Callers outside the Users role get an empty body; only the content type has been
            // set.
            if (!context.User.IsInRole("Users"))
                return;

            var controlType = queryString["ControlType"];
            var customFormType = queryString["CustomFormType"];
            var controlInstanceID = queryString["ControlInstanceID"];
            var controlStyle = queryString["ControlStyle"];
            // The counter starts at ControlClassID and is used unchanged in the hidden instance ID
            // before any increments; Convert.ToInt32 turns a missing value into 0.
            var counter = Convert.ToInt32(queryString["ControlClassID"]);

            // The lookup tries the bare name, then the suffixes Control, Factory and Output in
            // that order; for example, ControlType=TextBox tries Esnek.BLL.TextBox before
            // Esnek.BLL.TextBoxControl.
            Type type = Type.GetType(string.Concat("Esnek.BLL.", controlType));
            if (type == null)
                type = Type.GetType(string.Concat("Esnek.BLL.", controlType, "Control"));
            if (type == null)
                type = Type.GetType(string.Concat("Esnek.BLL.", controlType, "Factory"));
            if (type == null)
                type = Type.GetType(string.Concat("Esnek.BLL.", controlType, "Output"));

            // The resolved type needs a public parameterless constructor and must implement
            // ISharedControlFactoryOutput; every property value below is read from this instance.
            var output = (ISharedControlFactoryOutput)Activator.CreateInstance(type, null);

            var controlBox = new HtmlGenericControl("div");

            var hidControlInstance = new HiddenField();

            hidControlInstance.ID = string.Format("hidCI_{0}_{1}", controlInstanceID, counter);

            // The value takes the form "FullName, AssemblyName", with backticks and plus signs
            // (generic-arity and nested-type markers) replaced by an underscore and a dot.
            hidControlInstance.Value = string.Format("{0}, {1}",
                                        type.FullName.Replace("`", "_").Replace("+", "."),
                                        type.Assembly.GetName().Name);

            controlBox.ID = string.Concat("controlBox_", hidControlInstance.ID);

            controlBox.Attributes["class"] = "controlBox";

            controlBox.Controls.Add(hidControlInstance);

            List<string> scriptBag = new List<string>();

            PropertyInfo[] propertyInfos = type.GetProperties();

            List<ObjectProperty> objectProperties = new List<ObjectProperty>();

            for (int i = 0; i < propertyInfos.Length; i++)
            {
                var pInfo = propertyInfos[i];

                // Each matching attribute instance on a property becomes its own entry, which the
                // following sort then orders.
                object[] dpAttributes = pInfo.GetCustomAttributes(typeof(DisplayablePropertyAttribute), false);
                foreach (var attr in dpAttributes)
                {
                    ObjectProperty objectProperty = new ObjectProperty();
                    objectProperty.Property = pInfo;
                    objectProperty.DBProperty = (IDatabaseMappedProperty)attr;

                    if (attr is DisplayablePropertyAttribute)
                        objectProperty.SortNo = ((DisplayablePropertyAttribute)attr).SortNo;

                    objectProperties.Add(objectProperty);
                }
            }

            // List.Sort is not stable, so properties that share a SortNo may come out in any
            // relative order.
            objectProperties.Sort(delegate(ObjectProperty a, ObjectProperty b)
                                    { return a.SortNo.CompareTo(b.SortNo); });

            foreach (var item in objectProperties)
            {
                var pInfo = item.Property;

                IDatabaseMappedProperty dbm = item.DBProperty;

                // A null AuthorizedRoles shows the property to everyone; otherwise the user needs
                // at least one listed role, so an empty array hides it.
                if (dbm.AuthorizedRoles != null)
                {
                    var user = HttpContext.Current.User;
                    bool isRoleAuthorized = false;
                    string[] roles = dbm.AuthorizedRoles;

                    for (int j = 0; j < roles.Length; j++)
                    {
                        string role = roles[j];
                        if (user.IsInRole(role))
                        {
                            isRoleAuthorized = true;
                            break;
                        }
                    }

                    if (!isRoleAuthorized)
                        continue;
                }

                // The counter advances only for properties that are shown: with ControlClassID=5
                // and three visible properties it reaches 8 here, then 9 after the loop, and that
                // is the number displayed.
                counter++;

                // Every attribute receives the same list, so scripts added while controls are
                // created build up for the final script block.
                dbm.ScriptBag = scriptBag;

                object propValue = pInfo.GetValue(output, null);

                // For these attributes the value passed on is a dictionary: "Value" holds the
                // property's own value, and each named input property adds its value, read by name
                // from the same instance.
                if (dbm is IHasInputProperties)
                {
                    Dictionary<string, object> htmlParams = new Dictionary<string, object>();
                    htmlParams["Value"] = propValue;

                    IHasInputProperties hip = dbm as IHasInputProperties;
                    string[] propNames = hip.InputProperties;

                    for (int j = 0; j < propNames.Length; j++)
                    {
                        string propName = propNames[j];

                        PropertyInfo pInfoOfInput = type.GetProperty(propName);
                        htmlParams[propName] = pInfoOfInput.GetValue(output, null);
                    }

                    propValue = htmlParams;
                }

                // Field names join the hidden instance ID and the property name, for example
                // hidCI_abc_5_Title.
                var fullPropName = string.Format("{0}_{1}", hidControlInstance.ID, pInfo.Name);

                if (dbm is IDisplayable)
                {
                    IDisplayable dsp = dbm as IDisplayable;

                    controlBox.Controls.Add(dsp.CreateControl(output, propValue, fullPropName));

                    var hidPropType = new HiddenField();
                    hidPropType.ID = fullPropName;
                    hidPropType.Value = string.Format("{0}, {1}",
                                                      pInfo.PropertyType.FullName.Replace("`", "_").Replace("+", "."),
                                                      pInfo.PropertyType.Assembly.GetName().Name);

                    controlBox.Controls.Add(hidPropType);

                    // Only text editors carry the ControlStyle query value, attribute-encoded, in
                    // a hidden input named after the box ID plus _Style.
                    if (dbm is TextEditorAttribute)
                    {
                        var litStyle = new Literal();

                        litStyle.Text = string.Format("<input type=\"hidden\" name=\"{0}_Style\" value=\"{1}\" />",
                                                      HttpUtility.HtmlAttributeEncode(controlBox.ID),
                                                      HttpUtility.HtmlAttributeEncode(controlStyle));

                        controlBox.Controls.Add(litStyle);
                    }
                }
                else
                {
                    // Properties that are not displayed are serialized as "TypeFullName,
                    // Assembly|value", and the value text gets the same backtick and plus
                    // replacement.
                    var hidPropValue = new HiddenField();
                    hidPropValue.ID = fullPropName;
                    hidPropValue.Value = string.Format("{0}, {1}|{2}",
                                                       pInfo.PropertyType.FullName.Replace("`", "_").Replace("+", "."),
                                                       pInfo.PropertyType.Assembly.GetName().Name,
                                                       propValue.ToString().Replace("`", "_").Replace("+", "."));

                    controlBox.Controls.Add(hidPropValue);
                }
            }

            counter++;

            var displayCounter = new HtmlGenericControl("span");

            displayCounter.InnerText = string.Format("{0}", counter.ToString());

            controlBox.Controls.Add(displayCounter);

            var literalCustomFormType = new Literal();

            // The form type is HTML-encoded inside a parameter1 element whose for attribute names
            // the box.
            literalCustomFormType.Text = string.Format("<parameter1 for=\"{0}\">{1}</parameter1>",
                                                       HttpUtility.HtmlAttributeEncode(controlBox.ID),
                                                       HttpUtility.HtmlEncode(customFormType));

            controlBox.Controls.Add(literalCustomFormType);

            var literalScripts = new Literal();

            // Fragments are joined with no separator, in the order the attributes added them.
            literalScripts.Text = string.Concat("<script type=\"text/javascript\">", string.Join("", scriptBag.ToArray()), "</script>");

            controlBox.Controls.Add(literalScripts);

            // The rendered markup of the div tree forms the whole response body.
            context.Response.Write(CommonMethods.RenderControl(controlBox));
        }
        #endregion
        
        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for every request.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
    }
}
