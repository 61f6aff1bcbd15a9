/*
 * Fills an order-position report row from Oracle data fetched through Connect2Proxy. GetABPOS
 * searches order positions by partial keys and returns them in a table named "ABPOS". BuildABPOS
 * fills one such row by copying it and running three lookups, each of which queries that position
 * and writes text columns into the copy: dye-house names, yarn usage with producers, and raw-yarn
 * status. It then copies the result back into the original row. Each query reinterprets one text
 * column as GB2312, and each method catches and logs its own exceptions, so one failed lookup does
 * not stop the others.
 */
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
       /// <summary>
       /// Put in front of the position key in ABPOS, so every log line from BuildABPOS and its
       /// helpers carries this number.
       /// </summary>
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

        /// <summary>
        /// Uses dwABPOS only as a filter holder: it reads the four key columns and ABPERLKZ, and
        /// returns the matching positions as a new DataSet with a table named "ABPOS", or an empty
        /// DataSet when the query yields no table or fails.
        /// </summary>
        public DataSet GetABPOS(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet ret = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                string ABPAUFKRS = dwABPOS["ABPAUFKRS"].ToString();
                string ABPAUFLFD = dwABPOS["ABPAUFLFD"].ToString();
                string ABPAUFPOS = dwABPOS["ABPAUFPOS"].ToString();
                string ABPART = dwABPOS["ABPART"].ToString();
                // The four keys match as substrings, ABPERLKZ must match exactly, and the client
                // is fixed to '00'. In Oracle an empty string is NULL and '%'||NULL||'%' gives
                // '%%', so an empty filter matches every non-null value. The '#' literals give the
                // result GAART, GAVAR and GAFARBE columns with a placeholder value.
                cmd.CommandText = "SELECT P.ABPAUFKRS,P.ABPAUFLFD,P.ABPAUFPOS,P.ABPART, P.ABPVAR, P.ABPFARBE, '#' AS GAART,'#' AS GAVAR,'#' AS GAFARBE,P.ABPSOLLMENGE1,P.ABPSOLLMENGE5," +
                               "  P.ABPSOLLMENGE8,P.ABPLIEFDAT,P.ABPSTARTDAT,B.GSAGARNNR AS HLTNUM,P.ABPERLKZ,P.ABPERLDAT FROM ABPOS P LEFT JOIN GSDAT B " +
                               " ON P.ABPMANDANT = B.GSMANDANT AND P.ABPART = B.GSART AND P.ABPVAR = B.GSVAR " +
                               " WHERE P.ABPMANDANT='00' AND ABPERLKZ=:ABPERLKZ" +
                               " AND ABPAUFKRS LIKE '%'||:ABPAUFKRS||'%' AND ABPAUFLFD LIKE '%'||:ABPAUFLFD||'%' AND ABPAUFPOS LIKE '%'||:ABPAUFPOS||'%'" +
                               " AND ABPART LIKE '%'||:ABPART||'%'  ORDER BY  1,2,3";

                cmd.Parameters.Add("ABPERLKZ", OracleType.NVarChar).Value =dwABPOS["ABPERLKZ"].ToString();
                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = ABPAUFKRS;
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = ABPAUFLFD;
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = ABPAUFPOS;
                cmd.Parameters.Add("ABPART", OracleType.NVarChar).Value = ABPART;
                                
                ret = Connect2Proxy(cmd);
                if (ret.Tables.Count > 0)
                {
                    tableTemp = ret.Tables[0];
                    tableTemp.TableName = "ABPOS";
                   
                   
                    // Only ABPSOLLMENGE5 is queued for DivideBy100. The other quantity columns are
                    // returned as the query gives them.
                    Queue QuDivideBy100 = new Queue();
                    QuDivideBy100.Enqueue("ABPSOLLMENGE5");
                    DivideBy100(tableTemp, QuDivideBy100);
                    
                    foreach (DataRow dwUI in tableTemp.Rows)
                    {
                       
                        // Turns the text back into the bytes it was read as (one byte per char
                        // under ISO-8859-1) and decodes those bytes as GB2312. Characters stored
                        // as GB2312 but read as Latin-1 therefore come out correctly.
                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI["ABPFARBE"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        dwUI["ABPFARBE"] = text;
                       
                    }
                    
                    // The merge runs after the rows are changed, so callers get the converted
                    // values and the "ABPOS" table name.
                    ds.Merge(ret);

                }
            }
            catch (Exception ex)
            {
                // Only the stack trace and exception are logged. Whatever ds holds at that point,
                // usually empty, is still returned.
                Tracer.Error(ex.StackTrace, ex);

            }

            return ds;
        }
        /// <summary>
        /// Writes YARNUSAGE, SPRODUCER and GPRODUCER into dwABPOS, which must already have those
        /// columns. The key is matched against ABAUFM's ABAAUF* columns, and the query returns the
        /// linked positions of type DI, PR or VW with their quantity and supplier name.
        /// </summary>
        private DataSet GetYARNUSAGE(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet dsTemp = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                // The inner JOIN on LIEFDAT drops rows whose ABFOLGE entry has no supplier.
                // DISTINCT keeps identical order/type/quantity/supplier rows from being counted
                // twice.
                cmd.CommandText = "SELECT DISTINCT P.ABPAUFKRS||P.ABPAUFLFD||P.ABPAUFPOS AS YUORDER,P.ABPAUFART AS YUORDERTYPE,ABARESMG AS MUQUANTITY,LSLIEFNA,LSNAME1 AS TPRODUCER " +
                                                " FROM ABAUFM M LEFT JOIN ABPOS P ON P.ABPAUFKRS=M.ABAVKAUFKRS AND P.ABPAUFLFD=M.ABAVKAUFLFD AND P.ABPAUFPOS=M.ABAVKAUFPOS" +
                                                " LEFT JOIN ABFOLGE F ON  P.ABPAUFKRS=ABFAUFKRS AND P.ABPAUFLFD= ABFAUFLFD AND P.ABPAUFPOS=F.ABFAUFPOS JOIN LIEFDAT L ON " +
                                                " F.ABFLIEFNR=L.LSLIEFNR AND F.ABFMANDANT =L.LSMANDANT " +
                                                " WHERE  M.ABAAPOS>'0001' AND P.ABPAUFART in('DI','PR','VW') " +
                                                "  AND M.ABAAUFKRS=:ABPAUFKRS AND M.ABAAUFLFD=:ABPAUFLFD AND M.ABAAUFPOS=:ABPAUFPOS";
                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                dsTemp = Connect2Proxy(cmd);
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
                    String usages = "";
                    String jingsha = "";
                    foreach (DataRow dwUI in tableTemp.Rows)
                    {

                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI["TPRODUCER"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        dwUI["TPRODUCER"] = text;
                        // Rows of type PR or DI are labelled "纬纱" and their producers collect in
                        // changshang (later GPRODUCER). Rows of type VW are labelled "经纱" and
                        // their producers collect in jingsha (later SPRODUCER). Every quantity
                        // goes into usages in row order.
                        yarnusage = dwUI["YUORDERTYPE"].ToString().Trim();
                        if (yarnusage == "PR" || yarnusage == "DI")
                        {
                            quantity = dwUI["MUQUANTITY"].ToString().Trim();
                            usages += "纬纱:" + quantity + ";";
                            yarnusage = dwUI["TPRODUCER"].ToString().Trim() + ";";
                            // Producers are stored with a trailing ";", so Contains skips a name
                            // already listed. An empty name, which would be just ";", is not
                            // added.
                            if (!changshang.Contains(yarnusage) && yarnusage != ";")
                            {
                                changshang += yarnusage;
                            }
                        }
                        if (yarnusage == "VW")
                        {
                            quantity = dwUI["MUQUANTITY"].ToString().Trim();
                            usages += "经纱:" + quantity + ";";
                            yarnusage = dwUI["TPRODUCER"].ToString().Trim() + ";";
                            if (!jingsha.Contains(yarnusage) && yarnusage != ";")
                            {
                                jingsha += yarnusage;
                            }
                        }
                    }
                    // Removes the final separator: "a;b;" becomes "a;b;***", then "a;b", and after
                    // the newline replacement "a" and "b" sit on separate lines. An empty string
                    // becomes "***" and then "" again.
                    usages += "***";
                    usages = usages.Replace(";***", "");
                    usages = usages.Replace("***", "");
                    usages = usages.Replace(";", Environment.NewLine);
                    dwABPOS["YARNUSAGE"] = usages;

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
                    Tracer.Verbose(ABPOS + " 纱线用途", usages);
                    ds.Merge(dsTemp);

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return ds;
        }
        /// <summary>
        /// Writes GWARPYARNINFO into dwABPOS. It reads the position's GAAUF rows with GASA '713'
        /// and queues GAKG1, GAKG3, GAKG5 and GAKG6 for DivideBy100 before comparing them.
        /// </summary>
        private DataSet GetMATYARNINFO(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet dsTemp = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                cmd.CommandText = "SELECT GAART,GAVAR,GAFARBE,GAKG1,GAKG2,GAKG3,GAKG4,GAKG5,GAKG6,GAKG7 FROM ABPOS P LEFT JOIN GAAUF F ON" +
                                        " P.ABPAUFKRS=F.GAAUFKRS AND P.ABPAUFLFD=F.GAAUFLFD AND P.ABPAUFPOS=F.GAAUFPOS WHERE GAAUFKRS=:ABPAUFKRS AND " +
                                        " GAAUFLFD=:ABPAUFLFD AND GAAUFPOS=:ABPAUFPOS AND GASA = '713' ";
                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                dsTemp = Connect2Proxy(cmd);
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

                    // colorNum counts every returned row, including rows that are not described
                    // because their GAKG1 does not exceed GAKG5.
                    int colorNum = 0;
                    String yarnInfo = "";

                    String gawait = "";

                    decimal kg1, kg3, kg5, kg6;
                    kg1 = 0;
                    kg3 = 0;
                    kg5 = 0;
                    kg6 = 0;
                    foreach (DataRow dwUI in tableTemp.Rows)
                    {
                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI["GAFARBE"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        dwUI["GAFARBE"] = text;
                        colorNum++;
                        yarnInfo = dwUI["GAKG1"].ToString().Trim();
                        // Convert.ToDecimal throws on an empty or non-numeric value. The catch
                        // below then logs it, and GWARPYARNINFO is left as it was.
                        kg1 = Convert.ToDecimal(yarnInfo);
                        yarnInfo = dwUI["GAKG3"].ToString().Trim();
                        kg3 = Convert.ToDecimal(yarnInfo);
                        yarnInfo = dwUI["GAKG5"].ToString().Trim();
                        kg5 = Convert.ToDecimal(yarnInfo);
                        yarnInfo = dwUI["GAKG6"].ToString().Trim();
                        kg6 = Convert.ToDecimal(yarnInfo);
                        // Only yarns whose GAKG1 is larger than GAKG5 are described, with article,
                        // variant, colour and the four quantities.
                        if (kg1 > kg5)
                        {
                            yarnInfo = "";
                            yarnInfo = yarnInfo + dwUI["GAART"].ToString().Trim() + ".";
                            yarnInfo = yarnInfo + dwUI["GAVAR"].ToString().Trim() + ".";
                            yarnInfo += dwUI["GAFARBE"].ToString().Trim();
                            yarnInfo = yarnInfo + "总需求" + kg1.ToString() + "kg,";
                            yarnInfo = yarnInfo + "已留位" + kg3.ToString() + "kg,";
                            yarnInfo = yarnInfo + "已发纱" + kg5.ToString() + "kg,";
                            yarnInfo = yarnInfo + "已消耗" + kg6.ToString() + "kg.";
                            // The shortfall is GAKG1 minus GAKG3 minus GAKG5. For example, 100 -
                            // 30 - 50 = 20 adds "待料@20kg". When the result is zero or negative,
                            // the entry ends without a shortfall.
                            if (kg1 - kg3 - kg5 > 0)
                            {
                                gawait = gawait + yarnInfo + "待料@" + (kg1 - kg3 - kg5).ToString() + "kg;";
                            }
                            else
                            {
                                gawait = gawait + yarnInfo + ";";
                            }
                        }
                    }
                    // Removes the trailing ";" as in the other lookups. Here the inner ";"
                    // separators stay, because no newline replacement follows.
                    gawait += "***";
                    gawait = gawait.Replace(";***", "");
                    gawait = gawait.Replace("***", "");
                    // The text is prefixed with the total row count only if at least one yarn has
                    // a shortfall. Otherwise the whole value is replaced by the "all in place"
                    // message with that count, even if some yarns were described.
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
        /// <summary>
        /// Writes YPRODUCER into dwABPOS: the distinct supplier names linked to the position
        /// through ABFOLGE.
        /// </summary>
        private DataSet GetABFOLGE(DataRow dwABPOS)
        {
            DataSet ds = new DataSet();
            DataSet dsTemp = new DataSet();
            DataTable tableTemp = null;
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                // The result includes LSNAME1 with its GB2312 fix-up, so the loop below can
                // collect names.
                cmd.CommandText = " SELECT DISTINCT LSLIEFNA,LSNAME1 FROM ABFOLGE F,LIEFDAT L " +
                                " WHERE ABFMANDANT='00'  AND  ABFAUFKRS=:ABFAUFKRS AND ABFAUFLFD=:ABFAUFLFD AND ABFAUFPOS=:ABFAUFPOS " +
                                " AND F.ABFLIEFNR=L.LSLIEFNR";
                cmd.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                dsTemp = Connect2Proxy(cmd);
                if (dsTemp.Tables.Count > 0)
                {
                    tableTemp = dsTemp.Tables[0];
                    tableTemp.TableName = "ABFOLGE";
                    String producer = "";
                    String producers = "";

                    foreach (DataRow dwUI in tableTemp.Rows)
                    {

                        var gb2312encodingBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI["LSNAME1"].ToString().Trim());
                        var text = Encoding.GetEncoding("gb2312").GetString(gb2312encodingBytes);
                        dwUI["LSNAME1"] = text;
                        producer = text + ";";
                        // Like the producer lists in GetYARNUSAGE, a name is added only once and
                        // empty names are skipped. Distinct rows can still share a converted name.
                        if (!producers.Contains(producer) && producer != ";")
                        {
                            producers += producer;
                        }
                    }
                    // Strips the trailing separator and puts one supplier per line. A query with
                    // no rows writes an empty string.
                    producers += "***";
                    producers = producers.Replace(";***", "");
                    producers = producers.Replace("***", "");
                    producers = producers.Replace(";", Environment.NewLine);
                    dwABPOS["YPRODUCER"] = producers;
                    Tracer.Verbose(ABPOS + " 染纱厂", producers);
                    ds.Merge(dsTemp);

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }

            return ds;
        }
        /// <summary>
        /// Works on a detached copy with the same columns, so the helpers write their text fields
        /// into the copy. The finally block copies the values back even when a step failed, keeping
        /// whatever the earlier steps wrote.
        /// </summary>
        public override void BuildABPOS(DataRow dwABPOS)
        {

            // Clone copies only the schema, so NewRow gives an empty row with matching columns.
            // Assigning ItemArray then copies the values.
            DataRow dwABPOS_Clone = dwABPOS.Table.Clone().NewRow();
            try
            {


                dwABPOS_Clone.ItemArray = dwABPOS.ItemArray;


                // Builds the log prefix from ThreadCount and the dotted key, for example "3:
                // KRS.LFD.POS". The helpers read ABPOS in their own log messages, so this must run
                // before them.
                ABPOS = dwABPOS_Clone["ABPAUFKRS"].ToString() + "."+dwABPOS_Clone["ABPAUFLFD"].ToString() + "." + dwABPOS_Clone["ABPAUFPOS"].ToString();
                ABPOS = ThreadCount+": "+ABPOS;
                // The three lookups write separate columns. Their returned DataSets are not used
                // here, and each catches its own errors, so one failing does not skip the next.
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

                    // Writes the copy's values back into the caller's row, which puts the lookup
                    // results into the table that owns dwABPOS.
                    dwABPOS.ItemArray = dwABPOS_Clone.ItemArray;
                    // The message carries ThreadID and the literal tokens "<-FinishedJobs->" and
                    // "<-TotalJobs->" to RaiseStatus.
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
