/*
 * Request model for a product policy, checked by DataAnnotations attributes and serialized with
 * Json.NET. ProductId must match Constants.GuidRegEx, and each policy list of RulesEngine
 * WorkflowRules passes a collection validator plus a workflow-specific one; the operating system
 * list is required while both database lists may be null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using CertifiedVersionEngine.DataModel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RulesEngine.Models;
using CertifiedVersionEngine.DataModel.Validators;
using CertifiedVersionEngine.DataModel.Utils;

namespace CertifiedVersionEngine.DataModel.HttpApi
{
    public class Policy : Document
    {
        [Required]
        [JsonProperty(PropertyName = "productId")]
        [RegularExpression(pattern: Constants.GuidRegEx, ErrorMessage = Constants.ProductIdRegExErrorMessage)]
        public string ProductId { get; set; }

        [Required]
        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// The version is checked by ValidateVersion with NumberOfParts = 3, and VersionConverter
        /// reads and writes it as a string such as "1.2.3".
        /// </summary>
        [Required]
        [ValidateVersion(NumberOfParts = 3)]
        [JsonProperty(PropertyName = "productVersion")]
        [JsonConverter(typeof(VersionConverter))]
        public System.Version ProductVersion { get; set; }

        [Required]
        [ValidateCollection]
        [ValidateOperatingSystemPolicy]
        [JsonProperty(PropertyName = "operatingSystemPolicy")]
        public IEnumerable<WorkflowRules> OperatingSystemPolicy { get; set; }

        [ValidateCollection]
        [ValidateDatabaseServerPolicy]
        [JsonProperty(PropertyName = "databaseServerPolicy")]
        public IEnumerable<WorkflowRules> DatabaseServerPolicy { get; set; }

        [ValidateCollection]
        [ValidateDatabaseClientPolicy]
        [JsonProperty(PropertyName = "databaseClientPolicy")]
        public IEnumerable<WorkflowRules> DatabaseClientPolicy { get; set; }

        /// <summary>
        /// Nullable and not required, so a policy may omit its channel.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [JsonProperty(PropertyName = "channel")]
        public Channel? Channel { get; set; }
    }
}
