/*
 * Holds the registry location and value names that WindowsVersionEngine reads: the hive, the
 * subkey path, and the value names grouped by the kind the engine expects each to have.
 */
using Microsoft.Win32;

namespace CertifiedVersionEngine.VersionHandler
{
    public static class WindowsVersionEngineSettings
    {
        public static RegistryHive LocalMachineRegistryHive { get; } = RegistryHive.LocalMachine;

        public static string WindowsCurrentVersionRegistrySubKey { get; } =
            @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Passed whole to the registry client in one call; CurrentVersion is included only as the
        /// string fallback for the major and minor numbers, not as a field of its own.
        /// </summary>
        public static string[] AllRegistryValueNames { get; } = new[]
        {
            RegistryDWordValueName.MajorVersionNumber,
            RegistryDWordValueName.MinorVersionNumber,
            RegistryDWordValueName.UpdateBuildRevision,
            RegistryStringValueName.BuildNumber,
            RegistryStringValueName.CurrentVersion,
            RegistryStringValueName.InstallationType,
            RegistryStringValueName.ReleaseId
        };

        /// <summary>
        /// The engine accepts these names only as RegistryValueKind.String; a value found under
        /// another kind is treated as absent.
        /// </summary>
        public static class RegistryStringValueName
        {
            public static string BuildNumber { get; } = "CurrentBuildNumber";
            public static string CurrentVersion { get; } = "CurrentVersion";
            public static string InstallationType { get; } = "InstallationType";
            public static string ReleaseId { get; } = "ReleaseId";
        }

        /// <summary>
        /// The engine accepts these names only as RegistryValueKind.DWord; any other stored kind
        /// reads as 0.
        /// </summary>
        public static class RegistryDWordValueName
        {
            public static string MajorVersionNumber { get; } = "CurrentMajorVersionNumber";
            public static string MinorVersionNumber { get; } = "CurrentMinorVersionNumber";
            public static string UpdateBuildRevision { get; } = "UBR";
        }
    }
}
