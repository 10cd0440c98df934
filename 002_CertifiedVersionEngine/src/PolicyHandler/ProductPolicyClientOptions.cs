/*
 * Settings for the policy download: the API base address and the Query format string that
 * FormatQuery fills in.
 */
namespace CertifiedVersionEngine.PolicyHandler
{
    public class ProductPolicyClientOptions
    {
        public string ApiBase { get; set; }

        public string Query { get; set; }
    }
}
