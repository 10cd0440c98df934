/*
 * Carries the outcome of checking a file's signature: a status that starts as Unknown, an optional
 * message, and the certificate chain as strings, which starts empty.
 */
using System.Collections.Generic;

namespace CertifiedVersionEngine.FileSystem
{
    public class SignatureVerificationResult
    {
        public SignatureVerificationResult()
        {
            SignatureVerificationStatus = SignatureVerificationStatus.Unknown;
            CertificateChain = new List<string>();
        }

        public string Message { get; set; }
        public SignatureVerificationStatus SignatureVerificationStatus { get; set; }
        public List<string> CertificateChain { get; set; }
    }
}
