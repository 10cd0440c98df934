/*
 * Evaluates a policy's workflow rules against a loaded OS or database server version and returns a
 * compliance result.
 */
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.Models;
using RulesEngine.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using DatabaseServer = CertifiedVersionEngine.DataModel.Database;
using OperatingSystem = CertifiedVersionEngine.DataModel.OperatingSystem;

namespace CertifiedVersionEngine.PolicyHandler
{
    public interface IRuleEvaluator
    {
        /// <summary>
        /// Asynchronous; ComplianceController blocks on the task and takes an Error result as the
        /// cue to try the next policy.
        /// </summary>
        Task<ComplianceResult> EvaluateOsPolicyAsync(IEnumerable<WorkflowRules> rules, OperatingSystemWorkflow operatingSystemWorkflow, OperatingSystem operatingSystem);

        Task<ComplianceResult> EvaluateDbServerPolicyAsync(IEnumerable<WorkflowRules> rules, DatabaseServerWorkflow databaseServerWorkflow, DatabaseServer database);
    }
}
