/*
 * Handles the file work the engine needs: Authenticode signature checks, extracting text from a
 * cabinet file with expand.exe, moving and deleting files, and writing the runtime JSON config.
 * ValidateFileSignature combines a chain build by X509Chain, a hash-only WinVerifyTrust call and a
 * subject match on the signing certificate. For a bad signature it returns a status and a message
 * rather than throwing. LoadFromCabFile runs the extractor through IProcessClient into a random
 * temp file, reads that file and deletes it. The move, delete and save methods log IO failures and
 * rethrow them.
 */
using CertifiedVersionEngine.Process;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace CertifiedVersionEngine.FileSystem
{
    public class FileSystemClient : IFileSystemClient
    {
        private readonly IProcessClient _processClient;

        public FileSystemClient(IProcessClient processClient)
        {
            _processClient = processClient;
        }

        public bool FileExists(string filePath) => File.Exists(filePath);

        public SignatureVerificationResult ValidateFileSignature(string filePath)
        {
            // A missing file throws instead of producing a result; only an existing file reaches
            // the signature checks.
            if (!FileExists(filePath))
            {
                throw new FileNotFoundException($"Could not find file '{filePath}'.");
            }

            var result = new SignatureVerificationResult();

            try
            {
                // CreateFromSignedFile throws for a file without an Authenticode signature.
                using var certificate = X509Certificate.CreateFromSignedFile(filePath);
                using var certificate2 = new X509Certificate2(certificate);

                using var chain = new X509Chain();
                // Expired or not-yet-valid certificates do not fail the build, so an old signature
                // on an unchanged file can still verify; other chain problems still make Build
                // return false.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                var isTrusted = chain.Build(certificate2);
                // ChainElements runs from the signing certificate up to the root; every subject is
                // recorded for logging and for the organisation check.
                foreach (var chainElement in chain.ChainElements)
                {
                    result.CertificateChain.Add(chainElement.Certificate.Subject);
                }

                // The file's content must match the hash its signature holds.
                var hashMatches = FileHashMatchesSignature(filePath);

                // Element 0 is the leaf (signing) certificate; matching content, a trusted chain
                // and the vendor organisation in its subject are required for Verified.
                if (hashMatches && isTrusted && result.CertificateChain.Count > 0 && result.CertificateChain[0].Contains("O=Example Vendor Ltd."))
                {
                    result.SignatureVerificationStatus = SignatureVerificationStatus.Verified;
                }
                else
                {
                    result.SignatureVerificationStatus = SignatureVerificationStatus.Untrusted;
                    // ChainStatus lists the reasons the chain failed to build, and it is empty
                    // when the chain is trusted.
                    var statusList = chain.ChainStatus.ToList();
                    // Altered content is reported first; otherwise an empty status list means the
                    // chain itself built fine, so the organisation check is what failed.
                    if (!hashMatches)
                    {
                        result.Message = "File content does not match its signature.";
                    }
                    else if (statusList.Count > 0)
                    {
                        // Several chain problems are joined with ';' into one message.
                        result.Message = string.Join(';', statusList.Select(ce => ce.StatusInformation).ToArray());
                    }
                    else
                    {
                        result.Message = "File not signed by Example Vendor.";
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the block above lands here, including one from the chain or
                // hash step, so each of them is reported as NotSigned.
                result.SignatureVerificationStatus = SignatureVerificationStatus.NotSigned;
                result.Message = "No signature found.";
            }

            LogSignatureVerificationResult(filePath, result);

            return result;
        }

        /// <summary>
        /// WinVerifyTrust with WTD_HASH_ONLY_FLAG checks only the file's hash against its
        /// Authenticode signature; the chain is left to X509Chain and its policy.
        /// </summary>
        private static bool FileHashMatchesSignature(string filePath)
        {
            // Copies the path into unmanaged memory as a UTF-16 string, matching the
            // wide-character field that WinVerifyTrust reads.
            var filePathPointer = Marshal.StringToHGlobalUni(filePath);
            // cbStruct tells the API which structure size the caller is using.
            var fileInfo = new WinTrustFileInfo { cbStruct = Marshal.SizeOf<WinTrustFileInfo>(), pcwszFilePath = filePathPointer };
            var fileInfoPointer = Marshal.AllocHGlobal(fileInfo.cbStruct);
            try
            {
                // WinTrustData refers to the file info by pointer, so the struct is copied into
                // native memory; false because the fresh buffer holds no earlier structure to
                // release.
                Marshal.StructureToPtr(fileInfo, fileInfoPointer, false);
                var trustData = new WinTrustData
                {
                    cbStruct = Marshal.SizeOf<WinTrustData>(),
                    dwUIChoice = 2, // WTD_UI_NONE
                    dwUnionChoice = 1, // WTD_CHOICE_FILE
                    pFile = fileInfoPointer,
                    dwProvFlags = 0x200 // WTD_HASH_ONLY_FLAG
                };
                var genericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
                // WinVerifyTrust returns 0 on success; any other value, including one for a hash
                // mismatch, gives false.
                return WinVerifyTrust(IntPtr.Zero, ref genericVerifyV2, ref trustData) == 0;
            }
            finally
            {
                // Both native buffers are released after the call, whether it returned or threw.
                Marshal.FreeHGlobal(fileInfoPointer);
                Marshal.FreeHGlobal(filePathPointer);
            }
        }

        /// <summary>
        /// Field order and types mirror the native WINTRUST_FILE_INFO; sequential layout keeps them
        /// in that order for marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustFileInfo
        {
            public int cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Mirrors WINTRUST_DATA; fields left unset stay zero, so revocation checks, state actions
        /// and signature settings keep their zero values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll")]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WinTrustData pWVTData);

        /// <summary>
        /// Status and message are logged at Information, the certificate subjects only at Debug.
        /// </summary>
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

        public string LoadFromCabFile(string filePath)
        {
            if (!FileExists(filePath))
            {
                throw new FileNotFoundException($"Could not find file '{filePath}'.");
            }

            // GetRandomFileName only builds a name; expand.exe creates the file.
            var tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // expand.exe takes the source cabinet and the destination path; ArgumentList passes
            // each as its own argument, so paths with spaces need no quoting.
            var expandProcess = _processClient.Setup(new ProcessStartInfo
            {
                FileName = @"C:\Windows\system32\expand.exe",
                ArgumentList = { filePath, tempFile },
                CreateNoWindow = true
            });

            expandProcess.Start();
            // Waiting for exit ensures the extracted file is complete before it is read.
            expandProcess.WaitForExit();

            // The whole extracted file is read as text, and the temp file is deleted only after
            // that read.
            var contentText = File.ReadAllText(tempFile);
            File.Delete(tempFile);

            return contentText;
        }

        public void MoveFile(string sourceFilePath, string targetFilePath)
        {
            try
            {
                // The final true overwrites an existing target file.
                File.Move(sourceFilePath, targetFilePath, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) 
            {
                Log.Debug($"Unable to move file '{sourceFilePath}' to '{targetFilePath}'. " + e.Message);
                throw;
            }
        }

        public void SaveConfigFile(string runtimeConfigFilePath, string engineMutexId, int webServerPort, string certificateThumbprint)
        {
            try
            {
                // Anonymous members become the JSON property names, as in
                // {"webServerPort":5000,"certificateThumbprint":"…","engineMutexId":"cve-abc"}.
                var runtimeConfig = new
                {
                    webServerPort,
                    certificateThumbprint,
                    engineMutexId
                };
                // WriteAllText replaces any existing file.
                File.WriteAllText(runtimeConfigFilePath, Newtonsoft.Json.JsonConvert.SerializeObject(runtimeConfig));
            }
            catch (IOException e)
            {
                // Only an IOException is logged here; other exceptions propagate without this log.
                Log.Error($"Unable to save config file '{runtimeConfigFilePath}'.");
                Log.Debug(e.Message);
                throw;
            }
        }

        public void DeleteFile(string filePath)
        {
            try
            {
                // File.Delete does not throw when the file is absent; an IOException, such as from
                // a missing directory or a locked file, is logged and rethrown.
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
