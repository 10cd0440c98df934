/*
 * Settings for ApiPolicy; RetryCount is how many retries follow the first attempt.
 */
namespace CertifiedVersionEngine.APIClient
{
    public class ApiPolicyOptions
    {
        public int RetryCount { get; set; }
    }
}
