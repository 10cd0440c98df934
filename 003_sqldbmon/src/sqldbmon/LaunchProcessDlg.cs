/*
 * Shows a modal dialog for an executable path and command-line arguments, with both combo boxes
 * prefilled from two small history files. PromptForProcess is the only entry point: it loads the
 * histories, builds the dialog, and on OK returns the trimmed values through its ref parameters
 * and records them. Saving rereads each history, puts the new entry in front, drops later
 * case-insensitive duplicates and writes at most m_MaxFileEntries lines, so each file acts as a
 * most-recently-used list.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace sqldbmon
{
    public class LaunchProcessDlg : Form
    {
        private Label lblExeName;
        private Label lblArguments;
        private Button btnBrowse;
        private Button btnOK;
        private Button btnCancel;
        private ComboBox cbxExeName;
        private ComboBox cbxArguments;
        private System.ComponentModel.Container components;

        private static string m_ProcessesFileName;

        private static string m_ArgumentsFileName;

        /// <summary>
        /// Caps the lines written per history file; reading does not apply this cap.
        /// </summary>
        private static int m_MaxFileEntries;

        /// <summary>
        /// Private so the dialog is created only by PromptForProcess; if InitializeComponent
        /// throws, the half-built form is disposed before the exception propagates.
        /// </summary>
        private LaunchProcessDlg()
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        private void InitializeComponent()
        {
            var componentResourceManager =
                new System.ComponentModel.ComponentResourceManager(typeof(LaunchProcessDlg));
            this.lblExeName = new Label();
            this.lblArguments = new Label();
            this.btnBrowse = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.cbxExeName = new ComboBox();
            this.cbxArguments = new ComboBox();
            SuspendLayout();
            this.lblExeName.AutoSize = true;
            this.lblExeName.Location = new System.Drawing.Point(9, 9);
            this.lblExeName.Name = "lblExeName";
            this.lblExeName.Size = new System.Drawing.Size(92, 13);
            this.lblExeName.TabIndex = 0;
            this.lblExeName.Text = "Executable name:";
            this.lblArguments.AutoSize = true;
            this.lblArguments.Location = new System.Drawing.Point(9, 48);
            this.lblArguments.Name = "lblArguments";
            this.lblArguments.Size = new System.Drawing.Size(128, 13);
            this.lblArguments.TabIndex = 3;
            this.lblArguments.Text = "Command-line arguments:";
            this.btnBrowse.Location = new System.Drawing.Point(379, 23);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 25);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += this.btnBrowse_Click;
            this.btnOK.Location = new System.Drawing.Point(292, 97);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += this.OKHandler;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(379, 97);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.cbxExeName.FormattingEnabled = true;
            this.cbxExeName.Location = new System.Drawing.Point(12, 24);
            this.cbxExeName.Name = "cbxExeName";
            this.cbxExeName.Size = new System.Drawing.Size(361, 21);
            this.cbxExeName.TabIndex = 1;
            this.cbxArguments.FormattingEnabled = true;
            this.cbxArguments.Location = new System.Drawing.Point(12, 64);
            this.cbxArguments.Name = "cbxArguments";
            this.cbxArguments.Size = new System.Drawing.Size(442, 21);
            this.cbxArguments.TabIndex = 4;
            AcceptButton = this.btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = this.btnCancel;
            ClientSize = new System.Drawing.Size(466, 130);
            Controls.Add(this.cbxArguments);
            Controls.Add(this.cbxExeName);
            Controls.Add(this.btnCancel);
            Controls.Add(this.btnOK);
            Controls.Add(this.btnBrowse);
            Controls.Add(this.lblArguments);
            Controls.Add(this.lblExeName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LaunchProcessDlg";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Launch Process";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// When disposing, the component container is released first and the base form is disposed
        /// in finally, so a failure in the first step still disposes the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Dispose_Nested();
                }
                finally
                {
                    base.Dispose(true);
                }

                return;
            }

            base.Dispose(false);
        }

        private void Dispose_Nested()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        public static bool PromptForProcess(IWin32Window owner, ref string exeName, ref string cmdLineArgs)
        {
            var processesList = new System.Collections.Generic.List<string>();
            var argumentsList = new System.Collections.Generic.List<string>();
            LoadProcessesAndArguments(processesList, argumentsList);
            var dialog = new LaunchProcessDlg();
            // Items are added in file order, so the most recent entry appears first in each
            // drop-down.
            var processIndex = 0;
            if (0 < processesList.Count)
            {
                do
                {
                    dialog.cbxExeName.Items.Add(processesList[processIndex]);
                    processIndex = processIndex + 1;
                } while (processIndex < processesList.Count);
            }

            var argumentIndex = 0;
            if (0 < argumentsList.Count)
            {
                do
                {
                    dialog.cbxArguments.Items.Add(argumentsList[argumentIndex]);
                    argumentIndex = argumentIndex + 1;
                } while (argumentIndex < argumentsList.Count);
            }

            // Cancel leaves exeName and cmdLineArgs untouched; only OK records the values in the
            // histories.
            if (dialog.ShowDialog(owner) == DialogResult.OK)
            {
                exeName = dialog.cbxExeName.Text.Trim();
                cmdLineArgs = dialog.cbxArguments.Text.Trim();
                SaveProcessArguments(exeName, cmdLineArgs);
                dialog.Dispose();
                return true;
            }

            dialog.Dispose();
            return false;
        }

        /// <summary>
        /// Keeps the first occurrence of each string and removes later case-insensitive matches,
        /// scanning each later range from the end so a RemoveAt never shifts an index not yet
        /// checked. Example: [a, B, A, b] loses A while comparing with a, then b while comparing
        /// with B, leaving [a, B].
        /// </summary>
        private static void RemoveListDuplicates(System.Collections.Generic.List<string> list)
        {
            var keptIndex = 0;
            if (0 >= list.Count - 1)
            {
                return;
            }

            do
            {
                var laterIndex = list.Count - 1;
                if (laterIndex > keptIndex)
                {
                    do
                    {
                        if (list[keptIndex].Equals(list[laterIndex], StringComparison.OrdinalIgnoreCase))
                        {
                            list.RemoveAt(laterIndex);
                        }

                        laterIndex = laterIndex - 1;
                    } while (laterIndex > keptIndex);
                }

                keptIndex = keptIndex + 1;
            } while (keptIndex < list.Count - 1);
        }

        /// <summary>
        /// Replaces the list's content with the file's lines up to the first empty line, then
        /// removes duplicates; a null stream leaves the list empty, and an IOException discards
        /// anything already read.
        /// </summary>
        private static void LoadListFromFile(System.Collections.Generic.List<string> list, string fileName)
        {
            list.Clear();
            try
            {
                var streamReader = UIPersistence.OpenPersistenceStreamForReading(fileName);
                if (streamReader == null)
                {
                    return;
                }

                while (true)
                {
                    var text = streamReader.ReadLine();
                    // ReadLine returns null at end of file; a blank line also ends the read, so
                    // entries after it are ignored.
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }

                    list.Add(text);
                }

                streamReader.Close();
            }
            catch (IOException)
            {
                list.Clear();
                return;
            }

            RemoveListDuplicates(list);
        }

        /// <summary>
        /// Duplicates are removed before writing, so when the caller has just inserted an entry at
        /// index 0, its older copy is the one dropped. Example: history [x, y, z, w, v] plus a new
        /// w gives [w, x, y, z, v], and only the first m_MaxFileEntries are written.
        /// </summary>
        private static void SaveListToFile(System.Collections.Generic.List<string> list, string fileName)
        {
            RemoveListDuplicates(list);
            try
            {
                var streamWriter = UIPersistence.OpenPersistenceStreamForWriting(fileName);
                if (streamWriter == null)
                {
                    return;
                }

                for (var i = 0; i < list.Count && i < m_MaxFileEntries; i++)
                {
                    streamWriter.WriteLine(list[i]);
                }

                streamWriter.Close();
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Works from a fresh read of both files rather than the dialog's items; each list is saved
        /// only when its value is non-empty, so a blank value never enters a history.
        /// </summary>
        private static void SaveProcessArguments(string processName, string processArguments)
        {
            var processesList = new System.Collections.Generic.List<string>();
            var argumentsList = new System.Collections.Generic.List<string>();
            LoadProcessesAndArguments(processesList, argumentsList);
            if (!string.IsNullOrEmpty(processName))
            {
                processesList.Insert(0, processName);
                SaveListToFile(processesList, m_ProcessesFileName);
            }

            if (!string.IsNullOrEmpty(processArguments))
            {
                argumentsList.Insert(0, processArguments);
                SaveListToFile(argumentsList, m_ArgumentsFileName);
            }
        }

        private static void LoadProcessesAndArguments(System.Collections.Generic.List<string> processes,
            System.Collections.Generic.List<string> arguments)
        {
            LoadListFromFile(processes, m_ProcessesFileName);
            LoadListFromFile(arguments, m_ArgumentsFileName);
        }

        /// <summary>
        /// Text is trimmed first, so a name of only spaces is rejected too; on failure focus
        /// returns to the executable box.
        /// </summary>
        private bool PerformValidation()
        {
            if (!string.IsNullOrEmpty(cbxExeName.Text.Trim()))
            {
                return true;
            }

            MessageBox.Show("Executable name cannot be empty", "Validation error", MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk);
            cbxExeName.Focus();
            return false;
        }

        /// <summary>
        /// btnOK has no DialogResult of its own, so the dialog closes with OK only after validation
        /// passes; Enter reaches here too because btnOK is the AcceptButton.
        /// </summary>
        private void OKHandler(object sender, EventArgs e)
        {
            if (!PerformValidation())
            {
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The picker is disposed on every path: on cancel, after a chosen file, and before
            // rethrowing.
            var openFileDialog = new OpenFileDialog();
            try
            {
                openFileDialog.Multiselect = false;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.DefaultExt = "exe";
                openFileDialog.InitialDirectory = ".";
                openFileDialog.Filter = "Executable Files (*.exe)|*.exe|All Files|*.*";
                if (openFileDialog.ShowDialog(this) != DialogResult.OK)
                {
                    openFileDialog.Dispose();
                    return;
                }

                cbxExeName.Text = openFileDialog.FileName;
            }
            catch
            {
                openFileDialog.Dispose();
                throw;
            }

            openFileDialog.Dispose();
        }

        /// <summary>
        /// Sets the entry cap and both history file names once, before the class is first used.
        /// </summary>
        static LaunchProcessDlg()
        {
            m_MaxFileEntries = 5;
            m_ProcessesFileName = "sqlmon_processes.smn";
            m_ArgumentsFileName = "sqlmon_arguments.smn";
        }
    }
}
