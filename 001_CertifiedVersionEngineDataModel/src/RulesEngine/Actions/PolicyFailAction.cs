/*
 * RulesEngine custom action that picks the fail procedure best matching the license model and type
 * given at construction. It reads a JSON string stored under the policyFailProcedures context key,
 * deserializes it to PolicyProcedures, keeps entries whose model and type equal the configured
 * ones or are Any, and returns the most specific.
 */
using System.Linq;
using System.Threading.Tasks;
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.DataModel.Utils;
using Newtonsoft.Json;
using RulesEngine.Actions;
using RulesEngine.Models;

namespace CertifiedVersionEngine.DataModel.RulesEngine.Actions
{
    public class PolicyFailAction : ActionBase
    {
        private readonly LicenseModel _licenseModel;
        private readonly LicenseType _licenseType;

        public PolicyFailAction(LicenseModel licenseModel, LicenseType licenseType)
        {
            _licenseModel = licenseModel;
            _licenseType = licenseType;
        }

        public static string GetActionName() => Constants.PolicyFailActionName;
        /// <summary>
        /// The key under which rules put the procedures JSON.
        /// </summary>
        public static string GetContextName() => Constants.PolicyFailActionContext;

        public override ValueTask<object> Run(ActionContext context, RuleParameter[] ruleParameters)
        {
            var policyProcedures = context.GetContext<string>(GetContextName());
            // If no entry matches, FirstOrDefault yields null, which becomes the action's result.
            var procedure = JsonConvert.DeserializeObject<PolicyProcedures>(policyProcedures).Procedures
                .Where(x => ((x.LicenseModel == _licenseModel && (x.LicenseType == LicenseType.Any || x.LicenseType == _licenseType) ||
                             (x.LicenseModel == LicenseModel.Any && (x.LicenseType == LicenseType.Any || x.LicenseType == _licenseType)))))
                .OrderBy(x =>
                {
                    // Ranks exact model and type first, then exact model with Any type, then Any
                    // model with exact type, then Any/Any; e.g. for Subscription/Term,
                    // Subscription/Any beats Any/Term.
                    if (x.LicenseModel == _licenseModel && x.LicenseType == _licenseType) return 1;
                    if (x.LicenseModel == _licenseModel && x.LicenseType == LicenseType.Any) return 2;
                    if (x.LicenseModel == LicenseModel.Any && x.LicenseType == _licenseType) return 3;
                    return 4;
                })
                .FirstOrDefault();

            return new ValueTask<object>(procedure);
        }
    }
}
