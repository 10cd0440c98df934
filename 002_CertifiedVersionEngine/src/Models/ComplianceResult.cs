/*
 * Result of checking a policy: compliant, error or non-compliant. Action is only filled in for
 * non-compliant outcomes.
 */
using CertifiedVersionEngine.DataModel.Enums;

namespace CertifiedVersionEngine.Models
{
    public class ComplianceResult
    {
        public enum ResultType
        {
            Compliant,
            Error,
            NonCompliant
        }

        public ResultType Result { get; set; }
        public string Message { get; set; }
        public Action Action { get; set; }
    }
}
