/*
 * Passes through RuntimeInformation's architecture and platform queries behind an interface, so
 * other code can be given substitute values.
 */
using System.Runtime.InteropServices;

namespace CertifiedVersionEngine.Runtime
{
    public class OsInfo : IOsInfo
    {
        public Architecture OsArchitecture()
        {
            return RuntimeInformation.OSArchitecture;
        }

        public bool IsOsPlatform(OSPlatform osPlatform)
        {
            return RuntimeInformation.IsOSPlatform(osPlatform);
        }
    }
}
