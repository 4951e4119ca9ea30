/*
 * Saves a part and its control factory data as rows of one table, and trashes or deletes parts by
 * control ID. AddPart registers the part through AddObject and then reflects over the part's
 * properties that carry IDatabaseMappedProperty attributes. Plain properties become new rows in an
 * in-memory DataTable. Control factory properties are inserted at once with SQL so they get an ID,
 * and their outputs and output properties are then added by the two companion methods. The
 * collected DataTable rows are written in a single Update at the end of AddPart, after those
 * direct inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Esnek.BLL;
using System.Runtime.CompilerServices;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {

        #region AddPart (and its companion methods)

        /// <summary>
        /// Adds the given part to our database
        /// </summary>
        /// <param name="part"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPart(Part part)
        {
            string tableName = GetTableName(ObjectTypes.Part);

            // The returned table only collects new rows in memory; nothing in it is written until
            // Update at the end of this method.
            DataTable parts = GetTable(null, tableName); //Get the parts table.

            // The ID must be set before the loop, because every row added below uses part.ID as
            // its objectID and parentID.
            part.ID = AddObject(ObjectTypes.Part, null, part.PartID);
            part.ObjectID = part.ID;

            foreach (PropertyInfo pi in part.GetType().GetProperties()) //Loop through all the properties of the given part.
            {
                string propertyName = pi.Name;
                // A property with several mapped attributes yields one row per attribute, and a
                // property with none yields no row.
                object[] mappedProperties = pi.GetCustomAttributes(typeof(IDatabaseMappedProperty), false);

                foreach (IDatabaseMappedProperty dmp in mappedProperties)
                {
                    if (dmp.MappedType == null)
                        continue;

                    object value = pi.GetValue(part, null);
                    // A wrapper is unwrapped so that the object it holds is stored, not the
                    // wrapper.
                    if (value is IGuestObjectWrapper)
                        value = ((IGuestObjectWrapper)value).Object;

                    // For example, List<string> is stored as "String" and any ObjectCollection<T>
                    // as "Collection", while other generic types keep their own name.
                    string type = pi.PropertyType.Name; //Get the type of this property.
                    if (pi.PropertyType.IsGenericType)
                    {
                        Type genericType = pi.PropertyType.GetGenericTypeDefinition();
                        if (genericType == typeof(List<>))
                            type = pi.PropertyType.GetGenericArguments()[0].Name;
                        else if (genericType == typeof(ObjectCollection<>))
                            type = "Collection";
                    }

                    if (dmp is ControlFactoryAttribute) //If this property is a control factory, ...
                    {
                        // This row is inserted right away rather than through the DataTable,
                        // because its generated ID is needed as the controlID of the factory's
                        // outputs.
                        string query = string.Format(
                            @"INSERT INTO {0} (propertyName, objectType, objectHash, 
						parentID) 
						VALUES ({1}, {2}, {3}, {4})"
                            , tableName, ToSqlLiteral(propertyName), ToSqlLiteral(type),
                            ToSqlLiteral(part.PartID), ToSqlLiteral(part.ID));
                        string controlID = InsertAndGetID(query);

                        // A null factory still gets its property row above; only its outputs are
                        // skipped.
                        if (value == null)
                            continue;

                        ControlFactory cf = value as ControlFactory;
                        cf.ID = controlID;

                        AddPartControlFactoryOutput(cf, parts, part, tableName);
                    }
                    else
                    {
                        DataRow dataRow = parts.NewRow();
                        dataRow["propertyName"] = propertyName;
                        dataRow["value"] = value;
                        dataRow["objectType"] = type;
                        dataRow["objectHash"] = part.PartID;
                        dataRow["objectID"] = part.ID;
                        // For plain properties, objectID and parentID are both the part's own ID.
                        dataRow["parentID"] = part.ID;
                        parts.Rows.Add(dataRow);                                                            //Add the dataRow values to the Parts table.
                    }
                }
            }

            // Writes only the batched property rows; the control factory and output rows were
            // already inserted one by one.
            Update(parts, tableName);           
        }

        /// <summary>
        /// Adds the given part's control factory outputs to our database
        /// </summary>
        /// <param name="ControlFactory">the part who's control factory parameter we
        /// want to store</param>
        /// <param name="parts">the dataTable to receive them</param>
        /// <param name="part">the part that will receive the control factory</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPartControlFactoryOutput(ControlFactory ControlFactory, DataTable parts
			, Part part, string tableName)
        {
            // Each output is inserted immediately, with controlID pointing at the factory row, so
            // that it gets an ID for its property rows.
            foreach (ControlFactoryOutputBase cfb in ControlFactory.Outputs)
            {
                Type outputType = cfb.GetType();

                string query = string.Format(
                    @"INSERT INTO {0} (objectType, objectHash, 
						controlID, parentID) 
						VALUES ({1}, {2}, {3}, {4})"
                                  , tableName, ToSqlLiteral(outputType.Name), ToSqlLiteral(part.PartID),
                    ToSqlLiteral(ControlFactory.ID), ToSqlLiteral(part.ID));

                // The ID is assigned before the properties are added, so their rows can carry it
                // as objectID.
                cfb.ID = InsertAndGetID(query);

                AddPartControlFactoryOutputProperties(cfb, parts, part, tableName);
            }
        }

        /// <summary>
        /// Adds the database mapped properties of the given control factory output to our database
        /// </summary>
        /// <param name="ControlFactoryOutputBase">the output whose properties we want to store</param>
        /// <param name="parts">the dataTable to receive them</param>
        /// <param name="part">the part that owns the output</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPartControlFactoryOutputProperties(ControlFactoryOutputBase ControlFactoryOutputBase, DataTable parts
			, Part part, string tableName)
        {
            foreach (PropertyInfo pi in ControlFactoryOutputBase.GetType().GetProperties())
            {
                string propertyName = pi.Name;
                object[] mappedProperties = pi.GetCustomAttributes(typeof(IDatabaseMappedProperty), false);

                foreach (IDatabaseMappedProperty dmp in mappedProperties)
                {
                    // Unlike in AddPart, there is no MappedType check here, so every mapped
                    // attribute on an output property yields a row.
                    object value = pi.GetValue(ControlFactoryOutputBase, null);

                    string type = pi.PropertyType.Name;
                    if (pi.PropertyType.IsGenericType)
                    {
                        Type genericType = pi.PropertyType.GetGenericTypeDefinition();
                        if (genericType == typeof(List<>))
                            type = pi.PropertyType.GetGenericArguments()[0].Name;
                        else if (genericType == typeof(ObjectCollection<>))
                            type = "Collection";
                    }

                    DataRow dataRow = parts.NewRow();
                    dataRow["propertyName"] = propertyName;
                    dataRow["value"] = value;
                    dataRow["objectType"] = type;
                    dataRow["objectHash"] = part.PartID;
                    // objectID ties the row to the output, while parentID still ties it to the
                    // owning part.
                    dataRow["objectID"] = ControlFactoryOutputBase.ID;
                    dataRow["parentID"] = part.ID;
                    parts.Rows.Add(dataRow);
                }
            }
        }


        #endregion

        #region Add/Edit/Delete Part

        /// <summary>
        /// Wraps the value in single quotes and doubles any quote inside it, so O'Brien becomes
        /// 'O''Brien' and the number 42 becomes '42'.
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePart(string ID)
        {
            // By default a part is moved to the trash rather than removed.
            DeletePart(ID, true, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePart(string ID, bool SendToTrash, bool IsTrashItem)
        {
            // The locked check only applies to trash items; a locked trash item is left unchanged.
            if (IsTrashItem)
            {
                string status = (string)ExecuteScalar("SELECT status FROM parts WHERE controlID = " + ToSqlLiteral(ID));
                if (status == "locked")
                    return;
            }

            if (SendToTrash)
            {
                // A soft delete: the rows stay and only get a trash date in local time, and the
                // method returns before any DELETE runs.
                ExecuteNonQuery(string.Format("UPDATE parts SET trashDate = '{1}' WHERE controlID = {0}",
                    ToSqlLiteral(ID), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                return;
            }

            string query = "DELETE FROM parts WHERE controlID = " + ToSqlLiteral(ID); 
            // When a trash item is removed for good, its trash entry is deleted in the same
            // command as its part rows.
            if (IsTrashItem)
                query += "; DELETE FROM trash WHERE controlID = " + ToSqlLiteral(ID);

            ExecuteNonQuery(query);
        }

        #endregion
    }
}
