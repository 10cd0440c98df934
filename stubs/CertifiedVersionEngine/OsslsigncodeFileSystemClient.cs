// Stand-in for Authenticode and expand.exe: the cab's signature and chain are checked with
// osslsigncode against a trusted-roots file, and the cab is unpacked with cabextract. The rule is
// FileSystemClient's: Verified only for content that matches its signature and a trusted chain
// whose signer subject holds the vendor organisation. Every other call goes to the real
// FileSystemClient.
using System.Diagnostics;
using System.IO;
using System.Linq;
using CertifiedVersionEngine.FileSystem;
using Serilog;

namespace CertifiedVersionEngine.Stubs
{
    /// <summary>
    /// Runs each tool as a child process, passing the arguments one by one; stderr is read
    /// asynchronously while stdout is read to its end, so neither pipe can fill and block the tool.
    /// The cab's content is cabextract's standard output as one string, and a nonzero exit from
    /// cabextract throws.
    /// </summary>
    public class OsslsigncodeFileSystemClient : IFileSystemClient
    {
        private readonly IFileSystemClient _fileSystemClient;
        private readonly string _trustedRootsFilePath;

        public OsslsigncodeFileSystemClient(IFileSystemClient fileSystemClient, string trustedRootsFilePath)
        {
            _fileSystemClient = fileSystemClient;
            _trustedRootsFilePath = trustedRootsFilePath;
        }

        public bool FileExists(string filePath) => _fileSystemClient.FileExists(filePath);

        public SignatureVerificationResult ValidateFileSignature(string filePath)
        {
            if (!FileExists(filePath))
            {
                throw new FileNotFoundException($"Could not find file '{filePath}'.");
            }

            var result = new SignatureVerificationResult();
            var (exitCode, output, errors) = Run("osslsigncode", "verify", "-CAfile", _trustedRootsFilePath ?? "", "-in", filePath);
            var lines = (output + errors).Split('\n').Select(line => line.Trim()).ToList();
            if (lines.Contains("No signature found"))
            {
                result.SignatureVerificationStatus = SignatureVerificationStatus.NotSigned;
                result.Message = "No signature found.";
            }
            else
            {
                // The signer's subject comes first, then any chain osslsigncode printed.
                result.CertificateChain.AddRange(lines.Where(line => line.StartsWith("Subject: ")).Select(line => line.Substring(9)).Distinct());
                if (exitCode == 0 && result.CertificateChain.Count > 0 && result.CertificateChain[0].Contains("O=Example Vendor Ltd."))
                {
                    result.SignatureVerificationStatus = SignatureVerificationStatus.Verified;
                }
                else
                {
                    result.SignatureVerificationStatus = SignatureVerificationStatus.Untrusted;
                    result.Message = exitCode == 0
                        ? "File not signed by Example Vendor."
                        : string.Join(';', lines.Where(line => line.StartsWith("Error: ") || line.StartsWith("Signature verification: ")));
                }
            }

            Log.Information($"Signature verification for '{filePath}'");
            Log.Information($"status: {result.SignatureVerificationStatus}");
            if (!string.IsNullOrEmpty(result.Message))
            {
                Log.Information($"Message: {result.Message}");
            }

            return result;
        }

        public string LoadFromCabFile(string filePath)
        {
            if (!FileExists(filePath))
            {
                throw new FileNotFoundException($"Could not find file '{filePath}'.");
            }

            var (exitCode, output, _) = Run("cabextract", "-q", "-p", filePath);
            if (exitCode != 0)
            {
                throw new FileNotFoundException($"Could not unpack '{filePath}'.");
            }

            return output;
        }

        public void MoveFile(string sourceFilePath, string targetFilePath) => _fileSystemClient.MoveFile(sourceFilePath, targetFilePath);

        public void SaveConfigFile(string runtimeConfigFilePath, string engineMutexId, int webServerPort, string certificateThumbprint) =>
            _fileSystemClient.SaveConfigFile(runtimeConfigFilePath, engineMutexId, webServerPort, certificateThumbprint);

        public void DeleteFile(string filePath) => _fileSystemClient.DeleteFile(filePath);

        private static (int, string, string) Run(string fileName, params string[] arguments)
        {
            var startInfo = new ProcessStartInfo(fileName)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }

            using var process = System.Diagnostics.Process.Start(startInfo);
            var standardError = process.StandardError.ReadToEndAsync();
            var standardOutput = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, standardOutput, standardError.Result);
        }
    }
}
