/*
 * Copies zone and part records from an external SQLite file into the local database in two passes,
 * each on its own connection with the file attached as ImportDb. The first pass reads category
 * rows and derives an ID offset from the local maximum and the imported minimum. It then remaps
 * the rows with CloneImportedZone, points the Default category's rows at the given page and
 * container, and inserts them into ZONE. The second pass does the same for parts with
 * CloneImportedPart, reusing the category offset from the first pass, and then inserts them into
 * Part.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        /// <summary>
        /// ContainerID and PageID are written onto the Default category's rows; FilePath names the
        /// SQLite file to attach.
        /// </summary>
        public void ImportZone(string ContainerID, string PageID, string FilePath)
        {
            // Declared outside both using blocks because the offset computed in the first pass is
            // passed to CloneImportedPart in the second.
            int category = 0;
            using (SQLiteConnection dbconn = new SQLiteConnection(connectionString))
            {
                dbconn.Open();
                // Single quotes in the path are doubled so that a path containing an apostrophe
                // stays one SQL string literal.
                string importsql = @"ATTACH DATABASE '" + FilePath.Replace("'", "''") + @"' AS ImportDb";

                SQLiteCommand attachcmd = new SQLiteCommand(importsql, dbconn);
                attachcmd.ExecuteNonQuery();

                string selectImportedCategorySql = @"SELECT DISTINCT T1.CategoryID,T2.CategoryName FROM Category T1 LEFT JOIN CategoryLOC T2 ON T2.CategoryID=T1.CategoryID LEFT JOIN ImportDb.Category T3 ON T2.CategoryName=T3.CategoryName";
                SQLiteDataAdapter impdap = new SQLiteDataAdapter(selectImportedCategorySql, dbconn);
                try
                {
                    DataTable impdt = new DataTable();
                    // Fill opens no transaction here; the adapter only reads through the already
                    // open connection that has ImportDb attached.
                    impdap.Fill(impdt);
                    DataTable tempDt = new DataTable();

                    foreach (DataColumn dcol in impdt.Columns)
                        tempDt.Columns.Add(dcol.ColumnName, dcol.DataType);

                    foreach (DataRow nrow in impdt.Rows)
                    {
                        // ItemArray copies the values into a new row of tempDt, which has the same
                        // column names and types but no tie to the adapter.
                        tempDt.Rows.Add(nrow.ItemArray);
                    }

                    using (SQLiteCommand catmaxCommand = new SQLiteCommand("SELECT COALESCE(MAX(CategoryID),0) newId FROM Category", dbconn))
                    {
                        // COALESCE turns an empty Category table into 0, so int.Parse never sees
                        // an empty result.
                        int maxCategoryId = int.Parse(catmaxCommand.ExecuteScalar().ToString());
                        // The same command object is reused with new text; its parameters and
                        // connection stay as they were.
                        catmaxCommand.CommandText = "SELECT COALESCE(MIN(CategoryID),0) FROM ImportDb.Category";
                        int minImportedCategoryId = int.Parse(catmaxCommand.ExecuteScalar().ToString());
                        // The offset sends the smallest imported ID to one past the local maximum:
                        // with a local max of 10 and an imported min of 3, category is 8, and 3 +
                        // 8 = 11.
                        category = maxCategoryId - minImportedCategoryId + 1;

                        // The returned table replaces tempDt, so later steps see only the cloned
                        // rows.
                        tempDt = CloneImportedZone(tempDt, category, ContainerID, 0, PageID, ContainerID);

                        tempDt.AcceptChanges();

                        /* ADDING DEFAULT CATEGORY LINE - STARTS */
                        DataRow firstrw = tempDt.Select("CategoryName='Default'")[0];

                        // The Select call above throws IndexOutOfRangeException if no row is named
                        // Default.
                        firstrw["PageID"] = PageID;

                        var thisCatID = firstrw["CategoryID"].ToString();
                        // Only the first row whose ParentID equals the Default category's ID gets
                        // the container. The Select on the next line runs the same filter again.
                        tempDt.Select("ParentID=" + thisCatID)[0]["ContainerID"] = ContainerID;
                        tempDt.Select("ParentID=" + thisCatID)[0]["Synced"] = ContainerID;
                        tempDt.AcceptChanges();
                        /* ADDING DEFAULT CATEGORY LINE - ENDS */

                        using (SQLiteCommand insertZoneCmd = new SQLiteCommand(@"INSERT OR IGNORE INTO  ZONE(CategoryID,PageID,ZoneData,ContainerID,ParentID,Synced,Datetime) VALUES(@CategoryID,@PageID,@ZoneData,@ContainerID,@ParentID,@Synced,@Datetime);", dbconn))
                        {
                            // INSERT OR IGNORE skips rows that hit a uniqueness conflict instead
                            // of failing. Null text fields become empty strings, and null Synced
                            // or Datetime become 0.
                            foreach (DataRow dr in tempDt.Rows)
                            {
                                insertZoneCmd.Parameters.Clear();
                                insertZoneCmd.Parameters.AddWithValue("@CategoryID", dr["CategoryID"]);
                                insertZoneCmd.Parameters.AddWithValue("@PageID", dr["PageID"] != DBNull.Value ? dr["PageID"].ToString() : string.Empty);
                                insertZoneCmd.Parameters.AddWithValue("@ZoneData", dr["ZoneData"] != DBNull.Value ? dr["ZoneData"].ToString() : string.Empty);
                                insertZoneCmd.Parameters.AddWithValue("@ContainerID", dr["ContainerID"] != DBNull.Value ? dr["ContainerID"].ToString() : string.Empty);
                                insertZoneCmd.Parameters.AddWithValue("@ParentID", dr["ParentID"]);
                                insertZoneCmd.Parameters.AddWithValue("@Synced", dr["Synced"] != DBNull.Value ? dr["Synced"] : (object)0);
                                insertZoneCmd.Parameters.AddWithValue("@Datetime", dr["Datetime"] != DBNull.Value ? dr["Datetime"] : (object)0);
                                insertZoneCmd.ExecuteNonQuery();
                            }
                        }
                        // The connection is closed before the second pass, which opens a new
                        // connection and must attach the file again because ATTACH applies only to
                        // the connection that ran it.
                        dbconn.Close();
                    }
                }
                finally
                {
                    impdap.Dispose();
                }
            }

            using (SQLiteConnection importedConn = new SQLiteConnection(connectionString))
            {
                importedConn.Open();
                string sql = @"ATTACH DATABASE '" + FilePath.Replace("'", "''") + @"' AS ImportDb";
                SQLiteCommand attachcmd = new SQLiteCommand(sql, importedConn);
                attachcmd.ExecuteNonQuery();

                string selectImportedPartSql = @"SELECT DISTINCT T1.PartID,T2.PartName FROM Part T1 LEFT JOIN PartLOC T2 ON T2.CategoryID=T1.PartID LEFT JOIN ImportDb.PartName T3 ON T2.PartName=T3.PartName";
                SQLiteDataAdapter partImpDap = new SQLiteDataAdapter(selectImportedPartSql, importedConn);

                try
                {
                    DataTable partImpdt = new DataTable();
                    partImpDap.Fill(partImpdt);
                    DataTable partTempDt = new DataTable();

                    foreach (DataColumn dcol in partImpdt.Columns)
                        partTempDt.Columns.Add(dcol.ColumnName, dcol.DataType);

                    foreach (DataRow nrow in partImpdt.Rows)
                    {
                        partTempDt.Rows.Add(nrow.ItemArray);
                    }

                    SQLiteCommand partmc = new SQLiteCommand(importedConn);
                    // This is the local max CategoryID plus one. On an empty table the query
                    // returns no row, so ExecuteScalar yields null before ToString is called.
                    partmc.CommandText = "SELECT CategoryID + 1 FROM  Category ORDER BY CategoryID DESC LIMIT 1";
                    string catmin = partmc.ExecuteScalar().ToString();

                    SQLiteCommand command = new SQLiteCommand(importedConn);
                    command.CommandText = "SELECT PartID + 1 FROM Part ORDER BY PartID DESC LIMIT 1";
                    string max = command.ExecuteScalar().ToString();

                    int maxPartId = int.Parse(max);
                    int minCatID = int.Parse(catmin);
                    // With catmin 11 and max 21, part is 11 - 21 + 1 = -9.
                    int part = minCatID - maxPartId + 1;
                    partTempDt = CloneImportedPart(partTempDt, category, part);

                    partTempDt.AcceptChanges();

                    // Content holds the PartID of another row in the same table. That row's Data
                    // path gives the file name stored in Synced.
                    DataRow[] parts = partTempDt.Select("Content IS NOT NULL");

                    string path = string.Empty;
                    foreach (DataRow drr in parts)
                    {
                        try
                        {
                            // No matching row makes [0] throw. The catch below then sets Synced to
                            // null, as does an empty file name.
                            DataRow dr = partTempDt.Select("PartID=" + drr["Content"].ToString())[0];

                            // Path.GetFileName keeps only the last segment, so "dir/sub/a.png"
                            // gives "a.png".
                            path = Path.GetFileName(dr["Data"].ToString());
                            if (path != string.Empty)
                                drr["Synced"] = path;
                            else
                                drr["Synced"] = DBNull.Value;
                        }
                        catch
                        { drr["Synced"] = DBNull.Value; }
                    }

                    partTempDt.AcceptChanges();

                    // This is a plain INSERT, so a constraint conflict throws and stops the loop.
                    // Rows already inserted remain, because no transaction wraps it.
                    using (SQLiteCommand insertCmd = new SQLiteCommand(@"INSERT INTO  Part(PartID,Extension,Data,FileExtension,CategoryID,ParentID,Synced) VALUES(@PartID,@Extension,@Data,@FileExtension,@CategoryID,@ParentID,@Synced);", importedConn))
                    {
                        foreach (DataRow dr in partTempDt.Rows)
                        {
                            insertCmd.Parameters.Clear();
                            insertCmd.Parameters.AddWithValue("@PartID", dr["PartID"]);
                            insertCmd.Parameters.AddWithValue("@Extension", dr["Extension"] != DBNull.Value ? dr["Extension"].ToString() : string.Empty);
                            insertCmd.Parameters.AddWithValue("@Data", dr["Data"] != DBNull.Value ? dr["Data"].ToString() : string.Empty);
                            insertCmd.Parameters.AddWithValue("@FileExtension", dr["FileExtension"] != DBNull.Value ? dr["FileExtension"].ToString() : string.Empty);
                            insertCmd.Parameters.AddWithValue("@CategoryID", dr["CategoryID"]);
                            insertCmd.Parameters.AddWithValue("@ParentID", dr["ParentID"]);
                            // A null Synced is stored as 0, the same fallback that the zone
                            // inserts use.
                            insertCmd.Parameters.AddWithValue("@Synced", dr["Synced"] != DBNull.Value ? dr["Synced"] : (object)0);
                            insertCmd.ExecuteNonQuery();
                        }
                    }
                    importedConn.Close();
                }
                finally
                {
                    // Only the adapter is disposed here. The commands created in this block are
                    // left to the garbage collector.
                    partImpDap.Dispose();
                }
            }
        }
    }
}
