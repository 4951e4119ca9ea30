using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using Esnek.BLL;

namespace Esnek.DAL
{
	public partial class ContentDataAccess
	{
		// Content specific queries
		// Return the menus that lie along the hierarchy of a given page
		public System.Data.DataTable GetAvailableMenus(string PageID)
		{
			string Query;
			Query = "SELECT [Menus].* FROM [Menus] INNER JOIN [MenuPages] ON Menus.MenuID = MenuPages.MenuID WHERE MenuPages.PageID = '" + (PageID ?? string.Empty).Replace("'", "''") + "'";

			// This is the first column of the first row, or "" when no row matches. Splitting ""
			// gives one element, so the query then holds only the level-0 condition.
			string Hierarchy = ExecuteIndependendSingleSQLScalar(Query);
			string[] MenuIDHierarchy = Hierarchy.Split('/');

			// Build the cumulative path of every level in the hierarchy
			for (int i = 1; i < MenuIDHierarchy.Length; i++)
			{
				// Each level is turned into the full path down to it. For example, "3/7/9" becomes
				// "3", "3/7", "3/7/9".
				MenuIDHierarchy[i] = MenuIDHierarchy[i - 1] + "/" + MenuIDHierarchy[i];
			}

			// Turn every level into a condition
			for (int i = 0; i < MenuIDHierarchy.Length; i++)
			{
				if (i == 0)
				{
					// Level 0 does not become a path test. It is replaced by this fixed condition.
					MenuIDHierarchy[i] = "SerializedKeyLocation = 'MenuID'";
					continue;
				}
				string Level = MenuIDHierarchy[i].Replace("'", "''");
				// The doubled quotes keep a quote inside a path from ending the SQL literal.
				MenuIDHierarchy[i] = "(MenuIDHierarchy LIKE '%" + Level + "%' OR MenuIDHierarchy = '" + Level + "')";
			}

			Query = "SELECT * FROM [Menus] WHERE " + string.Join(" OR ", MenuIDHierarchy);
			return GetTabularData(Query);
		}

		public List<int> GetBoundIDs(int ObjectID, ObjectTypes ObjectType, BoundIDDirection Direction, ViewMode ViewMode)
		{
			return GetBoundIDs(new List<int>(new int[] { ObjectID }), ObjectType, Direction, ViewMode);
		}

		public List<int> GetBoundIDs(List<string> ObjectIDs, ObjectTypes ObjectType, BoundIDDirection Direction, ViewMode ViewMode)
		{
			// A non-numeric string throws FormatException, and a null string converts to 0.
			List<int> ObjectIDList = ObjectIDs.ConvertAll<int>(System.Convert.ToInt32);
			return GetBoundIDs(ObjectIDList, ObjectType, Direction, ViewMode);
		}

