/*
 * Writes edited DataTable rows back to a SQLite database and supplies descending comparers for
 * sorting rows. The static constructor fills the shared static fields once, including the
 * connection string from configuration, and every method then opens its own connection. The two
 * table-update helpers let a SQLiteCommandBuilder generate the change commands from a select on
 * the named table. ExecuteInsert fills a generated insert command from one row and returns its
 * scalar result.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;

namespace Esnek.DAL
{
    public partial class ContentDataAccess
    {
        /// <summary>
        /// Runs once before the type is first used. If the configuration has no entry under the
        /// looked-up name, ToString on the missing entry throws, and the type cannot be used.
        /// </summary>
        static ContentDataAccess()
        {
            connectionString = ConfigurationManager.ConnectionStrings[""].ToString();
            cm = "";
            kmRevP9jN = "";
            zoneTablePrefix = "";
            publishedZoneContainerTable = "";
            draftZoneContainerTable = "";
        }

        public ContentDataAccess()
        {
        }

        private static void UpdateTableInTransaction(DataTable table, string tableName)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                // The builder below reads this select to generate the insert, update and delete
                // commands that adapter.Update runs, so it must exist before Update even though it
                // is never referenced.
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("" + tableName, connection))
                {
                    SQLiteCommandBuilder builder = new SQLiteCommandBuilder(adapter);
                    SQLiteCommand command = connection.CreateCommand();
                    command.CommandText = "";
                    command.ExecuteNonQuery();
                    // If Update throws, the second command never runs, AcceptChanges is skipped
                    // and the table keeps its pending changes. The using blocks still close the
                    // connection.
                    adapter.Update(table);
                    // Marks every row Unchanged so a later update does not send the same edits
                    // again.
                    table.AcceptChanges();
                    command.CommandText = "";
                    command.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Same flow as UpdateTableInTransaction, without the commands before and after the update.
        /// </summary>
        private static void UpdateTable(DataTable table, string tableName)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("" + tableName, connection))
                {
                    SQLiteCommandBuilder builder = new SQLiteCommandBuilder(adapter);
                    adapter.Update(table);
                    table.AcceptChanges();
                    connection.Close();
                }
            }
        }

        public string ExecuteInsert(DataRow dr, string tableName)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("" + tableName + "", connection))
                {
                    SQLiteCommandBuilder builder = new SQLiteCommandBuilder(adapter);
                    SQLiteCommand command = builder.GetInsertCommand();
                    command.CommandText = command.CommandText + "";
                    // Each parameter takes the value of the row column named by its SourceColumn,
                    // so the row must contain every column of the table.
                    foreach (SQLiteParameter parameter in command.Parameters)
                    {
                        parameter.Value = dr[parameter.SourceColumn];
                    }
                    // If the command returns no rows, ExecuteScalar yields null and ToString
                    // throws.
                    string result = command.ExecuteScalar().ToString();
                    connection.Close();
                    return result;
                }
            }
        }

        /// <summary>
        /// Passing the arguments to CompareTo in reverse order gives descending order. DBNull
        /// counts as int.MaxValue, so null rows sort first: 3, DBNull and 7 sort as DBNull, 7, 3.
        /// </summary>
        private static int CompareByFirstKeyDescending(DataRow x, DataRow y)
        {
            object first = x[""];
            object second = y[""];
            int firstValue = first != DBNull.Value ? Convert.ToInt32(first) : int.MaxValue;
            int secondValue = second != DBNull.Value ? Convert.ToInt32(second) : int.MaxValue;
            return secondValue.CompareTo(firstValue);
        }

        private static int CompareBySecondKeyDescending(DataRow x, DataRow y)
        {
            object first = x[""];
            object second = y[""];
            int firstValue = first != DBNull.Value ? Convert.ToInt32(first) : int.MaxValue;
            int secondValue = second != DBNull.Value ? Convert.ToInt32(second) : int.MaxValue;
            return secondValue.CompareTo(firstValue);
        }

        /// <summary>
        /// No DBNull check here, so Convert.ToInt32 throws on a null value.
        /// </summary>
        private static int CompareByThirdKeyDescending(DataRow x, DataRow y)
        {
            object first = x[""];
            object second = y[""];
            int firstValue = Convert.ToInt32(first);
            int secondValue = Convert.ToInt32(second);
            return secondValue.CompareTo(firstValue);
        }

        private static int CompareByFourthKeyDescending(DataRow x, DataRow y)
        {
            object first = x[""];
            object second = y[""];
            int firstValue = first != DBNull.Value ? Convert.ToInt32(first) : int.MaxValue;
            int secondValue = second != DBNull.Value ? Convert.ToInt32(second) : int.MaxValue;
            return secondValue.CompareTo(firstValue);
        }

        /// <summary>
        /// Like the third comparer, a null value makes Convert.ToInt32 throw.
        /// </summary>
        private static int CompareByFifthKeyDescending(DataRow x, DataRow y)
        {
            object first = x[""];
            object second = y[""];
            int firstValue = Convert.ToInt32(first);
            int secondValue = Convert.ToInt32(second);
            return secondValue.CompareTo(firstValue);
        }
    }
}
