/*
 * Imports a page exported as a separate SQLite file into the main database in three passes: first
 * the page rows, then its zones, then the zone items. Each pass opens its own connection and
 * attaches the file as ImportDb. It copies the imported rows into a fresh DataTable, computes an
 * ID offset from the target table's maximum and the import's minimum, and hands the copy to a
 * clone helper. The returned rows go in through parameterised INSERTs. The page offset feeds the
 * zone pass and the zone offset feeds the item pass, so the passes must run in this order.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using Esnek.BLL;
using HtmlAgilityPack;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ImportPage(string FilePath, string PageTitle)
        {
            // Offsets shared across the three passes; each is set in its own pass and read by the
            // later ones.
            int pageCount = 0;
            int zoneCount = 0;
            int partCount = 0;
            string detailPageName = null;

            // 1. 读取新模板的页面
            using (SQLiteConnection conn = new SQLiteConnection(DALSettings.ConnectionString))
            {
                conn.Open();

                // An attached database lasts only as long as its connection, so each pass attaches
                // the file again; the path is bound as a parameter rather than spliced into the
                // SQL.
                SQLiteCommand attachCmd = new SQLiteCommand("ATTACH DATABASE @FilePath AS ImportDb", conn);
                attachCmd.Parameters.AddWithValue("@FilePath", FilePath);
                attachCmd.ExecuteNonQuery();

                string query1 = "SELECT * FROM ImportDb.EP_Page";
                using (SQLiteDataAdapter adapter1 = new SQLiteDataAdapter(query1, conn))
                {
                    DataTable dt1 = new DataTable();
                    adapter1.Fill(dt1);

                    // GID of the first imported row whose PageGID is set; ClonePage receives it as
                    // the template page's GID.
                    string templatePageGid = dt1.Select("PageGID IS NOT NULL")[0]["PageGID"].ToString();

                    // Builds a copy with the same column names and types but none of the adapter
                    // table's keys or constraints, then copies each row's value array into it; the
                    // clone helper works on and returns this copy.
                    DataTable dt1Clone = new DataTable();
                    foreach (DataColumn dc in dt1.Columns)
                        dt1Clone.Columns.Add(dc.ColumnName, dc.DataType);
                    foreach (DataRow dr in dt1.Rows)
                    {
                        DataRow newdr = dt1Clone.NewRow();
                        newdr.ItemArray = (object[])dr.ItemArray.Clone();
                        dt1Clone.Rows.Add(newdr);
                    }

                    SQLiteCommand cmd1 = conn.CreateCommand();
                    cmd1.CommandText = "SELECT MAX(PageID) FROM EP_Page";
                    // MAX over an empty table yields NULL, which comes back as DBNull and turns
                    // into an empty string, so an empty target table counts as a maximum of 0.
                    string maxId = cmd1.ExecuteScalar().ToString();
                    if (maxId == string.Empty)
                    {
                        maxId = "0";
                    }
                    cmd1.CommandText = "SELECT MIN(PageID) FROM ImportDb.EP_Page";
                    string minId = cmd1.ExecuteScalar().ToString();
                    // Offset between the two ID ranges: with a target maximum of 10 and an
                    // imported minimum of 3 it is 10 - 3 + 1 = 8, and 3 + 8 = 11 is one past the
                    // current maximum.
                    pageCount = Convert.ToInt32(maxId) - Convert.ToInt32(minId) + 1;

                    // 2. 生成不重复的页面名称
                    Regex invalidChars = new Regex(@"[^\w\-]");
                    Regex leadingDigits = new Regex(@"^\d+");
                    // The default title comes from the file name: characters other than word
                    // characters and hyphens are dropped, then leading digits, so "3 My-Page.db"
                    // gives "3My-Page" and then "My-Page".
                    string pageTitle = invalidChars.Replace(Path.GetFileNameWithoutExtension(FilePath), "");
                    pageTitle = leadingDigits.Replace(pageTitle, "");
                    int suffix = 0;
                    string pageBaseName = pageTitle.ToLower();
                    string pageName = pageBaseName;
                    // Tries the lower-cased name, then name_1, name_2 and so on until no page at
                    // ~/name exists in preview mode; with "my-page" taken and "my-page_1" free,
                    // the suffix ends at 1.
                    while (PageExists(string.Concat("~/", pageName), ViewMode.Preview))
                    {
                        suffix++;
                        pageName = pageBaseName + "_" + suffix.ToString();
                    }
                    // A caller-supplied title replaces the file-derived one, and either title gets
                    // the same suffix as the name after a space, for example "Home 1" for
                    // "home_1".
                    if (PageTitle != null)
                    {
                        pageTitle = PageTitle;
                    }
                    pageTitle = suffix == 0 ? pageTitle : pageTitle + " " + suffix.ToString();
                    detailPageName = string.Format("Detail.aspx?p={0}", pageName);

                    dt1Clone = ClonePage(dt1Clone, templatePageGid, pageCount, null, "EP_Page", pageTitle, detailPageName);

                    // 3. 执行插入
                    cmd1.CommandText = "INSERT INTO EP_Page(PageID,PageGID,PageTitle,PageName,ParentID,SortID,Status) VALUES(@PageID,@PageGID,@PageTitle,@PageName,@ParentID,@SortID,@Status)";
                    // Text columns pass through ImportTextValue so they are bound as strings; the
                    // numeric columns are bound as they came from the clone.
                    foreach (DataRow dr in dt1Clone.Rows)
                    {
                        cmd1.Parameters.Clear();
                        cmd1.Parameters.AddWithValue("@PageID", dr["PageID"]);
                        cmd1.Parameters.AddWithValue("@PageGID", ImportTextValue(dr["PageGID"]));
                        cmd1.Parameters.AddWithValue("@PageTitle", ImportTextValue(dr["PageTitle"]));
                        cmd1.Parameters.AddWithValue("@PageName", ImportTextValue(dr["PageName"]));
                        cmd1.Parameters.AddWithValue("@ParentID", dr["ParentID"]);
                        cmd1.Parameters.AddWithValue("@SortID", dr["SortID"]);
                        cmd1.Parameters.AddWithValue("@Status", dr["Status"]);
                        cmd1.ExecuteNonQuery();
                    }

                    cmd1.Parameters.Clear();
                    // Detaching releases the import file from this connection before the status
                    // change.
                    cmd1.CommandText = "DETACH DATABASE ImportDb;";
                    cmd1.ExecuteNonQuery();

                    // 4. 更改页面状态
                    string newPageGid = dt1Clone.Select("PageGID IS NOT NULL")[0]["PageGID"].ToString();
                    ChangePageStatus(newPageGid, 0);

                    conn.Close();
                }
            }

            // Zone
            using (SQLiteConnection conn = new SQLiteConnection(DALSettings.ConnectionString))
            {
                conn.Open();

                SQLiteCommand attachCmd = new SQLiteCommand("ATTACH DATABASE @FilePath AS ImportDb", conn);
                attachCmd.Parameters.AddWithValue("@FilePath", FilePath);
                attachCmd.ExecuteNonQuery();

                // Zones are read in ZoneSort order, so they are cloned and inserted in that order.
                string query1 = string.Format("SELECT * FROM {0} ORDER BY ZoneSort", "ImportDb.EP_PageZone");
                using (SQLiteDataAdapter adapter1 = new SQLiteDataAdapter(query1, conn))
                {
                    DataTable dt1 = new DataTable();
                    adapter1.Fill(dt1);

                    // 克隆数据行
                    DataTable dt1Clone = new DataTable();
                    foreach (DataColumn dc in dt1.Columns)
                        dt1Clone.Columns.Add(dc.ColumnName, dc.DataType);
                    foreach (DataRow dr in dt1.Rows)
                    {
                        DataRow newdr = dt1Clone.NewRow();
                        newdr.ItemArray = (object[])dr.ItemArray.Clone();
                        dt1Clone.Rows.Add(newdr);
                    }

                    SQLiteCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT MAX(ZoneID) FROM EP_PageZone";
                    string maxId = cmd.ExecuteScalar().ToString();
                    if (maxId == string.Empty)
                    {
                        maxId = "0";
                    }
                    cmd.CommandText = "SELECT MIN(ZoneID) FROM ImportDb.EP_PageZone";
                    string minId = cmd.ExecuteScalar().ToString();
                    // Same offset scheme as the page pass, over ZoneID: target maximum minus
                    // imported minimum plus one.
                    zoneCount = Convert.ToInt32(maxId) - Convert.ToInt32(minId) + 1;

                    // Receives the page offset from the first pass along with the zone offset.
                    dt1Clone = CloneImportedZone(dt1Clone, zoneCount, "EP_PageZone", pageCount);

                    cmd.CommandText = "INSERT INTO EP_PageZone(ZoneID,PageGID,Classification,ControlID,ZoneNo,ZoneSort,ShowBanner) VALUES(@ZoneID,@PageGID,@Classification,@ControlID,@ZoneNo,@ZoneSort,@ShowBanner)";
                    foreach (DataRow dr in dt1Clone.Rows)
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@ZoneID", dr["ZoneID"]);
                        cmd.Parameters.AddWithValue("@PageGID", ImportTextValue(dr["PageGID"]));
                        cmd.Parameters.AddWithValue("@Classification", ImportTextValue(dr["Classification"]));
                        cmd.Parameters.AddWithValue("@ControlID", ImportTextValue(dr["ControlID"]));
                        cmd.Parameters.AddWithValue("@ZoneNo", dr["ZoneNo"]);
                        cmd.Parameters.AddWithValue("@ZoneSort", dr["ZoneSort"]);
                        cmd.Parameters.AddWithValue("@ShowBanner", dr["ShowBanner"]);
                        cmd.ExecuteNonQuery();
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandText = "DETACH DATABASE ImportDb;";
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

            using (SQLiteConnection conn = new SQLiteConnection(DALSettings.ConnectionString))
            {
                conn.Open();

                // Third pass, again on a fresh connection with the file attached anew.
                SQLiteCommand attachCmd = new SQLiteCommand("ATTACH DATABASE @FilePath AS ImportDb", conn);
                attachCmd.Parameters.AddWithValue("@FilePath", FilePath);
                attachCmd.ExecuteNonQuery();

                // 获取 Item
                string query = string.Format("SELECT * FROM {0} ORDER BY ItemSort", "ImportDb.EP_PageZoneItem");
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(query, conn))
                {
                    DataTable dt = new DataTable();
                    adapter.Fill(dt);

                    DataTable cloneDt = new DataTable();
                    foreach (DataColumn dc in dt.Columns)
                        cloneDt.Columns.Add(dc.ColumnName, dc.DataType);
                    foreach (DataRow dr in dt.Rows)
                    {
                        DataRow newdr = cloneDt.NewRow();
                        newdr.ItemArray = (object[])dr.ItemArray.Clone();
                        cloneDt.Rows.Add(newdr);
                    }

                    SQLiteCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT MAX(ItemID) FROM EP_PageZoneItem";
                    string maxId = cmd.ExecuteScalar().ToString();
                    if (maxId == string.Empty)
                    {
                        maxId = "0";
                    }
                    cmd.CommandText = "SELECT MIN(ItemID) FROM ImportDb.EP_PageZoneItem";
                    string minId = cmd.ExecuteScalar().ToString();
                    // Item offset, computed like the page and zone offsets but over ItemID.
                    partCount = Convert.ToInt32(maxId) - Convert.ToInt32(minId) + 1;

                    // Gets the zone offset from the second pass as well as the item offset, so
                    // this pass relies on the zone pass having run first.
                    cloneDt = CloneImportedPart(cloneDt, zoneCount, partCount);

                    // Column is an SQL keyword, so that column name is bracketed in the statement.
                    cmd.CommandText = "INSERT INTO EP_PageZoneItem(ItemID,IdentityID,Content,ControlID,ZoneID,ItemSort,[Column]) VALUES(@ItemID,@IdentityID,@Content,@ControlID,@ZoneID,@ItemSort,@Column)";
                    foreach (DataRow dr in cloneDt.Rows)
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@ItemID", dr["ItemID"]);
                        cmd.Parameters.AddWithValue("@IdentityID", ImportTextValue(dr["IdentityID"]));
                        cmd.Parameters.AddWithValue("@Content", ImportTextValue(dr["Content"]));
                        cmd.Parameters.AddWithValue("@ControlID", ImportTextValue(dr["ControlID"]));
                        cmd.Parameters.AddWithValue("@ZoneID", dr["ZoneID"]);
                        cmd.Parameters.AddWithValue("@ItemSort", dr["ItemSort"]);
                        cmd.Parameters.AddWithValue("@Column", dr["Column"]);
                        cmd.ExecuteNonQuery();
                    }

                    cmd.Parameters.Clear();
                    cmd.CommandText = "DETACH DATABASE ImportDb;";
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

            // The returned link is the detail page followed by an empty g parameter, for example
            // "Detail.aspx?p=my-page&g=".
            string url = detailPageName + "&g=";
            return url;
        }

        /// <summary>
        /// Converts any non-null value to its string form so AddWithValue binds it as text; DBNull
        /// passes through unchanged so NULL columns stay NULL.
        /// </summary>
        private static object ImportTextValue(object value)
        {
            return value != DBNull.Value ? (object)value.ToString() : DBNull.Value;
        }
    }
}
