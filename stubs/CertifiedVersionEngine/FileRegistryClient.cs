// Stand-in for the Windows registry: the values of the one key read come from a plain text file
// the user writes, in the form of a registry export:
//   "CurrentMajorVersionNumber"=dword:0000000a
//   "CurrentBuildNumber"="19045"
// Lines of another form (the [key] line, comments) are skipped; the key asked for is not checked.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CertifiedVersionEngine.WindowsRegistry;
using Microsoft.Win32;
using Serilog;

namespace CertifiedVersionEngine.Stubs
{
    /// <summary>
    /// Builds, from the file's lines, a map from each asked-for value name to its first entry with
    /// DWORD or quoted string data; entries with other data are not returned, and a missing file,
    /// an empty path or an empty name list gives an empty map.
    /// </summary>
    public class FileRegistryClient : IWindowsRegistryClient
    {
        private readonly string _registryFilePath;

        public FileRegistryClient(string registryFilePath)
        {
            _registryFilePath = registryFilePath;
        }

        public Dictionary<string, WindowsRegistryValue> GetValuesFromSingleKey(RegistryHive registryHive,
            string registrySubKey,
            string[] valueNames)
        {
            var values = new Dictionary<string, WindowsRegistryValue>();
            if (valueNames == null || !valueNames.Any())
            {
                return values;
            }

            if (string.IsNullOrEmpty(_registryFilePath) || !File.Exists(_registryFilePath))
            {
                Log.Debug($"Unable to find registry key '{registryHive}\\{registrySubKey}' (no file '{_registryFilePath}')");
                return values;
            }

            foreach (var line in File.ReadAllLines(_registryFilePath))
            {
                var separator = line.IndexOf("\"=", System.StringComparison.Ordinal);
                if (!line.StartsWith('"') || separator < 0)
                {
                    continue;
                }

                var valueName = line.Substring(1, separator - 1);
                var data = line.Substring(separator + 2).Trim();
                if (!valueNames.Contains(valueName) || values.ContainsKey(valueName))
                {
                    continue;
                }

                if (data.StartsWith("dword:"))
                {
                    values.Add(valueName, new WindowsRegistryValue
                    {
                        Name = valueName,
                        Type = RegistryValueKind.DWord,
                        DWordValue = unchecked((int)uint.Parse(data.Substring(6), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                    });
                }
                else if (data.Length >= 2 && data.StartsWith('"') && data.EndsWith('"'))
                {
                    values.Add(valueName, new WindowsRegistryValue
                    {
                        Name = valueName,
                        Type = RegistryValueKind.String,
                        StringValue = data.Substring(1, data.Length - 2)
                    });
                }
            }

            return values;
        }
    }
}
