using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static sqldbmon.Tests.MonitorTestEnvironment;

namespace sqldbmon.Tests
{
    /// <summary>
    /// Preferences (File menu and toolbar) and the support bundle (Help menu), through MainForm.
    /// </summary>
    public class PreferencesAndBundleTests : MonitorTestEnvironment
    {
        private static void Preferences(MainForm form, Action<OptionsDlg> act)
        {
            OnDialog(dialog => dialog is OptionsDlg, dialog => act((OptionsDlg)dialog));
            Click(form, "btnEditPreferences");
        }

        /// <summary>
        /// Registers, through the desktop's opener (xdg-open), an application that notes each folder
        /// and zip it is handed in the file returned.
        /// </summary>
        private string RegisterOpener()
        {
            string opened = Path.Combine(Folder, "opened.txt"), opener = Path.Combine(Folder, "opener.sh");
            File.WriteAllText(opener, $"#!/bin/sh\necho \"$1\" >> {opened}\n");
            Process.Start("chmod", $"+x {opener}").WaitForExit();
            string applications = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "applications");
            Directory.CreateDirectory(applications);
            File.WriteAllText(Path.Combine(applications, "opener.desktop"), $"[Desktop Entry]\nType=Application\nName=Opener\nExec={opener} %f\n");
            Directory.CreateDirectory(Path.Combine(Folder, "config"));
            File.WriteAllText(Path.Combine(Folder, "config", "mimeapps.list"), "[Default Applications]\ninode/directory=opener.desktop\napplication/zip=opener.desktop\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            return opened;
        }

        [Fact]
        public void PreferencesAreKeptOnOkOnly()
        {
            MainForm form = OpenMainForm();
            Preferences(form, dialog =>
            {
                Get<CheckBox>(dialog, "chkErrors").Checked = false;
                Get<RadioButton>(dialog, "rbnWordWrap").Checked = true;
                Get<RadioButton>(dialog, "rbnWindowsStyle").Checked = true;
                Get<Button>(dialog, "btnOK").PerformClick();
            });
            Preferences(form, dialog =>
            {
                Assert.False(Get<CheckBox>(dialog, "chkErrors").Checked);
                Assert.True(Get<CheckBox>(dialog, "chkTimestamp").Checked);
                Assert.True(Get<RadioButton>(dialog, "rbnWordWrap").Checked);
                Assert.True(Get<RadioButton>(dialog, "rbnWindowsStyle").Checked);
                Get<CheckBox>(dialog, "chkTimestamp").Checked = false;
                dialog.DialogResult = DialogResult.Cancel;
            });
            OnDialog(dialog => dialog is OptionsDlg, dialog =>
            {
                Assert.True(Get<CheckBox>(dialog, "chkTimestamp").Checked);
                dialog.DialogResult = DialogResult.Cancel;
            });
            Click(form, "optionsToolStripMenuItem");
        }

        [Fact]
        public void LogFolderLinkOpensTheFolder()
        {
            MainForm form = OpenMainForm();
            string opened = RegisterOpener();
            Preferences(form, dialog =>
            {
                LinkLabel link = Get<LinkLabel>(dialog, "lblLocalAppData");
                Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                dialog.DialogResult = DialogResult.Cancel;
            });
            Assert.True(Pump(() => File.Exists(opened) && File.ReadAllLines(opened).Contains(AppData)));
            Assert.True(form.Visible);
        }

        [Fact]
        public void PreferencesShapeWhatIsCaptured()
        {
            MainForm form = OpenMainForm();
            Preferences(form, dialog =>
            {
                Get<CheckBox>(dialog, "chkErrors").Checked = false;
                Get<CheckBox>(dialog, "chkSubstituteBinds").Checked = true;
                Get<CheckBox>(dialog, "chkSpool").Checked = true;
                Get<RadioButton>(dialog, "rbnWordWrap").Checked = true;
                Get<RadioButton>(dialog, "rbnWindowsStyle").Checked = true;
                Get<Button>(dialog, "btnOK").PerformClick();
            });
            Process client = StartClient("sqlplus", "-- bind :sal 12345678901234567890123\n-- elapsed 12\n" +
                "UPDATE emp SET sal = :sal WHERE ename = 'SMITH' AND job = 'CLERK' AND deptno = 20 AND mgr IS NOT NULL\n" +
                "-- error ORA-00942: table or view does not exist\n-- commit\n");
            StartMonitoring(form, client);
            SqlMonDisplayControl display = Get<SqlMonDisplayControl>(form, "m_DisplayControl");
            Assert.True(Pump(() => display.GetOutputText(client.Id).Contains("COMMIT")));

            string[] lines = display.GetOutputText(client.Id).Replace("\r", "").Split('\n');
            Assert.Contains(lines, line => line.StartsWith("-- " + DateTime.Now.Year));
            Assert.Contains("-- execution time: 12 ms", lines);
            Assert.Contains("-- binds: :sal = 1.2345678901234568E+22", lines);
            Assert.Contains(lines, line => line.StartsWith("UPDATE emp SET sal = 1.2345678901234568E+22 WHERE ename"));
            Assert.Contains(lines, line => line.EndsWith("mgr IS NOT NULL") && !line.StartsWith("UPDATE"));
            Assert.All(lines, line => Assert.True(line.Length <= 80, line));
            Assert.DoesNotContain(lines, line => line.Contains("ORA-00942"));
            Assert.Contains("COMMIT", File.ReadAllText(Path.Combine(AppData, $"spool_{client.Id}.txt")));
        }

