/*
 * Reads the named values of one registry subkey under a given hive and returns them as a
 * dictionary.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using CertifiedVersionEngine.WindowsRegistry;

namespace CertifiedVersionEngine.WindowsVersion
{
    public interface IWindowsRegistryClient
    {
        Dictionary<string, WindowsRegistryValue> GetValuesFromSingleKey(RegistryHive registryHive, string registrySubKey, string[] valueNames);
    }
}
