// Stand-in for the Windows credential manager: credentials come from a text file the user writes,
// one per line as target, user name and password separated by tabs.
using System.IO;
using CertifiedVersionEngine.Credentials;

namespace CertifiedVersionEngine.Stubs
{
    public class FileCredentialsHandler : ICredentialsHandler
    {
        private readonly string _credentialsFilePath;

        public FileCredentialsHandler(string credentialsFilePath)
        {
            _credentialsFilePath = credentialsFilePath;
        }

        public ProxyCredentials GetCredentials(string target)
        {
            if (string.IsNullOrEmpty(_credentialsFilePath) || !File.Exists(_credentialsFilePath))
            {
                return null;
            }

            foreach (var line in File.ReadAllLines(_credentialsFilePath))
            {
                var fields = line.Split('\t');
                if (fields.Length == 3 && fields[0] == target)
                {
                    return new ProxyCredentials
                    {
                        TargetName = fields[0],
                        UserName = fields[1],
                        CredentialBlob = fields[2]
                    };
                }
            }

            return null;
        }
    }
}
