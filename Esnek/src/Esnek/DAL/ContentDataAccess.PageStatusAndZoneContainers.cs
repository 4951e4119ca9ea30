/*
 * Handles data access for page ancestry checks, page status changes, sort-number renumbering under
 * parent pages, zone container lookup or creation, and zone loading. Each method builds SQL with
 * string.Format, runs it through DataAccess scalar, query or non-query calls, and reads single
 * values as strings. The sort normalizers first collect parent IDs, then fetch the pages under
 * them, then send one concatenated batch of statements. GetZoneContainerID falls back to
 * InsertZoneContainer when its lookup comes back empty. The GetZone overloads pass down through
 * one another to an eight-argument overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using Esnek.BLL;
using SubSonic;
using Esnek.DAL;

namespace Esnek.DAL {
    public partial class ContentDataAccess {
        public void CreatePreviewVersion(string PageID) {
        }

        /// <summary>
        /// Walks up the ancestor chain one scalar lookup per level, recursing with the found parent
        /// as the new child. For example, with C under B under A, IsPageParentOf(A, C) finds B,
        /// recurses, finds A and returns true. An empty ID, or a page whose lookup returns itself,
        /// ends the walk with false.
        /// </summary>
        public bool IsPageParentOf(string parentPageID, string childPageID) {
            if (childPageID == "")
                return false;

            if (parentPageID == childPageID)
                return false;

            string parentID = (string)DataAccess.ExecuteScalar("" + childPageID + "");
            if (parentID == childPageID)
                return false;

            if (parentPageID == parentID)
                return true;

            return IsPageParentOf(parentPageID, parentID);
        }

        public bool IsDefaultPage(string PageID) {
            string sql = string.Format("", PageID);
            // True only when the scalar looked up for PageID equals PageID itself.
            return (string)DataAccess.ExecuteScalar(sql) == PageID;
        }

        public bool IsHomePage(string PageID) {
            string sql = string.Format("", PageID);
            return (string)DataAccess.ExecuteScalar(sql) == "";
        }

        public void CancelPreview(string PageID) {
            DeletePage(PageID, ViewMode.Preview, false);
            CreatePreviewVersion(PageID);
        }

        public bool PageHasZoneMissingParents(Page ReferencePage, Page TargetPage, int PageLocationOption) {
            return false;
        }

        /// <summary>
        /// The current status is read first because it decides which of the two write statements
        /// runs, or whether any runs at all.
        /// </summary>
        public void ChangePageStatus(string PageID, int PageStatus) {
            string sql = string.Format("", PageID);
            string currentStatus = (string)DataAccess.ExecuteScalar(sql);

            if (currentStatus == "") {
                sql = string.Format("", PageID, PageStatus.ToString());
                DataAccess.ExecuteNonQuery(sql);
                return;
            }

            // A request for status 2 is dropped once the page already has a status, so that value
            // can only be set through the first-time write above.
            if (PageStatus == 2 && currentStatus != "")
                return;

            sql = string.Format("", PageStatus.ToString(), PageID);
            DataAccess.ExecuteNonQuery(sql, true);
        }

        /// <summary>
        /// Each item's ID is the text before its first '-', for example "12-3" gives "12". The
        /// HashSet keeps each parent once, so siblings trigger a single renumbering.
        /// </summary>
        public void NormalizePublishedPageSortNo(string[] Items) {
            HashSet<string> parentIDs = new HashSet<string>();

            foreach (string item in Items) {
                string itemID = item.Replace("", "");
                string[] parts = itemID.Split(new char[] { '-' });
                string query = string.Format("", parts[0]);
                string parentID = (string)DataAccess.ExecuteScalar(query);

                if (parentID != string.Empty && !parentIDs.Contains(parentID))
                    parentIDs.Add(parentID);
            }

            if (parentIDs.Count <= 0)
                return;

            // All parents are fetched in one query, and one statement per returned row is appended
            // to a single batch, which is sent in one call.
            DataTable pages = DataAccess.ExecuteQuery(string.Format("", string.Join("", parentIDs)));
            string sql = string.Empty;
            foreach (DataRow row in pages.Rows)
                sql += string.Format("", row[""].ToString(), row[""].ToString());

            DataAccess.ExecuteNonQuery(sql);
        }

        public void NormalizePublishedPageSortNo(string ItemID) {
            string sql = string.Format("", ItemID);
            string parentID = (string)DataAccess.ExecuteScalar(sql);
            // An empty parent lookup means there is nothing to renumber, so no query is run.
            if (parentID == string.Empty)
                return;

            DataTable pages = DataAccess.ExecuteQuery(string.Format("", parentID));
            sql = string.Empty;
            foreach (DataRow row in pages.Rows)
                sql += string.Format("", row[""].ToString(), row[""].ToString());

            DataAccess.ExecuteNonQuery(sql);
        }

        public string GetZoneContainerID(string HtmlID, ViewMode viewMode) {
            // Published mode reads the published table, and every other mode reads the draft
            // table.
            string tableName = viewMode == ViewMode.Published ? publishedZoneContainerTable : draftZoneContainerTable;
            string containerID = (string)DataAccess.ExecuteScalar(string.Format("", tableName, HtmlID));

            // The insert takes only HtmlID, so a missing container is created the same way
            // whatever viewMode was passed.
            if (containerID == "")
                containerID = InsertZoneContainer(HtmlID);

            return containerID;
        }

        public string GetZoneContainerID(string ChildID) {
            int childNo = 0;
            string containerID = string.Empty;

            // A numeric ChildID such as "042" is queried as "42" through the parsed int. A
            // non-numeric one is looked up as text in the draft table.
            if (!int.TryParse(ChildID, out childNo))
                containerID = (string)DataAccess.ExecuteScalar(string.Format("", draftZoneContainerTable, ChildID));
            else
                containerID = (string)DataAccess.ExecuteScalar(string.Format("", childNo.ToString()));

            return containerID;
        }

        public string InsertZoneContainer(string HtmlID) {
            string containerID = string.Empty;
            string sql = string.Format("");
            // The new ID is obtained first because both statements below need it.
            containerID = GetNewID(sql);

            sql = string.Format("", HtmlID, containerID);
            sql += string.Format("", containerID);
            DataAccess.ExecuteNonQuery(sql);

            return containerID;
        }

        public Zone GetZone(string ZoneID) {
            // Following the chain, GetZone(id) ends with Preview mode and UseZoneIDList false. The
            // DiscardParts overload, by contrast, defaults to Published.
            return GetZone(ZoneID, false);
        }

        public Zone GetZone(string ZoneID, bool GetDescendants) {
            // Four bool literals resolve to the UseZoneIDList overload, not the ViewMode one.
            return GetZone(ZoneID, GetDescendants, false, false);
        }

        public Zone GetZone(string ZoneID, bool GetDescendants, bool DiscardParts) {
            return GetZone(ZoneID, GetDescendants, DiscardParts, null, null, false, true, ViewMode.Published);
        }

        public Zone GetZone(string ZoneID, bool GetDescendants, bool DiscardParts, ViewMode viewMode) {
            return GetZone(ZoneID, GetDescendants, DiscardParts, null, null, false, true, viewMode);
        }

        public Zone GetZone(string ZoneID, bool GetDescendants, bool DiscardParts, bool UseZoneIDList) {
            return GetZone(ZoneID, GetDescendants, DiscardParts, null, null, UseZoneIDList, false, ViewMode.Preview);
        }
    }
}