        [Fact]
        public void SupportBundleCollectsEachStep()
        {
            // A capital letter in the folder's path: the file system tells names apart by case.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "Data"));
            MainForm form = OpenMainForm();
            Process[] clients = MonitorClients(form, "first", "second");
            Process first = clients[0], second = clients[1];
            Assert.True(Pump(() => Get<SqlMonDisplayControl>(form, "m_DisplayControl").GetOutputText(second.Id).Contains("SELECT 2")));
            string older = Path.Combine(AppData, "support_bundle_20200101_000000_1.0.0.0.zip");
            File.WriteAllText(older, "old");
            UIPersistence.SaveSettings(new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("Top", 1) });
            string opened = RegisterOpener();

            var lit = new List<string>();
            string[] entries = null;
            OnDialog(dialog => dialog is SupportBundleDlg, dialog =>
            {
                foreach (string label in new[] { "lblProcessInformation", "lblDumps", "lblLogFiles", "lblCoreDumps" })
                {
                    Label step = Get<Label>(dialog, label);
                    step.FontChanged += (sender, e) => { if (step.Font.Bold) lit.Add(label); };
                }
                Get<Button>(dialog, "btnGenerate").PerformClick();
                Assert.True(Pump(() => Get<Button>(dialog, "btnViewContents").Enabled));
                string zip = Get<string>(dialog, "m_ZipFileName");
                using (ZipArchive archive = ZipFile.OpenRead(zip))
                {
                    entries = archive.Entries.Select(entry => entry.Name).ToArray();
                }
                foreach (string button in new[] { "btnViewContents", "btnOpenFolder" })
                {
                    // A refusal shows a message box: close it so the check below fails rather than waits.
                    using (OnDialog(box => box.GetType().Name.Contains("MessageBox"), box => box.Close()))
                    {
                        Get<Button>(dialog, button).PerformClick();
                    }
                }
                Assert.True(Pump(() => File.Exists(opened) && File.ReadAllLines(opened).Contains(zip) && File.ReadAllLines(opened).Contains(AppData)));
                AnswerMessageBox(DialogResult.Yes);
                Get<Button>(dialog, "btnDeleteOld").PerformClick();
                Assert.True(File.Exists(zip));
                dialog.Close();
            });
            Click(form, "createSupportBundleToolStripMenuItem");

            Assert.Equal(new[] { "lblProcessInformation", "lblDumps", "lblLogFiles", "lblCoreDumps" }, lit);
            Assert.Contains("process_list.txt", entries);
            Assert.Contains($"first_{first.Id}_output.sql", entries);
            Assert.Contains($"second_{second.Id}_output.sql", entries);
            Assert.Contains($"support_first_{first.Id}.dmp", entries);
            Assert.Contains($"support_second_{second.Id}.dmp", entries);
            Assert.Contains("sqldbmon.log", entries);
            Assert.Contains("sqlmon_layout.smn", entries);
            Assert.False(File.Exists(older));
            // The step files are cleaned up once they are in the zip.
            Assert.False(File.Exists(Path.Combine(AppData, "process_list.txt")));
        }

        [Fact]
        public void CancelledBundleLeavesNoZip()
        {
            MainForm form = OpenMainForm();
            Process client = StartClient("client", "SELECT 1 FROM dual\n");
            StartMonitoring(form, client);
            int progress = -1;
            OnDialog(dialog => dialog is SupportBundleDlg, dialog =>
            {
                // The generation waits on this thread for the client's output, so the cancel
                // lands after the first step.
                Get<Button>(dialog, "btnGenerate").PerformClick();
                Get<Button>(dialog, "btnGenerate").PerformClick();
                Assert.True(Pump(() => Get<Button>(dialog, "btnClose").Enabled));
                progress = Get<ProgressBar>(dialog, "pbrProgress").Value;
                dialog.Close();
            });
            Click(form, "createSupportBundleToolStripMenuItem");
            Assert.Equal(0, progress);
            Assert.Empty(Directory.GetFiles(AppData, "*.zip"));
            Assert.Empty(Directory.GetFiles(AppData, "*.dmp"));
        }
    }
}
