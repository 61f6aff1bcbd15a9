// Stand-in for IntexReptServBLClient, the client of the INTEX report server, which runs the
// report SQL on the INTEX Oracle database. This one runs it on PostgreSQL (tables: intex.sql).
// The database comes from the setting INTEX_PGSQL, an Npgsql connection string.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        public const string Setting = "INTEX_PGSQL";
        public const string DefaultDatabase = "Host=localhost;Username=postgres;Password=postgres;Database=intex";

        readonly string connectionString;

        public IntexReptServBLClient()
        {
            connectionString = Environment.GetEnvironmentVariable(Setting) ?? DefaultDatabase;
        }

        // Runs the command text as the report files write it (Oracle SQL with :NAME parameters)
        // and returns its result table, the column names upper-cased as Oracle reports them.
        public DataSet GetData(string commandText, Dictionary<string, object> parameters)
        {
            DataSet setResult = new DataSet();
            DataTable tableResult = setResult.Tables.Add();
            using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(commandText, connection))
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                }
                new NpgsqlDataAdapter(command).Fill(tableResult);
            }
            foreach (DataColumn column in tableResult.Columns)
            {
                column.ColumnName = column.ColumnName.ToUpperInvariant();
            }
            return setResult;
        }
    }
}
