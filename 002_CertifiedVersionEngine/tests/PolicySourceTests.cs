/*
 * Checks which policy sources LoadPolicies ends up with. Each Load builds a fresh service
 * provider, so the only state shared between calls is on disk: the folder the local policy server
 * serves and the cached latest_policy.cab. Serve puts a cab where the server exposes it, and Named
 * stamps a product name on the example policy. Load returns the stored product names in order, so
 * each assertion shows which source won, followed by the pre-installed policy.
 */
using System;
using System.IO;
using System.Linq;
using CertifiedVersionEngine.DataModel.HttpApi;
using CertifiedVersionEngine.Models;
using CertifiedVersionEngine.PolicyHandler;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CertifiedVersionEngine.Tests
{
    /// <summary>
    /// LoadPolicies' sources in priority order (policy server, cached download, pre-installed) and
    /// the cabs it rejects, with python's http.server as the policy server.
    /// </summary>
    public class PolicySourceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, cache and
        /// servers.
        /// </summary>
        private readonly EngineTestEnvironment _environment = new EngineTestEnvironment();
        private readonly string _serverFolder;
        private readonly string _cachedPolicy;

        public PolicySourceTests()
        {
            _serverFolder = Directory.CreateDirectory(Path.Combine(_environment.Folder, "server")).FullName;
            _cachedPolicy = Path.Combine(_environment.UserFilesPath, "latest_policy.cab");
        }

        public void Dispose() => _environment.Dispose();

        private static JObject Named(string productName)
        {
            var policy = EngineTestEnvironment.ExamplePolicy();
            policy["productName"] = productName;
            return policy;
        }

        /// <summary>
        /// Copies the cab to server/ProductId/ProductVersion/policy.cab, overwriting any earlier
        /// one; this is the path the proxy log shows below. It returns the input path, which
        /// callers ignore.
        /// </summary>
        private string Serve(string cab)
        {
            var folder = Directory.CreateDirectory(Path.Combine(_serverFolder, EngineTestEnvironment.ProductId, EngineTestEnvironment.ProductVersion)).FullName;
            File.Copy(cab, Path.Combine(folder, "policy.cab"), true);
            return cab;
        }

        /// <summary>
        /// Every call rebuilds the pre-installed default.cab named PreInstalled and a new provider,
        /// so nothing but files on disk carries over between calls.
        /// </summary>
        private string[] Load(bool internetAccessRestricted, int serverPort, ProxyConfig proxyConfig = null)
        {
            var initializeData = _environment.InitializeData(_environment.MakeCab(Named("PreInstalled"), "default.cab"), internetAccessRestricted);
            initializeData.ProxyConfig = proxyConfig;
            var provider = _environment.Services(initializeData, _environment.Settings(serverPort));
            provider.GetRequiredService<IProductPolicyClient>().LoadPolicies(initializeData.InternetAccessRestricted,
                initializeData.DefaultPolicyPath, initializeData.UserFilesPath, initializeData.ProductId, initializeData.ProductVersion);
            return provider.GetRequiredService<IPolicyDataStore>().GetPolicies().Select(policy => policy.ProductName).ToArray();
        }

        [Fact]
        public void ServerThenCachedThenPreInstalled()
        {
            var port = EngineTestEnvironment.FreePort();
            var server = _environment.StartPolicyServer(_serverFolder, port);
            Serve(_environment.MakeCab(Named("Served"), "served.cab"));

            // With access allowed, the download wins and is cached, and the pre-installed policy
            // comes after it.
            Assert.Equal(new[] { "Served", "PreInstalled" }, Load(false, port));
            Assert.True(File.Exists(_cachedPolicy));

            // Restricted access skips the cache too, even though it now exists.
            Assert.Equal(new[] { "PreInstalled" }, Load(true, port));

            // Once the server has exited, the download fails, so Served can only come from the
            // copy cached by the first load.
            server.Kill();
            server.WaitForExit();
            Assert.Equal(new[] { "Served", "PreInstalled" }, Load(false, port));
        }

        [Fact]
        public void RejectedCabsFallThroughToTheNextSource()
        {
            var port = EngineTestEnvironment.FreePort();
            _environment.StartPolicyServer(_serverFolder, port);
            // Seeds the cache so that a rejected download shows as Cached, not just PreInstalled.
            File.Copy(_environment.MakeCab(Named("Cached"), "cached.cab"), _cachedPolicy);

            var tampered = _environment.MakeCab(Named("Tampered"), "tampered.cab");
            var bytes = File.ReadAllBytes(tampered);
            // Replaces the first 'T' at or after byte 60 of the built cab with 'X', so its bytes
            // differ from what MakeCab produced.
            var at = Array.IndexOf(bytes, (byte)'T', 60);
            bytes[at] = (byte)'X';
            File.WriteAllBytes(tampered, bytes);

            var invalid = Named("Invalid");
            invalid["productId"] = "NOT-A-GUID";
            var malformedProcedures = Named("MalformedProcedures");
            // policyFailProcedures holds JSON as a string. Cutting it short keeps the outer policy
            // valid, so this rejection comes from parsing the embedded string.
            malformedProcedures["operatingSystemPolicy"][0]["Rules"][0]["Actions"]["OnSuccess"]["Context"]["policyFailProcedures"] = "{ \"procedures\": [";

            foreach (var rejected in new[]
                     {
                         _environment.MakeCab(Named("Unsigned"), "unsigned.cab", "-"),
                         _environment.MakeCab(Named("OtherOrganisation"), "other.cab", "Other Org Ltd."),
                         tampered,
                         _environment.MakeCab("{ \"productId\": ", "malformed.cab"),
                         _environment.MakeCab(invalid, "invalid.cab"),
                         _environment.MakeCab(malformedProcedures, "malformed-procedures.cab")
                     })
            {
                // Each cab overwrites the previous one on the server, and each load must skip it
                // and fall back to the cache.
                Serve(rejected);
                Assert.Equal(new[] { "Cached", "PreInstalled" }, Load(false, port));
            }

            File.Delete(_cachedPolicy);
            // Now the cache is gone, the server still holds the last rejected cab and the
            // pre-installed cab is not JSON, so no source is left.
            var initializeData = _environment.InitializeData(_environment.MakeCab("not json", "default.cab"));
            var result = _environment.Controller(initializeData, _environment.Settings(port)).CheckOsCompliance();
            Assert.Equal("No valid policy found.", result.Message);
        }

        [Fact]
        public void DownloadGoesThroughAnAuthenticatingProxy()
        {
            var port = EngineTestEnvironment.FreePort();
            _environment.StartPolicyServer(_serverFolder, port);
            Serve(_environment.MakeCab(Named("Served"), "served.cab"));

            var proxyPort = EngineTestEnvironment.FreePort();
            var proxyLog = Path.Combine(_environment.Folder, "tinyproxy.log");
            var proxyConfig = Path.Combine(_environment.Folder, "tinyproxy.conf");
            File.WriteAllLines(proxyConfig, new[]
            {
                $"Port {proxyPort}", "Listen 127.0.0.1", "Timeout 30", $"LogFile \"{proxyLog}\"", "LogLevel Info",
                "BasicAuth proxyuser proxypass", "Allow 127.0.0.1"
            });
            _environment.StartServer(proxyPort, "tinyproxy", "-d", "-c", proxyConfig);
            var proxyUrl = $"http://127.0.0.1:{proxyPort}";

            // No stored credentials: downloaded without the proxy.
            Assert.Equal(new[] { "Served", "PreInstalled" }, Load(false, port, new ProxyConfig { Url = proxyUrl }));
            // The policy still loads, yet the proxy saw no request for it: a proxy URL with no
            // stored credentials is not used.
            Assert.DoesNotContain("policy.cab", File.ReadAllText(proxyLog));

            // Each credentials line is the proxy URL, user and password, separated by tabs.
            File.WriteAllText(_environment.CredentialsFile, $"{proxyUrl}\tproxyuser\tproxypass\n");
            Assert.Equal(new[] { "Served", "PreInstalled" }, Load(false, port, new ProxyConfig { Url = proxyUrl }));
            // A proxied request carries the absolute URL, so this log line shows the download went
            // through the proxy.
            Assert.Contains($"GET http://127.0.0.1:{port}/{EngineTestEnvironment.ProductId}/{EngineTestEnvironment.ProductVersion}/policy.cab", File.ReadAllText(proxyLog));

            // Wrong stored credentials: the proxy refuses, and the cached download is used.
            File.WriteAllText(_environment.CredentialsFile, $"{proxyUrl}\tproxyuser\twrong\n");
            // With the cache deleted, a lone PreInstalled result shows the refused download was
            // not retried without the proxy.
            File.Delete(_cachedPolicy);
            Assert.Equal(new[] { "PreInstalled" }, Load(false, port, new ProxyConfig { Url = proxyUrl }));
        }
    }
}
