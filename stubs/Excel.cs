// Stand-in for Excel's interop API (Microsoft.Office.Interop.Excel): Excel is a host program that
// can't run here, and no registry serves its interop assembly. It has only the members that
// ExcelAgent and ELNOVIK call, and reads and writes real .xls files through NPOI. The drive of a
// Windows path stands for the folder that the setting EXCEL_DRIVE names, the program's own folder by
// default. As the printer's stand-in, PrintOut writes the sheet's visible rows to a text file beside
// the workbook.
using System;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        bool Visible { get; set; }
    }

    public class Application : _Application
    {
        public bool Visible { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
            Visible = false;
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename)
        {
            using (FileStream stream = File.OpenRead(Workbook.Local(Filename)))
                return new Workbook(Filename, new HSSFWorkbook(stream));
        }
    }

    public class Workbook
    {
        internal readonly HSSFWorkbook book;
        internal string fullName;

        internal Workbook(string fullName, HSSFWorkbook book)
        {
            this.fullName = fullName;
            this.book = book;
        }

        /// <summary>The workbook's folder, as a Windows path.</summary>
        public string Path
        {
            get { return fullName.Substring(0, Math.Max(0, fullName.LastIndexOf('\\'))); }
        }

        public object ActiveSheet
        {
            get { return new Worksheet(this, book.GetSheetAt(book.ActiveSheetIndex)); }
        }

        public void SaveAs(object Filename)
        {
            fullName = (string)Filename;
            Save();
        }

        public void Save()
        {
            string file = Local(fullName);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            using (FileStream stream = File.Create(file))
                book.Write(stream);
        }

        public void Close(object SaveChanges)
        {
            if (true.Equals(SaveChanges))
                Save();
        }

        internal static string Local(string windowsPath)
        {
            string root = Environment.GetEnvironmentVariable("EXCEL_DRIVE") ?? AppDomain.CurrentDomain.BaseDirectory;
            string path = windowsPath.Length > 1 && windowsPath[1] == ':' ? windowsPath.Substring(2) : windowsPath;
            return System.IO.Path.Combine(root, path.Replace('\\', '/').TrimStart('/'));
        }
    }

    public class Worksheet
    {
        internal readonly Workbook workbook;
        internal readonly ISheet sheet;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            this.workbook = workbook;
            this.sheet = sheet;
        }

        public string Name
        {
            get { return sheet.SheetName; }
            set { workbook.book.SetSheetName(workbook.book.GetSheetIndex(sheet), value); }
        }

        public Range Cells
        {
            get { return new Range(this, 1, 1, 1, 1); }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            Range a = (Range)Cell1, b = (Range)Cell2;
            return new Range(this, Math.Min(a.row1, b.row1), Math.Min(a.col1, b.col1),
                Math.Max(a.row2, b.row2), Math.Max(a.col2, b.col2));
        }

        /// <summary>Puts a copy of the sheet after the sheet After and makes it the active one.</summary>
        public void Copy(object Before, object After)
        {
            HSSFWorkbook book = workbook.book;
            ISheet copy = book.CloneSheet(book.GetSheetIndex(sheet));
            book.SetSheetOrder(copy.SheetName, book.GetSheetIndex(((Worksheet)After).sheet) + 1);
            sheet.IsSelected = false;
            book.SetActiveSheet(book.GetSheetIndex(copy));
        }

        public void PrintOut()
        {
            var lines = from IRow row in sheet
                        where !row.ZeroHeight
                        orderby row.RowNum
                        select string.Join("\t", row.Cells.Select(Range.CellText));
            File.WriteAllLines(System.IO.Path.ChangeExtension(Workbook.Local(workbook.fullName), ".txt"), lines);
        }
    }

    public class Range
    {
        static readonly DataFormatter formatter = new DataFormatter();
        readonly Worksheet worksheet;
        internal readonly int row1, col1, row2, col2;

        internal Range(Worksheet worksheet, int row1, int col1, int row2, int col2)
        {
            this.worksheet = worksheet;
            this.row1 = row1;
            this.col1 = col1;
            this.row2 = row2;
            this.col2 = col2;
        }

        /// <summary>The cell at RowIndex and ColumnIndex, counted from 1 at the range's first cell.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = row1 + Convert.ToInt32(RowIndex) - 1, col = col1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(worksheet, row, col, row, col);
            }
        }

        /// <summary>The first cell's value; setting it sets every cell of the range.</summary>
        public object Value2
        {
            get
            {
                ICell cell = worksheet.sheet.GetRow(row1 - 1)?.GetCell(col1 - 1);
                if (cell == null || cell.CellType == CellType.Blank)
                    return null;
                return cell.CellType == CellType.Numeric ? (object)cell.NumericCellValue : cell.ToString();
            }
            set
            {
                foreach (IRow row in Rows(true))
                    for (int col = col1 - 1; col < col2; col++)
                    {
                        ICell cell = row.GetCell(col) ?? row.CreateCell(col);
                        if (value is double)
                            cell.SetCellValue((double)value);
                        else
                            cell.SetCellValue(Convert.ToString(value));
                    }
            }
        }

        /// <summary>The text that all the range's cells show, or null where they differ.</summary>
        public object Text
        {
            get
            {
                var texts = Rows(false).SelectMany(row => Enumerable.Range(col1 - 1, col2 - col1 + 1)
                    .Select(col => CellText(row?.GetCell(col)))).Distinct().ToList();
                return texts.Count == 1 ? texts[0] : null;
            }
        }

        public Range EntireRow
        {
            get { return new Range(worksheet, row1, 1, row2, 256); }
        }

        public object Hidden
        {
            set
            {
                foreach (IRow row in Rows(true))
                    row.ZeroHeight = (bool)value;
            }
        }

        internal static string CellText(ICell cell)
        {
            return cell == null ? "" : formatter.FormatCellValue(cell);
        }

        /// <summary>The range's rows; a row with no cells is made where create is true, else null.</summary>
        System.Collections.Generic.IEnumerable<IRow> Rows(bool create)
        {
            for (int row = row1 - 1; row < row2; row++)
                yield return worksheet.sheet.GetRow(row) ?? (create ? worksheet.sheet.CreateRow(row) : null);
        }
    }
}
