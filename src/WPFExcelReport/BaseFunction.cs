/*
 * A base for the report data classes. Each query method builds an Oracle command keyed on the
 * row's ABPAUFKRS, ABPAUFLFD and ABPAUFPOS and runs it through Connect2Proxy, which sends only the
 * SQL text and the parameter values to the proxy. It then names the first returned table, scales
 * the stored quantities down with the Divide helpers and re-decodes the text columns. Errors are
 * traced and the DataSet built so far is returned. Subclasses override BuildABPOS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Text;
using ReflectionStudio.Core.Events;//Tracer

namespace WPFExcelReport
{
    public class BaseFunction
    {
        /// <summary>
        /// Used here only to create commands. The SQL runs through the proxy, so this connection is
        /// never opened in this class.
        /// </summary>
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public ExcelAgent exAgent;
        public string ABPOS = "";
        public int ThreadID;

        public BaseFunction()
        {
        }

        /// <summary>
        /// This constructor only creates exAgent, so OracleDB and proxy stay null. The query
        /// methods then fail inside their try block and return an empty DataSet.
        /// </summary>
        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        public BaseFunction(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string _User)
        {
            OracleDB = _OracleDB;
            proxy = _proxy;
        }

        // 通过报表服务器执行查询
        public DataSet Connect2Proxy(OracleCommand cmd)
        {
            // Only each parameter's name and value are carried over, not its OracleType. If two
            // parameters share a name, the later value wins.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (OracleParameter para in cmd.Parameters)
            {
                parameters[para.ParameterName] = para.Value;
            }
            return proxy.GetData(cmd.CommandText, parameters);
        }

        public void DivideBy10(DataTable dtTemp, Queue quePara)
        {
            Divide(dtTemp, quePara, 10);
        }

        public void DivideBy100(DataTable dtTemp, Queue quePara)
        {
            Divide(dtTemp, quePara, 100);
        }

        public void DivideBy1000(DataTable dtTemp, Queue quePara)
        {
            Divide(dtTemp, quePara, 1000);
        }

        // INTEX 的数量以 10、100、1000 倍存储
        void Divide(DataTable dtTemp, Queue quePara, decimal divisor)
        {
            // Enumerating the Queue does not dequeue, so the same queue can be reused. Columns
            // that are not in the table are skipped and DBNull cells are left as they are. For
            // example, 12345 through DivideBy100 becomes 123.45, written back into the same cell.
            foreach (string sPara in quePara)
            {
                if (!dtTemp.Columns.Contains(sPara))
                {
                    continue;
                }
                foreach (DataRow dwTemp in dtTemp.Rows)
                {
                    if (dwTemp[sPara] != DBNull.Value)
                    {
                        dwTemp[sPara] = Convert.ToDecimal(dwTemp[sPara]) / divisor;
                    }
                }
            }
        }

        // 空值置为 0 或空字符串
        public void SetDefault(DataTable dtTemp)
        {
            foreach (DataColumn dc in dtTemp.Columns)
            {
                foreach (DataRow dwTemp in dtTemp.Rows)
                {
                    if (dwTemp[dc] == DBNull.Value)
                    {
                        // Only string columns get an empty string. Every other column type, dates
                        // included, is given int 0.
                        dwTemp[dc] = dc.DataType == typeof(string) ? (object)"" : 0;
                    }
                }
            }
        }

        public string Right(string sValue, int iLength)
        {
            // Keeps the last iLength characters: Right("ABC123", 3) gives "123". A string no
            // longer than iLength comes back whole.
            return sValue.Length <= iLength ? sValue : sValue.Substring(sValue.Length - iLength);
        }

        /// <summary>
        /// Does nothing here. The host calls it once per row, on its single worker thread.
        /// </summary>
        public virtual void BuildABPOS(DataRow dwABPOS)
        {
        }

        // 订单的留位信息：留位到客单时带出客单数量、交期、标准批号和客户简称
        public virtual DataSet GetVKPOS(DataRow dwABPOS)
        {
            // Starts empty so that a failure before the query returns a DataSet with no tables.
            // Callers that index Tables[0] must allow for that.
            DataSet dsReturn = new DataSet();
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                // VKPOS is joined only when ABAVKAUFTYP is 'K'. Reservations of any other type
                // come back with null customer columns. STDBATCHNO joins three trimmed fields with
                // ';'.
                cmd.CommandText = @"SELECT DISTINCT M.ABAVKAUFTYP,M.ABAVKAUFKRS,M.ABAVKAUFLFD,M.ABAVKAUFPOS,M.ABARESMG AS ABARESQTY,
V.VKPMENGE1,V.VKPWUTERM,V.VKPPOSTYP,TRIM(V.VKPKDARTNR)||';'||TRIM(V.VKPKDBEZ)||';'||TRIM(V.VKPKDFARBNR) AS STDBATCHNO,K.KDKUNDNA
 FROM ABAUFM M
 LEFT JOIN VKPOS V ON M.ABAVKAUFTYP='K' AND V.VKPMANDANT=M.ABAMANDANT AND V.VKPAUFKRS=M.ABAVKAUFKRS AND V.VKPAUFLFD=M.ABAVKAUFLFD AND V.VKPAUFPOS=M.ABAVKAUFPOS
 LEFT JOIN KDSTAMM K ON K.KDMANDANT=V.VKPMANDANT AND K.KDKUNDNR=V.VKPKUNDNR
 WHERE M.ABAMANDANT='00' AND M.ABAAUFKRS=:ABPAUFKRS AND M.ABAAUFLFD=:ABPAUFLFD AND M.ABAAUFPOS=:ABPAUFPOS";
                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();
                dsReturn = Connect2Proxy(cmd);
                // Assumes the proxy returns at least one table; if it returns none, the exception
                // is caught below.
                DataTable dtTemp = dsReturn.Tables[0];
                dtTemp.TableName = "ABAUFM";
                Queue quePara = new Queue();
                quePara.Enqueue("VKPMENGE1");
                DivideBy100(dtTemp, quePara);
                // Without this Clear, VKPMENGE1 would be divided again by 1000. As it stands, an
                // ABARESMG of 250000 becomes 250.
                quePara.Clear();
                quePara.Enqueue("ABARESQTY");
                DivideBy1000(dtTemp, quePara);
                foreach (DataRow dwTemp in dtTemp.Rows)
                {
                    // A null customer column decodes from DBNull's empty text, so it ends up as an
                    // empty string rather than DBNull.
                    Decode(dwTemp, "STDBATCHNO");
                    Decode(dwTemp, "KDKUNDNA");
                }
            }
            catch (Exception err)
            {
                // If the failure comes after Connect2Proxy, the returned table may be only partly
                // scaled or decoded.
                Tracer.Error(err.StackTrace, err);
            }
            return dsReturn;
        }

        // 留位到该订单的订单
        public virtual DataSet GetReservedOrder(DataRow dwABPOS, ref ArrayList listDIOrder, ref ArrayList listPROrder, string OrderNum = "")
        {
            DataSet dsReturn = new DataSet();
            try
            {
                OracleCommand cmd = OracleDB.CreateCommand();
                // This is the reverse of GetVKPOS. It matches rows whose reservation fields point
                // at this row's order key. EXTPRODUCER takes the highest supplier name over all
                // routing steps, and rows are sorted by KRS, LFD, POS.
                cmd.CommandText = @"SELECT DISTINCT P.ABPAUFART,P.ABPAUFKRS,P.ABPAUFLFD,P.ABPAUFPOS,P.ABPSOLLMENGE1,P.ABPSOLLMENGE8,P.ABPWVDAT,P.ABPLIEFDAT,P.ABPERLDAT,D.BSFBEZ,
(SELECT MAX(L.LSNAME1) FROM ABFOLGE F,LIEFDAT L WHERE F.ABFMANDANT=P.ABPMANDANT AND F.ABFAUFKRS=P.ABPAUFKRS AND F.ABFAUFLFD=P.ABPAUFLFD AND F.ABFAUFPOS=P.ABPAUFPOS AND F.ABFLIEFNR=L.LSLIEFNR) AS EXTPRODUCER
 FROM ABAUFM M
 JOIN ABPOS P ON P.ABPMANDANT=M.ABAMANDANT AND P.ABPAUFKRS=M.ABAAUFKRS AND P.ABPAUFLFD=M.ABAAUFLFD AND P.ABPAUFPOS=M.ABAAUFPOS
 LEFT JOIN BSFARB D ON D.BSFMANDANT=P.ABPMANDANT AND D.BSFKART=P.ABPART AND D.BSFKVAR=TRIM(P.ABPVAR) AND D.BSFKFARBE=P.ABPFARBE
 WHERE M.ABAMANDANT='00' AND M.ABAVKAUFKRS=:ABPAUFKRS AND M.ABAVKAUFLFD=:ABPAUFLFD AND M.ABAVKAUFPOS=:ABPAUFPOS
 ORDER BY 2,3,4";
                cmd.Parameters.Add("ABPAUFKRS", OracleType.NVarChar).Value = dwABPOS["ABPAUFKRS"].ToString();
                cmd.Parameters.Add("ABPAUFLFD", OracleType.NVarChar).Value = dwABPOS["ABPAUFLFD"].ToString();
                cmd.Parameters.Add("ABPAUFPOS", OracleType.NVarChar).Value = dwABPOS["ABPAUFPOS"].ToString();
                dsReturn = Connect2Proxy(cmd);
                DataTable dtTemp = dsReturn.Tables[0];
                dtTemp.TableName = "RESERVEDORDER";
                Queue quePara = new Queue();
                quePara.Enqueue("ABPSOLLMENGE1");
                // Only ABPSOLLMENGE1 is scaled. ABPSOLLMENGE8 comes back as stored.
                DivideBy100(dtTemp, quePara);
                foreach (DataRow dwTemp in dtTemp.Rows)
                {
                    Decode(dwTemp, "BSFBEZ");
                    Decode(dwTemp, "EXTPRODUCER");
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
            return dsReturn;
        }

        // INTEX 以 Latin-1 读出的 GB2312 文字
        void Decode(DataRow dwTemp, string sPara)
        {
            // The value is trimmed before re-encoding. Characters outside Latin-1 become '?' and
            // cannot be recovered.
            byte[] bts = Encoding.GetEncoding("ISO-8859-1").GetBytes(dwTemp[sPara].ToString().Trim());
            dwTemp[sPara] = Encoding.GetEncoding("gb2312").GetString(bts);
        }
    }
}
