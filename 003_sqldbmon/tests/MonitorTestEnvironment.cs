using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sqldbmon.Tests
{
    /// <summary>
    /// Gives each test its own application data and clients folders, and reaches the forms'
    /// private members as the program's own handlers do.
    /// </summary>
    public class MonitorTestEnvironment : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "sqldbmon-tests-" + Guid.NewGuid().ToString("N"));
        public string AppData => AppDataDir.AppDataFolder();
        private readonly List<Form> m_Forms = new List<Form>();
        private readonly List<Process> m_Clients = new List<Process>();

        public static string DbClientPath => typeof(MonitorTestEnvironment).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(attribute => attribute.Key == "DbClient").Value;

        /// <summary>
        /// Starts a stand-in database client on the given input and waits until it has made itself
        /// known.
        /// </summary>
        public Process StartClient(string name, string input, bool server = false)
        {
            string inputFile = Path.Combine(Folder, name + "-" + Guid.NewGuid().ToString("N") + ".sql");
            File.WriteAllText(inputFile, input);
            Process client = Process.Start(new ProcessStartInfo(DbClientPath, $"--name {name} {(server ? "--server " : "")}\"{inputFile}\"") { UseShellExecute = false });
            m_Clients.Add(client);
            Assert.True(Pump(() => File.Exists(Path.Combine(Folder, "clients", client.Id.ToString()))), "the client made itself known");
            return client;
        }

        /// <summary>
        /// Starts a client for each name, the nth sending "SELECT n FROM dual", and monitors them all.
        /// </summary>
        public Process[] MonitorClients(MainForm form, params string[] names)
        {
            Process[] clients = names.Select((name, index) => StartClient(name, $"SELECT {index + 1} FROM dual\n")).ToArray();
            foreach (Process client in clients)
            {
                StartMonitoring(form, client);
            }
            return clients;
        }

        /// <summary>
        /// Acts on the next dialog of this kind once it is shown, for the modal dialogs the
        /// commands open; disposing the timer returned stops the wait.
        /// </summary>
        public static System.Windows.Forms.Timer OnDialog(Func<Form, bool> isDialog, Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && isDialog(form));
                if (dialog != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    act(dialog);
                }
            };
            timer.Start();
            return timer;
        }

        public static void AnswerMessageBox(DialogResult answer)
        {
            OnDialog(form => form.GetType().Name.Contains("MessageBox"), form => form.DialogResult = answer);
        }

        public MonitorTestEnvironment()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
            Environment.SetEnvironmentVariable("SQLDBMON_CLIENTS", Path.Combine(Folder, "clients"));
        }

        public MainForm OpenMainForm()
        {
            MainForm form = new MainForm();
            m_Forms.Add(form);
            form.Show();
            Pump();
            return form;
        }

        public static ListViewItem Row(MainForm form, int pid) =>
            Get<ListView>(form, "lvwProcesses").Items.Cast<ListViewItem>().FirstOrDefault(item => item.SubItems[3].Text == pid.ToString());

        /// <summary>
        /// Selects the client's row in a fresh list and starts monitoring it from the toolbar.
        /// </summary>
        public static void StartMonitoring(MainForm form, Process client)
        {
            Call(form, "PopulateListView");
            Row(form, client.Id).Selected = true;
            Pump();
            Click(form, "btnStartMonitoring");
        }

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(target);
        }

        public static object Call(object target, string name, params object[] arguments)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, arguments);
        }

        public static void Click(object form, string item)
        {
            Get<ToolStripItem>(form, item).PerformClick();
            Pump();
        }

        /// <summary>
        /// Runs the message loop until the condition holds or the time is up.
        /// </summary>
        public static bool Pump(Func<bool> condition = null, int milliseconds = 200)
        {
            DateTime until = DateTime.Now.AddMilliseconds(condition == null ? milliseconds : 20000);
            while (DateTime.Now < until)
            {
                Application.DoEvents();
                if (condition != null && condition())
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return condition == null;
        }

        public void Dispose()
        {
            foreach (Process client in m_Clients)
            {
                if (!client.HasExited)
                {
                    client.Kill();
                }
            }
            foreach (Form form in m_Forms)
            {
                if (!form.IsDisposed)
                {
                    form.Close();
                }
            }
            Pump();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
