/*
 * Builds signed policy cabs in a temporary environment, wires the engine's services, loads the
 * policies as the engine does at start and asks ComplianceController for operating-system or
 * database answers. CheckOs sets the license model and type on InitializeData before the
 * controller is built, because the rule evaluation settings are taken from InitializeData at
 * wiring time. The tests cover procedure choice, expiry, match counts, the database workflow,
 * fallback to a later policy and the case with no usable policy.
 */
using System;
using CertifiedVersionEngine.DataModel.Enums;
using CertifiedVersionEngine.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Action = CertifiedVersionEngine.DataModel.Enums.Action;

namespace CertifiedVersionEngine.Tests
{
    /// <summary>
    /// The engine's compliance answers, through the controller and the classes Program wires.
    /// </summary>
    public class ComplianceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own folder. Dispose
        /// removes that folder and any processes the environment started.
        /// </summary>
        private readonly EngineTestEnvironment _environment = new EngineTestEnvironment();

        public void Dispose() => _environment.Dispose();

        private ComplianceResult CheckOs(JObject policy, LicenseModel licenseModel = LicenseModel.Any, LicenseType licenseType = LicenseType.Any)
        {
            // A new cab is made on each call, so each check loads just the policy passed in.
            var initializeData = _environment.InitializeData(_environment.MakeCab(policy, "policy.cab"));
            initializeData.LicenseModel = licenseModel;
            initializeData.LicenseType = licenseType;
            return _environment.Controller(initializeData).CheckOsCompliance();
        }

        private static JObject WithProcedures(params object[] procedures)
        {
            // Writes the procedures into the OnSuccess context of the first rule. With the default
            // registry values that rule matches, as the NonCompliant answers below depend on.
            var policy = EngineTestEnvironment.ExamplePolicy();
            policy["operatingSystemPolicy"][0]["Rules"][0]["Actions"]["OnSuccess"]["Context"]["policyFailProcedures"] =
                JsonConvert.SerializeObject(new { procedures });
            return policy;
        }

        [Fact]
        public void OsComplianceChoosesTheProcedureForTheLicense()
        {
            // The policy is the same in both checks. The subscription/term license gets Warn while
            // the QuestKey term license gets Block with another message, so the procedure follows
            // the license.
            var result = CheckOs(EngineTestEnvironment.ExamplePolicy(), LicenseModel.Subscription, LicenseType.Term);
            Assert.Equal(ComplianceResult.ResultType.NonCompliant, result.Result);
            Assert.Equal(Action.Warn, result.Action);
            Assert.Equal("Windows 10 22H2 support ends soon.", result.Message);

            result = CheckOs(EngineTestEnvironment.ExamplePolicy(), LicenseModel.QuestKey, LicenseType.Term);
            Assert.Equal(ComplianceResult.ResultType.NonCompliant, result.Result);
            Assert.Equal(Action.Block, result.Action);
            Assert.Equal("Windows 10 22H2 is not supported.", result.Message);
        }

        [Fact]
        public void OsComplianceOfARuleWithoutActionIsCompliant()
        {
            // With these registry values the example policy is expected to answer Compliant.
            _environment.WriteRegistry("6.3", 10, 0, "22631", "Client");
            Assert.Equal(ComplianceResult.ResultType.Compliant, CheckOs(EngineTestEnvironment.ExamplePolicy()).Result);
        }

        [Fact]
        public void ProcedureNotYetExpiredWarns()
        {
            // The block procedure expires thirty days from now, so the answer is expected to come
            // down to Warn with no message. Once the date has passed, Block and its message apply.
            var result = CheckOs(WithProcedures(new { action = "block", licenseModel = "any", licenseType = "any", message = "Blocked.", expirationDate = DateTime.Today.AddDays(30) }));
            Assert.Equal(ComplianceResult.ResultType.NonCompliant, result.Result);
            Assert.Equal(Action.Warn, result.Action);
            Assert.Null(result.Message);

            result = CheckOs(WithProcedures(new { action = "block", licenseModel = "any", licenseType = "any", message = "Blocked.", expirationDate = DateTime.Today.AddDays(-1) }));
            Assert.Equal(Action.Block, result.Action);
            Assert.Equal("Blocked.", result.Message);
        }

        [Fact]
        public void TwoMatchingRulesAreAnError()
        {
            var policy = EngineTestEnvironment.ExamplePolicy();
            // Making the second rule match as well gives two matches on the default registry, and
            // that is an Error whose message states the count. No match at all is also an Error.
            policy["operatingSystemPolicy"][0]["Rules"][1]["Expression"] = "input1.MajorVersionNumber == 10";
            var result = CheckOs(policy);
            Assert.Equal(ComplianceResult.ResultType.Error, result.Result);
            Assert.Equal("2 matching rules found.", result.Message);

            policy["operatingSystemPolicy"][0]["Rules"][0]["Expression"] = "false";
            policy["operatingSystemPolicy"][0]["Rules"][1]["Expression"] = "false";
            Assert.Equal("No matching rules found.", CheckOs(policy).Message);
        }

        [Fact]
        public void DbComplianceFollowsTheOracleWorkflow()
        {
            var controller = _environment.Controller(_environment.InitializeData(_environment.MakeCab(EngineTestEnvironment.ExamplePolicy(), "policy.cab")));
            Assert.Equal(ComplianceResult.ResultType.Compliant, controller.CheckDbCompliance("Oracle", "19.3.0.0").Result);

            var result = controller.CheckDbCompliance("Oracle", "12.2.0.1");
            Assert.Equal(ComplianceResult.ResultType.NonCompliant, result.Result);
            Assert.Equal(Action.Block, result.Action);

            // A one-part version and an unknown platform both throw ArgumentException from the
            // controller rather than returning an Error result.
            Assert.Throws<ArgumentException>(() => controller.CheckDbCompliance("Oracle", "12"));
            Assert.Throws<ArgumentException>(() => controller.CheckDbCompliance("Foo", "19.3.0.0"));
        }

        [Fact]
        public void BadRuleExpressionFallsThroughToTheNextPolicy()
        {
            var bad = EngineTestEnvironment.ExamplePolicy();
            bad["productName"] = "Bad";
            // A member the input lacks makes the first policy's rule fail to evaluate. The Block
            // answer shows the pre-installed policy was used next.
            bad["operatingSystemPolicy"][0]["Rules"][0]["Expression"] = "input1.NoSuchMember == 10";
            var initializeData = _environment.InitializeData(_environment.MakeCab(EngineTestEnvironment.ExamplePolicy(), "good.cab"));
            initializeData.UserFilesPath = _environment.UserFilesPath;
            // The cached download comes before the pre-installed policy.
            System.IO.File.Copy(_environment.MakeCab(bad, "bad.cab"), System.IO.Path.Combine(_environment.UserFilesPath, "latest_policy.cab"));
            initializeData.InternetAccessRestricted = false;

            var result = _environment.Controller(initializeData).CheckOsCompliance();
            Assert.Equal(ComplianceResult.ResultType.NonCompliant, result.Result);
            Assert.Equal(Action.Block, result.Action);
        }

        [Fact]
        public void NoValidPolicyIsNotActionable()
        {
            // A null default policy path and an empty user folder leave nothing to load. Even a
            // database check then returns Error with NotActionable.
            var result = _environment.Controller(_environment.InitializeData(null)).CheckDbCompliance("Oracle", "19.3.0.0");
            Assert.Equal(ComplianceResult.ResultType.Error, result.Result);
            Assert.Equal(Action.NotActionable, result.Action);
            Assert.Equal("No valid policy found.", result.Message);
        }
    }
}