		public List<int> GetBoundIDs(List<int> ObjectIDs, ObjectTypes ObjectType, BoundIDDirection Direction, ViewMode ViewMode)
		{
			// Get a string of "Type_View" connections
			string Filter = String.Format("Scope_{0}{1}", ObjectType.ToString(), (ViewMode != default(ViewMode) ? "_Edit" : ""));

			// Construct a query to return all operations of a specified type
			string PrimaryKey = (Direction == BoundIDDirection.Down ? "[MemoryID]" : "[MemoryRecordParentID]");
			string TargetKey = (Direction == BoundIDDirection.Down ? "[MemoryRecordParentID]" : "[MemoryID]");

			// Shoud now return a list with offset operations that bind upon the ObjectIDs of the current Thing
			string Query = string.Format("SELECT DISTINCT [PageAssets].* " +
				"FROM [McRelations] INNER JOIN [PageAssets] ON [PageAssets].[MemoryRecordID] = [McRelations].{0}" +
				" WHERE [PageAssets].[Type] = '{2}' AND [PageAssets].{1} <> 0 AND [McRelations].[AttributeString] IN (" +
				"SELECT [MemoryRecordID] from [McMemories] where [Type] = '{3}')", PrimaryKey, TargetKey, Filter, ObjectType.ToString());
			System.Data.DataTable AssetTable = GetTabularData(Query);
			if (AssetTable == null) { return new List<int>(); } // No rows: no bindings

			// Build a dictionary of Targets that have binding objects; stored as Parent->Child
			Dictionary<int, List<int>> BoundObjectsDict = new Dictionary<int, List<int>>();
			foreach (System.Data.DataRow TableRow in AssetTable.Rows)
			{
				int PrimaryID = Convert.ToInt32(TableRow[PrimaryKey.Trim('[', ']')]);
				int TargetID = Convert.ToInt32(TableRow[TargetKey.Trim('[', ']')]);
				// A record that binds to itself would otherwise be appended as its own child.
				if (PrimaryID == TargetID) { continue; } // Ignore self-referencing records

				if (BoundObjectsDict.ContainsKey(PrimaryID))
				{
					BoundObjectsDict[PrimaryID].Add(TargetID);
				}
				else
				{
					List<int> ID = new List<int>();
					ID.Add(TargetID);
					BoundObjectsDict[PrimaryID] = ID;
				}
			}

			// No bindings found
			if (BoundObjectsDict.Count == 0)
			{
				return new List<int>();
			}

			// Coalesce the list of binding options
			List<int> OutBindings = new List<int>();
			foreach (int EID in ObjectIDs)
			{
				// IDs with no bindings add nothing to the result.
				if (!BoundObjectsDict.ContainsKey(EID)) { continue; }
				List<int> CurrentFocus = BoundObjectsDict[EID];
				// FocusNodeCount grows as IDs are appended, so the loop also expands the children
				// it adds and walks the whole chain below EID, not just one level.
				int FocusNodeCount = CurrentFocus.Count; // Dynamic scope

				for (int Node = 0; Node < FocusNodeCount; Node++)
				{
					if (!BoundObjectsDict.ContainsKey(CurrentFocus[Node])) { continue; }
					List<int> Bindings = BoundObjectsDict[CurrentFocus[Node]];
					foreach (int ID in Bindings)
					{
						// An ID met before (a cycle in the bindings) is not walked again.
						if (ID == EID || CurrentFocus.Contains(ID)) { continue; }
						// Appends go to the list held in the dictionary, so later lookups of EID
						// see the expanded list.
						CurrentFocus.Add(ID);
						FocusNodeCount++;
					}
				}

				OutBindings.AddRange(CurrentFocus);
			}

			// Remove a trailing zero element
			if (OutBindings.Count > 0)
			{
				// Only the last element is checked. Zeros elsewhere in the list stay.
				if (OutBindings[OutBindings.Count - 1] == 0)
				{
					OutBindings.RemoveAt(OutBindings.Count - 1);
				}
			}

			return OutBindings;
		}

		// Return an sql filter for a given set of strings
		public string CreateSqlFilter(List<string> items)
		{
			string filter;
			// An empty list gives no WHERE clause at all, not a filter that matches nothing.
			if (items.Count == 0)
			{
				filter = string.Empty;
			}
			else
			{
				// A null item stays null, and Join writes it as '', so it matches an empty
				// RecordID.
				List<string> escaped = items.ConvertAll<string>(item => item == null ? null : item.Replace("'", "''"));
				filter = "WHERE RecordID IN ('" + string.Join("', '", escaped.ToArray()) + "')";
			}
			return filter;
		}
		// Return an sql filter for a given set of integers
		public string CreateSqlFilter(List<int> items)
		{
			string filter;
			if (items.Count == 0)
			{
				filter = string.Empty;
			}
			else
			{
				// Integers need no quoting or escaping. For example, 4 and 9 give "WHERE RecordID
				// IN (4, 9)".
				filter = "WHERE RecordID IN (" + string.Join(", ", Array.ConvertAll<int, string>(items.ToArray(), Convert.ToString)) + ")";
			}
			return filter;
		}

		public static DataTable GetTabularData(string query)
		{
			DataTable Output = new DataTable();

			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				using (SQLiteDataAdapter Adapter = new SQLiteDataAdapter(query, cnn)) {
					Adapter.Fill(Output);
				}
				cnn.Close();
			}
			// No rows gives null, not an empty table, so callers must test for null before reading
			// Rows.
			return (Output.Rows.Count == 0 ? null : Output);
		}

