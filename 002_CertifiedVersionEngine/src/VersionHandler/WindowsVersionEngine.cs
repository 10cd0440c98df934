/*
 * Builds a Windows version description from a single read of the registry key named in
 * WindowsVersionEngineSettings, and maps workflow names and version strings to database models.
 * LoadOperatingSystemVersion checks the platform and fetches every configured value in one call to
 * the registry client. It then fills each field through private readers that check the value's
 * stored kind and fall back to 0 or an empty string when a value is absent, of the wrong kind, or
 * unconvertible. Major and minor numbers prefer their DWord values and otherwise parse the
 * CurrentVersion string. The read is bracketed by usage-data enter and exit events that share one
 * event id.
 */
using System;
using System.Collections.Generic;
using CertifiedVersionEngine.Client.UsageData;
using CertifiedVersionEngine.DataModel;
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.Runtime;
using CertifiedVersionEngine.WindowsRegistry;
using Microsoft.Win32;
using Serilog;
using OperatingSystem = CertifiedVersionEngine.DataModel.OperatingSystem;

namespace CertifiedVersionEngine.VersionHandler
{
    public class WindowsVersionEngine : IVersionEngine
    {
        private readonly IRuntimeInfo _runtimeInfo;
        private readonly IUsageDataService _usageDataService;
        private readonly IWindowsRegistryClient _windowsRegistryClient;

        public WindowsVersionEngine(IRuntimeInfo runtimeInfo,
            IUsageDataService usageDataService,
            IWindowsRegistryClient windowsRegistryClient)
        {
            _runtimeInfo = runtimeInfo;
            _usageDataService = usageDataService;
            _windowsRegistryClient = windowsRegistryClient;
        }

        public OperatingSystem LoadOperatingSystemVersion()
        {
            // The platform check runs first, so on any other OS no usage event is raised and the
            // registry is never touched.
            if (_runtimeInfo.OsPlatform != System.Runtime.InteropServices.OSPlatform.Windows)
            {
                throw new InvalidOperationException("Unsupported platform.");
            }

            // The id returned here is handed back to FeatureExitEvent so the enter and exit events
            // pair up.
            var usageEventId = _usageDataService.FeatureEnterEvent(Feature.RuntimeEvent_ReadOperatingSystem_Runtime, null);
            // Architecture comes from the runtime info rather than the registry; the remaining
            // fields are filled from the registry values below.
            var windowsVersion = new DataModel.Windows { Architecture = _runtimeInfo.OsArchitecture };
            // A missing key makes the client return an empty dictionary, so every field below
            // takes its default (0 or empty string) instead of the call failing.
            var registryValues = _windowsRegistryClient.GetValuesFromSingleKey(
                WindowsVersionEngineSettings.LocalMachineRegistryHive,
                WindowsVersionEngineSettings.WindowsCurrentVersionRegistrySubKey,
                WindowsVersionEngineSettings.AllRegistryValueNames);

            windowsVersion.BuildNumber = ReadFromStringValue(registryValues,
                WindowsVersionEngineSettings.RegistryStringValueName.BuildNumber);
            windowsVersion.InstallationType = ReadFromStringValue(registryValues,
                WindowsVersionEngineSettings.RegistryStringValueName.InstallationType);
            windowsVersion.ReleaseId = ReadFromStringValue(registryValues,
                WindowsVersionEngineSettings.RegistryStringValueName.ReleaseId);
            // A UBR value that is missing or not stored as a DWord becomes 0.
            windowsVersion.UpdateBuildRevision = ReadFromDWordValue(registryValues,
                WindowsVersionEngineSettings.RegistryDWordValueName.UpdateBuildRevision);
            // Major and minor numbers need the DWord-then-CurrentVersion fallback, so they use
            // dedicated readers instead of ReadFromDWordValue.
            windowsVersion.MajorVersionNumber = GetWindowsMajorVersionNumber(registryValues);
            windowsVersion.MinorVersionNumber = GetWindowsMinorVersionNumber(registryValues);

            LogWindowsVersion(windowsVersion);
            _usageDataService.FeatureExitEvent(usageEventId, Feature.RuntimeEvent_ReadOperatingSystem_Runtime, null);
            return windowsVersion;

        }

        public OperatingSystemWorkflow LoadOperatingSystemWorkflow()
        {
            // Returns a constant with no platform check, unlike LoadOperatingSystemVersion.
            return OperatingSystemWorkflow.Windows;
        }

        /// <summary>
        /// The platform string names the workflow; a name that is not a DatabaseServerWorkflow
        /// member throws.
        /// </summary>
        public DatabaseServerWorkflow LoadDatabaseServerWorkflow(string databaseServerWorkflow)
        {
            // Matching is case-sensitive, and a null string throws ArgumentNullException.
            return Enum.Parse<DatabaseServerWorkflow>(databaseServerWorkflow);
        }

        /// <summary>
        /// Only Oracle produces a database, as an OracleDatabase; any other workflow returns null.
        /// </summary>
        public Database LoadDatabaseServerVersion(DatabaseServerWorkflow databaseServerWorkflow, string version)
        {
            Database database = null;
            if(databaseServerWorkflow == DatabaseServerWorkflow.Oracle)
            {
                // The Version constructor needs two to four numeric parts: "19.3" gives Major 19
                // and Minor 3, while "19" alone throws ArgumentException.
                database = new OracleDatabase { Version = new Version(version) };
            }
            return database;
        }

