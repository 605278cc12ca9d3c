/*
 * Gives each test an empty database built from schema.sql and a small helper for parameterized
 * statements. Create deletes the file named after "Data Source=" in the Dorretec connection
 * string, opens a new connection through the configured provider and runs the schema; Execute
 * binds its values as @p0, @p1 and so on. Tests run one at a time because they share this database
 * file.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh database of the tests' configuration, with the project's schema.</summary>
    static class Database
    {
        public static DbConnection Create()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["Dorretec"];
            // The connection string must be exactly "Data Source=" followed by a file path;
            // deleting the file first is what makes every database start empty.
            File.Delete(settings.ConnectionString.Substring("Data Source=".Length));
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            Execute(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
            return connection;
        }

        public static object Execute(DbConnection connection, string sql, params object[] values)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteScalar();
            }
        }
    }
}
