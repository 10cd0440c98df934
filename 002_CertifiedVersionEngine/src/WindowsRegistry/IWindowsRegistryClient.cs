/*
 * Contract for reading several named values from one registry subkey into a dictionary keyed by
 * name.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace CertifiedVersionEngine.WindowsRegistry
{
    public interface IWindowsRegistryClient
    {
        Dictionary<string, WindowsRegistryValue> GetValuesFromSingleKey(RegistryHive registryHive, 
            string registrySubKey, 
            string[] valueNames);
    }
}
