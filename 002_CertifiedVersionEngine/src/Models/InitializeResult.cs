/*
 * Outcome of initialization: an overall code of OK, Warning or Error, plus a detail value naming
 * the specific check or stage that failed, or None.
 */
namespace CertifiedVersionEngine.Models
{
    public class InitializeResult
    {
        public enum ResultCode
        {
            OK,
            Warning,
            Error
        }

        public enum ResultDetail
        {
            None,
            EngineException,
            ProductIdInvalid,
            LicenseModelInvalid,
            LicenseTypeInvalid,
            ProductVersionInvalid,
            DefaultPolicyPathInvalid,
            DefaultPolicyCannotBeLoaded,
            DefaultPolicySignatureInvalid,
            DefaultPolicyJsonInvalid,
            ProxyConfigIssues,
            CloudServiceNotAccessible,
            RemotePolicyCannotBeLoaded,
            RemotePolicySIgnatureInvalid,
            RemotePolicyJsonInvalid
        }

        public ResultCode Code { get; set; }

        public ResultDetail Detail { get; set; }
    }
}
