/*
 * Serves two HTTP GET endpoints that check the local operating system, or a named database server,
 * against the stored policies. Each request brackets its work with usage-data enter and exit
 * events and loads the version and workflow from IVersionEngine. It then tries each policy of the
 * matching kind in store order until one yields a result other than Error. That result is
 * returned. If every policy errors, the last error is returned, and if no policy matches, a
 * NotActionable error says none was found.
 */
using CertifiedVersionEngine.Client.UsageData;
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.DataModel.HttpApi;
using CertifiedVersionEngine.Models;
using CertifiedVersionEngine.PolicyHandler;
using CertifiedVersionEngine.VersionHandler;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using DatabaseServer = CertifiedVersionEngine.DataModel.Database;
using OperatingSystem = CertifiedVersionEngine.DataModel.OperatingSystem;

namespace CertifiedVersionEngine.Controllers
{
    public class ComplianceController : Controller
    {
        private readonly IPolicyDataStore _policyDataStore;
        private readonly IRuleEvaluator _ruleEvaluator;
        private readonly IUsageDataService _usageDataService;
        private readonly IVersionEngine _versionEngine;

        public ComplianceController(IPolicyDataStore policyDataStore, IRuleEvaluator ruleEvaluator, IUsageDataService usageDataService, IVersionEngine versionEngine)
        {
            _policyDataStore = policyDataStore;
            _ruleEvaluator = ruleEvaluator;
            _usageDataService = usageDataService;
            _versionEngine = versionEngine;
        }

        [HttpGet]
        [Route("oscompliance")]
        public ComplianceResult CheckOsCompliance()
        {
            var osComplianceFunctionId = _usageDataService.FeatureEnterEvent(Feature.OsComplianceFunction);

            OperatingSystem operatingSystem = _versionEngine.LoadOperatingSystemVersion();
            OperatingSystemWorkflow operatingSystemWorkflow = _versionEngine.LoadOperatingSystemWorkflow();
            
            ComplianceResult result = null;
            // Policies without an OS part are skipped. If policy A yields Error and B does not,
            // B's result is returned and later policies are never evaluated.
            foreach (var policy in _policyDataStore.GetPolicies().Where(policy => policy.OperatingSystemPolicy is not null))
            {
                // The evaluation task is waited on through .Result, which keeps the action
                // synchronous. Each pass overwrites result, so when every policy errors, the last
                // error remains.
                result = _ruleEvaluator.EvaluateOsPolicyAsync(policy.OperatingSystemPolicy, operatingSystemWorkflow, operatingSystem).Result;
                if (result.Result is not ComplianceResult.ResultType.Error)
                    break;
            }

            // Uses the id from the enter event so that the two events pair up.
            _usageDataService.FeatureExitEvent(osComplianceFunctionId, Feature.OsComplianceFunction);

            // Null only when no policy had an OS part.
            return result ?? new ComplianceResult
            {
                Action = Action.NotActionable,
                Result = ComplianceResult.ResultType.Error,
                Message = "No valid policy found."
            };
        }

        [HttpGet]
        [Route("dbcompliance")]
        public ComplianceResult CheckDbCompliance(string platform, string version)
        {
            var dbComplianceFunctionId = _usageDataService.FeatureEnterEvent(Feature.DatabaseComplianceFunction);

            // The workflow is resolved first because LoadDatabaseServerVersion takes it together
            // with the raw version string.
            DatabaseServerWorkflow databaseServerWorkflow = _versionEngine.LoadDatabaseServerWorkflow(platform);
            DatabaseServer database = _versionEngine.LoadDatabaseServerVersion(databaseServerWorkflow, version);
            
            ComplianceResult result = null;
            foreach (var policy in _policyDataStore.GetPolicies().Where(policy => policy.DatabaseServerPolicy is not null))
            {
                result = _ruleEvaluator.EvaluateDbServerPolicyAsync(policy.DatabaseServerPolicy, databaseServerWorkflow, database).Result;
                if (result.Result is not ComplianceResult.ResultType.Error)
                    break;
            }

            _usageDataService.FeatureExitEvent(dbComplianceFunctionId, Feature.DatabaseComplianceFunction);

            // Same fallback as the OS check, used when no policy has a database part.
            return result ?? new ComplianceResult
            {
                Action = Action.NotActionable,
                Result = ComplianceResult.ResultType.Error,
                Message = "No valid policy found."
            };
        }
    }
}
