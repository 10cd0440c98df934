/*
 * Reads the OS architecture and platform once, in the constructor, and maps them to the project's
 * values. The constructor throws InvalidOperationException for anything unsupported.
 */
using System.Runtime.InteropServices;
using CertifiedVersionEngine.DataModel.Enums;
using Architecture = CertifiedVersionEngine.DataModel.Enums.Architecture;

namespace CertifiedVersionEngine.Runtime
{
    public class RuntimeInfo : IRuntimeInfo
    {
        public RuntimeInfo(IOsInfo osInfo)
        {
            OsArchitecture = GetOsArchitecture(osInfo);
            OsPlatform = GetOsPlatform(osInfo);
        }
        
        public Architecture OsArchitecture { get; }
        
        public OSPlatform OsPlatform { get; }

        /// <summary>
        /// Only Arm, Arm64, X64 and X86 are mapped; any other architecture reported by the runtime
        /// throws.
        /// </summary>
        private static Architecture GetOsArchitecture(IOsInfo osInfo)
        {
            if (osInfo.OsArchitecture() == System.Runtime.InteropServices.Architecture.Arm)
            {
                return Architecture.Arm;
            }

            if (osInfo.OsArchitecture() == System.Runtime.InteropServices.Architecture.Arm64)
            {
                return Architecture.Arm64;
            }

            if (osInfo.OsArchitecture() == System.Runtime.InteropServices.Architecture.X64)
            {
                return Architecture.X64;
            }

            if (osInfo.OsArchitecture() == System.Runtime.InteropServices.Architecture.X86)
            {
                return Architecture.X86;
            }

            throw new System.InvalidOperationException("Unsupported architecture.");
        }

        /// <summary>
        /// Platforms are checked in the order Windows, FreeBSD, Linux, OSX, and the first match
        /// wins. Any other platform throws.
        /// </summary>
        private static OSPlatform GetOsPlatform(IOsInfo osInfo)
        {
            if (osInfo.IsOsPlatform(OSPlatform.Windows))
            {
                return OSPlatform.Windows;
            }

            if (osInfo.IsOsPlatform(OSPlatform.FreeBSD))
            {
                return OSPlatform.FreeBSD;
            }
            
            if (osInfo.IsOsPlatform(OSPlatform.Linux))
            {
                return OSPlatform.Linux;
            }
            
            if (osInfo.IsOsPlatform(OSPlatform.OSX))
            {
                return OSPlatform.OSX;
            }

            throw new System.InvalidOperationException("Unsupported platform.");
        }
    }
}
