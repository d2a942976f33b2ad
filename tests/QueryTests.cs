/*
 * Checks the report's query against the PostgreSQL database that IntexReptServBLClient reaches.
 * The test fills the source tables with known rows, runs BuildWBBST over a date range, and
 * compares the detail rows in WBBEW and the totals in WGGSUM with the values it expects. The
 * source tables must already exist there, because each run truncates and refills them. A second
 * query on the same data object checks that totals do not carry over between calls.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Linq;
using System.Text;
using CommonFunction;
using Npgsql;
using WPFExcelReport;
using Xunit;

public class QueryTests
{
    /// <summary>
    /// Builds the data object without the host's parameters, setting only the connection and the
    /// report client.
    /// </summary>
    static ELNOVIKData Data()
    {
        ELNOVIKData data = new ELNOVIKData();
        data.OracleDB = new OracleConnection("");
        data.proxy = new IntexReptServBLClient();
        return data;
    }

    static DataSet Query(ELNOVIKData data, string start, string end)
    {
        // Only WBSRTDATE and WBENTDATE get values, as yyyyMMdd text; the other two columns stay
        // null.
        DataTable tableUI = new DataTable("UIData");
        foreach (string column in new[] { "INVDATE", "LASTINVDATE", "WBSRTDATE", "WBENTDATE" })
            tableUI.Columns.Add(column, typeof(string));
        DataRow dwUI = tableUI.NewRow();
        dwUI["WBSRTDATE"] = start;
        dwUI["WBENTDATE"] = end;
        return data.BuildWBBST(dwUI);
    }

    // Text as the ERP's database holds it: GB2312 bytes read as ISO-8859-1.
    static string Stored(string text)
    {
        // Each byte becomes one character, so the query is expected to return the original text,
        // as the asserts on FACTORY and WBBDPART check.
        return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
    }

    static void Insert(NpgsqlConnection db, string table, params object[] values)
    {
        // Values are bound as @p0, @p1 and so on in order, so they must follow the table's column
        // order.
        NpgsqlCommand command = new NpgsqlCommand("INSERT INTO " + table + " VALUES ("
            + string.Join(", ", values.Select((value, i) => "@p" + i)) + ")", db);
        for (int i = 0; i < values.Length; i++)
            command.Parameters.AddWithValue("p" + i, values[i]);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Writes one movement to WBBEW and its matching WBBST row under the same key, with pos telling
    /// the movements apart; mtr is the raw metre value and date is the movement's date.
    /// </summary>
    static void Movement(NpgsqlConnection db, string pos, string type, string code, string article, int mtr, string date)
    {
        Insert(db, "WBBEW", "00", "RW", "000001", pos, "WS", "000001", "001", "001", "K1", article, "F1", "V1",
            type, code, "R", "YB", mtr, date, "20241104");
        Insert(db, "WBBST", "00", "RW", "000001", pos, "20241001", Stored("坯布部"), "M1", "0012", "03");
    }

    [Fact]
    public void QueryReadsBothBranchesInTheRangeDecodedAndTotalled()
    {
        using (NpgsqlConnection db = new NpgsqlConnection(IntexReptServBLClient.ConnectionString))
        {
            db.Open();
            // Emptying all five tables first keeps rows from earlier runs out of the counts.
            new NpgsqlCommand("TRUNCATE WBBEW, WBBST, ABFOLGE, LIEFDAT, WTGEW", db).ExecuteNonQuery();
            Insert(db, "ABFOLGE", "00", "WS", "000001", "001", "001", "L1");
            Insert(db, "LIEFDAT", "00", "L1", Stored("英邦织造厂"));
            Insert(db, "WTGEW", "00", "K1", "A1", "V1", 150);
            Insert(db, "WTGEW", "00", "K1", "A2", "V1", 160);
            // A1 gains 12345 and loses 2000 inside the range, A2 gains 5000 inside it, and the
            // 20241201 row falls after the range end of 20241130.
            Movement(db, "1", "13", "WB15", "A1", 12345, "20241105");
            Movement(db, "2", "13", "WB15", "A1", -2000, "20241106");
            Movement(db, "3", "10", "", "A2", 5000, "20241107");
            Movement(db, "4", "01", "", "A2", 7000, "20241201");
        }

        ELNOVIKData data = Data();
        DataSet result = Query(data, "20241101", "20241130");

        // Sorting by DAT gives a fixed order to check; only the three dates inside the range come
        // back.
        DataRow[] rows = result.Tables["WBBEW"].Select("", "DAT");
        Assert.Equal(new[] { "20241105", "20241106", "20241107" }, rows.Select(row => row["DAT"].ToString()));
        // The raw 12345 is expected as 12.35 metres and one piece, with the stored texts decoded.
        Assert.Equal(new object[] { "20241104", 1, 12.35m, "SAMPLE", "M1-12-3", "英邦织造厂", "坯布部" },
            new[] { "WBEWBUCHDAT", "PCNUM", "WBEWMTR", "TYPE", "MACHINE", "FACTORY", "WBBDPART" }.Select(c => rows[0][c]));
        // The negative movement is expected as minus one piece and minus 2 metres, and it carries
        // WBBST's date 20241001 rather than WBBEW's 20241104.
        Assert.Equal(new object[] { "20241001", -1, -2m }, new[] { "WBEWBUCHDAT", "PCNUM", "WBEWMTR" }.Select(c => rows[1][c]));
        Assert.Equal(new object[] { "UNKNOWN", "SOLTEVIA" }, new[] { "TYPE", "FACTORY" }.Select(c => rows[2][c]));

        // One total per article: A1 sums to 12.35 - 2 = 10.35 metres and 1 - 1 = 0 pieces, while
        // A2 keeps only its 5000 row, giving 5.0 metres and one piece.
        DataRow[] totals = result.Tables["WGGSUM"].Select("", "ARTICLE");
        Assert.Equal(2, totals.Length);
        Assert.Equal(new object[] { "A1-F1-V1", "坯布部", "英邦织造厂", 0 },
            new[] { "ARTICLE", "WBBDPART", "FACTORY", "PCNUM" }.Select(c => totals[0][c]));
        // A tolerance of six places absorbs floating-point error in the 10.35 sum.
        Assert.Equal(10.35, (double)totals[0]["WBEWMTR"], 6);
        Assert.Equal(new object[] { "A2-F1-V1", "SOLTEVIA", 1, 5.0 },
            new[] { "ARTICLE", "FACTORY", "PCNUM", "WBEWMTR" }.Select(c => totals[1][c]));

        // The screen keeps its data object: the next query's totals start afresh.
        Assert.Single(Query(data, "20241107", "20241107").Tables["WGGSUM"].Rows);

        // A data object made with the host's parameters, as a report makes it, filters and totals alike.
        DataSet reportResult = Query(new ELNOVIKData(new Dictionary<string, object>()) { OracleDB = data.OracleDB, proxy = data.proxy },
            "20241101", "20241130");
        // Expects three detail rows and two totals, the same as the first query.
        Assert.Equal(new[] { 3, 2 }, new[] { "WBBEW", "WGGSUM" }.Select(table => reportResult.Tables[table].Rows.Count));
    }

    [Fact]
    public void QueryWithNoRowsGivesAnEmptySet()
    {
        // A range that matches no row gives a DataSet with no tables, not an empty WBBEW table.
        Assert.Empty(Query(Data(), "19000101", "19000102").Tables);
    }
}
