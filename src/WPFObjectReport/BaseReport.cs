/*
 * A base for the report classes, holding the column list, the source DataSet and the ExcelAgent
 * that FillInData writes through.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    public class BaseReport
    {
        public List<string> columns = new List<string>();
        public DataSet dsSource;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        // 按列顺序写入数据，行列号从 1 起，与 Excel 一致
        public void FillInData(List<string> columns, DataTable dtSource, int iStartRow, int iStartColumn)
        {
            // Each source row fills one sheet row, with the columns laid out rightwards in list
            // order. For example, a start of (5,2) with columns A,B writes the first row to
            // (5,2),(5,3) and the second to (6,2),(6,3). exAgent must already hold a sheet.
            int iRow = iStartRow;
            foreach (DataRow dwSource in dtSource.Rows)
            {
                int iColumn = iStartColumn;
                foreach (string sColumn in columns)
                {
                    exAgent.SetCellValue(iRow, iColumn, dwSource[sColumn]);
                    iColumn++;
                }
                iRow++;
            }
        }
    }
}
