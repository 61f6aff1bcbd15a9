/*
 * Writes .xls reports through NPOI. Open loads a template or starts an empty workbook, and
 * CreateNewSheet adds the sheet that SetCellValue writes to and records the default save path.
 * Save writes the workbook and Close drops it, so the calls must come in that order.
 */
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace WPFExcelReport
{
    // 报表的 Excel 代理：以 NPOI 写 .xls 工作簿
    public class ExcelAgent
    {
        public string Company;
        public string strExcelFile;

        /// <summary>
        /// These stay null until Open and CreateNewSheet run, and are null again after Close.
        /// </summary>
        IWorkbook workbook;
        ISheet sheet;
        string docPath;

        // 打开模板；模板不在时新建空工作簿
        public void Open(string path)
        {
            path = LocalPath(path);
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    workbook = new HSSFWorkbook(stream);
                }
            }
            else
            {
                workbook = new HSSFWorkbook();
            }
        }

        public void CreateNewSheet(string DocPath, string MenuCode, string DocName, string p1, string p2)
        {
            docPath = LocalPath(DocPath);
            sheet = workbook.CreateSheet(DocName);
        }

        public void SetCellValue(int iRow, int iColumn, object value)
        {
            // Converts 1-based positions to NPOI's 0-based ones. Existing template rows and cells
            // are reused, not replaced.
            IRow row = sheet.GetRow(iRow - 1) ?? sheet.CreateRow(iRow - 1);
            ICell cell = row.GetCell(iColumn - 1) ?? row.CreateCell(iColumn - 1);
            // Only these three types are written as numbers. Long, DateTime and DBNull go through
            // Convert.ToString, and DBNull becomes empty text.
            if (value is decimal || value is double || value is int)
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
            else
            {
                cell.SetCellValue(Convert.ToString(value));
            }
        }

        public void Save(string path)
        {
            // An empty path saves to the path from CreateNewSheet. The target's folder is created
            // first if missing.
            string target = path.Length > 0 ? LocalPath(path) : docPath;
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (FileStream stream = File.Create(target))
            {
                workbook.Write(stream);
            }
        }

        public void Close()
        {
            workbook.Close();
            workbook = null;
            sheet = null;
        }

        // 报表文件以 '\' 写路径；相对路径取自当前目录
        static string LocalPath(string path)
        {
            // On Windows the replace changes nothing.
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
