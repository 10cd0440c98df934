/*
 * Checks how PolicyFailAction picks one procedure from a serialized list for a given license model
 * and type. Choose puts a shared five-entry list in an ActionContext under the
 * policyFailProcedures key, runs the action and returns the chosen procedure's message, so each
 * assertion pins which entry wins.
 */
using System.Collections.Generic;
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.DataModel.RulesEngine.Actions;
using Newtonsoft.Json;
using RulesEngine.Actions;
using RulesEngine.Models;
using Xunit;

namespace CertifiedVersionEngine.DataModel.Tests
{
    public class PolicyFailActionTests
    {
        /// <summary>
        /// Each message spells out its own model/type pair, so the expected text in an assertion
        /// shows directly which entry was chosen.
        /// </summary>
        private static readonly string AllProcedures = JsonConvert.SerializeObject(new
        {
            procedures = new[]
            {
                new { action = "block", licenseModel = "any", licenseType = "any", message = "any/any" },
                new { action = "warn", licenseModel = "subscription", licenseType = "term", message = "subscription/term" },
                new { action = "allow", licenseModel = "subscription", licenseType = "any", message = "subscription/any" },
                new { action = "warn", licenseModel = "any", licenseType = "perpetualOnMaintenance", message = "any/perpetualOnMaintenance" },
                new { action = "block", licenseModel = "questKey", licenseType = "term", message = "questKey/term" }
            }
        });

        private static string Choose(LicenseModel licenseModel, LicenseType licenseType)
        {
            var context = new ActionContext(new Dictionary<string, object> { { "policyFailProcedures", AllProcedures } }, null);
            // Run returns a task and Result blocks on it; if no procedure comes back, the
            // null-conditional makes Choose return null.
            var procedure = (PolicyProcedure)new PolicyFailAction(licenseModel, licenseType).Run(context, new RuleParameter[0]).Result;
            return procedure?.Message;
        }

        [Fact]
        public void ChoosesTheClosestProcedureForTheLicense()
        {
            Assert.Equal("subscription/term", Choose(LicenseModel.Subscription, LicenseType.Term));
            // There is no subscription entry for PerpetualOffMaintenance, so the subscription/any
            // entry is preferred over any/any.
            Assert.Equal("subscription/any", Choose(LicenseModel.Subscription, LicenseType.PerpetualOffMaintenance));
            Assert.Equal("any/perpetualOnMaintenance", Choose(LicenseModel.LicenseValidator, LicenseType.PerpetualOnMaintenance));
            // questKey/term matches the type but not the model, so Any/Any is the one left.
            Assert.Equal("any/any", Choose(LicenseModel.LicenseValidator, LicenseType.Term));
        }
    }
}
