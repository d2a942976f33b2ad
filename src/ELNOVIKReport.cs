/*
 * Fills an Excel template with the query results: the WGGSUM totals go near the top of a new sheet
 * and the WBBEW detail rows start further down, and then rows whose checked cells read "0" are
 * hidden. WriteExcelReport opens the template through exAgent, creates a dated sheet, fills it
 * from dsSource and leaves the final output to the base report. exAgent, dsSource and PrintType
 * must be set before WriteExcelReport is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;
using CommonFunction;

namespace WPFExcelReport
{
    public class ELNOVIKReport : BaseReport
    {
        string strCompany = "ZENVAREL";
        string strExcelFile = "";

        string sheetName = "";
        string Standard = "WGGMOV";

        string filePath = @"C:\intex.w\Report\ZENVAREL\ZENVARELPlanningReport.xls";
        public ELNOVIKReport()
            : base()
        {


        }

        /// <summary>
        /// Requires Company and ExcelFile in the dictionary. The columns list sets which WBBEW
        /// columns each detail row writes, and in what order.
        /// </summary>
        public ELNOVIKReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            strExcelFile = "ZENVAREL\\ZENVARELInventory.xls";
            columns.Add("WBEWBUCHDAT");
            columns.Add("DAT");
            columns.Add("MACHINE");
            columns.Add("FDISM");
            columns.Add("TYPE");
            columns.Add("ARTICLE");
            columns.Add("WBBDPART");
            columns.Add("FACTORY");
            columns.Add("WBEWMTR");
            columns.Add("PCNUM");
        }



        /// <summary>
        /// The first coordinate advances once per data row and the second once per column. Totals
        /// start at (xStart, yStart) and take every WGGSUM column in table order. Detail rows
        /// restart at row 505 in column 1, whatever yStart was, and write only the listed columns.
        /// With the 5 and 6 that WriteExcelReport passes, more than 500 total rows would reach row
        /// 505, where the detail rows write over them. A missing table throws, and the catch only
        /// traces the error.
        /// </summary>
        public void FillInExcelData(ArrayList columns, DataSet setSource, int xStart = 2, int yStart = 1)
        {

            try
            {
                int xval = xStart;
                int yval = yStart;
                
                DataTable dtSumData = setSource.Tables["WGGSUM"];
                
                //填入库存总值
                foreach (DataRow dwSumData in dtSumData.Rows)
                {
                    yval = yStart;
                    foreach (DataColumn dwColumn in dtSumData.Columns)
                    {
                        exAgent.SetCellValue(xval, yval, dwSumData[dwColumn.ColumnName].ToString(), false);
                        yval++;
                    }
                    xval++;
                }

                xval = 505;
                yStart = 1;

                //填入原始数据
                DataTable dtRawData = setSource.Tables["WBBEW"];
                foreach (DataRow dwRawData in dtRawData.Rows)
                {
                    yval = yStart;
                    foreach (string col in columns)
                    {
                        exAgent.SetCellValue(xval, yval, dwRawData[col].ToString(), false);
                        yval++;
                    }
                    xval++;
                }


                HideNullRows();

            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);

            }

        }

        /// <summary>
        /// Scans rows 5 to 500 and trims the text GetRangeValue returns for columns 9 to 10; a row
        /// whose text equals "0" is hidden. If totals start in column 6 and WGGSUM keeps the column
        /// order ELNOVIKData defines, columns 9 and 10 hold WBEWMTR and PCNUM.
        /// </summary>
        void HideNullRows()
        {
            int i, Start, End;
            int NullRows;
            try
            {
                NullRows = 0;
                Start = 1;
                End = 1;
                object LastRowValue = exAgent.GetCellValue(1, 1);
                Start = 5;
                End = 500;
                int colStart = 9;
                int colEnd = 10;

                for (i = Start; i <= End; i++)
                {
                    LastRowValue = (exAgent.GetRangeValue(i, i, colStart, colEnd)).Trim();

                    if ((string)(LastRowValue) == "0")
                    {
                        NullRows++;
                        exAgent.HideRows(i, colStart, i, colEnd);
                    }

                }

            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);

            }
        }


        /// <summary>
        /// Opens the template from the fixed report folder and names the output with today's date
        /// as yyyyMMdd. It passes CreateNewSheet the current short time with colons removed, so a
        /// short time of 14:05 gives 1405. The sheet is then filled from row 5, column 6, and the
        /// base class finishes the output for the given file type.
        /// </summary>
        public override void WriteExcelReport(string fileType)
        {
            string fileName = "";
            string reportSheetName = "ELNOVIK";            

            strExcelFile = "ZENVAREL\\ZENVARELInventory.xls";
            string strSourceFile = @"C:\intex.w\Report\" + strExcelFile;

            exAgent.Open(strSourceFile);
            exAgent.Company = strCompany;
            exAgent.strExcelFile = strExcelFile;

            //--------------------------------
            // 存储文件到
            //--------------------------------
            string now = DateTime.Now.ToString("yyyyMMdd");
            fileName = string.Format("{0}{1}", @"Warehouse\",  "英邦每日坯布进仓" + now+ ".xls");
            string strTime = DateTime.Now.ToShortTimeString().Replace(":", "");
            exAgent.CreateNewSheet(fileName, reportSheetName, strTime, "", "");
 
 
            FillInExcelData(columns, dsSource, 5, 6);
 
            base.WriteExcelReport(fileType);

        }




    }




}
