// Stand-in for a database client that the monitor (003) instruments, or with --server for an
// Oracle database server with sessions. It makes itself known in the clients folder
// (SQLDBMON_CLIENTS, default <temp>/sqldbmon-clients) as "client <port>" or "server <port>",
// waits on that loopback port for the monitor, and sends it each statement of its input (a file,
// or standard input) while it is monitored, one event a line as stubs/sqldbmon/NativeHost reads
// them. A line is one statement; lines starting with "-- " are directives:
//   -- login <session> <user> [failed]   a session logs on (server)
//   -- session <session>                 later statements go to this session
//   -- logout <session>                  the session logs off
//   -- sleep <milliseconds>              waits before the next line
//   -- bind <name> <value>               a bind of the next statement
//   -- elapsed <milliseconds>            the next statement's execution time
//   -- error <text>                      a runtime error
//   -- commit | -- rollback              the transaction ends
//   -- logon <user> [failed]             a logon attempt
//   -- exit                              the client ends
//
//   DbClient [--name NAME] [--server] [file]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DbClient
{
    public static class Program
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int prctl(int option, string name, IntPtr arg3, IntPtr arg4, IntPtr arg5);

        private static TcpListener listener;
        private static TcpClient connection;
        private static StreamWriter monitor;

        public static int Main(string[] args)
        {
            var arguments = new List<string>(args);
            var name = "dbclient";
            var server = arguments.Remove("--server");
            var nameAt = arguments.IndexOf("--name");
            if (nameAt >= 0)
            {
                name = arguments[nameAt + 1];
                arguments.RemoveRange(nameAt, 2);
            }
            // PR_SET_NAME: the name the process list shows.
            prctl(15, name, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var folder = Environment.GetEnvironmentVariable("SQLDBMON_CLIENTS") ?? Path.Combine(Path.GetTempPath(), "sqldbmon-clients");
            Directory.CreateDirectory(folder);
            var registration = Path.Combine(folder, Environment.ProcessId.ToString());
            // Written aside and renamed, so the monitor never reads a registration before its port.
            File.WriteAllText(registration + ".tmp", $"{(server ? "server" : "client")} {((IPEndPoint)listener.LocalEndpoint).Port}");
            File.Move(registration + ".tmp", registration);

            var input = arguments.Count > 0 ? new StreamReader(arguments[0]) : Console.In;
            var session = 0;
            var details = new List<string>();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var rest = fields.Length > 2 ? line.Substring(line.IndexOf(fields[2], 3, StringComparison.Ordinal)) : "";
                if (!line.StartsWith("-- "))
                {
                    var lines = new List<string> { $"start\t{session}" };
                    lines.AddRange(details.FindAll(detail => detail.StartsWith("bind")));
                    lines.Add($"data\t{session}\t{line}");
                    lines.AddRange(details.FindAll(detail => detail.StartsWith("elapsed")));
                    lines.Add($"end\t{session}");
                    Send(lines.ToArray());
                    details.Clear();
                }
                else if (fields[1] == "bind")
                {
                    details.Add($"bind\t{session}\t{fields[2]}\t{line.Substring(line.IndexOf(fields[3], line.IndexOf(fields[2], StringComparison.Ordinal) + fields[2].Length, StringComparison.Ordinal))}");
                }
                else if (fields[1] == "elapsed")
                {
                    details.Add($"elapsed\t{session}\t{fields[2]}");
                }
                else if (fields[1] == "error")
                {
                    Send($"start\t{session}", $"error\t{session}\t{rest}", $"end\t{session}");
                }
                else if (fields[1] == "commit" || fields[1] == "rollback")
                {
                    Send($"start\t{session}", $"commit\t{session}\t{fields[1].ToUpperInvariant()}", $"end\t{session}");
                }
                else if (fields[1] == "logon")
                {
                    Send($"start\t{session}", $"logon\t{session}\t{fields[2]}\t{(fields.Length > 3 && fields[3] == "failed" ? 0 : 1)}", $"end\t{session}");
                }
                else if (fields[1] == "login")
                {
                    session = int.Parse(fields[2]);
                    var ok = fields.Length > 4 && fields[4] == "failed" ? 0 : 1;
                    Send($"login\t{session}\t{100 + session}\t{1000 + session}\t{fields[3]}\t{Environment.MachineName}\t{name}\t{name}@{Environment.MachineName}\t{Environment.UserName}\t{time}\t{ok}");
                }
                else if (fields[1] == "session")
                {
                    session = int.Parse(fields[2]);
                }
                else if (fields[1] == "logout")
                {
                    Send($"logout\t{fields[2]}\t{time}");
                }
                else if (fields[1] == "sleep")
                {
                    Thread.Sleep(int.Parse(fields[2]));
                }
                else if (fields[1] == "exit")
                {
                    File.Delete(registration);
                    return 0;
                }
            }

            // Stays known to the monitor until it is ended.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Sends the event lines once a monitor is connected; when it has gone, waits for the
        /// next one.
        /// </summary>
        private static void Send(params string[] lines)
        {
            while (true)
            {
                // The monitor sends nothing, so a readable socket means it has closed.
                if (monitor != null && connection.Client.Poll(0, SelectMode.SelectRead))
                {
                    connection.Close();
                    monitor = null;
                }
                if (monitor == null)
                {
                    connection = listener.AcceptTcpClient();
                    monitor = new StreamWriter(connection.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                    // Checked above first: a connection the monitor has already closed is dropped.
                    continue;
                }
                try
                {
                    monitor.Write(string.Join("\n", lines) + "\n");
                    return;
                }
                catch (IOException)
                {
                    connection.Close();
                    monitor = null;
                }
            }
        }
    }
}
