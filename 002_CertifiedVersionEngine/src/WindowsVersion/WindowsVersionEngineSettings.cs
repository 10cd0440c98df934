/*
 * Names the registry location and the values read from it to identify the Windows version. The
 * code is marked as Windows-only.
 */
using System.Runtime.Versioning;

namespace CertifiedVersionEngine.WindowsVersion
{
    [SupportedOSPlatform("windows")]
    public static class WindowsVersionEngineSettings
    {
        /// <summary>
        /// The local machine hive that the subkey below is opened from.
        /// </summary>
        public static Microsoft.Win32.RegistryHive LocalMachineRegistryHive { get; } =
            Microsoft.Win32.RegistryHive.LocalMachine;

        /// <summary>
        /// Relative to the local machine hive.
        /// </summary>
        public static string WindowsCurrentVersionRegistrySubKey { get; } =
            @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Holds seven names: the three DWORD values followed by the four string values. The nested
        /// classes initialize on first access, so these entries get their strings rather than null.
        /// </summary>
        public static string[] AllRegistryValueNames { get; } = {
            RegistryDWordValueName.MajorVersionNumber,
            RegistryDWordValueName.MinorVersionNumber,
            RegistryDWordValueName.UpdateBuildRevision,
            RegistryStringValueName.BuildNumber,
            RegistryStringValueName.CurrentVersion,
            RegistryStringValueName.InstallationType,
            RegistryStringValueName.ReleaseId
        };
        
        /// <summary>
        /// Names of values read as 32-bit DWORD numbers.
        /// </summary>
        public static class RegistryDWordValueName
        {
            public static string MajorVersionNumber { get; } = "CurrentMajorVersionNumber";
            public static string MinorVersionNumber { get; } = "CurrentMinorVersionNumber";
            public static string UpdateBuildRevision { get; } = "UBR";
        }

        /// <summary>
        /// Names of values read as strings.
        /// </summary>
        public static class RegistryStringValueName
        {
            public static string BuildNumber { get; } = "CurrentBuildNumber";
            public static string CurrentVersion { get; } = "CurrentVersion";
            public static string InstallationType { get; } = "InstallationType";
            public static string ReleaseId { get; } = "ReleaseId";
        }
    }
}
