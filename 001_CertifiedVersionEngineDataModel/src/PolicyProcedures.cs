/*
 * Procedures list read from JSON. Its attributes require an entry whose model and type are both
 * Any, no two entries sharing a model and type pair, and each entry valid by its own annotations.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using CertifiedVersionEngine.DataModel.Utils;
using CertifiedVersionEngine.DataModel.Validators;
using Newtonsoft.Json;

namespace CertifiedVersionEngine.DataModel
{
    public class PolicyProcedures
    {
        [Required]
        [ValidateDefaultPolicyProcedure(ErrorMessage = Constants.ProceduresDefaultLicenseTypeErrorMessage)]
        [ValidateDistinctPolicyProcedure(ErrorMessage = Constants.ProceduresDistinctLicenseTypesErrorMessage)]
        [ValidateCollection]
        [JsonProperty(PropertyName = "procedures")]
        public IEnumerable<PolicyProcedure> Procedures { get; set; }
    }
}
