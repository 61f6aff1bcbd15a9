// Stand-in for the INTEX report shell's typed data set INTEXDataSet: the one table ABPOS,
// with the columns that WPFExcelReport reads and writes on a weaving order row.
using System;
using System.Data;

namespace ReflectionStudio.Core.Database
{
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            DataSetName = "INTEXDataSet";
            Tables.Add(new ABPOSDataTable());
        }

        public ABPOSDataTable ABPOS
        {
            get { return (ABPOSDataTable)Tables["ABPOS"]; }
        }

        public class ABPOSDataTable : TypedTableBase<ABPOSRow>
        {
            // The report server returns these as NUMBER; all other columns are text.
            static readonly string[] decimalColumns = { "ABPSOLLMENGE1", "ABPLIEFDAT", "GWEFTDEN", "WFAENDDATE" };

            const string columnNames = "ABPAUFKRS ABPAUFLFD ABPAUFPOS ABPART ABPVAR ABPFARBE ABPAUFART ABPERLKZ ABPZUGET"
                + " ABPLIEFDAT ABPSOLLMENGE1 LSNAME1 WBAUFKRS WBAUFLFD WBAUFPOS GREEDNO GWEFTDEN WEFTYARNSTATUS ABARESQTY"
                + " ABEAMNO ARTICLE BEAMALENG BMBEM FFINISH FPRODUCER GLOOMNUM GPRODUCER GSTARTDATE GWARPYARNINFO GWEFTINFO"
                + " JSAENDDATE JSPENDDATE JSPLANDATE KDKUNDNA REMARK SBEAMDATE SBEAMLENG SBEAMNO SENDDATE SIZEBATCHNO"
                + " SPRODUCER STDBATCHNO VKPAUFKRS VKPAUFLFD VKPAUFPOS VKPMENGE1 VKPNEUDAT VKPPOSTYP VKPWUTERM VWAENDDATE"
                + " VWFARBE VWORDERNUM VWPENDDATE VWPSTARTDATE WFAENDDATE YARNUSAGE YDAENDDATE YDPENDDATE YPRODUCER";

            public ABPOSDataTable()
            {
                TableName = "ABPOS";
                foreach (string name in columnNames.Split(' '))
                {
                    Columns.Add(name, Array.IndexOf(decimalColumns, name) < 0 ? typeof(string) : typeof(decimal));
                }
                Columns["WFAENDDATE"].DefaultValue = 0m;
            }

            protected override DataTable CreateInstance()
            {
                return new ABPOSDataTable();
            }

            protected override Type GetRowType()
            {
                return typeof(ABPOSRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ABPOSRow(builder);
            }
        }

        public class ABPOSRow : DataRow
        {
            internal ABPOSRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }
    }
}
