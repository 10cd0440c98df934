/*
 * Input for starting the engine: product identity and version, license model and type, whether
 * internet access is restricted, and where to find the default policy and user files. It also
 * holds reactive-support identifiers, a session id and optional proxy settings.
 */
using CertifiedVersionEngine.DataModel.Enums;
using Version = System.Version;

namespace CertifiedVersionEngine.Models
{
    public class InitializeData
    {
        public string ProductId { get; set; }
        public string ProductVersion { get; set; }
        public LicenseModel LicenseModel { get; set; }
        public LicenseType LicenseType { get; set; }
        public bool InternetAccessRestricted { get; set; }
        public string DefaultPolicyPath { get; set; }
        public bool ReactiveOptIn { get; set; }
        public System.Guid ReactiveProductId { get; set; }
        public System.Guid ReactiveSubProductId { get; set; }
        public string ReactiveProductVersion { get; set; }
        public string SessionId { get; set; }
        public string UserFilesPath { get; set; }

        public ProxyConfig ProxyConfig { get; set; }

        public Version GetReactiveProductVersion() => new Version();
    }
}
