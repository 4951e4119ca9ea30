using System;
using System.Data;
using System.IO;
using System.Text;
using Esnek.BLL;

namespace Esnek.DAL
{
    /// <summary>
    /// Members GenericHandler calls, on the SQLite layer of ContentDataAccess.SqlHelpers.cs and
    /// ContentDataAccess.TableUpdates.cs through the names of ContentDataAccess.DataAccessNames.cs.
    /// </summary>
    public partial class ContentDataAccess
    {
        /// <summary>
        /// The page's row of the page tree (PageZonePublished in published view, else the draft
        /// PageZone), or null when no page has that ID.
        /// </summary>
        public DataRow GetPage(string PageID, ViewMode ViewMode)
        {
            string table = ViewMode == ViewMode.Published ? "PageZonePublished" : "PageZone";
            DataTable rows = TableManager.Query("SELECT * FROM " + table + " WHERE Type = 'Page' AND ID = @ID", PageID);
            return rows.Rows.Count == 0 ? null : rows.Rows[0];
        }

        /// <summary>
        /// The pages of the draft tree, one "ID|Path" line each, in tree order.
        /// </summary>
        public string GetPageList()
        {
            StringBuilder list = new StringBuilder();
            foreach (DataRow row in TableManager.Query("SELECT ID, Path FROM PageZone WHERE Type = 'Page' ORDER BY ParentID, SortNo").Rows)
                list.Append(row["ID"]).Append('|').Append(row["Path"]).Append('\n');
            return list.ToString();
        }

        /// <summary>
        /// The page tree and its draft properties as XML; the same text is saved as
        /// App_Data/cms.xml under the site root given.
        /// </summary>
        public string ExtractCMS(string RootPath)
        {
            DataSet cms = new DataSet("CMS");
            cms.Tables.Add(TableManager.Query("SELECT * FROM PageZone"));
            cms.Tables[0].TableName = "PageZone";
            cms.Tables.Add(TableManager.Query("SELECT * FROM PropertyDraft"));
            cms.Tables[1].TableName = "PropertyDraft";

            string xml = cms.GetXml();
            File.WriteAllText(Path.Combine(Path.Combine(RootPath, "App_Data"), "cms.xml"), xml);
            return xml;
        }

        /// <summary>
        /// Keeps a synced file's text as the page's draft property named Target, adding the
        /// property when the page has none of that name.
        /// </summary>
        public void SyncPage(string PageID, string Target, string FilePath)
        {
            string text = File.ReadAllText(FilePath);
            if (Convert.ToInt32(TableManager.QueryScalar("SELECT COUNT(*) FROM PropertyDraft WHERE FatherPageZoneID = @PageID AND PropertyName = @Name", PageID, Target)) > 0)
                TableManager.Execute("UPDATE PropertyDraft SET PropertyValue = @Value WHERE FatherPageZoneID = @PageID AND PropertyName = @Name", text, PageID, Target);
            else
                TableManager.Execute("INSERT INTO PropertyDraft (FatherPageZoneID, ObjectID, OwnerID, PropertyName, PropertyValue, DataType) VALUES (@PageID, @PageID, @PageID, @Name, @Value, 'String')", PageID, Target, text);
        }

        /// <summary>
        /// Sets the value of one part property row.
        /// </summary>
        public void UpdateContent(string ContentID, string Value)
        {
            TableManager.Execute("UPDATE " + GetTableName(ObjectTypes.Part) + " SET PropertyValue = @Value WHERE ID = @ID", Value, ContentID);
        }
    }
}
