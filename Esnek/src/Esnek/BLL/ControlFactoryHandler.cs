/*
 * Builds an HTML fragment for a control type named in the query string and writes it as the
 * response body. The type is resolved, instantiated and checked against IControlFactoryOutput, and
 * its properties that carry IDatabaseMappedProperty attributes are collected, sorted by SortNo and
 * filtered by the user's roles. Each remaining property becomes either a displayable control with
 * a hidden metadata field, or a single hidden value field, all inside one div. One script list is
 * shared with every attribute through ScriptBag and emitted once at the end. The counter num
 * advances once per emitted property and once more at the end, and its final value is shown in a
 * span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Principal;
using System.Reflection;

namespace Esnek.BLL
{
    /// <summary>
    /// Handles requests of the form : ControlFactory.ashx?class=..&owner=..&containerid=..&objectID=..&num=..
    /// </summary>
    public class ControlFactoryHandler : IHttpHandler
    {

        /// <summary>
        /// Here we create the desired control.
        /// This handler expects a class in request. It creates a control and generic markup properties that would tie the controller with the control.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            var query = context.Request.QueryString;
            var typeName = query["class"];
            string ownerID = query["owner"];
            string containerID = query["containerid"];
            string objectID = query["objectID"];
            // Convert.ToInt32 turns a missing num into 0, but a non-numeric value throws a
            // FormatException.
            var num = Convert.ToInt32(query["num"]);

            //Get type mentioned in the query.
            Type type;

            if (typeName.IndexOf(",") >= 0)
                type = Type.GetType(typeName.Replace("Version=1.0.0.0,", ""));
            else
                type = Type.GetType("Esnek.BLL." + typeName);

            // Interfaces count as abstract, so only concrete IControlFactoryOutput types reach
            // Activator; anything else ends the request with a 400.
            if (type == null || type.IsAbstract || !typeof(IControlFactoryOutput).IsAssignableFrom(type))
                throw new HttpException(400, "Unknown control type.");

            //Create control

            IControlFactoryOutput ctrl = (IControlFactoryOutput)Activator.CreateInstance(type);
            ctrl.ContainerID = containerID;
            // The first five characters of owner are dropped for the control. The hidden field and
            // registerOwner script still use the full value. An owner shorter than five characters
            // throws.
            ctrl.OwnerID = ownerID.Substring(5);
            ctrl.ObjectID = objectID;
            // With num=3 the control and its hidden field get ID "Control_3", and the container
            // becomes "GenericDataBrowse_Control_3".
            ctrl.ID = "Control_" + num.ToString();

            HtmlGenericControl container = new HtmlGenericControl("div");
            HiddenField hidden = new HiddenField();
            hidden.ID = ctrl.ID;
            hidden.Value = string.Format("{0};{1};{2};{3}", typeName, containerID, ownerID, objectID);

            container.ID = "GenericDataBrowse_" + hidden.ID;
            container.Attributes["class"] = "ControlFactory";

            container.Controls.Add(hidden);

            List<string> scriptBag = new List<string>();

            PropertyInfo[] properties = type.GetProperties();
            List<ObjectProperty> objectProperties = new List<ObjectProperty>();

            foreach (PropertyInfo prop in properties)
            {
                // Each matching attribute on a property becomes its own entry, so one property can
                // be emitted more than once.
                object[] attributes = prop.GetCustomAttributes(typeof(IDatabaseMappedProperty), false);

                foreach (object attribute in attributes)
                {
                    ObjectProperty info = new ObjectProperty();
                    info.Property = prop;
                    info.DBProperty = (IDatabaseMappedProperty)attribute;

                    // Only DisplayablePropertyAttribute supplies SortNo; other attributes keep
                    // ObjectProperty's initial SortNo. List.Sort is not stable, so entries with
                    // equal SortNo may come out in any order.
                    if (attribute is DisplayablePropertyAttribute)
                    {
                        info.SortNo = ((DisplayablePropertyAttribute)attribute).SortNo;
                    }

                    objectProperties.Add(info);
                }
            }

            //Sort properties according to SortNo property.
            objectProperties.Sort(delegate(ObjectProperty a, ObjectProperty b)
            {
                return a.SortNo.CompareTo(b.SortNo);
            });

            foreach (ObjectProperty objectProperty in objectProperties)
            {
                PropertyInfo prop = objectProperty.Property;
                string propertyName = prop.Name;

                IDatabaseMappedProperty p = objectProperty.DBProperty;

                // A null role list means no check. Otherwise the user must be in at least one
                // listed role, and an empty list skips the property. Skipped properties do not
                // advance num.
                if (p.AuthorizedRoles != null)
                {
                    IPrincipal user = HttpContext.Current.User;
                    bool isAuthorized = false;

                    foreach (string role in p.AuthorizedRoles)
                    {
                        isAuthorized = user.IsInRole(role);

                        if (isAuthorized)
                            break;
                    }

                    if (!isAuthorized)
                        continue;
                }

                // The increment comes before use, so with num=3 the first emitted property is
                // numbered 4.
                num++;

                p.ScriptBag = scriptBag;

                object value = prop.GetValue(ctrl, null);

                if (p is IHasInputProperties)
                {
                    Dictionary<string, object> inputs = new Dictionary<string, object>();
                    // For attributes that declare inputs, the value becomes a dictionary holding
                    // "Value" plus each named property of the control. A name that is not a public
                    // property makes GetProperty return null and throws.
                    inputs["Value"] = value;

                    IHasInputProperties hasInputs = p as IHasInputProperties;

                    foreach (string inputName in hasInputs.InputProperties)
                    {
                        PropertyInfo inputProperty = type.GetProperty(inputName);
                        inputs[inputName] = inputProperty.GetValue(ctrl, null);
                    }

                    value = inputs;
                }

                string typeOfProperty = prop.PropertyType.Name;

                // int? is reported as "Int32" and ObjectCollection<T> as
                // "DatabaseMappedObjectProperties". Other generic types keep their raw Name, such
                // as "List`1".
                if (prop.PropertyType.IsGenericType)
                {
                    Type definition = prop.PropertyType.GetGenericTypeDefinition();

                    if (definition == typeof(Nullable<>))
                        typeOfProperty = prop.PropertyType.GetGenericArguments()[0].Name;
                    else if (definition == typeof(ObjectCollection<>))
                        typeOfProperty = "DatabaseMappedObjectProperties";
                }

                string controlID;

                if (p.MemberOf != null)
                {
                    // For MemberOf type Esnek.BLL.Foo in assembly Esnek, bound property Bar and
                    // property Baz, the ID is "Esnek_BLL_Foo__Esnek__Bar__Baz". This branch adds
                    // no metadata field.
                    controlID = string.Format("{0}__{1}__{2}__{3}", p.MemberOf.FullName.Replace(".", "_"), p.MemberOf.Assembly.GetName().Name, p.BoundPropertyName, propertyName);

                    if (p is IDisplayable)
                    {
                        IDisplayable displayable = p as IDisplayable;

                        container.Controls.Add(displayable.CreateControl(ctrl, value, controlID));
                    }
                    else
                    {
                        HiddenField valueField = new HiddenField();
                        valueField.ID = controlID;
                        valueField.Value = Convert.ToString(value);

                        container.Controls.Add(valueField);
                    }
                }
                else if (p is IDisplayable)
                {
                    IDisplayable displayable = p as IDisplayable;

                    controlID = "Input_" + num.ToString();

                    container.Controls.Add(displayable.CreateControl(ctrl, value, controlID));

                    HiddenField info = new HiddenField();
                    info.ID = controlID;
                    // The metadata is propertyName;containerID;typeOfProperty;control ID;objectID,
                    // which ties the input back to its property and control.
                    info.Value = string.Format("{0};{1};{2};{3};{4}", propertyName, containerID, typeOfProperty, ctrl.ID, objectID);

                    container.Controls.Add(info);

                    // Text editors also get an initTextEditor call with the JavaScript-encoded
                    // container ID and objectID.
                    if (p is TextEditorAttribute)
                    {
                        Literal editorScript = new Literal();
                        editorScript.Text = string.Format("<script type=\"text/javascript\">initTextEditor('{0}', '{1}');</script>", HttpUtility.JavaScriptStringEncode(container.ID), HttpUtility.JavaScriptStringEncode(objectID));

                        container.Controls.Add(editorScript);
                    }
                }
                else
                {
                    HiddenField valueField = new HiddenField();
                    valueField.ID = "ValueOf_" + num.ToString();
                    // Properties that are neither member-bound nor displayable carry their value
                    // first, followed by the same metadata fields as displayable inputs.
                    valueField.Value = string.Format("{0};{1};{2};{3};{4};{5}", Convert.ToString(value), propertyName, containerID, typeOfProperty, ctrl.ID, objectID);

                    container.Controls.Add(valueField);
                }
            }

            // The counter is advanced once more so the span shows the next unused number. Starting
            // at 3 with two emitted properties, they take 4 and 5 and the span shows 6.
            num++;

            HtmlGenericControl counter = new HtmlGenericControl("span");
            counter.InnerText = string.Format("{0}", num.ToString());

            container.Controls.Add(counter);

            Literal ownerScript = new Literal();
            ownerScript.Text = string.Format("<script type=\"text/javascript\">registerOwner('{0}', '{1}');</script>", HttpUtility.JavaScriptStringEncode(container.ID), HttpUtility.JavaScriptStringEncode(ownerID));

            container.Controls.Add(ownerScript);

            Literal scripts = new Literal();
            // The collected script fragments are joined with no separator. An empty bag still
            // yields an empty script element.
            scripts.Text = "<script type=\"text/javascript\">" + string.Join("", scriptBag.ToArray()) + "</script>";

            container.Controls.Add(scripts);

            // The whole container tree is rendered to a string and written as the text/plain body.
            string html = CommonMethods.RenderControl(container);

            context.Response.Write(html);
        }

        #region IHttpHandler Members

        /// <summary>
        /// Not required
        /// </summary>
        public bool IsReusable
        {
            // Returning false makes ASP.NET use a new handler instance for each request.
            get { return false; }
        }
    
        #endregion
    }
}
