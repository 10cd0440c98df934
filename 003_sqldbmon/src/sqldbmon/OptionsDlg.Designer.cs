namespace sqldbmon
{
	using System;
	using System.Diagnostics;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;

	public partial class OptionsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage pagContents;
		private System.Windows.Forms.TabPage pagFormatting;
		private System.Windows.Forms.TabPage pagBindVars;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox gbxContents;
		private System.Windows.Forms.GroupBox gbxFormatting;
		private System.Windows.Forms.GroupBox gbxBinds;
		private System.Windows.Forms.GroupBox gbxNumberOutput;
		private System.Windows.Forms.CheckBox chkSpool;
		private System.Windows.Forms.CheckBox chkExecutionTime;
		private System.Windows.Forms.CheckBox chkLogons;
		private System.Windows.Forms.CheckBox chkErrors;
		private System.Windows.Forms.CheckBox chkTimestamp;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.RadioButton rbnUseQP5;
		private System.Windows.Forms.RadioButton rbnWordWrap;
		private System.Windows.Forms.RadioButton rbnDontFormat;
		private System.Windows.Forms.CheckBox chkBinds;
		private System.Windows.Forms.CheckBox chkSubstituteBinds;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.RadioButton rbnWindowsStyle;
		private System.Windows.Forms.RadioButton rbnOracleStyle;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.CheckBox chkCommits;
		private LinkLabel lblLocalAppData;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private OptionsDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Show log folder location
			//
			lblLocalAppData.Text=AppDataDir.AppDataFolder();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDlg));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.pagContents = new System.Windows.Forms.TabPage();
			this.gbxContents = new System.Windows.Forms.GroupBox();
			this.lblLocalAppData = new LinkLabel();
			this.chkCommits = new System.Windows.Forms.CheckBox();
			this.chkBinds = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkSpool = new System.Windows.Forms.CheckBox();
			this.chkExecutionTime = new System.Windows.Forms.CheckBox();
			this.chkLogons = new System.Windows.Forms.CheckBox();
			this.chkErrors = new System.Windows.Forms.CheckBox();
			this.chkTimestamp = new System.Windows.Forms.CheckBox();
			this.pagFormatting = new System.Windows.Forms.TabPage();
			this.gbxFormatting = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.rbnUseQP5 = new System.Windows.Forms.RadioButton();
			this.rbnWordWrap = new System.Windows.Forms.RadioButton();
			this.rbnDontFormat = new System.Windows.Forms.RadioButton();
			this.pagBindVars = new System.Windows.Forms.TabPage();
			this.gbxNumberOutput = new System.Windows.Forms.GroupBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.rbnWindowsStyle = new System.Windows.Forms.RadioButton();
			this.rbnOracleStyle = new System.Windows.Forms.RadioButton();
			this.gbxBinds = new System.Windows.Forms.GroupBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.chkSubstituteBinds = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.pagContents.SuspendLayout();
			this.gbxContents.SuspendLayout();
			this.pagFormatting.SuspendLayout();
			this.gbxFormatting.SuspendLayout();
			this.pagBindVars.SuspendLayout();
			this.gbxNumberOutput.SuspendLayout();
			this.gbxBinds.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.pagContents);
			this.tabControl1.Controls.Add(this.pagFormatting);
			this.tabControl1.Controls.Add(this.pagBindVars);
			this.tabControl1.Location = new System.Drawing.Point(8, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(603, 316);
			this.tabControl1.TabIndex = 0;
			// 
			// pagContents
			// 
			this.pagContents.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.gbxContents});
			this.pagContents.Location = new System.Drawing.Point(4, 22);
			this.pagContents.Name = "pagContents";
			this.pagContents.Padding = new System.Windows.Forms.Padding(3);
			this.pagContents.Size = new System.Drawing.Size(595, 290);
			this.pagContents.TabIndex = 0;
			this.pagContents.Text = "Contents";
			this.pagContents.UseVisualStyleBackColor = true;
			// 
			// gbxContents
			// 
			this.gbxContents.Controls.AddRange(new System.Windows.Forms.Control[] {
			                                                                          this.lblLocalAppData,
																					  this.chkCommits,
																					  this.chkBinds,
																					  this.label6,
																					  this.label3,
																					  this.label2,
																					  this.label1,
																					  this.chkSpool,
																					  this.chkExecutionTime,
																					  this.chkLogons,
																					  this.chkErrors,
																					  this.chkTimestamp});
			this.gbxContents.Location = new System.Drawing.Point(16, 16);
			this.gbxContents.Name = "gbxContents";
			this.gbxContents.Size = new System.Drawing.Size(562, 259);
			this.gbxContents.TabIndex = 0;
			this.gbxContents.TabStop = false;
			this.gbxContents.Text = "Display the following optional information:";
			// 
			// lblLocalAppData
			//
			this.lblLocalAppData.Location = new System.Drawing.Point(31, 215);
			this.lblLocalAppData.Name = "lblLocalAppData";
			this.lblLocalAppData.Size = new System.Drawing.Size(512, 41);
			this.lblLocalAppData.TabIndex = 13;
			this.lblLocalAppData.TabStop = true;
			this.lblLocalAppData.Text = @"c:\tmp";
			this.lblLocalAppData.LinkClicked += new LinkLabelLinkClickedEventHandler(LogFolderLinkHandler);
			// 
			// chkCommits
			// 
			this.chkCommits.AutoSize = true;
			this.chkCommits.Checked = true;
			this.chkCommits.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCommits.Location = new System.Drawing.Point(15, 78);
			this.chkCommits.Name = "chkCommits";
			this.chkCommits.Size = new System.Drawing.Size(123, 17);
			this.chkCommits.TabIndex = 2;
			this.chkCommits.Text = "Commits / Rollbacks";
			this.chkCommits.UseVisualStyleBackColor = true;
			// 
			// chkBinds
			// 
			this.chkBinds.AutoSize = true;
			this.chkBinds.Checked = true;
			this.chkBinds.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkBinds.Location = new System.Drawing.Point(148, 55);
			this.chkBinds.Name = "chkBinds";
			this.chkBinds.Size = new System.Drawing.Size(52, 17);
			this.chkBinds.TabIndex = 4;
			this.chkBinds.Text = "Binds";
			this.chkBinds.UseVisualStyleBackColor = true;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(29, 200);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(159, 13);
			this.label6.TabIndex = 12;
			this.label6.Text = "The spool file will be written into:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(31, 139);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(512, 61);
			this.label3.TabIndex = 9;
			this.label3.Text = resources.GetString("label3.Text");
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(290, 70);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "include fetching time";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(290, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(121, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "Note: this time does not ";
			// 
			// chkSpool
			// 
			this.chkSpool.AutoSize = true;
			this.chkSpool.Location = new System.Drawing.Point(15, 110);
			this.chkSpool.Name = "chkSpool";
			this.chkSpool.Size = new System.Drawing.Size(189, 17);
			this.chkSpool.TabIndex = 8;
			this.chkSpool.Text = "Also spool captured output to a file";
			this.chkSpool.UseVisualStyleBackColor = true;
			// 
			// chkExecutionTime
			// 
			this.chkExecutionTime.AutoSize = true;
			this.chkExecutionTime.Checked = true;
			this.chkExecutionTime.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkExecutionTime.Location = new System.Drawing.Point(269, 32);
			this.chkExecutionTime.Name = "chkExecutionTime";
			this.chkExecutionTime.Size = new System.Drawing.Size(99, 17);
			this.chkExecutionTime.TabIndex = 5;
			this.chkExecutionTime.Text = "Execution Time";
			this.chkExecutionTime.UseVisualStyleBackColor = true;
			// 
			// chkLogons
			// 
			this.chkLogons.AutoSize = true;
			this.chkLogons.Checked = true;
			this.chkLogons.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkLogons.Location = new System.Drawing.Point(148, 32);
			this.chkLogons.Name = "chkLogons";
			this.chkLogons.Size = new System.Drawing.Size(100, 17);
			this.chkLogons.TabIndex = 3;
			this.chkLogons.Text = "Logon Attempts";
			this.chkLogons.UseVisualStyleBackColor = true;
			// 
			// chkErrors
			// 
			this.chkErrors.AutoSize = true;
			this.chkErrors.Checked = true;
			this.chkErrors.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkErrors.Location = new System.Drawing.Point(15, 55);
			this.chkErrors.Name = "chkErrors";
			this.chkErrors.Size = new System.Drawing.Size(95, 17);
			this.chkErrors.TabIndex = 1;
			this.chkErrors.Text = "Runtime Errors";
			this.chkErrors.UseVisualStyleBackColor = true;
			// 
			// chkTimestamp
			// 
			this.chkTimestamp.AutoSize = true;
			this.chkTimestamp.Checked = true;
			this.chkTimestamp.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkTimestamp.Location = new System.Drawing.Point(15, 32);
			this.chkTimestamp.Name = "chkTimestamp";
			this.chkTimestamp.Size = new System.Drawing.Size(108, 17);
			this.chkTimestamp.TabIndex = 0;
			this.chkTimestamp.Text = "Event Timestamp";
			this.chkTimestamp.UseVisualStyleBackColor = true;
			// 
			// pagFormatting
			// 
			this.pagFormatting.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.gbxFormatting});
			this.pagFormatting.Location = new System.Drawing.Point(4, 22);
			this.pagFormatting.Name = "pagFormatting";
			this.pagFormatting.Padding = new System.Windows.Forms.Padding(3);
			this.pagFormatting.Size = new System.Drawing.Size(595, 290);
			this.pagFormatting.TabIndex = 1;
			this.pagFormatting.Text = "Formatting";
			this.pagFormatting.UseVisualStyleBackColor = true;
			// 
			// gbxFormatting
			// 
			this.gbxFormatting.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.label8,
																					this.label7,
																					this.rbnUseQP5,
																					this.rbnWordWrap,
																					this.rbnDontFormat});
			this.gbxFormatting.Location = new System.Drawing.Point(16, 16);
			this.gbxFormatting.Name = "gbxFormatting";
			this.gbxFormatting.Size = new System.Drawing.Size(562, 259);
			this.gbxFormatting.TabIndex = 1;
			this.gbxFormatting.TabStop = false;
			this.gbxFormatting.Text = "Format captured SQL statements:";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(64, 119);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(154, 13);
			this.label8.TabIndex = 4;
			this.label8.Text = "overall monitoring performance.";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(34, 104);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(345, 13);
			this.label7.TabIndex = 3;
			this.label7.Text = "Note: Formating complex statements may be time-consuming and affect ";
			// 
			// rbnUseQP5
			// 
			this.rbnUseQP5.AutoSize = true;
			this.rbnUseQP5.Location = new System.Drawing.Point(16, 75);
			this.rbnUseQP5.Name = "rbnUseQP5";
			this.rbnUseQP5.Size = new System.Drawing.Size(201, 17);
			this.rbnUseQP5.TabIndex = 2;
			this.rbnUseQP5.Text = "Format SQL using SQL Formatter";
			this.rbnUseQP5.UseVisualStyleBackColor = true;
			// 
			// rbnWordWrap
			// 
			this.rbnWordWrap.AutoSize = true;
			this.rbnWordWrap.Location = new System.Drawing.Point(16, 52);
			this.rbnWordWrap.Name = "rbnWordWrap";
			this.rbnWordWrap.Size = new System.Drawing.Size(312, 17);
			this.rbnWordWrap.TabIndex = 1;
			this.rbnWordWrap.Text = "Perform word wrapping (80 characters boundary will be used)";
			this.rbnWordWrap.UseVisualStyleBackColor = true;
			// 
			// rbnDontFormat
			// 
			this.rbnDontFormat.AutoSize = true;
			this.rbnDontFormat.Checked = true;
			this.rbnDontFormat.Location = new System.Drawing.Point(16, 29);
			this.rbnDontFormat.Name = "rbnDontFormat";
			this.rbnDontFormat.Size = new System.Drawing.Size(164, 17);
			this.rbnDontFormat.TabIndex = 0;
			this.rbnDontFormat.TabStop = true;
			this.rbnDontFormat.Text = "Do not perform any formatting";
			this.rbnDontFormat.UseVisualStyleBackColor = true;
			// 
			// pagBindVars
			// 
			this.pagBindVars.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.gbxNumberOutput,
																					  this.gbxBinds});
			this.pagBindVars.Location = new System.Drawing.Point(4, 22);
			this.pagBindVars.Name = "pagBindVars";
			this.pagBindVars.Padding = new System.Windows.Forms.Padding(3);
			this.pagBindVars.Size = new System.Drawing.Size(595, 290);
			this.pagBindVars.TabIndex = 2;
			this.pagBindVars.Text = "Bind Variables";
			this.pagBindVars.UseVisualStyleBackColor = true;
			// 
			// gbxNumberOutput
			// 
			this.gbxNumberOutput.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.label12,
																						  this.label11,
																						  this.rbnWindowsStyle,
																						  this.rbnOracleStyle});
			this.gbxNumberOutput.Location = new System.Drawing.Point(16, 123);
			this.gbxNumberOutput.Name = "gbxNumberOutput";
			this.gbxNumberOutput.Size = new System.Drawing.Size(562, 152);
			this.gbxNumberOutput.TabIndex = 2;
			this.gbxNumberOutput.TabStop = false;
			this.gbxNumberOutput.Text = "Oracle Number Type Values Output:";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(27, 86);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(347, 13);
			this.label12.TabIndex = 3;
			this.label12.Text = "For values that exceed the precision limit, scientific notation will be used.";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(27, 39);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(232, 13);
			this.label11.TabIndex = 2;
			this.label11.Text = "Values will be displayed as fixed-point numbers. ";
			// 
			// rbnWindowsStyle
			// 
			this.rbnWindowsStyle.AutoSize = true;
			this.rbnWindowsStyle.Location = new System.Drawing.Point(10, 66);
			this.rbnWindowsStyle.Name = "rbnWindowsStyle";
			this.rbnWindowsStyle.Size = new System.Drawing.Size(243, 17);
			this.rbnWindowsStyle.TabIndex = 1;
			this.rbnWindowsStyle.Text = "Windows Style (Precision is limited to 18 digits)";
			this.rbnWindowsStyle.UseVisualStyleBackColor = true;
			// 
			// rbnOracleStyle
			// 
			this.rbnOracleStyle.AutoSize = true;
			this.rbnOracleStyle.Checked = true;
			this.rbnOracleStyle.Location = new System.Drawing.Point(11, 19);
			this.rbnOracleStyle.Name = "rbnOracleStyle";
			this.rbnOracleStyle.Size = new System.Drawing.Size(230, 17);
			this.rbnOracleStyle.TabIndex = 0;
			this.rbnOracleStyle.TabStop = true;
			this.rbnOracleStyle.Text = "Oracle Style (Precision is limited to 38 digits)";
			this.rbnOracleStyle.UseVisualStyleBackColor = true;
			// 
			// gbxBinds
			// 
			this.gbxBinds.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.label10,
																				   this.label9,
																				   this.chkSubstituteBinds});
			this.gbxBinds.Location = new System.Drawing.Point(16, 16);
			this.gbxBinds.Name = "gbxBinds";
			this.gbxBinds.Size = new System.Drawing.Size(562, 91);
			this.gbxBinds.TabIndex = 1;
			this.gbxBinds.TabStop = false;
			this.gbxBinds.Text = "Bind Variables:";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(82, 66);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(171, 13);
			this.label10.TabIndex = 2;
			this.label10.Text = "if the above checkbox is checked.";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(31, 52);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(375, 13);
			this.label9.TabIndex = 1;
			this.label9.Text = "Example: \"select :name from dual\" will appear as \"select \'MyName\' from dual\" ";
			// 
			// chkSubstituteBinds
			// 
			this.chkSubstituteBinds.AutoSize = true;
			this.chkSubstituteBinds.Location = new System.Drawing.Point(11, 26);
			this.chkSubstituteBinds.Name = "chkSubstituteBinds";
			this.chkSubstituteBinds.Size = new System.Drawing.Size(417, 17);
			this.chkSubstituteBinds.TabIndex = 0;
			this.chkSubstituteBinds.Text = "For DML statements, substitute bind variables with their values in the statement" +
			" text";
			this.chkSubstituteBinds.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(451, 334);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 25);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += new System.EventHandler(OKHandler);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(532, 334);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 25);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// OptionsDlg
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(623, 363);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.tabControl1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Preferences";
			this.tabControl1.ResumeLayout(false);
			this.pagContents.ResumeLayout(false);
			this.gbxContents.ResumeLayout(false);
			this.gbxContents.PerformLayout();
			this.pagFormatting.ResumeLayout(false);
			this.gbxFormatting.ResumeLayout(false);
			this.gbxFormatting.PerformLayout();
			this.pagBindVars.ResumeLayout(false);
			this.gbxNumberOutput.ResumeLayout(false);
			this.gbxNumberOutput.PerformLayout();
			this.gbxBinds.ResumeLayout(false);
			this.gbxBinds.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		//
		// Navigate to log folder
		//
		private void NavigateToLogFolder()
		{
			string strLogFolder = lblLocalAppData.Text;
			if (System.IO.Directory.Exists(strLogFolder))
			{
				using Process folderOpener=new Process();
				folderOpener.StartInfo.FileName = strLogFolder;
				folderOpener.StartInfo.UseShellExecute = true;
				SupportBundleDlg.UseDesktopOpener(folderOpener.StartInfo);
				folderOpener.Start();
			}
		}

		//
		// Modify options.
		// Returns true if Ok was clicked and options were modified.
		//
		public static bool ModifyOptions(IWin32Window owner)
		{
			using OptionsDlg dialog = new OptionsDlg();
			dialog.ReadOptions();
			if (dialog.ShowDialog(owner)==DialogResult.OK)
			{
				dialog.WriteOptions();
				return true;
			}

			return false;
		}

		//
		// Handle Ok button.
		//
		private void OKHandler(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void LogFolderLinkHandler(object sender, LinkLabelLinkClickedEventArgs e)
		{
			NavigateToLogFolder();
		}
	}

}
