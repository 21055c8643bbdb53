// Stand-in for Microsoft Excel and its interop assembly, which need COM and Excel itself: only the
// members that the Excel agent calls, handing on to NPOI to read and write real .xls workbooks.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible;
        public Workbooks Workbooks = new Workbooks();
    }

    public class Workbooks : List<Workbook>
    {
        /// <summary>
        /// This stub reads only the binary .xls format, whereas Excel opens any workbook format it
        /// knows.
        /// </summary>
        public Workbook Open(string filename)
        {
            Workbook workbook;
            using (FileStream stream = File.OpenRead(filename))
            {
                workbook = new Workbook(this, filename, new HSSFWorkbook(stream));
            }
            Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        private readonly Workbooks workbooks;
        private readonly HSSFWorkbook book;

        public Workbook(Workbooks workbooks, string fullName, HSSFWorkbook book)
        {
            this.workbooks = workbooks;
            FullName = fullName;
            this.book = book;
            Worksheets = new Sheets(book);
        }

        public string FullName { get; private set; }
        public string Name { get { return Path.GetFileName(FullName); } }
        public Sheets Worksheets { get; private set; }

        public void SaveCopyAs(string filename)
        {
            using (FileStream stream = File.Create(filename))
            {
                book.Write(stream);
            }
        }

        public void SaveAs(string filename)
        {
            SaveCopyAs(filename);
            FullName = filename;
        }

        /// <summary>
        /// This only drops the workbook from Workbooks and writes nothing; Excel's Close asks
        /// whether to save unsaved changes unless told not to.
        /// </summary>
        public void Close()
        {
            workbooks.Remove(this);
        }
    }

    /// <summary>The sheets of a workbook, counted from 1 as in Excel.</summary>
    public class Sheets
    {
        private readonly HSSFWorkbook book;

        public Sheets(HSSFWorkbook book)
        {
            this.book = book;
        }

        public Worksheet this[int index]
        {
            get { return new Worksheet(book.GetSheetAt(index - 1)); }
        }
    }

    public class Worksheet
    {
        public Worksheet(ISheet sheet)
        {
            Cells = new Range(sheet, 0, 0);
        }

        public Range Cells { get; private set; }
    }

    /// <summary>One cell; the indexer counts rows and columns from 1, as in Excel.</summary>
    public class Range
    {
        private readonly ISheet sheet;
        private readonly int row;
        private readonly int column;

        public Range(ISheet sheet, int row, int column)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        public Range this[int rowIndex, int columnIndex]
        {
            get { return new Range(sheet, row + rowIndex - 1, column + columnIndex - 1); }
        }

        public object Value2
        {
            get
            {
                ICell cell = sheet.GetRow(row)?.GetCell(column);
                if (cell == null)
                    return null;
                if (cell.CellType == CellType.Numeric)
                    return cell.NumericCellValue;
                return cell.StringCellValue;
            }
            set
            {
                IRow sheetRow = sheet.GetRow(row) ?? sheet.CreateRow(row);
                ICell cell = sheetRow.GetCell(column) ?? sheetRow.CreateCell(column);
                // A decimal is written here as text, whereas Excel stores a decimal as a number.
                if (value is double || value is int)
                    cell.SetCellValue(System.Convert.ToDouble(value));
                else
                    cell.SetCellValue(value == null ? null : value.ToString());
            }
        }
    }
}
