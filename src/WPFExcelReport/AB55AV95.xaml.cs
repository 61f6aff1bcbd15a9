/*
 * Runs a WPF report page that fetches order-position rows from Oracle through AB55AV95Data and
 * merges them into a window-level INTEXDataSet resource. It then raises one EventDispatcher UI
 * message per row, and a second button writes the same dataset to an Excel report. SetUp must run
 * first because it pulls the connection and service proxy out of the parameter dictionary.
 * Window_Loaded must run before a query because it creates the detached filter row that
 * btnQuery_Click fills and passes to LoadABPOS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using System.Xml.Schema;
using System.Xml.XPath;

using ReflectionStudio.Components.UserControls;
using ReflectionStudio.Core;
using ReflectionStudio.Core.Events;

using ReflectionStudio.Core.Database;
using ReflectionStudio.Core.Common;

// Database connection
using System.Data.OracleClient;


namespace WPFExcelReport
{
    /// <summary>
    /// ab55av95.xaml 的交互逻辑
    /// </summary>
    public partial class AB55AV95 : DocumentBase
    {
        public OracleConnection OracleDB;

        public OracleCommand orlReadCommand = new OracleCommand();

        public IntexReptServBLClient proxy;

        Dictionary<string, object> dicParamater;

        /// <summary>
        /// Looked up on every access through TryFindResource; the as-cast yields null when the
        /// resource is missing or of another type.
        /// </summary>
        public INTEXDataSet setUI//前台数据源
        {
            get { return this.TryFindResource("iNTEXDataSet") as INTEXDataSet; }

        }

        public INTEXDataSet setWorker = new INTEXDataSet();


        public DataSet setResult;

        private AB55AV95Data m_Data;

        private AB55AV95Data m_DataX;

        /// <summary>
        /// Detached row with the ABPOS schema, never added to the table; its columns only carry the
        /// query criteria.
        /// </summary>
        DataRow dwUIABPOS ;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AB55AV95()
        {
            this.InitializeComponent();
            this.Name = "织造生产状态报表";
        }

        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;
            // Dictionary indexer throws KeyNotFoundException if a key is absent, and the casts
            // throw if the value has another type.
            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];
            m_Data = new AB55AV95Data();
            m_Data.OracleDB = OracleDB;
            m_Data.proxy = proxy;
        }
        /// <summary>
        /// ThreadCount grows by one per dispatched row and is not reset here, while finishedcount
        /// is reset on each query.
        /// </summary>
        int ThreadCount = 0;
        int finishedcount = 0;
        int totalrecord = 0;
// 执行报表查询。
private void btnQuery_Click(object sender, RoutedEventArgs e)
{
    try
    {
        finishedcount = 0;
        // Clearing and then accepting changes empties the UI dataset so the merge below does not
        // mix with earlier results.
        setUI.Clear();
        this.zoneQueryCond.IsExpanded = false;
        setUI.AcceptChanges();

        dwUIABPOS["ABPAUFART"] = "PR";
        string s_KRS = this.txtKRS.Text.Trim();
        string s_LFD = this.txtLFD.Text.Trim();
        string s_POS = this.txtPOS.Text.Trim();

        // 是否显示已结特定品质
        string s_ERLKZ = this.txtERLKZ.IsChecked.Value.ToString();
        // IsChecked.Value throws when the checkbox is in the null state; that exception is caught
        // and logged below.
        if (s_ERLKZ == "True")
        {
            dwUIABPOS["ABPERLKZ"] = "J";
        }
        else
        {
            dwUIABPOS["ABPERLKZ"] = " ";
        }
        dwUIABPOS["ABPAUFKRS"] = s_KRS;
        dwUIABPOS["ABPAUFLFD"] = "";
        if (s_LFD.Trim().Length > 0)
        {
            // The zero prefix gives m_Data.Right a fixed-width source: "42" becomes "00000042"
            // before the six-character cut. Empty input keeps the field empty.
            dwUIABPOS["ABPAUFLFD"] = m_Data.Right("000000" + s_LFD, 6);
        }
        dwUIABPOS["ABPAUFPOS"] = "";
        if (s_POS.Trim().Length > 0)
        {
            dwUIABPOS["ABPAUFPOS"] = m_Data.Right("000" + s_POS, 3);
        }
        dwUIABPOS["ABPZUGET"] = "0"; // 既返标记,空置
        dwUIABPOS["ABPART"] = this.txtArticle.Text.Trim();
        // Merge matches tables by name, so returned ABPOS rows land in setUI.ABPOS.
        setResult = m_Data.LoadABPOS(this.dwUIABPOS);
        setUI.Merge(setResult);
        totalrecord = setUI.ABPOS.Rows.Count;
        foreach (INTEXDataSet.ABPOSRow dwUIABPOSx in setUI.ABPOS)
        {
            ThreadCount++;
            // Each row is raised together with the connection and proxy so a listener can process
            // it separately.
            EventDispatcher.Instance.RaiseUIMessage("AB55AV95Data", dwUIABPOSx, OracleDB, proxy, null);
        }

    }
    catch (Exception ex)
    {
        // Errors are only traced, so a failure after Merge leaves the partial results on screen.
        Tracer.Error(ex.StackTrace, ex);
    }
}

private void Window_Loaded(object sender, RoutedEventArgs e)
{
    try
    {
        // The row is created from the resource dataset, so the resource must already exist when
        // the window loads.
        dwUIABPOS = setUI.ABPOS.NewRow();
        if (setUI != null)
        {
        }
    }
    catch (Exception ex)
    {
        Tracer.Error(ex.StackTrace, ex);
    }
}
public void ItemsControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
{
    DataRowView DRV = null;
    try
    {
        ItemsControl ic = sender as ItemsControl;
        ICollectionView source = CollectionViewSource.GetDefaultView(ic.ItemsSource);

        if (e.AddedItems.Count > 0)
        {
            // Only the first newly selected item is read, as a DataRowView.
            DRV = e.AddedItems[0] as DataRowView;
        }
    }
    catch (Exception ex)
    {
        Tracer.Error(ex.StackTrace, ex);
    }
}

/// <summary>
/// 执行报表打印。
/// </summary>
private void btnReport_Click(object sender, RoutedEventArgs e)
{
    try
    {
        // A fresh data helper is built per click so that its exAgent can be handed to the report.
        m_DataX = new AB55AV95Data(dicParamater);
        m_DataX.OracleDB = OracleDB;
        m_DataX.proxy = proxy;

        AB55AV95Report m_Report = new AB55AV95Report(dicParamater);

        // The report prints whatever setUI currently holds, so it reflects the last query.
        m_Report.dsSource = setUI;

        m_Report.exAgent=m_DataX.exAgent;
        m_Report.WriteExcelReport("EXCEL");

    }
    catch (Exception ex)
    {
        Tracer.Error(ex.StackTrace, ex);
    }
}
    }
}
