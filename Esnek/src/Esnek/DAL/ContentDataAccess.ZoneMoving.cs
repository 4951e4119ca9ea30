/*
 * Reads and rewrites zone records through the data layer for the content tree. Zone objects are
 * built from a pre-sorted list of zone rows, or from the zone cache when published content is
 * served with caching on. Zone IDs under a set of pages or zones are gathered level by level.
 * Ancestry checks guard moves. Moving a zone rewrites its property rows and then carries its child
 * zones to the new page, and copy calls are forwarded to the fullest copy overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Esnek.BLL;
using SubSonic;
using SubSonic.Query;


namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        #region Zone methods

        /// <summary>
        /// Builds one Zone per row in rows, loading each from the rows in zonesTableList whose
        /// parent ID equals that row's zone ID. Returns null, not an empty list, when rows is
        /// empty. Rows found by scanning are removed from zonesTableList, so the caller's list
        /// shrinks as zones are built and later searches work on fewer rows.
        /// </summary>
        private List<Zone> RetrieveChildZoneObjects(DataRow[] rows, List<DataRow> zonesTableList, ViewMode ViewMode)
        {
            if (rows.Length == 0)
            {
                return null;
            }

            List<Zone> childZones = new List<Zone>();
            foreach (DataRow zoneRow in rows)
            {
                Zone CurrentZoneObject = new Zone();
                string currentId = zoneRow[DatabaseFields.ZoneId].ToString();
                DataRow[] zoneRows = null;

                // Draft and development views, and any view when caching is off, always read from
                // zonesTableList. Only published views with caching on go through the zone cache.
                if (SiteGlobals.CacheEnabled == false || ViewMode != ViewMode.Published) // Cache is not used
                {
                    List<DataRow> filteredRows = new List<DataRow>();
                    bool started = false;
                    // Works only if zonesTableList is ordered by parent ID, so that matching rows
                    // sit next to each other. The scan runs downward from the index BinarySearch
                    // returns. Removing at i while going down leaves the lower indices that are
                    // still to be visited in place. A negative start index skips the loop and
                    // yields no rows.
                    for (int i = BinarySearch(zonesTableList, DatabaseFields.ZoneParentId, Convert.ToInt32(currentId)); i >= 0; i--)
                    {
                        DataRow dataRow = zonesTableList[i];

                        if (dataRow[DatabaseFields.ZoneParentId].ToString() == currentId)
                        {
                            started = true;
                            if (dataRow[DatabaseFields.ZoneParentId].ToString() == currentId)
                            {
                                filteredRows.Add(dataRow);
                                zonesTableList.RemoveAt(i);
                            }
                        }
                        else
                        {
                            // Once a run of matching rows has been seen, the first row that
                            // doesn't match ends that run. Non-matching rows seen before any match
                            // are skipped.
                            if (started)
                            {
                                break;
                            }
                        }
                    }

                    zoneRows = filteredRows.ToArray();

                    CurrentZoneObject = LoadProperties<Zone>(CurrentZoneObject, zoneRows);
                }
                else
                {
                    // On a cache hit, zonesTableList is not touched. Only a miss scans the list
                    // and removes rows from it.
                    zoneRows = SiteGlobals.GetZoneFromCache(currentId);
                    if (zoneRows == null)
                    {
                        List<DataRow> filteredRows = new List<DataRow>();
                        bool started = false;
                        for (int i = BinarySearch(zonesTableList, DatabaseFields.ZoneParentId, Convert.ToInt32(currentId)); i >= 0; i--)
                        {
                            DataRow dataRow = zonesTableList[i];

                            if (dataRow[DatabaseFields.ZoneParentId].ToString() == currentId)
                            {
                                started = true;
                                if (dataRow[DatabaseFields.ZoneParentId].ToString() == currentId)
                                {
                                    filteredRows.Add(dataRow);
                                    zonesTableList.RemoveAt(i);
                                }
                            }
                            else
                            {
                                if (started)
                                {
                                    break;
                                }
                            }
                        }

                        zoneRows = filteredRows.ToArray();

                        // Even an empty result is cached under this ID, so a zone with no rows is
                        // not scanned for again.
                        SiteGlobals.AddToZoneCache(currentId, zoneRows);
                    }
                    CurrentZoneObject = LoadProperties<Zone>(CurrentZoneObject, zoneRows);
                }

                childZones.Add(CurrentZoneObject);
            }

            return childZones;
        }


        /// <summary>
        /// Take PartID dynamically then it returns the ZoneID for the partID.
        /// </summary>
        /// <param name="PartID"></param>
        /// <returns></returns>
        public string GetZoneIDByPartID(string PartID)
        {
            // The part ID is escaped and placed into a SQL template. The scalar result becomes the
            // zone ID, or null when the query returns nothing.
            string sqlquery = string.Format(DatabaseFields.PartFieldName, EscapeSqlValue(PartID));
            return DataService.ExecuteScalar(new QueryCommand(sqlquery, SiteGlobals.ProviderName))?.ToString();
        }



        /// <summary>
        /// For a given list of ParentIDs, returns the IDs of the zones below them.
        /// </summary>
        /// <param name="ParentIDs"></param>
        /// <returns></returns>
        public List<string> GetZoneIDs(List<string> ParentIDs, bool IsPageIDList, ViewMode ViewMode)
        {
            List<string> finalList = new List<string>();
            string sqlFilter = CreateSqlFilter(ParentIDs);

            // Any view other than Development reads the published zone table. Development passes
            // an empty name into the query templates.
            string viewTableName = (ViewMode != ViewMode.Development) ? DatabaseFields.ZoneTable + "_Published" : "";

            if (IsPageIDList)
            {
                DataTable dtZoneParents = GetTabularData(string.Format(DatabaseFields.ListOfZonesIdForPages, viewTableName, sqlFilter));

                // If the page query gives no table, an empty list comes back and no child zones
                // are looked up.
                if (dtZoneParents == null) return new List<string>();

                // Retrieve the Zone IDs of all the zones whose parentzoneid is set to one of the pageids.
                foreach (DataRow row in dtZoneParents.Rows)
                {
                    finalList.Add(row[DatabaseFields.ZoneId].ToString());
                }
            }
            else
            {
                // finalList becomes the caller's own ParentIDs list, not a copy, so descendant IDs
                // are appended to the list that was passed in.
                finalList = ParentIDs;
            }

            // listCount grows as children are appended, so each newly added ID is expanded in
            // turn, level by level. For example, [A] with children B and C becomes [A, B, C]. Then
            // B and C are queried, and so on until a pass adds nothing.
            int listCount = finalList.Count;

            // Now get the child zones for each zone id in the current list.
            for (int i = 0; i < listCount; i++)
            {
                string zoneRefId = finalList[i];

                DataTable dtTable = GetTabularData(string.Format(DatabaseFields.ListOfZoneIdForZones, viewTableName, EscapeSqlValue(zoneRefId)));
                // A failed or empty lookup for one zone skips only that zone; the rest are still
                // expanded.
                if (dtTable == null)
                {
                    continue;
                }

                foreach (DataRow row in dtTable.Rows)
                {
                    if (row[DatabaseFields.ZoneParentId].ToString() == zoneRefId)
                    {
                        finalList.Add(row[DatabaseFields.ZoneId].ToString());
                        listCount++;
                    }
                }
            }

            return finalList;
        }

        public bool IsZoneParentOf(string parentZoneID, string childZoneID)
        {
            // An empty child ID or a zone compared with itself never counts as a parent relation.
            if (childZoneID == "") return false;
            if (parentZoneID == childZoneID) return false;

            // Looks up the container that directly holds the child zone.
            string containerID = DataService.ExecuteScalar(new QueryCommand(DatabaseFields.ParentItemQuery + EscapeSqlValue(childZoneID) + DatabaseFields.ParentItemQuery2, SiteGlobals.ProviderName))?.ToString();

            // A zone recorded as its own container ends the climb with false rather than recursing
            // forever. If the direct container isn't the parent, the answer comes from
            // IsPageParentOf with that container.
            if (containerID == childZoneID) return false;
            if (parentZoneID == containerID) return true;
            return IsPageParentOf(parentZoneID, containerID);
        }


        /// <summary>
        /// Moves the zone into the given container, unless the container is the zone itself or lies below it.
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="ContainerID"></param>
        /// <param name="SortNo"></param>
        /// <param name="ZoneContainerID"></param>
        /// <param name="PageID"></param>
        /// <returns></returns>        
        public bool MoveZone(Zone zone, string ContainerID, string SortNo, string ZoneContainerID, string PageID)
        {
            // Refuses to place a zone into itself or into one of its own descendants, which would
            // detach the subtree. Nothing is written in that case.
            if (zone.ZoneID == ContainerID || IsZoneParentOf(zone.ZoneID, ContainerID))
            {
                return false;
            }

            List<int> propList = new List<int>(zone.PropertyIDs.Values);
            string[] propStrings = Array.ConvertAll<int, string>(propList.ToArray(), Convert.ToString);

            // The request string starts with "0:NET:", then lists every property ID of the zone
            // joined by the part separator, then adds the zone-ID condition and the query end.
            // This limits the fetched rows to this zone's property rows.
            string propString = string.Concat(new string[] { "0:NET:", string.Join(DatabaseFields.PartIdSeparator, propStrings), DatabaseFields.ZoneIdCondition, zone.ZoneID, DatabaseFields.ZoneQueryEnd });

            string viewName = GetTableName(zone);
            DataTable zonesTable = GetTable(propString, viewName);

            foreach (DataRow currRow in zonesTable.Rows)
            {
                // Every fetched row gets the new zone container ID in its column, whatever
                // property it holds. Other fields change only on the rows whose property name
                // matches one of the cases below.
                currRow[DatabaseFields.ZoneContainerId] = CastNullLong(ZoneContainerID);

                if (currRow[DatabaseFields.PropertyName].ToString() == DatabaseFields.ContainerIdProperty)
                {
                    currRow[DatabaseFields.ContainerId] = CastNullLong(ContainerID);
                }
                else if (currRow[DatabaseFields.PropertyName].ToString() == DatabaseFields.ZoneContainerIdProperty)
                {
                    currRow[DatabaseFields.PropertyValue] = ZoneContainerID;
                }
                else if (currRow[DatabaseFields.PropertyName].ToString() == DatabaseFields.ParentZoneIdProperty)
                {
                    currRow[DatabaseFields.PropertyValue] = ZoneContainerID;
                }
                else if (currRow[DatabaseFields.PropertyName].ToString() == DatabaseFields.SortNumberProperty)
                {
                    currRow[DatabaseFields.PropertyValue] = SortNo;
                }
                else if (currRow[DatabaseFields.PropertyName].ToString() == DatabaseFields.PageIdProperty)
                {
                    currRow[DatabaseFields.PropertyValue] = PageID;
                }
                else if (currRow[DatabaseFields.PropertyName].ToString() == DatabaseFields.ContainerProperty)
                {
                    currRow[DatabaseFields.PropertyValue] = ContainerID;
                }
            }

            // Changes are kept in memory until this single Update writes the whole table to the
            // same view it was read from.
            this.Update(zonesTable, viewName);

            // Child zones keep their own containers and sort numbers. Only their page ID is moved
            // to the new page, recursively.
            if (zone.ChildZones != null)
            {
                // Move Child Zones
                foreach (Zone currZone in zone.ChildZones) MoveZoneToPage(currZone, PageID);
            }

            return true;
        }

        /// <summary>
        /// Sets only the PageId property of the zone and, depth-first, of every zone below it. The
        /// fetch uses just the zone's "ZONEID" property ID, so PropertyIDs must hold that key, or
        /// the indexer throws.
        /// </summary>
        private void MoveZoneToPage(Zone zone, string PageID)
        {
            string propString = "0:NET:" + zone.PropertyIDs["ZONEID"].ToString() + DatabaseFields.ZoneQueryEnd;

            string viewName = GetTableName(zone);
            DataTable zonesTable = GetTable(propString, viewName);

            foreach (DataRow currRow in zonesTable.Rows)
            {
                if (currRow[DatabaseFields.PropertyName].ToString() == DatabaseFields.PageIdProperty)
                {
                    currRow[DatabaseFields.PropertyValue] = PageID;
                }
            }

            this.Update(zonesTable, viewName);

            if (zone.ChildZones != null)
            {
                // Move Child Zones
                foreach (Zone currZone in zone.ChildZones)
                {
                    MoveZoneToPage(currZone, PageID);
                }
            }
        }


        /// <summary>
        /// For the specified zone, reatins the same but creates a new copy.
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="ContainerID"></param>
        /// <param name="SortNo"></param>
        /// <param name="PageID"></param>
        /// <returns></returns>
        public string CopyZone(Zone zone, string ContainerID, string SortNo, string ZoneContainerID, string PageID)
        {

            // Copies with IgnoreInheritance set to true.
            return CopyZone(zone, ContainerID, SortNo, ZoneContainerID, PageID, true);
        }

        /// <summary>
        /// Copies a zone including if specified property inheritance also.
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="ContainerID"></param>
        /// <param name="SortNo"></param>
        /// <param name="PageID"></param>
        /// <param name="IgnoreInheritance"></param>
        /// <returns></returns>
        public string CopyZone(Zone zone, string ContainerID, string SortNo, string ZoneContainerID, string PageID, bool IgnoreInheritance)
        {
            Dictionary<string, string> dictParentToChildZoneMapping = null;
            // Passes a null mapping dictionary by reference to the overload that takes one.
            // Whatever parent-to-child zone mapping that overload builds is not returned to this
            // caller.
            return CopyZone(zone, ContainerID, SortNo, ZoneContainerID, PageID, IgnoreInheritance, ref dictParentToChildZoneMapping);
        }


        #endregion

    }
}
