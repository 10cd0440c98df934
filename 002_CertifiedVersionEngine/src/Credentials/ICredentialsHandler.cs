/*
 * Looks up stored proxy credentials by target name, or returns null when none exist.
 */
namespace CertifiedVersionEngine.Credentials
{
    public interface ICredentialsHandler
    {
        ProxyCredentials GetCredentials(string target);
    }
}
