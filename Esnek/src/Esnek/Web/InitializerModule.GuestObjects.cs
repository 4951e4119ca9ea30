/*
 * Checks, fills and saves guest objects that arrive as nested string-keyed dictionaries, with a
 * DataTable of property rows (PropertyName, ReflectedType, DBValue) as the other source of values.
 * RequiredPropertiesExists looks for a value for each required mapped property, either in the
 * table or by walking the nested dictionaries. SaveGuestObjects loads or creates each guest
 * object, copies its values in through SetObjectProperties, persists it and writes the new ID back
 * into the table's DBValue. AddRequiredUIObjects reads those DBValue IDs as integers to build a
 * zone and a part for each marked property of a page. Each dictionary entry uses the keys "Type",
 * "Value", "Source" and, without a table, "ActualID".
 */
using System.Web;
using Esnek.BLL;
using Esnek.DAL; 
using System.Data;
using System.IO;
using System.Runtime.Serialization.Json;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using SubSonic;

namespace Esnek.Web
{
    public partial class InitializerModule : IHttpModule
    {
        #region Private
        /// <summary>
        /// Returns false at the first required property that has no usable value, with error set to
        /// that property's constraint message or a generic one; a null properties array counts as
        /// passing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Returns true if all required properties exist
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="PropertiesTable"></param>
        /// <param name="GuestProperties"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        protected bool RequiredPropertiesExists(PropertyInfo[] properties, DataTable PropertiesTable, Dictionary<string, object> GuestProperties, out string error)
        {
            // error stays empty whenever the method returns true.
            error = string.Empty;
            // Retrieve the IsRequired attribute and see what its value is for this PropertyInfo
            if (properties != null)
            {
                // Properties without an IDatabaseMappedProperty attribute, or whose attributes are
                // not required, are never checked.
                foreach (PropertyInfo property in properties)
                {
                    string propertyName = property.Name;
                    // handle reflection bindings
                    object[] DatabaseMappedPropertyAttributes = property.GetCustomAttributes(typeof(IDatabaseMappedProperty), false);
                    foreach (IDatabaseMappedProperty DatabaseMappedPropertyAttribute in DatabaseMappedPropertyAttributes)
                    {
                        if (DatabaseMappedPropertyAttribute.IsRequired == true)
                        {
                           //	 Retrieve the current value for the needed property 
                          object PropertyValue = null;
                            // With no MemberOf, the value comes from the table rows whose
                            // PropertyName equals the property name.
                            if (DatabaseMappedPropertyAttribute.MemberOf == null)
                            {
                                DataRow[] rows = PropertiesTable.Select("PropertyName='" + propertyName + "'");
                                // A single row is taken as it is, even DBNull; the empty check
                                // below then rejects it.
                                if (rows.Length == 1)
                                {
                                    PropertyValue = rows[0]["DBValue"];
                                }
                                else
                                {
                                    // With zero or several rows, the first non-null, non-empty
                                    // DBValue wins as a string, e.g. rows "" and "5" give "5";
                                    // zero rows leave the value null, so the check fails.
                                    foreach (DataRow row in rows)
                                    {
                                        if (row["DBValue"] != DBNull.Value && !string.IsNullOrEmpty(row["DBValue"].ToString()))
                                        {
                                            PropertyValue = row["DBValue"].ToString();
                                            break;
                                        }
                                    }
                                }
                            }
                            else // read from property of an object
                            {
                                // Builds a key path, e.g. BoundPropertyName "Address" and property
                                // "City" give "Address-City"; any hyphen inside BoundPropertyName
                                // adds another level.
                                string typeDefinition = string.Format("{0}-{1}", DatabaseMappedPropertyAttribute.BoundPropertyName, property.Name);

                                string[] typeDefinitions = typeDefinition.Split(new char[] { '-' });
                                Dictionary<string, object> container = GuestProperties;
                                for (int index = 0; index < typeDefinitions.Length; index++)
                                {
                                    string key = typeDefinitions[index];
                                    // Every key but the last steps into that entry's "Source"
                                    // dictionary; the last key's entry gives "Value". For
                                    // "Address-City" this reads
                                    // GuestProperties["Address"]["Source"]["City"]["Value"], and a
                                    // missing key throws.
                                    if (index != (typeDefinitions.Length - 1))
                                    {
                                        container = (((container[key] as Dictionary<string, object>)["Source"]) as Dictionary<string, object>);
                                    }
                                    else
                                    {
                                        container = container[key] as Dictionary<string, object>;
                                        PropertyValue = container["Value"];
                                    }
                                }

                                // A ReflectedPropertyName replaces the value with DBValue from the
                                // first row whose ReflectedType matches and writes it back into
                                // the entry as a string, so SaveGuestObjects later saves it; any
                                // exception, such as no matching row, keeps the dictionary value.
                                if (DatabaseMappedPropertyAttribute.ReflectedPropertyName != null)
                                {
                                    try
                                    {
                                        PropertyValue = PropertiesTable.Select("ReflectedType='" + DatabaseMappedPropertyAttribute.ReflectedPropertyName + "'")[0]["DBValue"];
                                        container["Value"] = PropertyValue.ToString();
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                    //		 If no value is given or the value is null then return false fill the error 
                    //		 parameter with the error message. 
                            if (PropertyValue == null || PropertyValue == DBNull.Value || PropertyValue.ToString().Trim() == string.Empty)
                            {
                                // Examine whether a ConstraintMessage has been specified so that we can display it in case of a violation 
                                PropertyInfo _ConstraintPropertyMessage = DatabaseMappedPropertyAttribute.GetType().GetProperty("ConstraintMessage");
                                // ConstraintMessage is looked up by name on the attribute's
                                // runtime type, so attribute classes without that property, or
                                // with a null message, fall back to the generic text.
                                if (_ConstraintPropertyMessage != null && _ConstraintPropertyMessage.GetValue(DatabaseMappedPropertyAttribute, null) != null)
                                {
                                    object ConstraintPropertyMessage = _ConstraintPropertyMessage.GetValue(DatabaseMappedPropertyAttribute, null);
                                    // A period is appended, so "Name is required" becomes "Name is
                                    // required.".
                                    error = ConstraintPropertyMessage.ToString() + ".";
                                }
                                else
                                {
                                    error = "Please insert all required fields.";
                                }

                                // Checking stops here, so error only ever names the first missing
                                // property.
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// For a Page only, each GuestObject&lt;&gt; property carrying a PartAttribute with a
        /// ZoneName or BoundObjectName gets a new zone at ObjectID and a part in it that points at
        /// the stored guest object; returns true unless a call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Checks all the constraints for inserting default Content objects like Zones and Parts.
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="ObjectType"></param>
        /// <param name="ObjectID"></param>
        /// <param name="PropertiesTable"></param>
        /// <returns></returns>
        protected bool AddRequiredUIObjects(PropertyInfo[] properties, ObjectTypes ObjectType, string ObjectID, DataTable PropertiesTable)
        {
            foreach (PropertyInfo property in properties)
            {
                // look for Page attributes
                if (property.PropertyType.IsGenericType)
                {
                    Type gType = property.PropertyType.GetGenericTypeDefinition();
                    if (gType == typeof(GuestObject<>))
                    {
                        object[] PartAttributes = property.GetCustomAttributes(typeof(PartAttribute), false);
                        foreach (PartAttribute PartAttribute in PartAttributes)
                        {
                            // Attributes naming neither a zone nor a bound object add nothing.
                            if (PartAttribute.ZoneName == null && PartAttribute.BoundObjectName == null)
                            {
                                continue;
                            }
                            // The page check sits inside the loop, so for any other object type
                            // the loops run but add nothing.
                            if (ObjectType != ObjectTypes.Page)
                            {
                                continue;
                            }

                            ContentDataAccess dao = new ContentDataAccess();
                            string Path = ObjectID;
                            string zoneTitle = string.Empty;
                            //handle reflection bindings
                            if (PartAttribute.BoundObjectName == null)
                            {
                                zoneTitle = dao.GetZoneTitle(PartAttribute.ZoneName);
                            }
                            else
                            {
                                // In the bound case the title comes from the bound object's name
                                // and is also copied onto the attribute instance.
                                zoneTitle = dao.GetZoneTitle(PartAttribute.BoundObjectName);
                                PartAttribute.Title = zoneTitle;
                            }
                            // The property's DBValue must convert to an integer; no matching row
                            // throws.
                            int actualID = Convert.ToInt32(PropertiesTable.Select(string.Format("PropertyName='{0}'", property.Name))[0]["DBValue"]);

                            //handle zones
                            Zone zone = new Zone();
                            zone.Path = Path;
                            zone.Name = PartAttribute.ZoneName;
                            zone.Title = zoneTitle;
                            zone.Description = zoneTitle;
                            zone.Styles.Add(new CssStyle("display:block"));
                            zone.Inheritance = 0; // the zone doesn't get inherited from it's parents
                            zone.Width = new CssStyle("width:1");
                            // The part takes zone.ID after this call, so the zone is added before
                            // the part is built.
                            dao.AddZone(zone);

                            //handle parts
                            Part part = new Part();
                            // The part is fetched by a key of the page path, the part name and a
                            // trailing colon, e.g. path p and name "Gallery" give "p:Gallery:";
                            // the Part created just above is replaced.
                            part = dao.GetPart(string.Concat(dao.GetPagePath(Path), ":", PartAttribute.Name, ":"));
                            part.ZoneID = zone.ID;
                            part.Ordering = 1;
                            part.CssID = "part";
                            part.Name = PartAttribute.Name;
                            // An empty GuestObject<T> of the property's type gets the stored ID
                            // and is set on the part's property of the same name, so Part must
                            // have such a property.
                            object PropertyValue = Activator.CreateInstance(property.PropertyType);
                            (PropertyValue as IGuestObjectWrapper).ID = actualID;
                            part.GetType().GetProperty(property.Name).SetValue(part, PropertyValue, null);
                            dao.AddPart(part);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Saves every top-level entry of GuestProperties, keyed by the same name used as
        /// PropertyName in the table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Saves the specified guest objects and writes their IDs back into the properties table.
        /// </summary>
        /// <param name="GuestProperties"></param>
        /// <param name="PropertiesTable"></param>
        protected void SaveGuestObjects(Dictionary<string, object> GuestProperties, DataTable PropertiesTable)
        {
            foreach (string guid in GuestProperties.Keys)
            {
                // Create the instance and initialize it with values
                Type guestObjectType = Type.GetType((GuestProperties[guid] as Dictionary<string, object>)["Type"] as string);
                object actualID = null;
                // With a table the existing ID is the row's DBValue; without one it is the entry's
                // "ActualID".
                if (PropertiesTable != null)
                {
                    actualID = PropertiesTable.Select(string.Format("PropertyName='{0}'", guid))[0]["DBValue"];
                }
                else
                {
                    actualID = (GuestProperties[guid] as Dictionary<string, object>)["ActualID"];
                }
                object instance;
                // An ID such as "42" loads the stored object; null, DBNull, blank or "-1" creates
                // a new one.
                if (actualID != null && actualID != DBNull.Value && actualID.ToString().Trim() != string.Empty && actualID.ToString() != "-1")
                {
                    instance = DBMapper.GetObject(guestObjectType, Convert.ToInt32(actualID));
                }
                else
                {
                    instance = Activator.CreateInstance(guestObjectType);
                }
                // The entry's "Source" holds one sub-entry per property to set.
                SetObjectProperties(instance, (GuestProperties[guid] as Dictionary<string, object>)["Source"] as Dictionary<string, object>);
                // For this user type, UnformattedPassword as copied from the dictionary is
                // compared with the password before saving; a difference sets the request's
                // PasswordChanged item, and Password is then overwritten with it either way.
                if (guestObjectType.FullName == "Esnek.BLL.ZallevelUser")
                {
                    PropertyInfo currentPasswordProperty = guestObjectType.GetProperty("Password");
                    string currentPassword = (string)currentPasswordProperty.GetValue(instance, null);
                    PropertyInfo newPasswordProperty = guestObjectType.GetProperty("UnformattedPassword");
                    string newPassword = (string)newPasswordProperty.GetValue(instance, null);
                    if (currentPassword != newPassword)
                    {
                        HttpContext.Current.Items["PasswordChanged"] = true;
                    }
                    guestObjectType.GetProperty("Password").SetValue(instance, newPassword, null);
                }
                // Persists the object; its ID is read after this for the write-back below.
                DBMapper.HandleObject(instance);
                // Saved Websites objects are then registered by Name and FullyQualifiedDomainName
                // through a factory that is resolved and called by reflection.
                if (guestObjectType.FullName == "Esnek.Collections.Websites")
                {
                    Type webservicesFactory = Type.GetType("Esnek.Collections.WebservicesFactory");
                    object factory = Activator.CreateInstance(webservicesFactory);
                    webservicesFactory.GetMethod("RegisterWebsite").Invoke(factory, new object[] { guestObjectType.GetProperty("Name").GetValue(instance, null), guestObjectType.GetProperty("FullyQualifiedDomainName").GetValue(instance, null) });
                }
                if (PropertiesTable != null)
                {
                    // Writes the saved ID back as a string so later reads of DBValue, such as in
                    // AddRequiredUIObjects, see it; without a table the ID is not reported back.
                    PropertiesTable.Select(string.Format("PropertyName='{0}'", guid))[0]["DBValue"] = (instance as IGuestObject).ID.ToString();
                }
            }
        }

        /// <summary>
        /// Each key of Items is a property name on instance; its entry has "Type", an optional
        /// string "Value" that is converted and set, or else a "Source" used only for control
        /// factory collections, which are built recursively.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetObjectProperties(object instance, Dictionary<string, object> Items)
        {
            foreach (string name in Items.Keys)
            {
                // prepare information about the property
                Dictionary<string, object> properties = Items[name] as Dictionary<string, object>;
                Type PropertyType = Type.GetType(properties["Type"] as string);
                string actualValue = null;
                if (properties.ContainsKey("Value"))
                {
                    actualValue = properties["Value"] as string;
                }

                // A Guid with no value or the text "null" gets the empty Guid, so Guid properties
                // are always set.
                if (PropertyType == typeof(Guid))
                {
                    if (actualValue == null)
                    {
                        actualValue = "00000000-0000-0000-0000-000000000000";
                    }
                    else
                    {
                        if (actualValue == "null")
                        {
                            actualValue = "00000000-0000-0000-0000-000000000000";
                        }
                    }
                }

                if (actualValue != null)
                {
                    // create an instance and initialize from string value
                    object uninitializedValue = null;

                    // handle nullable types first
                    if (PropertyType.IsGenericType && (PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)))
                    {
                        // A Nullable<T> is converted as its underlying T, e.g. Nullable<int> as
                        // int.
                        PropertyType = Nullable.GetUnderlyingType(Type.GetType(properties["Type"] as string));
                    }

                    // Types whose name is a TypeCode name, e.g. Int32, Boolean, DateTime or
                    // String, go through Convert.ChangeType, so "5" becomes 5 for Int32; Guid has
                    // no TypeCode and goes on below.
                    if (Enum.IsDefined(typeof(TypeCode), PropertyType.Name))
                    {
                        TypeCode typeCode = (TypeCode)Enum.Parse(typeof(TypeCode), PropertyType.Name, true);
                        uninitializedValue = Convert.ChangeType(actualValue, typeCode);
                    }
                    else
                    {
                        uninitializedValue = actualValue;
                        if (PropertyType.IsEnum == true)
                        {
                            // Enums are parsed case-sensitively by member name or number.
                            uninitializedValue = Enum.Parse(PropertyType, actualValue);
                        }
                        else if (PropertyType.GetConstructor(new Type[] { typeof(string) }) != null)
                        {
                            // Types with a string constructor are built from the text; Guid does
                            // this, so the empty Guid text becomes Guid.Empty.
                            uninitializedValue = Activator.CreateInstance(PropertyType, uninitializedValue);
                        }
                        else
                        {
                            // Any other type gets a default instance and the text is dropped.
                            uninitializedValue = Activator.CreateInstance(PropertyType);
                        }
                    }

                    // A string containing a JPEG base64 data URI is handed to SaveBase64String,
                    // and its return value is set instead.
                    if (uninitializedValue is string && uninitializedValue.ToString().IndexOf("data:image/jpeg;base64") > -1)
                    {
                        ContentDataAccess dao = new ContentDataAccess();
                        bool isNew;
                        uninitializedValue = dao.SaveBase64String(null, ObjectTypes.GuestObject, (string)uninitializedValue, HttpContext.Current, out isNew);
                    }
                    Type instanceType = instance.GetType();
                    instanceType.GetProperty(name).SetValue(instance, uninitializedValue, null);
                }
                else
                {
                    // Without a value, only types with a constructor taking
                    // IList<ISharedControlFactoryOutput> are set; any other property is left
                    // unchanged.
                    if (PropertyType.GetConstructor(new Type[] { typeof(IList<ISharedControlFactoryOutput>) }) != null)
                    {
                        Dictionary<string, object> ControlFactoriesValues = (Items[name] as Dictionary<string, object>)["Source"] as Dictionary<string, object>;
                        List<ISharedControlFactoryOutput> ControlFactories = new List<ISharedControlFactoryOutput>();
                        foreach (string ControlFactoryID in ControlFactoriesValues.Keys)
                        {
                            Dictionary<string, object> ControlFactoryValue = ControlFactoriesValues[ControlFactoryID] as Dictionary<string, object>;
                            // for each control factory, extract his guid, his type and create the instance, then set it's properties
                            ISharedControlFactoryOutput ControlFactory = (ISharedControlFactoryOutput)Activator.CreateInstance(Type.GetType(ControlFactoryValue["Type"] as string));
                            // The mere presence of the key marks the factory deleted, whatever its
                            // value.
                            if (ControlFactoryValue.ContainsKey("DeletedControlFactory"))
                            {
                                ControlFactory.Deleted = true;
                            }
                            // Unlike the outer entries, a factory's own property entries sit under
                            // "Value", and they are set by the same method.
                            SetObjectProperties(ControlFactory, ControlFactoryValue["Value"] as Dictionary<string, object>);
                            ControlFactories.Add(ControlFactory);
                        }

                        // The collection is constructed from the whole list and replaces the
                        // property's value.
                        object ControlFactoriesCollection = Activator.CreateInstance(PropertyType, new object[] { ControlFactories });
                        instance.GetType().GetProperty(name).SetValue(instance, ControlFactoriesCollection, null);
                    }
                }
            }
        }
        #endregion Private
    }
}
