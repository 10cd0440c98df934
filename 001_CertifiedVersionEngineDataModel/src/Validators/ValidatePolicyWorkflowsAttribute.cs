/*
 * Base check for a list of RulesEngine workflows; each subclass picks the enum of allowed workflow
 * names and says whether a null or empty list is acceptable. IsValid walks the workflows in order
 * and stops at the first problem: an unknown name, a workflow with no rules, or a policy fail
 * action whose procedures are missing, malformed or invalid. Rules are walked depth-first through
 * nested Rules. Each fail action's context string is deserialized into PolicyProcedures and
 * checked against its annotations. A set ErrorMessage replaces the generated messages, but errors
 * from the procedures' own annotations are returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using CertifiedVersionEngine.DataModel.RulesEngine.Actions;
using CertifiedVersionEngine.DataModel.Utils;
using Newtonsoft.Json;
using RulesEngine.Actions;
using RulesEngine.Models;

namespace CertifiedVersionEngine.DataModel.Validators
{
    public abstract class ValidatePolicyWorkflowsAttribute : ValidationAttribute
    {
        /// <summary>
        /// True lets a null or empty workflow list pass; false reports it using
        /// NoWorkflowsErrorMessage.
        /// </summary>
        protected abstract bool AllowNullOrEmptyWorkflows();
        /// <summary>
        /// Enum type whose declared member names are the only accepted workflow names; the same
        /// names are listed in the error text.
        /// </summary>
        protected abstract Type WorkflowNameValidatorType();

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value is IEnumerable<WorkflowRules> ruleWorkflows && ruleWorkflows.Any())
            {
                foreach (var workflow in ruleWorkflows)
                {
                    // Only a declared name passes, matched case-sensitively: a missing name,
                    // numeric strings and comma-joined names, which Enum.Parse takes, are refused.
                    if (workflow.WorkflowName == null || !Enum.IsDefined(WorkflowNameValidatorType(), workflow.WorkflowName))
                    {
                        // Enum.GetNames supplies the allowed names, joined with a
                        // quote-comma-quote separator; two members A and B become A", "B.
                        return new ValidationResult(ErrorMessage ?? string.Format(Constants.InvalidWorkflowName, workflow.WorkflowName, string.Join("\", \"", Enum.GetNames(WorkflowNameValidatorType()))));
                    }

                    // A workflow whose Rules list is null or empty fails even when its name is
                    // valid.
                    if (workflow.Rules == null || !workflow.Rules.Any())
                    {
                        return new ValidationResult(ErrorMessage ?? Constants.NoRulesErrorMessage);
                    }

                    // The first rule error in any workflow ends the whole check, so later
                    // workflows are not examined.
                    var validate = ValidateRules(workflow.Rules);
                    if (validate != ValidationResult.Success)
                    {
                        return validate;
                    }
                }
            }
            else if (!AllowNullOrEmptyWorkflows())
            {
                // Reached for a null, empty or non-WorkflowRules value when the subclass disallows
                // it; DisplayName fills the format.
                return new ValidationResult(ErrorMessage ?? string.Format(Constants.NoWorkflowsErrorMessage, validationContext.DisplayName));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Checks the rules in order and returns the first failure; through ValidateRule this
        /// recurses into child rules at any depth.
        /// </summary>
        private ValidationResult ValidateRules(IEnumerable<Rule> rules)
        {
            foreach (var rule in rules)
            {
                var validationResult = ValidateRule(rule);
                if (validationResult != ValidationResult.Success)
                {
                    return validationResult;
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// A rule's own actions are checked before its children, so an error in a parent hides any
        /// errors below it.
        /// </summary>
        private ValidationResult ValidateRule(Rule rule)
        {
            if (rule.Actions != null)
            {
                var validationResult = ValidateActions(rule.Actions);
                if (validationResult != ValidationResult.Success)
                {
                    return validationResult;
                }
            }

            if (rule.Rules != null)
            {
                return ValidateRules(rule.Rules);
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Wraps the contexts of the policy fail actions in ActionContext and returns the first
        /// error found among them.
        /// </summary>
        private ValidationResult ValidateActions(RuleActions actions)
        {
            // Only policy fail actions are checked, on success or on failure; other action names
            // pass as they stand.
            var actionContexts = new[] { actions.OnSuccess, actions.OnFailure }
                .Where(x => x != null && x.Name == PolicyFailAction.GetActionName())
                .Select(x => new ActionContext(x.Context, null))
                .ToList();

            if (!actionContexts.Any())
            {
                return ValidationResult.Success;
            }

            foreach (var actionContext in actionContexts)
            {
                string policyProceduresString = null;

                try
                {
                    // An ArgumentException from GetContext is reported as the required context
                    // being absent.
                    policyProceduresString = actionContext.GetContext<string>(PolicyFailAction.GetContextName());
                }
                catch (ArgumentException)
                {
                    return new ValidationResult(ErrorMessage ?? $"'{PolicyFailAction.GetActionName()}' action does not have required context '{PolicyFailAction.GetContextName()}'");
                }

                PolicyProcedures policyProcedures;
                try
                {
                    // Malformed JSON raises a JsonException, which becomes a result quoting the
                    // parser's message.
                    policyProcedures = JsonConvert.DeserializeObject<PolicyProcedures>(policyProceduresString);
                }
                catch (JsonException exception)
                {
                    return new ValidationResult(ErrorMessage ?? $"'{PolicyFailAction.GetActionName()}' action context '{PolicyFailAction.GetContextName()}' is not valid: {exception.Message}");
                }
                var context = new ValidationContext(policyProcedures);
                var results = new List<ValidationResult>();
                // Runs every annotation on PolicyProcedures, so the Any/Any entry, distinct-pair
                // and per-item checks all apply here.
                Validator.TryValidateObject(policyProcedures, context, results, true);

                if (results.Count > 0)
                {
                    // Only the first error is returned, unwrapped, and ErrorMessage does not
                    // replace it; a second fail action is checked only if the first one passes.
                    return results[0];
                }
            }

            return ValidationResult.Success;
        }
    }
}
