/*
 * Fails when two procedures share the same license model and license type pair; the pair is
 * compared by value through an anonymous-type key. For example, two entries that are both (Any,
 * Any) fail, as do two with both values null. A null or empty list also fails.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace CertifiedVersionEngine.DataModel.Validators
{
    public class ValidateDistinctPolicyProcedureAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            if (value is IEnumerable<PolicyProcedure> procedures && procedures.Any())
            {
                var duplicates = procedures
                    .GroupBy(x => new { x.LicenseModel, x.LicenseType })
                    .Where(x => x.Count() > 1)
                    .Select(x => x.Key);

                return !duplicates.Any();
            }

            return false;
        }
    }
}
