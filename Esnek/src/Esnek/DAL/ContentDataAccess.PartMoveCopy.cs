/*
 * Copies and moves page parts whose data lives as rows in a SQLite table, where a part row owns
 * property rows identified by numeric IDs. MovePart and CopyPart2 first gather those property IDs
 * by walking the part's database-mapped property controls with GetPropertyIDListRecursive, and
 * then pick the table from the cache type found from the part's cache container. MovePart edits
 * the cached table from GetTable and saves it with Update. CopyPart2 reads the matching rows
 * straight from the database and reinserts copies shaped by ClonePart. It then rewrites guest
 * object IDs for the new part inside one transaction. CopyPart delegates the copy to
 * NewPartRecursive and GetNewPartID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SubSonic;
using System.Data;
using System.Data.SQLite;
using System.Web;
using HtmlAgilityPack;
using System.Web.UI.WebControls;
using Esnek.BLL;
using System.Web.UI;
using System.Web.Management;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization.Json;

namespace Esnek.DAL
{
    #region ContentDataAccess
    public partial class ContentDataAccess
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Part> GetParts2(string ZoneID, ViewMode ViewMode)
        {
            DataTable dt = null;
            if (dt == null) return null;

            DataRow[] rows = dt.Select("ContainerID = '" + ZoneID + "'");
            if (rows.Length == 0) return null;

            List<Part> Parts = new List<Part>();
            foreach (DataRow dr in rows)
            {
                Esnek.BLL.Page page = HttpContext.Current.CurrentHandler as Esnek.BLL.Page;

                // get directives
                DataRow[] directiveRows = dt.Select(String.Format("ParentID = '{0}' AND DataType = 'Ability'", dr["ID"].ToString()));
                DataTable dtTemp = dt.Clone();
                foreach (DataRow dTemp in directiveRows)
                    dtTemp.ImportRow(dTemp);
                DataRow[] adr = dtTemp.Select("PropertyName = 'Privileges'"); // grant access?

                // the 'Privileges' PropertyName hassn't been set then means the permission is granted.
                bool permitted = false;
                if (adr.Length <= 0) permitted = true;
                else
                {
                    string roles = adr[0]["PropertyValue"].ToString();
                    if (roles == "G") permitted = true;
                    else
                    {
                        UserProfile up = (UserProfile)HttpContext.Current.Items["UserProfile"] ?? GetUserProfile(HttpContext.Current.User.Identity.Name);

                        List<string> RoleIds = new List<string>(roles.Split('$'));
                        foreach (string rid in RoleIds)
                        {
                            permitted = up.Roles.ContainsKey(rid);
                            if (permitted) break;
                        }
                    }
                }


                if (!permitted) continue;
                else
                {
                    Dictionary<string, int> propertyIDs; // property names/ID's to load page controls
                    var propertyValues = LoadProperties(directiveRows, out propertyIDs); // load the properties

                    page.UserControlDataStack.Push(propertyIDs); // send the collection to the page array.
                    page.UserControlDataStack.Push(propertyValues);

                    var part = (Part)page.LoadControl(GetTemplatesPath() + "/" + propertyValues["TemplateFileName"] + ".ascx"); // load the control

                    Parts.Add(part);
                }

            } // foreach

            Parts.Sort((p1,p2) => Convert.ToInt32(p1.Properties["SortNo"]).CompareTo(Convert.ToInt32(p2.Properties["SortNo"])));

            return Parts;
        }//GetParts()

        /// <summary>
        /// Edits the rows of the table returned by GetTable in memory, and the database is written
        /// only by the final Update call, so an exception in the loop happens before anything is
        /// saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MovePart(Part part, string ContainerID, string SortNo)
        {
            // Pass 1: Find all property IDs.
            var propertyIDList = new List<int>(part.PropertyIDs.Values);
            // Skips property values that are not controls, and controls that are not
            // database-mapped owners; for each owner that remains, only its child controls are
            // searched.
            foreach (var c in part.Properties.Values)
            {
                Control ctrl = c as Control;
                if (ctrl == null) continue;
                if (!(ctrl is IDatabaseMappedPropertyOwner)) continue;

                GetPropertyIDListRecursive(ctrl.Controls, propertyIDList);
            }
            // The IDs become strings because the loop below compares them with
            // dr["ID"].ToString(); for example, [12, 40] becomes ["12", "40"].
            string[] ids = Array.ConvertAll<int, string>(propertyIDList.ToArray(), Convert.ToString);

            string TableName = GetTableName(FindCacheTypeRecursive(part.CacheContainer));

            DataTable dt = GetTable(part.CacheType, TableName);

            // Ability rows (the part's directives) stay linked to the part and Part rows move to
            // the target container; any other row gets the new SortNo only if its ID belongs to
            // this part.
            foreach (DataRow dr in dt.Rows)
            {
                if (Convert.ToString(dr["DataType"]) == "Ability")
                    continue;

                else if (Convert.ToString(dr["DataType"]) == "Part")
                    dr["ContainerID"] = ContainerID;

                else
                    if (ids.Contains(dr["ID"].ToString()))
                        dr["SortNo"] = SortNo;
            }
            Update(dt, TableName);
        }//MovePart()

        /// <summary>
        /// Works depth-first. Each database-mapped owner adds its own ID and, if it is a control
        /// factory output, every value of its PropertyIDs map, and then its children are searched.
        /// A control that is not an owner is not entered, so owners nested below it are missed.
        /// Convert.ToInt32 throws FormatException on a non-numeric ID, and duplicates are not
        /// removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetPropertyIDListRecursive(ControlCollection controls, List<int> PropertyIDList)
        {
            foreach (var c in controls)
            {
                Control ctrl = c as Control;
                if (ctrl is IDatabaseMappedPropertyOwner)
                {
                    PropertyIDList.Add(Convert.ToInt32(ctrl.ID));
                    if (ctrl is IControlFactoryOutput)
                        PropertyIDList.AddRange(((IControlFactoryOutput)ctrl).PropertyIDs.Values);
                    GetPropertyIDListRecursive(ctrl.Controls, PropertyIDList);
                }
            }
        }//GetPropertyIDListRecursive()

        /// <summary>
        /// Starts the recursive copy from the part's ID, using the target container and sort
        /// number, and then calls GetNewPartID with the same source ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyPart(Part part, string ContainerID, string SortNo)
        {
            var SourcePartID = Convert.ToString(part.PartID);
            NewPartRecursive(SourcePartID, ContainerID, SortNo);
            GetNewPartID(SourcePartID);
        }

        /// <summary>
        /// Gathers the same ID list as MovePart but reads the rows from SQLite rather than the
        /// cache, inserts copies of them, and then remaps guest objects for the copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyPart2(Part part, string ContainerID, string SortNo)
        {
            var propertyIDList = new List<int>(part.PropertyIDs.Values);
            foreach (var c in part.Properties.Values)
            {
                Control ctrl = c as Control;
                if (ctrl == null) continue;
                if (!(ctrl is IDatabaseMappedPropertyOwner)) continue;

                GetPropertyIDListRecursive(ctrl.Controls, propertyIDList);
            }
            string[] ids = Array.ConvertAll<int, string>(propertyIDList.ToArray(), Convert.ToString);

            string TableName = GetTableName(FindCacheTypeRecursive(part.CacheContainer));



            //Connection:

            string[] vs = new string[] { "SELECT * FROM ", TableName, " WHERE ID IN (", "@PartID", ",", "'" + String.Join("','", ids) + "')" };
            // Selects the part row plus every collected property row. For example, with ids ["5",
            // "7"] the SQL is "SELECT * FROM T WHERE ID IN (@PartID,'5','7')"; with no ids it ends
            // in "(@PartID,'')".
            string sql = string.Concat(vs);

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(sql, conn))
                {
                    dAdapter.SelectCommand.Parameters.AddWithValue("@PartID", part.PartID);

                    // read
                    DataTable dt = new DataTable();
                    dAdapter.Fill(dt);

                    // clone
                    DataTable table = new DataTable();
                    foreach (DataColumn column in dt.Columns)
                    {
                        table.Columns.Add(column.ColumnName, column.DataType);
                    }

                    // insert
                    foreach (DataRow row in dt.Rows)
                    {
                        table.Rows.Add(row.ItemArray);
                    }
                    SQLiteCommand cmdBuilder = conn.CreateCommand();

                    // The new part's ID comes from the NewPartID column of the source part's row.
                    // If no row matches, ExecuteScalar returns null and ToString throws.
                    cmdBuilder.CommandText = String.Concat("SELECT NewPartID FROM ", TableName, " WHERE ID = @PartID");
                    cmdBuilder.Parameters.AddWithValue("@PartID", part.PartID);
                    string newPartID = cmdBuilder.ExecuteScalar().ToString();

                    // ClonePart is given the source and new part IDs, the target container and the
                    // sort number, and its return value replaces table, so Update inserts whatever
                    // rows it returns.
                    table = ClonePart(table, part.PartID, newPartID, ContainerID, SortNo);
                    // Attaching a command builder lets the adapter generate the INSERT command
                    // from its SELECT, which Update needs for rows in the Added state.
                    SQLiteCommandBuilder cb = new SQLiteCommandBuilder(dAdapter);
                    dAdapter.Update(table);


                    table.Dispose();

                    // guest objects
                    if (CacheRead() != null && part is IHasGuestObjects)
                    {
                        IHasGuestObjects ihgop = part as IHasGuestObjects;
                        string[] GuestMap = ihgop.CopyGuestObjects(newPartID);

                        // An empty map skips the transaction entirely.
                        if (GuestMap.Length > 0)
                        {
                            // All remapping UPDATEs run in one transaction. If any of them throws,
                            // tx is disposed without Commit, and every update already run in the
                            // loop is rolled back.
                            using (SQLiteTransaction tx = conn.BeginTransaction())
                            using (SQLiteCommand guestCmd = conn.CreateCommand())
                            {
                                guestCmd.Transaction = tx;
                                guestCmd.CommandText = String.Concat("UPDATE ", TableName, " SET GuestObjectID = @NewGuestObjectID WHERE GuestObjectID = @GuestObjectID AND PartID = @PartID");
                                // The parameters are created once and only their values change for
                                // each pair. PartID stays fixed to the new part, so only the
                                // copy's rows are rewritten and the source part keeps its guest
                                // IDs.
                                SQLiteParameter pNewGuest = guestCmd.Parameters.Add("@NewGuestObjectID", DbType.String);
                                SQLiteParameter pGuest = guestCmd.Parameters.Add("@GuestObjectID", DbType.String);
                                SQLiteParameter pPart = guestCmd.Parameters.Add("@PartID", DbType.String);
                                pPart.Value = newPartID;

                                // GuestMap is read as old/new pairs, with the old ID at the even
                                // index and the new ID at the index after it. For example,
                                // {"a","b","c","d"} updates a→b at i=0 and c→d at i=2.
                                for (int i = 0; i <= GuestMap.Length - 1; i = i + 2)
                                {
                                    pNewGuest.Value = GuestMap[i + 1];
                                    pGuest.Value = GuestMap[i];
                                    guestCmd.ExecuteNonQuery();
                                }
                                tx.Commit();
                            }
                        }
                    }

                    conn.Close();
                }
            }
        }// CopyPart()

    } // ContentDataAccess
    #endregion ContentDataAccess


} // Esnek.DAL
