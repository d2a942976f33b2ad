/*
 * Reads warehouse movement rows for a booking date range from Oracle through the service proxy and
 * decodes three text columns. It then drops rows whose movement code is not wanted and totals the
 * kept rows per article, part and factory. BuildWBBST is the entry point: it raises a start and a
 * finish status around GetRawData and copies its data set. GetRawData runs the query, calls
 * FilterData on each row, adds kept rows to the WGSummary entries in ListWGSummary, deletes the
 * dropped rows and copies the totals into the WGGSUM table. BuildTrisList sets the TrisInclude
 * string that FilterData checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;
using Microsoft.Win32;
using CommonFunction;
using System.Diagnostics;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// Turns one date range of warehouse stock movements into per-row detail (table WBBEW) and a
    /// per article, part and factory total (table WGGSUM) for the grids and the workbook.
    /// </summary>
    public class ELNOVIKData : BaseFunction
    {
        public bool flagRegenerateLastMonthData = false;// 条件中设置的
        /// <summary>
        /// Rebuilt at the start of every GetRawData pass; it holds one entry per distinct ARTICLE,
        /// WBBDPART and FACTORY among the kept rows.
        /// </summary>
        List<WGSummary> ListWGSummary; //返回结果

        public int ThreadCount = 0;
        private string OrderNum;

        ArrayList ListTris = new ArrayList();
        /// <summary>
        /// A list of movement codes, each followed by ";". FilterData keeps a row when its WBEWBS
        /// code plus ";" occurs in this string.
        /// </summary>
        private string TrisInclude = "";

        /// <summary>
        /// One instance lives for the whole object, so GetRawData clears it before refilling.
        /// </summary>
        DataTable tbWGSummary;
        public ELNOVIKData()
        {
            BuildTrisList();

            tbWGSummary = new DataTable("WGGSUM");
            tbWGSummary.Columns.Add("ARTICLE", typeof(string));
            tbWGSummary.Columns.Add("WBBDPART", typeof(string));
            tbWGSummary.Columns.Add("FACTORY", typeof(string));
            tbWGSummary.Columns.Add("WBEWMTR", typeof(double));
            tbWGSummary.Columns.Add("PCNUM", typeof(int));
        }

        /// <summary>
        /// Passes the dictionary on to BaseFunction and takes the WGGSUM table built by a temporary
        /// parameterless instance, so both constructors end with the same column layout.
        /// </summary>
        public ELNOVIKData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {
            BuildTrisList();
            tbWGSummary = new ELNOVIKData().tbWGSummary;
        }



        /// <summary>
        /// Sets TrisInclude to seven codes: 01, 10, 11, 13, 21, 27 and 32. It fills ListTris with
        /// one TrisType per code, each holding a sign and a label; codes in ListTris but not in
        /// TrisInclude, such as 12 or 20, are the ones FilterData drops.
        /// </summary>
        void BuildTrisList()
        {
            ListTris = new ArrayList();


            TrisType ttype = null;
            TrisInclude = "01;10;11;13;21;27;32;";
            ttype = new TrisType("01", "+", "净长");
            ListTris.Add(ttype);
            ttype = new TrisType("10", "+", "货物收入");
            ListTris.Add(ttype);
            ttype = new TrisType("11", "+", "货物收入");
            ListTris.Add(ttype);
            ttype = new TrisType("12", "-", "销售返回");
            ListTris.Add(ttype);
            ttype = new TrisType("13", "+", "产品录入");
            ListTris.Add(ttype);
            ttype = new TrisType("20", "-", "货物发出");
            ListTris.Add(ttype);
            ttype = new TrisType("21", "+", "货物进入");
            ListTris.Add(ttype);
            ttype = new TrisType("26", "-", "旧布卷减少");
            ListTris.Add(ttype);
            ttype = new TrisType("27", "+", "新布卷增加");
            ListTris.Add(ttype);
            ttype = new TrisType("31", "-", "发货");
            ListTris.Add(ttype);
            ttype = new TrisType("32", "+", "退货");
            ListTris.Add(ttype);
            ttype = new TrisType("36", "-", "生产消耗");
            ListTris.Add(ttype);
            ttype = new TrisType("40", "-", "等级修改减少");
            ListTris.Add(ttype);
            ttype = new TrisType("41", "-", "等级修改增加");
            ListTris.Add(ttype);
            ttype = new TrisType("42", "+", "库存修正减少");
            ListTris.Add(ttype);
            ttype = new TrisType("43", "+", "库存修正增加");
            ListTris.Add(ttype);
            ttype = new TrisType("48", "-", "生产差异-");
            ListTris.Add(ttype);
            ttype = new TrisType("49", "+", "生产差异+");
            ListTris.Add(ttype);
            ttype = new TrisType("51", "+", "消耗差异");
            ListTris.Add(ttype);
            ttype = new TrisType("61", "-", "留位");
            ListTris.Add(ttype);
            ttype = new TrisType("62", "+", "取消留位");
            ListTris.Add(ttype);
            ttype = new TrisType("64", "+", "留位剪布");
            ListTris.Add(ttype);
            ttype = new TrisType("65", "+", "锁定");
            ListTris.Add(ttype);
            ttype = new TrisType("66", "+", "解锁");
            ListTris.Add(ttype);
            ttype = new TrisType("69", "+", "其他修正");
            ListTris.Add(ttype);
            ttype = new TrisType("80", "+", "发票数量");
            ListTris.Add(ttype);
            ttype = new TrisType("88", "-", "价值更改-");
            ListTris.Add(ttype);
            ttype = new TrisType("89", "+", "价值更改");
            ListTris.Add(ttype);
            ttype = new TrisType("IN", "+", "系统自动调节");
            ListTris.Add(ttype);
        }


        /// <summary>
        /// Needs dwUI to hold WBSRTDATE and WBENTDATE; single quotes in them are doubled before
        /// they go into the SQL text. Returns an empty data set when the proxy gives back no table.
        /// On any exception it traces the error and rethrows, so BuildWBBST's catch handles it.
        /// </summary>
        public DataSet GetRawData(DataRow dwUI)
        {
            DataSet setResult = new DataSet();
            DataSet setWBBST = new DataSet();


            DataTable tbWBBEW = null;


            string Start = dwUI["WBSRTDATE"].ToString().Trim().Replace("'", "''");
            string End = dwUI["WBENTDATE"].ToString().Trim().Replace("'", "''");

            try
            {
                // The command is created on OracleDB but run through Connect2Proxy, which returns
                // a data set instead of a reader.
                OracleCommand cmdReadData = OracleDB.CreateCommand();
                // Both union branches filter WBEWBUCHDAT on the same range. The first joins
                // ABFOLGE, LIEFDAT and WTGEW and takes only code 13 with a fixed WBEWFC, with TYPE
                // taken from ABFAUFKRS and FACTORY from LSNAME1. The second takes codes 01 and 10
                // and fixes both columns as text. Both scale WBEWMTR by 0.001 to two places and
                // set PCNUM to -1 for negative quantities, else 1, so 12345 gives 12.35 and 1, and
                // -5000 gives -5 and -1. WBEWBUCHDAT becomes WBBEINDAT when negative, else
                // WBEWWERTDAT, and the booking date stays as DAT.
                cmdReadData.CommandText = 
                "SELECT /* +FIRST_ROWS*/  (CASE WHEN WBEWMTR < 0 THEN WBBEINDAT ELSE WBEWWERTDAT END ) AS WBEWBUCHDAT,WBEWBUCHDAT as DAT, "+
                "        DECODE(ABFAUFKRS, 'WS', 'SAMPLE', 'BULK') AS TYPE,         "+
                "        TRIM(WBEWART) || '-' || TRIM(WBEWFARBE) || '-' || TRIM(WBEWVAR) AS ARTICLE, "+
                "        WBEWBS,WBBDPART,TRIM(D.LSNAME1) AS FACTORY,WBEWFC,  "+
                "        (CASE  WHEN WBEWMTR < 0 THEN"+
                "          -1"+
                "        ELSE"+
                "          1"+
                "        END) AS PCNUM,"+
                "        ROUND((WBEWMTR) * 0.001, 2) AS WBEWMTR,E.WTGFDISM*0.01 AS FDISM, "+
				" 	   B.WBBWBMNRKRS||'-'||TO_NUMBER(B.WBBWBMLFDNR)||'-'||TO_NUMBER(B.WBBWBMPOS) AS MACHINE "+
                "   FROM WBBEW W, WBBST B, ABFOLGE C, LIEFDAT D,WTGEW E  "+
                "  WHERE W.WBEWMANDANT = B.WBBMANDANT "+
                "    AND W.WBEWRWKRS = B.WBBRWKRS  "+
                "    AND W.WBEWRWLFD = B.WBBRWLFD  "+
                "    AND W.WBEWPOS = B.WBBPOS "+
                "    AND W.WBEWMANDANT = C.ABFMANDANT  "+
                "    AND W.WBEWAUFKRS = C.ABFAUFKRS "+
                "    AND W.WBEWAUFLFD = C.ABFAUFLFD  "+
                "    AND W.WBEWAUFPOS = C.ABFAUFPOS "+
                "    AND W.WBEWAFOLGE = C.ABFAFOLGE "+
                "    AND C.ABFMANDANT = D.LSMANDANT "+
                "    AND C.ABFLIEFNR = D.LSLIEFNR "+
				"	AND W.WBEWMANDANT = E.WTGMANDANT  "+
                "    AND W.WBEWKUNDNR = E.WTGKUNDNR  "+
                "    AND W.WBEWART = E.WTGART "+
                "    AND W.WBEWVAR = E.WTGVAR "+
                "    AND WBEWWAKZ = 'R' "+
                "    AND WBEWBS = '13' "+
                "    AND WBEWFC = 'WB15    '  "+
                "    AND W.WBEWMANDANT = '00'"+
                "    AND W.WBEWLO = 'YB' "+
                " AND WBEWBUCHDAT>='"+Start+"' AND WBEWBUCHDAT<='"+End+"' "+
                "UNION ALL "+
                "SELECT /* +FIRST_ROWS*/  (CASE WHEN WBEWMTR < 0 THEN WBBEINDAT ELSE WBEWWERTDAT END ) AS WBEWBUCHDAT,WBEWBUCHDAT as DAT, "+
                "       'UNKNOWN' AS TYPE,  "+
                "        TRIM(WBEWART) || '-' || TRIM(WBEWFARBE) || '-' || TRIM(WBEWVAR) AS ARTICLE,  "+
                "        WBEWBS, WBBDPART, 'SOLTEVIA' AS FACTORY, WBEWFC, "+
                " (CASE WHEN WBEWMTR < 0 THEN -1 ELSE 1 END) AS PCNUM, "+
                " ROUND((WBEWMTR) * 0.001, 2) AS WBEWMTR,E.WTGFDISM*0.01 AS FDISM,  "+
				" 	   B.WBBWBMNRKRS||'-'||TO_NUMBER(B.WBBWBMLFDNR)||'-'||TO_NUMBER(B.WBBWBMPOS) AS MACHINE"+
                " FROM WBBEW W, WBBST B,WTGEW E  "+
                "  WHERE W.WBEWMANDANT = B.WBBMANDANT  "+
                "  AND W.WBEWRWKRS = B.WBBRWKRS   "+
                "    AND W.WBEWRWLFD = B.WBBRWLFD  "+
                "  AND W.WBEWPOS = B.WBBPOS   "+
				"	 AND W.WBEWMANDANT = E.WTGMANDANT  "+
                "    AND W.WBEWKUNDNR = E.WTGKUNDNR  "+
                "    AND W.WBEWART = E.WTGART "+
                "    AND W.WBEWVAR = E.WTGVAR "+
                "    AND W.WBEWMANDANT = '00'  "+
                "  AND w.WBEWWAKZ = 'R'   "+
                "    AND w.WBEWBS IN ('01', '10')  "+
                "  AND W.WBEWLO = 'YB' "+
                " AND WBEWBUCHDAT>='"+Start+"' AND WBEWBUCHDAT<='"+End+"' "
                ; 

                setWBBST = Connect2Proxy(cmdReadData);

                // When the proxy returns no table, setResult stays empty and neither WGGSUM nor
                // WBBEW reaches the caller.
                if (setWBBST.Tables.Count>0){
                    tbWBBEW = setWBBST.Tables[0];
     
                    // The rename lets the screen and the report find this table as WBBEW after
                    // merging.
                    tbWBBEW.TableName = "WBBEW";
                    SetDefault(tbWBBEW);


                    string columnName = "";
                    string decodedValue = "";
                    string ARTICLE = "";
                    List<DataRow> dltRows = new List<DataRow>();
                    string WBBDPART = "";
                    string FACTORY = "";
                    ListWGSummary = new List<WGSummary>();
                    foreach (DataRow dwWBBEW in tbWBBEW.Rows)
                    {
                        columnName = "ARTICLE";
                        // ARTICLE, WBBDPART and FACTORY are each trimmed, turned back into bytes
                        // as ISO-8859-1 (one byte per character) and read again as GB2312; the
                        // result replaces the column value.
                        byte[] from = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[columnName].ToString().Trim());
                        decodedValue = System.Text.Encoding.GetEncoding("gb2312").GetString(from);

                        dwWBBEW[columnName] = decodedValue;

                        columnName = "WBBDPART";
                        from = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[columnName].ToString().Trim());
                        decodedValue = System.Text.Encoding.GetEncoding("gb2312").GetString(from);

                        dwWBBEW[columnName] = decodedValue;

                        columnName = "FACTORY";
                        from = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwWBBEW[columnName].ToString().Trim());
                        decodedValue = System.Text.Encoding.GetEncoding("gb2312").GetString(from);

                        dwWBBEW[columnName] = decodedValue;
                        // Only rows that FilterData keeps feed the totals. Dropped rows are
                        // gathered in dltRows and deleted after the loop, not while Rows is being
                        // enumerated.
                        if (FilterData(dwWBBEW, ref dltRows) )
                        {
                            //--------------------
                            //根据筛选的数据，进行sum处理
                            //--------------------

                            ARTICLE = dwWBBEW["ARTICLE"].ToString().Trim();
                            WBBDPART = dwWBBEW["WBBDPART"].ToString().Trim();
                            FACTORY = dwWBBEW["FACTORY"].ToString().Trim();
                            int pcnum = Convert.ToInt16(dwWBBEW["PCNUM"].ToString());
                            double mtr = Convert.ToDouble(dwWBBEW["WBEWMTR"].ToString());

                            // Looks for an entry with the same three keys; at most one can exist,
                            // because a new one is added only when none matched. Example: two kept
                            // rows with one key, with WBEWMTR 12.5 and -3 and PCNUM 1 and -1, end
                            // as one entry with WBEWMTR 9.5 and PCNUM 0.
                            IEnumerable<WGSummary> query = from wbsum in ListWGSummary.Cast<WGSummary>() where 
                                                               wbsum.ARTICLE == ARTICLE && 
                                                               wbsum.WBBDPART == WBBDPART && 
                                                               wbsum.FACTORY == FACTORY
                                                           select wbsum;

                            WGSummary dwCurSum = null;
                            foreach (WGSummary ws in query)
                            {
                                dwCurSum = ws;
                                dwCurSum.PCNUM += pcnum;
                                ws.WBEWMTR += mtr;
                            }

                            // No match means this key combination is new, so its entry starts from
                            // this row's counts.
                            if ( dwCurSum == null)
                            {
                                dwCurSum = new WGSummary(FACTORY,ARTICLE, WBBDPART, pcnum, mtr);
                                ListWGSummary.Add(dwCurSum);
                            }
                        }
                        
                    }

                    //删除记录
                    foreach (DataRow dwWBBEW in dltRows)
                    {
                        // After the AcceptChanges that follows, none of the dropped rows remain in
                        // WBBEW, so the detail grid and the report see only kept rows.
                        dwWBBEW.Delete();
                    }
                    setWBBST.AcceptChanges();

                    //--------------------
                    // 写ListSummary到table中
                    //--------------------
                    DataRow dwNew = null;
                    // Without this Clear, totals from an earlier query on the same object would be
                    // merged again.
                    tbWGSummary.Clear();
                    foreach (WGSummary dwCurSum in ListWGSummary)
                    {
                        dwNew = tbWGSummary.NewRow();
                        dwNew["ARTICLE"] = dwCurSum.ARTICLE;
                        dwNew["WBBDPART"] = dwCurSum.WBBDPART;
                        dwNew["FACTORY"] = dwCurSum.FACTORY;
                        dwNew["PCNUM"] = dwCurSum.PCNUM;
                        dwNew["WBEWMTR"] = dwCurSum.WBEWMTR;
                        tbWGSummary.Rows.Add(dwNew);
                    }

                    // Both merges copy the tables by name into setResult, so the caller gets
                    // WGGSUM and WBBEW side by side.
                    setResult.Merge(tbWGSummary);
                    setResult.Merge(setWBBST);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);
                throw;
            }
            return setResult;
            
        }

        /// <summary>
        /// Returns true to keep a row. A WBEWBS code listed in TrisInclude is kept; otherwise the
        /// row is kept only for code 21 with WBEWFC WB16, and every other row is added to dltRows
        /// and gets false. Example: code 13 becomes "13;", which is found, so the row is kept; code
        /// 20 becomes "20;", which is not found, so the row is dropped. An empty code becomes ";",
        /// which the string contains, so that row is kept. If reading a column throws, the error is
        /// traced and the row is kept.
        /// </summary>
        private Boolean FilterData(DataRow dwWBBEW, ref List<DataRow> dltRows)
        {
            //--------------
            //过滤数据
            //--------------

            try
            {
                string swtype = dwWBBEW["WBEWBS"].ToString().Trim();
                string fc = dwWBBEW["WBEWFC"].ToString().Trim();
                //组合的数据不需要
                if ( !TrisInclude.Contains(swtype+";"))
                {
                    if (swtype == "21" && fc == "WB16")
                    {
                        return true;
                    }
                    dltRows.Add(dwWBBEW);
                    return false;
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e.StackTrace, e);

            }
            return true;
        }



        /// <summary>
        /// Wraps GetRawData between a start and a finished status and returns its tables merged
        /// into a new data set. If GetRawData throws, the error is traced here, the finished status
        /// is not raised, and an empty data set goes back, so the screen shows empty grids.
        /// </summary>
        public DataSet BuildWBBST(DataRow dwUI)
        {
            DataSet setResult = new DataSet();
            DataSet setRawData = new DataSet();

            try
            {
                EventDispatcher.Instance.RaiseStatus("查询开始", StatusEventType.Normal);
                //--------------------------------------
                // 读取原始数据
                //--------------------------------------
                setRawData = GetRawData(dwUI);

                setResult.Merge(setRawData);


                EventDispatcher.Instance.RaiseStatus("查询完成", StatusEventType.Finished);
                return setResult;

            }
            catch (Exception err)
            {
                Tracer.Error(ABPOS + err.StackTrace, err);
            }
            return setResult;

        }
    }
}
