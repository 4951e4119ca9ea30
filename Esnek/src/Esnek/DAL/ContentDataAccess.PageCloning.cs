/*
 * Duplicates a stored page inside a SQLite content table. It reads the page's rows, shifts their
 * ids past the table's current highest PageID and inserts them as new rows. CopyPage2 gathers the
 * page's property ids, loads the matching rows and hands them to ClonePage for renumbering and
 * renaming. It then writes the rows back through a command builder. Using the new page id, it
 * re-points guest records, copies the zones cached in session for the source page, and recurses
 * into child pages through CopyPage. ImportPage is a one-argument entry point to an overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Data.Common;
using HtmlAgilityPack;
using System.Web.Caching;
using System.IO.Compression;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        /// <summary>
        /// Copies one page and, through CopyPage, its children; InheritanceRoots is passed by
        /// reference to every CopyZone and CopyPage call, so all of them share the same dictionary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CopyPage2(BLL.Page page, string OwnerID, string SortNo, string PageTitle, string PageUrl, ref Dictionary<string, string> InheritanceRoots)
        {
            // Starts from the page's own property ids; each control that implements
            // IDatabaseMappedPropertyOwner has its child controls passed to
            // GetPropertyIDListRecursive along with this same list.
            List<int> propertyIDList = new List<int>(page.PropertyIDs.Values);
            foreach (object c in page.Properties.Values)
            {
                if (c is System.Web.UI.Control)
                {
                    System.Web.UI.Control ctl = c as System.Web.UI.Control;
                    if (ctl is BLL.IDatabaseMappedPropertyOwner)
                    {
                        GetPropertyIDListRecursive(ctl.Controls, propertyIDList);
                    }
                }
            }
            string[] propertyIDs = Array.ConvertAll<int, string>(propertyIDList.ToArray(), Convert.ToString);
            // Selects rows that belong to a collected property or directly to the page; for
            // property ids 3 and 8 on page 12 this reads "(PropertyID IN (3,8) OR PageID=12)".
            string whereClause = "(PropertyID IN (" + String.Join(",", propertyIDs) + ") OR PageID=" + page.PageID + ")";
            string tableName = GetTableName(page.WebPageTypeID);
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            try
            {
                conn.Open();
                // Rows with Status 0 are left out of the copy.
                string query1 = "SELECT * FROM " + tableName + " WHERE " + whereClause + " AND Status <> 0";

                DataTable table;
                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(query1, conn);
                try
                {
                    table = new DataTable();
                    dataAdapter.Fill(table);
                    // The rows are copied into a fresh table so each one has RowState Added; the
                    // filled table's rows are Unchanged, and Update would write nothing for them.
                    DataTable dataTable = new DataTable();
                    foreach (DataColumn c1 in table.Columns)
                    {
                        dataTable.Columns.Add(c1.ColumnName, c1.DataType);
                    }

                    foreach (DataRow dataRow in table.Rows)
                    {
                        DataRow row = dataTable.NewRow();
                        row.ItemArray = dataRow.ItemArray;
                        dataTable.Rows.Add(row);
                    }

                    SQLiteCommand Command = conn.CreateCommand();
                    // IFNULL yields 0 for an empty table, in which case ClonePage shifts every id
                    // by 0.
                    Command.CommandText = "SELECT IFNULL(MAX(PageID), 0) FROM " + tableName + ";";
                    string LodgementID1 = Command.ExecuteScalar().ToString();
                    // The builder derives the INSERT command from the adapter's SELECT and has to
                    // exist before Update is called.
                    SQLiteCommandBuilder commandBuilder = new SQLiteCommandBuilder(dataAdapter);
                    // Every id is shifted by the table's highest PageID. For example, PageID 12 with a
                    // highest PageID of 40 becomes 52, and LodgementID and OwnerID move by the same 40.
                    dataTable = ClonePage(dataTable, page.PageID, Convert.ToInt32(LodgementID1), OwnerID, SortNo, PageTitle, PageUrl);
                    // Inserts every Added row into tableName.
                    dataAdapter.Update(dataTable);
                    CleanRow(dataTable);
                    // VACUUM rebuilds the SQLite database file after the insert.
                    Command.CommandText = "VACUUM";
                    Command.ExecuteNonQuery();

                    // The new page id is read back from the cloned row named PageID; the table
                    // needs such a row, since the first match is indexed directly.
                    string lodgementid = dataTable.Select("Name = 'PageID'")[0]["Value"].ToString();
                    ChangePageStatus(lodgementid, 0);

                    if (System.Web.HttpContext.Current.Session["IsContentPage"] != null)
                    {
                        if (page is BLL.IHasGuestObjects)
                        {
                            BLL.IHasGuestObjects hasGuest = page as BLL.IHasGuestObjects;
                            string[] guestTriple = hasGuest.CopyGuestObjects(new string[] { PageTitle, PageUrl });
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            // The returned array holds pairs, where the even index is the guest Id
                            // and the next one is its new GuestWebPageId. For {"7","31"} with new
                            // page 52 the loop emits "UPDATE ccb_guests SET GuestWebPageId = 31,
                            // LodgementID = 52 WHERE Id = 7;".
                            for (int i = 0; i < guestTriple.Length; i += 2)
                            {
                                sb.AppendFormat("UPDATE ccb_guests SET GuestWebPageId = {0}, LodgementID = {2} WHERE Id = {1};", guestTriple[i + 1], guestTriple[i], lodgementid);
                            }
                            string sql = sb.ToString();
                            // With no pairs the batch is empty and no statement is run.
                            if (sql != string.Empty)
                            {
                                StoredProc(sql);
                            }
                        }
                    }
                    // Zones are looked up under the source page's id, for example "Zones_12";
                    // without that session entry no zones are copied.
                    DataTable zonesTable = (DataTable)System.Web.HttpContext.Current.Session[String.Concat("Zones_", page.PageID)];
                    if (zonesTable != null)
                    {
                        foreach (DataRow dr in zonesTable.Rows)
                        {
                            BLL.Zone z = GetZone(dr["ZoneId"].ToString(), true);
                            // Each cached zone is reloaded and copied onto the new page id.
                            this.CopyZone(z, z.OnRegister, z.Writable.ToString(), z.OnRegisterFilter, lodgementid, false, ref InheritanceRoots);
                        }
                    }
                    if (page.ChildPages.Count > 0)
                    {
                        foreach (BLL.Page childPage in page.ChildPages)
                        {
                            // The new parent URL is the PageUrl value that ClonePage wrote into
                            // the cloned rows.
                            string parentUrl = dataTable.Select("Name = 'PageUrl'")[0]["Value"].ToString();
                            // The child keeps only the part of its URL after the old parent
                            // prefix: parent "/a" with child "/a/b", copied under "/x", gives
                            // "/x/b". The child's Depth is passed as its SortNo.
                            this.CopyPage(childPage, lodgementid, Convert.ToString(childPage.Depth), childPage.PageTitle, parentUrl + childPage.PageUrl.Remove(0, page.PageUrl.Length), ref InheritanceRoots);
                        }
                    }
                }
                finally { if (null != dataAdapter) dataAdapter.Dispose(); }
            }
            finally {
                if (null != conn) conn.Dispose();
            }
        }

        /// <summary>
        /// Rewrites the rows in place and returns the same table it was given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataTable ClonePage(DataTable dt, string PageID, int DifferencePage, string OwnerID, string SortNo, string PageTitle, string PageUrl)
        {
            // An empty filter returns all rows ordered by SortNo; they are the table's own rows,
            // so every edit changes dt.
            DataRow[] dr = dt.Select("", "SortNo");
            int newPageID = Convert.ToInt32(PageID) + DifferencePage;
            // With no OwnerID, the new page becomes its own owner.
            if (OwnerID == null)
                OwnerID = newPageID.ToString();
            for (int num1 = 0; num1 < dr.Length; num1++)
            {
                DataRow row1 = dr[num1];
                row1["LodgementID"] = Convert.ToInt32(row1["LodgementID"]) + DifferencePage;
                row1["OwnerID"] = Convert.ToInt32(row1["OwnerID"]) + DifferencePage;
                // Rows whose PageID is null keep it null.
                if (row1["PageID"] != DBNull.Value)
                    row1["PageID"] = newPageID;

                // Rows are matched on Name, and a row named after a page field gets the caller's
                // value for that field.
                if (String.Equals(row1["Name"].ToString(), "OwnerID"))
                {
                    row1["Value"] = OwnerID;
                }
                else if (String.Equals(row1["Name"].ToString(), "PageID"))
                {
                    row1["Value"] = newPageID.ToString();
                }
                else if (String.Equals(row1["Name"].ToString(), "SortNo"))
                {
                    row1["Value"] = SortNo;
                }
                else if (String.Equals(row1["Name"].ToString(), "ParentID"))
                {
                    // For the ParentID row, the OwnerID column is set to the given owner instead
                    // of the shifted value, and its Value is left as it was.
                    row1["OwnerID"] = Convert.ToInt32(OwnerID);
                }
                else if (String.Equals(row1["Name"].ToString(), "PageTitle"))
                {
                    row1["Value"] = PageTitle;
                }
                else if (String.Equals(row1["Name"].ToString(), "PageUrl"))
                {
                    row1["Value"] = PageUrl;
                }
            }
            return dt;
        }

        /// <summary>
        /// Calls the two-argument overload with null as the second argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ImportPage(string FilePath)
        {
            string result;
            result = ImportPage(FilePath, null);
            return result;
        }
    }
}
