/*
 * Runs the purchase-receipt query window. SetUp takes the Oracle connection and service proxy from
 * the host's parameter dictionary and builds the UIData schema. Window_Loaded creates the row dwUI
 * from that schema, and btnQuery_Click fills it from the text boxes and the four date fields
 * before passing it to VALRITRAData. The result is merged into setUI and bound to MasterDg. The
 * date pickers only store text that the next query reads, and btnEXCEL_Click exports whatever
 * setUI holds at that moment through VALRITRAReport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ReflectionStudio.Core.Events;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using INTEX.DataBase.Tools;
using Microsoft.Office.Interop.Excel;
using System.Diagnostics;
using Visibility = System.Windows.Visibility;
using ReflectionStudio.Core.Helpers;

using ReflectionStudio.Core;
using ReflectionStudio.Components.UserControls;
using Microsoft.Win32;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Controls.Ribbon;
using System.Windows.Shell; 
namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for VALRITRA.xaml
    /// </summary>
    public partial class VALRITRA : DocumentBase
	{
        public System.Data.OracleClient.OracleCommand orlReadCommand = new System.Data.OracleClient.OracleCommand();
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        /// <summary>
        /// Kept so each export can build its own VALRITRAData and VALRITRAReport from the same host
        /// parameters.
        /// </summary>
        private Dictionary<string, object> dicParamater;
        public DataSet dsResult;
        /// <summary>
        /// m_Data serves queries and date parsing for the window's lifetime, while m_DataX is
        /// replaced on every export.
        /// </summary>
        private VALRITRAData m_Data;
        private VALRITRAData m_DataX;
        public System.Data.DataSet dsParamaters;
        public DataRow dwABPOS = null;
        /// <summary>
        /// Holds the last query result and is the source for both the grid and the export, so both
        /// show the same rows.
        /// </summary>
        public System.Data.DataSet setUI = new System.Data.DataSet();

        /// <summary>
        /// Date filter text from the pickers. Each stays empty until a date is chosen, and
        /// btnQuery_Click fills in defaults when it finds one empty.
        /// </summary>
        private string fromdndate = "";
        private string enddndate = "";
        private string fromdate = "";
        private string enddate = "";

        public INTEXDBC INTEXDBC;

        /// <summary>
        /// A row of tableUI that is never added to the table. It only carries the filter values to
        /// GetEKGB and stays null until Window_Loaded runs.
        /// </summary>
        DataRow dwUI = null;
        DataTable tableUI = null;
		public VALRITRA()
			: base()
		{
			InitializeComponent();
			Name = "采购入库统计";
		}

        public override void SetUp(System.Collections.Generic.Dictionary<string, object> dicParamater)
        {
            base.SetUp(dicParamater);
            InitializeComponent();
          
            this.dicParamater = dicParamater;
            // Both keys must be in the dictionary. A missing key throws here, before m_Data and
            // INTEXDBC are created.
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];
            orlReadCommand = OracleDB.CreateCommand();
            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";
            // The query object gets the window's connection and proxy because GetEKGB creates its
            // commands from OracleDB.
            m_Data = new VALRITRAData();
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
            INTEXDBC = new INTEXDBC(OracleDB, proxy);

            // Column names must match the keys read by VALRITRAData.GetEKGB.
            tableUI = new DataTable("UIData");
            tableUI.Columns.Add("FROMDNDATE", typeof(string));
            tableUI.Columns.Add("ENDDNDATE", typeof(string));
            tableUI.Columns.Add("FROMDATE", typeof(string));
            tableUI.Columns.Add("ENDDATE", typeof(string));
            tableUI.Columns.Add("FKRS", typeof(string));
            tableUI.Columns.Add("FLFD", typeof(string));
            tableUI.Columns.Add("SUPP", typeof(string));
            tableUI.Columns.Add("ARTICLE", typeof(string));
        }

        void InitDataBinding()
        {

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // Needs tableUI from SetUp. If this throws, the error is only logged and dwUI
                // stays null, so every later query fails inside the catch of btnQuery_Click.
                dwUI = tableUI.NewRow();

                InitDataBinding();
                txtFKRS.Focus();              
  
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }
        
        private void btnQuery_Click(object sender, System.EventArgs e)
        {
            try
            {
                using (new LongOperation(this, "读取符合条件的记录"))
                {
                    // Clear removes rows but keeps the tables from earlier merges. After a failed
                    // query the grid therefore shows an empty WASTAMM table, not the old rows.
                    setUI.Clear();
                    setUI.AcceptChanges();

                    string strFKRS = txtFKRS.Text.Trim();
                    // The zero prefix turns an empty box into the no-filter values '000000' and
                    // '00000000', and turns a short number such as 123 into '000123'.
                    string strFLFD = m_Data.Right("000000" + txtFLFD.Text.Trim(), 6);
                    string strSupp = m_Data.Right("00000000" + txtSUPP.Text.Trim(), 8);
                    string strArticle = txtARTICLE.Text.Trim();

                    // An empty order category becomes 'AA', which GetEKGB treats as any category.
                    if (strFKRS == "")
                    { strFKRS = "AA"; }
                    // Empty dates get defaults that cover every date: receipt from 0 to "99999999"
                    // turns the receipt filter off, order dates from "20000000" to "99999999". The
                    // defaults stay in the fields for later queries until a date is picked again.
                    if (fromdndate == "")
                    { fromdndate = "0"; }
                    if (enddndate == "")
                    { enddndate = "99999999"; }
                    if (fromdate == "")
                    { fromdate = "20000000"; }
                    if (enddate == "")
                    { enddate = "99999999"; }

                    dwUI["FROMDNDATE"] = fromdndate; dwUI["ENDDNDATE"] = enddndate; dwUI["FROMDATE"] = fromdate; dwUI["ENDDATE"] = enddate;
                    dwUI["FKRS"] = strFKRS; dwUI["FLFD"] = strFLFD; dwUI["SUPP"] = strSupp; dwUI["ARTICLE"] = strArticle;
                    // BuildVALRITRAData returns an empty set when the query fails, so this merge
                    // adds no rows and the error has already been logged.
                    setUI.Merge(m_Data.BuildVALRITRAData(dwUI));
                    MasterDg.DataContext = setUI.Tables["WASTAMM"];

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
		}
        private void btnEXCEL_Click(object sender, RoutedEventArgs e)
        {
            // Each export creates a fresh VALRITRAData from the dictionary to get an Excel agent.
            // Excel stays hidden while the workbook is built.
            m_DataX = new VALRITRAData(dicParamater);
            
            m_DataX.exAgent._app.Visible=false;
            m_DataX.OracleDB = OracleDB;
            m_DataX.proxy = proxy;
            VALRITRAReport tempReport = new VALRITRAReport(dicParamater);
            // No query runs here. The report writes the rows of the last query, or none if no
            // query has run.
            tempReport.dsSource = setUI;
            tempReport.PrintType = "OpenExcel";
            tempReport.exAgent = m_DataX.exAgent;           
            tempReport.WriteExcelReport("OpenExcel");
            
        }
                      
        private void txtART_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Only the Enter key starts the query. btnQuery_Click ignores its sender and
            // arguments, so null is passed for both.
            if (e.Key != Key.Return)
                return;

            btnQuery_Click(null, null);
        }

        private void FROM_DN_DATE_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Clearing first means that if GetDate throws, the field stays empty and the next
                // query uses the default instead of a stale date.
                fromdndate = "";
                fromdndate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void END_DN_DATE_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                enddndate = "";
                enddndate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void END_DATE_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                enddate = "";
                enddate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void FROM_DATE_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                fromdate = "";
                fromdate = m_Data.GetDate(sender);
            }
            catch (Exception ex)
            {
                ReflectionStudio.Core.Events.Tracer.Error(ex.StackTrace, ex);
            }
        }
	}
}