        /// <summary>
        /// Returns 0 both when the value is absent or of the wrong kind and when conversion
        /// overflows, so a caller cannot tell a stored 0 from a missing value.
        /// </summary>
        private static uint ReadFromDWordValue(IReadOnlyDictionary<string, WindowsRegistryValue> registryValues,
            string valueName)
        {
            if (!TryGetDWordValue(registryValues, valueName, out var windowsRegistryValue))
            {
                return 0;
            }

            return GetUnsignedIntFromDWordValue(windowsRegistryValue);
        }

        /// <summary>
        /// A missing or non-string value yields string.Empty rather than null.
        /// </summary>
        private static string ReadFromStringValue(IReadOnlyDictionary<string, WindowsRegistryValue> registryValues,
            string valueName)
        {
            if (!TryGetStringValue(registryValues, valueName, out var windowsRegistryValue))
            {
                return string.Empty;
            }

            return windowsRegistryValue.StringValue;
        }

        /// <summary>
        /// Finding the name is not enough: a UBR stored as a string fails the kind check and is
        /// treated as absent, and callers use the out value only when this returns true.
        /// </summary>
        private static bool TryGetDWordValue(IReadOnlyDictionary<string, WindowsRegistryValue> registryValues,
            string valueName,
            out WindowsRegistryValue windowsRegistryValue)
        {
            return registryValues.TryGetValue(valueName, out windowsRegistryValue)
                && windowsRegistryValue.Type == RegistryValueKind.DWord;
        }

        private static bool TryGetStringValue(IReadOnlyDictionary<string, WindowsRegistryValue> registryValues,
            string valueName,
            out WindowsRegistryValue windowsRegistryValue)
        {
            return registryValues.TryGetValue(valueName, out windowsRegistryValue)
                && windowsRegistryValue.Type == RegistryValueKind.String;
        }

        /// <summary>
        /// DWordValue is an int?, so this goes through the object overload: a null yields 0, and a
        /// negative number throws OverflowException. For example, a DWORD of 0xFFFFFFFF arrives
        /// from the registry client as -1, overflows here, is logged, and becomes 0.
        /// </summary>
        private static uint GetUnsignedIntFromDWordValue(WindowsRegistryValue windowsRegistryValue)
        {
            try
            {
                return Convert.ToUInt32(windowsRegistryValue.DWordValue);
            }
            catch (OverflowException)
            {
                Log.Debug($"Cannot convert '{windowsRegistryValue.Name}' " + $"value {windowsRegistryValue.DWordValue} to uint.");
            }

            return 0;
        }

        /// <summary>
        /// Writes only at Debug level, so these lines appear only when the logger's minimum level
        /// allows Debug.
        /// </summary>
        private static void LogWindowsVersion(DataModel.Windows windowsVersion)
        {
            Log.Debug("Detected Windows version info:");
            Log.Debug($"MajorVersionNumber={windowsVersion.MajorVersionNumber}");
            Log.Debug($"MinorVersionNumber={windowsVersion.MinorVersionNumber}");
            Log.Debug($"BuildNumber='{windowsVersion.BuildNumber}'");
            Log.Debug($"ReleaseId='{windowsVersion.ReleaseId}'");
            Log.Debug($"UpdateBuildRevision={windowsVersion.UpdateBuildRevision}");
            Log.Debug($"InstallationType='{windowsVersion.InstallationType}'");
        }

        /// <summary>
        /// Tries the CurrentMajorVersionNumber DWord first and otherwise parses CurrentVersion, so
        /// "6.3" gives 6. A string such as "10" or "abc" makes Version throw; the exception is
        /// caught as SystemException, and the result is 0.
        /// </summary>
        private static uint GetWindowsMajorVersionNumber(
            IReadOnlyDictionary<string, WindowsRegistryValue> registryValues)
        {
            if (TryGetDWordValue(registryValues, WindowsVersionEngineSettings.RegistryDWordValueName.MajorVersionNumber,
                out var majorVersionNumber))
            {
                return GetUnsignedIntFromDWordValue(majorVersionNumber);
            }

            if (TryGetStringValue(registryValues, WindowsVersionEngineSettings.RegistryStringValueName.CurrentVersion,
                out var currentVersionNumber))
            {
                try
                {
                    // Parsing, not splitting, so a value must have two to four numeric parts to
                    // succeed.
                    var version = new Version(currentVersionNumber.StringValue);
                    return Convert.ToUInt32(version.Major);
                }
                catch (SystemException)
                {
                    Log.Debug($"Cannot read major version number from '{currentVersionNumber.Name}' value '{currentVersionNumber.StringValue}'.");
                }
            }

            return 0;
        }

        /// <summary>
        /// Mirrors the major-number lookup but takes Minor: a CurrentVersion of "6.3" gives 3 when
        /// the CurrentMinorVersionNumber DWord is absent.
        /// </summary>
        private static uint GetWindowsMinorVersionNumber(
            IReadOnlyDictionary<string, WindowsRegistryValue> registryValues)
        {
            if (TryGetDWordValue(registryValues, WindowsVersionEngineSettings.RegistryDWordValueName.MinorVersionNumber,
                out var minorVersionNumber))
            {
                return GetUnsignedIntFromDWordValue(minorVersionNumber);
            }

            if (TryGetStringValue(registryValues, WindowsVersionEngineSettings.RegistryStringValueName.CurrentVersion,
                out var currentVersionNumber))
            {
                try
                {
                    var version = new Version(currentVersionNumber.StringValue);
                    return Convert.ToUInt32(version.Minor);
                }
                catch (SystemException)
                {
                    Log.Debug($"Cannot read minor version number from '{currentVersionNumber.Name}' value '{currentVersionNumber.StringValue}'.");
                }
            }

            return 0;
        }
    }
}
