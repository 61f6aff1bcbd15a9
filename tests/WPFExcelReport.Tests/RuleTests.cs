using System;
using System.Collections;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Database;
using Xunit;

namespace WPFExcelReport.Tests
{
    // The rules that the jobs rest on.
    [Collection("intex")]
    public class RuleTests
    {
        /// <summary>
        /// This is created with RuleTests, after the fixture, so its client points at intex_test.
        /// </summary>
        readonly JobTests jobs = new JobTests();

        [Fact]
        public void QueryCriteriaSelectTheOrders()
        {
            // No match: an empty table with the query's columns, so the query itself ran.
            DataTable none = jobs.Load("XX", "10", "1", " ").Tables["ABPOS"];
            Assert.Empty(none.Rows);
            Assert.True(none.Columns.Contains("WBAUFKRS"));

            // ERLKZ "J" shows the closed orders; LFD and POS are padded to 6 and 3 by Right.
            DataRow closed = (DataRow)Assert.Single(jobs.Load("DI", "10", "1", "J").Tables["ABPOS"].Rows);
            Assert.Equal("000003", closed["ABPAUFLFD"]);
        }

        [Fact]
        public void Connect2ProxyBindsParametersByName()
        {
            OracleCommand cmd = jobs.OracleDB.CreateCommand();
            cmd.CommandText = "SELECT :SECOND AS A, :FIRST AS B";
            // The parameters are added in the opposite order to their use in the text, so binding
            // by position would give A "1" and B "2".
            cmd.Parameters.Add("FIRST", OracleType.NVarChar).Value = "1";
            cmd.Parameters.Add("SECOND", OracleType.NVarChar).Value = "2";
            DataRow row = new BaseFunction(jobs.OracleDB, jobs.proxy, "        ").Connect2Proxy(cmd).Tables[0].Rows[0];
            Assert.Equal("2", row["A"]);
            Assert.Equal("1", row["B"]);
        }

        [Fact]
        public void DivideBy100SkipsAMissingColumnAndKeepsDBNull()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ABPSOLLMENGE1", typeof(decimal));
            table.Rows.Add(120000m);
            table.Rows.Add(DBNull.Value);
            // SBEAMLENG is not in the table and must be skipped without throwing; 120000 / 100 =
            // 1200, and DBNull stays DBNull.
            new BaseFunction().DivideBy100(table, new Queue(new[] { "SBEAMLENG", "ABPSOLLMENGE1" }));
            Assert.Equal(1200m, table.Rows[0][0]);
            Assert.Equal(DBNull.Value, table.Rows[1][0]);
        }

        [Fact]
        public void WeftTextSaysAllArrivedWhenNothingWaits()
        {
            // Order PR.000002.001 has no ZUTEI row: SetDefault turns the LEFT JOIN miss into 0.
            DataRow row = new INTEXDataSet().ABPOS.NewRow();
            row["ABPAUFKRS"] = "PR";
            row["ABPAUFLFD"] = "000002";
            row["ABPAUFPOS"] = "001";
            new AB55AV95Data(jobs.OracleDB, jobs.proxy).GetMATYARNINFO(row, row);
            Assert.Equal("共1色纬纱都已到位。", row["GWEFTINFO"]);
        }
    }
}
