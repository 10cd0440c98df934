/*
 * Passes only when at least one procedure has both license model and license type equal to Any; a
 * null value, an empty list or any other type fails.
 */
using CertifiedVersionEngine.DataModel.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace CertifiedVersionEngine.DataModel.Validators
{
    public class ValidateDefaultPolicyProcedureAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            if (value is IEnumerable<PolicyProcedure> procedures)
            {
                return procedures.Any(x => x.LicenseModel == LicenseModel.Any && x.LicenseType == LicenseType.Any);
            }

            return false;
        }
    }
}
