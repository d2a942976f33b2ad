/*
 * Runs the report's workbook step end to end on fixed source tables. A data object supplies the
 * Excel agent, the report writes the WGGSUM totals and WBBEW details and ends by its print type,
 * and the test reads the saved .xls back with NPOI. Each print type is checked for the same saved
 * contents and for what it leaves behind: Excel's visibility or a printout file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WPFExcelReport;
using Xunit;

public class WorkbookTests
{
    /// <summary>
    /// The path the report is expected to save to, under the program's folder and named with
    /// today's date.
    /// </summary>
    static readonly string Saved = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "intex.w", "Report", "ZENVAREL",
        "Warehouse", "英邦每日坯布进仓" + DateTime.Now.ToString("yyyyMMdd") + ".xls");

    static DataTable Table(string name, string[] columns, params object[][] rows)
    {
        // Columns take the default string type, so every value, numbers included, goes in as text.
        DataTable table = new DataTable(name);
        foreach (string column in columns)
            table.Columns.Add(column);
        foreach (object[] row in rows)
            table.Rows.Add(row);
        return table;
    }

    // Fills the workbook as GenerateReport does and returns the report's Excel application.
    static Microsoft.Office.Interop.Excel._Application Report(string printType)
    {
        // Deleting first means the asserts can only pass on a workbook that this run wrote.
        File.Delete(Saved);
        Dictionary<string, object> dicParamater = new Dictionary<string, object>
            { { "Company", "ZENVAREL" }, { "ExcelFile", @"ZENVAREL\ZENVARELInventory.xls" } };
        ELNOVIKData data = new ELNOVIKData(dicParamater);
        Microsoft.Office.Interop.Excel._Application xlApp = data.exAgent._app;
        // Starting hidden makes the later Visible asserts show what the print type did.
        xlApp.Visible = false;
        DataSet source = new DataSet();
        // The first total has 0 metres and 0 pieces, which makes it the row the report is expected
        // to hide.
        source.Tables.Add(Table("WGGSUM", new[] { "ARTICLE", "WBBDPART", "FACTORY", "WBEWMTR", "PCNUM" },
            new object[] { "A1-F1-V1", "坯布部", "英邦织造厂", 0, 0 }, new object[] { "A2-F1-V1", "坯布部", "SOLTEVIA", 5, 1 }));
        source.Tables.Add(Table("WBBEW", new[] { "WBEWBUCHDAT", "DAT", "MACHINE", "FDISM", "TYPE", "ARTICLE", "WBBDPART",
            "FACTORY", "WBEWMTR", "PCNUM" }, new object[] { "20241104", "20241105", "M1-12-3", "1.5", "SAMPLE",
            "A1-F1-V1", "坯布部", "英邦织造厂", "12.35", "1" }));
        // The report is given the data object's Excel agent, so it writes to the workbook that
        // agent holds.
        ELNOVIKReport report = new ELNOVIKReport(dicParamater);
        report.dsSource = source;
        report.PrintType = printType;
        report.exAgent = data.exAgent;
        report.WriteExcelReport("EXCEL");
        return xlApp;
    }

    static string[] Row(ISheet sheet, int row, int firstCol, int lastCol)
    {
        // Reads cells with StringCellValue, so the checked cells must hold text; rows and columns
        // are counted from 1, as in Excel.
        return Enumerable.Range(firstCol - 1, lastCol - firstCol + 1)
            .Select(col => sheet.GetRow(row - 1).GetCell(col).StringCellValue).ToArray();
    }

    // The saved workbook holds the totals from F5, the detail rows from A505, and hides the zero total.
    static void AssertSavedWorkbook()
    {
        using (FileStream stream = File.OpenRead(Saved))
        {
            HSSFWorkbook book = new HSSFWorkbook(stream);
            ISheet sheet = book.GetSheetAt(book.ActiveSheetIndex);
            Assert.StartsWith("ELNOVIK", sheet.SheetName);
            Assert.Equal(new[] { "A1-F1-V1", "坯布部", "英邦织造厂", "0", "0" }, Row(sheet, 5, 6, 10));
            Assert.Equal(new[] { "A2-F1-V1", "坯布部", "SOLTEVIA", "5", "1" }, Row(sheet, 6, 6, 10));
            Assert.Equal(new[] { "20241104", "20241105", "M1-12-3", "1.5", "SAMPLE", "A1-F1-V1", "坯布部", "英邦织造厂",
                "12.35", "1" }, Row(sheet, 505, 1, 10));
            // Index 4 is row 5, the zero total, which is hidden; index 5 is row 6, the other
            // total, which stays visible.
            Assert.True(sheet.GetRow(4).ZeroHeight);
            Assert.False(sheet.GetRow(5).ZeroHeight);
        }
    }

    [Fact]
    public void JustExcelSavesTheWorkbookAndClosesExcel()
    {
        // JustExcel ends with Close, and Quit leaves Excel not visible.
        Assert.False(Report("JustExcel").Visible);
        AssertSavedWorkbook();
    }

    [Fact]
    public void DirectPrintPrintsTheVisibleRows()
    {
        string printout = Path.ChangeExtension(Saved, ".txt");
        File.Delete(printout);
        Report("DirectPrint");
        AssertSavedWorkbook();
        string printed = File.ReadAllText(printout);
        // The printout joins each visible row's cells with tabs, so the shown total appears and
        // the hidden zero total does not.
        Assert.Contains("A2-F1-V1\t坯布部\tSOLTEVIA\t5\t1", printed);
        Assert.DoesNotContain("英邦织造厂\t0\t0", printed);
    }

    [Fact]
    public void OpenExcelLeavesExcelVisible()
    {
        // OpenExcel returns after Show and before Close, so Excel stays visible.
        Assert.True(Report("OpenExcel").Visible);
        AssertSavedWorkbook();
    }
}
