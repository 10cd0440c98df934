/*
 * Supplies the proxy for outgoing HTTP, or null for none.
 */
using System.Net;

namespace CertifiedVersionEngine.APIClient
{
    public interface IProxySettingsManager
    {
        IWebProxy GetProxy();
    }
}
