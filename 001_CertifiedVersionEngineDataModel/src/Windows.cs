/*
 * Windows host details: major and minor numbers, installation type, and optional release, build
 * and revision fields. The major number must be at least 5. Values derived from these are kept out
 * of JSON: a major.minor double, and client and server flags read from the installation type text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CertifiedVersionEngine.DataModel.Utils;
using Newtonsoft.Json;

namespace CertifiedVersionEngine.DataModel
{
    public class Windows : OperatingSystem
    {
        [Required]
        [Range(minimum: 5, maximum: uint.MaxValue, ErrorMessage = Constants.WindowsMajorVersionNumberRangeErrorMessage)]
        public uint MajorVersionNumber { get; set; }

        [Required]
        public uint MinorVersionNumber { get; set; }

        [JsonIgnore]
        public double MajorMinorVersion => double.Parse(FormattableString.Invariant($"{MajorVersionNumber:N0}.{MinorVersionNumber:N0}"), CultureInfo.InvariantCulture);

        [Required]
        public string InstallationType { get; set; }

        [ExcludeFromCodeCoverage]
        public string ReleaseId { get; set; }

        [ExcludeFromCodeCoverage]
        public string BuildNumber { get; set; }

        [ExcludeFromCodeCoverage]
        public uint? UpdateBuildRevision { get; set; }

        [JsonIgnore]
        public bool IsClientInstallation => InstallationType.IndexOf("Client", StringComparison.InvariantCultureIgnoreCase) >= 0;

        [JsonIgnore]
        public bool IsServerInstallation => InstallationType.IndexOf("Server", StringComparison.InvariantCultureIgnoreCase) >= 0;
    }
}
