using System.Security.Cryptography.X509Certificates;

namespace CertifiedVersionEngine.Configuration
{
    /// <summary>
    /// The loopback port and certificate Kestrel serves HTTPS with; both are written to the runtime
    /// config file for the calling product.
    /// </summary>
    public class WebServerConfiguration
    {
        public int Port { get; set; }
        public X509Certificate2 Certificate { get; set; }
    }
}
