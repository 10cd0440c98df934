/*
 * Shows SQL output per database session: a header of read-only session fields sits above a host
 * panel, and each registered session gets its own text control from a TextControlMap. Sessions
 * arrive through RegisterSession, either from a native login record or from plain values. They are
 * kept in a list that is re-sorted on every add, and DeactivateSession marks them ended. The shown
 * session is tracked as a pair of session ID and login time, which ShowSessionData sets. Clearing,
 * saving, copying, searching and the empty or selection checks act on the shown session's control,
 * while incoming text is routed by session ID alone.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SessionList = System.Collections.Generic.List<sqldbmon.OracleServerSession>;

namespace sqldbmon
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order so the struct can be read through a
    /// pointer to native memory; both fields are 64-bit, and logout_time is in Unix seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct exch_logout_t
    {
        public long    session_id;     /* Session being closed         */
        public long    logout_time;    /* Logout time                  */
    };

    public class OraSrvOutputControl : System.Windows.Forms.UserControl, ISqlMonOutput
    {
        private System.Windows.Forms.Panel pnlSessionInfo;
        private System.Windows.Forms.TextBox txtOsUser;
        private System.Windows.Forms.Button btnChooseSession;
        private System.Windows.Forms.Label lblOsUser;
        private System.Windows.Forms.TextBox txtProgram;
        private System.Windows.Forms.Label lblProgram;
        private System.Windows.Forms.TextBox txtMachine;
        private System.Windows.Forms.Label lblMachine;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox txtSid;
        private System.Windows.Forms.Label lblSid;
        private System.Windows.Forms.Panel pnlHost;
        private System.Windows.Forms.RichTextBox txtSQL;
        private System.Windows.Forms.TextBox txtLoginTime;
        private System.Windows.Forms.Label lblLoginTime;
        private System.Windows.Forms.TextBox txtSerial;
        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.TextBox txtLogoutTime;
        private System.Windows.Forms.Label lblLogoutTime;
        private System.ComponentModel.Container components;

        /// <summary>
        /// All sessions ever registered, both active and ended; RegisterSession never removes or
        /// merges entries, so one session ID can appear more than once.
        /// </summary>
        private SessionList m_Sessions;
        private TextControlMap m_TextControlMap;
        /// <summary>
        /// Together with m_CurrentSessionLoginTime this identifies the shown session; -1 means no
        /// session has been shown yet.
        /// </summary>
        private int m_CurrentSessionID;
        /// <summary>
        /// DateTime.MinValue means no session shown; the output methods require both sentinels to
        /// be replaced before they act.
        /// </summary>
        private DateTime m_CurrentSessionLoginTime;
        /// <summary>
        /// Listener invoked through NotifyDisplayAccessChange; null when nothing has subscribed.
        /// </summary>
        private DisplayControlAccessChangedDelegate m_DisplayAccessChanged;

        public OraSrvOutputControl()
        {
            // If InitializeComponent or any allocation throws, the finally block disposes the
            // partly built control before the exception propagates.
            bool success = false;

            try
            {
                InitializeComponent();

                m_CurrentSessionID = -1;
                m_CurrentSessionLoginTime = DateTime.MinValue;
                m_Sessions = new SessionList();
                m_TextControlMap = new TextControlMap();

                success = true;
            }
            finally
            {
                if (! success)
                    base.Dispose(true);
            }
        }
        private void InitializeComponent()
        {
            pnlSessionInfo = new System.Windows.Forms.Panel();
            txtLogoutTime = new System.Windows.Forms.TextBox();
            lblLogoutTime = new System.Windows.Forms.Label();
            txtSerial = new System.Windows.Forms.TextBox();
            lblSerial = new System.Windows.Forms.Label();
            txtLoginTime = new System.Windows.Forms.TextBox();
            lblLoginTime = new System.Windows.Forms.Label();
            txtOsUser = new System.Windows.Forms.TextBox();
            btnChooseSession = new System.Windows.Forms.Button();
            lblOsUser = new System.Windows.Forms.Label();
            txtProgram = new System.Windows.Forms.TextBox();
            lblProgram = new System.Windows.Forms.Label();
            txtMachine = new System.Windows.Forms.TextBox();
            lblMachine = new System.Windows.Forms.Label();
            txtUsername = new System.Windows.Forms.TextBox();
            lblUserName = new System.Windows.Forms.Label();
            txtSid = new System.Windows.Forms.TextBox();
            lblSid = new System.Windows.Forms.Label();
            pnlHost = new System.Windows.Forms.Panel();
            txtSQL = new System.Windows.Forms.RichTextBox();
            pnlSessionInfo.SuspendLayout();
            pnlHost.SuspendLayout();
            SuspendLayout();
            // 
            // pnlSessionInfo
            // 
            pnlSessionInfo.BackColor = System.Drawing.SystemColors.Control;
            pnlSessionInfo.Controls.Add(txtLogoutTime);
            pnlSessionInfo.Controls.Add(lblLogoutTime);
            pnlSessionInfo.Controls.Add(txtSerial);
            pnlSessionInfo.Controls.Add(lblSerial);
            pnlSessionInfo.Controls.Add(txtLoginTime);
            pnlSessionInfo.Controls.Add(lblLoginTime);
            pnlSessionInfo.Controls.Add(txtOsUser);
            pnlSessionInfo.Controls.Add(btnChooseSession);
            pnlSessionInfo.Controls.Add(lblOsUser);
            pnlSessionInfo.Controls.Add(txtProgram);
            pnlSessionInfo.Controls.Add(lblProgram);
            pnlSessionInfo.Controls.Add(txtMachine);
            pnlSessionInfo.Controls.Add(lblMachine);
            pnlSessionInfo.Controls.Add(txtUsername);
            pnlSessionInfo.Controls.Add(lblUserName);
            pnlSessionInfo.Controls.Add(txtSid);
            pnlSessionInfo.Controls.Add(lblSid);
            pnlSessionInfo.Dock = System.Windows.Forms.DockStyle.Top;
            pnlSessionInfo.Location = new System.Drawing.Point(0, 0);
            pnlSessionInfo.Name = "pnlSessionInfo";
            pnlSessionInfo.Size = new System.Drawing.Size(965, 57);
            pnlSessionInfo.TabIndex = 0;
            // 
            // txtLogoutTime
            // 
            txtLogoutTime.BackColor = System.Drawing.SystemColors.Window;
            txtLogoutTime.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtLogoutTime.Location = new System.Drawing.Point(182, 30);
            txtLogoutTime.Name = "txtLogoutTime";
            txtLogoutTime.ReadOnly = true;
            txtLogoutTime.Size = new System.Drawing.Size(165, 20);
            txtLogoutTime.TabIndex = 7;
            // 
            // lblLogoutTime
            // 
            lblLogoutTime.AutoSize = true;
            lblLogoutTime.Location = new System.Drawing.Point(107, 34);
            lblLogoutTime.Name = "lblLogoutTime";
            lblLogoutTime.Size = new System.Drawing.Size(69, 13);
            lblLogoutTime.TabIndex = 6;
            lblLogoutTime.Text = "Logout Time:";
            // 
            // txtSerial
            // 
            txtSerial.BackColor = System.Drawing.SystemColors.Window;
            txtSerial.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtSerial.Location = new System.Drawing.Point(52, 30);
            txtSerial.Name = "txtSerial";
            txtSerial.ReadOnly = true;
            txtSerial.Size = new System.Drawing.Size(49, 20);
            txtSerial.TabIndex = 3;
            // 
            // lblSerial
            // 
            lblSerial.AutoSize = true;
            lblSerial.Location = new System.Drawing.Point(3, 34);
            lblSerial.Name = "lblSerial";
            lblSerial.Size = new System.Drawing.Size(43, 13);
            lblSerial.TabIndex = 2;
            lblSerial.Text = "Serial#:";
            // 
            // txtLoginTime
            // 
            txtLoginTime.BackColor = System.Drawing.SystemColors.Window;
            txtLoginTime.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtLoginTime.Location = new System.Drawing.Point(182, 7);
            txtLoginTime.Name = "txtLoginTime";
            txtLoginTime.ReadOnly = true;
            txtLoginTime.Size = new System.Drawing.Size(165, 20);
            txtLoginTime.TabIndex = 5;
            // 
            // lblLoginTime
            // 
            lblLoginTime.AutoSize = true;
            lblLoginTime.Location = new System.Drawing.Point(107, 10);
            lblLoginTime.Name = "lblLoginTime";
            lblLoginTime.Size = new System.Drawing.Size(62, 13);
            lblLoginTime.TabIndex = 4;
            lblLoginTime.Text = "Login Time:";
            // 
            // txtOsUser
            // 
            txtOsUser.BackColor = System.Drawing.SystemColors.Window;
            txtOsUser.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtOsUser.Location = new System.Drawing.Point(420, 30);
            txtOsUser.Name = "txtOsUser";
            txtOsUser.ReadOnly = true;
            txtOsUser.Size = new System.Drawing.Size(180, 20);
            txtOsUser.TabIndex = 11;
            // 
            // btnChooseSession
            // 
            btnChooseSession.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            btnChooseSession.BackColor = System.Drawing.SystemColors.ButtonFace;
            btnChooseSession.Location = new System.Drawing.Point(859, 7);
            btnChooseSession.Name = "btnChooseSession";
            btnChooseSession.Size = new System.Drawing.Size(94, 43);
            btnChooseSession.TabIndex = 16;
            btnChooseSession.Text = "Choose Session To Display";
            btnChooseSession.UseVisualStyleBackColor = false;
            btnChooseSession.Click += new System.EventHandler(ChooseSessionHandler);
            // 
            // lblOsUser
            // 
            lblOsUser.AutoSize = true;
            lblOsUser.Location = new System.Drawing.Point(352, 34);
            lblOsUser.Name = "lblOsUser";
            lblOsUser.Size = new System.Drawing.Size(50, 13);
            lblOsUser.TabIndex = 10;
            lblOsUser.Text = "OS User:";
            // 
            // txtProgram
            // 
            txtProgram.BackColor = System.Drawing.SystemColors.Window;
            txtProgram.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtProgram.Location = new System.Drawing.Point(663, 30);
            txtProgram.Name = "txtProgram";
            txtProgram.ReadOnly = true;
            txtProgram.Size = new System.Drawing.Size(180, 20);
            txtProgram.TabIndex = 15;
            // 
            // lblProgram
            // 
            lblProgram.AutoSize = true;
            lblProgram.Location = new System.Drawing.Point(606, 34);
            lblProgram.Name = "lblProgram";
            lblProgram.Size = new System.Drawing.Size(49, 13);
            lblProgram.TabIndex = 14;
            lblProgram.Text = "Program:";
            // 
            // txtMachine
            // 
            txtMachine.BackColor = System.Drawing.SystemColors.Window;
            txtMachine.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtMachine.Location = new System.Drawing.Point(663, 7);
            txtMachine.Name = "txtMachine";
            txtMachine.ReadOnly = true;
            txtMachine.Size = new System.Drawing.Size(180, 20);
            txtMachine.TabIndex = 13;
            // 
            // lblMachine
            // 
            lblMachine.AutoSize = true;
            lblMachine.Location = new System.Drawing.Point(606, 10);
            lblMachine.Name = "lblMachine";
            lblMachine.Size = new System.Drawing.Size(51, 13);
            lblMachine.TabIndex = 12;
            lblMachine.Text = "Machine:";
            // 
            // txtUsername
            // 
            txtUsername.BackColor = System.Drawing.SystemColors.Window;
            txtUsername.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtUsername.Location = new System.Drawing.Point(420, 7);
            txtUsername.Name = "txtUsername";
            txtUsername.ReadOnly = true;
            txtUsername.Size = new System.Drawing.Size(180, 20);
            txtUsername.TabIndex = 9;
            // 
            // lblUserName
            // 
            lblUserName.AutoSize = true;
            lblUserName.Location = new System.Drawing.Point(352, 10);
            lblUserName.Name = "lblUserName";
            lblUserName.Size = new System.Drawing.Size(58, 13);
            lblUserName.TabIndex = 8;
            lblUserName.Text = "Username:";
            // 
            // txtSid
            // 
            txtSid.BackColor = System.Drawing.SystemColors.Window;
            txtSid.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            txtSid.Location = new System.Drawing.Point(52, 7);
            txtSid.Name = "txtSid";
            txtSid.ReadOnly = true;
            txtSid.Size = new System.Drawing.Size(49, 20);
            txtSid.TabIndex = 1;
            // 
            // lblSid
            // 
            lblSid.AutoSize = true;
            lblSid.Location = new System.Drawing.Point(3, 10);
            lblSid.Name = "lblSid";
            lblSid.Size = new System.Drawing.Size(25, 13);
            lblSid.TabIndex = 0;
            lblSid.Text = "Sid:";
            // 
            // pnlHost
            // 
            pnlHost.Controls.Add(txtSQL);
            pnlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlHost.Location = new System.Drawing.Point(0, 57);
            pnlHost.Name = "pnlHost";
            pnlHost.Size = new System.Drawing.Size(965, 185);
            pnlHost.TabIndex = 4;
            // 
            // txtSQL
            // 
            txtSQL.Dock = System.Windows.Forms.DockStyle.Fill;
            txtSQL.Location = new System.Drawing.Point(0, 0);
            txtSQL.Name = "txtSQL";
            txtSQL.Size = new System.Drawing.Size(965, 185);
            txtSQL.TabIndex = 0;
            txtSQL.Text = "";
            // 
            // OraSrvOutputControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pnlHost);
            Controls.Add(pnlSessionInfo);
            Name = "OraSrvOutputControl";
            Size = new System.Drawing.Size(965, 242);
            pnlSessionInfo.ResumeLayout(false);
            pnlSessionInfo.PerformLayout();
            pnlHost.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }
        /// <summary>
        /// Also passed to each text control as its callback, so per-session controls can raise the
        /// same notification.
        /// </summary>
        private void NotifyDisplayAccessChange()
        {
            if (DisplayAccessChanged != null)
                DisplayAccessChanged();
        }
        private void ShowSessionData(OracleServerSession session)
        {
            Color color;

            // Unsuccessful sessions get the greyed Control background on every header box, so they
            // stand apart from successful ones.
            if (session.IsSuccessful())
                color = System.Drawing.SystemColors.Window;
            else
                color = System.Drawing.SystemColors.Control;

            // Updating this pair first means DeactivateSession and the output methods target this
            // session from now on.
            m_CurrentSessionID = session.GetSessionID();

            DateTime loginTime = session.GetLoginTime();
            m_CurrentSessionLoginTime = loginTime;

            txtSid.Text = session.GetSid().ToString();
            txtSerial.Text = session.GetSerial().ToString();
            txtMachine.Text = session.GetMachine();
            txtProgram.Text = session.GetProgram();
            txtUsername.Text = session.GetUsername();
            txtOsUser.Text = session.GetOsUser();
            // Times from the native path carry DateTimeKind.Utc, and ToString does not convert
            // them, so they appear as UTC in the current culture's format.
            txtLoginTime.Text = session.GetLoginTime().ToString();

            txtSid.BackColor = color;
            txtSerial.BackColor = color;
            txtMachine.BackColor = color;
            txtProgram.BackColor = color;
            txtUsername.BackColor = color;
            txtOsUser.BackColor = color;
            txtLoginTime.BackColor = color;
            txtLogoutTime.BackColor = color;

            // An active session has no logout time yet, so the box is cleared rather than left
            // showing a previous session's value.
            if (session.IsActive())
            {
                txtLogoutTime.Text = string.Empty;
            }
            else
            {
                DateTime logoutTime = session.GetLogoutTime();
                txtLogoutTime.Text = logoutTime.ToString();
            }

            // Make sure a text control is available for displaying messages received on the new (current) session
            // And let the control map object know that the text control associated with the new session is being displayed
            // and other controls currently being displayed must not display any new text they may receive
            m_TextControlMap.ActivateTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
            // The per-session controls are placed in pnlHost by the text control map, so the
            // designer's own rich text box is hidden to keep it from covering them.
            txtSQL.Visible = false;
            NotifyDisplayAccessChange();
        }
        public void RegisterSession(int sessionID, int sid, int serial, string userName, string machine, 
                                    string application, string program, string osUser, DateTime loginTime, bool successful)
        {
            OracleServerSession session = new OracleServerSession(sessionID, sid, serial, userName, machine, application, 
                                                program, osUser, loginTime, successful);

            // Add the session to the sessions list and sort the list based on login time
            m_Sessions.Add(session);
            // Re-sorting the whole list on each add keeps order correct even when sessions arrive
            // out of login-time order; newest first, as the session chooser's note says.
            m_Sessions.Sort(new Comparison<OracleServerSession>(global::Module1.CompareByLoginTimeDescending));

            // Add a text control associated with the new session
            m_TextControlMap.AddTextCtrl(session, pnlHost, delegate() { NotifyDisplayAccessChange(); });

            // The display switches only when the map has just gained its first control; later
            // registrations leave the shown session unchanged until the user chooses another.
            if (m_TextControlMap.GetCtrlCount() == 1)
                // First session has been changed, show the session data
                ShowSessionData(session);
        }
        /// <summary>
        /// Native entry point: the login record's times are Unix seconds, as in DeactivateSession.
        /// </summary>
        public unsafe void RegisterSession(exch_server_login_t* login_info)
        {
            // Times are cut to int before conversion; for example, a login_time of 86400 becomes
            // 1970-01-02 00:00:00 UTC. Any nonzero successful value counts as true.
            RegisterSession((int)login_info->session_id, login_info->sid, login_info->serial,
                            new string(login_info->user_name), new string(login_info->machine),
                            new string(login_info->application), new string(login_info->program),
                            new string(login_info->os_user), Module1.ConvertUnixTime((int)login_info->login_time),
                            login_info->successful != 0);
        }
        public unsafe void DeactivateSession(exch_logout_t* logout_info)
        {
            int sessionID = (int)logout_info->session_id;
            // A logout_time of 0 converts to 1970-01-01 00:00:00 UTC, the epoch itself.
            DateTime logoutTime = Module1.ConvertUnixTime((int)logout_info->logout_time);

            DeactivateSession( sessionID, logoutTime );
        }
        public void DeactivateSession(int sessionID, DateTime logoutTime)
        {
            if (m_Sessions.Count > 0)
            {
                for (int i = 0; i < m_Sessions.Count; i++)
                {
                    OracleServerSession session = m_Sessions[i];
                    // Only the first active entry with this ID in list order is closed; entries
                    // that have already ended are skipped, so a repeated logout for the same
                    // session changes nothing.
                    if (session.GetSessionID() == sessionID && session.IsActive())
                    {
                        session.SetLogoutTime(logoutTime);
                        if (m_CurrentSessionID == session.GetSessionID())
                        {
                            DateTime loginTime = session.GetLoginTime();
                            // The ID alone can match more than one entry, so the login time check
                            // refreshes the header only when the entry just closed is the one on
                            // screen.
                            if (m_CurrentSessionLoginTime == loginTime)
                            {
                                // Force showing the session data
                                ShowSessionData(session);
                            }
                        }
                        break;
                    }
                }
            }
        }
        private void ChooseSessionHandler(object sender, System.EventArgs e)
        {
            ChooseSessionToDisplay();
        }
        public void ChooseSessionToDisplay()
        {
            OracleServerSession choice = OraSrvChooseSessionDlg.ChooseSession(this, m_Sessions, m_CurrentSessionID, m_CurrentSessionLoginTime);

            // A null result leaves the current session and its header untouched.
            if (choice != null)
            {
                ShowSessionData(choice);
            }
        }
        public void AppendText(int sessionID, string text)
        {
            ISqlMonOutput sql;

            // The lookup uses the session ID only, so text reaches that session's control even
            // when another session is shown; text for an unknown ID is discarded.
            sql = m_TextControlMap.FindTextCtrl(sessionID);
            if (sql != null)
                sql.AppendText(sessionID, text);
        }
        public void AppendFormattedText(int sessionID, Font font, Color color, string text)
        {
            ISqlMonOutput sql;

            sql = m_TextControlMap.FindTextCtrl(sessionID);
            if (sql != null)
                sql.AppendFormattedText(sessionID, font, color, text);
        }
        public void ClearOutput()
        {
            // Until ShowSessionData has run, both sentinels are still set and the call does
            // nothing.
            if (m_CurrentSessionID != -1 && m_CurrentSessionLoginTime != DateTime.MinValue)
            {
                ISqlMonOutput sql = m_TextControlMap.FindTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
                if (sql != null)
                    sql.ClearOutput();
            }
        }
        public string GetOutputText()
        {
            if (m_CurrentSessionID != -1 && m_CurrentSessionLoginTime != DateTime.MinValue)
            {
                ISqlMonOutput sql = m_TextControlMap.FindTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
                // If no session is shown or no control is found, the result is an empty string
                // rather than null.
                return (sql != null) ? sql.GetOutputText() : string.Empty;
            }
            else
                return string.Empty;
        }
        public void SaveOutput(string fileName)
        {
            if (m_CurrentSessionID != -1 && m_CurrentSessionLoginTime != DateTime.MinValue)
            {
                ISqlMonOutput sql = m_TextControlMap.FindTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
                if (sql != null)
                    sql.SaveOutput(fileName);
            }
        }
        public void CopyToClipboard()
        {
            if (m_CurrentSessionID != -1 && m_CurrentSessionLoginTime != DateTime.MinValue)
            {
                ISqlMonOutput sql = m_TextControlMap.FindTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
                if (sql != null)
                    sql.CopyToClipboard();
            }
        }
        public void SearchInOutput()
        {
            if (m_CurrentSessionID != -1 && m_CurrentSessionLoginTime != DateTime.MinValue)
            {
                ISqlMonOutput sql = m_TextControlMap.FindTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
                if (sql != null)
                    sql.SearchInOutput();
            }
        }
        public bool IsEmpty()
        {
            if (m_CurrentSessionID != -1 && m_CurrentSessionLoginTime != DateTime.MinValue)
            {
                ISqlMonOutput sql = m_TextControlMap.FindTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
                // With no shown session or no control found, the output counts as empty, so
                // callers see nothing to save or copy.
                return (sql != null) ? sql.IsEmpty() : true;
            }
            else
                return true;
        }
        public bool HasSelected()
        {
            if (m_CurrentSessionID != -1 && m_CurrentSessionLoginTime != DateTime.MinValue)
            {
                ISqlMonOutput sql = m_TextControlMap.FindTextCtrl(m_CurrentSessionID, m_CurrentSessionLoginTime);
                // With no shown session or no control found, the result is false, so there is
                // never a selection to act on.
                return (sql != null) ? sql.HasSelected() : false;
            }
            else
                return false;
        }
        /// <summary>
        /// Settable by the host; NotifyDisplayAccessChange invokes it whenever the shown session or
        /// its control's state changes.
        /// </summary>
        public virtual DisplayControlAccessChangedDelegate DisplayAccessChanged { get => m_DisplayAccessChanged;
         set => m_DisplayAccessChanged = value; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block ensures the base control is disposed even if disposing the
                // components throws; on the finalizer path only the base class is called.
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
