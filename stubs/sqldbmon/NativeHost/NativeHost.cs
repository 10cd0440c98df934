// Stand-in for the monitor's native half, which this machine lacks: process scanning (from /proc),
// instrumenting a database client (here: connecting to a stand-in client, stubs/sqldbmon/DbClient),
// the IPC that carries its SQL back to the window, dumps, the process list file, launching, the
// start-up checks and the usage-data switch (which logs and sends nothing). The licence/edition
// check always refuses. The root Module1's natives forward here.
//
// A database client makes itself known with a file named after its pid in the clients folder
// (SQLDBMON_CLIENTS, default <temp>/sqldbmon-clients) that holds "client <port>" or
// "server <port>"; monitoring connects to that loopback port and reads one event a line:
//   start <session> | end <session>      around one event's lines:
//     data <session> <statement> | bind <session> <name> <value> | elapsed <session> <ms>
//     error <session> <text> | commit <session> <COMMIT or ROLLBACK> | logon <session> <user> <ok>
//   login <session> <sid> <serial> <user> <machine> <application> <program> <os user> <time> <ok>
//   logout <session> <time>
// with tab-separated fields and times in Unix seconds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace sqldbmon
{
    internal static unsafe class NativeHost
    {
        private static readonly Dictionary<uint, TcpClient> m_Connections = new Dictionary<uint, TcpClient>();
        // The list the last scan filled, as the native half keeps it: an entry is marked inactive
        // when its monitored process ends.
        private static sm_procentry_t* m_List;
        private static uint m_ListCount;
        private static readonly HashSet<string> m_Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "from", "where", "insert", "into", "values", "update", "set", "delete", "and", "or", "not",
            "null", "order", "by", "group", "having", "join", "on", "as", "in", "is", "like", "between", "distinct",
            "union", "all", "commit", "rollback", "begin", "end", "create", "table", "drop", "alter", "declare"
        };

        public static string ClientsFolder
        {
            get
            {
                return Environment.GetEnvironmentVariable("SQLDBMON_CLIENTS") ?? Path.Combine(Path.GetTempPath(), "sqldbmon-clients");
            }
        }

        internal static void Log(string text)
        {
            lock (m_Connections)
            {
                File.AppendAllText(Path.Combine(AppDataDir.AppDataFolder(), "sqldbmon.log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, text, Environment.NewLine));
            }
        }

        private static int Fail(win32_errdesc_t* error, string message)
        {
            Log(message);
            error->code = 1;
            Copy(message, error->message, 256);
            return 0;
        }

        private static void Copy(string text, char* target, int size)
        {
            int length = Math.Min(text.Length, size - 1);
            for (int i = 0; i < length; i++)
            {
                target[i] = text[i];
            }
            target[length] = '\0';
        }

        // The message a second instance posts to bring the first to the front.
        public static uint WM_BRING_TO_FRONT() => 0xC0DB;

        // The licence/edition check: the stand-in always refuses.
        public static int IsXpertEnabled() => 0;

        /// <summary>
        /// The installation is intact when the program's configuration file, which maps the native
        /// half's entry points, is beside it.
        /// </summary>
        public static int check_installation_integrity(win32_errdesc_t* error)
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sqldbmon.exe.config");
            return File.Exists(config) ? 1 : Fail(error, "The installation is damaged: " + config + " is missing.");
        }

        /// <summary>
        /// The pid of another running instance, or 0 after recording this one as running.
        /// </summary>
        public static uint check_dual_running(win32_errdesc_t* error)
        {
            string pidFile = Path.Combine(AppDataDir.AppDataFolder(), "sqldbmon.pid");
            uint pid;
            int self = Process.GetCurrentProcess().Id;
            if (File.Exists(pidFile) && uint.TryParse(File.ReadAllText(pidFile).Trim(), out pid) && pid != self
                && File.Exists("/proc/" + pid + "/cmdline") && File.ReadAllText("/proc/" + pid + "/cmdline").Contains("sqldbmon"))
            {
                return pid;
            }
            File.WriteAllText(pidFile, self.ToString());
            return 0;
        }

        public static void smipc_initialize()
        {
            Directory.CreateDirectory(ClientsFolder);
        }

        public static void smipc_finalize()
        {
            lock (m_Connections)
            {
                foreach (TcpClient connection in m_Connections.Values)
                {
                    connection.Close();
                }
                m_Connections.Clear();
            }
        }

        public static void smipc_close_connection(uint pid)
        {
            lock (m_Connections)
            {
                TcpClient connection;
                if (m_Connections.TryGetValue(pid, out connection))
                {
                    connection.Close();
                    m_Connections.Remove(pid);
                }
            }
        }

        public static int smipc_exists(uint pid)
        {
            lock (m_Connections)
            {
                return m_Connections.ContainsKey(pid) ? 1 : 0;
            }
        }

        /// <summary>
        /// The registration of a database client: its kind ("client" or "server") and port.
        /// </summary>
        private static string[] Registration(uint pid)
        {
            string file = Path.Combine(ClientsFolder, pid.ToString());
            return File.Exists(file) ? File.ReadAllText(file).Trim().Split(' ') : null;
        }

        private static string ReadProc(int pid, string name)
        {
            try
            {
                return File.ReadAllText("/proc/" + pid + "/" + name);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        private static string ExePath(int pid)
        {
            byte[] buffer = new byte[4096];
            int length = readlink("/proc/" + pid + "/exe", buffer, buffer.Length);
            return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : string.Empty;
        }

        /// <summary>
        /// User names by uid, read from /etc/passwd once a scan.
        /// </summary>
        private static Dictionary<string, string> UserNames()
        {
            Dictionary<string, string> names = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines("/etc/passwd"))
            {
                string[] fields = line.Split(':');
                if (fields.Length > 2 && !names.ContainsKey(fields[2]))
                {
                    names[fields[2]] = fields[0];
                }
            }
            return names;
        }

        private static string UserName(string status, Dictionary<string, string> names)
        {
            Match uid = Regex.Match(status, @"^Uid:\s+(\d+)", RegexOptions.Multiline);
            if (!uid.Success)
            {
                return string.Empty;
            }
            string name;
            return names.TryGetValue(uid.Groups[1].Value, out name) ? name : uid.Groups[1].Value;
        }

        private static bool Is64Bit(string exePath)
        {
            try
            {
                using (FileStream exe = File.OpenRead(exePath))
                {
                    byte[] header = new byte[5];
                    return exe.Read(header, 0, 5) == 5 && header[0] == 0x7f && header[4] == 2;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the list from /proc: every process with showAll set, else only the database
        /// clients that made themselves known.
        /// </summary>
        public static int pcbs_scan_for_processes(sm_procentry_t* list, uint capacity, int showAll, uint* count, win32_errdesc_t* error)
        {
            uint found = 0;
            List<int> pids = new List<int>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (int.TryParse(Path.GetFileName(dir), out pid))
                {
                    pids.Add(pid);
                }
            }
            pids.Sort();
            Dictionary<string, string> names = UserNames();
            foreach (int pid in pids)
            {
                string[] registration = Registration((uint)pid);
                if ((showAll == 0 && registration == null) || found >= capacity)
                {
                    continue;
                }
                string status = ReadProc(pid, "status");
                if (status.Length == 0)
                {
                    continue;
                }
                sm_procentry_t* entry = list + found;
                byte* bytes = (byte*)entry;
                for (int i = 0; i < sizeof(sm_procentry_t); i++)
                {
                    bytes[i] = 0;
                }
                string path = ExePath(pid);
                entry->pid = (uint)pid;
                entry->active = 1;
                entry->is_64bit = Is64Bit(path) ? 1 : 0;
                entry->client_type = registration != null && registration[0] == "server" ? sm_clienttype_e.clt_server : sm_clienttype_e.clt_client;
                if (entry->client_type == sm_clienttype_e.clt_server)
                {
                    // One port record that marks an Oracle server.
                    *(int*)entry->ports = 256;
                    entry->port_count = 1;
                }
                entry->monitoring = smipc_exists((uint)pid);
                Copy(ReadProc(pid, "comm").Trim(), entry->binary, 64);
                Copy(UserName(status, names), entry->owner, 64);
                Copy(path, entry->path, 260);
                // The command-line arguments only, without the program itself.
                string[] arguments = ReadProc(pid, "cmdline").TrimEnd('\0').Split('\0');
                Copy(string.Join(" ", arguments, 1, arguments.Length - 1), entry->cmdline, 390);
                found++;
            }
            *count = found;
            m_List = list;
            m_ListCount = found;
            return 1;
        }

        /// <summary>
        /// Instruments a database client: connects to it and reads its events on a thread of its
        /// own until the connection closes.
        /// </summary>
        public static int pcbs_start_monitoring(sm_procentry_t* entry, log_level_e level, int server, win32_errdesc_t* error)
        {
            uint pid = entry->pid;
            string[] registration = Registration(pid);
            if (registration == null)
            {
                return Fail(error, string.Format("Process {0} is not a database client.", pid));
            }
            TcpClient connection = new TcpClient();
            try
            {
                connection.Connect("127.0.0.1", int.Parse(registration[1]));
            }
            catch (SocketException e)
            {
                return Fail(error, string.Format("Cannot connect to process {0}: {1}", pid, e.Message));
            }
            lock (m_Connections)
            {
                m_Connections[pid] = connection;
            }
            // The saved preferences reach the capture when monitoring starts.
            CaptureOptions options = new CaptureOptions();
            Thread reader = new Thread(() => ReadEvents(pid, connection, options));
            reader.IsBackground = true;
            reader.Start();
            entry->monitoring = 1;
            Log(string.Format("Monitoring process {0} at level {1}.", pid, level));
            return 1;
        }

        public static int pcbs_stop_monitoring(sm_procentry_t* entry, win32_errdesc_t* error)
        {
            smipc_close_connection(entry->pid);
            entry->monitoring = 0;
            Log(string.Format("Stopped monitoring process {0}.", entry->pid));
            return 1;
        }

        public static int pcbs_deinstrument(sm_procentry_t* entry, win32_errdesc_t* error)
        {
            return pcbs_stop_monitoring(entry, error);
        }

        /// <summary>
        /// Starts the program, waits for it to make itself known as a database client and
        /// monitors it.
        /// </summary>
        public static int pcbs_launch_process(char* exeName, char* arguments, uint* pid, log_level_e level, win32_errdesc_t* error)
        {
            Process process;
            try
            {
                process = Process.Start(new ProcessStartInfo(new string(exeName), new string(arguments)) { UseShellExecute = false });
            }
            catch (Exception e)
            {
                return Fail(error, e.Message);
            }
            *pid = (uint)process.Id;
            sm_procentry_t entry = new sm_procentry_t();
            entry.pid = *pid;
            for (int attempt = 0; attempt < 100 && Registration(*pid) == null && !process.HasExited; attempt++)
            {
                Thread.Sleep(100);
            }
            return pcbs_start_monitoring(&entry, level, 0, error);
        }

        private static void ReadEvents(uint pid, TcpClient connection, CaptureOptions options)
        {
            try
            {
                StreamReader reader = new StreamReader(connection.GetStream(), Encoding.UTF8);
                List<string[]> events = new List<string[]>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Dispatch(pid, line.Split('\t'), events, options);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
            Log(string.Format("Connection to process {0} closed.", pid));
            for (int attempt = 0; attempt < 20 && IsAlive(pid); attempt++)
            {
                Thread.Sleep(100);
            }
            if (!IsAlive(pid))
            {
                lock (m_Connections)
                {
                    for (uint i = 0; i < m_ListCount; i++)
                    {
                        if (m_List[i].pid == pid)
                        {
                            m_List[i].active = 0;
                        }
                    }
                    m_Connections.Remove(pid);
                }
            }
        }

        /// <summary>
        /// Collects an event's lines from start to end and reports what the preferences keep of
        /// it; session logins and logouts are reported at once.
        /// </summary>
        private static void Dispatch(uint pid, string[] fields, List<string[]> events, CaptureOptions options)
        {
            int session = int.Parse(fields[1]);
            switch (fields[0])
            {
                case "start":
                    events.Clear();
                    break;
                case "end":
                    List<KeyValuePair<string, int>> tokens = options.Render(events);
                    if (tokens.Count > 0)
                    {
                        global::Module1.report_event_start(pid, session);
                        foreach (KeyValuePair<string, int> token in tokens)
                        {
                            global::Module1.report_event_data(pid, token.Key, token.Value, HasUnicode(token.Key) ? 1 : 0, session);
                        }
                        global::Module1.report_event_end(pid, session);
                        options.Spool(pid, tokens);
                    }
                    break;
                case "login":
                    exch_server_login_t* login = (exch_server_login_t*)Marshal.AllocHGlobal(sizeof(exch_server_login_t));
                    login->session_id = session;
                    login->sid = int.Parse(fields[2]);
                    login->serial = int.Parse(fields[3]);
                    Copy(fields[4], login->user_name, 64);
                    Copy(fields[5], login->machine, 64);
                    Copy(fields[6], login->application, 64);
                    Copy(fields[7], login->program, 64);
                    Copy(fields[8], login->os_user, 64);
                    login->login_time = long.Parse(fields[9]);
                    login->successful = int.Parse(fields[10]);
                    global::Module1.report_event_session_start(pid, login);
                    break;
                case "logout":
                    exch_logout_t* logout = (exch_logout_t*)Marshal.AllocHGlobal(sizeof(exch_logout_t));
                    logout->session_id = session;
                    logout->logout_time = long.Parse(fields[2]);
                    global::Module1.report_event_session_end(pid, logout);
                    break;
                default:
                    events.Add(fields);
                    break;
            }
        }

        private static bool IsAlive(uint pid)
        {
            return Regex.IsMatch(ReadProc((int)pid, "status"), @"^State:\s+[^ZX]", RegexOptions.Multiline);
        }

        private static bool HasUnicode(string text)
        {
            foreach (char c in text)
            {
                if (c > 127)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits statement text into keywords (0), string literals (1) and the rest (2).
        /// </summary>
        internal static List<KeyValuePair<string, int>> Tokens(string statement)
        {
            List<KeyValuePair<string, int>> tokens = new List<KeyValuePair<string, int>>();
            foreach (Match match in Regex.Matches(statement, @"'(?:[^']|'')*'?|[A-Za-z_][A-Za-z0-9_$#]*|[^'A-Za-z_]+"))
            {
                int type = match.Value.StartsWith("'") ? 1 : m_Keywords.Contains(match.Value) ? 0 : 2;
                if (type == 2 && tokens.Count > 0 && tokens[tokens.Count - 1].Value == 2)
                {
                    tokens[tokens.Count - 1] = new KeyValuePair<string, int>(tokens[tokens.Count - 1].Key + match.Value, 2);
                }
                else
                {
                    tokens.Add(new KeyValuePair<string, int>(match.Value, type));
                }
            }
            return tokens;
        }

        /// <summary>
        /// Writes a monitored process's /proc status and memory maps to a dump file in the
        /// application data folder.
        /// </summary>
        public static int pcbs_dump_core(sm_procentry_t* entry, win32_errdesc_t* error)
        {
            int pid = (int)entry->pid;
            string dump = Path.Combine(AppDataDir.AppDataFolder(), string.Format("support_{0}_{1}.dmp", new string(entry->binary), pid));
            string status = ReadProc(pid, "status");
            if (status.Length == 0)
            {
                return Fail(error, string.Format("Process {0} is not running.", pid));
            }
            File.WriteAllText(dump, status + Environment.NewLine + ReadProc(pid, "maps"));
            return 1;
        }

        /// <summary>
        /// Writes the process list, one tab-separated line an entry: pid, name, owner, path,
        /// command line, monitoring.
        /// </summary>
        public static int save_process_list(char* fileName, sm_procentry_t* list, uint count, win32_errdesc_t* error)
        {
            StringBuilder text = new StringBuilder("pid\tname\towner\tpath\tcommand line\tmonitoring" + Environment.NewLine);
            for (uint i = 0; i < count; i++)
            {
                sm_procentry_t* entry = list + i;
                text.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}{6}", entry->pid, new string(entry->binary), new string(entry->owner),
                    new string(entry->path), new string(entry->cmdline), entry->monitoring != 0 ? "yes" : "no", Environment.NewLine);
            }
            try
            {
                File.WriteAllText(new string(fileName), text.ToString());
            }
            catch (IOException e)
            {
                return Fail(error, e.Message);
            }
            return 1;
        }

        // The usage-data natives: logged, nothing is sent.
        public static bool IsInternetAvailable() => false;

        public static void OptInReactive(bool optIn) => Log("Usage data opt-in: " + optIn);

        public static void StartReactive() => Log("Usage data collection started.");

        public static void StopReactive() => Log("Usage data collection stopped.");
    }
}
