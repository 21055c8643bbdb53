using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using INTEX.DataBase.Tools;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Npgsql;
using ReflectionStudio.Core.Helpers;
using Xunit;

namespace WPFExcelReport.Tests
{
    /// <summary>
    /// The query and export jobs on rows put into the report-service stand-in's database.
    /// </summary>
    public class PurchaseReceiptTests
    {
        /// <summary>
        /// IntexReptServBLClient runs every command on this database, and the constructor writes to
        /// it directly.
        /// </summary>
        private const string ConnectionString = "Host=localhost;Username=valritra;Password=valritra;Database=valritra";
        private readonly Dictionary<string, object> dicParamater = new Dictionary<string, object>();
        private readonly VALRITRAData m_Data = new VALRITRAData();

        public PurchaseReceiptTests()
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                // The tables are emptied first, so each test sees only the rows below and nothing
                // an earlier test or run left.
                new NpgsqlCommand("TRUNCATE EKKOPF, EKPOS, LIEFDAT, GPDAT, GSDAT", connection).ExecuteNonQuery();
                // Names go in as GB2312 bytes, which the query has to decode; the first test
                // asserts that the Chinese text comes back.
                Insert(connection, "LIEFDAT", "00", "00001001", Gb2312("华纺织造"));
                Insert(connection, "LIEFDAT", "00", "00002002", Gb2312("东方染料"));
                Insert(connection, "GSDAT", "00", "YARN-40S", "000", Gb2312("纯棉纱"));
                Insert(connection, "GSDAT", "00", "DYE-RED", "000", Gb2312("活性红"));
                Insert(connection, "EKKOPF", "00", "AB", "000123", "00001001", 20260105m, "P01");
                Insert(connection, "EKKOPF", "00", "AB", "000456", "00002002", 20260210m, "P02");
                // Quantity and price are stored scaled: the export expects 100000 as 1000 and
                // 12500 as 12.5, so quantities are divided by 100 and prices by 1000.
                Insert(connection, "EKPOS", "00", "AB", "000123", "001", "PO", "YARN-40S", "000", 100000m, 12500m);
                Insert(connection, "EKPOS", "00", "AB", "000456", "001", "PO", "DYE-RED", "000", 5000m, 80000m);
                // Two receipts of one position, 40000 and 60000, give two report rows of the same
                // order, with 400 and 600.
                Insert(connection, "GPDAT", "00", "AB", "000123", "001", 40000m, 20260110m);
                Insert(connection, "GPDAT", "00", "AB", "000123", "001", 60000m, 20260120m);
                Insert(connection, "GPDAT", "00", "AB", "000456", "001", 5000m, 20260215m);
            }
            // Joined as VALRITRA.SetUp joins it.
            dicParamater["OracleDB"] = new OracleConnection("Data Source=localhost/INTEX");
            dicParamater["proxy"] = new IntexReptServBLClient(ConnectionString);
            dicParamater["Company"] = "EVBEREL";
            dicParamater["ExcelFile"] = @"EVBEREL\EVBERELReport.xls";
            // m_Data was made with no settings, so its connection and proxy are set here; the
            // proxy runs its commands.
            m_Data.OracleDB = (OracleConnection)dicParamater["OracleDB"];
            m_Data.proxy = (IntexReptServBLClient)dicParamater["proxy"];
        }

        private static string Gb2312(string text)
        {
            // ISO-8859-1 maps each byte to the character of the same code, so each GB2312 byte of
            // the text becomes one character of the stored string.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(text));
        }

        private static void Insert(NpgsqlConnection connection, string table, params object[] values)
        {
            // The placeholders @p0, @p1 and so on are bound in order, so the values must follow
            // the column order of the table.
            var names = values.Select((value, i) => "@p" + i).ToArray();
            var command = new NpgsqlCommand("INSERT INTO " + table + " VALUES (" + string.Join(",", names) + ")", connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue(names[i], values[i]);
            command.ExecuteNonQuery();
        }

        /// <summary>Builds the UI row as btnQuery_Click does from the filter boxes and picked dates.</summary>
        private DataTable Query(string fkrs = "", string flfd = "", string supp = "", string article = "",
            string fromdate = "", string enddate = "", string fromdndate = "", string enddndate = "")
        {
            var tableUI = new DataTable("UIData");
            foreach (string column in new[] { "FROMDNDATE", "ENDDNDATE", "FROMDATE", "ENDDATE", "FKRS", "FLFD", "SUPP", "ARTICLE" })
                tableUI.Columns.Add(column, typeof(string));
            DataRow dwUI = tableUI.NewRow();
            // Empty date boxes become open ranges, from 0 or 20000000 up to 99999999, compared as
            // yyyyMMdd.
            dwUI["FROMDNDATE"] = fromdndate == "" ? "0" : fromdndate;
            dwUI["ENDDNDATE"] = enddndate == "" ? "99999999" : enddndate;
            dwUI["FROMDATE"] = fromdate == "" ? "20000000" : fromdate;
            dwUI["ENDDATE"] = enddate == "" ? "99999999" : enddate;
            dwUI["FKRS"] = fkrs == "" ? "AA" : fkrs;
            // The order number is padded to the six digits of the keys, so "123" becomes "000123";
            // SUPP is padded to eight, so "2002" becomes "00002002".
            dwUI["FLFD"] = m_Data.Right("000000" + flfd, 6);
            dwUI["SUPP"] = m_Data.Right("00000000" + supp, 8);
            dwUI["ARTICLE"] = article;
            var setUI = new DataSet();
            // The result is merged into a fresh set so that it can be read by table name.
            setUI.Merge(m_Data.BuildVALRITRAData(dwUI));
            return setUI.Tables["WASTAMM"];
        }

        private static string[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
        }

        [Fact]
        public void QueryFiltersAndDecodesNames()
        {
            DataTable all = Query();
            // Order numbers show the company and the number without leading zeros, so AB and
            // 000123 give AB-123; there is one row per receipt.
            Assert.Equal(new[] { "AB-123", "AB-123", "AB-456" }, Column(all, "ORDERNO"));
            Assert.Equal(new[] { "20260110", "20260120", "20260215" }, Column(all, "GPEINDAT"));
            Assert.Equal(new[] { "华纺织造", "华纺织造", "东方染料" }, Column(all, "SUPPNAME"));
            Assert.Equal(new[] { "纯棉纱", "纯棉纱", "活性红" }, Column(all, "ARTDES"));

            Assert.Equal(new[] { "AB-123", "AB-123" }, Column(Query(fkrs: "AB", flfd: "123"), "ORDERNO"));
            Assert.Equal(new[] { "AB-456" }, Column(Query(supp: "2002"), "ORDERNO"));
            // Part of the article number is enough: 40S selects YARN-40S.
            Assert.Equal(new[] { "YARN-40S", "YARN-40S" }, Column(Query(article: "40S"), "ARTICLE"));
            Assert.Equal(new[] { "AB-456" }, Column(Query(fromdate: "20260201", enddate: "20260228"), "ORDERNO"));
            // Receipt dates filter receipts, not orders: of the two receipts of AB-123, only the
            // one of 20260120 falls in range.
            Assert.Equal(new[] { "20260120" }, Column(Query(fromdndate: "20260115", enddndate: "20260131"), "GPEINDAT"));
            Assert.Equal(new[] { "20260110" }, Column(Query(enddndate: "20260115"), "GPEINDAT"));
        }

        [Fact]
        public void ExportWritesQueriedRowsIntoReport()
        {
            // Each run gets a fresh folder, so the export path holds nothing but the files written
            // below.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            dicParamater["ROOTDRIVE"] = root;
            string expected = Path.Combine(root, "采购部", "采购入库统计" + DateTime.Now.ToString("yyyyMMdd") + ".xls");
            Directory.CreateDirectory(Path.GetDirectoryName(expected));
            // This stands for an export made earlier today, which the failed export must leave
            // untouched.
            File.WriteAllText(expected, "an earlier export of the same day");
            var setUI = new DataSet();
            setUI.Merge(Query().DataSet);

            // As btnEXCEL_Click joins it, with a file type that launches nothing.
            var m_DataX = new VALRITRAData(dicParamater);
            m_DataX.exAgent._app.Visible = false;
            var report = new VALRITRAReport(dicParamater);
            report.dsSource = setUI;
            report.exAgent = m_DataX.exAgent;
            // A workbook that cannot be made, here for want of its template, leaves the earlier export.
            string template = Path.Combine(PathHelper.ApplicationPath, "Report", "EVBEREL", "EVBERELReport.xls");
            File.Move(template, template + ".away");
            // There is no catch: the test needs WriteExcelReport to end without throwing when the
            // template is missing, and finally puts the template back either way.
            try { report.WriteExcelReport("Test"); }
            finally { File.Move(template + ".away", template); }
            Assert.Equal("an earlier export of the same day", File.ReadAllText(expected));
            report.WriteExcelReport("Test");

            // The report may build its path with backslashes, so they are turned into the platform
            // separator before comparing.
            Assert.Equal(expected, report.filename.Replace('\\', Path.DirectorySeparatorChar));
            ISheet sheet;
            using (FileStream stream = File.OpenRead(expected))
                sheet = new HSSFWorkbook(stream).GetSheetAt(0);
            Assert.Equal(new[] { "采购单号", "供应商", "供应商名称", "下单日期", "物料", "物料描述", "采购数量", "入库数量", "入库日期", "单价", "计划单号" },
                sheet.GetRow(0).Cells.Select(cell => cell.StringCellValue).ToArray());
            // QTY, INQTY and PRICE are numeric cells, the other columns text.
            object[][] rows =
            {
                new object[] { "AB-123", "1001", "华纺织造", "20260105", "YARN-40S", "纯棉纱", 1000.0, 400.0, "20260110", 12.5, "P01" },
                new object[] { "AB-123", "1001", "华纺织造", "20260105", "YARN-40S", "纯棉纱", 1000.0, 600.0, "20260120", 12.5, "P01" },
                new object[] { "AB-456", "2002", "东方染料", "20260210", "DYE-RED", "活性红", 50.0, 50.0, "20260215", 80.0, "P02" },
            };
            // The sheet holds the header plus one row per receipt, and no other row.
            Assert.Equal(rows.Length + 1, sheet.PhysicalNumberOfRows);
            for (int i = 0; i < rows.Length; i++)
                Assert.Equal(rows[i], sheet.GetRow(i + 1).Cells.Select(cell =>
                    cell.CellType == CellType.Numeric ? (object)cell.NumericCellValue : cell.StringCellValue).ToArray());
            // Deletes the temporary root along with the export in it.
            Directory.Delete(root, true);
        }
    }
}
