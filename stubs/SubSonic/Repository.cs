// A small stand-in for the SubSonic library, written for Esnek from its callers.
// It maps plain classes to SQLite tables: one table per class, one column per simple property.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SubSonic.DataProviders;
using SubSonic.SqlGeneration.Schema;

namespace SubSonic.SqlGeneration.Schema
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SubSonicPrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SubSonicIgnoreAttribute : Attribute
    {
    }
}

namespace SubSonic.Repository
{
    [Flags]
    public enum SimpleRepositoryOptions
    {
        None = 0,
        Default = 0,
        RunMigrations = 1
    }

    public class SimpleRepository
    {
        private readonly SQLiteDataProvider provider;
        private readonly SimpleRepositoryOptions options;

        public SimpleRepository(string connectionStringName, SimpleRepositoryOptions options)
        {
            provider = new SQLiteDataProvider(connectionStringName);
            this.options = options;
        }

        public T Single<T>(object key) where T : class, new()
        {
            TableMap map = TableMap.For(typeof(T));
            using (SQLiteConnection connection = Open(map))
            using (var command = new SQLiteCommand("SELECT * FROM [" + map.Name + "] WHERE [" + map.RequireKey().Name + "] = @key LIMIT 1", connection))
            {
                command.Parameters.AddWithValue("@key", TableMap.ToDb(key));
                return Read<T>(command, map).FirstOrDefault();
            }
        }

        public IQueryable<T> All<T>() where T : class, new()
        {
            TableMap map = TableMap.For(typeof(T));
            using (SQLiteConnection connection = provider.Open())
            using (var command = new SQLiteCommand("SELECT * FROM [" + map.Name + "]", connection))
            {
                // All rows are read into a list before the connection closes and then wrapped with
                // AsQueryable. Any Where or OrderBy a caller adds runs in memory over every row,
                // whereas SubSonic's All turns such a query into SQL.
                return Read<T>(command, map).AsQueryable();
            }
        }

        public object Add<T>(T item) where T : class, new()
        {
            TableMap map = TableMap.For(typeof(T));
            using (SQLiteConnection connection = Open(map))
            {
                return Insert(connection, map, item);
            }
        }

        public void AddMany<T>(IEnumerable<T> items) where T : class, new()
        {
            TableMap map = TableMap.For(typeof(T));
            using (SQLiteConnection connection = Open(map))
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                foreach (T item in items)
                {
                    Insert(connection, map, item);
                }
                transaction.Commit();
            }
        }

        public int Update<T>(T item) where T : class, new()
        {
            TableMap map = TableMap.For(typeof(T));
            using (SQLiteConnection connection = Open(map))
            {
                return UpdateRow(connection, map, item);
            }
        }

