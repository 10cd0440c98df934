/*
 * Credential data read from the store; ProxySettingsManager uses CredentialBlob as the proxy
 * password.
 */
namespace CertifiedVersionEngine.Credentials
{
    public class ProxyCredentials
    {
        public string TargetName { get; set; }
        public string UserName { get; set; }
        public string CredentialBlob { get; set; }
    }
}
