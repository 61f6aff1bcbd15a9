using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    public class AB50AV95Data55 : BaseFunction
    {
       public int ThreadCount;
        #region Constructors and Destructors

        public AB50AV95Data55()
        {
        }

        public AB50AV95Data55(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
        }
        public AB50AV95Data55(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {
        }

       
        #endregion
 
        #region Public Methods

        public DataSet GetABPOS(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet ret = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand commandGetDiePos = OracleDB.CreateCommand();
                string ABPAUFKRS = dwABPOS["ABPAUFKRS"].ToString();
                string ABPAUFLFD = dwABPOS["ABPAUFLFD"].ToString();
                string ABPAUFPOS = dwABPOS["ABPAUFPOS"].ToString();
                string ABPART = dwABPOS["ABPART"].ToString();
                commandGetDiePos.CommandText = "SELECT P.ABPAUFKRS,P.ABPAUFLFD,P.ABPAUFPOS,P.ABPART, P.ABPVAR, P.ABPFARBE, '#' AS GAART,'#' AS GAVAR,'#' AS GAFARBE,P.ABPSOLLMENGE1,P.ABPSOLLMENGE5," +
                               "  P.ABPSOLLMENGE8,P.ABPLIEFDAT,P.ABPSTARTDAT,B.GSAGARNNR AS HLTNUM,P.ABPERLKZ,P.ABPERLDAT FROM ABPOS P LEFT JOIN GSDAT B " +
                               " ON P.ABPMANDANT = B.GSMANDANT AND P.ABPART = B.GSART AND P.ABPVAR = B.GSVAR " +
                               " WHERE P.ABPMANDANT='00' AND ABPERLKZ=:ABPERLKZ" +
                               " AND ABPAUFKRS LIKE '%'||:ABPAUFKRS||'%' AND ABPAUFLFD LIKE '%'||:ABPAUFLFD||'%' AND ABPAUFPOS LIKE '%'||:ABPAUFPOS||'%'" +
                               " AND ABPART LIKE '%'||:ABPART||'%'  ORDER BY  1,2,3";

                commandGetDiePos.Parameters.Add("ABPERLKZ", OracleType.NVarChar).Value =dwABPOS["ABPERLKZ"].ToString();
                commandGetDiePos.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = ABPAUFKRS;
                commandGetDiePos.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = ABPAUFLFD;
                commandGetDiePos.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = ABPAUFPOS;
                commandGetDiePos.Parameters.Add("ABPART", OracleType.NVarChar).Value = ABPART;
                                
                ret = Connect2Proxy(commandGetDiePos);
                if (ret.Tables.Count > 0)
                {
                    tableTemp = ret.Tables[0];
                    tableTemp.TableName = "ABPOS";
                   
                   
                    Queue QuDivideBy100 = new Queue();
                    QuDivideBy100.Enqueue("ABPSOLLMENGE5");
                    DivideBy100(tableTemp, QuDivideBy100);
                    
                    foreach (DataRow quitem in tableTemp.Rows)
                    {
                       
                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(quitem["ABPFARBE"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        quitem["ABPFARBE"] = text;
                       
                    }
                    
                    ds.Merge(ret);

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return ds;
        }
        private DataSet GetYARNUSAGE(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet dsTemp = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand commandGetDiePos = OracleDB.CreateCommand();
                commandGetDiePos.CommandText = "SELECT DISTINCT P.ABPAUFKRS||P.ABPAUFLFD||P.ABPAUFPOS AS YUORDER,P.ABPAUFART AS YUORDERTYPE,ABARESMG AS MUQUANTITY,LSLIEFNA,LSNAME1 AS TPRODUCER " +
                                                " FROM ABAUFM M LEFT JOIN ABPOS P ON P.ABPAUFKRS=M.ABAVKAUFKRS AND P.ABPAUFLFD=M.ABAVKAUFLFD AND P.ABPAUFPOS=M.ABAVKAUFPOS" +
                                                " LEFT JOIN ABFOLGE F ON  P.ABPAUFKRS=ABFAUFKRS AND P.ABPAUFLFD= ABFAUFLFD AND P.ABPAUFPOS=F.ABFAUFPOS JOIN LIEFDAT L ON " +
                                                " F.ABFLIEFNR=L.LSLIEFNR AND F.ABFMANDANT =L.LSMANDANT " +
                                                " WHERE  M.ABAAPOS>'0001' AND P.ABPAUFART in('DI','PR','VW') " +
                                                "  AND M.ABAAUFKRS=:ABPAUFKRS AND M.ABAAUFLFD=:ABPAUFLFD AND M.ABAAUFPOS=:ABPAUFPOS";
                commandGetDiePos.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                commandGetDiePos.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                commandGetDiePos.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                dsTemp = Connect2Proxy(commandGetDiePos);
                if (dsTemp.Tables.Count > 0)
                {
                    tableTemp = dsTemp.Tables[0];
                    tableTemp.TableName = "ABFOLGE";
                    Queue QuDivideBy1000 = new Queue();
                    QuDivideBy1000.Enqueue("MUQUANTITY");
                    DivideBy1000(tableTemp, QuDivideBy1000);

                    String yarnusage = "";
                    String quantity = "";
                    String changshang = "";
                    String weisha = "";
                    String jingsha = "";
                    foreach (DataRow quitem in tableTemp.Rows)
                    {

                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(quitem["TPRODUCER"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        quitem["TPRODUCER"] = text;
                        yarnusage = quitem["YUORDERTYPE"].ToString().Trim();
                        if (yarnusage == "PR" || yarnusage == "DI")
                        {
                            quantity = quitem["MUQUANTITY"].ToString().Trim();
                            weisha += "纬纱:" + quantity + ";";
                            yarnusage = quitem["TPRODUCER"].ToString().Trim() + ";";
                            if (!changshang.Contains(yarnusage) && yarnusage != ";")
                            {
                                changshang += yarnusage;
                            }
                        }
                        if (yarnusage == "VW")
                        {
                            quantity = quitem["MUQUANTITY"].ToString().Trim();
                            weisha += "经纱:" + quantity + ";";
                            yarnusage = quitem["TPRODUCER"].ToString().Trim() + ";";
                            if (!jingsha.Contains(yarnusage) && yarnusage != ";")
                            {
                                jingsha += yarnusage;
                            }
                        }
                    }
                    weisha += "***";
                    weisha = weisha.Replace(";***", "");
                    weisha = weisha.Replace("***", "");
                    weisha = weisha.Replace(";", Environment.NewLine);
                    dwABPOS["YARNUSAGE"] = weisha;

                    jingsha += "***";
                    jingsha = jingsha.Replace(";***", "");
                    jingsha = jingsha.Replace("***", "");
                    jingsha = jingsha.Replace(";", Environment.NewLine);
                    dwABPOS["SPRODUCER"] = jingsha;

                    changshang += "***";
                    changshang = changshang.Replace(";***", "");
                    changshang = changshang.Replace("***", "");
                    changshang = changshang.Replace(";", Environment.NewLine);
                    dwABPOS["GPRODUCER"] = changshang;
                    Tracer.Verbose(ABPOS + " 纱线用途", weisha);
                    ds.Merge(dsTemp);

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return ds;
        }
        private DataSet GetMATYARNINFO(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet dsTemp = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand commandGetDiePos = OracleDB.CreateCommand();
                commandGetDiePos.CommandText = "SELECT GAART,GAVAR,GAFARBE,GAKG1,GAKG2,GAKG3,GAKG4,GAKG5,GAKG6,GAKG7 FROM ABPOS P LEFT JOIN GAAUF F ON" +
                                        " P.ABPAUFKRS=F.GAAUFKRS AND P.ABPAUFLFD=F.GAAUFLFD AND P.ABPAUFPOS=F.GAAUFPOS WHERE GAAUFKRS=:ABPAUFKRS AND " +
                                        " GAAUFLFD=:ABPAUFLFD AND GAAUFPOS=:ABPAUFPOS AND GASA = '713' ";
                commandGetDiePos.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                commandGetDiePos.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                commandGetDiePos.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                dsTemp = Connect2Proxy(commandGetDiePos);
                if (dsTemp.Tables.Count > 0)
                {
                    tableTemp = dsTemp.Tables[0];
                    tableTemp.TableName = "GAAUF";

                    Queue QuDivideBy100 = new Queue();
                    QuDivideBy100.Enqueue("GAKG1");
                    QuDivideBy100.Enqueue("GAKG3");
                    QuDivideBy100.Enqueue("GAKG5");
                    QuDivideBy100.Enqueue("GAKG6");
                    DivideBy100(tableTemp, QuDivideBy100);

                    int colorNum = 0;
                    String yarnusage = "";

                    String gawait = "";

                    decimal kg1, kg3, kg5, kg6;
                    kg1 = 0;
                    kg3 = 0;
                    kg5 = 0;
                    kg6 = 0;
                    foreach (DataRow quitem in tableTemp.Rows)
                    {
                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(quitem["GAFARBE"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        quitem["GAFARBE"] = text;
                        colorNum++;
                        yarnusage = quitem["GAKG1"].ToString().Trim();
                        kg1 = Convert.ToDecimal(yarnusage);
                        yarnusage = quitem["GAKG3"].ToString().Trim();
                        kg3 = Convert.ToDecimal(yarnusage);
                        yarnusage = quitem["GAKG5"].ToString().Trim();
                        kg5 = Convert.ToDecimal(yarnusage);
                        yarnusage = quitem["GAKG6"].ToString().Trim();
                        kg6 = Convert.ToDecimal(yarnusage);
                        if (kg1 > kg5)
                        {
                            yarnusage = "";
                            yarnusage = yarnusage + quitem["GAART"].ToString().Trim() + ".";
                            yarnusage = yarnusage + quitem["GAVAR"].ToString().Trim() + ".";
                            yarnusage += quitem["GAFARBE"].ToString().Trim();
                            yarnusage = yarnusage + "总需求" + kg1.ToString() + "kg,";
                            yarnusage = yarnusage + "已留位" + kg3.ToString() + "kg,";
                            yarnusage = yarnusage + "已发纱" + kg5.ToString() + "kg,";
                            yarnusage = yarnusage + "已消耗" + kg6.ToString() + "kg.";
                            if (kg1 - kg3 - kg5 > 0)
                            {
                                gawait = gawait + yarnusage + "待料@" + (kg1 - kg3 - kg5).ToString() + "kg;";
                            }
                            else
                            {
                                gawait = gawait + yarnusage + ";";
                            }
                        }
                    }
                    gawait += "***";
                    gawait = gawait.Replace(";***", "");
                    gawait = gawait.Replace("***", "");
                    if (gawait.Contains("待料"))
                    {
                        gawait = "共" + colorNum.ToString() + "原纱，其中" + gawait;
                    }
                    else
                    {
                        gawait = "共" + colorNum.ToString() + "原纱都已到位。";
                    }
                    dwABPOS["GWARPYARNINFO"] = gawait;

                    Tracer.Verbose(" 原料信息", gawait);
                    ds.Merge(dsTemp);

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return ds;
        }
        private DataSet GetABFOLGE(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet dsTemp = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand commandGetDiePos = OracleDB.CreateCommand();
                commandGetDiePos.CommandText = " SELECT DISTINCT LSLIEFNA,LSNAME1 FROM ABFOLGE F,LIEFDAT L " +
                                " WHERE ABFMANDANT='00'  AND  ABFAUFKRS=:ABFAUFKRS AND ABFAUFLFD=:ABFAUFLFD AND ABFAUFPOS=:ABFAUFPOS " +
                                " AND F.ABFLIEFNR=L.LSLIEFNR";
                commandGetDiePos.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                commandGetDiePos.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                commandGetDiePos.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                dsTemp = Connect2Proxy(commandGetDiePos);
                if (dsTemp.Tables.Count > 0)
                {
                    tableTemp = dsTemp.Tables[0];
                    tableTemp.TableName = "ABFOLGE";
                    String currencyType = "";
                    String currency = "";

                    foreach (DataRow quitem in tableTemp.Rows)
                    {

                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(quitem["LSNAME1"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        quitem["LSNAME1"] = text;
                        currencyType = text + ";";
                        if (!currency.Contains(currencyType) && currencyType != ";")
                        {
                            currency += currencyType;
                        }
                    }
                    currency += "***";
                    currency = currency.Replace(";***", "");
                    currency = currency.Replace("***", "");
                    currency = currency.Replace(";", Environment.NewLine);
                    dwABPOS["YPRODUCER"] = currency;
                    Tracer.Verbose(ABPOS + " 染纱厂", currency);
                    ds.Merge(dsTemp);

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return ds;
        }
        public override void BuildABPOS(DataRow dwABPOS)
        {

            DataRow dwABPOS_Clone = dwABPOS.Table.Clone().NewRow();
            try
            {


                dwABPOS_Clone.ItemArray = dwABPOS.ItemArray;


                ABPOS = dwABPOS_Clone["ABPAUFKRS"].ToString() + "."+dwABPOS_Clone["ABPAUFLFD"].ToString() + "." + dwABPOS_Clone["ABPAUFPOS"].ToString();
                ABPOS = ThreadCount+": "+ABPOS;
                GetABFOLGE(dwABPOS_Clone);
                GetYARNUSAGE(dwABPOS_Clone);

                GetMATYARNINFO(dwABPOS_Clone);
            }
            catch (Exception ex)
            {
                Tracer.Error(ABPOS + ex.StackTrace, ex);
            }
            finally
            {
                try
                {

                    dwABPOS.ItemArray = dwABPOS_Clone.ItemArray;
                    var strInfo = "查询进展:[" + ThreadID + "] 完成" + "<-FinishedJobs->/<-TotalJobs->";
                    EventDispatcher.Instance.RaiseStatus(strInfo);
                }
                catch (Exception ex)
                {
                    Tracer.Error(ABPOS + ex.StackTrace, ex);
                }
            }

        }


        #endregion
    }

}
