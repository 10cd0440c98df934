/*
 * Shows a modal warning that must be acknowledged before an Oracle server is monitored, and
 * remembers that acknowledgement across runs. ConfirmOracleServer builds the dialog, and its
 * constructor reloads two static flags from a settings file through UIPersistence. If the user
 * earlier confirmed and turned the warning off, it returns true without showing anything.
 * Otherwise the checkbox handlers update the same static flags while the dialog is open, and only
 * an OK result writes them back. Because the flags are reloaded on every construction, changes
 * made before a Cancel are dropped on the next call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace sqldbmon
{
    //..........................................................................................
    public class OracleServerWarning : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkAccept;
        private System.Windows.Forms.CheckBox chkShowWarning;
        private System.Windows.Forms.RichTextBox txtWarningMessage;

        private System.ComponentModel.Container components;   // Required designer variable.
        /// <summary>
        /// Settings file name used by UIPersistence for both loading and saving, so the two calls
        /// must agree or saved choices are never read back.
        /// </summary>
        private static string m_OracleWarningFileName = "osws.smn";
        /// <summary>
        /// Static so ConfirmOracleServer can read the value loaded by the constructor;
        /// GetShowWarning resets it to true before each load.
        /// </summary>
        private static bool m_ShowWarning;
        /// <summary>
        /// Becomes true only through the accept checkbox or a stored value; it defaults to false
        /// when no setting can be read.
        /// </summary>
        private static bool m_WarningConfirmed;

        //........................................................................... 
        private OracleServerWarning()
        {
            /// Standard constructor.

            // Required for Windows Forms Designer support.
            InitializeComponent();

            // Load the stored warning settings
            GetShowWarning();

            // Set proper button disposition
            SetAccess();
        }

        //........................................................................... 
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never creates components, so it stays null unless something
                // else assigns it; hence the check.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OracleServerWarning));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkAccept = new System.Windows.Forms.CheckBox();
            this.chkShowWarning = new System.Windows.Forms.CheckBox();
            this.txtWarningMessage = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            //
            this.btnOK.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(364, 275);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            //
            this.btnCancel.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(445, 275);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            this.chkAccept.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
            this.chkAccept.AutoSize = true;
            this.chkAccept.Location = new System.Drawing.Point(10, 221);
            this.chkAccept.Name = "chkAccept";
            this.chkAccept.Size = new System.Drawing.Size(398, 17);
            this.chkAccept.TabIndex = 1;
            this.chkAccept.Text = "I confirm that this is not a production database, I assume full responsibility if it is.";
            this.chkAccept.UseVisualStyleBackColor = true;
            this.chkAccept.CheckedChanged += new System.EventHandler(ConfirmChangedHandler);
            //
            this.chkShowWarning.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
            this.chkShowWarning.AutoSize = true;
            this.chkShowWarning.Checked = true;
            this.chkShowWarning.CheckState = CheckState.Checked;
            this.chkShowWarning.Location = new System.Drawing.Point(10, 244);
            this.chkShowWarning.Name = "chkShowWarning";
            this.chkShowWarning.Size = new System.Drawing.Size(421, 17);
            this.chkShowWarning.TabIndex = 2;
            this.chkShowWarning.Text = "Show this warning message every time I attempt to monitor Oracle Database Server.";
            this.chkShowWarning.UseVisualStyleBackColor = true;
            this.chkShowWarning.CheckedChanged += new System.EventHandler(ShowWarningChangeHandler);
            //
            this.txtWarningMessage.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom
                                    | AnchorStyles.Left | AnchorStyles.Right));
            this.txtWarningMessage.BackColor = System.Drawing.SystemColors.Window;
            this.txtWarningMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.txtWarningMessage.Location = new System.Drawing.Point(10, 12);
            this.txtWarningMessage.Name = "txtWarningMessage";
            this.txtWarningMessage.ReadOnly = true;
            this.txtWarningMessage.Size = new System.Drawing.Size(510, 203);
            this.txtWarningMessage.TabIndex = 0;
            this.txtWarningMessage.Text = resources.GetString("txtWarningMessage.Text");
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(532, 312);
            this.Controls.Add(this.txtWarningMessage);
            this.Controls.Add(this.chkShowWarning);
            this.Controls.Add(this.chkAccept);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OracleServerWarning";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Oracle Server Monitoring Warning";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        //..........................................................................
        public static bool ConfirmOracleServer
        (
              System.Windows.Forms.IWin32Window owner
        )
        {
            // Create dialog
            using OracleServerWarning dlg = new OracleServerWarning();

            // If the user has already confirmed that he wants to
            // continue with Oracle server monitoring and doesn't want to
            // to bother any further, return without asking him
            if (m_WarningConfirmed && !m_ShowWarning)
            {
                // Skips the dialog entirely; the dialog already built is still disposed by the
                // using declaration.
                return true;
            }

            // Display the dialog
            if (dlg.ShowDialog(owner) == DialogResult.OK)
            {
                // Store generated set of data
                SaveShowWarning();
                // Settings are saved only on OK, and a failed save is swallowed, so true is
                // returned even if nothing was written.
                return true;
            }

            // Cancel or closing the window returns false and leaves the settings file untouched.
            return false;
        }
        //..........................................................................
        private void SetAccess()
        {
            // Depending upon the confirmation set proper access
            if (chkAccept.Checked)
            {
                btnOK.Enabled = true;
                chkShowWarning.Enabled = true;
            }
            else
            {
                // Without acceptance OK stays disabled and the show-warning box is forced back to
                // checked; if it was unchecked, that assignment raises ShowWarningChangeHandler,
                // so m_ShowWarning goes back to true.
                btnOK.Enabled = false;
                chkShowWarning.Enabled = false;
                chkShowWarning.Checked = true;
            }
        }
        //..........................................................................
        #region Database I/O

        //........................................................................... 
        private static void SaveShowWarning()
        {
            // Compose a list of key-value pairs
            List<KeyValuePair<string, object>> paramlist = new List<KeyValuePair<string, object>>();
            // These keys must match the ones GetShowWarning looks for; the values go in as boxed
            // bools and come back through ToString and bool.TryParse.
            paramlist.Add(new KeyValuePair<string, object>("ShowOracleServerWarning", m_ShowWarning));
            paramlist.Add(new KeyValuePair<string, object>("OracleServerWarningConfirmed", m_WarningConfirmed));

            // Save
            try
            {
                UIPersistence.SaveSettings(paramlist, m_OracleWarningFileName);
            }
            catch (Exception)
            { // Ignore all errors
            }
        }
        //...........................................................................
        private static void GetShowWarning()
        {
            // Fill in a list of settings to be loaded
            List<KeyValuePair<string, object>> paramlist = new List<KeyValuePair<string, object>>();

            // Init the default
            m_ShowWarning = true;
            // These defaults mean a missing or unreadable file shows the warning and requires
            // confirmation.
            m_WarningConfirmed = false;

            try
            {
                UIPersistence.LoadSettings(paramlist, m_OracleWarningFileName);
            }
            catch (Exception)
            {
                // On any load error the defaults set above stay in effect.
                return;
            }

            // Walk through the list and process well-known items
            for (int i = 0; i < paramlist.Count; ++i)
            {
                // Unknown keys are ignored. If a key repeats, the last value that parses wins, and
                // an unparsable value keeps the earlier one: "True" sets the flag, while "yes"
                // leaves it as it was.
                if (paramlist[i].Key == "ShowOracleServerWarning")
                {
                    bool val;
                    if (bool.TryParse(paramlist[i].Value.ToString(), out val))
                    {
                        m_ShowWarning = val;
                    }
                }

                if (paramlist[i].Key == "OracleServerWarningConfirmed")
                {
                    bool val;
                    if (bool.TryParse(paramlist[i].Value.ToString(), out val))
                    {
                        m_WarningConfirmed = val;
                    }
                }
            }
        }
        #endregion
        //..........................................................................
        #region Form event handlers

        //...........................................................................
        private void ConfirmChangedHandler(object sender, System.EventArgs e)
        {  // Update the warning value
            // Unchecking acceptance also clears the confirmation, and SetAccess then disables OK
            // again.
            m_WarningConfirmed = chkAccept.Checked;
            SetAccess();
        }
        //...........................................................................
        private void ShowWarningChangeHandler(object sender, System.EventArgs e)
        {  // Update the show warning status
            // Written straight to the static flag; it reaches the file only if the dialog ends
            // with OK.
            m_ShowWarning = chkShowWarning.Checked;
        }
        #endregion
    }
}
