/*
 * Builds the RulesEngine settings used by every evaluation. ExpressionUtils is made callable from
 * rule expressions, and a factory that creates a PolicyFailAction bound to the given license model
 * and type is registered under that action's name. Turning off EnableExceptionAsErrorMessage makes
 * rule failures throw instead of becoming error messages.
 */
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.DataModel.RulesEngine.Actions;
using RulesEngine.Actions;
using RulesEngine.Models;
using System;
using System.Collections.Generic;
using RulesEngine.HelperFunctions;

namespace CertifiedVersionEngine.PolicyHandler
{
    public class RuleEvaluationSettings
    {
        public RuleEvaluationSettings(LicenseModel licenseModel, LicenseType licenseType)
        {
            Settings = new ReSettings
            {
                CustomTypes = new[] { typeof(ExpressionUtils) },
                CustomActions = new Dictionary<string, Func<ActionBase>>
                    {{PolicyFailAction.GetActionName(), () => new PolicyFailAction(licenseModel, licenseType)}},
                EnableExceptionAsErrorMessage = false
            };
        }
        public ReSettings Settings { get; }
    }
}
