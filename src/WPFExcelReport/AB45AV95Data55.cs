/*
 * Builds report rows for order positions whose ABPAUFART is 'VW', reading Oracle tables through
 * the base class's Connect2Proxy. LoadABPOS finds the matching positions, re-decodes their Chinese
 * text columns from ISO-8859-1 bytes to GB2312, builds display keys and, for each row, looks up
 * the actual delivery date. BuildABPOS then fills in one row at a time on a detached copy: sales
 * data, greige fabric and producer names, and the material list. It writes the copy back and
 * raises a status event. Every query method catches its own exceptions, logs them with
 * Tracer.Error and returns whatever it has built so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Text;
using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// Holds per-instance state: BuildABPOS writes the ABPOS label and GetGFABRICEINFOByDI reads it
    /// for tracing. Concurrent BuildABPOS calls on one instance would therefore mix their labels.
    /// </summary>
    public class AB45AV95Data55 : BaseFunction
    {
        /// <summary>
        /// Number put in front of the ABPOS trace label; this class reads it nowhere else.
        /// </summary>
        public int    ThreadCount;
        /// <summary>
        /// Set only by the four-argument constructor; nothing in this class reads it.
        /// </summary>
        public INTEXDataSet setUI;

        /// <summary>
        /// Trace label of the form "ThreadCount: KRS.LFD.POS", built in BuildABPOS; it stays empty
        /// until BuildABPOS has run.
        /// </summary>
        private string ABPOS = "";

        public AB45AV95Data55()
        {
        }

        public AB45AV95Data55(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
        }

        public AB45AV95Data55(OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {
        }

        public AB45AV95Data55(OracleConnection _OracleDB, IntexReptServBLClient _proxy, INTEXDataSet _setUI)
            : base(_OracleDB, _proxy, "        ")
        {
            setUI = _setUI;
        }

        /// <summary>
        /// Runs the position search using the filter values in dwABPOS and returns a DataSet with
        /// one table named ABPOS, or an empty DataSet if anything fails.
        /// </summary>
        public DataSet LoadABPOS(DataRow dwABPOS)
        {
            DataSet setTemp = new DataSet();
            DataSet setABPOS = new DataSet();
            DataTable tableABPOS = null;

            try
            {
                // The four key values are used as substring filters: each is wrapped in '%' on
                // both sides in the SQL, so an empty value leaves only '%%' and does not narrow
                // that column.
                string ABPAUFKRS = dwABPOS["ABPAUFKRS"].ToString();
                string ABPAUFLFD = dwABPOS["ABPAUFLFD"].ToString();
                //ABPAUFPOS ABPART的查询条件
                string ABPAUFPOS = dwABPOS["ABPAUFPOS"].ToString();
                string ABPART = dwABPOS["ABPART"].ToString();

                string LSNAME1 = dwABPOS["LSNAME1"].ToString().Trim();

                //查询序时卡
                OracleCommand cmd = OracleDB.CreateCommand();
                // Inner joins to ABFOLGE, LIEFDAT and BSFARB drop positions that have no matching
                // step, supplier or colour row. VWORDERNUM, ARTICLE and JSACTDATE are selected as
                // placeholders so the columns exist for the loop below and for GetABFOLGE to
                // overwrite.
                cmd.CommandText = "SELECT A.ABPAUFKRS,A.ABPAUFLFD,A.ABPAUFPOS,A.ABPART,A.ABPVAR,A.ABPFARBE,  A.ABPAUFLFD AS VWORDERNUM,A.ABPART AS ARTICLE,A.ABPSOLLMENGE1,  A.ABPSOLLMENGE8,A.ABPWVDAT,A.ABPLIEFDAT, A.ABPSTARTDAT,A.ABPERLKZ,  A.ABPERLDAT, A.ABPLIEFNR, C.LSNAME1 AS SPRODUCER,D.BSFBEZ,0 AS JSACTDATE  FROM ABPOS A,ABFOLGE B,LIEFDAT C,BSFARB D  WHERE A.ABPMANDANT = B.ABFMANDANT  AND A.ABPAUFKRS = B.ABFAUFKRS AND A.ABPAUFLFD = B.ABFAUFLFD  AND A.ABPAUFPOS = B.ABFAUFPOS AND B.ABFMANDANT = C.LSMANDANT  AND B.ABFLIEFNR = C.LSLIEFNR AND A.ABPMANDANT = D.BSFMANDANT  AND A.ABPART = D.BSFKART AND TRIM(ABPVAR) = D.BSFKVAR AND A.ABPFARBE = D.BSFKFARBE  AND B.ABFMANUELKZ = 'N' AND TRIM(B.ABFAGANG) = 'SZ'  AND A.ABPMANDANT = '00'AND A.ABPAUFART = 'VW'  AND A.ABPAUFKRS LIKE '%' || :ABPAUFKRS || '%' AND A.ABPAUFLFD LIKE '%' || :ABPAUFLFD || '%' AND A.ABPAUFPOS LIKE '%' || :ABPAUFPOS || '%' AND A.ABPART LIKE '%' || :ABPART || '%'  AND A.ABPERLKZ = :ABPERLKZ  ORDER BY  SPRODUCER,ABPAUFKRS,ABPAUFLFD,ABPAUFPOS";
                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = ABPAUFKRS;
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = ABPAUFLFD;
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = ABPAUFPOS;
                cmd.Parameters.Add("ABPART", OracleType.NVarChar).Value = ABPART;
                // Unlike the other filters, ABPERLKZ must match exactly.
                cmd.Parameters.Add("ABPERLKZ", OracleType.NVarChar).Value = dwABPOS["ABPERLKZ"].ToString();

                // Connect2Proxy returns the result as a DataSet; only its first table is used.
                setABPOS = base.Connect2Proxy(cmd);

                if (setABPOS.Tables.Count > 0)
                {
                    tableABPOS = setABPOS.Tables[0];
                    // Renamed so that the merge into setTemp places the rows under the ABPOS table
                    // name.
                    tableABPOS.TableName = "ABPOS";

                    Queue fieldNames = new Queue();
                    fieldNames.Enqueue("ABPSOLLMENGE1");
                    fieldNames.Enqueue("ABPSOLLMENGE8");
                    // The two quantity columns are scaled by the base DivideBy100 helper before
                    // any row is touched.
                    base.DivideBy100(tableABPOS, fieldNames);

                    string fieldName = "";
                    byte[] aryByte;
                    string retString;
                    foreach (DataRow dwTEMP in tableABPOS.Rows)
                    {
                        fieldName = "ABPFARBE";
                        // The driver returns the GB2312 bytes as ISO-8859-1 characters. Turning
                        // them back into bytes one-to-one and decoding those bytes as GB2312
                        // restores readable Chinese text. The same step is repeated for SPRODUCER
                        // and BSFBEZ.
                        aryByte = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTEMP[fieldName].ToString().Trim());
                        retString = Encoding.GetEncoding("gb2312").GetString(aryByte);
                        dwTEMP[fieldName] = retString;

                        //供应商的截取
                        fieldName = "SPRODUCER";
                        aryByte = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTEMP[fieldName].ToString().Trim());
                        retString = Encoding.GetEncoding("gb2312").GetString(aryByte);
                        dwTEMP[fieldName] = retString;

                        fieldName = "BSFBEZ";
                        aryByte = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTEMP[fieldName].ToString().Trim());
                        retString = Encoding.GetEncoding("gb2312").GetString(aryByte);
                        dwTEMP[fieldName] = retString;

                        //连接，科室，工单，工单位置
                        dwTEMP["VWORDERNUM"] =
                            dwTEMP["ABPAUFKRS"].ToString() + "-"
                            + Convert.ToInt16(dwTEMP["ABPAUFLFD"].ToString()) + "-"
                            + Convert.ToInt16(dwTEMP["ABPAUFPOS"].ToString());
                        // The article key is "ART-COLOUR-VARIANT". It uses ABPFARBE after its
                        // re-decoding above, so the colour appears as Chinese text.
                        dwTEMP["ARTICLE"] =
                            dwTEMP["ABPART"].ToString().Trim() + "-"
                            + dwTEMP["ABPFARBE"].ToString().Trim() + "-"
                            + dwTEMP["ABPVAR"].ToString().Trim();

                        // Runs one extra query per row to fill JSACTDATE and possibly clear
                        // ABPLIEFDAT on that row.
                        GetABFOLGE(dwTEMP); //获取实绩交货日期
                    }

                    // The merge happens only after every row has been processed, so an exception
                    // in any row returns an empty DataSet.
                    setTemp.Merge(setABPOS);
                }
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            return setTemp;
        }


        /// <summary>
        /// Walks from this position up three levels of ABAUFM parent links to the sales order line
        /// in VKPOS. It copies that line's VKPNEUDAT and a "customer article;description;colour"
        /// string into dwABPOS.
        /// </summary>
        public DataSet GetVKPOS(DataRow dwABPOS)
        {
            DataSet setTemp = new DataSet();
            DataSet setVKPOS = new DataSet();
            DataTable tableVKPOS = null;

            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                cmd.CommandText = " SELECT DISTINCT VKPNEUDAT,TRIM(VKPKDARTNR) ||';'|| TRIM(VKPKDBEZ) ||';'|| TRIM(VKPKDFARBNR) AS STDBATCHNO " +
                                  " FROM VKPOS A,ABAUFM B,ABAUFM C,ABAUFM D " +
                                  " WHERE A.VKPMANDANT = B.ABAMANDANT AND A.VKPSA <> 'AJ' " +
                                  " AND A.VKPAUFKRS = B.ABAVKAUFKRS AND A.VKPAUFLFD = B.ABAVKAUFLFD " +
                                  " AND A.VKPAUFPOS = B.ABAVKAUFPOS AND B.ABAMANDANT = C.ABAMANDANT " +
                                  " AND B.ABAAUFKRS = C.ABAVKAUFKRS AND B.ABAAUFLFD = C.ABAVKAUFLFD " +
                                  " AND B.ABAAUFPOS = C.ABAVKAUFPOS AND C.ABAMANDANT = D.ABAMANDANT " +
                                  " AND C.ABAAUFKRS = D.ABAVKAUFKRS AND C.ABAAUFLFD = D.ABAVKAUFLFD " +
                                  " AND C.ABAAUFPOS = D.ABAVKAUFPOS AND D.ABAAUFKRS = :ABFAUFKRS " +
                                  " AND D.ABAAUFLFD = :ABFAUFLFD " +
                                  " AND D.ABAAUFPOS = :ABFAUFPOS ";

                // The parameters are named ABF* but are bound to the ABP* key columns of the
                // passed row.
                cmd.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                setVKPOS = base.Connect2Proxy(cmd);

                if (setVKPOS.Tables.Count > 0)
                {
                    tableVKPOS = setVKPOS.Tables[0];
                    tableVKPOS.TableName = "ABFOLGE";

                    //截取中文乱码
                    string fieldName = "";
                    byte[] aryByte;
                    string retString;
                    string NEUDAT = "";
                    string BATCHNO = "";
                    // Every row overwrites NEUDAT and BATCHNO, so when DISTINCT still returns
                    // several rows, the last one wins.
                    foreach (DataRow dwTEMP in tableVKPOS.Rows)
                    {
                        fieldName = "STDBATCHNO";
                        aryByte = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTEMP[fieldName].ToString().Trim());
                        retString = Encoding.GetEncoding("gb2312").GetString(aryByte);
                        dwTEMP[fieldName] = retString;

                        NEUDAT = dwTEMP["VKPNEUDAT"].ToString().Trim();
                        BATCHNO = dwTEMP["STDBATCHNO"].ToString().Trim();
                    }
                    // With an empty result, both columns receive empty strings.
                    dwABPOS["VKPNEUDAT"] = NEUDAT;
                    dwABPOS["STDBATCHNO"] = BATCHNO;
                }
                setTemp.Merge(setVKPOS);
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            return setTemp;
        }


        //功能：坯布信息
        private DataSet GetGFABRICEINFOByDI(DataRow dwABPOS)
        {
            DataSet setTemp = new DataSet();
            DataSet setFABRICEINFO = new DataSet();
            DataTable tableFABRICEINFO = null;

            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                // M.ABAAUFKRS/LFD/POS is this position and M.ABAVK* is the linked fabric position
                // P, whose supplier comes from its ABFOLGE step.
                cmd.CommandText = "SELECT DISTINCT ABPART,ABPVAR,ABPFARBE,P.ABPAUFKRS as WBAUFKRS,  P.ABPAUFLFD AS WBAUFLFD,P.ABPAUFPOS AS WBAUFPOS,P.ABPSOLLMENGE1 AS GMETER,  LSLIEFNA,LSNAME1 AS GPRODUCER  FROM ABAUFM M,ABPOS P,LIEFDAT L,ABFOLGE F  WHERE M.ABAMANDANT = P.ABPMANDANT AND M.ABAVKAUFKRS = P.ABPAUFKRS  AND M.ABAVKAUFLFD = P.ABPAUFLFD AND M.ABAVKAUFPOS = P.ABPAUFPOS  AND P.ABPMANDANT = F.ABFMANDANT AND P.ABPAUFKRS = F.ABFAUFKRS AND P.ABPAUFLFD = F.ABFAUFLFD  AND P.ABPAUFPOS = F.ABFAUFPOS AND F.ABFMANDANT = L.LSMANDANT  AND F.ABFLIEFNR = L.LSLIEFNR AND P.ABPAUFART in ('DI','PR')  AND M.ABAAUFKRS=:ABPAUFKRS AND M.ABAAUFLFD=:ABPAUFLFD AND M.ABAAUFPOS=:ABPAUFPOS";

                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                setFABRICEINFO = base.Connect2Proxy(cmd);

                if (setFABRICEINFO.Tables.Count > 0)
                {
                    tableFABRICEINFO = setFABRICEINFO.Tables[0];
                    tableFABRICEINFO.TableName = "ABFOLGE";

                    //截取中文乱码
                    string fieldName = "";
                    byte[] aryByte;
                    string retString;
                    string GPRODUCER = "";
                    string GPRODUCER_TMP = "";

                    foreach (DataRow dwTEMP in tableFABRICEINFO.Rows)
                    {
                        fieldName = "GPRODUCER";
                        aryByte = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTEMP[fieldName].ToString().Trim());
                        retString = Encoding.GetEncoding("gb2312").GetString(aryByte);
                        dwTEMP[fieldName] = retString;
                        // A trailing ';' is appended so that names can be checked and joined as
                        // "name;" pieces; a blank name gives just ";" and is skipped.
                        GPRODUCER = retString + ";";

                        if (!GPRODUCER_TMP.Contains(GPRODUCER) && GPRODUCER != ";")//去掉重复的数据
                        {
                            GPRODUCER_TMP += GPRODUCER;
                        }

                        fieldName = "ABPFARBE";
                        aryByte = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTEMP[fieldName].ToString().Trim());
                        retString = Encoding.GetEncoding("gb2312").GetString(aryByte);
                        dwTEMP[fieldName] = retString;

                        // ARTICLE is overwritten for each row, so the last returned fabric row
                        // decides it.
                        dwABPOS["ARTICLE"] = dwTEMP["ABPART"].ToString().Trim() + "-"
                                             + dwTEMP["ABPFARBE"].ToString().Trim() + "-"
                                             + dwTEMP["ABPVAR"].ToString().Trim();
                    }

                    // The marker strips the final separator. For example, rows "A", "B", "A" build
                    // "A;B;", then "A;B;***", then "A;B", and the output is "A" and "B" on
                    // separate lines. With no rows the result is "".
                    GPRODUCER_TMP += "***";
                    GPRODUCER_TMP = GPRODUCER_TMP.Replace(";***", "");
                    GPRODUCER_TMP = GPRODUCER_TMP.Replace("***", "");
                    GPRODUCER_TMP = GPRODUCER_TMP.Replace(";", Environment.NewLine);
                    dwABPOS["GPRODUCER"] = GPRODUCER_TMP;

                    // Uses the ABPOS label set by BuildABPOS so log lines can be traced to a
                    // position and thread.
                    Tracer.Verbose(ABPOS + " 织造厂：", GPRODUCER_TMP);

                    setTemp.Merge(setFABRICEINFO);
                }
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            return setTemp;
        }

        //获取成品坯布信息
        public override DataSet GetReservedOrder(DataRow dwABPOS, ref ArrayList listDIOrder, ref ArrayList listPROrder, string OrderNum = "")
        {
            #region 获取坯布信息

            #region 添加手动修改

            BaseFunction bf = new BaseFunction();
            bf.proxy = proxy;
            bf.OracleDB = OracleDB;

            #endregion

            DataSet setTemp = new DataSet();
            DataSet setRESERVEORDER = new DataSet();

            // The clone has the same columns as the input but holds only the three key values. The
            // base lookup therefore sees no other fields and cannot change dwABPOS directly.
            DataRow dw = dwABPOS.Table.Clone().NewRow();
            try
            {
                dw["ABPAUFKRS"] = dwABPOS["ABPAUFKRS"].ToString();
                dw["ABPAUFLFD"] = dwABPOS["ABPAUFLFD"].ToString();
                dw["ABPAUFPOS"] = dwABPOS["ABPAUFPOS"].ToString();

                setRESERVEORDER = base.GetReservedOrder(dw, ref listDIOrder, ref listPROrder, OrderNum);

                if (setRESERVEORDER.Tables.Count > 0)
                {
                    string ABPAUFART = "";

                    // Assumes a table named RESERVEDORDER; if it is missing, the resulting
                    // exception is caught below and nothing is merged.
                    foreach (DataRow dwTEMP in setRESERVEORDER.Tables["RESERVEDORDER"].Rows)
                    {
                        ABPAUFART = dwTEMP["ABPAUFART"].ToString().Trim();

                        if (ABPAUFART != "GP")
                        {
                            continue;
                        }
                        // Each GP row overwrites both dates, so the last GP row wins; if there are
                        // no GP rows, the dates are left unchanged.
                        dwABPOS["JSPENDDATE"] = dwTEMP["ABPLIEFDAT"];
                        dwABPOS["JSAENDDATE"] = dwTEMP["ABPERLDAT"];
                    }
                }
                // The base result is merged even when it has no tables.
                setTemp.Merge(setRESERVEORDER);  //合并到UI中的数据集
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            return setTemp;

            #endregion
        }

        //功能：查询配布
        public DataSet GetMATYARNINFO(DataRow dwUIABPOS, DataRow dwABPOS)
        {
            DataSet setTemp = new DataSet();
            DataSet setMATYARNINFO = new DataSet();
            DataTable tableMATYARNINFO = null;
            string MATERIAL = "";

            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                // The key is read from dwUIABPOS, while the result is written to dwABPOS;
                // BuildABPOS passes the same row for both.
                cmd.CommandText = "SELECT DISTINCT B.GAART FROM GAAUF B  WHERE B.GASA = '723' AND B.GAAUFKRS = :ABPAUFKRS  AND B.GAAUFLFD = :ABPAUFLFD  AND B.GAAUFPOS = :ABPAUFPOS ";

                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFPOS"].ToString();

                setMATYARNINFO = base.Connect2Proxy(cmd);

                if (setMATYARNINFO.Tables.Count > 0)
                {
                    tableMATYARNINFO = setMATYARNINFO.Tables[0];
                    tableMATYARNINFO.TableName = "GAAUF";
                    // The base SetDefault helper runs on the table before its values are read.
                    base.SetDefault(tableMATYARNINFO);

                    foreach (DataRow dwTEMP in tableMATYARNINFO.Rows)
                    {
                        // Each value keeps a trailing separator, e.g. "Y1;Y2;"; no rows gives an
                        // empty REMARK.
                        MATERIAL += dwTEMP["GAART"].ToString().Trim() + ";";
                    }
                    dwABPOS["REMARK"] = MATERIAL;
                }
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            return setTemp;
        }

        //功能:取得实绩交货日期
        public DataSet GetABFOLGE(DataRow dwABPOS)
        {
            DataSet setTemp = new DataSet();
            DataSet setABFOLGE = new DataSet();
            DataTable tableABFOLGE = null;

            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                cmd.CommandText = " SELECT ABFRUECKDAT FROM ABFOLGE "
                                  + " WHERE ABFMANDANT='00' "
                                  + " AND  ABFAUFKRS=:ABFAUFKRS AND ABFAUFLFD=:ABFAUFLFD AND ABFAUFPOS=:ABFAUFPOS "
                                  + " AND ABFAFOLGE = '010' "; //交付部门

                cmd.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();

                setABFOLGE = base.Connect2Proxy(cmd);

                if (setABFOLGE.Tables.Count > 0)
                {
                    tableABFOLGE = setABFOLGE.Tables[0];
                    tableABFOLGE.TableName = "ABFOLGE";

                    double ABFRUECKDAT = 0;

                    foreach (DataRow dwTEMP in tableABFOLGE.Rows)
                    {
                        ABFRUECKDAT = Convert.ToDouble(dwTEMP["ABFRUECKDAT"].ToString());
                    }

                    // No matching row leaves ABFRUECKDAT at 0, so JSACTDATE becomes 0 and
                    // ABPLIEFDAT is cleared as well.
                    dwABPOS["JSACTDATE"] = ABFRUECKDAT;

                    if (ABFRUECKDAT == 0)
                    {
                        dwABPOS["ABPLIEFDAT"] = 0;
                    }
                }
                setTemp.Merge(setABFOLGE);
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            return setTemp;
        }

        /// <summary>
        /// Sums the beam lengths in BABST for this position, counts the beams and compares the
        /// total with the ordered quantity ABPSOLLMENGE1.
        /// </summary>
        public DataSet GetBABST(DataRow dwUIABPOS, DataRow dwABPOS)
        {
            DataSet setTemp = new DataSet();
            DataSet setBABST = new DataSet();
            DataTable tableBABST = null;

            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                // Joining BABEW serves only as a filter to positions that also have BABEW rows;
                // DISTINCT removes the duplicates the join would create.
                cmd.CommandText = "SELECT DISTINCT BMBEM,BMSOLLLG, BMSOLLVLG,BMBAUMKRS,BMBAUMLFD FROM BABST M,BABEW W "
                                  + " WHERE BMAUFKRS=BBAUFKRS AND BMAUFLFD=BBAUFLFD AND BMAUFPOS=BBAUFPOS "
                                  + " AND BMAUFKRS=:BMAUFKRS AND BMAUFLFD=:BMAUFLFD AND BMAUFPOS=:BMAUFPOS"
                                  ;

                cmd.Parameters.Add("BMAUFKRS", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("BMAUFLFD", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("BMAUFPOS", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFPOS"].ToString();

                setBABST = base.Connect2Proxy(cmd);

                if (setBABST.Tables.Count > 0)
                {
                    tableBABST = setBABST.Tables[0];
                    tableBABST.TableName = "BABST";

                    Queue fieldNames = new Queue();
                    fieldNames.Enqueue("BMSOLLLG");
                    fieldNames.Enqueue("BMSOLLVLG");
                    // Both length columns are scaled by the base DivideBy10 helper before they are
                    // summed.
                    base.DivideBy10(tableBABST, fieldNames);

                    string fieldName = "";
                    byte[] aryByte;
                    string retString;

                    double sollmeter;
                    double vsollmeter = 0;
                    int count = 0;  //染缸次数
                    foreach (DataRow dwTEMP in tableBABST.Rows)
                    {
                        fieldName = "BMBEM";
                        //截取中文乱码
                        aryByte = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTEMP[fieldName].ToString().Trim());
                        retString = Encoding.GetEncoding("gb2312").GetString(aryByte);
                        dwTEMP[fieldName] = retString;
                        // Copied on each pass, so BMBEM ends up holding the last row's remark.
                        dwABPOS["BMBEM"] = dwTEMP["BMBEM"];

                        // Sums BMSOLLVLG over all rows; count is the number of rows.
                        vsollmeter += Convert.ToDouble(dwTEMP["BMSOLLVLG"].ToString());
                        //染缸次数
                        count += 1;
                    }

                    // ABPSOLLMENGE1 must already hold a number, e.g. after LoadABPOS's
                    // DivideBy100, or Convert throws.
                    sollmeter = Convert.ToDouble(dwABPOS["ABPSOLLMENGE1"].ToString());
                    if (dwABPOS.Table.Columns.Contains("VWBEAMDIFF"))
                    {
                        // Example: an order of 1000 and beams totalling 950.5 give a difference of
                        // 49.5 and 4.95 percent. An order of 0 makes the double division
                        // non-finite.
                        dwABPOS["VWBEAMDIFF"] = Math.Round(sollmeter - vsollmeter, 1);
                        dwABPOS["VWBEAMDIFPEC"] = Math.Round(100 * (sollmeter - vsollmeter) / sollmeter, 2);
                    }
                    // Written whether or not the VWBEAMDIFF columns exist.
                    dwABPOS["BEAMALENG"] = vsollmeter;  //计算实际染色长度
                    dwABPOS["ABEAMNO"] = count;
                }
                setTemp.Merge(setBABST);
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            return setTemp;
        }



        /// <summary>
        /// Fills one report row: it works on a detached copy, runs the lookups and always writes
        /// the copy back, even when a lookup fails.
        /// </summary>
        public override void BuildABPOS(DataRow dwABPOS)
        {
            // 用临时空数据行的ItemArray统一赋值，提升性能
            DataRow dw = dwABPOS.Table.Clone().NewRow();
            try
            {
                // A row from Clone().NewRow() belongs to no table, so the lookups can write to it
                // freely; all values are copied in with one ItemArray assignment.
                dw.ItemArray = dwABPOS.ItemArray;

                // Example: ThreadCount 3 and key AB/001234/010 give "3: AB.001234.010". This is
                // set before the lookups so that GetGFABRICEINFOByDI can log it.
                ABPOS = dw["ABPAUFKRS"] + "." + dw["ABPAUFLFD"] + "." + dw["ABPAUFPOS"];
                ABPOS = ThreadCount + ": " + ABPOS;

                // The lookups run in a fixed order, and the last to write a column wins: GetVKPOS
                // writes VKPNEUDAT and STDBATCHNO, GetGFABRICEINFOByDI writes GPRODUCER and
                // ARTICLE, GetMATYARNINFO writes REMARK.
                GetVKPOS(dw);

                GetGFABRICEINFOByDI(dw); //捞取织造厂家
                GetMATYARNINFO(dw, dw);
            }
            catch (Exception exp)
            {
                Tracer.Error(exp.StackTrace, exp);
            }
            finally
            {
                try
                {
                    // Copying back in the finally block means that partly filled results still
                    // reach the original row; dw keeps the same column order because it was cloned
                    // from the same table.
                    dwABPOS.ItemArray = dw.ItemArray;
                    // The status text contains the placeholders <-FinishedJobs-> and <-TotalJobs->
                    // in literal form; ThreadID comes from the base class.
                    string StatusMsgWithThreadID = "查询进展:" + "[" + ThreadID + "] " + "完成<-FinishedJobs->/<-TotalJobs->";
                    EventDispatcher.Instance.RaiseStatus(StatusMsgWithThreadID, StatusEventType.UpdateBottomStatus);
                }
                catch (Exception exp)
                {
                    Tracer.Error(exp.StackTrace, exp);
                }
            }
        }
    }

}
