/*
 * Builds the optional web proxy for outgoing HTTP from ProxyConfig and credentials from the
 * credential store. GetProxy validates the config first, then looks up credentials, then builds
 * the WebProxy. Any failure along the way is logged at debug level and returns null, which
 * ApiClientHttpHandler treats as no proxy to set. A valid config has either Url alone or all of
 * Protocol, Host and Port, and the scheme must be http.
 */
using CertifiedVersionEngine.Credentials;
using CertifiedVersionEngine.Models;
using Serilog;
using System;
using System.Net;

namespace CertifiedVersionEngine.APIClient
{
    public class ProxySettingsManager : IProxySettingsManager
    {
        private readonly ProxyConfig _proxyConfig;
        private readonly ICredentialsHandler _credentialsHandler;

        public ProxySettingsManager(ProxyConfig proxyConfig, ICredentialsHandler credentialsHandler)
        {
            _proxyConfig = proxyConfig;
            _credentialsHandler = credentialsHandler;
        }
        public IWebProxy GetProxy()
        {
            // A null, mixed or incomplete config gives null here, before any credential lookup.
            if (!ValidateConfig())
            {
                return null;
            }

            // The credential store lookup key is the Url when set (not empty), otherwise just the
            // host, without the port.
            var target = string.IsNullOrEmpty(_proxyConfig.Url) ? _proxyConfig.Host : _proxyConfig.Url;
            var credentials = _credentialsHandler.GetCredentials(target);
            // A proxy without credentials is not returned at all, so a proxy is only used with
            // authentication.
            if (credentials is null)
            {
                Log.Debug($"Unable to get credentials '{target}' for proxy authentication");
                return null;
            }

            WebProxy proxy = null;
            if (!string.IsNullOrEmpty(_proxyConfig.Url))
            {
                // Same choice as for the lookup key: Url wins when it is set.
                proxy = new WebProxy(_proxyConfig.Url);
            }
            else
            {
                proxy = new WebProxy(new UriBuilder(_proxyConfig.Protocol, _proxyConfig.Host, _proxyConfig.Port).Uri);
            }
            
            Log.Debug($"Using credentials '{credentials.TargetName}' for proxy authentication.");
            // CredentialBlob is passed as the password.
            proxy.Credentials = new NetworkCredential(credentials.UserName, credentials.CredentialBlob);

            return proxy;
        }

        /// <summary>
        /// Returns true only when exactly one of the two forms is given, its URI parses and its
        /// scheme is http.
        /// </summary>
        private bool ValidateConfig()
        {
            Log.Debug("Validating proxy configuration.");
            if (_proxyConfig is null)
            {
                Log.Debug("Proxy configuration is null.");
                return false;
            }

            if (!string.IsNullOrEmpty(_proxyConfig.Url))
            {
                // Url combined with any of the other three parts, even just a non-zero Port, is
                // rejected.
                if (!string.IsNullOrEmpty(_proxyConfig.Host) ||
                    !string.IsNullOrEmpty(_proxyConfig.Protocol) ||
                    _proxyConfig.Port != 0)
                {
                    LogProxyConfig();
                    Log.Debug("Invalid proxy configuration. Either 'Url', or combination of 'Protocol', 'Host' and 'Port' need to be specified.");
                    return false;
                }

                if (!TryBuildUri(_proxyConfig.Url))
                {
                    return false;
                }
            }
            else
            {
                // Port 0 counts as unset, so all three parts must be present.
                if (string.IsNullOrEmpty(_proxyConfig.Host) ||
                    string.IsNullOrEmpty(_proxyConfig.Protocol) ||
                    _proxyConfig.Port == 0)
                {
                    LogProxyConfig();
                    Log.Debug("Invalid proxy configuration. Either 'Url', or combination of 'Protocol', 'Host' and 'Port' need to be specified.");
                    return false;
                }

                if (!TryBuildUri(_proxyConfig.Protocol, _proxyConfig.Host, _proxyConfig.Port))
                {
                    return false;
                }
            }

            Log.Debug("Proxy configuration is valid.");
            return true;
        }

        private void LogProxyConfig()
        {
            Log.Debug("Loaded proxy configuration");
            Log.Debug($"Url: '{_proxyConfig.Url}'");
            Log.Debug("Protocol: '{0}', Host: '{1}', Port: {2}", _proxyConfig.Protocol, _proxyConfig.Host, _proxyConfig.Port);
        }

        /// <summary>
        /// new Uri throws UriFormatException, which is a FormatException, for text that is not an
        /// absolute URI.
        /// </summary>
        private bool TryBuildUri(string uri)
        {
            Uri result;
            try
            {
                result = new Uri(uri);
            }
            catch (FormatException e)
            {
                LogProxyConfig();
                Log.Debug(e.Message);
                return false;
            }

            if (result.Scheme != "http")
            {
                Log.Debug("Only the 'http' scheme is allowed for proxies.");
                return false;
            }

            return true;
        }

        private bool TryBuildUri(string scheme, string host, int port)
        {
            try
            {
                // Built only to validate; UriBuilder throws ArgumentOutOfRangeException for a port
                // outside -1 to 65535, for example 70000.
                new UriBuilder(scheme, host, port);
            }
            catch (ArgumentOutOfRangeException)
            {
                LogProxyConfig();
                Log.Debug($"Invalid port number: {_proxyConfig.Port}");
                return false;
            }

            // Unlike the Url form, Protocol is compared exactly as written, so 'HTTP' is rejected.
            if (_proxyConfig.Protocol != "http")
            {
                Log.Debug("Only the 'http' scheme is allowed for proxies.");
                return false;
            }

            return true;
        }
    }
}
