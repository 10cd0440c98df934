/*
 * Holds one registry value by name and kind; the registry client fills just the field matching
 * Type.
 */
using Microsoft.Win32;

namespace CertifiedVersionEngine.WindowsRegistry
{
    public class WindowsRegistryValue
    {
        public string Name { get; set; }
        public RegistryValueKind Type { get; set; }
        public int? DWordValue { get; set; }
        public string StringValue { get; set; }
    }
}
