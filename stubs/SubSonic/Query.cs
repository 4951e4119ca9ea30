// A small stand-in for the SubSonic library, written for Esnek from its callers.
// It runs plain SQL with named parameters on SQLite.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using SubSonic.DataProviders;

namespace SubSonic.Query
{
    public class QueryCommand
    {
        private readonly List<QueryParameter> parameters = new List<QueryParameter>();

        public QueryCommand(string sql, IDataProvider provider)
        {
            CommandSql = sql;
            Provider = provider;
        }

        public QueryCommand(string sql, string providerName)
            : this(sql, ProviderFactory.GetProvider(providerName))
        {
        }

        internal string CommandSql { get; }

        internal IDataProvider Provider { get; }

        public void AddParameter(string name, object value)
        {
            parameters.Add(new QueryParameter(name, value, null, ParameterDirection.Input));
        }

        public void AddParameter(string name, object value, DbType type)
        {
            parameters.Add(new QueryParameter(name, value, type, ParameterDirection.Input));
        }

        public void AddParameter(string name, object value, DbType type, ParameterDirection direction)
        {
            parameters.Add(new QueryParameter(name, value, type, direction));
        }

        internal SQLiteCommand ToCommand(SQLiteConnection connection)
        {
            var command = new SQLiteCommand(CommandSql, connection);
            foreach (QueryParameter p in parameters)
            {
                var sqlParameter = new SQLiteParameter("@" + p.Name.TrimStart('@'));
                if (p.Type.HasValue)
                {
                    sqlParameter.DbType = p.Type.Value;
                }
                sqlParameter.Value = p.Value ?? DBNull.Value;
                sqlParameter.Direction = p.Direction;
                command.Parameters.Add(sqlParameter);
            }
            return command;
        }

        private sealed class QueryParameter
        {
            public QueryParameter(string name, object value, DbType? type, ParameterDirection direction)
            {
                Name = name;
                Value = value;
                Type = type;
                Direction = direction;
            }

            public string Name { get; }

            public object Value { get; }

            public DbType? Type { get; }

            public ParameterDirection Direction { get; }
        }
    }
}

namespace SubSonic.DataProviders
{
    public interface IDataProvider
    {
        object ExecuteScalar(SubSonic.Query.QueryCommand cmd);
    }

    public static class ProviderFactory
    {
        /// <summary>
        /// Every name gives a SQLite provider here, whatever provider the configuration names.
        /// SubSonic instead picks the provider from the providerName of the named connection
        /// string.
        /// </summary>
        public static IDataProvider GetProvider(string connectionStringName)
        {
            return new SQLiteDataProvider(connectionStringName);
        }
    }

    internal sealed class SQLiteDataProvider : IDataProvider
    {
        private readonly string connectionString;

        public SQLiteDataProvider(string connectionStringName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null)
            {
                throw new InvalidOperationException("No connection string named '" + connectionStringName + "' in the configuration.");
            }
            connectionString = settings.ConnectionString;
        }

        public SQLiteConnection Open()
        {
            var connection = new SQLiteConnection(connectionString);
            connection.Open();
            return connection;
        }

        public object ExecuteScalar(SubSonic.Query.QueryCommand cmd)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = cmd.ToCommand(connection))
            {
                return command.ExecuteScalar();
            }
        }
    }
}

namespace SubSonic
{
    public static class DataService
    {
        public static object ExecuteScalar(SubSonic.Query.QueryCommand cmd)
        {
            return cmd.Provider.ExecuteScalar(cmd);
        }
    }
}

namespace SubSonic.Schema
{
    // Kept so that files importing this namespace compile; no caller uses a type from it.
    internal static class SchemaNamespace
    {
    }
}
