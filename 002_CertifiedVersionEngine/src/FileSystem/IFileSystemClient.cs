/*
 * File operations the engine uses: existence and signature checks, cabinet extraction, move,
 * delete, and writing the runtime config with its port, certificate thumbprint and mutex id.
 */
namespace CertifiedVersionEngine.FileSystem
{
    public interface IFileSystemClient
    {
        bool FileExists(string filePath);
        SignatureVerificationResult ValidateFileSignature(string filePath);
        string LoadFromCabFile(string filePath);
        void MoveFile(string sourceFilePath, string targetFilePath);
        void SaveConfigFile(string runtimeConfigFilePath, string engineMutexId, int webServerPort, string certificateThumbprint);
        void DeleteFile(string filePath);
    }
}
