/*
 * Writes the query result to an Excel workbook and opens it. WriteExcelReport fixes the template,
 * the target folder and a file name built from the report title and today's date. ServerShareFile
 * then has CreateFile open the template, add a sheet, fill it from dsSource through
 * FillInExcelData and save it, and moves the saved file into the target folder. The caller must
 * set exAgent and dsSource before WriteExcelReport runs. Errors at each step are logged rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ReflectionStudio.Core.Events;
using System.Data.OleDb;
using System.Data.OracleClient;
using INTEX.DataBase.Tools;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Visibility = System.Windows.Visibility;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core;
using ReflectionStudio.Components.UserControls;

namespace WPFExcelReport
{
    class VALRITRAReport : BaseReport
	{
        public System.Data.OracleClient.OracleCommand orlReadCommand = new System.Data.OracleClient.OracleCommand();
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        private Dictionary<string, object> dicParamater;
        public DataSet dsResult;
        public DataSet setUI = new DataSet();
        private string CellName = "";
        private string CellValue = "";
        private Dictionary<string, int> qpplan = new Dictionary<string, int>();

        private string ABPAUFFKRS;
        private string ABPAUFFLFD;
        private string ABPAUFFPOS;
        private string DocType;
        private string strCompany;
        private string strExcelFile;

        public VALRITRAReport()
            : base()
        {

        }
        public VALRITRAReport(System.Collections.Generic.Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            // Company and ExcelFile must be in the dictionary or construction throws. Without
            // ROOTDRIVE, the output root falls back to a fixed local folder.
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            if (dicParamater.ContainsKey("ROOTDRIVE"))
            {
                Root = dicParamater["ROOTDRIVE"].ToString();
            }
            else
            {
                Root = @"C:\IntexReport";
            }

        }

        public void FillInExcelData(DataSet setSource, int xStart = 2, int yStart = 1)	//从第二列开始复制	
        {
            try
            {				
               
				// tempData fixes both the column order and the text type of the sheet. Merge with
				// MissingSchemaAction.Ignore copies only the query columns named here, so a column
				// added to the SELECT stays out of the workbook until it is added below.
				DataTable tmpTable = setSource.Tables["WASTAMM"];
				DataTable tempData = new DataTable();
                tempData.Columns.Add("ORDERNO", typeof(String));
                tempData.Columns.Add("SUPP", typeof(String));
                tempData.Columns.Add("SUPPNAME", typeof(String));
                tempData.Columns.Add("EKKBDAT", typeof(String));
                tempData.Columns.Add("ARTICLE", typeof(String));
                tempData.Columns.Add("ARTDES", typeof(String));
                tempData.Columns.Add("QTY", typeof(String));
                tempData.Columns.Add("INQTY", typeof(String));
                tempData.Columns.Add("GPEINDAT", typeof(String));
                tempData.Columns.Add("PRICE", typeof(String));
                tempData.Columns.Add("SCHEDNO", typeof(String));
               
               
				//增加富余列
                tempData.Merge(tmpTable, false, MissingSchemaAction.Ignore);
                // The rows later handed to BatchConvert2Number run from 2 to iCount+1, matching
                // the start row 2 given here; with 5 data rows, that is rows 2 to 6.
                exAgent.DataTableToExcel(tempData, 2, 1);
                //成列后设置数据列格式
                //行数
                int iCount = tempData.Rows.Count;
                //从第1行第1列开始设序号
                exAgent.SetCellValue(1, 1, 1, false);
                //设置数字格式
                exAgent.BatchConvert2Number(2, 7, iCount + 1, 8);
                exAgent.BatchConvert2Number(2, 10, iCount + 1, 10);   
                // Cell 1,1 ends up holding this header text, replacing the value written just
                // above.
                exAgent.SetCellValue(1, 1, "采购单号", false);             
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }


        public override void WriteExcelReport(string fileType)
        {
            try
            {
                // These values override what the constructor read, so this report always uses the
                // EVBEREL template and the fixed template path.
                strCompany = "EVBEREL";
                strExcelFile = @"EVBEREL\EVBERELReport.xls";
                Standard = "EKGB";
                TemplatePath = Path.Combine(PathHelper.ApplicationPath, @"Report\EVBEREL\EVBERELReport.xls");
                destfolder = SetFolder(Root, "采购部");
                // The name carries only the date as yyyyMMdd, so a second export on the same day
                // replaces the first file.
                string strSYSDATE = DateTime.Now.ToString("yyyyMMdd");
				string spec = "采购入库统计" + strSYSDATE;
                exAgent.CheckWorkBook(spec);
                ServerShareFile("", year, month, spec, fileType);


             
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }


        /// <summary>
        /// The workbook is built under a temporary name and then moved over the target; an existing
        /// file of the same name is deleted first, once the workbook is built. KRS, year and month
        /// are not used here.
        /// </summary>
        private void ServerShareFile(String KRS, string year, string month, string spec, string fileType)
        {

            string filenameTemp = "";
            string source, dest;
            try
            {               
                // filename is the target path. If CreateFile fails it returns an empty string: the
                // existence check is then false, File.Move throws and the error is logged, and any
                // older file at the target is kept.
                filename = destfolder + @"\" + spec + ".xls";
                dest = filename;
                filenameTemp = CreateFile(spec);
                source = filenameTemp;
                if (File.Exists(dest) && File.Exists(source))
                {
                    File.Delete(dest);
                }
                File.Move(source, dest);
                // Only the OpenExcel type starts Excel on the moved file; for other types the file
                // is just left in the folder.
                if (fileType == "OpenExcel")
                    System.Diagnostics.Process.Start("EXCEL.EXE", filename);		
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            finally
            {
                // The temporary file remains only when the move did not happen, and deleting it
                // here leaves no stray copies after a failed export.
                if (File.Exists(filenameTemp))
                {
                    File.Delete(filenameTemp);
                }
            }

        }

        /// <summary>
        /// Returns the saved workbook path, or an empty string if any step fails. Close follows
        /// Save, and any failure, so the file is released before the caller moves it.
        /// </summary>
        private string CreateFile(string spec)
        {
            string fileNameNew = "";
            try
            {
                string DocNoType = "";
                // The template must be open before the sheet is created, and Company and
                // strExcelFile are given to the agent before CreateNewSheet runs.
                exAgent.Open(TemplatePath);
                exAgent.Company = strCompany;
                exAgent.strExcelFile = strExcelFile; 
                exAgent.CreateNewSheet(spec+".xls", Standard, spec, DocNoType, "");
                // Read right after CreateNewSheet; this is the path that ServerShareFile later
                // moves to the target.
                fileNameNew = exAgent.FileName;
                // The data goes into sheet 1, so that sheet must be active before FillInExcelData
                // runs.
                exAgent.SetCurrentSheet(1);//激活指定工作表
                FillInExcelData(dsSource);
				exAgent.Save("");

                

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            finally
            {
                exAgent.Close();
            }
            return fileNameNew;
        }
       
	}
}
