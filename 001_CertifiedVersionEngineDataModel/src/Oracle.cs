/*
 * Oracle version data shared by the client and database records. The required Version must have
 * exactly four parts, and Newtonsoft's VersionConverter reads and writes it. MajorMinorVersion
 * reduces it to a double and is kept out of JSON.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using CertifiedVersionEngine.DataModel.Validators;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CertifiedVersionEngine.DataModel
{
    public abstract class Oracle : Database
    {
        [Required]
        [ValidateVersion(NumberOfParts = 4)]
        [JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; }

        [JsonIgnore]
        public double MajorMinorVersion => double.Parse(Version.ToString(2), CultureInfo.InvariantCulture);
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class OracleClient : Oracle
    {
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class OracleDatabase : Oracle
    {
    }
}
