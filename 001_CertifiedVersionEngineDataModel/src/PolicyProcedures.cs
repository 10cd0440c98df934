using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using CertifiedVersionEngine.DataModel.Validators;
using Newtonsoft.Json;

namespace CertifiedVersionEngine.DataModel
{
    /// <summary>
    /// Failed-check steps, read from the policy fail action's context.
    /// </summary>
    public class PolicyProcedures
    {
        /// <summary>
        /// There must be one Any/Any entry to fall back on, and no model and type pair may repeat.
        /// </summary>
        [Required]
        [ValidateDefaultPolicyProcedure(ErrorMessage = "'Procedures' must have a default procedure, i.e. one where LicenseModel = Any and LicenseType = Any")]
        [ValidateDistinctPolicyProcedure(ErrorMessage = "'Procedures' must not contain duplicate entries for any license model and license type combination")]
        [ValidateCollection]
        [JsonProperty(PropertyName = "procedures")]
        public IEnumerable<PolicyProcedure> Procedures { get; set; }
    }
}
