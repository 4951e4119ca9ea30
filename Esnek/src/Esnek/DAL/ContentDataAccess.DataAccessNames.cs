using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using System.Web;
using Esnek.BLL;

namespace Esnek.DAL
{
    /// <summary>
    /// The fields set by the static constructor, and the data-access names the other pieces call,
    /// each handing on to the SQLite helpers of ContentDataAccess.SqlHelpers.cs and
    /// ContentDataAccess.TableUpdates.cs.
    /// </summary>
    public partial class ContentDataAccess
    {
        private static string connectionString;
        private static string cm;
        private static string kmRevP9jN;
        private static string zoneTablePrefix;
        private static string publishedZoneContainerTable;
        private static string draftZoneContainerTable;

        private static readonly SqlCalls AdminDa = new SqlCalls();
        private static readonly SqlCalls DataAccess = AdminDa;
        private static readonly SqlCalls TableManager = AdminDa;
        private static readonly SqlCalls DataAccessLayer = AdminDa;
        private static readonly SqlCalls dbAccess = AdminDa;
        private static readonly SqlCalls HDBAccess = AdminDa;
        private static readonly SqlCalls SQLiteHelper = AdminDa;

        private static class DALSettings
        {
            public static string ConnectionString { get { return connectionString; } }
        }

        private static DataTable GetDataTable(string query) => AdminDa.GetData(query);

        private static object GetValue(string query) => ExecuteIndependendSingleSQLScalar(query);

        private static object GetScalar(string query) => ExecuteIndependendSingleSQLScalar(query);

        private static object ExecuteScalar(string query) => ExecuteIndependendSingleSQLScalar(query);

        private static void ExecuteNonQuery(string query) => ExecuteIndependendSingleSQLUpdate(query, true);

        private static void ExecuteSql(string query) => ExecuteIndependendSingleSQLUpdate(query, true);

        private static void StoredProc(string query) => ExecuteIndependendSingleSQLUpdate(query, true);

        private static string ExecuteSProc(string query) => ExecuteIndependendSingleSQLScalar(query);

        private static object ExecuteDataTable(string query) => AdminDa.GetData(query);

        public DataTable ExecuteDataTable(string query, string tableName)
        {
            DataTable table = AdminDa.GetData(query);
            table.TableName = tableName;
            return table;
        }

        private string InsertAndGetID(string query) => ExecuteIndependendSingleSQLInsert(query);

        private string GetNewID(string query) => ExecuteIndependendSingleSQLInsert(query);

        /// <summary>
        /// The id that follows the largest one in use; an empty value gives 1.
        /// </summary>
        private static string GenerateID(string lastID) =>
            (string.IsNullOrEmpty(lastID) ? 1 : Convert.ToInt64(lastID) + 1).ToString();

        private static Page GetPage(string PageID, string TemplateName, string TemplatesPath) =>
            CommonMethods.LoadPage(PageID, TemplateName, TemplatesPath);

        private static Page CreatePage(string PageID, string TemplateName, string TemplatesPath) =>
            CommonMethods.LoadPage(PageID, TemplateName, TemplatesPath);

        public string GetTemplatesPath(Site site) => site == null ? null : site.TemplatesPath;

        public string GetTableName(Zone zone) => GetTableName(zone.ObjectType);

        public DataTable GetTable(string query) => AdminDa.GetData(query);

        /// <summary>
        /// Publishes the page by copying its draft rows to the published tables, and its child
        /// pages too when asked.
        /// </summary>
        public void Publish(string PageID, bool PublishChildren, bool UpdatePageStatus)
        {
            SwapPublished(PageID, UpdatePageStatus);
            if (PublishChildren)
            {
                foreach (DataRow row in GetDataTable(string.Format(SQLQueries.Pages.GetChildPages, EscapeSqlValue(PageID))).Rows)
                    Publish(row["PageID"].ToString(), true, UpdatePageStatus);
            }
            ResetCache();
        }

        /// <summary>
        /// A zone is added under the id of its owner.
        /// </summary>
        private static string GetName(Zone zone) => zone.OwnerID;

