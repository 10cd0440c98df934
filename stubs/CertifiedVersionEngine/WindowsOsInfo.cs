// Stand-in for the Windows platform: answers Windows, with this machine's architecture.
using System.Runtime.InteropServices;
using CertifiedVersionEngine.Runtime;

namespace CertifiedVersionEngine.Stubs
{
    public class WindowsOsInfo : IOsInfo
    {
        public Architecture OsArchitecture()
        {
            return RuntimeInformation.OSArchitecture;
        }

        public bool IsOsPlatform(OSPlatform osPlatform)
        {
            return osPlatform == OSPlatform.Windows;
        }
    }
}
