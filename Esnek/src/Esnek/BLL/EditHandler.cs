/*
 * Serves an administrator-only HTML edit form for a page, zone, part or mapping, chosen by the
 * objectType query value and loaded through ContentDataAccess. ProcessRequest loads the object,
 * passes it with a fresh Tabs container to CreateForm, then writes the rendered Tabs to the
 * response. CreateForm reflects over the object's public properties and keeps those marked with
 * DisplayablePropertyAttribute, ordered by SortNo. It drops any property the current user may not
 * see, then emits an edit control and/or a hidden field describing each remaining one. It finishes
 * with inline scripts that publish the collected client script names and the object type on a
 * global editForm object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Reflection;
using System.Collections.Specialized;
using Esnek.DAL;
using Esnek.BLL.WebControls;
using System.Web.UI;
using System.Security.Principal;
using System.Web.UI.WebControls;


namespace Esnek.BLL
{
    public class EditHandler : IHttpHandler, IObjectHandler
    {
        /// <summary>
        /// Starts empty from the constructor, so callers can push and pop without a null check; it
        /// belongs to one handler instance.
        /// </summary>
        public Stack<object> UserControlDataStack { get; set; }

        public EditHandler()
        {
            UserControlDataStack = new Stack<object>();
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html; charset=UTF-8";
            // Caching is disabled so each opening of the editor reflects the current stored
            // values.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            // Non-administrators receive an empty response with no body rather than an error
            // message.
            if (!context.User.IsInRole("Administrators"))
            {
                return;
            }

            NameValueCollection querystr = context.Request.QueryString;
            ContentDataAccess db = new ContentDataAccess();

            // Only the presence of action is checked; its value plays no part in which form is
            // built.
            if (querystr["action"] == null)
            {
                context.Response.Write("HATA!");
                return;
            }

            string objectType = querystr["objectType"];
            Tabs tabs = new Tabs();
            string containerID = querystr["containerID"];
            string objectID = querystr["objectID"];
            // The container and object IDs are combined, e.g. containerID "c1" and objectID "7"
            // give "c1_7".
            tabs.ID = containerID + "_" + objectID;

            // The page branch passes the ID straight to GetPage, while the other branches first
            // require an ID. An objectType outside "1" to "4" builds no form, but the empty Tabs
            // is still rendered below.
            if (objectType == "1")
            {
                Page page = db.GetPage(querystr["ID"]);
                CreateForm(page, tabs);
            }
            else if (objectType == "2")
            {
                if (querystr["ID"] != null)
                {
                    Zone zone = db.GetZone(querystr["ID"]);
                    CreateForm(zone, tabs);
                }
            }
            else if (objectType == "3")
            {
                if (querystr["ID"] != null)
                {
                    Part part = db.GetPart(querystr["ID"]);
                    CreateForm(part, tabs);
                }
            }
            else if (objectType == "4")
            {
                if (querystr["ID"] != null)
                {
                    string contentZonePath, path;

                    contentZonePath = "/" + querystr["partID"];
                    path = context.Server.MapPath(contentZonePath);
                    // The mapping is loaded by the requested ID, the one checked above.
                    Mapping mapping = db.GetMappedPart(querystr["ID"], "ID");
                    CreateForm(mapping, tabs);
                }
            }

            context.Response.Write(CommonMethods.RenderControl(tabs));
        }
        /// <summary>
        /// Constructs a form that contains fields to display or edit a particular object by creating specific, bound web controls
        /// and adds it to the specified tabs collection depending on properties of the controls.
        /// </summary>
        protected void CreateForm(IObjectType PropertyOwner, Tabs Tabs)
        {
            PropertyInfo[] properties = PropertyOwner.GetType().GetProperties();                                        // Gets the public properties of the type.

            List<string> scriptBag = new List<string>();                                                                // Client side libraries are accumulated here.

            HiddenField objectIdln = new HiddenField();                                                                 // Contains object ID.
            objectIdln.ID = "objectID";
            objectIdln.Value = PropertyOwner.ID;
            Tabs.Add(objectIdln);

            // Counts only properties that pass both authorization checks, and numbers the newprop_
            // field IDs.
            int counter = 0;
            List<ObjectProperty> orderedProperties = new List<ObjectProperty>();
            foreach (PropertyInfo p in properties)                                                                      // Iterates through the object properties.
            {
                object[] attributes = p.GetCustomAttributes(typeof(DisplayablePropertyAttribute), false);              // Gets the attribute list of the property.
                foreach (object attrib in attributes)
                {
                    DisplayablePropertyAttribute dpattrib = attrib as DisplayablePropertyAttribute;
                    ObjectProperty op = new ObjectProperty();


                    // Every DisplayablePropertyAttribute found must also implement
                    // IDatabaseMappedProperty, otherwise this cast throws InvalidCastException and
                    // no form is produced.
                    op.DBProperty = (IDatabaseMappedProperty)attrib;

                    if (dpattrib != null) op.SortNo = dpattrib.SortNo;
                    op.Property = p;

                    orderedProperties.Add(op);
                }
            }

            // List.Sort is not stable, so properties that share a SortNo may come out in either
            // order relative to each other.
            orderedProperties.Sort(delegate(ObjectProperty a, ObjectProperty b)
            {
                return a.SortNo.CompareTo(b.SortNo);
            });

            // Her PropertyInfo bir ObjectProperty objesi.
            foreach (ObjectProperty objectProperty in orderedProperties)
            {
                var attributeSet = objectProperty.DBProperty;   // Attribute set of current object property
                string propertyName = objectProperty.Property.Name;

                #region Authorize
                // A null role list leaves the property open to everyone; a non-null but empty list
                // matches no role and hides the property.
                if (attributeSet.AuthorizedRoles != null)
                {
                    ContentDataAccess db = new ContentDataAccess();
                    // A profile already stored in the request Items under "UserProfile" is reused;
                    // otherwise it is read from the database by the identity name.
                    object profileObject = (UserProfile)System.Web.HttpContext.Current.Items["UserProfile"];    // local variables for holding temporary profile objects
                    // Populate the userprofile if necessary.
                    if (profileObject == null)
                    {
                        profileObject = db.GetUserProfile(System.Web.HttpContext.Current.User.Identity.Name);
                    }
                    UserProfile profile = (UserProfile)profileObject;
                    bool isUserAuthorizedForProp = false;
                    foreach (string role in attributeSet.AuthorizedRoles)
                    {
                        // One shared role is enough to show the property.
                        if (profile.Roles.ContainsKey(role))
                        {
                            isUserAuthorizedForProp = true;
                            break;
                        }
                    }

                    if (!isUserAuthorizedForProp)
                    {
                        continue;
                    }
                }

                ISecured securedAttrib = attributeSet as ISecured;
                if (securedAttrib != null)
                {
                    ContentDataAccess db = new ContentDataAccess();
                    UserProfile profile = db.GetUserProfile(System.Web.HttpContext.Current.User.Identity.Name);
                    // The page argument is null for pages and users and the owning page's ID for
                    // zones. Every other object type, mappings included, is resolved through
                    // GetPageIDByPartID.
                    bool isGroupAuthorized = Security.UserHasPermission(securedAttrib.ActionType, profile, PropertyOwner.ObjectType, PropertyOwner.ObjectType == ObjectTypes.Page || PropertyOwner.ObjectType == ObjectTypes.User ? null : PropertyOwner.ObjectType == ObjectTypes.Zone ? db.GetPageIDByZoneID(PropertyOwner.ID) : db.GetPageIDByPartID(PropertyOwner.ID), PropertyOwner.ID);

                    if (!isGroupAuthorized)
                    {
                        continue;
                    }
                }
                #endregion

                // Example: if the first two sorted properties are hidden, the next shown property
                // gets counter 1, so without a stored ID it becomes "newprop_1".
                counter++;
                // The control which is used to display/edit the property
                IDisplayable control = attributeSet as IDisplayable;
                // The same list is handed to every attribute set, so anything added to it while
                // building controls ends up in editForm.scripts below.
                attributeSet.ScriptBag = scriptBag;

                // value will be used to fill the prop field.
                // It is retrieved by using reflection.
                object value = objectProperty.Property.GetValue(PropertyOwner, null);

                // The type of the property
                Type propType = objectProperty.Property.PropertyType;
                // The type of the value is used at client side to create a proper control.
                string tplabel = propType.Name;
                bool hasItemType = false;
                // Example: Nullable<DateTime> yields "DateTime" and ObjectCollection<Foo> yields
                // "Collection"; any other generic keeps its raw name such as "List`1".
                if (propType.IsGenericType)
                {
                    Type genericType = propType.GetGenericTypeDefinition();
                    if (genericType == typeof(Nullable<>))
                    {
                        tplabel = propType.GetGenericArguments()[0].Name;
                    }
                    else if (genericType == typeof(ObjectCollection<>))
                    {
                        hasItemType = true;
                        tplabel = "Collection";
                    }
                }

                string fieldID;
                // A property with a saved ID gets "prop_" plus that ID, e.g. 42 gives "prop_42";
                // otherwise it gets "newprop_" plus the counter.
                if (PropertyOwner.PropertyIDs.ContainsKey(propertyName))
                {
                    fieldID = "prop_" + PropertyOwner.PropertyIDs[propertyName].ToString();
                }
                else
                {
                    fieldID = "newprop_" + counter;
                }

                // For members of another object, the prop_ or newprop_ ID is replaced by the bare
                // property name or by a "Bound.Property" path.
                if (attributeSet.MemberOf != null)
                {
                    if (attributeSet.BoundPropertyName == null)
                    {
                        fieldID = string.Format("{0}", propertyName);
                    }
                    else
                    {
                        fieldID = string.Format("{0}.{1}", attributeSet.BoundPropertyName, propertyName);
                    }

                    if (control != null)
                    {
                        // the control gets the property as a parameter and creates necessary controls along with their events.
                        Tabs.Add(control.CreateControl(PropertyOwner, value, fieldID), control.TabName);

                        HiddenField label = new HiddenField();
                        label.ID = fieldID;
                        // Colons and pipes are escaped as %3A and %7C because they act as
                        // separators in these hidden values. The result looks like
                        // "Namespace.TypeName, AssemblyName".
                        label.Value = string.Format("{0}, {1}", propType.FullName.Replace(":", "%3A").Replace("|", "%7C"), propType.Assembly.GetName().Name);
                        Tabs.Add(label, control.TabName);
                    }
                    else
                    {
                        HiddenField label = new HiddenField();
                        label.ID = fieldID;
                        // The value is appended after a pipe; a null value gives empty text.
                        label.Value = string.Format("{0}, {1}|{2}", propType.FullName.Replace(":", "%3A").Replace("|", "%7C"), propType.Assembly.GetName().Name, Convert.ToString(value).Replace(":", "%3A").Replace("|", "%7C"));
                        if (attributeSet.BoundPropertyName == null)
                        {
                            // Only unbound members get the owner's ID appended after a colon.
                            label.Value = label.Value + ":" + PropertyOwner.ID;
                        }
                        Tabs.Add(label);
                    }
                }
                else
                {
                    // we will add controls with hidden property names next to property labels
                    HiddenField label = new HiddenField();
                    label.ID = fieldID;
                    // Example: a Title property of object 17 in container "main" yields
                    // "Title:main:String:17".
                    label.Value = string.Format("{0}:{1}:{2}:{3}", propertyName, PropertyOwner.ContainerID, tplabel, PropertyOwner.ID);

                    if (control != null)
                    {
                        // the control gets the property as a parameter and creates necessary controls along with their events.
                        Tabs.Add(control.CreateControl(PropertyOwner, value, fieldID), control.TabName);
                        Tabs.Add(label, control.TabName);
                    }
                    else
                    {
                        // Here the value follows a pipe without escaping, and a null value formats
                        // as empty text.
                        label.Value = label.Value + string.Format("|{0}", value);
                        Tabs.Add(label);
                    }

                    // Collections also announce their item type in a separate hidden field named
                    // "<property>_itemtype", placed on the control's tab or on the General tab.
                    if (hasItemType)
                    {
                        HiddenField itemLabel = new HiddenField();
                        itemLabel.ID = string.Format("{0}_itemtype", propertyName);
                        Type itemType = propType.GetGenericArguments()[0];
                        itemLabel.Value = string.Format("{0}, {1}", itemType.FullName.Replace(":", "%3A").Replace("|", "%7C"), itemType.Assembly.GetName().Name);
                        Tabs.Add(itemLabel, control != null ? control.TabName : TabNames.General);
                    }
                }
            }

            Literal script = new Literal();

            // Declares the global editForm with an empty scripts array and ready set to true; the
            // next script overwrites scripts.
            string scrs = string.Format("{0}{1}{2}{3}{4}{5}",
                "<script type=\"text/javascript\">",
                "var editForm = {",
                " scripts: [],",
                " ready: true",
                " };",
                "</script>");
            // Names are joined inside single quotes, so an empty bag yields scripts = [''], a
            // single empty entry; quotes inside names are not escaped.
            script.Text = scrs + "<script type=\"text/javascript\">editForm.scripts = ['" + string.Join("', '", scriptBag.ToArray()) + "'];</script>";
            Tabs.Add(script);

            Literal objectTypeScript = new Literal();
            // The enum name is lowercased, e.g. ObjectTypes.Zone becomes 'zone'.
            objectTypeScript.Text = string.Format("<script type=\"text/javascript\">editForm.objectType = '{0}';</script>", PropertyOwner.ObjectType.ToString().ToLower());
            Tabs.Add(objectTypeScript);
        }

        /// <summary>
        /// Loads the user control.
        /// </summary>
        /// <param name="virtualPath">The virtual path.</param>
        /// <returns></returns>
        public Control LoadControl(string virtualPath)
        {
            // A throwaway UserControl serves only as the loader, so the virtual path is resolved
            // exactly as UserControl.LoadControl resolves it.
            return new UserControl().LoadControl(virtualPath);
        }
        

        /// <summary>
        /// False makes ASP.NET create a new handler for each request, so UserControlDataStack is
        /// never shared between requests.
        /// </summary>
        public bool IsReusable => false;
    }
}
