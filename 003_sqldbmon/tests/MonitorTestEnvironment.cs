using System;
using System.Collections.Generic;
using System.IO;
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
