/*
 * Fills the policy store from up to three signed cab files. When internet access is allowed, it
 * downloads the latest policy into the app data directory. If that policy is usable, it is stored
 * and moved into the user files directory as a cache; otherwise the previously cached copy is
 * tried. The pre-installed default policy is then tried in every case, so a remote or cached
 * policy always comes before the default in the store. Each file must exist, pass signature
 * verification, deserialize from JSON and pass DataAnnotations validation; any failure just skips
 * that source.
 */
using CertifiedVersionEngine.APIClient;
using CertifiedVersionEngine.Client.UsageData;
using CertifiedVersionEngine.DataModel.HttpApi;
using CertifiedVersionEngine.FileSystem;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Feature = CertifiedVersionEngine.Client.UsageData.Feature;

namespace CertifiedVersionEngine.PolicyHandler
{
    public class ProductPolicyClient : IProductPolicyClient
    {
        /// <summary>
        /// The same name is used for the download target in the app data directory and for the
        /// cached copy in the user files directory.
        /// </summary>
        private const string LatestPolicyFileName = "latest_policy.cab";
        private readonly IApiClient _apiClient;
        private readonly IFileSystemClient _fileSystemClient;
        private readonly IPolicyDataStore _policyDataStore;
        private readonly IUsageDataService _usageDataService;
        private readonly ProductPolicyClientOptions _options;

        /// <summary>
        /// Used only to tag log lines and usage-data exception properties with where a policy came
        /// from.
        /// </summary>
        private enum PolicySource
        {
            Downloaded,
            Cached,
            PreInstalled
        }

        public ProductPolicyClient(IApiClient apiClient, 
            IFileSystemClient fileSystemClient,
            IPolicyDataStore policyDataStore,
            IUsageDataService usageDataService,
            ProductPolicyClientOptions options)
        {
            _apiClient = apiClient;
            _fileSystemClient = fileSystemClient;
            _policyDataStore = policyDataStore;
            _usageDataService = usageDataService;
            _options = options;

            Log.Information($"Initializing {GetType().Name} with api: {options.ApiBase}");
        }

        public void LoadPolicies(bool internetAccessRestricted,
            string defaultPolicyCabFilePath,
            string userFilesDirectoryPath, 
            string productId, 
            string productVersion)
        {
            // With internet access restricted, neither the download nor the cached copy is read;
            // only the default policy is loaded.
            if (!internetAccessRestricted)
            {
                // The token pairs this enter event with the exit event below. If anything throws
                // in between, the exit event is never sent.
                var downloadPolicyFeatureToken = _usageDataService.FeatureEnterEvent(Feature.PolicyFilesDownload);

                // Blocks on the async download. The download returns null for the exceptions it
                // handles, and LoadPolicy treats null as no file. Any other exception surfaces
                // here wrapped in an AggregateException.
                var policyFilePath = DownloadLatestPolicyFile(productId, productVersion).Result;

                var remotePolicy = LoadPolicy(policyFilePath, PolicySource.Downloaded);

                if (remotePolicy != null)
                {
                    _policyDataStore.AddPolicy(remotePolicy);

                    // The file is moved only after it has loaded and validated, so the cache only
                    // ever holds a policy that passed every check.
                    var savedPolicyFilePath = Path.Combine(userFilesDirectoryPath, LatestPolicyFileName);

                    _fileSystemClient.MoveFile(policyFilePath, savedPolicyFilePath);

                    Log.Debug($"Saved downloaded policy file to '{savedPolicyFilePath}'.");
                }
                else
                {
                    // Reached when the download failed or the downloaded file was missing,
                    // unsigned, malformed, empty or invalid. The last successfully cached policy
                    // is used instead.
                    var localPolicyFilePath = Path.Combine(userFilesDirectoryPath, LatestPolicyFileName);

                    var localPolicy = LoadPolicy(localPolicyFilePath, PolicySource.Cached);

                    if (localPolicy != null)
                    {
                        _policyDataStore.AddPolicy(localPolicy);
                        Log.Debug($"Loaded cached policy from '{localPolicyFilePath}'.");
                    }
                }

                _usageDataService.FeatureExitEvent(downloadPolicyFeatureToken, Feature.PolicyFilesDownload);
            }

            // A missing or invalid default policy is not an error here; the store then holds at
            // most the remote or cached policy.
            var defaultPolicy = LoadPolicy(defaultPolicyCabFilePath, PolicySource.PreInstalled);

            if (defaultPolicy == null)
            {
                return;
            }

            _policyDataStore.AddPolicy(defaultPolicy);
            Log.Debug($"Loaded pre-installed policy from '{defaultPolicyCabFilePath}'.");
        }

