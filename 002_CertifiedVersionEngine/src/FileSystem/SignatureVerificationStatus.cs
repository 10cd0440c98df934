/*
 * Outcome of a signature check; FileSystemClient never assigns Unknown, which is the enum's
 * default value.
 */
namespace CertifiedVersionEngine.FileSystem
{
    public enum SignatureVerificationStatus
    {
        Unknown,
        Verified,
        NotSigned,
        Untrusted
    }
}
