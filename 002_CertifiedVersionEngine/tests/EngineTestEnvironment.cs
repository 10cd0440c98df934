/*
 * Prepares, in a new temporary folder, what the engine needs on a non-Windows machine: signed
 * policy cabs made by make-policy.sh, a trusted-roots file, a registry file and a user files
 * folder. Settings names those files under the Stubs keys, and Services or Controller pass them to
 * Program.AddEngineServices, so tests use the engine's own wiring. Run executes a program to
 * completion, while StartServer starts one and waits for its port. Dispose kills the started
 * servers and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CertifiedVersionEngine.Configuration;
using CertifiedVersionEngine.Controllers;
using CertifiedVersionEngine.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace CertifiedVersionEngine.Tests
{
    /// <summary>
    /// A folder of test policy cabs, signers, registry and settings files, and the engine's services
    /// wired by Program as it wires them itself.
    /// </summary>
    public sealed class EngineTestEnvironment : IDisposable
    {
        /// <summary>
        /// Every InitializeData built here uses these as its product id and version.
        /// </summary>
        public const string ProductId = "6f1e3b0a-1c2d-4e5f-8a9b-0c1d2e3f4a5b";
        public const string ProductVersion = "1.2.3";

        /// <summary>
        /// Each environment gets a unique temporary folder, created when the property is
        /// initialised.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("cve-tests-").FullName;
        public string TrustedRootsFile => Path.Combine(Folder, "trusted-roots.pem");
        public string RegistryFile => Path.Combine(Folder, "registry.txt");
        public string CredentialsFile => Path.Combine(Folder, "credentials.txt");
        public string UserFilesPath { get; }
        /// <summary>
        /// Only processes from StartServer are tracked, so that Dispose can stop them.
        /// </summary>
        private readonly List<System.Diagnostics.Process> _processes = new List<System.Diagnostics.Process>();

        public EngineTestEnvironment()
        {
            UserFilesPath = Directory.CreateDirectory(Path.Combine(Folder, "user")).FullName;
            // Both signers' roots are trusted; only the vendor's subject makes a cab Verified.
            MakeCab(ExamplePolicy(), "first.cab");
            MakeCab(ExamplePolicy(), "other-first.cab", "Other Org Ltd.");
            File.WriteAllText(TrustedRootsFile, File.ReadAllText(Path.Combine(Folder, "vendor", "cert.pem")) +
                                                File.ReadAllText(Path.Combine(Folder, "other", "cert.pem")));
            // These are the default registry values the example policy is checked against, unless
            // a test rewrites the file.
            WriteRegistry("10.0", 10, 0, "19045", "Client");
        }

        /// <summary>
        /// The file is read again on each call, so callers get a tree they can change freely.
        /// </summary>
        public static JObject ExamplePolicy() => JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "policy.json")));

        public string MakeCab(JObject policy, string name, string organisation = "Example Vendor Ltd.") =>
            MakeCab(policy.ToString(), name, organisation);

        public string MakeCab(string policyJson, string name, string organisation = "Example Vendor Ltd.")
        {
            var jsonFile = Path.Combine(Folder, name + ".json");
            File.WriteAllText(jsonFile, policyJson);
            var cab = Path.Combine(Folder, name);
            // Only the default organisation uses the "vendor" folder; any other name shares the
            // one "other" folder.
            var signer = Path.Combine(Folder, organisation == "Example Vendor Ltd." ? "vendor" : "other");
            // The script gets the JSON file, the cab path, the signer folder and the organisation.
            // A non-zero exit makes Run throw.
            Run("sh", Path.Combine(AppContext.BaseDirectory, "make-policy.sh"), jsonFile, cab, signer, organisation);
            return cab;
        }

        public void WriteRegistry(string currentVersion, int major, int minor, string build, string installationType)
        {
            // Writes a registry export for the CurrentVersion key. Major and minor are written as
            // eight hex digits, so 10 becomes dword:0000000a.
            File.WriteAllLines(RegistryFile, new[]
            {
                @"[HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion]",
                $"\"CurrentMajorVersionNumber\"=dword:{major:x8}",
                $"\"CurrentMinorVersionNumber\"=dword:{minor:x8}",
                "\"UBR\"=dword:00000cb2",
                $"\"CurrentBuildNumber\"=\"{build}\"",
                $"\"CurrentVersion\"=\"{currentVersion}\"",
                $"\"InstallationType\"=\"{installationType}\"",
                "\"ReleaseId\"=\"2009\""
            });
        }

        /// <summary>
        /// SessionId is a new GUID in 32-digit form on each call, so each InitializeData names its
        /// own session.
        /// </summary>
        public InitializeData InitializeData(string defaultPolicyPath, bool internetAccessRestricted = true) => new InitializeData
        {
            ProductId = ProductId,
            ProductVersion = ProductVersion,
            DefaultPolicyPath = defaultPolicyPath,
            InternetAccessRestricted = internetAccessRestricted,
            SessionId = Guid.NewGuid().ToString("N"),
            UserFilesPath = UserFilesPath
        };

        /// <summary>
        /// The API base points at port 9 unless a test starts its own server and passes that port.
        /// </summary>
        public Dictionary<string, string> Settings(int serverPort = 9) => new Dictionary<string, string>
        {
            ["ProductPolicyClient:ApiBase"] = $"http://127.0.0.1:{serverPort}",
            ["ProductPolicyClient:Query"] = "{0}/{1}/policy.cab",
            ["ApiPolicy:RetryCount"] = "0",
            ["Stubs:RegistryFile"] = RegistryFile,
            ["Stubs:CredentialsFile"] = CredentialsFile,
            ["Stubs:TrustedRootsFile"] = TrustedRootsFile
        };

        public ServiceProvider Services(InitializeData initializeData, Dictionary<string, string> settings = null)
        {
            var services = new ServiceCollection();
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings ?? Settings()).Build();
            // An empty WebServerConfiguration is enough here because no web host is built.
            Program.AddEngineServices(services, configuration, initializeData, new WebServerConfiguration());
            return services.BuildServiceProvider();
        }

        /// <summary>
        /// Loads the policies the way the engine does at start and returns the controller.
        /// </summary>
        public ComplianceController Controller(InitializeData initializeData, Dictionary<string, string> settings = null)
        {
            var provider = Services(initializeData, settings);
            provider.GetRequiredService<PolicyHandler.IProductPolicyClient>().LoadPolicies(initializeData.InternetAccessRestricted,
                initializeData.DefaultPolicyPath, initializeData.UserFilesPath, initializeData.ProductId, initializeData.ProductVersion);
            // ActivatorUtilities builds the controller from the provider's services even though
            // the controller itself is not registered there.
            return ActivatorUtilities.CreateInstance<ComplianceController>(provider);
        }

        public static int FreePort()
        {
            // Port 0 makes the operating system pick a free port, which is read back before the
            // listener is released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts a program that listens on the port and waits until it accepts connections.
        /// </summary>
        public System.Diagnostics.Process StartServer(int port, string fileName, params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(fileName) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }
            var process = System.Diagnostics.Process.Start(startInfo);
            // Asynchronous reads keep both redirected pipes drained, so the server does not stall
            // on a full buffer.
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            _processes.Add(process);
            // The method tries to connect up to 100 times, 100 ms apart, giving the server about
            // ten seconds to listen before it throws.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port);
                    return process;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException($"{fileName} did not listen on {port}.");
        }

        public System.Diagnostics.Process StartPolicyServer(string folder, int port) =>
            StartServer(port, "python3", "-m", "http.server", port.ToString(), "--bind", "127.0.0.1", "--directory", folder);

        public static string Run(string fileName, params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(fileName) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }
            using var process = System.Diagnostics.Process.Start(startInfo);
            // Standard error is read asynchronously while standard output is read to the end, so
            // neither pipe fills up and blocks the child.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                // Both output and error go into the message, so a failing script shows its own
                // report.
                throw new InvalidOperationException($"{fileName} failed: {output}{error.Result}");
            }
            return output;
        }

        public void Dispose()
        {
            foreach (var process in _processes)
            {
                if (!process.HasExited)
                {
                    // Kill(true) also ends the process's children. Waiting for the exit lets the
                    // processes finish before the folder is deleted.
                    process.Kill(true);
                    process.WaitForExit();
                }
            }
            Directory.Delete(Folder, true);
        }
    }
}
