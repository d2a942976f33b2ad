using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ExcelX.ExcelLib;

namespace CommonFunction
{
    /// <summary>
    /// The base of a report's data object: the database connection, the report server's client that
    /// runs the report's SQL, and the Excel agent of a data object that fills a workbook.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public ExcelAgent exAgent;
        public string ABPOS;

        public BaseFunction()
        {
        }

        /// <summary>
        /// Builds a data object with its own Excel agent, for one report's workbook.
        /// </summary>
        public BaseFunction(Dictionary<string, object> dicParamater)
        {
            exAgent = new ExcelAgent();
        }

        /// <summary>
        /// Has the report server run the command's SQL and returns the DataSet it sends back.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand command)
        {
            return proxy.GetDataSet(command.CommandText);
        }

        /// <summary>
        /// Fills each empty cell with its column type's default value: "" for text, 0 for numbers.
        /// </summary>
        public void SetDefault(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    if (row[column] != DBNull.Value)
                        continue;
                    if (column.DataType == typeof(string))
                        row[column] = "";
                    else if (column.DataType.IsValueType)
                        row[column] = Activator.CreateInstance(column.DataType);
                }
            }
        }

        /// <summary>
        /// The last length characters of text, or all of it where it is shorter.
        /// </summary>
        public string Right(string text, int length)
        {
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }
    }
}
