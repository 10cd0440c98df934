/*
 * Reads a list of named values from one registry subkey, opened read-only through the default
 * registry view. It returns those that exist as String or DWord entries, keyed by value name. An
 * empty name list and a missing key both give an empty dictionary, so callers see absence rather
 * than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Serilog;

namespace CertifiedVersionEngine.WindowsRegistry
{
    public class WindowsRegistryClient : IWindowsRegistryClient
    {
        public Dictionary<string, WindowsRegistryValue> GetValuesFromSingleKey(RegistryHive registryHive,
            string registrySubKey,
            string[] valueNames)
        {
            var values = new Dictionary<string, WindowsRegistryValue>();
            // A null or empty list returns before any key is opened.
            if (valueNames == null || !valueNames.Any())
            {
                return values;
            }

            // The using declaration disposes the subkey when the method ends; OpenSubKey yields
            // null when the subkey does not exist.
            using var registryKey = OpenRegistryKey(registryHive, registrySubKey);
            if (registryKey == null)
            {
                Log.Debug($"Unable to find registry key '{registryHive}\\{registrySubKey}'");
                return values;
            }

            foreach (var valueName in valueNames)
            {
                // GetValue yields null for an absent value, and skipping it keeps the dictionary
                // limited to values that exist.
                var registryData = registryKey.GetValue(valueName);
                if (registryData == null)
                {
                    continue;
                }

                var valueKind = registryKey.GetValueKind(valueName);
                // Other kinds such as ExpandString, QWord or Binary match no case and are left out
                // of the result.
                switch (valueKind)
                {
                    case RegistryValueKind.String:
                        // Add throws ArgumentException if valueNames lists the same name twice.
                        values.Add(valueName, new WindowsRegistryValue
                        {
                            Name = valueName,
                            Type = RegistryValueKind.String,
                            StringValue = registryData.ToString()
                        });
                        break;
                    case RegistryValueKind.DWord:
                        values.Add(valueName, new WindowsRegistryValue
                        {
                            Name = valueName,
                            Type = RegistryValueKind.DWord,
                            DWordValue = Convert.ToInt32(registryData)
                        });
                        break;
                }
            }

            return values;
        }

        private static RegistryKey OpenRegistryKey(RegistryHive registryHive, string registrySubKey)
        {
            return RegistryKey.OpenBaseKey(registryHive, RegistryView.Default)
                .OpenSubKey(registrySubKey, writable: false);
        }
    }
}
