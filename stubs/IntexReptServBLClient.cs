// Stand-in for the report server's client: the report server and the ERP's Oracle database can't be
// had here. It runs the SQL it is given on the PostgreSQL database that the setting REPORT_DB (a
// connection string) names, the local database "intex" by default, and sends the rows back as the
// server does: column names in upper case, and a DataSet with no tables when no row comes back.
using System;
using System.Data;
using Npgsql;

namespace CommonFunction
{
    public class IntexReptServBLClient
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("REPORT_DB")
            ?? "Host=localhost;Username=intex;Password=intex;Database=intex";

        public DataSet GetDataSet(string sql)
        {
            DataSet result = new DataSet();
            DataTable table = new DataTable();
            using (NpgsqlConnection connection = new NpgsqlConnection(ConnectionString))
            {
                new NpgsqlDataAdapter(sql, connection).Fill(table);
            }
            if (table.Rows.Count == 0)
                return result;
            foreach (DataColumn column in table.Columns)
                column.ColumnName = column.ColumnName.ToUpperInvariant();
            result.Tables.Add(table);
            return result;
        }
    }
}
