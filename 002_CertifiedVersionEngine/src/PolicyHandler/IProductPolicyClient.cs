/*
 * Loads product policies, given the internet restriction, a default policy cabinet path, a user
 * files directory and the product id and version.
 */
namespace CertifiedVersionEngine.PolicyHandler
{
    public interface IProductPolicyClient
    {
        void LoadPolicies(bool internetAccessRestricted, string defaultPolicyCabFilePath, string userFilesDirectoryPath, string productId, string productVersion);
    }
}
