using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace sqldbmon
{
	/// <summary>
	/// The main form's process list and monitoring commands over the native half.
	/// </summary>
	public partial class MainForm
	{
		/// <summary>
		/// Capacity of the native process list, in entries.
		/// </summary>
		private const int MaxProcesses = 4096;

		private static unsafe sm_procentry_t* m_ProcList = null;

		public MainForm()
		{
			g_MainForm = this;
			InitializeComponent();
			m_DisplayControl = new SqlMonDisplayControl();
			m_DisplayControl.Dock = DockStyle.Fill;
			splMain.Panel2.Controls.Add(m_DisplayControl);
			m_DisplayControl.DisplayAccessChanged = (DisplayControlAccessChangedDelegate)Delegate.Combine(
				m_DisplayControl.DisplayAccessChanged, new DisplayControlAccessChangedDelegate(SetOutputAccess));
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			RestoreWindowData();
			// The launcher is enabled only when the edition check allows it.
			m_LicenseCheckResult = global::Module1.IsXpertEnabled();
			userExperienceFeedbackToolStripMenuItem.Checked = m_UserExperienceOptIn;
			if (m_UserExperienceOptIn)
			{
				global::Module1.QuestRISetEnabled(true);
			}
			PopulateListView();
		}

		/// <summary>
		/// The native process list, allocated once and zeroed; its entries stay valid until the next
		/// scan.
		/// </summary>
		private unsafe sm_procentry_t* get_proclist()
		{
			if (m_ProcList == null)
			{
				int size = MaxProcesses * sizeof(sm_procentry_t);
				m_ProcList = (sm_procentry_t*)Marshal.AllocHGlobal(size);
				for (int i = 0; i < size; i++)
				{
					((byte*)m_ProcList)[i] = 0;
				}
			}
			return m_ProcList;
		}

		/// <summary>
		/// Scans the processes into the native list (every process with show-all on, database
		/// clients only otherwise) and lists one row per entry, keeping the selected pid selected.
		/// </summary>
		private unsafe void PopulateListView()
		{
			sm_procentry_t* procList = get_proclist();
			string selectedPid = lvwProcesses.SelectedItems.Count != 0 ? lvwProcesses.SelectedItems[0].SubItems[3].Text : null;
			win32_errdesc_t error;
			uint count = 0;
			using (Hourglass hourglass = new Hourglass(this))
			{
				if (global::Module1.pcbs_scan_for_processes(procList, MaxProcesses, m_ShowAllProcesses ? 1 : 0, &count, &error) == 0)
				{
					MessageBox.Show(new string(error.message), "Error scanning processes", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				m_ProcCount = (int)count;

				lvwProcesses.BeginUpdate();
				lvwProcesses.Items.Clear();
				for (int i = 0; i < m_ProcCount; i++)
				{
					sm_procentry_t* entry = procList + i;
					ListViewItem item = new ListViewItem(new string(entry->binary));
					item.SubItems.Add(entry->monitoring != 0 ? "Yes" : "No");
					item.SubItems.Add(new string(entry->owner));
					item.SubItems.Add(entry->pid.ToString());
					item.SubItems.Add(entry->is_64bit != 0 ? "Yes" : "No");
					item.SubItems.Add(new string(entry->path));
					item.SubItems.Add(new string(entry->cmdline));
					item.Tag = i;
					lvwProcesses.Items.Add(item);
					if (item.SubItems[3].Text == selectedPid)
					{
						item.Selected = true;
					}
				}
				lvwProcesses.EndUpdate();
			}
			SetAccess();
		}

		private unsafe void StartMonitoring()
		{
			sm_procentry_t* entry = get_active_entry();
			if (entry == null)
			{
				return;
			}
			bool isOracleServer = IsOracleServer(entry);
			if (isOracleServer && !OracleServerWarning.ConfirmOracleServer(this))
			{
				return;
			}
			win32_errdesc_t error;
			if (global::Module1.pcbs_start_monitoring(entry, LogLevel, isOracleServer ? 1 : 0, &error) == 0)
			{
				MessageBox.Show(new string(error.message), "Error starting monitoring", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				m_DisplayControl.RegisterProcess(entry->binary, entry->pid, entry->client_type);
			}
			PopulateListView();
		}

		private unsafe void StopMonitoring()
		{
			sm_procentry_t* entry = get_active_entry();
			if (entry == null)
			{
				return;
			}
			win32_errdesc_t error;
			if (global::Module1.pcbs_stop_monitoring(entry, &error) == 0)
			{
				MessageBox.Show(new string(error.message), "Error stopping monitoring", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			PopulateListView();
		}

		/// <summary>
		/// Starts a program chosen in the launcher dialog with monitoring on, and opens its tab.
		/// </summary>
		private unsafe void LaunchProcess()
		{
			string exeName = string.Empty;
			string cmdLineArgs = string.Empty;
			if (!LaunchProcessDlg.PromptForProcess(this, ref exeName, ref cmdLineArgs))
			{
				return;
			}
			uint pid = 0;
			win32_errdesc_t error;
			fixed (char* exe = exeName)
			fixed (char* args = cmdLineArgs)
			{
				if (global::Module1.pcbs_launch_process(exe, args, &pid, LogLevel, &error) == 0)
				{
					MessageBox.Show(new string(error.message), "Error launching process", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
			}
			fixed (char* binary = Path.GetFileName(exeName))
			{
				m_DisplayControl.RegisterProcess(binary, pid, sm_clienttype_e.clt_client);
			}
			PopulateListView();
		}

		/// <summary>
		/// Removes the instrumentation from every monitored process of the list.
		/// </summary>
		private unsafe void DeinstrumentAll()
		{
			sm_procentry_t* procList = get_proclist();
			for (int i = 0; i < m_ProcCount; i++)
			{
				sm_procentry_t* entry = procList + i;
				if (entry->monitoring != 0)
				{
					win32_errdesc_t error;
					global::Module1.pcbs_deinstrument(entry, &error);
				}
			}
		}

		/// <summary>
		/// Toggles the usage-data opt-in; the choice is kept in the layout file.
		/// </summary>
		private void userExperienceFeedbackToolStripMenuItem_Click(object sender, EventArgs e)
		{
			m_UserExperienceAsked = true;
			m_UserExperienceOptIn = !m_UserExperienceOptIn;
			userExperienceFeedbackToolStripMenuItem.Checked = m_UserExperienceOptIn;
			global::Module1.QuestRISetEnabled(m_UserExperienceOptIn);
		}
	}
}
