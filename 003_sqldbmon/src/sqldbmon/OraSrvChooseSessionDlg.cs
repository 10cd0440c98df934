/*
 * Modal picker that lists the given sessions in a grid and returns the one the user picks.
 * ChooseSession stores the list and the current session's ID and login time on a new dialog, then
 * shows it. On load, each session becomes a row tagged with its session object, and the current
 * session's row is preselected. The OK button is enabled only while a row is selected.
 * Double-click and OK both close with OK, and the tag of the selected row is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace sqldbmon
{
	public class OraSrvChooseSessionDlg : Form
	{
		private Button btnCancel;
		private Button btnOK;
		private ListView lvwSessions;
		private ColumnHeader hdrSidSerial;
		private ColumnHeader hdrUsername;
		private ColumnHeader hdrProgram;
		private ColumnHeader hdrMachine;
		private ColumnHeader hdrLoginTime;
		private ColumnHeader hdrLogoutTime;
		private Label lblSortingNote;
		private ColumnHeader hdrLoginFailed;
		private Container components;

		/// <summary>
		/// Read when the form loads, so it must be set before ShowDialog.
		/// </summary>
		private List<OracleServerSession> m_Sessions;
		private int m_CurrentSessionID;
		private DateTime m_CurrentSessionLoginTime;

		public OraSrvChooseSessionDlg()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnCancel = new Button();
			this.btnOK = new Button();
			this.lvwSessions = new ListView();
			this.hdrSidSerial = new ColumnHeader();
			this.hdrLoginTime = new ColumnHeader();
			this.hdrLogoutTime = new ColumnHeader();
			this.hdrUsername = new ColumnHeader();
			this.hdrProgram = new ColumnHeader();
			this.hdrMachine = new ColumnHeader();
			this.hdrLoginFailed = new ColumnHeader();
			this.lblSortingNote = new Label();
			this.SuspendLayout();
			//
			// btnCancel
			//
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(906, 329);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 25);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			//
			// btnOK
			//
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.DialogResult = DialogResult.Cancel;
			this.btnOK.Location = new Point(825, 329);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 25);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.OKHandler);
			//
			// lvwSessions
			//
			this.lvwSessions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lvwSessions.Columns.AddRange(new ColumnHeader[]
			{
				this.hdrSidSerial,
				this.hdrLoginTime,
				this.hdrLogoutTime,
				this.hdrUsername,
				this.hdrProgram,
				this.hdrMachine,
				this.hdrLoginFailed
			});
			this.lvwSessions.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this.lvwSessions.FullRowSelect = true;
			this.lvwSessions.GridLines = true;
			this.lvwSessions.HideSelection = false;
			this.lvwSessions.Location = new Point(12, 12);
			this.lvwSessions.MultiSelect = false;
			this.lvwSessions.Name = "lvwSessions";
			this.lvwSessions.Size = new Size(969, 313);
			this.lvwSessions.TabIndex = 3;
			this.lvwSessions.UseCompatibleStateImageBehavior = false;
			this.lvwSessions.View = View.Details;
			this.lvwSessions.SelectedIndexChanged += new EventHandler(this.lvwSessions_SelectedIndexChanged);
			this.lvwSessions.DoubleClick += new EventHandler(this.lvwSessions_DoubleClick);
			//
			// hdrSidSerial
			//
			this.hdrSidSerial.Text = "Sid:Serial#";
			this.hdrSidSerial.Width = 100;
			//
			// hdrLoginTime
			//
			this.hdrLoginTime.Text = "Login Time";
			this.hdrLoginTime.Width = 170;
			//
			// hdrLogoutTime
			//
			this.hdrLogoutTime.Text = "Logout Time";
			this.hdrLogoutTime.Width = 170;
			//
			// hdrUsername
			//
			this.hdrUsername.Text = "User Name";
			this.hdrUsername.Width = 100;
			//
			// hdrProgram
			//
			this.hdrProgram.Text = "Program";
			this.hdrProgram.Width = 140;
			//
			// hdrMachine
			//
			this.hdrMachine.Text = "Machine";
			this.hdrMachine.Width = 160;
			//
			// hdrLoginFailed
			//
			this.hdrLoginFailed.Text = "Login Failed";
			this.hdrLoginFailed.Width = 100;
			//
			// lblSortingNote
			//
			this.lblSortingNote.AutoSize = true;
			this.lblSortingNote.Location = new Point(12, 335);
			this.lblSortingNote.Name = "lblSortingNote";
			this.lblSortingNote.Size = new Size(327, 13);
			this.lblSortingNote.TabIndex = 6;
			this.lblSortingNote.Text = "* Sessions are sorted by \"Login Time\" in reverse chronological order";
			//
			// OraSrvChooseSessionDlg
			//
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(992, 366);
			this.Controls.Add(this.lblSortingNote);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lvwSessions);
			this.FormBorderStyle = FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OraSrvChooseSessionDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Choose Session To Display";
			this.Load += new EventHandler(this.OraSrvChooseSessionDlg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Returns null when the dialog closes with any result other than OK.
		/// </summary>
		public static OracleServerSession ChooseSession(IWin32Window owner, List<OracleServerSession> sessions, int currentSessionID, DateTime currentSessionLoginTime)
		{
			using OraSrvChooseSessionDlg dlg = new OraSrvChooseSessionDlg();
			OracleServerSession result = null;
			dlg.m_Sessions = sessions;
			dlg.m_CurrentSessionID = currentSessionID;
			dlg.m_CurrentSessionLoginTime = currentSessionLoginTime;
			if (dlg.ShowDialog(owner) == DialogResult.OK)
			{
				// OK is set only by OKHandler or by a double-click on a selected row.
				result = (OracleServerSession)dlg.lvwSessions.SelectedItems[0].Tag;
			}
			return result;
		}

		private void PopulateSessionsView()
		{
			lvwSessions.Items.Clear();
			for (int i = 0; i < m_Sessions.Count; i++)
			{
				OracleServerSession session = m_Sessions[i];
				ListViewItem item = new ListViewItem(string.Format("{0}:{1}", session.GetSid(), session.GetSerial()));
				item.SubItems.Add(session.GetLoginTime().ToString());
				// DateTime.MaxValue marks a session with no logout yet, shown as an empty cell.
				if (session.GetLogoutTime() == DateTime.MaxValue)
				{
					item.SubItems.Add(string.Empty);
				}
				else
				{
					item.SubItems.Add(session.GetLogoutTime().ToString());
				}
				item.SubItems.Add(session.GetUsername());
				item.SubItems.Add(session.GetProgram());
				item.SubItems.Add(session.GetMachine());
				// Only failed logins get "Yes"; successful ones stay blank.
				if (session.IsSuccessful())
				{
					item.SubItems.Add(string.Empty);
				}
				else
				{
					item.SubItems.Add("Yes");
				}
				item.Tag = session;
				// Both ID and login time must match, so an earlier session with the same ID is not
				// preselected.
				if (session.GetSessionID() == m_CurrentSessionID && session.GetLoginTime() == m_CurrentSessionLoginTime)
				{
					item.Selected = true;
				}
				lvwSessions.Items.Add(item);
			}
			// Sets the initial OK state, since preselecting may not raise SelectedIndexChanged
			// before the handler is wired.
			SetAccess();
		}

		private void SetAccess()
		{
			btnOK.Enabled = lvwSessions.SelectedItems.Count != 0;
		}

		private void OraSrvChooseSessionDlg_Load(object sender, EventArgs e)
		{
			PopulateSessionsView();
		}

		private void lvwSessions_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetAccess();
		}

		private void OKHandler(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void lvwSessions_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking empty space leaves the dialog open.
			if (lvwSessions.SelectedItems.Count > 0)
			{
				DialogResult = DialogResult.OK;
			}
		}
	}
}
