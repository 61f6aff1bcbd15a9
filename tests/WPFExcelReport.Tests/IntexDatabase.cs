/*
 * Gives every test class marked [Collection("intex")] one shared, freshly built PostgreSQL
 * database. xUnit creates a single IntexDatabase for the whole collection, before it constructs
 * those classes. Its constructor drops and recreates intex_test, loads intex.sql and then
 * testdata.sql, and sets INTEX_PGSQL. Because this runs first, each IntexReptServBLClient that the
 * test classes create afterwards connects to intex_test.
 */
using System;
using System.IO;
using Npgsql;
using WPFExcelReport;
using Xunit;

namespace WPFExcelReport.Tests
{
    // Creates the database intex_test on the server that the report-server setting names,
    // loads intex.sql and the tests' rows, and points the report-server client at it.
    public class IntexDatabase
    {
        public IntexDatabase()
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(
                Environment.GetEnvironmentVariable(IntexReptServBLClient.Setting) ?? IntexReptServBLClient.DefaultDatabase);
            // The drop and the create run while connected to the postgres database, because
            // PostgreSQL cannot drop the database a session is using; WITH (FORCE) also ends other
            // open sessions on intex_test.
            builder.Database = "postgres";
            Execute(builder.ConnectionString, "DROP DATABASE IF EXISTS intex_test WITH (FORCE)", "CREATE DATABASE intex_test");
            builder.Database = "intex_test";
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The schema file must run before the file that fills its tables. Both files are read
            // from the test output folder, not the working directory, and each file goes to the
            // server as one command text.
            Execute(builder.ConnectionString, File.ReadAllText(Path.Combine(folder, "intex.sql")), File.ReadAllText(Path.Combine(folder, "testdata.sql")));
            // This changes the setting for the whole test process, not only for this collection.
            Environment.SetEnvironmentVariable(IntexReptServBLClient.Setting, builder.ConnectionString);
        }

        /// <summary>
        /// Runs the statements in order on one open connection; the first that fails throws and
        /// skips the rest.
        /// </summary>
        static void Execute(string connectionString, params string[] statements)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                foreach (string statement in statements)
                {
                    using (NpgsqlCommand command = new NpgsqlCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }

    [CollectionDefinition("intex")]
    public class IntexCollection : ICollectionFixture<IntexDatabase>
    {
    }
}
