/*
 * Opens MainForm as the program builds it and works it through clicks on its private tool strip
 * items, with no monitored client. It covers the all-processes list and its refresh, and how
 * commands enable and check with the pane state. It also covers the layout file written on exit
 * and read at the next start, and the usage-data option kept across restarts. Each test has its
 * own app data folder from MonitorTestEnvironment, so a second OpenMainForm in the same test reads
 * what the first one saved.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static sqldbmon.Tests.MonitorTestEnvironment;

namespace sqldbmon.Tests
{
    /// <summary>
    /// The main window's jobs that need no monitored process, through MainForm as the program
    /// builds it.
    /// </summary>
    public class MainFormTests : MonitorTestEnvironment
    {
        private static ListView Processes(MainForm form) => Get<ListView>(form, "lvwProcesses");

        [Fact]
        public void ShowAllListsThisMachinesProcesses()
        {
            MainForm form = OpenMainForm();
            int self = Process.GetCurrentProcess().Id;
            // No client has been started and show-all is off, so the list is empty.
            Assert.Empty(Processes(form).Items);

            Click(form, "btnToggleShowAllProcesses");
            ListViewItem row = Row(form, self);
            Assert.NotNull(row);
            // Columns as these asserts read them: 1 is the monitored flag, 2 the user, 3 the pid
            // that Row matches on, and 4 a further flag. Column 5 is the command, which here
            // contains "mono".
            Assert.Equal("No", row.SubItems[1].Text);
            Assert.Equal(System.Environment.UserName, row.SubItems[2].Text);
            Assert.Equal("Yes", row.SubItems[4].Text);
            Assert.Contains("mono", row.SubItems[5].Text);
            // Each row's Tag equals its own index in Items.
            Assert.Equal(Processes(form).Items.IndexOf(row), row.Tag);

            // Refresh re-reads the list: a new process appears.
            using (Process sleeper = Process.Start("sleep", "30"))
            {
                // The sleep process started after the list was filled, so it is absent until
                // refreshed.
                Assert.Null(Row(form, sleeper.Id));
                Click(form, "mniRefreshProcesses");
                // After the refresh, column 6 shows 30, the argument sleep was started with.
                Assert.Equal("30", Row(form, sleeper.Id).SubItems[6].Text);
                sleeper.Kill();
            }

            // The menu item flips the same state as the toolbar button, and turning it off empties
            // the list.
            Click(form, "mniToggleShowAllProcesses");
            Assert.Empty(Processes(form).Items);
        }

        [Fact]
        public void CommandsFollowSelectionAndPane()
        {
            MainForm form = OpenMainForm();
            Click(form, "btnToggleShowAllProcesses");
            // State right after showing all processes: start is enabled and stop is not, both
            // launch items are disabled, and the context-menu toggle is checked along with the
            // toolbar one.
            Assert.True(Get<ToolStripItem>(form, "btnStartMonitoring").Enabled);
            Assert.False(Get<ToolStripItem>(form, "btnStopMonitoring").Enabled);
            Assert.False(Get<ToolStripItem>(form, "btnLaunchNewProcess").Enabled);
            Assert.False(Get<ToolStripItem>(form, "mniLaunchNewProcess").Enabled);
            Assert.True(Get<ToolStripMenuItem>(form, "cmiToggleShowAllProcesses").Checked);

            Click(form, "btnToggleProcessesPane");
            // Collapsing the pane disables every listed process command, and the menu text flips
            // to offer showing the pane again.
            Assert.True(Get<SplitContainer>(form, "splMain").Panel1Collapsed);
            Assert.Equal("Show Processes Pane", Get<ToolStripMenuItem>(form, "mniToggleProcessesPane").Text);
            foreach (string item in new[] { "btnRefreshProcesses", "btnStartMonitoring", "btnStopMonitoring", "mniRefreshProcesses", "cmiStartMonitoring" })
            {
                Assert.False(Get<ToolStripItem>(form, item).Enabled, item);
            }

            Click(form, "mniToggleProcessesPane");
            Assert.True(Get<ToolStripItem>(form, "btnRefreshProcesses").Enabled);

            Click(form, "mniToggleStayOnTop");
            Assert.True(form.TopMost);
            Assert.True(Get<ToolStripMenuItem>(form, "mniToggleStayOnTop").Checked);

            string about = null;
            // The About box is modal, so its handler is armed before the click; it records the
            // title and closes with OK so that Click can return.
            OnDialog(dialog => dialog.GetType().Name.Contains("MessageBox"), dialog => { about = dialog.Text; dialog.DialogResult = DialogResult.OK; });
            Click(form, "aboutToolStripMenuItem");
            Assert.Equal("About", about);
        }

        [Fact]
        public void LayoutIsSavedOnExitAndRestored()
        {
            MainForm form = OpenMainForm();
            // Known numbers for the size and the pid column width, so the restored form can be
            // compared with them.
            form.SetBounds(40, 30, 1100, 700);
            Get<ColumnHeader>(form, "hdrPid").Width = 77;
            Click(form, "btnToggleShowAllProcesses");
            Click(form, "mniToggleStayOnTop");
            Click(form, "exitToolStripMenuItem");
            Assert.True(form.IsDisposed || !form.Visible);

            MainForm restored = OpenMainForm();
            Assert.Equal(1100, restored.Width);
            Assert.Equal(700, restored.Height);
            Assert.Equal(77, Get<ColumnHeader>(restored, "hdrPid").Width);
            Assert.True(restored.TopMost);
            // Show-all is also restored, so the list is filled at start.
            Assert.NotEmpty(Processes(restored).Items);
            restored.Close();
            Pump();

            // One bad value is skipped; the others still apply.
            string layout = Path.Combine(AppData, "sqlmon_layout.smn");
            // The layout is stored as key=value lines: the width becomes non-numeric and the pid
            // column width becomes 66.
            File.WriteAllText(layout, File.ReadAllText(layout).Replace("Width=1100", "Width=wide").Replace("GridColProcessID=77", "GridColProcessID=66"));
            MainForm again = OpenMainForm();
            // The unparsable width is not applied, yet the column still takes 66, so one bad line
            // leaves the others in force.
            Assert.NotEqual(1100, again.Width);
            Assert.Equal(66, Get<ColumnHeader>(again, "hdrPid").Width);
        }

        [Fact]
        public void UsageDataOptInSurvivesARestart()
        {
            MainForm form = OpenMainForm();
            // A fresh app data folder starts with the option unchecked.
            Assert.False(Get<ToolStripMenuItem>(form, "userExperienceFeedbackToolStripMenuItem").Checked);
            Click(form, "userExperienceFeedbackToolStripMenuItem");
            Assert.True(Get<ToolStripMenuItem>(form, "userExperienceFeedbackToolStripMenuItem").Checked);
            // Checking the option also sets the module's flag to 1; unchecking it after the
            // restart sets it back to 0.
            Assert.Equal(1, global::Module1.QuestRIGetEnabled());
            form.Close();
            Pump();

            MainForm restored = OpenMainForm();
            Assert.True(Get<ToolStripMenuItem>(restored, "userExperienceFeedbackToolStripMenuItem").Checked);
            Click(restored, "userExperienceFeedbackToolStripMenuItem");
            Assert.Equal(0, global::Module1.QuestRIGetEnabled());
            // The log in the app data folder records both the opt-in and the stop.
            string log = File.ReadAllText(Path.Combine(AppData, "sqldbmon.log"));
            Assert.Contains("Usage data opt-in: True", log);
            Assert.Contains("Usage data collection stopped.", log);
        }
    }
}
