/*
 * Copies a zone into a target page or container in two ways. CopyZone sends a single INS_ZONE_DATA
 * stored-procedure call with quote-escaped arguments. CopyZone2 works on the SQLite store
 * directly: it reads the zone row and its mapped property rows, then uses the zone's inheritance
 * mode to decide whether to reuse those rows or duplicate them. Duplicates are inserted through a
 * data adapter, after which parts are copied and child zones are handled recursively under the
 * resulting top-level row. InheritanceRoots is passed by reference through the recursion and maps
 * a source zone ID to the ID of a copy registered as its inheritance root, so that later copies
 * using the same dictionary can inherit from that copy.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Xml.Serialization;

using Esnek.BLL;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        // COPY
        public string CopyZone(Zone zone, string ContainerID, string SortNo, string ZoneContainerID, string PageID,
            bool IgnoreInheritance, ref Dictionary<string, string> InheritanceRoots)
        {
            // Arguments are placed by position after quote doubling. A null ContainerID becomes
            // the quoted text '-1', and a null ZoneContainerID becomes an unquoted NULL. The
            // fourth placeholder gets its quotes only when a value is present, so ZoneContainerID
            // O'K becomes 'O''K'.
            string SPRocString = string.Format("INS_ZONE_DATA '{0}', '{1}', '{2}', {3}, '{4}'", new object[] {
                SqlQuote(zone.ID), SqlQuote(PageID),
                (ContainerID == null ? "-1" : SqlQuote(ContainerID)),
                (ZoneContainerID == null ? "NULL" : ("'" + SqlQuote(ZoneContainerID) + "'")),
                SqlQuote(SortNo) });

            return ExecuteSProc(SPRocString);
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside one SQL string literal; for example,
        /// it's becomes it''s. A null value is returned as null.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void CopyZone2(Zone zone, string ContainerID, string SortNo, string ZoneContainerID, string PageID,
            bool IgnoreInheritance, ref Dictionary<string, string> InheritanceRoots)
        {
            // The list starts with the zone's own property IDs, and property controls can add
            // nested ones to it.
            List<int> ZonePropertyIDs = new List<int>(zone.PropertyIDs.Values);

            foreach (object o in zone.Properties.Values)
            {
                // Only property values that are controls implementing IDatabaseMappedPropertyOwner
                // contribute here. Their child controls are walked with the same list passed in,
                // so IDs found there can be added to it.
                if (!(o is System.Web.UI.Control)) continue;
                System.Web.UI.Control control = o as System.Web.UI.Control;
                if (!(control is IDatabaseMappedPropertyOwner)) continue;
                GetPropertyIDListRecursive(control.Controls, ZonePropertyIDs);
            }

            // These IDs come from ints, so they are written into the SQL as digits. The zone's own
            // ID goes through the @ZoneID parameter bound on the select command.
            string[] PropertyIDs = Array.ConvertAll<int, string>(ZonePropertyIDs.ToArray(), Convert.ToString);

            // The zone's own row and every mapped property row are fetched together. With no
            // property IDs the list holds @ZoneID alone.
            string WhereClause = "id IN (" + string.Join(", ", PropertyIDs) + (PropertyIDs.Length > 0 ? ", " : "") + "@ZoneID)";

            string strTableName = this.GetTableName((zone.TypeDefinition));

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                string SelectStatement = "SELECT * FROM " + strTableName + " WHERE " + WhereClause + ";";

                using (SQLiteDataAdapter da = new SQLiteDataAdapter(SelectStatement, conn))
                {
                    da.SelectCommand.Parameters.AddWithValue("@ZoneID", zone.ID);

                    DataTable DataSource = new DataTable();

                    da.Fill(DataSource);

                    DataTable TargetSource = new DataTable();

                    // InheritFromSource means the fetched rows are reused and nothing is inserted.
                    // CreateInheritanceRoot means the inserted copy is recorded in
                    // InheritanceRoots as the root for this zone.
                    bool CreateInheritanceRoot = false;
                    bool InheritFromSource = false;
                    // When IgnoreInheritance is true, neither flag is set and the rows are always
                    // duplicated.
                    if (!IgnoreInheritance)
                    {

                        // Extend reuses the source rows. Only child zones are then processed, and
                        // they are placed under the source zone's own top-level row.
                        if (zone.Inheritance == (int)ZoneInheritance.Extend)
                        {

                            TargetSource = DataSource;
                            InheritFromSource = true;

                        }
                        else if (zone.Inheritance == (int)ZoneInheritance.Overwrite)
                        {

                            // The stored zone is reloaded so its saved inheritance mode and page
                            // can be compared with those of the zone being copied.
                            Zone sourcezone = GetZone(zone.ID, false);
                            if (sourcezone.Inheritance == (int)ZoneInheritance.Overwrite &&
                                sourcezone.PageId == zone.PageId)
                            {

                                if (this.IsPageParentOf(sourcezone.PageId, PageID) == false)
                                {

                                    // These early returns skip the zone, its parts and all its
                                    // child zones.
                                    if (InheritanceRoots == null || !InheritanceRoots.ContainsKey(zone.ID))
                                    {
                                        return;
                                    }

                                    sourcezone = GetZone(InheritanceRoots[zone.ID], false);

                                    if (sourcezone == null || this.IsPageParentOf(sourcezone.PageId, PageID) == false)
                                    {
                                        return;
                                    }
                                }
                            }

                            // Overwrite inherits when the page of the zone, or of the root
                            // registered for it above, is an ancestor of the target page;
                            // otherwise the copy becomes a new inheritance root.
                            if (this.IsPageParentOf(sourcezone.PageId, PageID) == true)
                            {

                                TargetSource = DataSource;
                                InheritFromSource = true;

                            }
                            else
                            {

                                CreateInheritanceRoot = true;

                            }

                        }
                        else if (zone.Inheritance == (int)ZoneInheritance.Reset)
                        {

                            // Reset runs the same checks but sets neither flag. When the checks
                            // pass, the rows are duplicated and no root is registered.
                            Zone sourcezone = GetZone(zone.ID, false);
                            if (sourcezone != null)
                            {

                                if (sourcezone.Inheritance == (int)ZoneInheritance.Overwrite &&
                                    sourcezone.PageId == zone.PageId)
                                {

                                    if (this.IsPageParentOf(sourcezone.PageId, PageID) == false)
                                    {

                                        if (InheritanceRoots == null || !InheritanceRoots.ContainsKey(zone.ID))
                                        {
                                            return;
                                        }

                                        sourcezone = GetZone(InheritanceRoots[zone.ID], false);

                                        if (sourcezone == null || this.IsPageParentOf(sourcezone.PageId, PageID) == false)
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }

                    }

                    if (!InheritFromSource)
                    {
                        foreach (DataColumn column in DataSource.Columns)
                        {
                            TargetSource.Columns.Add(column.ColumnName, column.DataType);
                        }

                        // New rows are added instead of reusing DataSource because Fill leaves its
                        // rows Unchanged, so Update would write nothing. Rows added this way are
                        // in the Added state and become INSERTs.
                        foreach (DataRow sourceRow in DataSource.Rows)
                        {
                            DataRow existingRow = TargetSource.NewRow();

                            existingRow.ItemArray = (Object[])sourceRow.ItemArray.Clone();

                            TargetSource.Rows.Add(existingRow);
                        }

                        SQLiteCommand idcmd = conn.CreateCommand();

                        idcmd.CommandText = "SELECT IFNULL(MAX(ID), 0) FROM " + strTableName + ";";
                        // IFNULL makes this "0" for an empty table. CloneZone receives it as the
                        // current maximum ID.
                        string lastid = idcmd.ExecuteScalar().ToString();

                        TargetSource = CloneZone(TargetSource, zone.ID, lastid, ContainerID, SortNo, ZoneContainerID, PageID, ref InheritanceRoots);


                        // The builder attaches to the adapter and supplies the INSERT command that
                        // Update needs for added rows; without it, Update fails.
                        SQLiteCommandBuilder comBuilder = new SQLiteCommandBuilder(da);
                        da.Update(TargetSource);
                        TargetSource.AcceptChanges();

                        idcmd.CommandText = "PRAGMA optimize;";
                        idcmd.ExecuteNonQuery();

                        if (CreateInheritanceRoot && InheritanceRoots != null)
                        {
                            // The copy's top-level row is the one whose ParentID is null, and
                            // Select(...)[0] throws if there is no such row. Dictionary.Add also
                            // throws if zone.ID is already registered.
                            InheritanceRoots.Add(zone.ID, TargetSource.Select("ParentID IS NULL")[0]["ID"].ToString());
                        }

                        if (zone.Parts != null && zone.Parts.Count > 0)
                        {
                            foreach (Part part in zone.Parts)
                            {

                                // Each part is placed under the new top-level row's ID and keeps
                                // its own sort number.
                                CopyPart2(part, TargetSource.Select("ParentID IS NULL")[0]["ID"].ToString(), part.SortNo.ToString());

                            }
                        }
                    }


                    if (zone.ChildZones != null && zone.ChildZones.Count > 0)
                    {
                        foreach (Zone childzone in zone.ChildZones)
                        {

                            // When rows were reused, this is the source zone's row ID. Each child
                            // receives the same ZoneContainerID, PageID, IgnoreInheritance flag
                            // and dictionary.
                            CopyZone2(childzone, TargetSource.Select("ParentID IS NULL")[0]["ID"].ToString(), childzone.SortNo.ToString(),
                                ZoneContainerID, PageID, IgnoreInheritance, ref InheritanceRoots);

                        }
                    }
                }
            }
        }

        public DataTable CloneZone(DataTable dt, string ZoneID, string LastID,
            string ContainerID, string SortNo, string ZoneContainerID, string PageID)
        {

            Dictionary<string, string> dictionary = null;
            // This overload copies without tracking inheritance roots by passing a null dictionary
            // by reference to the full overload.
            return CloneZone(dt, ZoneID, LastID, ContainerID, SortNo, ZoneContainerID, PageID, ref dictionary);
        }
    }
}
