using System;
using System.IO;
using Microsoft.Office.Interop.Excel;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// Builds a workbook through Excel: a working copy of a template, filled cell by cell.
    /// Rows and columns count from 1, as in Excel.
    /// </summary>
    public class ExcelAgent
    {
        public Application _app = new Application();
        public string Company;
        public string strExcelFile;
        public string FileName;
        private Workbook workbook;
        private Worksheet sheet;

        public void Open(string path)
        {
            workbook = _app.Workbooks.Open(path);
        }

        /// <summary>
        /// Copies the open workbook to the temporary file name and goes on working on the copy.
        /// </summary>
        public void CreateNewSheet(string name, string standard, string plan, string docNoType, string x)
        {
            FileName = Path.Combine(Path.GetTempPath(), name);
            workbook.SaveCopyAs(FileName);
            workbook.Close();
            workbook = _app.Workbooks.Open(FileName);
        }

        public void SetCurrentSheet(int index)
        {
            sheet = workbook.Worksheets[index];
        }

        /// <summary>
        /// Writes the table's rows, without header, from the given cell on.
        /// </summary>
        public void DataTableToExcel(System.Data.DataTable table, int row, int column)
        {
            for (int i = 0; i < table.Rows.Count; i++)
                for (int j = 0; j < table.Columns.Count; j++)
                    sheet.Cells[row + i, column + j].Value2 = table.Rows[i][j];
        }

        public void SetCellValue(int row, int column, object value, bool flag)
        {
            sheet.Cells[row, column].Value2 = value;
        }

        /// <summary>
        /// Turns the text in the block into numbers wherever it reads as one.
        /// </summary>
        public void BatchConvert2Number(int row1, int column1, int row2, int column2)
        {
            for (int row = row1; row <= row2; row++)
                for (int column = column1; column <= column2; column++)
                {
                    Range cell = sheet.Cells[row, column];
                    double number;
                    if (double.TryParse(Convert.ToString(cell.Value2), out number))
                        cell.Value2 = number;
                }
        }

        /// <summary>
        /// Closes an open workbook of that name, so that its file can be replaced.
        /// </summary>
        public void CheckWorkBook(string name)
        {
            Workbook open = _app.Workbooks.Find(book => Path.GetFileNameWithoutExtension(book.Name) == name);
            if (open != null)
                open.Close();
        }

        /// <summary>
        /// Saves the workbook under name, or under FileName when name is empty.
        /// </summary>
        public void Save(string name)
        {
            workbook.SaveAs(name == "" ? FileName : name);
        }

        /// <summary>
        /// Closes the workbook, if one was opened.
        /// </summary>
        public void Close()
        {
            if (workbook != null)
                workbook.Close();
        }
    }
}
