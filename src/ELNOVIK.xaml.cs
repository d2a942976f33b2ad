/*
 * Lets the user query warehouse stock movements for a date range, shows the detail rows and the
 * totals in two grids, and writes both to an Excel workbook. SetUp takes the Oracle connection and
 * service proxy from the shared parameter dictionary and fills the date boxes with today's date.
 * Window_Loaded creates the dwUI row, which btnQuery_Click fills with the start and end dates and
 * hands to ELNOVIKData.BuildWBBST. The query then merges the result into the setUI resource data
 * set, which the grids bind to and which GenerateReport passes to ELNOVIKReport. The workbook
 * therefore holds whatever the last query left in setUI.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using System.Data.OracleClient;
using CommonFunction;
using ExcelX.ExcelLib;
using System.Windows.Input;
using ReflectionStudio.Core.Helpers;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Database;
using Window = System.Windows.Window;


namespace WPFExcelReport
{
    public partial class ELNOVIK : ReflectionStudio.Components.UserControls.DocumentBase
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        Dictionary<string, object> dicParamater;
        ELNOVIKData m_Data;
        ELNOVIKData m_DataX;
        public DataSet setResult;
        /// <summary>
        /// Looked up from the control's resources by key on every read, so the grids, the query and
        /// the report all work on the same shared data set; when the key is missing,
        /// TryFindResource gives null and the cast passes that null on.
        /// </summary>
        public INTEXDataSet setUI
        {
            get
            {
                return (INTEXDataSet)TryFindResource("iNTEXDataSet");
            }
        }
        /// <summary>
        /// Built from tableUI's columns but never added to that table; it only carries WBSRTDATE
        /// and WBENTDATE from the query button to the data layer.
        /// </summary>
        DataRow dwUI;
        DatePicker dateChooser;

        private ELNOVIKReport m_rpt;

        /// <summary>
        /// True only while btnRegenerateLastInv_Click runs its query; btnQuery_Click copies it into
        /// the data object before each read.
        /// </summary>
        Boolean flagRegenerateLastMonthData = false;
        DataTable tableUI;
        string LASTINVDATE;
        DataSet setANINFOR = new DataSet();
        public ELNOVIK()
        {
            this.InitializeComponent();
            this.Name = "每日坯布进仓";
            this.Title = "每日坯布进仓";

        }

        /// <summary>
        /// Requires dicParamater to hold OracleDB and proxy under those keys; a missing key or a
        /// wrong type throws, and the catch only traces the error, so the control is left partly
        /// set up.
        /// </summary>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            try
            {

                base.SetUp(dicParamater);
                InitializeComponent();



                this.dicParamater = dicParamater;
                OracleDB = (OracleConnection)dicParamater["OracleDB"];
                proxy = (IntexReptServBLClient)dicParamater["proxy"];
                orlReadCommand = OracleDB.CreateCommand();
                orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";

                m_Data = new ELNOVIKData();


                m_Data.OracleDB = OracleDB;
                m_Data.proxy = proxy;

                // Defines the columns that dwUI will carry; Window_Loaded creates dwUI from this
                // table, so this step must run before the control loads.
                tableUI = new DataTable("UIData");
                tableUI.Columns.Add("INVDATE", typeof(string));
                tableUI.Columns.Add("LASTINVDATE", typeof(string));
                tableUI.Columns.Add("WBSRTDATE", typeof(string));
                tableUI.Columns.Add("WBENTDATE", typeof(string));

                    // Every month part gets a "00" prefix and goes through m_Data.Right with
                    // length 2. btnQuery_Click applies the same step to each date part before
                    // joining them.
                    txtBMONTH.Text = m_Data.Right("00" + DateTime.Now.Month, 2);
                txtBYEAR.Text = DateTime.Now.Year.ToString();
                txtBDAY.Text = DateTime.Now.Day.ToString();
                txtEMONTH.Text = m_Data.Right("00" + DateTime.Now.Month, 2);
                txtEYEAR.Text = DateTime.Now.Year.ToString();
                txtEDAY.Text = DateTime.Now.Day.ToString();
                flagRegenerateLastMonthData = false;
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);

            }
        }

        int ThreadCount = 0;
        int finishedcount = 0;
        int totalrecord = 0;
        public OracleCommand orlReadCommand = new OracleCommand();
        /// <summary>
        /// Joins year, month and day into Start and End strings and stores them in dwUI; GetRawData
        /// compares them as text with WBEWBUCHDAT, both ends inclusive. It needs Window_Loaded to
        /// have created dwUI first; otherwise writing to dwUI throws and the catch only traces the
        /// error.
        /// </summary>
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                finishedcount = 0;

                // AcceptChanges after Clear leaves setUI with no pending row states before the new
                // result is merged in.
                setUI.Clear();
                setUI.AcceptChanges();

                string BYEAR = txtBYEAR.Text;
                string BMONTH = m_Data.Right("00"+txtBMONTH.Text, 2);
                string BDAY = m_Data.Right("00"+txtBDAY.Text, 2);
                string EYEAR = txtEYEAR.Text;
                string EMONTH = m_Data.Right("00"+txtEMONTH.Text, 2);
                string EDAY = m_Data.Right("00"+txtEDAY.Text, 2);


                string Start = BYEAR + m_Data.Right("00" + BMONTH, 2) + m_Data.Right("00" + BDAY, 2);
                string End = EYEAR + m_Data.Right("00" + EMONTH, 2) + m_Data.Right("00" + EDAY, 2);


                dwUI["WBSRTDATE"] = Start;
                dwUI["WBENTDATE"] = End;

                // The data object reads its own copy of the flag, so the value must be handed over
                // before BuildWBBST runs.
                m_Data.flagRegenerateLastMonthData = flagRegenerateLastMonthData;
                // The using block disposes the LongOperation even when BuildWBBST or the merge
                // throws.
                using (LongOperation lo = new LongOperation(this, "读取符合条件的记录"))
                {
                    setResult = m_Data.BuildWBBST(dwUI);

                    // Merging adds to setUI, which was cleared above, so the grids show only this
                    // query's WBBEW and WGGSUM tables.
                    setUI.Merge(setResult);

                    totalrecord = setUI.ABPOS.Rows.Count;

                    // The detail grid binds to WBBEW and the summary grid to WGGSUM, the two
                    // tables GetRawData puts into its result.
                    MasterDg.DataContext = setUI.Tables["WBBEW"];
                    SUMDataGrid.DataContext = setUI.Tables["WGGSUM"];
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                dateChooser = (DatePicker)FindName("DateChooser");
                

                // NewRow only builds a row with tableUI's columns and does not add it to the
                // table; btnQuery_Click relies on this row existing.
                dwUI = tableUI.NewRow();
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
        }

        /// <summary>
        /// Takes the first newly selected item as a DataRowView when there is one; the as cast
        /// gives null for any other item type.
        /// </summary>
        public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataRowView dataRow = null;
            try
            {
                
                ItemsControl ic = sender as ItemsControl;
                System.ComponentModel.ICollectionView aView = System.Windows.Data.CollectionViewSource.GetDefaultView(ic.ItemsSource);
                if (e.AddedItems.Count > 0)
                {
                    dataRow = e.AddedItems[0] as DataRowView;
                }
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
        }


        private void Date_GotFocus(object sender, RoutedEventArgs e)
        {
        }





        /// <summary>
        /// The three report buttons differ only in the PrintType text they hand to GenerateReport,
        /// which stores it on the report before writing.
        /// </summary>
        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string PrintType = "JustExcel";
                GenerateReport(PrintType);
            }
            catch (Exception err)
            {
                Tracer.Error(err.StackTrace, err);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "DirectPrint";
            GenerateReport(PrintType);
        }


        private void btnPrintPreview_Click(object sender, RoutedEventArgs e)
        {
            string PrintType = "OpenExcel";
            GenerateReport(PrintType);            
        }


        ExcelAgent m_exAgent;
        /// <summary>
        /// Creates a fresh ELNOVIKData from the parameter dictionary only for its Excel agent,
        /// hides the Excel application while the sheet is filled, and gives that agent and setUI to
        /// a new ELNOVIKReport. The report reads the WGGSUM and WBBEW tables of setUI.
        /// WriteExcelReport receives "EXCEL" as the file type, while the print mode travels in
        /// PrintType.
        /// </summary>
        public void GenerateReport(string PrintType)
        {
            using (LongOperation lo = new LongOperation(this, "读取符合条件的记录"))
            {
                m_DataX = new ELNOVIKData(dicParamater);

                Microsoft.Office.Interop.Excel._Application xlApp = m_DataX.exAgent._app;
                xlApp.Visible = false; //To be invisible   
                m_DataX.OracleDB = OracleDB;
                m_DataX.proxy = proxy;
                
                m_rpt = new ELNOVIKReport(dicParamater);

                m_rpt.dsSource = setUI;
                m_rpt.PrintType = PrintType;
                m_rpt.exAgent = m_DataX.exAgent;
                m_rpt.WriteExcelReport("EXCEL");
            }
        }


        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
        }



        /// <summary>
        /// Runs the normal query with the flag raised and then lowers it, so later plain queries
        /// don't carry it. btnQuery_Click catches its own errors, so the reset after it always
        /// runs. The null sender and args are not read by btnQuery_Click.
        /// </summary>
        private void btnRegenerateLastInv_Click(object sender, RoutedEventArgs e)
        {
              flagRegenerateLastMonthData = true;
              btnQuery_Click(null, null);
              flagRegenerateLastMonthData = false;
        }



        private void SUMDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }

}
