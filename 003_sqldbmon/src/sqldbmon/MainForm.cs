/*
 * Builds and runs the main window of a database-client monitoring tool. The top pane of a
 * horizontal splitter holds a process list, and a toolbar, a main menu and a grid context menu
 * share one set of handlers. Each list row maps to an entry of a native process list through the
 * index stored in its Tag. SetAccess uses the selected entry's monitoring flag, the pane,
 * stay-on-top and show-all states to enable buttons, then copies those states onto the matching
 * menu items. Captured events and session notices are forwarded to an SqlMonDisplayControl, which
 * owns the output pages that SetOutputAccess queries. Layout and flags are saved as key/value
 * pairs when the form closes and applied again by RestoreWindowData.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;
using System.Collections.Generic;

namespace sqldbmon
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Controls created and wired in InitializeComponent. Many commands exist as a toolbar
        /// button, a main-menu item and a grid context item bound to the same handler, so SetAccess
        /// and SetOutputAccess keep their Enabled and Checked states in step.
        /// </summary>
        private System.Windows.Forms.SplitContainer splMain;
        private System.Windows.Forms.Panel pnlProcView;
        private System.Windows.Forms.ListView lvwProcesses;
        private System.Windows.Forms.ColumnHeader hdrIsMonitoring;
        private System.Windows.Forms.ColumnHeader hdrPid;
        private System.Windows.Forms.ColumnHeader hdrExeName;
        private System.Windows.Forms.ColumnHeader hdr64Bit;
        private System.Windows.Forms.ColumnHeader hdrBinaryPath;
        private System.Windows.Forms.ColumnHeader hdrCmdLine;
        private System.Windows.Forms.ToolStrip tlbMain;
        private System.Windows.Forms.ToolStripButton btnLaunchNewProcess;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnStartMonitoring;
        private System.Windows.Forms.ToolStripButton btnStopMonitoring;
        private System.Windows.Forms.ToolStripButton btnRefreshProcesses;
        private System.Windows.Forms.ToolStripMenuItem mniProcesses;
        private System.Windows.Forms.ToolStripButton btnToggleProcessesPane;
        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnEditPreferences;
        private System.Windows.Forms.StatusStrip stbMain;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mniStartMonitoring;
        private System.Windows.Forms.ToolStripMenuItem mniStopMonitoring;
        private System.Windows.Forms.ToolStripMenuItem mniRefreshProcesses;
        private System.Windows.Forms.ToolStripButton btnRemoveInactiveTabs;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem mniRemoveInactiveTabs;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip mnuGrid;
        private System.Windows.Forms.ToolStripMenuItem cmiStartMonitoring;
        private System.Windows.Forms.ToolStripMenuItem cmiStopMonitoring;
        private System.Windows.Forms.ToolStripMenuItem cmiRefreshProcesses;
        private System.Windows.Forms.ToolStripMenuItem cmiToggleProcessesPane;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mniView;
        private System.Windows.Forms.ToolStripMenuItem mniLaunchNewProcess;
        private System.Windows.Forms.ToolStripMenuItem outpuToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mniClearOutput;
        private System.Windows.Forms.ToolStripMenuItem mniSaveOutputToFile;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem cmiToggleShowAllProcesses;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton btnToggleShowAllProcesses;
        private System.Windows.Forms.ToolStripMenuItem mniToggleShowAllProcesses;
        private System.Windows.Forms.ToolStripMenuItem mniCopyOutputToClipboard;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem mniToggleStayOnTop;
        private System.Windows.Forms.ToolStripMenuItem mniToggleProcessesPane;
        private System.Windows.Forms.ToolStripMenuItem mniSearchWithinOutput;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mniPauseOutput;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnClearOutput;
        private System.Windows.Forms.ToolStripButton btnSaveOutputToFile;
        private System.Windows.Forms.ToolStripButton btnCopyOutputToClipboard;
        private System.Windows.Forms.ToolStripButton btnSearchWithinOutput;
        private System.Windows.Forms.ToolStripButton btnPauseOutput;
        private System.Windows.Forms.ToolStripMenuItem createSupportBundleToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader hdrOwner;
        private HelpProvider hlpMain;
        private ToolStripMenuItem mniHelp;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem userExperienceFeedbackToolStripMenuItem;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Read here only by SetAccess. Any nonzero value enables the launch-process button and its
        /// menu item, and zero disables both. Being static, it is shared by every instance.
        /// </summary>
        private static int m_LicenseCheckResult;

        /// <summary>
        /// Receives every output command and every Dispatch call. SetOutputAccess calls it without
        /// a null check, so it has to be assigned before SetAccess first runs.
        /// </summary>
        private SqlMonDisplayControl m_DisplayControl;

        /// <summary>
        /// Number of entries in the native process list. It is passed with the list pointer to
        /// RemoveInactiveTabs and to the support bundle. Being static, it is shared by all
        /// instances.
        /// </summary>
        private static int m_ProcCount = 0;
		
        /// <summary>
        /// Flipped by ToggleShowAllProcesses, saved and restored under ShowAllProcesses, and copied
        /// into three Checked states by SetAccess.
        /// </summary>
        private bool m_ShowAllProcesses;

        /// <summary>
        /// Returned by GetMainForm. It starts null, so callers get null until something assigns it.
        /// </summary>
        private static MainForm g_MainForm = null;

        /// <summary>
        /// These two flags are persisted under UserExperienceAsked and UserExperienceOptIn. In this
        /// class they are only saved and restored.
        /// </summary>
        private bool m_UserExperienceAsked;
        private bool m_UserExperienceOptIn;


        /// <summary>
        /// Public and static, so a single level applies to the whole process. It starts at
        /// LOG_INFORMATIONAL.
        /// </summary>
        public static log_level_e LogLevel = log_level_e.LOG_INFORMATIONAL;

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// When disposing, the designer component container is released first. The finally
			// block makes sure the base form is still disposed even if a component throws.
			if( disposing )
			{
				try
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				// On the finalizer path only the base class is called, because managed components
				// must not be touched from a finalizer.
				base.Dispose( false );
			}
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splMain = new System.Windows.Forms.SplitContainer();
            this.pnlProcView = new System.Windows.Forms.Panel();
            this.lvwProcesses = new System.Windows.Forms.ListView();
            this.hdrExeName = new System.Windows.Forms.ColumnHeader();
            this.hdrIsMonitoring = new System.Windows.Forms.ColumnHeader();
            this.hdrOwner = new System.Windows.Forms.ColumnHeader();
            this.hdrPid = new System.Windows.Forms.ColumnHeader();
            this.hdr64Bit = new System.Windows.Forms.ColumnHeader();
            this.hdrBinaryPath = new System.Windows.Forms.ColumnHeader();
            this.hdrCmdLine = new System.Windows.Forms.ColumnHeader();
            this.mnuGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmiStartMonitoring = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiStopMonitoring = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiRefreshProcesses = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.cmiToggleProcessesPane = new System.Windows.Forms.ToolStripMenuItem();
            this.cmiToggleShowAllProcesses = new System.Windows.Forms.ToolStripMenuItem();
            this.tlbMain = new System.Windows.Forms.ToolStrip();
            this.btnLaunchNewProcess = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnStartMonitoring = new System.Windows.Forms.ToolStripButton();
            this.btnStopMonitoring = new System.Windows.Forms.ToolStripButton();
            this.btnRefreshProcesses = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnToggleShowAllProcesses = new System.Windows.Forms.ToolStripButton();
            this.btnToggleProcessesPane = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnEditPreferences = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnClearOutput = new System.Windows.Forms.ToolStripButton();
            this.btnSaveOutputToFile = new System.Windows.Forms.ToolStripButton();
            this.btnCopyOutputToClipboard = new System.Windows.Forms.ToolStripButton();
            this.btnSearchWithinOutput = new System.Windows.Forms.ToolStripButton();
            this.btnPauseOutput = new System.Windows.Forms.ToolStripButton();
            this.btnRemoveInactiveTabs = new System.Windows.Forms.ToolStripButton();
            this.stbMain = new System.Windows.Forms.StatusStrip();
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mniView = new System.Windows.Forms.ToolStripMenuItem();
            this.mniToggleProcessesPane = new System.Windows.Forms.ToolStripMenuItem();
            this.mniToggleShowAllProcesses = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mniToggleStayOnTop = new System.Windows.Forms.ToolStripMenuItem();
            this.mniProcesses = new System.Windows.Forms.ToolStripMenuItem();
            this.mniStartMonitoring = new System.Windows.Forms.ToolStripMenuItem();
            this.mniStopMonitoring = new System.Windows.Forms.ToolStripMenuItem();
            this.mniRefreshProcesses = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mniLaunchNewProcess = new System.Windows.Forms.ToolStripMenuItem();
            this.outpuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mniClearOutput = new System.Windows.Forms.ToolStripMenuItem();
            this.mniSaveOutputToFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mniCopyOutputToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.mniSearchWithinOutput = new System.Windows.Forms.ToolStripMenuItem();
            this.mniPauseOutput = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mniRemoveInactiveTabs = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mniHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.createSupportBundleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userExperienceFeedbackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hlpMain = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).BeginInit();
            this.splMain.Panel1.SuspendLayout();
            this.splMain.SuspendLayout();
            this.pnlProcView.SuspendLayout();
            this.mnuGrid.SuspendLayout();
            this.tlbMain.SuspendLayout();
            this.mnuMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splMain
            // 
            this.splMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splMain.Location = new System.Drawing.Point(0, 49);
            this.splMain.Name = "splMain";
            this.splMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splMain.Panel1
            // 
            this.splMain.Panel1.Controls.Add(this.pnlProcView);
            this.splMain.Size = new System.Drawing.Size(1012, 502);
            this.splMain.SplitterDistance = 188;
            this.splMain.SplitterWidth = 6;
            this.splMain.TabIndex = 9;
            // 
            // pnlProcView
            // 
            this.pnlProcView.Controls.Add(this.lvwProcesses);
            this.pnlProcView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProcView.Location = new System.Drawing.Point(0, 0);
            this.pnlProcView.Name = "pnlProcView";
            this.pnlProcView.Size = new System.Drawing.Size(1012, 188);
            this.pnlProcView.TabIndex = 1;
            // 
            // lvwProcesses
            // 
            this.lvwProcesses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrExeName,
            this.hdrIsMonitoring,
            this.hdrOwner,
            this.hdrPid,
            this.hdr64Bit,
            this.hdrBinaryPath,
            this.hdrCmdLine});
            this.lvwProcesses.ContextMenuStrip = this.mnuGrid;
            this.lvwProcesses.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwProcesses.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lvwProcesses.FullRowSelect = true;
            this.lvwProcesses.GridLines = true;
            this.lvwProcesses.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwProcesses.HideSelection = false;
            this.lvwProcesses.Location = new System.Drawing.Point(0, 0);
            this.lvwProcesses.MultiSelect = false;
            this.lvwProcesses.Name = "lvwProcesses";
            this.lvwProcesses.Size = new System.Drawing.Size(1012, 188);
            this.lvwProcesses.TabIndex = 0;
            this.lvwProcesses.UseCompatibleStateImageBehavior = false;
            this.lvwProcesses.View = System.Windows.Forms.View.Details;
            this.lvwProcesses.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvwProcesses_ItemSelectionChanged);
            // 
            // hdrExeName
            // 
            this.hdrExeName.Text = "Binary Name";
            this.hdrExeName.Width = 100;
            // 
            // hdrIsMonitoring
            // 
            this.hdrIsMonitoring.Text = "Monitoring";
            this.hdrIsMonitoring.Width = 100;
            // 
            // hdrOwner
            // 
            this.hdrOwner.Text = "Owner";
            this.hdrOwner.Width = 200;
            // 
            // hdrPid
            // 
            this.hdrPid.Text = "Pid";
            this.hdrPid.Width = 50;
            // 
            // hdr64Bit
            // 
            this.hdr64Bit.Text = "64-bit";
            // 
            // hdrBinaryPath
            // 
            this.hdrBinaryPath.Text = "Path";
            this.hdrBinaryPath.Width = 270;
            // 
            // hdrCmdLine
            // 
            this.hdrCmdLine.Text = "Command-Line Arguments";
            this.hdrCmdLine.Width = 200;
            // 
            // mnuGrid
            // 
            this.mnuGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiStartMonitoring,
            this.cmiStopMonitoring,
            this.cmiRefreshProcesses,
            this.toolStripMenuItem5,
            this.cmiToggleProcessesPane,
            this.cmiToggleShowAllProcesses});
            this.mnuGrid.Name = "mnuGrid";
            this.mnuGrid.Size = new System.Drawing.Size(183, 120);
            // 
            // cmiStartMonitoring
            // 
            this.cmiStartMonitoring.Name = "cmiStartMonitoring";
            this.cmiStartMonitoring.Size = new System.Drawing.Size(182, 22);
            this.cmiStartMonitoring.Text = "&Start Monitoring";
            this.cmiStartMonitoring.Click += new System.EventHandler(this.StartMonitoringHandler);
            // 
            // cmiStopMonitoring
            // 
            this.cmiStopMonitoring.Name = "cmiStopMonitoring";
            this.cmiStopMonitoring.Size = new System.Drawing.Size(182, 22);
            this.cmiStopMonitoring.Text = "S&top Monitoring";
            this.cmiStopMonitoring.Click += new System.EventHandler(this.StopMonitoringHandler);
            // 
            // cmiRefreshProcesses
            // 
            this.cmiRefreshProcesses.Name = "cmiRefreshProcesses";
            this.cmiRefreshProcesses.Size = new System.Drawing.Size(182, 22);
            this.cmiRefreshProcesses.Text = "&Refresh Process List";
            this.cmiRefreshProcesses.Click += new System.EventHandler(this.RefreshProcessesHandler);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(179, 6);
            // 
            // cmiToggleProcessesPane
            // 
            this.cmiToggleProcessesPane.Name = "cmiToggleProcessesPane";
            this.cmiToggleProcessesPane.Size = new System.Drawing.Size(182, 22);
            this.cmiToggleProcessesPane.Text = "&Hide Processes Pane";
            this.cmiToggleProcessesPane.Click += new System.EventHandler(this.ToggleProcessesPaneHandler);
            // 
            // cmiToggleShowAllProcesses
            // 
            this.cmiToggleShowAllProcesses.Name = "cmiToggleShowAllProcesses";
            this.cmiToggleShowAllProcesses.Size = new System.Drawing.Size(182, 22);
            this.cmiToggleShowAllProcesses.Text = "Sh&ow all processes";
            this.cmiToggleShowAllProcesses.Click += new System.EventHandler(this.ShowAllProcessesHandler);
            // 
            // tlbMain
            // 
            this.tlbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnLaunchNewProcess,
            this.toolStripSeparator2,
            this.btnStartMonitoring,
            this.btnStopMonitoring,
            this.btnRefreshProcesses,
            this.toolStripSeparator4,
            this.btnToggleShowAllProcesses,
            this.btnToggleProcessesPane,
            this.toolStripSeparator1,
            this.btnEditPreferences,
            this.toolStripSeparator3,
            this.btnClearOutput,
            this.btnSaveOutputToFile,
            this.btnCopyOutputToClipboard,
            this.btnSearchWithinOutput,
            this.btnPauseOutput,
            this.btnRemoveInactiveTabs});
            this.tlbMain.Location = new System.Drawing.Point(0, 24);
            this.tlbMain.Name = "tlbMain";
            this.tlbMain.Size = new System.Drawing.Size(1012, 25);
            this.tlbMain.TabIndex = 8;
            this.tlbMain.Text = "toolStrip1";
            // 
            // btnLaunchNewProcess
            // 
            this.btnLaunchNewProcess.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnLaunchNewProcess.Image = ((System.Drawing.Image)(resources.GetObject("btnLaunchNewProcess.Image")));
            this.btnLaunchNewProcess.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnLaunchNewProcess.Name = "btnLaunchNewProcess";
            this.btnLaunchNewProcess.Size = new System.Drawing.Size(23, 22);
            this.btnLaunchNewProcess.Text = "Launch New Process...";
            this.btnLaunchNewProcess.Click += new System.EventHandler(this.LaunchProcessHandler);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnStartMonitoring
            // 
            this.btnStartMonitoring.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStartMonitoring.Image = ((System.Drawing.Image)(resources.GetObject("btnStartMonitoring.Image")));
            this.btnStartMonitoring.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnStartMonitoring.Name = "btnStartMonitoring";
            this.btnStartMonitoring.Size = new System.Drawing.Size(23, 22);
            this.btnStartMonitoring.Text = "Start Monitoring";
            this.btnStartMonitoring.Click += new System.EventHandler(this.StartMonitoringHandler);
            // 
            // btnStopMonitoring
            // 
            this.btnStopMonitoring.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStopMonitoring.Image = ((System.Drawing.Image)(resources.GetObject("btnStopMonitoring.Image")));
            this.btnStopMonitoring.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnStopMonitoring.Name = "btnStopMonitoring";
            this.btnStopMonitoring.Size = new System.Drawing.Size(23, 22);
            this.btnStopMonitoring.Text = "Stop Monitoring";
            this.btnStopMonitoring.Click += new System.EventHandler(this.StopMonitoringHandler);
            // 
            // btnRefreshProcesses
            // 
            this.btnRefreshProcesses.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRefreshProcesses.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshProcesses.Image")));
            this.btnRefreshProcesses.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRefreshProcesses.Name = "btnRefreshProcesses";
            this.btnRefreshProcesses.Size = new System.Drawing.Size(23, 22);
            this.btnRefreshProcesses.Text = "Refresh List of Processes";
            this.btnRefreshProcesses.Click += new System.EventHandler(this.RefreshProcessesHandler);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // btnToggleShowAllProcesses
            // 
            this.btnToggleShowAllProcesses.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnToggleShowAllProcesses.Image = ((System.Drawing.Image)(resources.GetObject("btnToggleShowAllProcesses.Image")));
            this.btnToggleShowAllProcesses.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnToggleShowAllProcesses.Name = "btnToggleShowAllProcesses";
            this.btnToggleShowAllProcesses.Size = new System.Drawing.Size(23, 22);
            this.btnToggleShowAllProcesses.Text = "Show All Processes";
            this.btnToggleShowAllProcesses.Click += new System.EventHandler(this.ShowAllProcessesHandler);
            // 
            // btnToggleProcessesPane
            // 
            this.btnToggleProcessesPane.Checked = true;
            this.btnToggleProcessesPane.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnToggleProcessesPane.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnToggleProcessesPane.Image = ((System.Drawing.Image)(resources.GetObject("btnToggleProcessesPane.Image")));
            this.btnToggleProcessesPane.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnToggleProcessesPane.Name = "btnToggleProcessesPane";
            this.btnToggleProcessesPane.Size = new System.Drawing.Size(23, 22);
            this.btnToggleProcessesPane.Text = "Toggle Processes Pane";
            this.btnToggleProcessesPane.Click += new System.EventHandler(this.ToggleProcessesPaneHandler);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnEditPreferences
            // 
            this.btnEditPreferences.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnEditPreferences.Image = ((System.Drawing.Image)(resources.GetObject("btnEditPreferences.Image")));
            this.btnEditPreferences.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEditPreferences.Name = "btnEditPreferences";
            this.btnEditPreferences.Size = new System.Drawing.Size(23, 22);
            this.btnEditPreferences.Text = "Edit Preferences";
            this.btnEditPreferences.Click += new System.EventHandler(this.ModifyOptionsHandler);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btnClearOutput
            // 
            this.btnClearOutput.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnClearOutput.Image = ((System.Drawing.Image)(resources.GetObject("btnClearOutput.Image")));
            this.btnClearOutput.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClearOutput.Name = "btnClearOutput";
            this.btnClearOutput.Size = new System.Drawing.Size(23, 22);
            this.btnClearOutput.Text = "Clear Output";
            this.btnClearOutput.Click += new System.EventHandler(this.ClearOutputHandler);
            // 
            // btnSaveOutputToFile
            // 
            this.btnSaveOutputToFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveOutputToFile.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveOutputToFile.Image")));
            this.btnSaveOutputToFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveOutputToFile.Name = "btnSaveOutputToFile";
            this.btnSaveOutputToFile.Size = new System.Drawing.Size(23, 22);
            this.btnSaveOutputToFile.Text = "Save Output to File...";
            this.btnSaveOutputToFile.Click += new System.EventHandler(this.SaveOutputHandler);
            // 
            // btnCopyOutputToClipboard
            // 
            this.btnCopyOutputToClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCopyOutputToClipboard.Image = ((System.Drawing.Image)(resources.GetObject("btnCopyOutputToClipboard.Image")));
            this.btnCopyOutputToClipboard.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCopyOutputToClipboard.Name = "btnCopyOutputToClipboard";
            this.btnCopyOutputToClipboard.Size = new System.Drawing.Size(23, 22);
            this.btnCopyOutputToClipboard.Text = "Copy Output Selection to Clipboard";
            this.btnCopyOutputToClipboard.Click += new System.EventHandler(this.CopyToClipboardHandler);
            // 
            // btnSearchWithinOutput
            // 
            this.btnSearchWithinOutput.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSearchWithinOutput.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchWithinOutput.Image")));
            this.btnSearchWithinOutput.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSearchWithinOutput.Name = "btnSearchWithinOutput";
            this.btnSearchWithinOutput.Size = new System.Drawing.Size(23, 22);
            this.btnSearchWithinOutput.Text = "Search Within Output";
            this.btnSearchWithinOutput.Click += new System.EventHandler(this.SearchInOutputHandler);
            // 
            // btnPauseOutput
            // 
            this.btnPauseOutput.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPauseOutput.Image = ((System.Drawing.Image)(resources.GetObject("btnPauseOutput.Image")));
            this.btnPauseOutput.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPauseOutput.Name = "btnPauseOutput";
            this.btnPauseOutput.Size = new System.Drawing.Size(23, 22);
            this.btnPauseOutput.Text = "Pause Output";
            this.btnPauseOutput.Click += new System.EventHandler(this.PauseOutputHandler);
            // 
            // btnRemoveInactiveTabs
            // 
            this.btnRemoveInactiveTabs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRemoveInactiveTabs.Image = ((System.Drawing.Image)(resources.GetObject("btnRemoveInactiveTabs.Image")));
            this.btnRemoveInactiveTabs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRemoveInactiveTabs.Name = "btnRemoveInactiveTabs";
            this.btnRemoveInactiveTabs.Size = new System.Drawing.Size(23, 22);
            this.btnRemoveInactiveTabs.Text = "Remove Inactive Tabs";
            this.btnRemoveInactiveTabs.Click += new System.EventHandler(this.RemoveInactiveTabsHandler);
            // 
            // stbMain
            // 
            this.stbMain.Location = new System.Drawing.Point(0, 551);
            this.stbMain.Name = "stbMain";
            this.stbMain.Size = new System.Drawing.Size(1012, 22);
            this.stbMain.TabIndex = 7;
            this.stbMain.Text = "statusStrip1";
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.mniView,
            this.mniProcesses,
            this.outpuToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(1012, 24);
            this.mnuMain.TabIndex = 6;
            this.mnuMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem,
            this.toolStripMenuItem2,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.optionsToolStripMenuItem.Text = "&Preferences...";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.ModifyOptionsHandler);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(149, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // mniView
            // 
            this.mniView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mniToggleProcessesPane,
            this.mniToggleShowAllProcesses,
            this.toolStripMenuItem4,
            this.mniToggleStayOnTop});
            this.mniView.Name = "mniView";
            this.mniView.Size = new System.Drawing.Size(41, 20);
            this.mniView.Text = "&View";
            // 
            // mniToggleProcessesPane
            // 
            this.mniToggleProcessesPane.Name = "mniToggleProcessesPane";
            this.mniToggleProcessesPane.Size = new System.Drawing.Size(173, 22);
            this.mniToggleProcessesPane.Text = "H&ide Processes Pane";
            this.mniToggleProcessesPane.Click += new System.EventHandler(this.ToggleProcessesPaneHandler);
            // 
            // mniToggleShowAllProcesses
            // 
            this.mniToggleShowAllProcesses.Name = "mniToggleShowAllProcesses";
            this.mniToggleShowAllProcesses.Size = new System.Drawing.Size(173, 22);
            this.mniToggleShowAllProcesses.Text = "Sh&ow all processes";
            this.mniToggleShowAllProcesses.Click += new System.EventHandler(this.ShowAllProcessesHandler);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(170, 6);
            // 
            // mniToggleStayOnTop
            // 
            this.mniToggleStayOnTop.Name = "mniToggleStayOnTop";
            this.mniToggleStayOnTop.Size = new System.Drawing.Size(173, 22);
            this.mniToggleStayOnTop.Text = "&Stay on Top";
            this.mniToggleStayOnTop.Click += new System.EventHandler(this.ToggleStayOnTopHandler);
            // 
            // mniProcesses
            // 
            this.mniProcesses.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mniStartMonitoring,
            this.mniStopMonitoring,
            this.mniRefreshProcesses,
            this.toolStripMenuItem1,
            this.mniLaunchNewProcess});
            this.mniProcesses.Name = "mniProcesses";
            this.mniProcesses.Size = new System.Drawing.Size(67, 20);
            this.mniProcesses.Text = "&Processes";
            // 
            // mniStartMonitoring
            // 
            this.mniStartMonitoring.Name = "mniStartMonitoring";
            this.mniStartMonitoring.Size = new System.Drawing.Size(190, 22);
            this.mniStartMonitoring.Text = "&Start Monitoring";
            this.mniStartMonitoring.Click += new System.EventHandler(this.StartMonitoringHandler);
            // 
            // mniStopMonitoring
            // 
            this.mniStopMonitoring.Name = "mniStopMonitoring";
            this.mniStopMonitoring.Size = new System.Drawing.Size(190, 22);
            this.mniStopMonitoring.Text = "S&top Monitoring";
            this.mniStopMonitoring.Click += new System.EventHandler(this.StopMonitoringHandler);
            // 
            // mniRefreshProcesses
            // 
            this.mniRefreshProcesses.Name = "mniRefreshProcesses";
            this.mniRefreshProcesses.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mniRefreshProcesses.Size = new System.Drawing.Size(190, 22);
            this.mniRefreshProcesses.Text = "&Refresh Process List";
            this.mniRefreshProcesses.Click += new System.EventHandler(this.RefreshProcessesHandler);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(187, 6);
            // 
            // mniLaunchNewProcess
            // 
            this.mniLaunchNewProcess.Name = "mniLaunchNewProcess";
            this.mniLaunchNewProcess.Size = new System.Drawing.Size(190, 22);
            this.mniLaunchNewProcess.Text = "&Launch New Process...";
            this.mniLaunchNewProcess.Click += new System.EventHandler(this.LaunchProcessHandler);
            // 
            // outpuToolStripMenuItem
            // 
            this.outpuToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mniClearOutput,
            this.mniSaveOutputToFile,
            this.mniCopyOutputToClipboard,
            this.mniSearchWithinOutput,
            this.mniPauseOutput,
            this.toolStripMenuItem3,
            this.mniRemoveInactiveTabs});
            this.outpuToolStripMenuItem.Name = "outpuToolStripMenuItem";
            this.outpuToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
            this.outpuToolStripMenuItem.Text = "&Output";
            // 
            // mniClearOutput
            // 
            this.mniClearOutput.Name = "mniClearOutput";
            this.mniClearOutput.Size = new System.Drawing.Size(181, 22);
            this.mniClearOutput.Text = "&Clear";
            this.mniClearOutput.Click += new System.EventHandler(this.ClearOutputHandler);
            // 
            // mniSaveOutputToFile
            // 
            this.mniSaveOutputToFile.Name = "mniSaveOutputToFile";
            this.mniSaveOutputToFile.Size = new System.Drawing.Size(181, 22);
            this.mniSaveOutputToFile.Text = "&Save to File...";
            this.mniSaveOutputToFile.Click += new System.EventHandler(this.SaveOutputHandler);
            // 
            // mniCopyOutputToClipboard
            // 
            this.mniCopyOutputToClipboard.Name = "mniCopyOutputToClipboard";
            this.mniCopyOutputToClipboard.Size = new System.Drawing.Size(181, 22);
            this.mniCopyOutputToClipboard.Text = "C&opy to Clipboard";
            this.mniCopyOutputToClipboard.Click += new System.EventHandler(this.CopyToClipboardHandler);
            // 
            // mniSearchWithinOutput
            // 
            this.mniSearchWithinOutput.Name = "mniSearchWithinOutput";
            this.mniSearchWithinOutput.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.mniSearchWithinOutput.Size = new System.Drawing.Size(181, 22);
            this.mniSearchWithinOutput.Text = "S&earch";
            this.mniSearchWithinOutput.Click += new System.EventHandler(this.SearchInOutputHandler);
            // 
            // mniPauseOutput
            // 
            this.mniPauseOutput.Name = "mniPauseOutput";
            this.mniPauseOutput.Size = new System.Drawing.Size(181, 22);
            this.mniPauseOutput.Text = "&Pause";
            this.mniPauseOutput.Click += new System.EventHandler(this.PauseOutputHandler);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(178, 6);
            // 
            // mniRemoveInactiveTabs
            // 
            this.mniRemoveInactiveTabs.Name = "mniRemoveInactiveTabs";
            this.mniRemoveInactiveTabs.Size = new System.Drawing.Size(181, 22);
            this.mniRemoveInactiveTabs.Text = "&Remove Inactive Tabs";
            this.mniRemoveInactiveTabs.Click += new System.EventHandler(this.RemoveInactiveTabsHandler);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mniHelp,
            this.toolStripMenuItem6,
            this.createSupportBundleToolStripMenuItem,
            this.userExperienceFeedbackToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // mniHelp
            // 
            this.mniHelp.Name = "mniHelp";
            this.mniHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.mniHelp.Size = new System.Drawing.Size(213, 22);
            this.mniHelp.Text = "SQL Tracker Help";
            this.mniHelp.Click += new System.EventHandler(this.mniHelp_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(210, 6);
            // 
            // createSupportBundleToolStripMenuItem
            // 
            this.createSupportBundleToolStripMenuItem.Name = "createSupportBundleToolStripMenuItem";
            this.createSupportBundleToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.createSupportBundleToolStripMenuItem.Text = "&Create Support Bundle";
            this.createSupportBundleToolStripMenuItem.Click += new System.EventHandler(this.SupportBundleHandler);
            // 
            // userExperienceFeedbackToolStripMenuItem
            // 
            this.userExperienceFeedbackToolStripMenuItem.Name = "userExperienceFeedbackToolStripMenuItem";
            this.userExperienceFeedbackToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.userExperienceFeedbackToolStripMenuItem.Text = "&User Experience Feedback...";
            this.userExperienceFeedbackToolStripMenuItem.Click += new System.EventHandler(this.userExperienceFeedbackToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutHandler);
            // 
            // hlpMain
            // 
            this.hlpMain.HelpNamespace = "SQLTracker.chm";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1012, 573);
            this.Controls.Add(this.splMain);
            this.Controls.Add(this.tlbMain);
            this.Controls.Add(this.stbMain);
            this.Controls.Add(this.mnuMain);
            this.hlpMain.SetHelpKeyword(this, "1001");
            this.hlpMain.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.TopicId);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(1020, 600);
            this.Name = "MainForm";
            this.hlpMain.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Monitoring Tool for Database Clients ";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormClosedHandler);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.splMain.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).EndInit();
            this.splMain.ResumeLayout(false);
            this.pnlProcView.ResumeLayout(false);
            this.mnuGrid.ResumeLayout(false);
            this.tlbMain.ResumeLayout(false);
            this.tlbMain.PerformLayout();
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

        /// <summary>
        /// The result points into the block returned by get_proclist rather than at a copy, so
        /// writes through it change that entry.
        /// </summary>
        private unsafe sm_procentry_t* get_active_entry()
        {
            sm_procentry_t* procList = this.get_proclist();
            // Each row's Tag holds an index into the native process list. A null return only ever
            // means no row is selected, and a Tag past the last entry is not checked here.
            return this.lvwProcesses.SelectedItems.Count != 0 ? procList + Convert.ToInt32(this.lvwProcesses.SelectedItems[0].Tag) : null;
        }
        /// <summary>
        /// Static accessor for g_MainForm. It returns null if nothing has stored a form there.
        /// </summary>
        public static MainForm GetMainForm()
        {
            return MainForm.g_MainForm;
        }
        private void ToggleProcessesPane()
        {
            // Collapsing Panel1 hides the whole process list. The following SetAccess call
            // relabels the menu item and disables refresh, start and stop while the list is
            // hidden.
            splMain.Panel1Collapsed = !this.splMain.Panel1Collapsed;
            SetAccess();
        }

        private void ToggleShowAllProcesses()
        {
            // The flag is flipped before the rebuild so that PopulateListView sees the new value.
            this.m_ShowAllProcesses = !this.m_ShowAllProcesses;
            this.PopulateListView();
        }

        private void ToggleStayOnTop()
        {
            // Flips the form's TopMost. SetAccess then copies the new value into the Stay on Top
            // menu check.
            TopMost = !TopMost;
            SetAccess();
        }

        /// <summary>
        /// The entry's port records are read as raw bytes, each 524 bytes long. It returns true as
        /// soon as any record's leading int equals 256, so a count of zero always gives false.
        /// </summary>
        private unsafe static bool IsOracleServer(sm_procentry_t* entry)
        {
            // The count and base pointer are copied into locals, so the loop moves its own cursor
            // and leaves entry->ports untouched.
            uint count = entry->port_count;
            byte* portList = entry->ports;

            for (uint idx = 0; idx < count; idx++)
            {
                // Only the first four bytes of each record are compared.
                if (*(int*)portList == 256)
                {
                    return true;
                }
                // Moving to the next record adds the 524-byte stride; for example the third record
                // starts at ports + 2 * 524.
                portList += 524;
            }

            return false;
        }
        
        /// <summary>
        /// Recomputes enabled and checked states from the selected entry, the pane state, TopMost,
        /// m_ShowAllProcesses and m_LicenseCheckResult. Buttons are set first and menu items copy
        /// from them afterwards, so the buttons are the single source for each command.
        /// </summary>
        private unsafe void SetAccess()
        {
            // With no selected row, isMonitoring stays false, so Start is enabled and Stop
            // disabled until the pane check below. For example, a selected entry with monitoring =
            // 1 enables Stop and disables Start. With the pane collapsed, both end up disabled
            // anyway.
            bool isMonitoring = false;
            if (lvwProcesses.SelectedItems.Count != 0)
            {
                ListViewItem selectedItem = lvwProcesses.SelectedItems[0];
                sm_procentry_t* procList = this.get_proclist();
                // The entry is found as in get_active_entry; a nonzero monitoring flag means the
                // process is being monitored.
                sm_procentry_t* entry = procList + Convert.ToInt32(selectedItem.Tag);
                isMonitoring = entry != null && entry->monitoring != 0;
            }

            btnStopMonitoring.Enabled = isMonitoring;
            // Start is the inverse of Stop, so at this point exactly one of the two is enabled.
            btnStartMonitoring.Enabled = !this.btnStopMonitoring.Enabled;
            bool enableLauncher = m_LicenseCheckResult != 0;
            btnLaunchNewProcess.Enabled = enableLauncher;
            btnToggleShowAllProcesses.Checked = m_ShowAllProcesses;
            mniToggleShowAllProcesses.Checked = m_ShowAllProcesses;
            cmiToggleShowAllProcesses.Checked = m_ShowAllProcesses;

            // A hidden pane overrides the selection result. Refresh, start and stop are all
            // disabled, and the toggle button and its menu text switch to their show state.
            if (splMain.Panel1Collapsed)
            {
                this.btnToggleProcessesPane.Checked = false;
                this.mniToggleProcessesPane.Text = "Show Processes Pane";
                btnRefreshProcesses.Enabled = false;
                btnStartMonitoring.Enabled = false;
                btnStopMonitoring.Enabled = false;
            }

            else
            {
                btnToggleProcessesPane.Checked = true;
                mniToggleProcessesPane.Text = "Hide Processes Pane";
                btnRefreshProcesses.Enabled = true;
            }

            // This copying must come after the collapsed-pane block; otherwise the menu items
            // would keep the states from before the override.
            mniStartMonitoring.Enabled = btnStartMonitoring.Enabled;
            cmiStartMonitoring.Enabled = btnStartMonitoring.Enabled;
            mniStopMonitoring.Enabled = btnStopMonitoring.Enabled;
            cmiStopMonitoring.Enabled = btnStopMonitoring.Enabled;
            mniLaunchNewProcess.Enabled = btnLaunchNewProcess.Enabled;
            mniRefreshProcesses.Enabled = btnRefreshProcesses.Enabled;
            cmiRefreshProcesses.Enabled = btnRefreshProcesses.Enabled;
            // Output-related states are refreshed on every SetAccess call as well. TopMost is
            // copied to the menu check last.
            SetOutputAccess();
            mniToggleStayOnTop.Checked = TopMost;
        }
        private void SetOutputAccess()
        {
            // With no active page, every output button is turned off. Otherwise clear, save, copy
            // and search need non-empty output, pause stays enabled, and its check follows
            // OutputPaused.
            if (m_DisplayControl.GetActivePage() == null)
            {
                btnClearOutput.Enabled = false;
                btnSaveOutputToFile.Enabled = false;
                btnCopyOutputToClipboard.Enabled = false;
                btnSearchWithinOutput.Enabled = false;
                btnPauseOutput.Enabled = false;
            }
            else
            {
                btnClearOutput.Enabled = !m_DisplayControl.IsEmpty();
                // Save, copy and search copy Clear's state, so one IsEmpty call decides all four
                // buttons.
                btnSaveOutputToFile.Enabled = btnClearOutput.Enabled;
                btnCopyOutputToClipboard.Enabled = btnClearOutput.Enabled;
                btnSearchWithinOutput.Enabled = btnClearOutput.Enabled;
                btnPauseOutput.Enabled = true;
                btnPauseOutput.Checked = m_DisplayControl.OutputPaused();
            }

            mniClearOutput.Enabled = btnClearOutput.Enabled;
            mniSaveOutputToFile.Enabled = btnSaveOutputToFile.Enabled;
            mniCopyOutputToClipboard.Enabled = btnCopyOutputToClipboard.Enabled;
            mniSearchWithinOutput.Enabled = btnSearchWithinOutput.Enabled;
            mniPauseOutput.Enabled = btnPauseOutput.Enabled;
            mniPauseOutput.Checked = btnPauseOutput.Checked;
            // Remove Inactive Tabs depends only on whether process tabs exist, not on whether a
            // page is active.
            btnRemoveInactiveTabs.Enabled = m_DisplayControl.HasProcessTabs();
            mniRemoveInactiveTabs.Enabled = btnRemoveInactiveTabs.Enabled;
        }
        private string FeedSupportBundleWithOutput(int pid)
        {
            // Passed as a delegate to the support bundle, so output text for a pid is fetched from
            // the display control only when the bundle asks for it.
            return m_DisplayControl.GetOutputText(pid);
        }
        private unsafe void CreateSupportBundle()
        {
            sm_procentry_t* procList = this.get_proclist();
            // The native list and m_ProcCount are passed together, so the bundle receives the list
            // along with its entry count.
            SupportBundleDlg.GenerateSupportBundle(this, procList, m_ProcCount, new SupportBundleCollectOutputDelegate(FeedSupportBundleWithOutput));
        }

        protected override unsafe void WndProc(ref Message msg)
        {
            // A message whose id equals WM_BRING_TO_FRONT() brings the window in msg.HWnd to the
            // foreground and is not passed on. Every other message goes to the base WndProc.
            if (msg.Msg == (int)global::Module1.WM_BRING_TO_FRONT())
            {
                global::Module1.SetForegroundWindow((HWND__*)msg.HWnd.ToPointer());
            }
            else
            {
                base.WndProc(ref msg);
            }
        }
        public void DispatchCapturedEvent(string eventText, int pid, int token_type, int has_unicode, int session_id)
        {
            // The Dispatch methods hand native notifications to the display control with their
            // arguments unchanged.
            m_DisplayControl.DispatchCapturedEvent(eventText, pid, token_type, has_unicode, session_id);
        }
        public void DispatchEventStart(int pid, int session_id)
        {
            m_DisplayControl.DispatchEventStart(pid, session_id);
        }
        public void DispatchEventEnd(int pid, int session_id)
        {
            m_DisplayControl.DispatchEventEnd(pid, session_id);
        }
        public unsafe void DispatchSessionStart(int pid, exch_server_login_t* login_info)
        {
            m_DisplayControl.DispatchSessionStart(pid, login_info);
            // The login record is freed with LocalFree right after forwarding, so the display
            // control must not keep the pointer once its call returns.
            global::Module1.LocalFree(login_info);
        }
        public unsafe void DispatchSessionEnd(int pid, exch_logout_t* logout_info)
        {
            m_DisplayControl.DispatchSessionEnd(pid, logout_info);
            // Same order as for the login record: forward first, then LocalFree the logout record.
            global::Module1.LocalFree(logout_info);
        }

        private void SaveWindowData()
        {
            List<KeyValuePair<string, object>> settings = new List<KeyValuePair<string, object>>();
            // Bounds and splitter distance are written only while WindowState is Normal, so a
            // maximized or minimized size is never stored.
            if (WindowState == FormWindowState.Normal)
            {
                KeyValuePair<string, object> sampleTop = new KeyValuePair<string, object>("Top", Top);
                settings.Add(sampleTop);
                KeyValuePair<string, object> sampleLeft = new KeyValuePair<string, object>("Left", Left);
                settings.Add(sampleLeft);
                KeyValuePair<string, object> sampleWidth = new KeyValuePair<string, object>("Width", Width);
                settings.Add(sampleWidth);
                KeyValuePair<string, object> sampleHeight = new KeyValuePair<string, object>("Height", Height);
                settings.Add(sampleHeight);
                KeyValuePair<string, object> sampleSplitterDist = new KeyValuePair<string, object>("SplitterDistance", this.splMain.SplitterDistance);
                settings.Add(sampleSplitterDist);
            }

            // The flags and every column width are stored in all window states. Values are boxed
            // as object, and RestoreWindowData reads them back through ToString and TryParse.
            KeyValuePair<string, object> showAllProcs = new KeyValuePair<string, object>("ShowAllProcesses", m_ShowAllProcesses);
            settings.Add(showAllProcs);
            KeyValuePair<string, object> stayontop = new KeyValuePair<string, object>("StayOnTop", TopMost);
            settings.Add(stayontop);

            KeyValuePair<string, object> userExpAsked = new KeyValuePair<string, object>("UserExperienceAsked", this.m_UserExperienceAsked);
            settings.Add(userExpAsked);

            KeyValuePair<string, object> userExpOptIn = new KeyValuePair<string, object>("UserExperienceOptIn", this.m_UserExperienceOptIn);
            settings.Add(userExpOptIn);

            KeyValuePair<string, object> gridExeName = new KeyValuePair<string, object>("GridColBinaryName", hdrExeName.Width);
            settings.Add(gridExeName);
            KeyValuePair<string, object> gridMonitoring = new KeyValuePair<string, object>("GridColMonitoring", hdrIsMonitoring.Width);
            settings.Add(gridMonitoring);
            KeyValuePair<string, object> gridPid = new KeyValuePair<string, object>("GridColProcessID", hdrPid.Width);
            settings.Add(gridPid);
            KeyValuePair<string, object> gridOwner = new KeyValuePair<string, object>("GridColOwner", hdrOwner.Width);
            settings.Add(gridOwner);
            KeyValuePair<string, object> gridIs64Bit = new KeyValuePair<string, object>("GridColIs64Bit", hdr64Bit.Width);
            settings.Add(gridIs64Bit);
            KeyValuePair<string, object> gridBinaryPath = new KeyValuePair<string, object>("GridColBinaryPath", hdrBinaryPath.Width);
            settings.Add(gridBinaryPath);
            KeyValuePair<string, object> gridCmdLineArgs = new KeyValuePair<string, object>("GridColCmdLineArgs", hdrCmdLine.Width);
            settings.Add(gridCmdLineArgs);
            // A save failure is reported in a message box and swallowed, so closing goes on.
            try
            {
                UIPersistence.SaveSettings(settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error saving UI layout", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        private void RestoreWindowData()
        {
            // Loads the pairs and applies each recognized key. Unknown keys are ignored, and a
            // value that fails to parse leaves the current setting unchanged.
            List<KeyValuePair<string, object>> settings = new List<KeyValuePair<string, object>>();
            try
            {
                UIPersistence.LoadSettings(settings);
            }
            catch (Exception ex)
            {
                // If loading throws, the message is shown and nothing is applied, so the current
                // layout stays as it is.
                MessageBox.Show(ex.Message, "Error loading UI layout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Pairs are applied in list order, so a repeated key ends with its last parsable
            // value. For example, Width stored as 1100 parses and sets Width to 1100, while a
            // value of "abc" fails TryParse and is skipped.
            for (int idx = 0; idx < settings.Count; idx++)
            {
                int value;
                bool isShowAllProcs;
                bool isStayOnTop;
                KeyValuePair<string, object> pair = settings[idx];
                if (pair.Key == "Top")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        Top = value;
                    }
                }
                else if (pair.Key == "Left")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        Left = value;
                    }
                }
                else if (pair.Key == "Width")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        Width = value;
                    }
                }
                else if (pair.Key == "Height")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        Height = value;
                    }
                }
                else if (pair.Key == "SplitterDistance")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        // The parsed value is given to the splitter as it stands; this method does
                        // not check its range.
                        splMain.SplitterDistance = value;
                    }
                }
                else if (pair.Key == "ShowAllProcesses")
                {
                    if (Boolean.TryParse(settings[idx].Value.ToString(), out isShowAllProcs))
                    {
                        m_ShowAllProcesses = isShowAllProcs;
                    }
                }
                else if (pair.Key == "UserExperienceAsked")
                {
                    if (Boolean.TryParse(settings[idx].Value.ToString(), out isShowAllProcs))
                    {
                        this.m_UserExperienceAsked = isShowAllProcs;
                    }
                }
                else if (pair.Key == "UserExperienceOptIn")
                {
                    if (Boolean.TryParse(settings[idx].Value.ToString(), out isShowAllProcs))
                    {
                        this.m_UserExperienceOptIn = isShowAllProcs;
                    }
                }
                else if (pair.Key == "StayOnTop")
                {
                    if (Boolean.TryParse(settings[idx].Value.ToString(), out isStayOnTop))
                    {
                       // Only TopMost is set here. SetAccess copies it into the Stay on Top check
                       // on its next run.
                       TopMost = isStayOnTop;
                    }
                }
                else if (pair.Key == "GridColBinaryName")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        // Column widths are applied one at a time, so keys missing from the stored
                        // list leave the designer widths in place.
                        hdrExeName.Width = value;
                    }
                }
                else if (pair.Key == "GridColMonitoring")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        hdrIsMonitoring.Width = value;
                    }
                }
                else if (pair.Key == "GridColOwner")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        hdrOwner.Width = value;
                    }
                }
                else if (pair.Key == "GridColProcessID")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        hdrPid.Width = value;
                    }
                }
                else if (pair.Key == "GridColIs64Bit")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        hdr64Bit.Width = value;
                    }
                }
                else if (pair.Key == "GridColBinaryPath")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        hdrBinaryPath.Width = value;
                    }
                }
                else if (pair.Key == "GridColCmdLineArgs")
                {
                    if (Int32.TryParse(settings[idx].Value.ToString(), out value))
                    {
                        hdrCmdLine.Width = value;
                    }
                }
            }
        }

        private void LaunchProcessHandler(object sender, EventArgs e)
        {
            // These handlers are shared by toolbar buttons, main-menu items and grid context
            // items, and each only forwards to the matching method.
            this.LaunchProcess();
        }

        private void RefreshProcessesHandler(object sender, EventArgs e)
        {
            this.PopulateListView();
        }

        private void lvwProcesses_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Every selection change, including a deselection, recomputes command states from the
            // new selection.
            this.SetAccess();
        }

        private void ToggleProcessesPaneHandler(object sender, EventArgs e)
        {
            this.ToggleProcessesPane();
        }

        private void StartMonitoringHandler(object sender, EventArgs e)
        {
            this.StartMonitoring();
        }

        private void StopMonitoringHandler(object sender, EventArgs e)
        {
            this.StopMonitoring();
        }

        private void ClearOutputHandler(object sender, EventArgs e)
        {
            m_DisplayControl.ClearOutput();
        }

        private void SaveOutputHandler(object sender, EventArgs e)
        {
            m_DisplayControl.SaveOutput();
        }

        private void CopyToClipboardHandler(object sender, EventArgs e)
        {
            m_DisplayControl.CopyToClipboard();
        }

        private void SearchInOutputHandler(object sender, EventArgs e)
        {
            m_DisplayControl.SearchInOutput();
        }

        private void PauseOutputHandler(object sender, EventArgs e)
        {
            m_DisplayControl.ToggleOutput();
        }

        private unsafe void RemoveInactiveTabsHandler(object sender, EventArgs e)
        {
            // Passes the current native list with its count to the display control's
            // RemoveInactiveTabs.
            sm_procentry_t* procList = this.get_proclist();
            m_DisplayControl.RemoveInactiveTabs(procList, m_ProcCount);
        }

        private void ToggleStayOnTopHandler(object sender, EventArgs e)
        {
            this.ToggleStayOnTop();
        }

        private void AboutHandler(object sender, EventArgs e)
        {
            AboutDlg.ShowAboutDialog(this);
        }

        private void FormClosedHandler(object sender, FormClosedEventArgs e)
        {
            // On close, the native stop call runs first, then DeinstrumentAll, then
            // SaveWindowData. Because saving comes last, its error box can appear only after the
            // native side has been shut down.
            global::Module1.QuestRIStop();
            this.DeinstrumentAll();
            this.SaveWindowData();
        }

        private void ShowAllProcessesHandler(object sender, EventArgs e)
        {
            this.ToggleShowAllProcesses();
        }

        private void ModifyOptionsHandler(object sender, EventArgs e)
        {
            // The options dialog receives this form as its owner.
            OptionsDlg.ModifyOptions(this);
        }

        private void SupportBundleHandler(object sender, EventArgs e)
        {
            this.CreateSupportBundle();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Close raises FormClosed, which runs the stop, deinstrument and save sequence.
            Close();
        }

        private void mniHelp_Click(object sender, EventArgs e)
        {
            // Opens the help file named by hlpMain.HelpNamespace, the same file the form's help
            // provider uses for its topic keyword.
            Help.ShowHelp(this, this.hlpMain.HelpNamespace);
        }
    }
}
