/*
 * Reports the OS architecture and whether the host runs a given platform.
 */
using System.Runtime.InteropServices;

namespace CertifiedVersionEngine.Runtime
{
    public interface IOsInfo
    {
        Architecture OsArchitecture();
        bool IsOsPlatform(OSPlatform osPlatform);
    }
}