        /// <summary>
        /// Substitutes productId for {0} and productVersion for {1} in the configured Query, then
        /// prefixes ApiBase with a slash. For example, ApiBase "base", Query "p/{0}/{1}", product
        /// "A" and version "1.0" give "base/p/A/1.0".
        /// </summary>
        private string FormatQuery(string productId, string productVersion)
        {
            var path = string.Format(_options.Query, productId, productVersion);

            var query = $"{_options.ApiBase}/{path}";

            // Formatting again with no arguments still parses braces. A doubled brace collapses to
            // one, and a single brace throws FormatException, which the download's exception
            // filter does not catch.
            return string.Format(query);
        }

        /// <summary>
        /// Downloads into the app data directory and returns that path, or null after logging and
        /// reporting the failure.
        /// </summary>
        private async Task<string> DownloadLatestPolicyFile(string productId, string productVersion)
        {
            Log.Information($"{GetType().Name}: getting data at: {DateTimeOffset.Now}");

            try
            {
                var query = FormatQuery(productId, productVersion);
                var targetFilePath = Path.Combine(AppDataDirectory.Path, LatestPolicyFileName);
                await _apiClient.DownloadAsync(query, targetFilePath);

                Log.Debug($"Downloaded policy file: '{targetFilePath}'");
                return targetFilePath;
            }
            catch (Exception exception) when (
                exception is HttpRequestException 
                || exception is InvalidOperationException 
                || exception is NotSupportedException)
            {
                Log.Error(exception.Message ?? "");
                _usageDataService.DotNetExceptionEvent(exception);
            }

            return null;
        }

        /// <summary>
        /// Returns a fully checked policy, or null when the file is absent, unsigned, not valid
        /// JSON, empty or fails validation. The checks run in that order, so contents are only read
        /// once the signature is verified.
        /// </summary>
        private Policy LoadPolicy(string fileName, PolicySource policySource)
        {
            if (fileName == null
                ||  !_fileSystemClient.FileExists(fileName))
            {
                return null;
            }

            // Any status other than Verified is rejected, including the default Unknown.
            if (_fileSystemClient.ValidateFileSignature(fileName).SignatureVerificationStatus !=
                SignatureVerificationStatus.Verified)
            {
                return null;
            }

            // The policy is read as JSON text from inside the cab file.
            var policyJson = _fileSystemClient.LoadFromCabFile(fileName);

            Policy policy;

            try
            {
                policy = JsonConvert.DeserializeObject<Policy>(policyJson);
            }
            catch (JsonException exception)
            {
                Log.Debug($"Error while deserializing the contents of '{fileName}'.");
                var customProperties = new Dictionary<string, string>
                {
                    {"PolicySource", policySource.ToString() }
                };
                _usageDataService.DotNetExceptionEvent(exception, customProperties);
                return null;
            }

            // JsonConvert returns null for empty or whitespace input instead of throwing.
            if (policy == null)
            {
                // Deserialization returned null. Most likely because the downloaded file is empty, which is allowed.
                return null;
            }

            var policyValidationContext = new ValidationContext(policy);

            try
            {
                // With validateAllProperties set to true, every validation attribute on the
                // policy's properties is checked, not only Required. The first failure throws
                // ValidationException.
                Validator.ValidateObject(policy, policyValidationContext, true);
            }
            catch (ValidationException exception)
            {
                Log.Debug(
                    $"{policySource} policy validation error. Policy loaded from '{fileName}'.");

                Log.Debug(exception.Message);

                var customProperties = new Dictionary<string, string>
                {
                    {"PolicySource", policySource.ToString() }
                };

                _usageDataService.DotNetExceptionEvent(exception, customProperties);

                return null;
            }

            return policy;
        }
    }
}
