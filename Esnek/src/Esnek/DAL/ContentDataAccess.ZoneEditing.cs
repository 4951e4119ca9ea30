/*
 * Saves and deletes zones by building rows through reflection and running formatted SQL. AddZone
 * registers the zone with AddObject to obtain its ID. It then walks every property that carries an
 * IDatabaseMappedProperty attribute and adds one row per attribute to the zone table. Properties
 * marked as control factories get their own data set instead, and each factory output in turn gets
 * a data set whose mapped properties become rows in that same in-memory table. Nothing is written
 * until Update runs at the end of AddZone, while DeleteZone builds one SQL batch shaped by its
 * trash flags.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

using System.Collections.Generic;
using System.Web;
using System.Reflection;
using Esnek.BLL;
namespace Esnek.DAL
{
    /// <summary>
    /// Contains methods that access and update the database.
    /// </summary>
    public partial class ContentDataAccess
    {
        #region DataSets

        /// <summary>
        /// Contains the methods that are used to save a zone in the database.
        /// </summary>
        public string AddZone(Zone zone)
        {
            Type t;
            string tableName = GetTableName(ObjectTypes.Zone);
            DataTable table = GetTable(null, tableName);
            string mappedName;
            string SingleItemName;
            object value;
            // The ID is assigned first because every row below, and the format arguments for the
            // data set names, use zone.ID.
            zone.ID = AddObject(ObjectTypes.Zone, GetName(zone), zone.Name);
            PropertyInfo[] props = zone.GetType().GetProperties();

            for (int i = 0; i < props.Length; i++)
            {
                PropertyInfo prop = props[i];
                mappedName = prop.Name;
                object[] property = prop.GetCustomAttributes(typeof(IDatabaseMappedProperty), false);
                // One row is added per matching attribute, so a property with two
                // IDatabaseMappedProperty attributes yields two rows, and a property with none is
                // skipped.
                foreach (IDatabaseMappedProperty identifier in property)
                {
                    value = prop.GetValue(zone, null);
                    SingleItemName = prop.PropertyType.Name;
                    if (prop.PropertyType.IsGenericType)
                    {
                        t = prop.PropertyType.GetGenericTypeDefinition();
                        // Only the exact open generic type is compared: an IEnumerable<Widget>
                        // property records Widget, while a List<Widget> property keeps its own
                        // type name, List`1.
                        if (t == typeof(IEnumerable<>))
                        {
                            SingleItemName = prop.PropertyType.GetGenericArguments()[0].Name;
                        }
                        else if (t == typeof(ContentCollection<>))
                        {
                            SingleItemName = EncodedStrings.Get(88320);
                        }
                    }

                    if (identifier is ControlFactoryAttribute)
                    {
                        string factoryTableName = CreateDataSet(string.Format(EncodedStrings.Get(88452),
                            new object[] { tableName, mappedName, SingleItemName, zone.Name, zone.ID }));
                        if (value != null)
                        {
                            ControlFactory cf = value as ControlFactory;
                            // The output data sets created next are named with this factory ID.
                            cf.ID = factoryTableName;
                            AddControlFactoryOutput(cf, table, zone, tableName);
                        }
                        // The factory property itself gets no row in the zone table.
                        continue;
                    }

                    DataRow row = table.NewRow();
                    row[EncodedStrings.Get(88334)] = mappedName;
                    row[EncodedStrings.Get(88362)] = value;
                    row[EncodedStrings.Get(88376)] = SingleItemName;
                    row["Name"] = zone.Name;
                    row[EncodedStrings.Get(88414)] = zone.ID;
                    // Both ID columns hold the zone ID here, whereas output rows put the output's
                    // ID in the first of them.
                    row[EncodedStrings.Get(88432)] = zone.ID;
                    table.Rows.Add(row);
                }
            }
            // This must follow the loop, since the rows added by AddControlFactoryOutput are saved
            // by this same call.
            Update(table, tableName);
            return zone.ID;
        }

        /// <summary>
        /// Creates one data set per factory output, with the factory's ID in its format arguments,
        /// and stores the returned name as that output's ID before adding the output's properties.
        /// Rows only land in the passed DataTable, so the caller must save it.
        /// </summary>
        public void AddControlFactoryOutput(ControlFactory ControlFactory, DataTable zones, Zone zone, string tableName)
        {
            foreach (ControlFactoryOutputBase controlFactoryoutput in ControlFactory.Outputs)
            {
                Type t = controlFactoryoutput.GetType();
                controlFactoryoutput.ID = CreateDataSet(string.Format(EncodedStrings.Get(88668),
                    new object[] { tableName, t.Name, zone.Name, ControlFactory.ID, zone.ID }));
                AddControlFactoryOutputProperties(controlFactoryoutput, zones, zone, tableName);
            }
            
        }
        /// <summary>
        /// Repeats AddZone's row building for an output object, with the same item-type naming, but
        /// links each row to the output's ID rather than the zone's.
        /// </summary>
        public void AddControlFactoryOutputProperties(ControlFactoryOutputBase ControlFactoryOutputBase, DataTable zones, Zone zone, string tableName)
        {
            PropertyInfo[] properties = ControlFactoryOutputBase.GetType().GetProperties();
            foreach (PropertyInfo p in properties)
            {
                string mappedName = p.Name;
                object[] property = p.GetCustomAttributes(typeof(IDatabaseMappedProperty), false);
                foreach (IDatabaseMappedProperty identifier in property)
                {
                    object value = p.GetValue(ControlFactoryOutputBase, null);
                    string SingleItemName = p.PropertyType.Name;
                    if (p.PropertyType.IsGenericType)
                    {
                        Type t = p.PropertyType.GetGenericTypeDefinition();
                        if (t == typeof(IEnumerable<>))
                        {
                            SingleItemName = p.PropertyType.GetGenericArguments()[0].Name;
                        }
                        else if (t == typeof(ContentCollection<>))
                        {
                            SingleItemName = EncodedStrings.Get(88884);
                        }
                    }
                    
                    DataRow row = zones.NewRow();
                    row[EncodedStrings.Get(88898)] = mappedName;
                    row[EncodedStrings.Get(88926)] = value;
                    row[EncodedStrings.Get(88940)] = SingleItemName;
                    row[EncodedStrings.Get(88952)] = zone.Name;
                    row[EncodedStrings.Get(88978)] = ControlFactoryOutputBase.ID;
                    row[EncodedStrings.Get(88996)] = zone.ID;
                    zones.Rows.Add(row);
                }
            }
        }
        
        /// <summary>
        /// Contains the methods that are used to delete a certain zone from the database.
        /// </summary>
        public void DeleteZone(string ID)
        {
            // Passes SendToTrash true and IsTrashItem false to DeleteZone2.
            DeleteZone2(ID, true, false);
        }

        public void DeleteZone(string ID, bool SendToTrash, bool IsTrashItem)
        {
            string tableName = EncodedStrings.Get(89016);
            string deleteSql;
            string sendToTrashSql;
            string trashItemSql;
            // Single quotes are doubled because the ID is placed inside SQL text, and a null ID
            // stays null.
            string safeId = ID == null ? null : ID.Replace("'", "''");

            deleteSql = string.Format(EncodedStrings.Get(89036), tableName);

            // The time is read once and formatted into the trash statement.
            DateTime now = DateTime.Now;
            sendToTrashSql = string.Format(EncodedStrings.Get(89556), safeId, now.ToString(EncodedStrings.Get(90112)));
            trashItemSql = string.Format(EncodedStrings.Get(90154), safeId);

            // Each flag fills or empties one slot. With SendToTrash true and IsTrashItem false,
            // the delete statement is left out, the trash statement is included and the trash-item
            // slot is empty.
            string sql = string.Format(EncodedStrings.Get(90274), new object[] { tableName, safeId, SendToTrash ? string.Empty : deleteSql, SendToTrash ? sendToTrashSql : string.Empty, IsTrashItem ? trashItemSql : string.Empty });
            ExecuteSql(sql);
            ResetCache();
        }
        
     
    #endregion

    }
}
