/*
 * Builds an Excel planning report from the ABPOS table of the inherited data set. The constructor
 * reads the company and file settings and lists the ABPOS columns to export. WriteExcelReport
 * opens a fixed template, creates a sheet named by date and time, fills it with that column list,
 * then saves and closes.
 */
using System;
using System.Collections.Generic;

namespace WPFExcelReport
{
  public class AB55AV95Report : BaseReport
  {
    string strCompany;
    string strExcelFile;

    public AB55AV95Report()
    {

    }

    /// <summary>
    /// Both "Company" and "ExcelFile" keys must be present, because the dictionary indexer throws
    /// KeyNotFoundException on a missing key.
    /// </summary>
    public AB55AV95Report(Dictionary<string, object> dicParamater)
      : base(dicParamater)
    {
      strCompany = dicParamater["Company"].ToString().Trim();
      strExcelFile = dicParamater["ExcelFile"].ToString().Trim();

      // The order of these names sets the column order that FillInData writes in WriteExcelReport.
      columns.Add("VKPAUFKRS");
      columns.Add("VKPAUFLFD");
      columns.Add("VKPAUFPOS");
      columns.Add("KDKUNDNA"); //客户简称
      columns.Add("VKPMENGE1");
      columns.Add("STDBATCHNO"); //标准批号
      columns.Add("VKPWUTERM");
      columns.Add("ABPLIEFDAT");
      columns.Add("WBAUFKRS");
      columns.Add("WBAUFLFD");
      columns.Add("WBAUFPOS");
      columns.Add("GREEDNO" );    //穿法号
      columns.Add("GWEFTDEN");    //纬密      
      columns.Add("SPRODUCER");
      columns.Add("GPRODUCER");//工艺员    
      columns.Add("SBEAMNO"); //整经号
      columns.Add("SBEAMLENG"); 
      columns.Add("FFINISH" ); //成品幅宽
      columns.Add("GLOOMNUM"); 
      columns.Add("GSTARTDATE"); //整经日期
      columns.Add("SENDDATE");//发货日期
      columns.Add("SIZEBATCHNO"); 
      columns.Add("ABPART"); 
      columns.Add("ABPVAR");
      columns.Add("ABPFARBE");//浆料名称  
      columns.Add("ABPAUFKRS");
      columns.Add("ABPAUFLFD");
      columns.Add("ABPAUFPOS");
      columns.Add("REMARK");
      columns.Add("GWEFTINFO"); 
    }

    public void WriteExcelReport(string fileType)
    {
      string DocPath = "";
      string DocName = "";
      string MenuCode = "AB55AV95";

      // This overwrites the constructor's ExcelFile value, so the fixed template path is always
      // opened.
      strExcelFile = @"ZENVAREL\ZENVARELPlanningReport.xls";
      string filePath = @"C:\intex.w\Report\" + strExcelFile;

      exAgent.Open(filePath);
      exAgent.Company = strCompany;
      exAgent.strExcelFile = strExcelFile;

      // Month and day are appended without zero padding.
      String sToday = System.DateTime.Now.Year.ToString() +
          System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString();

      DocPath = @"Planning\织造\WB" + sToday + ".xls";
      // Colons are stripped from the short time, so 14:30 becomes "1430".
      DocName = System.DateTime.Now.ToShortTimeString().Replace(":", "");

      exAgent.CreateNewSheet(DocPath, MenuCode, DocName, "", "");

      // Writes the ABPOS rows using the column list built in the constructor.
      FillInData(columns, dsSource.Tables["ABPOS"], 2, 1);

      if (exAgent != null)
      {
        exAgent.Save("");
        exAgent.Close();
      }
    }

  }
}