        public int UpdateMany<T>(IEnumerable<T> items) where T : class, new()
        {
            TableMap map = TableMap.For(typeof(T));
            int count = 0;
            using (SQLiteConnection connection = Open(map))
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                foreach (T item in items)
                {
                    count += UpdateRow(connection, map, item);
                }
                transaction.Commit();
            }
            return count;
        }

        public int Delete<T>(object key) where T : class, new()
        {
            TableMap map = TableMap.For(typeof(T));
            using (SQLiteConnection connection = Open(map))
            using (var command = new SQLiteCommand("DELETE FROM [" + map.Name + "] WHERE [" + map.RequireKey().Name + "] = @key", connection))
            {
                command.Parameters.AddWithValue("@key", TableMap.ToDb(key));
                return command.ExecuteNonQuery();
            }
        }

        private SQLiteConnection Open(TableMap map)
        {
            SQLiteConnection connection = provider.Open();
            if ((options & SimpleRepositoryOptions.RunMigrations) != 0)
            {
                try
                {
                    Migrate(connection, map);
                }
                catch
                {
                    connection.Dispose();
                    throw;
                }
            }
            return connection;
        }

        private static void Migrate(SQLiteConnection connection, TableMap map)
        {
            string columns = string.Join(", ", map.Columns.Select(p => "[" + p.Name + "] " + map.ColumnDefinition(p)));
            Execute(connection, "CREATE TABLE IF NOT EXISTS [" + map.Name + "] (" + columns + ")");

            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var command = new SQLiteCommand("PRAGMA table_info([" + map.Name + "])", connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    existing.Add(Convert.ToString(reader["name"], CultureInfo.InvariantCulture));
                }
            }
            foreach (PropertyInfo p in map.Columns.Where(c => !existing.Contains(c.Name)))
            {
                Execute(connection, "ALTER TABLE [" + map.Name + "] ADD COLUMN [" + p.Name + "] " + TableMap.SqlType(p.PropertyType));
            }
        }

        private static object Insert(SQLiteConnection connection, TableMap map, object item)
        {
            List<PropertyInfo> columns = map.Columns
                .Where(p => !(map.AutoIncrement && p == map.Key && Convert.ToInt64(p.GetValue(item, null)) == 0))
                .ToList();
            string sql = columns.Count == 0
                ? "INSERT INTO [" + map.Name + "] DEFAULT VALUES"
                : "INSERT INTO [" + map.Name + "] (" + string.Join(", ", columns.Select(p => "[" + p.Name + "]"))
                    + ") VALUES (" + string.Join(", ", columns.Select((p, i) => "@p" + i)) + ")";
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, TableMap.ToDb(columns[i].GetValue(item, null)));
                }
                command.ExecuteNonQuery();
            }
            if (map.Key == null)
            {
                return null;
            }
            if (map.AutoIncrement && !columns.Contains(map.Key))
            {
                map.Key.SetValue(item, TableMap.FromDb(connection.LastInsertRowId, map.Key.PropertyType), null);
            }
            return map.Key.GetValue(item, null);
        }

        private static int UpdateRow(SQLiteConnection connection, TableMap map, object item)
        {
            PropertyInfo key = map.RequireKey();
            List<PropertyInfo> columns = map.Columns.Where(p => p != key).ToList();
            if (columns.Count == 0)
            {
                return 0;
            }
            string sql = "UPDATE [" + map.Name + "] SET " + string.Join(", ", columns.Select((p, i) => "[" + p.Name + "] = @p" + i))
                + " WHERE [" + key.Name + "] = @key";
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, TableMap.ToDb(columns[i].GetValue(item, null)));
                }
                command.Parameters.AddWithValue("@key", TableMap.ToDb(key.GetValue(item, null)));
                return command.ExecuteNonQuery();
            }
        }

        private static List<T> Read<T>(SQLiteCommand command, TableMap map) where T : class, new()
        {
            var result = new List<T>();
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                var ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    ordinals[reader.GetName(i)] = i;
                }
                while (reader.Read())
                {
                    var item = new T();
                    foreach (PropertyInfo p in map.Columns)
                    {
                        if (ordinals.TryGetValue(p.Name, out int ordinal))
                        {
                            p.SetValue(item, TableMap.FromDb(reader.GetValue(ordinal), p.PropertyType), null);
                        }
                    }
                    result.Add(item);
                }
            }
            return result;
        }

        private static void Execute(SQLiteConnection connection, string sql)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    internal sealed class TableMap
    {
        private TableMap(Type type)
        {
            // Appends a plain s to the class name, so Category maps to Categorys. SubSonic's
            // SimpleRepository pluralises the name with its inflector, which gives Categories.
            Name = type.Name + "s";
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .Where(p => !p.IsDefined(typeof(SubSonicIgnoreAttribute), true) && IsSimple(p.PropertyType))
                .ToList();
            Key = Columns.FirstOrDefault(p => p.IsDefined(typeof(SubSonicPrimaryKeyAttribute), true))
                ?? FindColumn(type.Name + "ID") ?? FindColumn("ID") ?? FindColumn("Key");
            AutoIncrement = Key != null && (Key.PropertyType == typeof(int) || Key.PropertyType == typeof(long));
        }

        public string Name { get; }

        public List<PropertyInfo> Columns { get; }

        public PropertyInfo Key { get; }

        public bool AutoIncrement { get; }

        public static TableMap For(Type type)
        {
            return new TableMap(type);
        }

        public PropertyInfo RequireKey()
        {
            if (Key == null)
            {
                throw new InvalidOperationException("Table " + Name + " has no primary key property.");
            }
            return Key;
        }

        public string ColumnDefinition(PropertyInfo p)
        {
            if (p != Key)
            {
                return SqlType(p.PropertyType);
            }
            return AutoIncrement ? "INTEGER PRIMARY KEY AUTOINCREMENT" : SqlType(p.PropertyType) + " PRIMARY KEY NOT NULL";
        }

        public static string SqlType(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string) || t == typeof(Guid))
            {
                return "TEXT";
            }
            if (t == typeof(bool))
            {
                return "BOOLEAN";
            }
            if (t == typeof(DateTime))
            {
                return "DATETIME";
            }
            if (t == typeof(float) || t == typeof(double))
            {
                return "REAL";
            }
            if (t == typeof(decimal))
            {
                return "NUMERIC";
            }
            return "INTEGER";
        }

        public static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            if (value is Guid)
            {
                return value.ToString();
            }
            return value;
        }

        public static object FromDb(object value, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return t.IsValueType && t == type ? Activator.CreateInstance(type) : null;
            }
            if (t.IsInstanceOfType(value))
            {
                return value;
            }
            if (t.IsEnum)
            {
                return value is string s ? Enum.Parse(t, s) : Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (t == typeof(Guid))
            {
                return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
            }
            if (t == typeof(DateTime) && value is string text)
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        private PropertyInfo FindColumn(string name)
        {
            return Columns.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsSimple(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }
    }
}
