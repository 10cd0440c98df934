/*
 * Checks how ProxySettingsManager turns a ProxyConfig plus a tab-separated credentials file into a
 * WebProxy. Either a URL or a protocol, host and port must be given, but not both; the scheme must
 * be plain http, and credentials must be stored for the proxy. Otherwise GetProxy returns null.
 */
using System;
using System.IO;
using System.Net;
using CertifiedVersionEngine.APIClient;
using CertifiedVersionEngine.Models;
using CertifiedVersionEngine.Stubs;
using Xunit;

namespace CertifiedVersionEngine.Tests
{
    public class ProxySettingsManagerTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file that the constructor fills; xUnit makes one
        /// instance per test, so each test has its own file.
        /// </summary>
        private readonly string _credentialsFile = Path.GetTempFileName();

        public ProxySettingsManagerTests()
        {
            // The entries are keyed by full URL, by bare host and by an https URL. The last one
            // makes the https case fail on its scheme, not on missing credentials.
            File.WriteAllLines(_credentialsFile, new[] { "http://proxy.test:3128\tuser\tsecret", "proxy.test\thostuser\thostsecret", "https://proxy.test\tuser\tsecret" });
        }

        public void Dispose() => File.Delete(_credentialsFile);

        private IWebProxy Proxy(ProxyConfig proxyConfig) =>
            new ProxySettingsManager(proxyConfig, new FileCredentialsHandler(_credentialsFile)).GetProxy();

        [Fact]
        public void UrlOrProtocolHostAndPortButNeverBoth()
        {
            var byUrl = (WebProxy)Proxy(new ProxyConfig { Url = "http://proxy.test:3128" });
            Assert.Equal(new Uri("http://proxy.test:3128"), byUrl.Address);
            Assert.Equal("user", ((NetworkCredential)byUrl.Credentials).UserName);

            // Credentials for host, protocol and port are stored under the host alone.
            var byHost = (WebProxy)Proxy(new ProxyConfig { Protocol = "http", Host = "proxy.test", Port = 8080 });
            Assert.Equal(new Uri("http://proxy.test:8080"), byHost.Address);
            Assert.Equal("hostuser", ((NetworkCredential)byHost.Credentials).UserName);
            // An empty Url counts as absent, so the host form applies.
            var emptyUrl = (WebProxy)Proxy(new ProxyConfig { Url = "", Protocol = "http", Host = "proxy.test", Port = 8080 });
            Assert.Equal(new Uri("http://proxy.test:8080"), emptyUrl.Address);
            Assert.Equal("hostuser", ((NetworkCredential)emptyUrl.Credentials).UserName);

            Assert.Null(Proxy(null));
            Assert.Null(Proxy(new ProxyConfig()));
            Assert.Null(Proxy(new ProxyConfig { Url = "http://proxy.test:3128", Host = "proxy.test" }));
            Assert.Null(Proxy(new ProxyConfig { Url = "http://proxy.test:3128", Port = 3128 }));
            Assert.Null(Proxy(new ProxyConfig { Protocol = "http", Host = "proxy.test" }));
            // 70000 is above the 65535 top of the port range.
            Assert.Null(Proxy(new ProxyConfig { Protocol = "http", Host = "proxy.test", Port = 70000 }));
        }

        [Fact]
        public void OnlyHttpProxiesWithStoredCredentials()
        {
            Assert.Null(Proxy(new ProxyConfig { Url = "https://proxy.test" }));
            // Upper-case HTTP gives null, so the protocol is compared case-sensitively.
            Assert.Null(Proxy(new ProxyConfig { Protocol = "HTTP", Host = "proxy.test", Port = 8080 }));
            Assert.Null(Proxy(new ProxyConfig { Url = "not a url" }));
            Assert.Null(Proxy(new ProxyConfig { Url = "http://unknown.test:3128" }));
        }
    }
}
