/*
 * One policy procedure, read from JSON under camelCase names. Action, license model and license
 * type are nullable, so a missing value stays null and fails Required. Expiration date and message
 * may be left out. PolicyProcedures holds a list of these.
 */
using System;
using CertifiedVersionEngine.DataModel.Enums;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace CertifiedVersionEngine.DataModel
{
    public class PolicyProcedure
    {
        [Required]
        [JsonProperty(PropertyName = "action")]
        public Enums.Action? Action { get; set; }

        [Required]
        [JsonProperty(PropertyName = "licenseModel")]
        public LicenseModel? LicenseModel { get; set; }

        [Required]
        [JsonProperty(PropertyName = "licenseType")]
        public LicenseType? LicenseType { get; set; }

        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "expirationDate")]
        public DateTime? ExpirationDate { get; set; }

        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