        /// <summary>
        /// Registers a named data set (a control factory or one of its outputs) and gives its new id.
        /// </summary>
        private static string CreateDataSet(string name) =>
            Convert.ToString(TableManager.QueryScalar("INSERT INTO DataSets (Name) VALUES (@Name); SELECT last_insert_rowid();", name));

        /// <summary>
        /// The profile sees the site in the given view mode.
        /// </summary>
        private void SetPermission(UserProfile userProfile, ViewMode viewMode)
        {
            userProfile.ViewMode = viewMode;
        }

        /// <summary>
        /// An id column value: DBNull for an empty id, else the number.
        /// </summary>
        private static object CastNullLong(string value) =>
            string.IsNullOrEmpty(value) ? (object)DBNull.Value : Convert.ToInt64(value);

        private static object ConvertOwnerID(string OwnerID) => CastNullLong(OwnerID);

        /// <summary>
        /// The caches are only kept, and so only reset, while caching is on.
        /// </summary>
        private static bool IsResetAllowed() => SiteGlobals.CacheEnabled;

        private static void ResetCacheEntry(string key, bool removeAll)
        {
            if (removeAll)
                HttpRuntime.Cache.Remove(key);
        }

        /// <summary>
        /// Runs SQL on the site's SQLite database. Query, QueryScalar and Execute bind their
        /// arguments to the @names of the statement in the order the names first appear.
        /// </summary>
        private class SqlCalls
        {
            public object GetValue(string query) => ExecuteIndependendSingleSQLScalar(query);
            public object GetValue(DataRow row, string column) => row[column];
            public string GetCommandScalarString(string query) => ExecuteIndependendSingleSQLScalar(query);
            public object ExecuteScalar(string query) => ExecuteIndependendSingleSQLScalar(query);
            public DataRow GetDataRow(string query) => ReturnIndependendSingleRowSQLOperation(query);
            public void InsertData(string query) => ExecuteIndependendSingleSQLUpdate(query, true);
            public void ExecuteCommand(string query) => ExecuteIndependendSingleSQLUpdate(query, true);
            public void ExecuteNonQuery(string query) => ExecuteIndependendSingleSQLUpdate(query, true);
            public void ExecuteNonQuery(string query, bool refreshTableCache) => ExecuteIndependendSingleSQLUpdate(query, refreshTableCache);
            public DataTable ExecuteQuery(string query) => GetData(query);
            public DataTable ExecuteTable(string query) => GetData(query);
            public DataTable ExecuteDataTable(string query) => GetData(query);
            public DataTable ExecuteQueryDataTable(string query) => GetData(query);
            public DataTable GetDataTable(string query) => GetData(query);
            public int ExecuteAutoNumberQuery(string query) => Convert.ToInt32(new ContentDataAccess().ExecuteIndependendSingleSQLInsert(query));
            public void UpdateDataCache(DataTable table, string keyColumn) => new ContentDataAccess().ResetCache();

            /// <summary>
            /// The rows of a query; an empty table, never null, when there are none.
            /// </summary>
            public DataTable GetData(string query) => Query(query);

            public DataTable Query(string query, params object[] args)
            {
                DataTable table = new DataTable();
                using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
                {
                    cnn.Open();
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(CreateCommand(cnn, query, args)))
                        adapter.Fill(table);
                }
                return table;
            }

            public object QueryScalar(string query, params object[] args)
            {
                using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
                {
                    cnn.Open();
                    return CreateCommand(cnn, query, args).ExecuteScalar();
                }
            }

            public void Execute(string query, params object[] args)
            {
                using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
                {
                    cnn.Open();
                    CreateCommand(cnn, query, args).ExecuteNonQuery();
                }
            }

            private static SQLiteCommand CreateCommand(SQLiteConnection cnn, string query, object[] args)
            {
                SQLiteCommand command = new SQLiteCommand(query, cnn);
                List<string> names = new List<string>();
                foreach (Match m in Regex.Matches(query, @"@\w+"))
                    if (!names.Contains(m.Value))
                        names.Add(m.Value);
                for (int i = 0; i < names.Count && i < args.Length; i++)
                    command.Parameters.AddWithValue(names[i], args[i] ?? DBNull.Value);
                return command;
            }
        }
    }
}
