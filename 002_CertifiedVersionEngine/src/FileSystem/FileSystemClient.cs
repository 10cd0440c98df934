using CertifiedVersionEngine.Process;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace CertifiedVersionEngine.FileSystem
{
    /// <summary>
    /// Wraps file access, signature checks and cab unpacking so callers can be tested without
    /// touching the disk or spawning processes.
    /// </summary>
    public class FileSystemClient : IFileSystemClient
    {
        private readonly IProcessClient _processClient;

        public FileSystemClient(IProcessClient processClient)
        {
            _processClient = processClient;
        }

        public bool FileExists(string filePath) => File.Exists(filePath);

        /// <summary>
        /// Throws FileNotFoundException for a missing file; every other failure is reported through
        /// the returned result, never thrown.
        /// </summary>
        public SignatureVerificationResult ValidateFileSignature(string filePath)
        {
            if (!FileExists(filePath))
            {
                throw new FileNotFoundException($"Could not find file '{filePath}'.");
            }

            var result = new SignatureVerificationResult();

            try
            {
                using var certificate = X509Certificate.CreateFromSignedFile(filePath);
                using var certificate2 = new X509Certificate2(certificate);

                var x509Chain = new X509Chain();
                // Expired or not-yet-valid certificates still count as trusted, so older signed
                // policy files keep verifying after their signing certificate lapses.
                x509Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                using var chain = x509Chain;
                var isTrusted = chain.Build(certificate2);
                // The chain is recorded even when Build fails, so the log shows how far it got.
                foreach (var chainElement in chain.ChainElements)
                {
                    result.CertificateChain.Add(chainElement.Certificate.Subject);
                }

                // Element 0 is the leaf (signing) certificate; both a trusted chain and the vendor
                // organisation in its subject are required for Verified.
                if (isTrusted && result.CertificateChain.Count > 0 && result.CertificateChain[0].Contains("O=Example Vendor Ltd."))
                {
                    result.SignatureVerificationStatus = SignatureVerificationStatus.Verified;
                }
                else
                {
                    result.SignatureVerificationStatus = SignatureVerificationStatus.Untrusted;
                    var statusList = chain.ChainStatus.ToList();
                    // An empty status list means the chain itself built fine, so the organisation
                    // check is what failed.
                    if (statusList.Count > 0)
                    {
                        result.Message = string.Join(';', statusList.Select(ce => ce.StatusInformation).ToArray());
                    }
                    else
                    {
                        result.Message = $"File not signed by Example Vendor.";
                    }
                }
            }
            catch (Exception)
            {
                result.SignatureVerificationStatus = SignatureVerificationStatus.NotSigned;
                result.Message = "No signature found.";
            }

            LogSignatureVerificationResult(filePath, result);

            return result;
        }

        private static void LogSignatureVerificationResult(string filePath, SignatureVerificationResult result)
        {
            Log.Information($"Signature verification for '{filePath}'");
            Log.Information($"status: {result.SignatureVerificationStatus}");
            Log.Debug("CertificateChain:");
            foreach (var certEntry in result.CertificateChain)
            {
                Log.Debug($"{certEntry}");
            }

            if (!string.IsNullOrEmpty(result.Message))
            {
                Log.Information($"Message: {result.Message}");
            }
        }

        /// <summary>
        /// Unpacks a single-file cab with expand.exe into a random temp file and returns its text;
        /// the temp file is deleted after reading.
        /// </summary>
        public string LoadFromCabFile(string filePath)
        {
            if (!FileExists(filePath))
            {
                throw new FileNotFoundException($"Could not find file '{filePath}'.");
            }

            var tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var expandProcess = _processClient.Setup(new ProcessStartInfo
            {
                FileName = @"C:\Windows\system32\expand.exe",
                ArgumentList = { filePath, tempFile },
                CreateNoWindow = true
            });

            // The exit code is not checked; if expand.exe produces no output, ReadAllText throws
            // FileNotFoundException.
            expandProcess.Start();
            expandProcess.WaitForExit();

            var contentText = File.ReadAllText(tempFile);
            File.Delete(tempFile);

            return contentText;
        }

        /// <summary>
        /// Overwrites an existing target; IO and access errors are logged and rethrown unchanged.
        /// </summary>
        public void MoveFile(string sourceFilePath, string targetFilePath)
        {
            try
            {
                File.Move(sourceFilePath, targetFilePath, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) 
            {
                Log.Debug($"Unable to move file '{sourceFilePath}' to '{targetFilePath}'. " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Writes the JSON object {webServerPort, certificateThumbprint, engineMutexId}, replacing
        /// any existing file.
        /// </summary>
        public void SaveConfigFile(string runtimeConfigFilePath, string engineMutexId, int webServerPort, string certificateThumbprint)
        {
            try
            {
                var runtimeConfig = new
                {
                    webServerPort,
                    certificateThumbprint,
                    engineMutexId
                };
                File.WriteAllText(runtimeConfigFilePath, Newtonsoft.Json.JsonConvert.SerializeObject(runtimeConfig));
            }
            catch (IOException e)
            {
                Log.Error($"Unable to save config file '{runtimeConfigFilePath}'.");
                Log.Debug(e.Message);
                throw;
            }
        }

        public void DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch (IOException e)
            {
                Log.Debug(e.Message);
                throw;
            }
        }
    }
}
