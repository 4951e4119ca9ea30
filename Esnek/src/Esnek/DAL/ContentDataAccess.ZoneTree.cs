/*
 * Builds trees of Zone objects from zone and part rows, linking zones to their child zones and
 * attaching parts to zones where no child zones are built. GetZone queries a zone and its direct
 * children, sorts the rows descending by ID and hands that list to recursive calls, which find
 * their rows with BinarySearch and remove them; results may be stored in the shared
 * SiteGlobals.ConvertedZones map, which is read back only in Published mode. The two
 * GetZonesRecursively methods load bindings, zones and parts in bulk, keep the part rows in the
 * request's Items and pass sorted lists to CreateZonesTree, which recurses without consuming rows.
 * ToSqlInteger renders IDs as numeric SQL literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Esnek.BLL;
using HtmlAgilityPack;

namespace Esnek.DAL
{
    /// <summary>
    /// Contains all data access methods related to content management.
    /// </summary>
    public partial class ContentDataAccess
    {
        #region Structure
        
        /// <summary>
        /// Loads one zone by ID and, when GetDescendants is set, its child zones recursively, with
        /// parts loaded on zones that have no child rows unless DiscardParts is set. A call with
        /// Zones null takes the query branch, which may store the result in ConvertedZones. A call
        /// that brings a row list takes the list branch, which reads only that list plus part
        /// queries. Only the query branch returns null, and it does so when the query yields no
        /// table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Zone GetZone(string ZoneID, bool GetDescendants, bool DiscardParts, System.Data.DataTable ZonesTable, System.Collections.Generic.List<System.Data.DataRow> Zones, bool UseZoneIDList, bool IsConvertedZone, ViewMode viewMode)
        {
            // The lock covers only this check-and-return, so the cache lookup and the
            // CommonMethods.CloneZone call both run while it is held. The hit is passed through
            // CloneZone rather than returned directly.
            lock (SiteGlobals.ConvertedZones)
                if ((viewMode == ViewMode.Published && SiteGlobals.ConvertedZones.ContainsKey(ZoneID)))
                {
                    return CommonMethods.CloneZone(SiteGlobals.ConvertedZones[ZoneID]);
                }


            // When UseZoneIDList is set and no list was passed, the row list kept under
            // ZoneRowList in the current request's Items is used instead, which sends the call to
            // the list branch. This needs an active HttpContext.
            if (UseZoneIDList && Zones == null && System.Web.HttpContext.Current.Items.Contains("ZoneRowList"))
            {
                Zones = (System.Collections.Generic.List<System.Data.DataRow>)System.Web.HttpContext.Current.Items["ZoneRowList"];
            }

            // Query branch: fetches the zone's own rows and its direct children's rows, builds the
            // zone, and passes the sorted rows down to the recursive calls.
            if (Zones == null)
            {

                System.Data.DataRow[] PreCachedZoneRows = null;

                if (UseZoneIDList && System.Web.HttpContext.Current.Items.Contains("SortedZoneRowsByID"))
                {
                    PreCachedZoneRows = (System.Data.DataRow[])System.Web.HttpContext.Current.Items["SortedZoneRowsByID"];
                }

                System.Collections.Generic.List<string> IDs = new System.Collections.Generic.List<string>();
                
                if (PreCachedZoneRows != null)
                {
                    foreach (System.Data.DataRow Dr in PreCachedZoneRows)
                    {
                        IDs.Add(Dr["ID"].ToString());
                    }
                }

                string SqlFilter = null;
                
                if (PreCachedZoneRows != null)
                {
                    SqlFilter = "WHERE " + string.Join(" OR ", IDs) + " ORDER BY EventDateTime ASC";
                }
                else
                {
                    // ZoneID "12" gives WHERE ID IN (12) OR ParentID=12 ORDER BY EventDateTime
                    // ASC. A non-numeric ID becomes NULL, and a comparison with NULL matches no
                    // row in SQL.
                    SqlFilter = string.Format("WHERE ID IN ({0}) OR ParentID={0} ORDER BY EventDateTime ASC", ToSqlInteger(ZoneID));
                }

                // The ZonesTable argument is overwritten here, so on this branch the value a
                // caller passed is ignored.
                ZonesTable = GetTabularData(string.Format("SELECT * FROM ZoneStructure {0}", SqlFilter));
                
                if (UseZoneIDList)
                {
                    System.Web.HttpContext.Current.Items["SortedZoneRowsByID"] = Zones;
                }
                

                // A null table ends the call before anything is cached.
                if (ZonesTable == null)
                {
                    return null;
                }
                // Unlike the SQL text, the DataTable filter uses ZoneID exactly as given, so "12"
                // gives the expression ID=12, and every row with that ID goes to LoadProperties.
                System.Data.DataRow[] rowsLevelN = ZonesTable.Select("ID=" + ZoneID);

                Zone zoneN = LoadProperties(new Zone(), rowsLevelN);

                if (GetDescendants)
                {
                    // With the ID filter above, this list holds only the zone's own rows and the
                    // rows whose ParentID matches it. The recursive calls search within it.
                    Zones = new System.Collections.Generic.List<System.Data.DataRow>(ZonesTable.Select());
                    Zones.Sort(delegate(System.Data.DataRow DataRow1, System.Data.DataRow DataRow2)
                    {
                        // Descending on ID, the column the recursive calls' BinarySearch looks a
                        // zone's rows up by.
                        return System.Convert.ToInt32(DataRow2["ID"]).CompareTo(System.Convert.ToInt32(DataRow1["ID"]));
                    });

                    System.Data.DataRow[] rowsLevelNPlusOne = null;
                    System.Collections.Generic.List<System.Data.DataRow> rowsLevelNPlusOneList = new System.Collections.Generic.List<System.Data.DataRow>();

                    // Walks the descending list backwards, so children are collected lowest ID
                    // first. The final order at this level is not re-sorted.
                    for (int index = Zones.Count - 1; index >= 0; index--)
                    {
                        System.Data.DataRow row = Zones[index];
                        // A child is a row whose ParentModule is ZoneModule and whose ParentID,
                        // compared as text, equals the loaded zone's ID. Because the comparison is
                        // on text, "12" and "012" do not match.
                        if (row["ParentModule"].ToString() == "ZoneModule" && row["ParentID"].ToString() == zoneN.ID)
                            rowsLevelNPlusOneList.Add(row);
                        else
                            continue;
                    }
                    rowsLevelNPlusOne = rowsLevelNPlusOneList.ToArray();


                    if (rowsLevelNPlusOne != null && rowsLevelNPlusOne.Length > 0)
                    {
                        foreach (System.Data.DataRow row in rowsLevelNPlusOne)
                        {
                            
                            if (zoneN.ChildZones == null)
                                zoneN.ChildZones = new System.Collections.Generic.List<Zone>();

                            // Passing the non-null Zones list sends the child into the list
                            // branch, which removes the child's rows from this shared list as it
                            // loads them.
                            Zone childZone = GetZone(row["ID"].ToString(), true, DiscardParts, ZonesTable, Zones, UseZoneIDList, IsConvertedZone, viewMode);
                            childZone.ParentZone = zoneN;
                            zoneN.ChildZones.Add(childZone);
                        }
                    }
                    else
                    {
                        // Parts are loaded only for a zone with no child rows; a zone that has
                        // children gets none of its own.
                        if (!DiscardParts)
                        {
                            // Load zone's parts
                            System.Data.DataTable PartsTable = GetTabularData(string.Format("SELECT * FROM ZoneParts WHERE ZoneID={0}", zoneN.ID));
                            if (PartsTable != null)
                            {
                                foreach (System.Data.DataRow row in PartsTable.Rows)
                                {
                                    if (zoneN.Parts == null)
                                        zoneN.Parts = new System.Collections.Generic.List<Part>();

                                    // Makes one GetPart call per ZoneParts row, in the order the
                                    // query returned them.
                                    zoneN.Parts.Add(GetPart(row["PartID"].ToString()));
                                }
                            }
                        }
                    }
                }
                // Only this branch stores into ConvertedZones, in any view mode, and only when
                // IsConvertedZone is set and the key is new, so the first zone built for an ID is
                // kept. The instance stored is the one returned here, while later Published hits
                // get CloneZone's result.
                lock (SiteGlobals.ConvertedZones)
                    if (IsConvertedZone && !SiteGlobals.ConvertedZones.ContainsKey(ZoneID))
                    {
                        SiteGlobals.ConvertedZones[ZoneID] = zoneN;
                    }
                return zoneN;
            }

            else
            {
                // List branch: expects Zones to be ordered descending by ID, as sorted in the
                // query branch, because BinarySearch depends on that order.
                System.Collections.Generic.List<System.Data.DataRow> rowsLevelNList = new System.Collections.Generic.List<System.Data.DataRow>();
                bool found = false;

                int startIndex;

                // BinarySearch returns the index just after the run of matching rows, or -1 when
                // there is no match. For example, IDs [9,7,7,5] with ZoneID 7 give 3.
                startIndex = BinarySearch(Zones, "ID", System.Convert.ToInt32(ZoneID));
                
                // With the [9,7,7,5] example, the loop passes row 3 without stopping, because
                // found is still false. It then collects rows 2 and 1 and breaks at row 0, the
                // first mismatch after a match. A start index of -1 skips the loop and leaves
                // rowsLevelN empty.
                for (int index = startIndex; index >= 0; index--)
                {
                    System.Data.DataRow row = Zones[index];
                    if (row["ID"].ToString() == ZoneID)
                    {
                        found = true;
                        rowsLevelNList.Add(row);
                        // Removing at index while walking downward keeps the lower indices valid
                        // and keeps the list sorted. Later sibling searches therefore still work
                        // and never see this zone's rows again.
                        Zones.RemoveAt(index);
                    }
                    else
                    {
                        if (found)
                            break;
                    }
                }

                System.Data.DataRow[] rowsLevelN = null;
                rowsLevelN = rowsLevelNList.ToArray();
                System.Collections.Generic.List<System.Data.DataRow> rowsLevelNPlusOneList = new System.Collections.Generic.List<System.Data.DataRow>();
                
                Zone zoneN = LoadProperties(new Zone(), rowsLevelN);

                if (GetDescendants)
                {
                    System.Data.DataRow[] rowsLevelNPlusOne = null;

                    // Scans the whole remaining list, not just a range, for rows that name this
                    // zone as their parent.
                    for (int index = Zones.Count - 1; index >= 0; index--)
                    {
                        System.Data.DataRow row = Zones[index];

                        if (row["ParentModule"].ToString() == "ZoneModule" && row["ParentID"].ToString() == zoneN.ID)
                        {
                            rowsLevelNPlusOneList.Add(row);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    rowsLevelNPlusOne = rowsLevelNPlusOneList.ToArray();
                    rowsLevelNPlusOneList.Clear();

                    if (rowsLevelNPlusOne != null && rowsLevelNPlusOne.Length > 0)
                    {
                        foreach (System.Data.DataRow row in rowsLevelNPlusOne)
                        {
                            if (zoneN.ChildZones == null)
                                zoneN.ChildZones = new System.Collections.Generic.List<Zone>();

                            Zone childZone = GetZone(row["ID"].ToString(), true, DiscardParts, ZonesTable, Zones, UseZoneIDList, IsConvertedZone, viewMode); 
                            childZone.ParentZone = zoneN;
                            zoneN.ChildZones.Add(childZone);
                        }
                    }
                    else
                    {
                        // This is the same leaf-only parts load as in the query branch, except
                        // that here the ZoneID is quoted in the SQL.
                        if (!DiscardParts)
                        {
                            System.Data.DataTable PartsTable = GetTabularData(string.Format("SELECT * FROM ZoneParts WHERE ZoneID='{0}'", zoneN.ID));
                            if (PartsTable != null)
                            {
                                foreach (System.Data.DataRow row in PartsTable.Rows)
                                {
                                    if (zoneN.Parts == null)
                                        zoneN.Parts = new System.Collections.Generic.List<Part>();

                                    zoneN.Parts.Add(GetPart(row["PartID"].ToString()));
                                }
                            }
                        }
                    }

                }

                // This branch never writes to the ConvertedZones cache and has no null return of
                // its own.
                return zoneN;
            }

        }
        /// <summary>
        /// Builds the tree for the zones bound to ZoneID. It reads the binding rows, loads the
        /// target zones and their parts with one query each, sorts both lists and hands them to
        /// CreateZonesTree.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<Zone> GetZonesRecursivelyByZoneID(string ZoneID, ViewMode ViewMode)
        {
            System.Data.DataTable ZonesTable = null;
            System.Data.DataTable PartsTable = null;

            // Any mode other than Published inserts Published into the table names, so such a mode
            // reads ZonePublished and ZonePublishedParts, while Published reads Zone and
            // ZoneParts.
            string ViewModeFilter = ViewMode != ViewMode.Published ? "Published" : "";

            System.Data.DataTable ZonesBoundToPageTable = GetTabularData(string.Format("SELECT * FROM Zone{0} WHERE ID={1}", ViewModeFilter, ToSqlInteger(ZoneID)));
            if (ZonesBoundToPageTable == null)
                return null;

            string[] IDs = new string[ZonesBoundToPageTable.Rows.Count];
            for (int index = 0; index < ZonesBoundToPageTable.Rows.Count; index++)
            {
                IDs[index] = ZonesBoundToPageTable.Rows[index]["TargetZoneID"].ToString();
            }
            // TargetZoneID values go into the IN lists exactly as read, and a binding table with
            // no rows gives an empty list.
            string SqlBindedIDs = string.Join(",", IDs);

            ZonesTable = GetTabularData(string.Format("SELECT * FROM Zone{0} WHERE ID IN ({1}) ORDER BY EventDateTime DESC",
            ViewModeFilter,
            SqlBindedIDs));
            PartsTable = GetTabularData(string.Format("SELECT * FROM Zone{0}Parts WHERE ZoneID IN ({1}) ORDER BY EventDateTime DESC",
            ViewModeFilter,
            SqlBindedIDs));

            if (ZonesTable == null)
                return null;

            // The roots are the loaded rows whose ID equals ZoneID itself, found with the raw
            // string in a DataTable filter. If ZoneID is not among the target IDs, no roots are
            // found.
            System.Data.DataRow[] rowsLevelN = ZonesTable.Select("ID=" + ZoneID);


            // This list is shared by every level of CreateZonesTree, and nothing there removes
            // rows from it.
            System.Collections.Generic.List<System.Data.DataRow> zonesTableList = new System.Collections.Generic.List<System.Data.DataRow>();
            zonesTableList.AddRange(ZonesTable.Select()); zonesTableList.Sort(delegate(System.Data.DataRow DataRow1, System.Data.DataRow DataRow2)
            {
                // Descending on the column BinarySearch looks the zone's rows up by.
                return Convert.ToInt32(DataRow2[DatabaseFields.ZoneParentId]).CompareTo(Convert.ToInt32(DataRow1[DatabaseFields.ZoneParentId]));
            });


            System.Collections.Generic.List<System.Data.DataRow> partsTableList = new System.Collections.Generic.List<System.Data.DataRow>();
            if (PartsTable != null)
            {
                partsTableList.AddRange(PartsTable.Select());
                // This stores the rows in table order, which is the query's EventDateTime DESC,
                // not the ZoneID order the list gets below.
                System.Web.HttpContext.Current.Items["SortedZoneParts"] = PartsTable.Select("");
                partsTableList.Sort(delegate(System.Data.DataRow DataRow1, System.Data.DataRow DataRow2)
                {
                    // Descending on ZoneID, the column GetParts looks a zone's parts up by.
                    return Convert.ToInt32(DataRow2["ZoneID"]).CompareTo(Convert.ToInt32(DataRow1["ZoneID"]));
                });

            }

            // PartsTable is passed along with the sorted list. When it is null, partsTableList is
            // empty.
            return CreateZonesTree(rowsLevelN, zonesTableList, partsTableList, PartsTable, ViewMode);

        }
        /// <summary>
        /// Builds the tree for one page container. It covers the zones placed on PageID within
        /// ContainerID, plus the zones that the bound-ID filter lets through, each loaded with its
        /// parts. The roots are zones whose TargetPageID equals their ParentPageID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<Zone> GetZonesRecursively(string ContainerID, string PageID, ViewMode ViewMode)
        {
            String Filter = null;

            // The filter comes from GetBoundIDs walking up from the page. Only Published mode with
            // caching enabled reads it from, and stores it in, the SiteGlobals cache keyed by
            // PageID. On the other paths Convert.ToInt32 throws on a non-numeric PageID.
            if (!SiteGlobals.CacheEnabled || ViewMode != ViewMode.Published)
            {
                Filter = CreateSqlFilter(GetBoundIDs(Convert.ToInt32(PageID), ObjectTypes.Page, BoundIDDirection.Up, ViewMode));
            }
            else
            {
                Filter = SiteGlobals.GetBoundIDsFromCache(PageID);
                if (Filter == null)
                {
                    Filter = CreateSqlFilter(GetBoundIDs(Convert.ToInt32(PageID), ObjectTypes.Page, BoundIDDirection.Up, ViewMode));
                    SiteGlobals.AddToBoundIDsCache(PageID, Filter);
                }
            }


            string BoundPagesFilter = string.Empty;
            string ViewModeFilter = ViewMode != ViewMode.Published ? "Published" : "";


            // With PageID "5" and filter F, this yields AND (F OR TargetPageID=5). An empty filter
            // adds nothing, leaving only the page and container conditions.
            if (Filter != string.Empty)
            {
                BoundPagesFilter = string.Format("AND ({0} OR TargetPageID={1})", Filter, ToSqlInteger(PageID));
            }

            


            System.Data.DataTable ZonesBoundToPageTable = null;
            System.Data.DataTable ZonesTable = null;
            System.Data.DataTable PartsTable = null;

            // The two branches differ only in the first query's table name: this one starts with
            // zoneTablePrefix, and the other starts with ViewModeFilter, which is empty in
            // Published mode.
            if (ViewMode != ViewMode.Published)
            {
                string SelectQuery = "SELECT * FROM {0}" +
                "Zone WHERE ParentPageID={1} AND ParentPageContainerID={2} {3} ORDER BY RowIndex ASC";
                string Query = string.Format(SelectQuery, zoneTablePrefix, ToSqlInteger(PageID), ToSqlInteger(ContainerID), BoundPagesFilter);

                ZonesBoundToPageTable = GetTabularData(Query);
                if (ZonesBoundToPageTable == null)
                    return null;

                string[] IDs = new string[ZonesBoundToPageTable.Rows.Count];
                for (int index = 0; index < ZonesBoundToPageTable.Rows.Count; index++)
                {
                    IDs[index] = ZonesBoundToPageTable.Rows[index]["TargetZoneID"].ToString();
                }
                string SqlBindedIDs = string.Join(",", IDs);

                ZonesTable = GetTabularData(string.Format("SELECT * FROM Zone{0} WHERE ID IN ({1}) ORDER BY EventDateTime DESC",
                ViewModeFilter,
                SqlBindedIDs));
                PartsTable = GetTabularData(string.Format("SELECT * FROM Zone{0}Parts WHERE ZoneID IN ({1}) ORDER BY EventDateTime DESC",
                ViewModeFilter,
                SqlBindedIDs));
            }
            else
            {
                string SelectQuery = "SELECT * FROM {0}" +
                "Zone WHERE ParentPageID={1} AND ParentPageContainerID={2} {3} ORDER BY RowIndex ASC";
                string Query = string.Format(SelectQuery, ViewModeFilter, ToSqlInteger(PageID), ToSqlInteger(ContainerID), BoundPagesFilter);

                ZonesBoundToPageTable = GetTabularData(Query);
                if (ZonesBoundToPageTable == null)
                    return null;

                string[] IDs = new string[ZonesBoundToPageTable.Rows.Count];
                for (int index = 0; index < ZonesBoundToPageTable.Rows.Count; index++)
                {
                    IDs[index] = ZonesBoundToPageTable.Rows[index]["TargetZoneID"].ToString();
                }
                string SqlBindedIDs = string.Join(",", IDs);

                ZonesTable = GetTabularData(string.Format("SELECT * FROM Zone{0} WHERE ID IN ({1}) ORDER BY EventDateTime DESC",
                ViewModeFilter,
                SqlBindedIDs));
                PartsTable = GetTabularData(string.Format("SELECT * FROM Zone{0}Parts WHERE ZoneID IN ({1}) ORDER BY EventDateTime DESC",
                ViewModeFilter,
                SqlBindedIDs));
            }

            // Only the zones query is checked here; a null PartsTable just leaves the parts list
            // empty below.
            if (ZonesTable == null)
                return null;


            System.Collections.Generic.List<System.Data.DataRow> rowsLevelNList = new System.Collections.Generic.List<System.Data.DataRow>();
            // The comparison is numeric through Convert.ToInt32, so a root is any zone row placed
            // on the same page it targets.
            foreach (System.Data.DataRow row in ZonesTable.Rows)
                if (Convert.ToInt32(row["TargetPageID"]) == Convert.ToInt32(row["ParentPageID"]))
                    rowsLevelNList.Add(row);
            System.Data.DataRow[] rowsLevelN = rowsLevelNList.ToArray();


            System.Collections.Generic.List<System.Data.DataRow> zonesTableList = new System.Collections.Generic.List<System.Data.DataRow>();
            zonesTableList.AddRange(ZonesTable.Select()); zonesTableList.Sort(delegate(System.Data.DataRow DataRow1, System.Data.DataRow DataRow2)
            {
                // Descending on the column BinarySearch looks the zone's rows up by.
                return Convert.ToInt32(DataRow2[DatabaseFields.ZoneParentId]).CompareTo(Convert.ToInt32(DataRow1[DatabaseFields.ZoneParentId]));
            });


            System.Collections.Generic.List<System.Data.DataRow> partsTableList = new System.Collections.Generic.List<System.Data.DataRow>();
            if (PartsTable != null)
            {
                partsTableList.AddRange(PartsTable.Select());
                // As in GetZonesRecursivelyByZoneID, the request item keeps the table order while
                // the list is re-sorted by ZoneID.
                System.Web.HttpContext.Current.Items["SortedZoneParts"] = PartsTable.Select("");
                partsTableList.Sort(delegate(System.Data.DataRow DataRow1, System.Data.DataRow DataRow2)
                {
                    // Descending on ZoneID, the column GetParts looks a zone's parts up by.
                    return Convert.ToInt32(DataRow2["ZoneID"]).CompareTo(Convert.ToInt32(DataRow1["ZoneID"]));
                });
            }

            return CreateZonesTree(rowsLevelN, zonesTableList, partsTableList, PartsTable, ViewMode);
        }

        /// <summary>
        /// Recursion ends when RetrieveChildZoneObjects returns null. Because no rows are removed
        /// from zonesTableList, each level rescans it from the start.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Collections.Generic.List<Zone> CreateZonesTree(System.Data.DataRow[] rows, System.Collections.Generic.List<System.Data.DataRow> zonesTableList, System.Collections.Generic.List<System.Data.DataRow> partsTableList, System.Data.DataTable PartsTable, ViewMode ViewMode)
        {
            // Builds one Zone per row, then fills each from the shared lists. A null result from
            // RetrieveChildZoneObjects is passed on unchanged.
            System.Collections.Generic.List<Zone> Zones = RetrieveChildZoneObjects(rows, zonesTableList, ViewMode);
            if (Zones == null)
            {
                return null;
            }
            foreach (Zone Zn in Zones)
            {
                // A zone with ConversionEnabled gets its parts directly and is never searched for
                // child zones.
                if (Zn.ConversionEnabled)
                {
                    Zn.Parts = GetParts(Zn.ID, partsTableList, PartsTable, ViewMode);
                }
                else
                {
                    System.Data.DataRow[] rowsLevelNPlusOne = null;

                    System.Collections.Generic.List<System.Data.DataRow> rowsLevelNPlusOneList = new System.Collections.Generic.List<System.Data.DataRow>();
                    bool found = false;
                    // Only the first contiguous run of rows whose tenth column (index 9) is DBNull
                    // is searched: rows before the run are skipped, and the first non-null row
                    // after it stops the scan. For example, nulls at rows 3 to 5 and a value at
                    // row 6 mean that rows 0 to 2 and rows 6 onward are never checked.
                    for (int index = 0; index < zonesTableList.Count; index++)
                    {
                        System.Data.DataRow row = zonesTableList[index];
                        if (row[9] == System.DBNull.Value)
                        {
                            found = true;
                            if (row["ParentID"].ToString() == Zn.ID)
                            {
                                // Leaving out a row whose ParentID equals its own ID keeps a
                                // self-parented zone from recursing into itself without end.
                                if (row["ID"].ToString() != Zn.ID)
                                {
                                    rowsLevelNPlusOneList.Add(row);
                                }
                            }

                        }
                        else
                        {
                            if (found)
                                break;
                            continue;
                        }
                    }
                    rowsLevelNPlusOne = rowsLevelNPlusOneList.ToArray();
                    Zn.ChildZones = CreateZonesTree(rowsLevelNPlusOne, zonesTableList, partsTableList, PartsTable, ViewMode);
                    // Parts are attached only when the child lookup yields null rather than a
                    // list.
                    if (Zn.ChildZones == null)
                    {
                        Zn.Parts = GetParts(Zn.ID, partsTableList, PartsTable, ViewMode);
                    }
                }
            }
            // Siblings end up ordered by RowIndex ascending. List.Sort is not stable, so zones
            // with equal RowIndex may come out in any order.
            Zones.Sort(delegate(Zone Zn1, Zone Zn2)
            {
                return Zn1.RowIndex.CompareTo(Zn2.RowIndex);
            });


            return Zones;
        }


        #endregion
        /// <summary>
        /// Expects the list ordered descending by ColumnName, DBNull first. It returns the index
        /// just after the last row whose value equals SearchID, or the last index when matches run
        /// to the end, or -1 when nothing is found.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int BinarySearch(System.Collections.Generic.List<System.Data.DataRow> DataRowList, string ColumnName, int SearchID)
        {
            int upperBound = DataRowList.Count - 1;
            // This starting value is overwritten before it is used. With an empty list the loop
            // never runs and the method returns -1.
            int lowerBound = upperBound / 2;
            int index = 0;
            bool CanSearch = false;

            while (index <= upperBound)
            {
                // The midpoint is written as index + (upper - index) / 2 so that the sum cannot
                // overflow.
                lowerBound = index + (upperBound - index) / 2;
                System.Data.DataRow Dr = DataRowList[lowerBound];

                object Value = Dr[ColumnName];
                bool CanStop = false;
                // A set CanStop moves the search right, toward smaller values, and a cleared one
                // moves it left. DBNull is treated as larger than any ID, so the search passes
                // over it to the right.
                if (Value == System.DBNull.Value)
                {
                    CanStop = true;
                }
                else
                {
                    int curID = System.Convert.ToInt32(Value);
                    // An exact hit stops the halving at whichever matching row was probed, which
                    // need not be the first or last row of the run.
                    if (curID == SearchID)
                    {
                        CanSearch = true;
                    }
                    else if (curID > SearchID)
                    {
                        CanStop = true;
                        CanSearch = false;
                    }
                    else if (curID < SearchID)
                    {
                        CanStop = false;
                        CanSearch = false;
                    }
                }


                // A larger value (or DBNull) lies before the match, a smaller one after it.
                if (!CanSearch)
                    if (CanStop)
                    {
                        index = lowerBound + 1;
                    }
                    else
                    {
                        upperBound = lowerBound - 1;
                    }

                else
                {
                    break;
                }

            }

            // Walks forward from the probed hit to the first row after the run, stopping on a
            // non-matching value or DBNull, or returning the last index when the run reaches the
            // end. For example, IDs [9,7,7] with SearchID 7 probe index 1, step to 2, hit the end
            // and return 2.
            if (CanSearch)
            {
                int RowLoc = -1;
                while (RowLoc < 0)
                {
                    
                    object Value = DataRowList[lowerBound][ColumnName];
                    if (Value == System.DBNull.Value)
                    {
                        RowLoc = lowerBound;
                    }
                    else if (System.Convert.ToInt32(Value) == SearchID)
                    {
                        lowerBound++;
                        if (lowerBound >= DataRowList.Count)
                        {
                            RowLoc = lowerBound - 1;
                        }
                    }
                    else
                    {
                        RowLoc = lowerBound;
                    }
                }
                lowerBound = RowLoc;
            }
            else
            {
                lowerBound = -1;
            }

            return lowerBound;
        }

        /// <summary>
        /// Renders a value for direct insertion into SQL text. Anything long.TryParse accepts is
        /// written back as a number, so " 42 " becomes 42, while null, empty, "4x" or a value
        /// beyond the long range becomes the literal NULL.
        /// </summary>
        private static string ToSqlInteger(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : "NULL";
        }

    }
}
