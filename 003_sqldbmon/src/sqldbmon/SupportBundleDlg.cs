/*
 * Runs a modal dialog that builds a support bundle zip under the application data folder on a
 * background thread and shows its progress. GenerateSupportBundle stores the caller's process
 * list, target paths and output callback before showing the dialog, and ShownHandler then sets the
 * button states from them. The Generate button either starts a worker at ThreadEntryPoint or,
 * during a run, requests cancellation. StepStarted, StepFinished and GenerationFinished update the
 * step labels, progress bar and buttons; GenerationFinished also joins the worker and removes
 * intermediate files. Other buttons open the folder, open the finished zip, or delete earlier
 * bundles.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;

namespace sqldbmon
{
    //..........................................................................................
    public partial class SupportBundleDlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnGenerate;
        private System.Windows.Forms.Button btnViewContents;
        private System.Windows.Forms.Button btnOpenFolder;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ProgressBar pbrProgress;
        private System.Windows.Forms.GroupBox gbxContents;
        private System.Windows.Forms.Label lblCoreDumps;
        private System.Windows.Forms.Label lblLogFiles;
        private System.Windows.Forms.Label lblDumps;
        private System.Windows.Forms.Label lblProcessInformation;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Button btnDeleteOld;

        private System.ComponentModel.Container components;   // Required designer variable.

        /// <summary>
        /// Only the pointer is stored, so the m_ProcCount entries it addresses remain the caller's
        /// memory.
        /// </summary>
        private unsafe sm_procentry_t* m_ProcList;
        private int m_ProcCount;
        private string m_TargetDir;
        private string m_ZipFileName;
        /// <summary>
        /// True only after a run ends with sbcSUCCESS; it enables View Contents and keeps
        /// GenerationFinished from deleting the zip.
        /// </summary>
        private bool m_BundleGenerated;
        /// <summary>
        /// True from StartGeneration until GenerationFinished; it turns Generate into Cancel and
        /// locks the other buttons.
        /// </summary>
        private bool m_InProgress;
        /// <summary>
        /// Raised by CancelGeneration and cleared at each start.
        /// </summary>
        private bool m_CancelPending;
        private Thread m_GenerationThread;
        /// <summary>
        /// Shown to the user only when a run ends with sbcBUNDLEERROR.
        /// </summary>
        private string m_GenerationMessage;
        private string m_ProcessesFileName;
        SupportBundleCollectOutputDelegate m_OutputCallback;

        //........................................................................... 
        private SupportBundleDlg()
        {
            /// Standard constructor.

            /// Required for Windows Forms Designer support.
            InitializeComponent();
        }

        //........................................................................... 
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        //........................................................................... 
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportBundleDlg));
            this.btnGenerate = new System.Windows.Forms.Button();
            this.btnViewContents = new System.Windows.Forms.Button();
            this.btnOpenFolder = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.pbrProgress = new System.Windows.Forms.ProgressBar();
            this.gbxContents = new System.Windows.Forms.GroupBox();
            this.lblCoreDumps = new System.Windows.Forms.Label();
            this.lblLogFiles = new System.Windows.Forms.Label();
            this.lblDumps = new System.Windows.Forms.Label();
            this.lblProcessInformation = new System.Windows.Forms.Label();
            this.lblProgress = new System.Windows.Forms.Label();
            this.btnDeleteOld = new System.Windows.Forms.Button();
            this.gbxContents.SuspendLayout();
            this.SuspendLayout();
            //
            btnGenerate.Location = new System.Drawing.Point(344, 156);
            btnGenerate.Name = "btnGenerate";
            btnGenerate.Size = new System.Drawing.Size(87, 25);
            btnGenerate.TabIndex = 7;
            btnGenerate.Text = "&Generate";
            btnGenerate.UseVisualStyleBackColor = true;
            btnGenerate.Click += new System.EventHandler(GenerateHandler);
            //
            btnViewContents.Location = new System.Drawing.Point(344, 74);
            btnViewContents.Name = "btnViewContents";
            btnViewContents.Size = new System.Drawing.Size(87, 25);
            btnViewContents.TabIndex = 5;
            btnViewContents.Text = "&View Contents";
            btnViewContents.UseVisualStyleBackColor = true;
            btnViewContents.Click += new System.EventHandler(ViewContentsHandler);
            //
            btnOpenFolder.Location = new System.Drawing.Point(344, 43);
            btnOpenFolder.Name = "btnOpenFolder";
            btnOpenFolder.Size = new System.Drawing.Size(87, 25);
            btnOpenFolder.TabIndex = 4;
            btnOpenFolder.Text = "&Open Folder";
            btnOpenFolder.UseVisualStyleBackColor = true;
            btnOpenFolder.Click += new System.EventHandler(OpenFolderHandler);
            //
            btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnClose.Location = new System.Drawing.Point(344, 12);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(87, 25);
            btnClose.TabIndex = 3;
            btnClose.Text = "&Close";
            btnClose.UseVisualStyleBackColor = true;
            //
            pbrProgress.BackColor = System.Drawing.SystemColors.Control;
            pbrProgress.Location = new System.Drawing.Point(12, 158);
            pbrProgress.Maximum = 4;
            pbrProgress.Name = "pbrProgress";
            pbrProgress.Size = new System.Drawing.Size(313, 23);
            pbrProgress.TabIndex = 2;
            //
            gbxContents.Controls.Add(this.lblCoreDumps);
            gbxContents.Controls.Add(this.lblLogFiles);
            gbxContents.Controls.Add(this.lblDumps);
            gbxContents.Controls.Add(this.lblProcessInformation);
            gbxContents.Location = new System.Drawing.Point(12, 12);
            gbxContents.Name = "gbxContents";
            gbxContents.Size = new System.Drawing.Size(312, 115);
            gbxContents.TabIndex = 0;
            gbxContents.TabStop = false;
            gbxContents.Text = "Support Bundle will collect:";
            //
            lblCoreDumps.AutoSize = true;
            lblCoreDumps.Location = new System.Drawing.Point(6, 88);
            lblCoreDumps.Name = "lblCoreDumps";
            lblCoreDumps.Size = new System.Drawing.Size(260, 13);
            lblCoreDumps.TabIndex = 3;
            lblCoreDumps.Text = "- Runtime coredumps caused by SQL Tracker (if any).";
            //
            lblLogFiles.AutoSize = true;
            lblLogFiles.Location = new System.Drawing.Point(6, 66);
            lblLogFiles.Name = "lblLogFiles";
            lblLogFiles.Size = new System.Drawing.Size(200, 13);
            lblLogFiles.TabIndex = 2;
            lblLogFiles.Text = "- SQL Tracker log and configuration files;";
            //
            lblDumps.AutoSize = true;
            lblDumps.Location = new System.Drawing.Point(6, 44);
            lblDumps.Name = "lblDumps";
            lblDumps.Size = new System.Drawing.Size(249, 13);
            lblDumps.TabIndex = 1;
            lblDumps.Text = "- Memory dumps of the processes under monitoring;";
            //
            lblProcessInformation.AutoSize = true;
            lblProcessInformation.Location = new System.Drawing.Point(6, 22);
            lblProcessInformation.Name = "lblProcessInformation";
            lblProcessInformation.Size = new System.Drawing.Size(252, 13);
            lblProcessInformation.TabIndex = 0;
            lblProcessInformation.Text = "- Information about processes (on the main window);";
            //
            lblProgress.AutoSize = true;
            lblProgress.Location = new System.Drawing.Point(12, 142);
            lblProgress.Name = "lblProgress";
            lblProgress.Size = new System.Drawing.Size(182, 13);
            lblProgress.TabIndex = 1;
            lblProgress.Text = "Support Bundle Generation Progress:";
            //
            btnDeleteOld.Location = new System.Drawing.Point(344, 105);
            btnDeleteOld.Name = "btnDeleteOld";
            btnDeleteOld.Size = new System.Drawing.Size(87, 25);
            btnDeleteOld.TabIndex = 6;
            btnDeleteOld.Text = "&Delete Old";
            btnDeleteOld.UseVisualStyleBackColor = true;
            btnDeleteOld.Click += new System.EventHandler(DeleteOldHandler);
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = this.btnClose;
            ClientSize = new System.Drawing.Size(443, 193);
            Controls.Add(this.btnDeleteOld);
            Controls.Add(this.lblProgress);
            Controls.Add(this.gbxContents);
            Controls.Add(this.pbrProgress);
            Controls.Add(this.btnClose);
            Controls.Add(this.btnOpenFolder);
            Controls.Add(this.btnViewContents);
            Controls.Add(this.btnGenerate);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SupportBundleDlg";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Generate Support Bundle";
            Shown += new System.EventHandler(ShownHandler);
            gbxContents.ResumeLayout(false);
            gbxContents.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
        //..........................................................................
        public static unsafe void GenerateSupportBundle
        (
            System.Windows.Forms.IWin32Window owner
            , sm_procentry_t* proclist
            , int procCount
            , SupportBundleCollectOutputDelegate outputCallback
        )
        {
            // Construction only builds the controls; the session fields below must be set before
            // ShowDialog, because Shown handling reads them.
            SupportBundleDlg dlg = new SupportBundleDlg();

            // Store the source data
            dlg.m_ProcList = proclist;
            dlg.m_ProcCount = procCount;
            dlg.m_TargetDir = AppDataDir.AppDataFolder();
            // Built with a forward slash; CleanupBundleFiles compares it through NormalizePath, so
            // the separator style does not affect matching.
            dlg.m_ProcessesFileName = string.Format("{0}/{1}", dlg.m_TargetDir, "process_list.txt");

            // Initialize the output file name
            dlg.m_ZipFileName = string.Empty;

            // Save the output callback
            dlg.m_OutputCallback = outputCallback;

            // Init the progress bar
            dlg.m_BundleGenerated = false;
            dlg.m_InProgress = false;
            dlg.pbrProgress.Maximum = 0;
            // One progress unit per SbStep value, matching the single increment StepFinished makes
            // for each finished step.
            dlg.pbrProgress.Maximum = Enum.GetValues(typeof(SbStep)).Length;

            // Run modal dialog
            dlg.ShowDialog(owner);
        }
        //..........................................................................
        #region Bundle generation session

        //........................................................................... 
        private void OpenTargetFolder()
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = m_TargetDir;
                // Shell execution opens the folder with its associated program; on Unix
                // UseDesktopOpener hands it to xdg-open instead.
                process.StartInfo.UseShellExecute = true;
                UseDesktopOpener(process.StartInfo);
                process.Start();
            }
            catch (Exception e)
            {
                // Failures are reported in a warning box instead of escaping the click handler.
                MessageBox.Show(e.Message, "Error viewing folder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        //........................................................................... 
        // Mono's shell execute opens no document or folder: there the desktop's opener does.
        internal static void UseDesktopOpener(System.Diagnostics.ProcessStartInfo startInfo)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Arguments must be built from the original FileName before that is overwritten:
                // FileName /data/app becomes FileName xdg-open with the quoted argument
                // "/data/app", so a path containing spaces stays a single argument.
                startInfo.Arguments = "\"" + startInfo.FileName + "\"";
                startInfo.FileName = "xdg-open";
            }
        }
        //........................................................................... 
        private void ViewBundleContents()
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                // Reached only after a bundle exists, because SetAccess keeps View Contents
                // disabled until m_BundleGenerated is true.
                process.StartInfo.FileName = m_ZipFileName;
                process.StartInfo.UseShellExecute = true;
                UseDesktopOpener(process.StartInfo);
                process.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error viewing bundle", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        //........................................................................... 
        private void StartGeneration()
        {
            // Compose the zip file name
            DateTime dt = DateTime.Now;
            // Commas in the product version become dots before it goes into the file name.
            string verstr = System.Windows.Forms.Application.ProductVersion.Replace(',', '.');
            // The year is padded to four digits and the other fields to two, giving
            // support_bundle_YYYYMMDD_HHMMSS_version.zip. IsSupportBundle recognises the name by
            // the .zip extension and the support_bundle text. Names have one-second resolution.
            m_ZipFileName = string.Format("{0}/support_bundle_{1:0000}{2:00}{3:00}_{4:00}{5:00}{6:00}_{7}.zip"
                , m_TargetDir, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, verstr
            );

            // Init the progress bar
            m_BundleGenerated = false;
            m_InProgress = true;
            m_CancelPending = false;
            // Restarts the bar from empty; StepFinished counts up from here.
            pbrProgress.Value = 0;

            // Set appropriate buttons disposition
            SetAccess();

            // Clean up the files left over from the previous session
            CleanupBundleFiles();

            // Start the separate generation thread
            m_GenerationThread = new Thread(new ThreadStart(ThreadEntryPoint));
            m_GenerationThread.Name = "SupportBundleGenerationThread";
            // The worker starts only after the flags, buttons and cleanup above. It never sees
            // leftovers from an earlier session, and clicking the relabelled button now cancels
            // instead of starting a second run.
            m_GenerationThread.Start();
        }
        //...........................................................................
        private void CancelGeneration()
        {
            // Cancellation is cooperative: the dialog stays in progress until GenerationFinished
            // runs.
            m_CancelPending = true;
        }
        #endregion

        #region Helper methods

        //...........................................................................
        private static string NormalizePath(string path)
        {
            // Lowercasing and unifying separators make comparisons ignore case and slash
            // direction, e.g. C:/Tmp/Support_Bundle_1.zip becomes c:\tmp\support_bundle_1.zip.
            return path.Replace('/', '\\').ToLower();
        }
        //...........................................................................
        private void DeleteOldBundles()
        {
            // Ask for confirmation
            if (MessageBox.Show("Delete old support bundles?", "Confirm"
                , MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes
            )
            {
                return;
            }

            // Normalize the current bundle file name
            string curbundle = NormalizePath(m_ZipFileName);
            using (Hourglass hglass = new Hourglass(this))
            {
                // Go for the bundles
                string[] filelist = System.IO.Directory.GetFiles(m_TargetDir);
                for (int i = 0; i < filelist.Length; ++i)
                {
                    // Normalize the file name for a current program
                    string path = NormalizePath(filelist[i]);

                    // The bundle named by m_ZipFileName is kept; every other file whose normalized
                    // name ends in .zip and contains support_bundle is deleted.
                    if (IsSupportBundle(path) && path != curbundle)
                    {
                        System.IO.File.Delete(filelist[i]);
                    }
                }
            }
        }
        //...........................................................................
        private void CleanupBundleFiles()
        {
            using (Hourglass hglass = new Hourglass(this))
            {
                // Only files directly inside m_TargetDir are listed, not those in subfolders.
                string[] filelist = System.IO.Directory.GetFiles(m_TargetDir);
                // Deletes the process list file, .dmp files whose lowercased full path contains
                // support, and .sql files whose path contains output. The test covers the whole
                // path, so a folder name with those words matches too. Zip bundles never match.
                for (int i = 0; i < filelist.Length; ++i)
                {
                    // Normalize the file name for a current program
                    string path = NormalizePath(filelist[i]);

                    // Only interested in files created by the SQL Tracker
                    if ((System.IO.Path.GetExtension(path) == ".dmp" && path.Contains("support"))
                        || path == NormalizePath(m_ProcessesFileName)
                        || (System.IO.Path.GetExtension(path) == ".sql" && path.Contains("output")))
                    {
                        // Delete for sure
                        System.IO.File.Delete(filelist[i]);
                    }
                }
            }
        }
        //...........................................................................
        private void SetAccess()
        {
            // During a run only Generate, now labelled Cancel, stays usable, so old bundles cannot
            // be deleted and the Close button cannot end the dialog mid-run.
            if (m_InProgress)
            {
                btnViewContents.Enabled = false;
                btnClose.Enabled = false;
                btnOpenFolder.Enabled = false;
                btnDeleteOld.Enabled = false;
                btnGenerate.Text = "Cancel";
            }
            else
            {
                btnViewContents.Enabled = m_BundleGenerated;
                btnClose.Enabled = true;
                // Open Folder is offered only if the target folder exists when this runs.
                btnOpenFolder.Enabled = System.IO.Directory.Exists(m_TargetDir);
                btnDeleteOld.Enabled = true;
                btnGenerate.Text = "&Generate";
            }
        }
        //...........................................................................
        private static void SetLabelAppearance(Label lbl, bool bold)
        {
            // Builds a new Font from the current one with only the style changed, since a Font
            // cannot be altered in place.
            lbl.Font = new Font(lbl.Font, (bold ? FontStyle.Bold : FontStyle.Regular));
        }
        //...........................................................................
        private static bool IsSupportBundle(string fileName)
        {
            // Normalize the file name, for sure
            string path = NormalizePath(fileName);

            // Check if the file is a support bundle
            if (System.IO.Path.GetExtension(path) == ".zip" && path.Contains("support_bundle"))
            {
                return true;
            }

            return false;
        }
        //...........................................................................
        private void ResetStepsAppearance()
        {
            SetLabelAppearance(lblProcessInformation, false);
            SetLabelAppearance(lblDumps, false);
            SetLabelAppearance(lblLogFiles, false);
            SetLabelAppearance(lblCoreDumps, false);
        }
        #endregion

        #region Helpers for SupportBundleCollect API callbacks

        //...........................................................................
        private void StepStarted(int step)
        {
            // Clears all bold first so only the current step is highlighted; a step value outside
            // the four cases leaves every label regular.
            ResetStepsAppearance();
            switch ((SbStep)step)
            {
                case SbStep.sbsProcessInformation:
                    SetLabelAppearance(lblProcessInformation, true);
                    break;

                case SbStep.sbsMemoryDumps:
                    SetLabelAppearance(lblDumps, true);
                    break;

                case SbStep.sbsLogFiles:
                    SetLabelAppearance(lblLogFiles, true);
                    break;

                case SbStep.sbsCoreDumps:
                    SetLabelAppearance(lblCoreDumps, true);
                    break;
            }
        }
        //...........................................................................
        private void StepFinished(int step)
        {
            // ProgressBar throws if Value passes Maximum, so at most one call per SbStep value is
            // expected between resets.
            pbrProgress.Value++;
        }
        //...........................................................................
        private void GenerationFinished(int result)
        {
            // Blocks until the worker ends, so this must not be called on the generation thread
            // itself or it would wait forever.
            m_GenerationThread.Join();
            m_InProgress = false;

            // Clean up the files left over from this session
            // (not that because of a Generate->Cancel use case
            // the worker thread can still be doing some work but
            // as long as we have called a blocking Join() method
            // we are protected)
            CleanupBundleFiles();

            // Success marks the bundle usable; sbcBUNDLEERROR and every other code empty the
            // progress bar, and only sbcBUNDLEERROR also shows a message.
            switch ((SbCode)result)
            {
                case SbCode.sbcSUCCESS:
                    m_BundleGenerated = true;
                    break;

                case SbCode.sbcBUNDLEERROR:
                    pbrProgress.Value = 0;
                    MessageBox.Show(m_GenerationMessage, "Error generating support bundle"
                        , MessageBoxButtons.OK, MessageBoxIcon.Warning
                    );
                    break;

                default:
                    pbrProgress.Value = 0;
                    break;
            }

            // Switch the step celebration off
            ResetStepsAppearance();

            // Store the new access state
            SetAccess();


            // If waiting was aborted (which is OK) but no bundle has been generated
            // delete the (possibly empty) bundle file just created to let the Generate button
            // work properly upon a next try.
            if (!m_BundleGenerated && System.IO.File.Exists(m_ZipFileName))
            {
                System.IO.File.Delete(m_ZipFileName);
            }
        }
        #endregion

        #region Form event handlers

        //...........................................................................
        private void ShownHandler(object sender, System.EventArgs e)
        {  // Set appropriate buttons disposition and assign focus
            // Button states are set here, not in the constructor, because m_TargetDir and the
            // other session fields are assigned after construction.
            SetAccess();
            btnGenerate.Focus();
        }
        //...........................................................................
        private void OpenFolderHandler(object sender, System.EventArgs e)
        {  // Open the target folder in a parent folder
            OpenTargetFolder();
        }
        //...........................................................................
        private void GenerateHandler(object sender, System.EventArgs e)
        {  // Begin or cancel bundle generation
            // One button serves both roles: it starts a run when idle and otherwise requests
            // cancellation, matching the caption SetAccess gives it.
            if (!m_InProgress)
            { // Start generation session
                StartGeneration();
            }
            else
            { // Cancel generation
                CancelGeneration();
            }
        }
        //...........................................................................
        private void DeleteOldHandler(object sender, System.EventArgs e)
        {  // Delete old bundle files
            DeleteOldBundles();
        }
        //...........................................................................
        private void ViewContentsHandler(object sender, System.EventArgs e)
        {  // View the bundle file
            ViewBundleContents();
        }
        
        #endregion
    }
}
