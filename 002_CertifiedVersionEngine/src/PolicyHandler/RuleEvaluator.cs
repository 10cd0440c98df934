/*
 * Runs workflow rules against operating-system or database data through RulesEngine and turns the
 * rule results into a ComplianceResult. Each evaluation is wrapped in usage-data feature enter and
 * exit events. Exactly one successful rule must match. If its action output is null the result is
 * Compliant; otherwise the output is a PolicyProcedure that decides a NonCompliant result's action
 * and message. A RuleException becomes an Error result, while other exceptions propagate and skip
 * the exit event.
 */
using CertifiedVersionEngine.Client.UsageData;
using CertifiedVersionEngine.DataModel;
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.Models;
using RulesEngine.Extensions;
using RulesEngine.Models;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core.Exceptions;
using RulesEngine.Exceptions;
using System.Threading.Tasks;

namespace CertifiedVersionEngine.PolicyHandler
{
    public class RuleEvaluator : IRuleEvaluator
    {
        private readonly RuleEvaluationSettings _ruleEvaluationSettings;
        private readonly IUsageDataService _usageDataService;

        public RuleEvaluator(RuleEvaluationSettings ruleEvaluationSettings , IUsageDataService usageDataService)
        {
            _ruleEvaluationSettings = ruleEvaluationSettings;
            _usageDataService = usageDataService;
        }

        public async Task<ComplianceResult> EvaluateOsPolicyAsync(IEnumerable<WorkflowRules> rules,
            OperatingSystemWorkflow operatingSystemWorkflow,
            OperatingSystem operatingSystem)
        {
            System.Guid featureToken = _usageDataService.FeatureEnterEvent(Feature.OperatingSystemRuleEvaluation);

            // A fresh engine is built on every call, but all engines share the same settings
            // object.
            var engine = new RulesEngine.RulesEngine(rules.ToArray(),
                _ruleEvaluationSettings.Settings);

            List<RuleResultTree> resultList = null;
            ComplianceResult complianceResult = null;
            try
            {
                // The workflow enum's name selects the workflow, so it must equal a WorkflowName
                // in the supplied rules.
                resultList = await engine
                    .ExecuteAllRulesAsync(operatingSystemWorkflow.ToString(), operatingSystem);
            }
            catch (RuleException e)
            {
                Log.Information(e.Message);
                complianceResult = new ComplianceResult
                {
                    Result = ComplianceResult.ResultType.Error,
                    Message = e.Message
                };
            }

            if (resultList != null)
            {
                complianceResult = GetComplianceResult(resultList);
            }

            _usageDataService.FeatureExitEvent(featureToken, Feature.OperatingSystemRuleEvaluation);

            return complianceResult;
        }

        public async Task<ComplianceResult> EvaluateDbServerPolicyAsync(IEnumerable<WorkflowRules> rules,
            DatabaseServerWorkflow databaseServerWorkflow,
            Database database)
        {
            System.Guid featureToken = _usageDataService.FeatureEnterEvent(Feature.DatabaseServerRuleEvaluation);

            var engine = new RulesEngine.RulesEngine(rules.ToArray(),
                _ruleEvaluationSettings.Settings);

            // Created up front so the catch block can fill in Error. When results come back, it is
            // replaced by GetComplianceResult's result.
            var complianceResult = new ComplianceResult();
            List<RuleResultTree> resultList = null;
            try
            {
                resultList = await engine
                    .ExecuteAllRulesAsync(databaseServerWorkflow.ToString(), database);
            }
            catch (RuleException e)
            {
                Log.Information(e.Message);
                complianceResult.Result = ComplianceResult.ResultType.Error;
                complianceResult.Message = e.Message;
            }

            if (resultList != null)
            {
                complianceResult = GetComplianceResult(resultList);
            }

            _usageDataService.FeatureExitEvent(featureToken, Feature.DatabaseServerRuleEvaluation);

            return complianceResult;
        }

        /// <summary>
        /// Collects the action results of successful rules and requires exactly one. With three
        /// rules of which two succeed, the result is Error with "2 matching rules found."; with
        /// none, it is "No matching rules found."
        /// </summary>
        private static ComplianceResult GetComplianceResult(List<RuleResultTree> resultList)
        {
            var actionResults = resultList
                .Where(x => x.IsSuccess)
                .Select(x => x.ActionResult)
                .ToList();

            var actionResultsCount = actionResults.Count;

            if (actionResultsCount != 1)
            {
                return new ComplianceResult
                {
                    Result = ComplianceResult.ResultType.Error,
                    Message = (actionResultsCount == 0 ? "No" : $"{actionResultsCount}") + " matching rules found."
                };
            }

            ComplianceResult complianceResult = null;

            // OnSuccess calls back with the first successful rule's success event, or its rule
            // name if none is set. Because exactly one rule succeeded, the callback runs and
            // complianceResult is always set.
            resultList.OnSuccess((message) =>
            {
                var actionResult = actionResults[0];

                if (actionResult.Output == null)
                {
                    // If all checks are successful, a 'Compliant' result will be produced.
                    complianceResult = new ComplianceResult
                    {
                        Result = ComplianceResult.ResultType.Compliant,
                        Message = message
                    };

                    return;
                }

                // Otherwise, a NonCompliant result will be produced.
                var policyProcedure = (PolicyProcedure) actionResult.Output;

                complianceResult = new ComplianceResult
                {
                    Result = ComplianceResult.ResultType.NonCompliant
                };

                // An expiration date of today or later downgrades the outcome to Warn and leaves
                // Message null. For example, a date of tomorrow gives Warn, while a date of
                // yesterday or no date gives the procedure's own action.
                if (policyProcedure.ExpirationDate != null 
                    && policyProcedure.ExpirationDate.Value >= System.DateTime.Today)
                {
                    // If policy action had expiration date and that expiration date hasn't passed, consider the policy action Warn.
                    complianceResult.Action = Action.Warn;
                }
                else
                {
                    // A missing action falls back to default(Action), the enum's zero value.
                    complianceResult.Action = policyProcedure.Action ?? default;

                    if (policyProcedure.Message != null)
                    {
                        // A custom message was defined.
                        complianceResult.Message = policyProcedure.Message;
                    }
                }
            });
            
            return complianceResult;
        }
    }
}
