/*
 * Runs the report's data classes end to end against intex_test. Load fills a criteria row as the
 * query screen does and passes it to AB55AV95Data.LoadABPOS. Query merges that result into an
 * INTEXDataSet and builds each row. The facts then check the built fields, the workbook that
 * AB55AV95Report writes from those rows, the exact-number lookup GetABPOS, and the AB50AV95Data55
 * and AB45AV95Data55 loaders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using ReflectionStudio.Core.Database;
using Xunit;

namespace WPFExcelReport.Tests
{
    // One test a job, each through the module's own classes on the report-server stand-in.
    [Collection("intex")]
    public class JobTests
    {
        /// <summary>
        /// This connection has no connection string; it is handed to the data classes together with
        /// proxy, which runs the commands on the database.
        /// </summary>
        internal readonly OracleConnection OracleDB = new OracleConnection();
        /// <summary>
        /// Created with each JobTests instance, so it reads INTEX_PGSQL after IntexDatabase has
        /// pointed it at intex_test; RuleTests gets this instance through its own JobTests.
        /// </summary>
        internal readonly IntexReptServBLClient proxy = new IntexReptServBLClient();

        // The criteria row as AB55AV95.btnQuery_Click fills it, into LoadABPOS.
        internal DataSet Load(string krs, string lfd, string pos, string erlkz)
        {
            AB55AV95Data m_Data = new AB55AV95Data { OracleDB = OracleDB, proxy = proxy };
            // NewRow gives a detached row that already has every ABPOS column, so the indexers
            // below accept these names; the row is never added to the table.
            DataRow dwUIABPOS = new INTEXDataSet().ABPOS.NewRow();
            dwUIABPOS["ABPAUFART"] = "PR";
            dwUIABPOS["ABPERLKZ"] = erlkz;
            dwUIABPOS["ABPAUFKRS"] = krs;
            // For lfd "10" the argument is "00000010", and for pos "1" it is "0001"; Right cuts
            // them to widths 6 and 3.
            dwUIABPOS["ABPAUFLFD"] = m_Data.Right("000000" + lfd, 6);
            dwUIABPOS["ABPAUFPOS"] = m_Data.Right("000" + pos, 3);
            dwUIABPOS["ABPZUGET"] = "0";
            dwUIABPOS["ABPART"] = "";
            return m_Data.LoadABPOS(dwUIABPOS);
        }

        // The query merged into the screen's data set, then each row built as the shell builds it.
        INTEXDataSet Query()
        {
            INTEXDataSet setUI = new INTEXDataSet();
            // Merge matches the loaded table to ABPOS by its name, so its rows become ABPOSRow; by
            // default it also adds any column the query returns that ABPOS lacks.
            setUI.Merge(Load("DI", "10", "1", " "));
            foreach (INTEXDataSet.ABPOSRow dwUIABPOSx in setUI.ABPOS)
            {
                // Each row gets a new data object, as the host creates one per row; BuildABPOS
                // writes into the row itself, which is why the facts can read the results from
                // setUI.
                new AB55AV95Data(OracleDB, proxy).BuildABPOS(dwUIABPOSx);
            }
            return setUI;
        }

        static DataRow NewCriteria(string krs, string lfd, string pos)
        {
            // Unlike Load, this uses the numbers as given, with no padding; the AB50 and AB45
            // facts pass empty strings for them and set only the KRS.
            DataRow dwABPOS = new INTEXDataSet().ABPOS.NewRow();
            dwABPOS["ABPAUFKRS"] = krs;
            dwABPOS["ABPAUFLFD"] = lfd;
            dwABPOS["ABPAUFPOS"] = pos;
            dwABPOS["ABPERLKZ"] = " ";
            dwABPOS["ABPART"] = "";
            dwABPOS["LSNAME1"] = "";
            return dwABPOS;
        }

        [Fact]
        public void QueryBuildsEachWeavingOrder()
        {
            // Assert.Single fails if the criteria match no order or more than one.
            DataRow row = (DataRow)Assert.Single(Query().ABPOS.Rows);
            Assert.Equal("000001", row["ABPAUFLFD"]);
            Assert.Equal("K1", row["VKPAUFKRS"]);
            Assert.Equal("华美服饰", row["KDKUNDNA"]);
            Assert.Equal("CA-1;府绸;BLUE", row["STDBATCHNO"]);
            Assert.Equal("幅宽150cm", row["FFINISH"]);
            Assert.Equal("染整厂", row["FPRODUCER"]);
            Assert.Equal("VW-000030-001", row["VWORDERNUM"]);
            Assert.Equal("浆纱厂", row["SPRODUCER"]);
            Assert.Equal("2500", row["SBEAMLENG"]);
            Assert.Equal("12", row["SBEAMNO"]);
            Assert.Equal("缸1", row["SIZEBATCHNO"]);
            Assert.Equal("20260118", row["SENDDATE"]);
            Assert.Equal("2490", row["BEAMALENG"]);
            Assert.Equal("2", row["ABEAMNO"]);
            Assert.Equal("WL001201", row["GLOOMNUM"]);
            Assert.Equal("一织厂", row["GPRODUCER"]);
            Assert.Equal("共1色纬纱，其中Y40S.01.白总需求100kg,已留位20kg,已发纱50kg,已消耗30kg.待料@30kg", row["GWEFTINFO"]);
            Assert.Equal("C40S;", row["REMARK"]);
        }

        [Fact]
        public void ReportWritesTheRowsToTheWorkbook()
        {
            INTEXDataSet setUI = Query();
            Dictionary<string, object> dicParamater = new Dictionary<string, object>
            {
                { "OracleDB", OracleDB }, { "proxy", proxy }, { "Company", "TEST" }, { "ExcelFile", "" }
            };
            // The expected file path below is relative to the current directory. The test
            // therefore switches to a temp folder, and the finally block restores the old
            // directory even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "AB55AV95Report");
            string current = Environment.CurrentDirectory;
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            try
            {
                AB55AV95Report m_Report = new AB55AV95Report(dicParamater);
                m_Report.dsSource = setUI;
                m_Report.exAgent = new AB55AV95Data(dicParamater).exAgent;
                // The name is taken just before the write, so it matches the sheet name made from
                // the clock; for example, a short time of 14:05 gives "1405".
                string sheetName = DateTime.Now.ToShortTimeString().Replace(":", "");
                m_Report.WriteExcelReport("EXCEL");

                // Month and day are appended without padding, so month 3 and day 5 end the name in
                // "35.xls", not "0305.xls".
                string file = Path.Combine(folder, "Planning", "织造", "WB" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + ".xls");
                using (FileStream stream = File.OpenRead(file))
                {
                    ISheet sheet = new HSSFWorkbook(stream).GetSheet(sheetName);
                    IRow line = sheet.GetRow(1);
                    for (int i = 0; i < m_Report.columns.Count; i++)
                    {
                        // Row index 1 must hold setUI's first row, with cell i holding the value
                        // of column m_Report.columns[i]. The values are compared as text, so both
                        // string and numeric cells pass.
                        Assert.Equal(Convert.ToString(setUI.ABPOS.Rows[0][m_Report.columns[i]]), line.GetCell(i).ToString());
                    }
                    // Besides the text checks, cell 3 must be a string cell and cell 7 a numeric
                    // cell.
                    Assert.Equal("华美服饰", line.GetCell(3).StringCellValue);
                    Assert.Equal(20260215, line.GetCell(7).NumericCellValue);
                }
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }

        [Fact]
        public void GetABPOSFindsOneOrderByItsExactNumber()
        {
            // The result is read straight from GetABPOS without a merge. This is why it can carry
            // WPRODUCER, which the ABPOS table in INTEXDataSet does not define, and why decimal
            // columns compare as decimal, such as 1200m.
            DataTable table = new AB55AV95Data(OracleDB, proxy).GetABPOS(NewCriteria("PR", "000001", "001")).Tables["ABPOS"];
            DataRow row = (DataRow)Assert.Single(table.Rows);
            Assert.Equal("W1001", row["ABPART"]);
            Assert.Equal(1200m, row["ABPSOLLMENGE1"]);
            Assert.Equal(52.5m, row["GWEFTDEN"]);
            Assert.Equal("一织厂", row["WPRODUCER"]);
            Assert.Equal("DI", row["WBAUFKRS"]);
        }

        [Fact]
        public void AB50BuildsDyeOrderProducersAndYarns()
        {
            INTEXDataSet setUI = new INTEXDataSet();
            AB50AV95Data55 data = new AB50AV95Data55(OracleDB, proxy);
            // The row is merged into the typed table before BuildABPOS, so that the columns it
            // fills, such as YARNUSAGE and GWARPYARNINFO, exist in it.
            setUI.Merge(data.GetABPOS(NewCriteria("YD", "", "")));
            DataRow row = (DataRow)Assert.Single(setUI.ABPOS.Rows);
            data.BuildABPOS(row);
            Assert.Equal("染纱厂", row["YPRODUCER"]);
            // Only the presence of both yarn parts is checked, not their order or separators.
            Assert.Contains("纬纱:500", (string)row["YARNUSAGE"]);
            Assert.Contains("经纱:300", (string)row["YARNUSAGE"]);
            Assert.Equal("一织厂", row["GPRODUCER"]);
            Assert.Equal("浆纱厂", row["SPRODUCER"]);
            Assert.Equal("共1原纱，其中C40S.01.藏青总需求500kg,已留位0kg,已发纱200kg,已消耗0kg.待料@300kg", row["GWARPYARNINFO"]);
        }

        [Fact]
        public void AB45LoadsAndBuildsWarpOrders()
        {
            INTEXDataSet setUI = new INTEXDataSet();
            AB45AV95Data55 data = new AB45AV95Data55(OracleDB, proxy);
            setUI.Merge(data.LoadABPOS(NewCriteria("VW", "", "")));
            DataRow row = (DataRow)Assert.Single(setUI.ABPOS.Rows);
            Assert.Equal("VW-30-1", row["VWORDERNUM"]);
            Assert.Equal("WP40-RAW-01", row["ARTICLE"]);
            Assert.Equal("浆纱厂", row["SPRODUCER"]);
            // JSACTDATE is not an ABPOS column, so Merge added it with whatever type the query
            // gave, and Convert.ToInt32 reads it either way.
            Assert.Equal(20260119, Convert.ToInt32(row["JSACTDATE"]));
            data.BuildABPOS(row);
            Assert.Equal("CA-1;府绸;BLUE", row["STDBATCHNO"]);
            Assert.Equal("一织厂", row["GPRODUCER"]);
            // ARTICLE was checked as loaded above; this checks that BuildABPOS has overwritten it.
            Assert.Equal("W1001-本白-01", row["ARTICLE"]);
            Assert.Equal("C40S;", row["REMARK"]);
        }
    }
}
