// Stand-in for the calling product, the engine's host. It does the product's part and no more:
// holds the session mutex, writes the InitializeData file, starts the engine with it, waits for
// the engine's runtime config file, calls one endpoint over HTTPS accepting only the certificate
// the file names, prints the answer, then releases the mutex and waits for the engine to exit.
//
//   CallingProduct <endpoint> [InitializeData JSON file]
//
// The JSON file gives the product's InitializeData; SessionId and UserFilesPath are filled in
// when it leaves them out. The engine's settings (appsettings.json) can be overridden through
// environment variables such as ProductPolicyClient__ApiBase, which the engine inherits.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using CertifiedVersionEngine.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CallingProduct
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var initializeData = args.Length > 1
                ? JsonConvert.DeserializeObject<InitializeData>(File.ReadAllText(args[1]))
                : new InitializeData();
            initializeData.SessionId ??= Guid.NewGuid().ToString("N");
            initializeData.UserFilesPath ??= Path.Combine(Path.GetTempPath(), "calling-product-" + initializeData.SessionId);
            Directory.CreateDirectory(initializeData.UserFilesPath);

            using var sessionMutex = new Mutex(true, initializeData.SessionId);
            var initializeDataPath = Path.Combine(initializeData.UserFilesPath, "initialize-data.json");
            File.WriteAllText(initializeDataPath, JsonConvert.SerializeObject(initializeData));

            var engineStartInfo = new ProcessStartInfo("dotnet") { UseShellExecute = false };
            engineStartInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CertifiedVersionEngine.dll"));
            engineStartInfo.ArgumentList.Add(initializeDataPath);
            using var engine = Process.Start(engineStartInfo);

            var configFilePath = Path.Combine(initializeData.UserFilesPath, $"cve-{initializeData.SessionId}.config");
            var waited = Stopwatch.StartNew();
            while (!File.Exists(configFilePath) && !engine.HasExited && waited.Elapsed < TimeSpan.FromMinutes(2))
            {
                Thread.Sleep(200);
            }

            var exitCode = 1;
            if (File.Exists(configFilePath))
            {
                Thread.Sleep(200);
                var runtimeConfig = JObject.Parse(File.ReadAllText(configFilePath));
                Console.WriteLine($"runtime config: {runtimeConfig.ToString(Formatting.None)}");
                var thumbprint = (string)runtimeConfig["certificateThumbprint"];
                using var handler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                        string.Equals(certificate?.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)
                };
                using var client = new HttpClient(handler);
                HttpResponseMessage response = null;
                // The engine writes the file as it starts, so its web server may not listen yet.
                while (response == null)
                {
                    try
                    {
                        response = client.GetAsync($"https://localhost:{runtimeConfig["webServerPort"]}{args[0]}").Result;
                    }
                    catch (AggregateException e) when (e.InnerException is HttpRequestException && !engine.HasExited && waited.Elapsed < TimeSpan.FromMinutes(2))
                    {
                        Thread.Sleep(200);
                    }
                }
                Console.WriteLine($"status: {(int)response.StatusCode}");
                Console.WriteLine(response.Content.ReadAsStringAsync().Result);
                exitCode = response.IsSuccessStatusCode ? 0 : 2;
            }
            else
            {
                Console.WriteLine("The engine wrote no runtime config file.");
            }

            sessionMutex.ReleaseMutex();
            if (!engine.WaitForExit(60000))
            {
                engine.Kill();
            }
            Console.WriteLine($"engine exit code: {engine.ExitCode}; config file left: {File.Exists(configFilePath)}");
            return exitCode;
        }
    }
}
