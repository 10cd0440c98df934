/*
 * HTTP handler whose proxy comes from IProxySettingsManager; a null proxy leaves the handler's
 * default proxy setting untouched.
 */
using System.Net.Http;

namespace CertifiedVersionEngine.APIClient
{
    public class ApiClientHttpHandler : HttpClientHandler
    {
        public ApiClientHttpHandler(IProxySettingsManager proxySettingsManager)
        { 
            var proxy = proxySettingsManager.GetProxy();
            if (proxy != null)
            {
                Proxy = proxy;
            }
        }
    }
}
