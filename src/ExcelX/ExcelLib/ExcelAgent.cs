using System;
using Microsoft.Office.Interop.Excel;

namespace ExcelX.ExcelLib
{
    /// <summary>
    /// Fills a report workbook through Excel's interop API: it opens the template, makes the
    /// report's sheet from the template's sheet in a workbook of its own, writes, reads and hides
    /// cells there, and saves, prints, shows or closes the workbook.
    /// </summary>
    public class ExcelAgent
    {
        public Application _app = new Application();
        public string Company;
        public string strExcelFile;
        Workbook workbook;
        Worksheet sheet;

        public void Open(string file)
        {
            workbook = _app.Workbooks.Open(file);
        }

        /// <summary>
        /// Copies the template's sheet, names the copy prefix + sheetName + stamp + suffix, and saves
        /// the workbook as fileName in the template's folder. The cells are written to the copy.
        /// </summary>
        public void CreateNewSheet(string fileName, string sheetName, string stamp, string prefix, string suffix)
        {
            Worksheet template = (Worksheet)workbook.ActiveSheet;
            template.Copy(Type.Missing, template);
            sheet = (Worksheet)workbook.ActiveSheet;
            sheet.Name = prefix + sheetName + stamp + suffix;
            workbook.SaveAs(workbook.Path + "\\" + fileName);
        }

        public void SetCellValue(int row, int col, string value, bool asNumber)
        {
            Cell(row, col).Value2 = asNumber ? (object)Convert.ToDouble(value) : value;
        }

        public object GetCellValue(int row, int col)
        {
            return Cell(row, col).Value2;
        }

        /// <summary>
        /// The text that all the range's cells share, or "" where they differ.
        /// </summary>
        public string GetRangeValue(int row1, int row2, int col1, int col2)
        {
            return Convert.ToString(sheet.get_Range(sheet.Cells[row1, col1], sheet.Cells[row2, col2]).Text);
        }

        public void HideRows(int row1, int col1, int row2, int col2)
        {
            sheet.get_Range(sheet.Cells[row1, col1], sheet.Cells[row2, col2]).EntireRow.Hidden = true;
        }

        public void Save()
        {
            workbook.Save();
        }

        public void PrintOut()
        {
            sheet.PrintOut();
        }

        public void Show()
        {
            _app.Visible = true;
        }

        public void Close()
        {
            workbook.Close(false);
            _app.Quit();
        }

        Range Cell(int row, int col)
        {
            return (Range)sheet.Cells[row, col];
        }
    }
}
