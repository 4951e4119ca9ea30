/*
 * Base for server controls that fill themselves from database rows. The DataRow constructor reads
 * the object's identifiers from one row. It then walks the property rows held in the same table,
 * converts each stored string to its declared type, and assigns the result by reflection to the
 * public property of the same name. PropertyIDs records each property's type id, keyed by name.
 */
using System;
using System.Data;
using System.Reflection;
using System.Web;
using System.Web.UI;
using HtmlAgilityPack;


namespace Esnek.BLL
{

    public abstract class ControlFactoryOutputBase : Control, IControlFactoryOutput, IDatabaseMappedPropertyOwner
    {

        #region Properties

        public string OwnerID { get; set; }

        public string ContainerID { get; set; }


        public string ObjectID { get; set; }

        public System.Collections.Generic.Dictionary<string, int> PropertyIDs { get; set; }

        #endregion

        #region Constructor - Destructor

        public ControlFactoryOutputBase()
        {
            PropertyIDs = new System.Collections.Generic.Dictionary<string, int>();
        }

        /// <summary>
        /// The property rows must be in the same DataTable as this object's row, because only
        /// CustomProperty.Table is searched.
        /// </summary>
        public ControlFactoryOutputBase(DataRow CustomProperty)
        {
            PropertyIDs = new System.Collections.Generic.Dictionary<string, int>();
            ID = CustomProperty[DBTables.OBJECTS.F_CONTROL_ID].ToString();
            ObjectID = CustomProperty[DBTables.OBJECTS.F_ID].ToString();
            ContainerID = CustomProperty[DBTables.OBJECTS.F_CONTAINER_ID].ToString();
            OwnerID = CustomProperty[DBTables.OBJECTS.F_OWNER_ID].ToString();

            // The filter compares the objects-id column with ID, which was set from the control-id
            // column just above.
            foreach (DataRow dr in CustomProperty.Table.Select(DBTables.OBJECTSPROPERTIES.F_OBJECTSID + " = " + this.ID))
            {           
                object ojValue;
                string propertyType = dr[DBTables.PROPERTYTYPES.F_TYPE_NAME].ToString();
                string propertyValue = dr[DBTables.OBJECTSPROPERTIES.F_VALUE].ToString();
                string propertyName = (dr[DBTables.OBJECTSPROPERTIES.F_PROPERTIES_NAME]).ToString();
                int iTypeId = Convert.ToInt32(dr[DBTables.OBJECTSPROPERTIES.F_PROPERYTYPE_ID]);

                // Dictionary.Add throws if the same property name appears twice for one object.
                PropertyIDs.Add(propertyName, iTypeId);

                // Enum.IsDefined is case-sensitive here. For example, type "Int32" with value "5"
                // becomes TypeCode.Int32, and ChangeType yields the int 5.
                if (Enum.IsDefined(typeof(TypeCode), propertyType))
                {
                    ojValue = System.Convert.ChangeType(propertyValue, (TypeCode)Enum.Parse(typeof(TypeCode), propertyType, true));
                }
                else
                {
                    // If no type matches the prefixed name, GetType returns null and the next line
                    // throws.
                    Type pType = Type.GetType(Esnek.DAL.Constants.PROPERTY_TYPE_PREFIX_NAME + propertyType);
                    if (pType.IsEnum)
                    {
                        ojValue = Enum.Parse(pType, propertyValue);
                    }
                    else if (pType.GetConstructor(new Type[] { typeof(string) }) != null)
                    {
                        ojValue = Activator.CreateInstance(pType, new object[] { propertyValue });
                    }
                    else if (pType.GetConstructor(new Type[] { typeof(DataRow) }) != null)
                    {
                        ojValue = Activator.CreateInstance(pType, new object[] { CustomProperty });
                    }
                    else
                    {
                        ojValue = Activator.CreateInstance(pType);
                    }
                }

                // A value whose name matches no public property is still built, then dropped
                // without error.
                PropertyInfo property = this.GetType().GetProperty(propertyName);
                if (property != null)
                    property.SetValue(this, ojValue, null);
            }
        }
        #endregion

    }

}