		// Retrieve a row filtered by a query
		private static DataRow ReturnIndependendSingleRowSQLOperation(object query)
		{
			DataTable Output = new DataTable();
			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				using (SQLiteDataAdapter Adapter = new SQLiteDataAdapter((string)query, cnn))
				{
					Adapter.Fill(Output);
				}
				cnn.Close();
			}
			// Only the first row is returned. Extra rows are read and dropped.
			return (Output.Rows.Count == 0 ? null : Output.Rows[0]);
		}

		// Independend sql readwrite operation; fails when no row was affected
		private static void ExecuteIndependendSingleSQLOperation(object query)
		{
			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				System.Data.SQLite.SQLiteCommand qry = cnn.CreateCommand();
				qry.CommandText = (string)query;
				// At least one row must change. Zero affected rows throws SQLiteException.
				bool Affected = qry.ExecuteNonQuery() >= 1;
				cnn.Close();
				if (!Affected)
				{
					throw new System.Data.SQLite.SQLiteException();
				}
			}
		}

		// Independend sql insert (with return of lastrowid)
		private string ExecuteIndependendSingleSQLInsert(string query)
		{
			string lastRowID;

			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				System.Data.SQLite.SQLiteCommand qry = cnn.CreateCommand();
				// Passing an empty array trims whitespace. Trailing semicolons are then removed so
				// exactly one separator comes before the appended SELECT.
				query = query.TrimEnd(new char[0]);
				query = query.TrimEnd(new char[] { ';' });
				// LAST_INSERT_ROWID is per connection, so it must run in the same command on this
				// connection as the insert.
				query = query + "; SELECT LAST_INSERT_ROWID();";
				qry.CommandText = query;
				lastRowID = qry.ExecuteScalar().ToString();
				cnn.Close();
			}
			return lastRowID;
		}

		// Execute an update directly, or as a checked operation when no refresh is asked for
		private static void ExecuteIndependendSingleSQLUpdate(object Query, bool refreshTableCache)
		{
			// Without a refresh, the update must affect a row or it throws. With a refresh, errors
			// from the statement close the connection and are rethrown.
			if (!refreshTableCache)
			{
				ExecuteIndependendSingleSQLOperation(Query);
				return;
			}

			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				System.Data.SQLite.SQLiteCommand qry = cnn.CreateCommand();
				qry.CommandText = (string)Query;
				try
				{
					qry.ExecuteNonQuery();
				}
				catch
				{
					cnn.Close();
					throw;
				}
				cnn.Close();
			}
		}

		// Independend sql scalar read; returns an empty string when nothing is found
		private static string ExecuteIndependendSingleSQLScalar(object query)
		{
			object o;
			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				System.Data.SQLite.SQLiteCommand qry = cnn.CreateCommand();
				qry.CommandText = (string)query;
				o = qry.ExecuteScalar();
				cnn.Close();
			}
			return (o == null ? "" : o.ToString());
		}

		// Return an sql friendly string representation of a given table
		public string GetTableName(ObjectTypes ObjectType)
		{
			// The table name is the enum member's name with the prefix "Mc".
			return "Mc" + ObjectType.ToString();
		}

		// Create an empty db handle
		public System.Data.DataTable GetEmptyTable(string tableName)
		{
			// ROWID is never -1, so the fill returns the table's columns with no rows.
			string query = "SELECT * FROM " + tableName + " WHERE ROWID = (-1)";

			DataTable DataView = new DataTable();

			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				using (SQLiteDataAdapter Adapter = new SQLiteDataAdapter(query, cnn))
				{
					Adapter.Fill(DataView);
				}
				cnn.Close();
			}
			return DataView;
		}


		// Return a specified filtered table
		public System.Data.DataTable GetTable(string filter, string tableName)
		{
			// A null or empty filter yields the schema only, never the whole table.
			if (filter == null || filter == "") { return GetEmptyTable(tableName); }

			filter = string.Format(" WHERE {0}", filter);
			string query = string.Format("SELECT * FROM {0}{1}", tableName, filter);

			DataTable DataView = new DataTable();

			using (SQLiteConnection cnn = new SQLiteConnection(connectionString))
			{
				cnn.Open();
				using (SQLiteDataAdapter Adapter = new SQLiteDataAdapter(query, cnn))
				{
					Adapter.Fill(DataView);
				}
				cnn.Close();
			}
			return DataView;
		}

		// Update a table
		public void Update(System.Data.DataTable dt, string tableName)
		{
			UpdateTable(dt, tableName);
		}
	}
}
