using System.Collections;
using System.Collections.Generic;
using System.Data;
using ExcelX.ExcelLib;

namespace CommonFunction
{
    /// <summary>
    /// The base of a workbook report: the detail columns to write, the source tables, the Excel
    /// agent that writes them and how the report ends.
    /// </summary>
    public class BaseReport
    {
        public ArrayList columns = new ArrayList();
        public DataSet dsSource;
        public string PrintType;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>
        /// Saves the filled workbook, then ends the report by PrintType: "DirectPrint" prints it and
        /// closes Excel, "OpenExcel" leaves Excel open and visible for the user to look it over, and
        /// "JustExcel" closes Excel.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            exAgent.Save();
            if (PrintType == "OpenExcel")
            {
                exAgent.Show();
                return;
            }
            if (PrintType == "DirectPrint")
                exAgent.PrintOut();
            exAgent.Close();
        }
    }
}
