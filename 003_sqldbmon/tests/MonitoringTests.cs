/*
 * Starts real client processes from MonitorTestEnvironment, each reading statements from a file,
 * and follows the captured statements through MainForm into SqlMonDisplayControl's tabs. Each test
 * selects a client in the process list and starts monitoring from the toolbar. Output arrives
 * asynchronously, so each test then pumps the message loop until the expected text appears.
 * Covered are per-client tabs and their colours, search, copy, save, pause and clear, removing
 * tabs of ended clients, per-session texts for server clients, launching with remembered history,
 * and detaching from every client when the window closes. Modal dialogs are answered by OnDialog
 * timers armed before the command that opens them.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static sqldbmon.Tests.MonitorTestEnvironment;

namespace sqldbmon.Tests
{
    /// <summary>
    /// Monitoring stand-in database clients through MainForm and SqlMonDisplayControl as the
    /// program joins them.
    /// </summary>
    public class MonitoringTests : MonitorTestEnvironment
    {
        /// <summary>
        /// Two statements, so a monitored client's tab should hold two 80-dash rules. They include
        /// keywords, a quoted literal and plain identifiers for the colour checks.
        /// </summary>
        private const string Statements = "SELECT ename FROM emp WHERE job = 'CLERK'\nUPDATE emp SET sal = 100\n";

        private static SqlMonDisplayControl Display(MainForm form) => Get<SqlMonDisplayControl>(form, "m_DisplayControl");

        private static RichTextBox Text(ISqlMonOutput output) => Get<RichTextBox>(output, "txtSQL");

        /// <summary>
        /// Recursive: yields every descendant control at any depth, used to find the Save button
        /// inside a dialog.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));

        [Fact]
        public void MonitoredClientsStatementsAppearInTheirTabs()
        {
            MainForm form = OpenMainForm();
            Process first = StartClient("sqlplus", Statements);
            Process second = StartClient("isql", "DELETE FROM dept\n");
            Call(form, "PopulateListView");
            // Without show-all, exactly the two clients started here are listed, and the first
            // column shows the name given with --name.
            Assert.Equal(2, Get<ListView>(form, "lvwProcesses").Items.Count);
            Assert.Equal("sqlplus", Row(form, first.Id).Text);

            StartMonitoring(form, first);
            StartMonitoring(form, second);
            // Waits for both clients, since each one's statements arrive independently; with a
            // condition, Pump allows up to 20 seconds.
            Assert.True(Pump(() => Display(form).GetOutputText(first.Id).Contains("sal = 100") && Display(form).GetOutputText(second.Id).Contains("dept")));
            Assert.Equal("Yes", Row(form, first.Id).SubItems[1].Text);
            Assert.False(Get<ToolStripItem>(form, "btnStartMonitoring").Enabled);
            Assert.True(Get<ToolStripItem>(form, "btnStopMonitoring").Enabled);

            string text = Display(form).GetOutputText(first.Id);
            // One rule per statement in Statements, and nothing from the second client leaks into
            // this tab.
            Assert.Equal(2, text.Split('\n').Count(line => line == new string('-', 80)));
            Assert.DoesNotContain("DELETE", text);

            // The tab text is "name (pid)", and its Tag gives access to the page's output control.
            ProcessPageTag tag = (ProcessPageTag)Get<TabControl>(Display(form), "tbcHost").TabPages.Cast<TabPage>()
                .Single(page => page.Text == $"sqlplus ({first.Id})").Tag;
            RichTextBox output = Text((ISqlMonOutput)tag.GetUserControl());
            // Colour checks: the keyword is blue and bold, the quoted literal green, and the
            // identifier black.
            output.Select(output.Text.IndexOf("SELECT"), 6);
            Assert.Equal(Color.Blue, output.SelectionColor);
            Assert.True(output.SelectionFont.Bold);
            output.Select(output.Text.IndexOf("'CLERK'"), 7);
            Assert.Equal(Color.Green, output.SelectionColor);
            output.Select(output.Text.IndexOf("ename"), 5);
            Assert.Equal(Color.Black, output.SelectionColor);

            // Stop acts on the selected row, so the row is selected again first.
            Row(form, first.Id).Selected = true;
            Pump();
            Click(form, "btnStopMonitoring");
            Assert.Equal("No", Row(form, first.Id).SubItems[1].Text);
            Assert.True(Get<ToolStripItem>(form, "btnStartMonitoring").Enabled);
            // smipc_exists reports 0 once the client is no longer monitored.
            Assert.Equal(0, global::Module1.smipc_exists((uint)first.Id));
        }
    
        [Fact]
        public void OutputCommandsActOnTheActiveTab()
        {
            MainForm form = OpenMainForm();
            Process client = StartClient("sqlplus", Statements);
            StartMonitoring(form, client);
            SqlMonDisplayControl display = Display(form);
            Assert.True(Pump(() => display.GetOutputText(client.Id).Contains("sal = 100")));
            // The tab just started is the active one, and for an ordinary client its control is a
            // FlatOutputControl.
            FlatOutputControl output = (FlatOutputControl)display.GetActivePageTag().GetUserControl();
            RichTextBox text = Text(output);

            // Search: next, previous, match case, whole word.
            Click(form, "btnSearchWithinOutput");
            TextBox find = Get<TextBox>(output, "txtFind");
            find.Text = "emp";
            // The handlers are called through reflection with a null sender. first is the index
            // just after the space in " emp " in the SELECT line. Next moves to the " emp " in the
            // UPDATE line, and Prev returns to first.
            Call(output, "FindNextHandler", null, EventArgs.Empty);
            int first = text.Text.IndexOf(" emp ") + 1;
            Assert.Equal(first, text.SelectionStart);
            Call(output, "FindNextHandler", null, EventArgs.Empty);
            Assert.Equal(text.Text.IndexOf(" emp ", first) + 1, text.SelectionStart);
            Call(output, "FindPrevHandler", null, EventArgs.Empty);
            Assert.Equal(first, text.SelectionStart);
            Get<CheckBox>(output, "chkMatchCase").Checked = true;
            find.Text = "EMP";
            Call(output, "FindNextHandler", null, EventArgs.Empty);
            // A failed search turns the find box Salmon. "EMP" never occurs in upper case, and
            // whole-word "em" matches nothing because it only occurs inside longer words.
            Assert.Equal(Color.Salmon, find.BackColor);
            Get<CheckBox>(output, "chkMatchCase").Checked = false;
            Get<CheckBox>(output, "chkMatchWholeWord").Checked = true;
            find.Text = "em";
            Call(output, "FindNextHandler", null, EventArgs.Empty);
            Assert.Equal(Color.Salmon, find.BackColor);

            // Copy puts the text on the clipboard.
            text.Select(0, 0);
            // The selection is emptied before copying, and the clipboard then holds the whole
            // output.
            Click(form, "btnCopyOutputToClipboard");
            Assert.Contains("sal = 100", Clipboard.GetText());

            // Save writes <binary>_<pid>.txt where the dialog says.
            OnDialog(dialog => dialog.GetType().Name == "DialogForm", dialog => Controls(dialog).OfType<Button>().First(button => button.Text == "Save").PerformClick());
            // The save handler is armed first and presses Save. The file name is relative, so it
            // is looked for in the current directory.
            Click(form, "btnSaveOutputToFile");
            string saved = $"sqlplus_{client.Id}.txt";
            Assert.True(Pump(() => File.Exists(saved)));
            Assert.Contains("sal = 100", File.ReadAllText(saved));
            // Removed so that later runs find no leftover file.
            File.Delete(saved);

            // Pause drops what arrives until resumed.
            Click(form, "btnPauseOutput");
            Assert.True(Get<ToolStripButton>(form, "btnPauseOutput").Checked);
            // Events are dispatched straight into the form: "dropped" arrives while paused and
            // never shows, and "kept" arrives after the menu item resumes output.
            form.DispatchCapturedEvent("dropped", client.Id, 2, 0, 0);
            Click(form, "mniPauseOutput");
            form.DispatchCapturedEvent("kept", client.Id, 2, 0, 0);
            Assert.DoesNotContain("dropped", text.Text);
            Assert.Contains("kept", text.Text);

            // Clear asks first: No keeps the text, Yes empties the tab.
            AnswerMessageBox(DialogResult.No);
            // Each answer is armed before the click that opens the confirmation.
            Click(form, "btnClearOutput");
            Assert.Contains("kept", text.Text);
            AnswerMessageBox(DialogResult.Yes);
            Click(form, "mniClearOutput");
            Assert.Equal(string.Empty, text.Text);
            // Once the text is empty, clear is disabled.
            Assert.False(Get<ToolStripItem>(form, "btnClearOutput").Enabled);
        }

        [Fact]
        public void EmptiedIncrementalSearchFindsAgain()
        {
            MainForm form = OpenMainForm();
            Process client = StartClient("sqlplus", Statements);
            StartMonitoring(form, client);
            Assert.True(Pump(() => Display(form).GetOutputText(client.Id).Contains("sal = 100")));
            FlatOutputControl output = (FlatOutputControl)Display(form).GetActivePageTag().GetUserControl();
            Click(form, "btnSearchWithinOutput");
            TextBox find = Get<TextBox>(output, "txtFind");
            // Incremental search is on by default, so setting Text searches without calling a
            // handler.
            Assert.True(Get<CheckBox>(output, "chkIncremental").Checked);
            find.Text = "sal";
            find.Text = string.Empty;
            find.Text = "sal =";
            // After the box was emptied, typing again still finds the first "sal =".
            Assert.Equal(Text(output).Text.IndexOf("sal ="), Text(output).SelectionStart);
        }

        [Fact]
        public void RemoveInactiveTabsKeepsTheLiveOnes()
        {
            MainForm form = OpenMainForm();
            // Each name's client sends its own SELECT and is monitored in its own tab.
            Process[] clients = MonitorClients(form, "ending", "live");
            Process ending = clients[0], live = clients[1];
            TabControl tabs = Get<TabControl>(Display(form), "tbcHost");
            Assert.Equal(2, tabs.TabCount);

            ending.Kill();
            ending.WaitForExit();
            // Waits until the ended client is no longer reported by smipc_exists before removing
            // inactive tabs.
            Assert.True(Pump(() => global::Module1.smipc_exists((uint)ending.Id) == 0));
            Click(form, "btnRemoveInactiveTabs");
            // The first tab turns back into the placeholder rather than going.
            Assert.Equal(new[] { "<No process>", $"live ({live.Id})" }, tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
            // The placeholder page carries no Tag.
            Assert.Null(tabs.TabPages[0].Tag);
        }

        [Fact]
        public void OracleServerSessionsEachGetTheirOwnText()
        {
            // The script's comment lines drive the sessions. Session 1 logs in as SCOTT, session 2
            // fails as HR and runs a SELECT, the script switches back to session 1 for an UPDATE,
            // and session 1 logs out.
            const string sessions = "-- login 1 SCOTT\nSELECT * FROM emp\n-- sleep 1100\n-- login 2 HR failed\n" +
                                    "SELECT * FROM departments\n-- session 1\nUPDATE emp SET sal = 1\n-- logout 1\n";
            MainForm form = OpenMainForm();
            Process server = StartClient("oracle", sessions, true);
            bool warned = false;
            // Starting on a server client opens the warning. The handler accepts it and clears
            // "show warning", and the last part of the test relies on that.
            OnDialog(dialog => dialog is OracleServerWarning, dialog =>
            {
                warned = true;
                Get<CheckBox>(dialog, "chkAccept").Checked = true;
                Get<CheckBox>(dialog, "chkShowWarning").Checked = false;
                Get<Button>(dialog, "btnOK").PerformClick();
            });
            StartMonitoring(form, server);
            Assert.True(warned);

            OraSrvOutputControl output = (OraSrvOutputControl)Display(form).GetActivePageTag().GetUserControl();
            var list = Get<System.Collections.Generic.List<OracleServerSession>>(output, "m_Sessions");
            // Waits for both sessions, and for session 1 to go inactive after its logout.
            Assert.True(Pump(() => list.Count == 2 && !list.Single(session => session.GetSessionID() == 1).IsActive()));
            TextControlMap map = Get<TextControlMap>(output, "m_TextControlMap");
            OracleServerSession scott = list.Single(session => session.GetSessionID() == 1);
            OracleServerSession hr = list.Single(session => session.GetSessionID() == 2);
            // m_Sessions holds session 2, which logged in later, ahead of session 1.
            Assert.Equal(new[] { hr, scott }, list);
            Assert.False(hr.IsSuccessful());
            // Looked up by id and login time, session 1's text holds its UPDATE but not session
            // 2's SELECT.
            Assert.Contains("UPDATE emp", map.FindTextCtrl(1, scott.GetLoginTime()).GetOutputText());
            Assert.DoesNotContain("departments", map.FindTextCtrl(1, scott.GetLoginTime()).GetOutputText());
            Assert.Contains("departments", map.FindTextCtrl(2).GetOutputText());
            // The first session is shown, and it is marked logged off.
            Assert.Contains("UPDATE emp", output.GetOutputText());
            Assert.NotEqual(string.Empty, Get<TextBox>(output, "txtLogoutTime").Text);

            // The chooser lists the sessions newest first and shows the one chosen.
            string[] rows = null;
            OnDialog(dialog => dialog is OraSrvChooseSessionDlg, dialog =>
            {
                ListView view = Get<ListView>(dialog, "lvwSessions");
                // Column 3 of the chooser is read as the user; the first row, HR, is picked, so
                // session 2's text is shown.
                rows = view.Items.Cast<ListViewItem>().Select(item => item.SubItems[3].Text).ToArray();
                view.Items[0].Selected = true;
                dialog.DialogResult = DialogResult.OK;
            });
            output.ChooseSessionToDisplay();
            Assert.Equal(new[] { "HR", "SCOTT" }, rows);
            Assert.Contains("departments", output.GetOutputText());

            // The "don't show again" choice is kept: no warning the second time.
            Process again = StartClient("oracle", "-- login 3 SYS\n", true);
            warned = false;
            // This handler would cancel the warning, but it never fires because showing the
            // warning was turned off earlier.
            OnDialog(dialog => dialog is OracleServerWarning, dialog => { warned = true; dialog.DialogResult = DialogResult.Cancel; });
            StartMonitoring(form, again);
            Pump();
            Assert.False(warned);
        }

        [Fact]
        public void LauncherIsRefusedButLaunchProcessMonitorsWhatItStarts()
        {
            MainForm form = OpenMainForm();
            // Launch starts disabled, but calling LaunchProcess directly still starts and monitors
            // a process.
            Assert.False(Get<ToolStripItem>(form, "btnLaunchNewProcess").Enabled);

            // Six launches, one more than the argument history keeps: five lines remain, newest
            // first. The executable path is the same every time and is stored once.
            for (int run = 0; run < 6; run++)
            {
                string input = Path.Combine(Folder, $"launched{run}.sql");
                File.WriteAllText(input, $"SELECT {run} FROM dual\n");
                OnDialog(dialog => dialog is LaunchProcessDlg, dialog =>
                {
                    Get<ComboBox>(dialog, "cbxExeName").Text = DbClientPath;
                    Get<ComboBox>(dialog, "cbxArguments").Text = $"--name launched \"{input}\"";
                    Get<Button>(dialog, "btnOK").PerformClick();
                });
                Call(form, "LaunchProcess");
                ProcessPageTag tag = Display(form).GetActivePageTag();
                // The new tab is active and reports the binary as DbClient.
                Assert.Equal("DbClient", tag.GetBinaryName());
                Assert.True(Pump(() => Display(form).GetOutputText(tag.GetPid()).Contains($"SELECT {run} FROM dual")));
                // Each launched process is killed so it does not outlive its run.
                Process.GetProcessById(tag.GetPid()).Kill();
            }

            string[] arguments = File.ReadAllLines(Path.Combine(AppData, "sqlmon_arguments.smn"));
            Assert.Equal(5, arguments.Length);
            Assert.Contains("launched5.sql", arguments[0]);
            Assert.Equal(new[] { DbClientPath }, File.ReadAllLines(Path.Combine(AppData, "sqlmon_processes.smn")));
        }

        [Fact]
        public void ClosingTheWindowDeinstrumentsEveryClient()
        {
            MainForm form = OpenMainForm();
            Process[] clients = MonitorClients(form, "first", "second");
            Process first = clients[0], second = clients[1];
            // A client reports 1 while monitored; after Close, both report 0.
            Assert.Equal(1, global::Module1.smipc_exists((uint)second.Id));
            form.Close();
            Pump();
            Assert.Equal(0, global::Module1.smipc_exists((uint)first.Id));
            Assert.Equal(0, global::Module1.smipc_exists((uint)second.Id));
        }
    }
}
