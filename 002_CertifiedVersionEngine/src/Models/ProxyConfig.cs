/*
 * Proxy settings: a full URL, or its protocol, host and port.
 */
namespace CertifiedVersionEngine.Models
{
    public class ProxyConfig
    {
        public string Url { get; set; }
        public string Protocol { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
