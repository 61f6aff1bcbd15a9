/*
 * Looks up the details of one production order in Oracle and writes them back into that order's
 * DataRow. BuildABPOS runs the steps on a detached copy of the row: sales-order reservation,
 * linked 'VA' orders, reserved orders, production steps, sizing batches and weft yarn allocation.
 * It then copies the values back in one assignment. GetReservedOrder has to run before
 * GetSBATCHNO, because it fills VWORDERNUM, the list that the batch query matches against. Most
 * lookups turn selected text columns from Latin-1 characters into GB2312 text, and fold multi-row
 * results into lists with repeats removed.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Windows.Controls;
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using ReflectionStudio.Core.Events;//Tracer
using System.Text;
namespace WPFExcelReport
{
    /// <summary>
    /// Builds on BaseFunction. It uses the base's OracleDB to create commands, Connect2Proxy to run
    /// them, and the helpers DivideBy100 and SetDefault. It overrides GetVKPOS, GetReservedOrder
    /// and BuildABPOS.
    /// </summary>
    public class AB55AV95Data : WPFExcelReport.BaseFunction
    {
        /// <summary>
        /// Only read in BuildABPOS, where it is put in front of the ABPOS label that error log
        /// entries start with.
        /// </summary>
        public int ThreadCount;
        public AB55AV95Data()
        {
        }
        public AB55AV95Data(System.Collections.Generic.Dictionary<string, Object> DicGlobalPara)
            : base(DicGlobalPara)
        {

        }
        public AB55AV95Data(System.Data.OracleClient.OracleConnection _OracleDB, IntexReptServBLClient _proxy)
            : base(_OracleDB, _proxy, "        ")
        {
        }
        //'车间生产单(投产)数据查询
        public System.Data.DataSet GetABPOS(DataRow dwABPOS)
        {
            // Adding an empty ABPOS table first means the caller always gets a table named ABPOS,
            // even when the query fails or returns nothing. The Merge further down fills this
            // table because the result table is renamed to the same name.
            DataSet dsABPOS = new DataSet();
            dsABPOS.Tables.Add("ABPOS");
            DataSet dsReturn = new DataSet();
            DataTable dtTemp = null;
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();

                string sABPAUFKRS = dwABPOS["ABPAUFKRS"].ToString();
                string sABPAUFLFD = dwABPOS["ABPAUFLFD"].ToString();
                string sABPAUFPOS = dwABPOS["ABPAUFPOS"].ToString();
                string sART = dwABPOS["ABPART"].ToString();



                // Matches the three ABPAUF key fields and ABPERLKZ exactly, and ABPART as a
                // substring. The LEFT JOINs keep the order row when the article, the '0001' ABAUFM
                // link, the supplier or the 'RP' step is missing, and leave those columns null.
                // The link's ABADI key comes back as WBAUFKRS/WBAUFLFD/WBAUFPOS, the columns that
                // GetReservedOrder and GetSBATCHNOByDI read.
                cmd.CommandText = @"SELECT DISTINCT ABPAUFKRS,ABPAUFLFD,ABPWVDAT,ABPAUFPOS,ABPART, ABPVAR, ABPEALFM,ABPFARBE,'#' AS GAART,'#' AS GAVAR,'#' AS GAFARBE,
ABPBESCHICH,ABPRESMGE,ABPSOLLMENGE1,ABPRESSTK,ABPZUGSTK,ABPLIEFDAT,P.ABPERLKZ,P.ABPERLDAT,LSNAME1 AS WPRODUCER,WARFDDIS AS GWEFTDEN,WAEINZNR AS GREEDNO,'' AS WEFTYARNSTATUS,
ABADIAUFKRS AS WBAUFKRS,ABADIAUFLFD AS WBAUFLFD,ABADIAUFPOS AS WBAUFPOS,ABPAUFART,ABFKENNUNG,ABFISTARTDAT,ABFIENDDAT
 FROM ABPOS P 
LEFT JOIN WASTAMM ON P.ABPART=WAVWART AND TRIM(WAVWVAR)=TRIM(ABPVAR)
 LEFT JOIN ABAUFM ON ABAAPOS='0001' AND ABAAUFKRS=ABPAUFKRS AND ABAAUFLFD=ABPAUFLFD AND ABAAUFPOS=ABPAUFPOS 
 LEFT JOIN LIEFDAT L ON  P.ABPLIEFNR=L.LSLIEFNR
LEFT JOIN ABFOLGE F ON F.ABFAUFKRS=P.ABPAUFKRS AND F.ABFAUFLFD=P.ABPAUFLFD AND F.ABFAUFPOS=P.ABPAUFPOS AND ABFKENNUNG='RP'
 WHERE ABPMANDANT='00' AND ABPERLKZ=:ABPERLKZ 
 AND ABPAUFKRS=:ABPAUFKRS AND ABPAUFLFD =:ABPAUFLFD AND ABPAUFPOS =:ABPAUFPOS AND ABPART LIKE '%'||:ABPART||'%' 
 ORDER BY  1,2,3";

                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();
                cmd.Parameters.Add("ABPERLKZ", OracleType.NVarChar).Value = dwABPOS["ABPERLKZ"].ToString();
                cmd.Parameters.Add("ABPART", OracleType.NVarChar).Value = sART;
                // Connect2Proxy runs the command through the base class, and only the first table
                // it returns is used.
                dsReturn = Connect2Proxy(cmd);
                if (dsReturn.Tables.Count > 0)
                {
                    dtTemp = dsReturn.Tables[0];
                    dtTemp.TableName = "ABPOS";
                    // These column names are handed to DivideBy100 together for this table.
                    Queue quePara = new Queue();
                    quePara.Enqueue("ABPSOLLMENGE1");
                    quePara.Enqueue("ABPRESMGE");
                    quePara.Enqueue("GWEFTDEN");
                    quePara.Enqueue("SBEAMLENG");
                    quePara.Enqueue("ABPEALFM");
                    DivideBy100(dtTemp, quePara);
                    byte[] bts;
                    string sGbk;
                    string sPara = "";
                    foreach (DataRow dwABPOSDtl in dtTemp.Rows)
                    {
                        sPara = "ABPFARBE";
                        // ISO-8859-1 turns each character U+0000–U+00FF into the byte with the
                        // same value. Decoding those bytes as GB2312 rebuilds Chinese text that
                        // arrived as one Latin-1 character per byte. The value is trimmed first.
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwABPOSDtl[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwABPOSDtl[sPara] = sGbk;

                        sPara = "GREEDNO";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwABPOSDtl[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwABPOSDtl[sPara] = sGbk;

                        sPara = "WPRODUCER";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwABPOSDtl[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwABPOSDtl[sPara] = sGbk;


                    }
                    // If an exception fires before this point, the caller gets the pre-created
                    // empty ABPOS table.
                    dsABPOS.Merge(dsReturn);


                }
            }
            catch (Exception err)
            {
                // Failures are only logged, so the caller cannot tell an error from an order with
                // no rows.
                Tracer.Error(err.StackTrace, err);
            }
            return dsABPOS;
        }
        /// <summary>
        /// Same column list and post-processing as GetABPOS, but it finds the 'PR' orders linked to
        /// the given row rather than the row's own order.
        /// </summary>
        public System.Data.DataSet LoadABPOS(System.Data.DataRow dwABPOS)
        {
            DataSet dsABPOS = new DataSet();
            dsABPOS.Tables.Add("ABPOS");
            DataSet dsReturn = new DataSet();
            DataTable dtTemp = null;
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();

                string sABPAUFKRS = dwABPOS["ABPAUFKRS"].ToString();
                string sABPAUFLFD = dwABPOS["ABPAUFLFD"].ToString();
                string sABPAUFPOS = dwABPOS["ABPAUFPOS"].ToString();
                string sART = dwABPOS["ABPART"].ToString();



                // The input's ABPAUF key values are matched as substrings against the ABADI key of
                // the '0001' ABAUFM link, and only ABPAUFART 'PR' rows are returned, so one input
                // row can give several orders. Because the WHERE tests ABADI columns, orders
                // without that link drop out despite the LEFT JOIN.
                cmd.CommandText = @"SELECT DISTINCT ABPAUFKRS,ABPAUFLFD,ABPWVDAT,ABPAUFPOS,ABPART, ABPVAR, ABPEALFM,ABPFARBE,'#' AS GAART,'#' AS GAVAR,'#' AS GAFARBE,
ABPBESCHICH,ABPRESMGE,ABPSOLLMENGE1,ABPRESSTK,ABPZUGSTK,ABPLIEFDAT,P.ABPERLKZ,P.ABPERLDAT,LSNAME1 AS WPRODUCER,WARFDDIS AS GWEFTDEN,WAEINZNR AS GREEDNO,'' AS WEFTYARNSTATUS,
ABADIAUFKRS AS WBAUFKRS,ABADIAUFLFD AS WBAUFLFD,ABADIAUFPOS AS WBAUFPOS,ABPAUFART,ABFKENNUNG,ABFISTARTDAT,ABFIENDDAT
 FROM ABPOS P 
LEFT JOIN WASTAMM ON P.ABPART=WAVWART AND TRIM(WAVWVAR)=TRIM(ABPVAR)
 LEFT JOIN ABAUFM ON ABAAPOS='0001' AND ABAAUFKRS=ABPAUFKRS AND ABAAUFLFD=ABPAUFLFD AND ABAAUFPOS=ABPAUFPOS 
 LEFT JOIN LIEFDAT L ON  P.ABPLIEFNR=L.LSLIEFNR
LEFT JOIN ABFOLGE F ON F.ABFAUFKRS=P.ABPAUFKRS AND F.ABFAUFLFD=P.ABPAUFLFD AND F.ABFAUFPOS=P.ABPAUFPOS AND ABFKENNUNG='RP'
 WHERE ABPMANDANT='00'  
 AND ABPAUFART='PR' AND ABPERLKZ=:ABPERLKZ 
 AND ABADIAUFKRS LIKE '%'||:ABADIAUFKRS||'%' AND ABADIAUFLFD LIKE '%'||:ABADIAUFLFD||'%' AND ABADIAUFPOS LIKE '%'||:ABADIAUFPOS||'%' AND ABPART LIKE '%'||:ABPART||'%' 
 ORDER BY  1,2,3";
                cmd.Parameters.Add("ABPERLKZ", OracleType.NVarChar).Value = dwABPOS["ABPERLKZ"].ToString();
                // The input's ABPAUF fields are bound to the ABADI parameters, not to ABPAUF ones.
                cmd.Parameters.Add("ABADIAUFKRS", OracleType.NVarChar).Value = sABPAUFKRS;
                cmd.Parameters.Add("ABADIAUFLFD", OracleType.NVarChar).Value = sABPAUFLFD;
                cmd.Parameters.Add("ABADIAUFPOS", OracleType.NVarChar).Value = sABPAUFPOS;
                cmd.Parameters.Add("ABPART", OracleType.NVarChar).Value = sART;
                dsReturn = Connect2Proxy(cmd);

                if (dsReturn.Tables.Count > 0)
                {
                    dtTemp = dsReturn.Tables[0];
                    dtTemp.TableName = "ABPOS";
                    Queue quePara = new Queue();
                    quePara.Enqueue("ABPSOLLMENGE1");
                    quePara.Enqueue("ABPRESMGE");
                    quePara.Enqueue("GWEFTDEN");
                    quePara.Enqueue("SBEAMLENG");
                    quePara.Enqueue("ABPEALFM");
                    // Same scaling and Latin-1 to GB2312 text conversion as in GetABPOS.
                    DivideBy100(dtTemp, quePara);
                    byte[] bts;
                    string sGbk;
                    string sPara = "";
                    foreach (DataRow dwABPOSDtl in dtTemp.Rows)
                    {
                        sPara = "ABPFARBE";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwABPOSDtl[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwABPOSDtl[sPara] = sGbk;

                        sPara = "GREEDNO";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwABPOSDtl[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwABPOSDtl[sPara] = sGbk;

                        sPara = "WPRODUCER";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwABPOSDtl[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwABPOSDtl[sPara] = sGbk;


                    }
                    dsABPOS.Merge(dsReturn);

                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }

            return dsABPOS;
        }
        /// <summary>
        /// Runs the base lookup, then copies reservation fields into dwABPOS from each ABAUFM row
        /// whose ABAVKAUFTYP is 'K'. When several rows qualify, the last one's values remain.
        /// Nothing is caught here, so a failure propagates to BuildABPOS, whose catch then skips
        /// all later lookups.
        /// </summary>
        public override System.Data.DataSet GetVKPOS(System.Data.DataRow dwABPOS)
        {
            DataSet dsReturn = base.GetVKPOS(dwABPOS);

            string sABAVKAUFTYP = "";
            // Without an ABAUFM table, the base result is returned and dwABPOS is left as it was.
            if (dsReturn.Tables.Contains("ABAUFM"))
            {
                foreach (DataRow dwUI in dsReturn.Tables["ABAUFM"].Rows)
                {
                    sABAVKAUFTYP = dwUI["ABAVKAUFTYP"].ToString().Trim();
                    if (sABAVKAUFTYP == "K")
                    {
                        dwABPOS["VKPAUFKRS"] = dwUI["ABAVKAUFKRS"];
                        dwABPOS["VKPAUFLFD"] = dwUI["ABAVKAUFLFD"];
                        dwABPOS["VKPAUFPOS"] = dwUI["ABAVKAUFPOS"];
                        dwABPOS["KDKUNDNA"] = dwUI["KDKUNDNA"];
                        dwABPOS["ABARESQTY"] = dwUI["ABARESQTY"];
                        dwABPOS["VKPMENGE1"] = dwUI["VKPMENGE1"];
                        dwABPOS["STDBATCHNO"] = dwUI["STDBATCHNO"];
                        dwABPOS["VKPWUTERM"] = dwUI["VKPWUTERM"];
                        dwABPOS["VKPPOSTYP"] = dwUI["VKPPOSTYP"];
                        Tracer.Verbose(" 留位到客单", dwABPOS["VKPAUFKRS"].ToString() + "." + dwABPOS["VKPAUFLFD"].ToString() + "." + dwABPOS["VKPAUFPOS"].ToString());
                    }
                }
            }

            return dsReturn;
        }

        /// <summary>
        /// Finds 'VA' orders linked through ABAUFM to this row's order and copies their finishing
        /// text and step supplier name into dwABPOS.
        /// </summary>
        public System.Data.DataSet GetFFABRICEINFOByDI(System.Data.DataRow dwABPOS)
        {
            // No table is created up front, so when nothing comes back the caller receives a
            // DataSet with no tables.
            DataSet dsABPOS = new DataSet();
            DataSet dsReturn = new DataSet();
            DataTable dtTemp = null;
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();

                // Each ABAUFM link whose ABAAUF key equals the row's key yields the 'VA' order
                // whose key equals the link's ABAVK key. Filtering on M columns in the WHERE drops
                // orders without such a link.
                cmd.CommandText = @" SELECT DISTINCT P.ABPAUFKRS as FAUFKRS,P.ABPAUFLFD AS FAUFLFD,P.ABPAUFPOS AS FAUFPOS,P.ABPBESCHICH AS FFINISH,LSLIEFNA,LSNAME1 AS FPRODUCER
 FROM ABPOS P 
LEFT JOIN ABAUFM M ON P.ABPAUFKRS=M.ABAVKAUFKRS AND P.ABPAUFLFD=M.ABAVKAUFLFD AND P.ABPAUFPOS=M.ABAVKAUFPOS 
LEFT JOIN ABFOLGE F ON  P.ABPAUFKRS=ABFAUFKRS AND P.ABPAUFLFD= ABFAUFLFD AND P.ABPAUFPOS=F.ABFAUFPOS
 LEFT JOIN LIEFDAT L ON  F.ABFLIEFNR=L.LSLIEFNR
 WHERE P.ABPAUFART ='VA' AND  M.ABAAUFKRS=:ABPAUFKRS AND M.ABAAUFLFD=:ABPAUFLFD AND M.ABAAUFPOS=:ABPAUFPOS";


                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();
                dsReturn = Connect2Proxy(cmd);


                if (dsReturn.Tables.Count > 0)
                {
                    dtTemp = dsReturn.Tables[0];
                    dtTemp.TableName = "ABFOLGE";
                    string sPara = "";
                    string sGbk;
                    byte[] bts;
                    foreach (DataRow dwUI in dtTemp.Rows)
                    {
                        //工厂
                        sPara = "FPRODUCER";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwUI[sPara] = sGbk;
                        // FPRODUCER and FFINISH on dwABPOS are overwritten for each row, so with
                        // several matches the last row's values remain.
                        dwABPOS["FPRODUCER"] = sGbk;
                        sPara = "FFINISH";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwUI[sPara] = sGbk;
                        dwABPOS["FFINISH"] = sGbk;
                        Tracer.Verbose(" 后整理：", dwABPOS["FFINISH"].ToString() + " 在工厂" + dwABPOS["FPRODUCER"].ToString());

                    }
                    dsABPOS.Merge(dsReturn);

                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
            return dsABPOS;
        }
        /// <summary>
        /// Collects the 'VW' orders linked to the row's WB key into SIZEBATCHNO, and their step
        /// suppliers into SPRODUCER, one per line.
        /// </summary>
        DataSet GetSBATCHNOByDI(DataRow dwABPOS)
        {
            DataSet dsABPOS = new DataSet();
            DataSet dsReturn = new DataSet();
            DataTable dtTemp = null;
            try
            {

                string sWBAUFKRS = dwABPOS["WBAUFKRS"].ToString();
                string sWBAUFLFD = dwABPOS["WBAUFLFD"].ToString();
                string sWBAUFPOS = dwABPOS["WBAUFPOS"].ToString();
                // A WBAUFLFD of exactly "000000" ends the lookup before any query and returns an
                // empty DataSet.
                if (sWBAUFLFD == "000000")
                {
                    return dsABPOS;
                }
                OracleCommand cmd = OracleDB.CreateCommand();

                // The link is used the other way round from GetFFABRICEINFOByDI: the input key is
                // matched to ABAVK and P's key to ABAAUF.
                cmd.CommandText = @"SELECT DISTINCT P.ABPAUFKRS as SBAUFKRS,P.ABPAUFLFD AS SBAUFLFD,P.ABPAUFPOS AS SBAUFPOS,LSLIEFNA,LSNAME1 AS SPRODUCER
 FROM ABPOS P 
LEFT JOIN ABAUFM M ON  P.ABPAUFKRS=M.ABAAUFKRS AND P.ABPAUFLFD=M.ABAAUFLFD AND P.ABPAUFPOS=M.ABAAUFPOS 
LEFT JOIN ABFOLGE F ON  P.ABPAUFKRS=ABFAUFKRS AND P.ABPAUFLFD= ABFAUFLFD AND P.ABPAUFPOS=F.ABFAUFPOS
 LEFT JOIN LIEFDAT L ON  F.ABFLIEFNR=L.LSLIEFNR
 WHERE P.ABPAUFART ='VW' AND  M.ABAVKAUFKRS=:ABPAUFKRS AND M.ABAVKAUFLFD=:ABPAUFLFD AND M.ABAVKAUFPOS=:ABPAUFPOS";
                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["WBAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["WBAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["WBAUFPOS"].ToString();

                dsReturn = Connect2Proxy(cmd);
                string sOrderNow = "";
                string sOrderPre = "";
                string sOrderPro = "";
                if (dsReturn.Tables.Count > 0)
                {
                    dtTemp = dsReturn.Tables[0];
                    dtTemp.TableName = "ABFOLGE";
                    string sPara = "";
                    string sGbk;
                    byte[] bts;
                    foreach (DataRow dwUI in dtTemp.Rows)
                    {
                        //工厂
                        sPara = "SPRODUCER";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwUI[sPara] = sGbk;


                        // Each key is stored with a trailing ';' and added only if the accumulated
                        // text does not already contain it. A row whose three parts are all blank
                        // gives just ";" and is skipped.
                        sOrderNow = dwUI["SBAUFKRS"].ToString().Trim() + dwUI["SBAUFLFD"].ToString().Trim() + dwUI["SBAUFPOS"].ToString().Trim() + ";";
                        if (!sOrderPre.Contains(sOrderNow) && sOrderNow != ";")
                        {
                            sOrderPre += sOrderNow;
                        }




                        sOrderNow = dwUI["SPRODUCER"].ToString().Trim() + ";";
                        if (!sOrderPro.Contains(sOrderNow) && sOrderNow != ";")
                        {
                            sOrderPro += sOrderNow;
                        }

                    }
                    // Trims the trailing separator and turns the rest into line breaks. Example:
                    // "A;B;" becomes "A;B;***", then "A;B", then two lines A and B. An empty list
                    // becomes "***" and then "".
                    sOrderPre += "***";
                    sOrderPre = sOrderPre.Replace(";***", "");
                    sOrderPre = sOrderPre.Replace("***", "");
                    sOrderPre = sOrderPre.Replace(";", Environment.NewLine);
                    dwABPOS["SIZEBATCHNO"] = sOrderPre;


                    // Same trimming for the supplier names, which were decoded from GB2312 before
                    // being collected.
                    sOrderPro += "***";
                    sOrderPro = sOrderPro.Replace(";***", "");
                    sOrderPro = sOrderPro.Replace("***", "");
                    sOrderPro = sOrderPro.Replace(";", Environment.NewLine);
                    dwABPOS["SPRODUCER"] = sOrderPro;

                    Tracer.Verbose(" 浆纱厂", sOrderPro);


                    dsABPOS.Merge(dsReturn);
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
            return dsABPOS;
        }
        // '查询匹配订单
        public override System.Data.DataSet GetReservedOrder(System.Data.DataRow dwABPOS, ref ArrayList listDIOrder, ref ArrayList listPROrder, string OrderNum="")
        {
            // The helper shares this instance's proxy and connection, so its GetBABST and
            // GetMATYARNINFO calls go through the same channel.
            AB45AV95Data55 abFunc = new AB45AV95Data55();
            abFunc.proxy = proxy;
            abFunc.OracleDB = OracleDB;
            DataSet dsABPOSMO = new DataSet();
            DataSet dsReturn = new DataSet();
            // A detached row with the same columns carries the WB key in its ABPAUF columns, so
            // the base lookup runs for the linked order while dwABPOS keeps its own key.
            DataRow dwABPOSRsvd = dwABPOS.Table.Clone().NewRow();
            try
            {
                dwABPOSRsvd["ABPAUFKRS"] = dwABPOS["WBAUFKRS"].ToString();
                dwABPOSRsvd["ABPAUFLFD"] = dwABPOS["WBAUFLFD"].ToString();
                dwABPOSRsvd["ABPAUFPOS"] = dwABPOS["WBAUFPOS"].ToString();

                dsReturn = base.GetReservedOrder(dwABPOSRsvd, ref listDIOrder, ref listPROrder,OrderNum);
                if (dsReturn.Tables.Count > 0)
                {
                    string sABPAUFART = "";
                    string sRsvdOrder = "";
                    string sPROrder = "";
                    string sPROrderNames = "";
                    double dSBEAMLENG = 0;
                    int iSBEAMNO = 0;
                   
                    // If the base result has tables but none named RESERVEDORDER, the name indexer
                    // returns null. The exception is then only logged, and no output fields are
                    // written.
                    foreach (DataRow dwUI in dsReturn.Tables["RESERVEDORDER"].Rows)
                    {
                        //智能计量单
                        sABPAUFART = dwUI["ABPAUFART"].ToString().Trim();
                        if (sABPAUFART == "VW")  //[智能计量执行单]
                        {
                            // The same helper row is reused: its key is overwritten with this VW
                            // order, and the helper calls get dwABPOS as their second argument.
                            dwABPOSRsvd["ABPAUFKRS"] = dwUI["ABPAUFKRS"].ToString();
                            dwABPOSRsvd["ABPAUFLFD"] = dwUI["ABPAUFLFD"].ToString();
                            dwABPOSRsvd["ABPAUFPOS"] = dwUI["ABPAUFPOS"].ToString();
                            abFunc.GetBABST(dwABPOSRsvd, dwABPOS);
                            abFunc.GetMATYARNINFO(dwABPOSRsvd, dwABPOS);

                            // Sums across all VW rows, e.g. 1200 and 800 give SBEAMLENG 2000.
                            // ABPSOLLMENGE8 goes through Convert.ToInt16, so non-numeric text or a
                            // value above 32767 throws, and the catch skips the remaining rows and
                            // the merge.
                            dSBEAMLENG += System.Convert.ToDouble(dwUI["ABPSOLLMENGE1"].ToString());
                            iSBEAMNO += System.Convert.ToInt16(dwUI["ABPSOLLMENGE8"].ToString());
                            sRsvdOrder = dwUI["ABPAUFKRS"].ToString() + "-" + dwUI["ABPAUFLFD"].ToString() + "-" + dwUI["ABPAUFPOS"].ToString();

                      
                            // These dates and the colour are overwritten for each VW row, so the
                            // last VW row in result order wins.
                            dwABPOS["JSPLANDATE"] = dwUI["ABPWVDAT"];
                            dwABPOS["VWPSTARTDATE"] = dwUI["ABPERLDAT"];
                            dwABPOS["VWPENDDATE"] = dwUI["ABPLIEFDAT"];
                            dwABPOS["VWAENDDATE"] = dwUI["ABPERLDAT"];
                            dwABPOS["SBEAMDATE"] = dwUI["ABPERLDAT"];
                            dwABPOS["VWFARBE"] = dwUI["BSFBEZ"];
                            
                            // A key already in sPROrder is not repeated there, nor added again to
                            // listPROrder. listPROrder is appended to and keeps whatever the
                            // caller had already put in it.
                            if (!sPROrder.Contains(sRsvdOrder + ";"))
                            {


                                sPROrder = sPROrder + sRsvdOrder + ";";
                                listPROrder.Add(sRsvdOrder);
                            }

                            // Supplier names are collected with the same ';'-separated repeat
                            // check.
                            sRsvdOrder = dwUI["EXTPRODUCER"].ToString();
                            if (!sPROrderNames.Contains(sRsvdOrder + ";"))
                            {
                                sPROrderNames = sPROrderNames + sRsvdOrder + ";";
                            }
                        }

                        // 'GP' rows only set the two YD dates, again with the last row winning.
                        if (sABPAUFART == "GP")  //'坯布订单
                        {

                            dwABPOS["YDPENDDATE"] = dwUI["ABPLIEFDAT"];
                            dwABPOS["YDAENDDATE"] = dwUI["ABPERLDAT"];
                        }
                    }
                    // Only the trailing ';' is removed and the inner separators stay. GetSBATCHNO
                    // wraps VWORDERNUM in ';' and looks for each "KRS-LFD-POS" key inside it; e.g.
                    // keys A-1-01 and B-2-02 give "A-1-01;B-2-02".
                    sPROrder += "***";
                    sPROrder = sPROrder.Replace(";***", "");
                    sPROrder = sPROrder.Replace("***", "");

                    dwABPOS["VWORDERNUM"] = sPROrder;

                    sPROrderNames += "***";
                    sPROrderNames = sPROrderNames.Replace(";***", "");
                    sPROrderNames = sPROrderNames.Replace("***", "");
                    dwABPOS["SPRODUCER"] = sPROrderNames;
                    // SBEAMLENG and SBEAMNO are written only when the base returned tables.
                    // Otherwise they keep their earlier values.
                    dwABPOS["SBEAMLENG"] = dSBEAMLENG;
                    dwABPOS["SBEAMNO"] = iSBEAMNO;

                }



                // Runs even when the base returned nothing, giving an empty DataSet.
                dsABPOSMO.Merge(dsReturn);


            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }


            return dsABPOSMO;

        }
        /// <summary>
        /// Looks up sizing beam records for the orders listed in VWORDERNUM and writes the finish
        /// date (SENDDATE) and the batch list (SIZEBATCHNO) into dwABPOS.
        /// </summary>
        DataSet GetSBATCHNO(DataRow dwABPOS)
        {
            DataSet dsABPOS = new DataSet();
            DataSet dsReturn = new DataSet();
            DataTable dtTemp = null;
            try
            {

                OracleCommand cmd = OracleDB.CreateCommand();

                // The ';'-separated list is wrapped in ';' on both ends and tested for
                // ";KRS-LFD-POS;" of each BABEW row. E.g. ";A-1-01;B-2-02;" matches a row whose
                // key reads B-2-02 but not one reading B-2-0. Only BBBS values '13' and '21' are
                // read.
                cmd.CommandText = @" SELECT BBWERTDAT,BMBEM,BBBS FROM BABEW W 
LEFT JOIN BABST ON BMBAUMKRS=BBBAUMKRS AND BMBAUMLFD=BBBAUMLFD 
WHERE BBBS IN ('13','21') 
AND ';'||:VWORDERNUM||';' LIKE '%;'||BBAUFKRS||'-'||BBAUFLFD||'-'||BBAUFPOS||';%'";

                // VWORDERNUM is filled by GetReservedOrder, which must run first for this to match
                // anything.
                cmd.Parameters.Add("VWORDERNUM", OracleType.NVarChar).Value = dwABPOS["VWORDERNUM"].ToString();//浆纱单

                dsReturn = Connect2Proxy(cmd);
                string sBBBS = "";
                string sSizingBatchs = "";
                string sSizingBatch = "";
                if (dsReturn.Tables.Count > 0)
                {
                    dtTemp = dsReturn.Tables[0];
                    dtTemp.TableName = "BABEW";
                    string sPara = "";
                    string sGbk;
                    byte[] bts;

                    foreach (DataRow dwUI in dtTemp.Rows)
                    {
                        //浆纱布号
                        sPara = "BMBEM";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwUI[sPara] = sGbk;
                        sBBBS = dwUI["BBBS"].ToString().Trim();
                        // Only '13' rows set SENDDATE, and the last such row wins. Rows of both
                        // statuses feed the batch list.
                        if (sBBBS == "13")
                        {
                            dwABPOS["SENDDATE"] = dwUI["BBWERTDAT"];
                            Tracer.Verbose(" 浆纱完毕时间", dwABPOS["SENDDATE"].ToString());
                        }

                        // BMBEM was decoded just above, so repeats are detected on the decoded
                        // text.
                        sSizingBatch = dwUI["BMBEM"].ToString().Trim() + ";";
                        if (!sSizingBatchs.Contains(sSizingBatch) && sSizingBatch != ";")
                        {
                            sSizingBatchs += sSizingBatch;
                        }
                    }
                    sSizingBatchs += "***";
                    sSizingBatchs = sSizingBatchs.Replace(";***", "");
                    sSizingBatchs = sSizingBatchs.Replace("***", "");
                    sSizingBatchs = sSizingBatchs.Replace(";", Environment.NewLine);
                    dwABPOS["SIZEBATCHNO"] = sSizingBatchs;
                    Tracer.Verbose(" 浆纱缸号", sSizingBatchs);

                    dsABPOS.Merge(dsReturn);
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
            return dsABPOS;
        }
        // '工艺订单配纱信息
        public System.Data.DataSet GetMATYARNINFO(System.Data.DataRow dwUIABPOS, System.Data.DataRow dwABPOS)
        {
            DataSet dsABPOS = new DataSet();
            dsABPOS.Tables.Add("GAAUF");
            DataSet dsReturn = new DataSet();
            DataTable dtTemp = null;
            try
            {

                OracleCommand cmd = OracleDB.CreateCommand();


                // The WHERE tests GAAUF columns, so an order without yarn rows returns nothing.
                // DISTINCT removes exact duplicates that the ZUTEI join can produce.
                cmd.CommandText = "SELECT DISTINCT ZUNEUDAT, GAART,GAVAR,GAFARBE,GAKG1,GAKG2,GAKG3,GAKG4,GAKG5,GAKG6,GAKG7,'' AS WEFTYARNSTATUS" +
" FROM ABPOS P  LEFT JOIN GAAUF F ON P.ABPAUFKRS=F.GAAUFKRS AND P.ABPAUFLFD=F.GAAUFLFD AND P.ABPAUFPOS=F.GAAUFPOS" +
" LEFT JOIN ZUTEI Z ON ZUAUFKRS=GAAUFKRS AND ZUAUFLFD=GAAUFLFD AND ZUAUFPOS=GAAUFPOS " +
" WHERE GAAUFKRS=:ABPAUFKRS AND  GAAUFLFD=:ABPAUFLFD AND GAAUFPOS=:ABPAUFPOS";

                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwUIABPOS["ABPAUFPOS"].ToString();

                dsReturn = Connect2Proxy(cmd);
                int ISUM = 0;
                string sPara = "";
                string sOrderPre = "";
                string sOrderSuc = "";
                decimal dKG1 = 0;
                decimal dKG3 = 0;
                decimal dKG5 = 0;
                decimal dKG6 = 0;

                if (dsReturn.Tables.Count > 0)
                {
                    dtTemp = dsReturn.Tables[0];
                    dtTemp.TableName = "GAAUF";


                    // SetDefault runs on the table before the scaling and the decimal conversions
                    // below.
                    SetDefault(dtTemp);


                    Queue quePara = new Queue();
                    quePara.Enqueue("GAKG1");
                    quePara.Enqueue("GAKG3");
                    quePara.Enqueue("GAKG5");
                    quePara.Enqueue("GAKG6");
                    DivideBy100(dtTemp, quePara);
                    Double zunedat = 0;
                    Double zunedatPRSum = 0;
                    zunedatPRSum = System.Convert.ToDouble(dwABPOS["WFAENDDATE"].ToString());
                    foreach (DataRow dwUI in dtTemp.Rows)
                    {
                        zunedat = System.Convert.ToDouble(dwUI["ZUNEUDAT"].ToString());
                        if (zunedatPRSum < zunedat)
                        {
                            zunedatPRSum = zunedat;
                        }
                        // '颜色
                        sPara = "GAFARBE";
                        byte[] bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI[sPara].ToString().Trim());
                        string sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwUI[sPara] = sGbk;

                        // ISUM counts every yarn row, including ones not described below, so the
                        // summary's colour count is the full row count.
                        ISUM++;
                        sPara = dwUI["GAKG1"].ToString().Trim();
                        dKG1 = System.Convert.ToDecimal(sPara);

                        sPara = dwUI["GAKG3"].ToString().Trim();
                        dKG3 = System.Convert.ToDecimal(sPara);

                        sPara = dwUI["GAKG5"].ToString().Trim();
                        dKG5 = System.Convert.ToDecimal(sPara);

                        sPara = dwUI["GAKG6"].ToString().Trim();
                        dKG6 = System.Convert.ToDecimal(sPara);

                        // Only yarns whose GAKG1 exceeds GAKG5 are described. The text labels
                        // GAKG1, GAKG3, GAKG5 and GAKG6 as total need, reserved, issued and
                        // consumed.
                        if (dKG1 > dKG5)
                        {
                            sPara = "";
                            sPara = sPara + dwUI["GAART"].ToString().Trim() + ".";
                            sPara = sPara + dwUI["GAVAR"].ToString().Trim() + ".";
                            sPara += dwUI["GAFARBE"].ToString().Trim();
                            sPara = sPara + "总需求" + dKG1.ToString() + "kg,";
                            sPara = sPara + "已留位" + dKG3.ToString() + "kg,";
                            sPara = sPara + "已发纱" + dKG5.ToString() + "kg,";
                            sPara = sPara + "已消耗" + dKG6.ToString() + "kg.";
                            // Issued minus consumed is listed as remaining yarn. E.g. GAKG5 50 and
                            // GAKG6 20 add 30.
                            if (dKG5 - dKG6 > 0)
                            {
                                string sART;
                                string sVAR;
                                string sFARBE;
                                sART = dwUI["GAART"].ToString().Trim();
                                sVAR = dwUI["GAVAR"].ToString().Trim();
                                sFARBE = dwUI["GAFARBE"].ToString().Trim();

                                sOrderSuc = sOrderSuc + sART + "." + sVAR + "." + sFARBE + ".剩余纱线：" + (dKG5 - dKG6).ToString() + ";";
                            }

                            // The shortfall is need minus reserved minus issued. E.g. 100 − 30 −
                            // 50 = 20 appends "待料@20kg". When the result is zero or below, only
                            // the description is kept.
                            if (dKG1 - dKG3 - dKG5 > 0)
                            {
                                sOrderPre = sOrderPre + sPara + "待料@" + (dKG1 - dKG3 - dKG5).ToString() + "kg;";
                            }
                            else
                            {
                                sOrderPre = sOrderPre + sPara + ";";
                            }

                        }
                    }


                    sOrderPre += "***";
                    sOrderPre = sOrderPre.Replace(";***", "");
                    sOrderPre = sOrderPre.Replace("***", "");
                    // When no described yarn carries a shortfall, the per-yarn text is dropped for
                    // the all-arrived sentence. E.g. three rows give "共3色纬纱都已到位。". GWEFTINFO keeps
                    // its ';' separators.
                    if (sOrderPre.Contains("待料"))
                    {
                        sOrderPre = "共" + ISUM.ToString() + "色纬纱，其中" + sOrderPre;
                    }
                    else
                    {
                        sOrderPre = "共" + ISUM.ToString() + "色纬纱都已到位。";
                    }
                    dwABPOS["GWEFTINFO"] = sOrderPre;
                    Tracer.Verbose(" 纬纱信息", sOrderPre);
                    Tracer.Speak(" 纬纱信息" + sOrderPre);
                    sOrderSuc += "***";
                    sOrderSuc = sOrderSuc.Replace(";***", "");
                    sOrderSuc = sOrderSuc.Replace("***", "");
                    // WEFTYARNSTATUS gets one remaining-yarn line per yarn.
                    sOrderSuc = sOrderSuc.Replace(";", Environment.NewLine);
                    dwABPOS["WEFTYARNSTATUS"] = sOrderSuc;
                    Tracer.Speak(sOrderSuc);
                    dsABPOS.Merge(dsReturn);





                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
            return dsABPOS;
        }
        // '后整理和织厂
        public System.Data.DataSet GetABFOLGE(System.Data.DataRow dwABPOS)
        {
            DataSet dsABPOS = new DataSet();
            DataSet dsReturn = new DataSet();
            DataTable dtTemp = null;
            try
            {

                OracleCommand cmd = OracleDB.CreateCommand();

                // The plain join drops steps whose ABFLIEFNR has no LIEFDAT row. GLOOMNUM is the
                // three ABFM fields concatenated as text.
                cmd.CommandText = @" SELECT DISTINCT LSLIEFNA,LSNAME1,ABFMNRKRS||ABFMLFDNR||ABFMPOS AS GLOOMNUM,ABFISTARTDAT
 FROM ABFOLGE F,LIEFDAT L 
 WHERE ABFMANDANT='00' 
 AND  ABFAUFKRS=:ABFAUFKRS AND ABFAUFLFD=:ABFAUFLFD AND ABFAUFPOS=:ABFAUFPOS 
 AND F.ABFLIEFNR=L.LSLIEFNR";


                cmd.Parameters.Add("ABFAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABFAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABFAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();
                dsReturn = Connect2Proxy(cmd);
                string sOrderNow = "";
                string sOrderPre = "";
                string sOrderSuc = "";
                if (dsReturn.Tables.Count > 0)
                {
                    dtTemp = dsReturn.Tables[0];
                    dtTemp.TableName = "ABFOLGE";
                    string sPara = "";
                    string sGbk;
                    byte[] bts;

                    foreach (DataRow dwUI in dtTemp.Rows)
                    {

                        //工厂
                        sPara = "LSNAME1";
                        bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwUI[sPara].ToString().Trim());
                        sGbk = Encoding.GetEncoding("gb2312").GetString(bts);
                        dwUI[sPara] = sGbk;

                        // Supplier names are compared after decoding. Empty names give ";" and are
                        // skipped.
                        sOrderNow = dwUI["LSNAME1"].ToString().Trim() + ";";

                        if (!sOrderPre.Contains(sOrderNow) && sOrderNow != ";")
                        {
                            sOrderPre += sOrderNow;
                        }

                        sOrderNow = dwUI["GLOOMNUM"].ToString().Trim() + ";";
                        // Values of exactly "000000" are left out of the list.
                        if (!sOrderSuc.Contains(sOrderNow) && sOrderNow != "000000;")
                        {
                            sOrderSuc += sOrderNow;
                        }
                        // Overwritten for each step, so the last row in result order sets
                        // GSTARTDATE, stored as trimmed text.
                        dwABPOS["GSTARTDATE"] = dwUI["ABFISTARTDAT"].ToString().Trim();

                    }
                    sOrderPre += "***";
                    sOrderPre = sOrderPre.Replace(";***", "");
                    sOrderPre = sOrderPre.Replace("***", "");
                    sOrderPre = sOrderPre.Replace(";", Environment.NewLine);
                    dwABPOS["GPRODUCER"] = sOrderPre;


                    sOrderSuc += "***";
                    sOrderSuc = sOrderSuc.Replace(";***", "");
                    sOrderSuc = sOrderSuc.Replace("***", "");
                    sOrderSuc = sOrderSuc.Replace(";", Environment.NewLine);
                    dwABPOS["GLOOMNUM"] = sOrderSuc;

                    Tracer.Verbose(" 织造厂", sOrderPre);


                    dsABPOS.Merge(dsReturn);
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
            return dsABPOS;
        }
        // '生成一条车间生产单信息
        public override void BuildABPOS(DataRow dwABPOS)
        {
            // Clone copies only the columns and NewRow is detached, so the lookups write into a
            // row outside the table. The original row changes once, in the finally block.
            DataRow dwUIABPOS = dwABPOS.Table.Clone().NewRow();
            ArrayList OrderDINums = new ArrayList();
            ArrayList OrderPRNums = new ArrayList();
            dwUIABPOS.ItemArray = dwABPOS.ItemArray;
            DataSet dsReturn = new DataSet();
            this.ABPOS = dwUIABPOS["ABPAUFKRS"].ToString() + "." + dwUIABPOS["ABPAUFLFD"].ToString() + "." + dwUIABPOS["ABPAUFPOS"].ToString();


            // The label is only used as a prefix for error log entries from this method.
            ABPOS = ThreadCount.ToString() + ": " + ABPOS;
            try
            {
                // Order matters: GetReservedOrder fills VWORDERNUM before GetSBATCHNO reads it.
                // Most lookups catch their own errors, but a throw from GetVKPOS or
                // GetReservedOrder's helpers lands in the catch below and skips the rest.
                GetVKPOS(dwUIABPOS);   //留位信息
                GetFFABRICEINFOByDI(dwUIABPOS); //找DI订单

                GetReservedOrder(dwUIABPOS, ref OrderDINums, ref OrderPRNums);  //智能生产单
                GetABFOLGE(dwUIABPOS);  //找部属单
                
                GetSBATCHNO(dwUIABPOS); //订单浆纱单号码收集
                // The same row supplies the order key and receives the weft summary.
                GetMATYARNINFO(dwUIABPOS, dwUIABPOS);
            }
            catch (Exception err)
            {
                Tracer.Error(ABPOS + err.StackTrace, err);
            }
            finally
            {
                try
                {
                    // Runs even after a failure, so whatever fields were filled before the error
                    // still reach the caller's row.
                    dwABPOS.ItemArray = dwUIABPOS.ItemArray;

                    // The text keeps the <-FinishedJobs-> and <-TotalJobs-> tokens exactly as
                    // written, with ThreadID taken from the base class.
                    string status = "查询进展:[" + this.ThreadID + "] 完成<-FinishedJobs->/<-TotalJobs->";

                    EventDispatcher.Instance.RaiseStatus(status, StatusEventType.StartProgress);
                }
                catch (Exception err)
                {
                    Tracer.Error(ABPOS + err.StackTrace, err);
                }
            }


        }
    }
}
