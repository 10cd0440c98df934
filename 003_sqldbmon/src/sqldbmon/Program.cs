using System;
using System.Windows.Forms;

namespace sqldbmon
{
	internal static class Program
	{
		/// <summary>
		/// Runs the main window after the native half's start-up checks: an intact installation, and
		/// no other instance running.
		/// </summary>
		[STAThread]
		private static unsafe void Main()
		{
			win32_errdesc_t error;
			if (global::Module1.check_installation_integrity(&error) == 0)
			{
				MessageBox.Show(new string(error.message), "Installation error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			if (global::Module1.check_dual_running(&error) != 0)
			{
				return;
			}
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
