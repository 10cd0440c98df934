/*
 * Reads proxy credentials from the Windows Credential Manager and copies them into a
 * ProxyCredentials, or returns null when the target has no entry of either type.
 */
using AdysTech.CredentialManager;

namespace CertifiedVersionEngine.Credentials
{
    public class WindowsCredentialsHandler : ICredentialsHandler
    {
        public ProxyCredentials GetCredentials(string target)
        {
            // A Generic credential wins; the Windows-type lookup runs only when no Generic entry
            // exists for the target.
            var credential = CredentialManager.GetICredential(target, CredentialType.Generic) ??
                             CredentialManager.GetICredential(target, CredentialType.Windows);

            if (credential != null)
            {
                return new ProxyCredentials
                {
                    TargetName = credential.TargetName,
                    UserName = credential.UserName,
                    CredentialBlob = credential.CredentialBlob
                };
            }

            return null;
        }
    }
}
