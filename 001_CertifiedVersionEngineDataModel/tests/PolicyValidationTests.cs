/*
 * Runs data-annotation validation on Policy objects built from the example JSON files, and on
 * small annotated classes, and checks the exact error texts. Most tests load the valid example
 * policy as a JObject, change one node, convert it to Policy and compare the whole list of
 * messages, so an extra or reworded error makes them fail. Nested failures come back as a
 * CompositeValidationResult, and only its own message appears in the flat list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using CertifiedVersionEngine.DataModel;
using CertifiedVersionEngine.DataModel.Exceptions;
using CertifiedVersionEngine.DataModel.HttpApi;
using CertifiedVersionEngine.DataModel.Validators;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CertifiedVersionEngine.DataModel.Tests
{
    public class PolicyValidationTests
    {
        /// <summary>
        /// Passing true validates the attributes of every property, not only Required. The bool
        /// result is dropped because callers inspect the collected results.
        /// </summary>
        private static List<ValidationResult> Validate(object instance)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(instance, new ValidationContext(instance), results, true);
            return results;
        }

        /// <summary>
        /// Each call reads a fresh copy, so a test can change the tree without affecting the next
        /// call.
        /// </summary>
        private static JObject ExamplePolicy() =>
            JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "example", "policy.json")));

        /// <summary>
        /// Only top-level messages are kept; the inner Results of a CompositeValidationResult are
        /// not flattened in.
        /// </summary>
        private static List<string> ValidatePolicy(JObject policyJson) =>
            Validate(policyJson.ToObject<Policy>()).Select(result => result.ErrorMessage).ToList();

        /// <summary>
        /// Builds the string form that a policyFailProcedures context value takes. For example, one
        /// entry gives {"procedures":[{...}]}.
        /// </summary>
        private static string Procedures(params object[] procedures) =>
            JsonConvert.SerializeObject(new { procedures });

        private static JObject WithWindowsAction(JObject action)
        {
            var policy = ExamplePolicy();
            // Replaces the Actions object of the first rule of the first operating-system
            // workflow. The example file must keep that shape for these index paths to resolve.
            policy["operatingSystemPolicy"][0]["Rules"][0]["Actions"] = action;
            return policy;
        }

        [Fact]
        public void ExamplePoliciesValidateWithAllTheirAnnotations()
        {
            Assert.Empty(ValidatePolicy(ExamplePolicy()));

            var invalid = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "example", "invalid-policy.json")));
            var errors = ValidatePolicy(invalid);
            // The invalid example is expected to give exactly three errors: one for the product
            // id, one for the product version and one for the workflow name.
            Assert.Equal(3, errors.Count);
            Assert.Contains(errors, error => error.StartsWith("'ProductId' must be a lowercase"));
            Assert.Contains("'ProductVersion' must be a valid, 3-part version; e.g. '1.2.3.4' is a valid, 4-part version", errors);
            Assert.Contains("'WorkflowName' \"Linux\" must be one of \"Windows\"", errors);
        }

        [Fact]
        public void WorkflowValidatorChecksNamesAndRules()
        {
            var policy = ExamplePolicy();
            // Each policy list checks names against its own allowed set, so a name that is valid
            // in the operating-system list is rejected in the database list.
            policy["databaseServerPolicy"][0]["WorkflowName"] = "Windows";
            Assert.Equal(new[] { "'WorkflowName' \"Windows\" must be one of \"Oracle\"" }, ValidatePolicy(policy));

            policy = ExamplePolicy();
            policy["operatingSystemPolicy"][0]["Rules"] = new JArray();
            Assert.Equal(new[] { "Workflow 'Rules' cannot be null or empty" }, ValidatePolicy(policy));

            policy = ExamplePolicy();
            policy["operatingSystemPolicy"] = new JArray();
            // An empty operating-system list fails at the policy level, while an empty Rules array
            // fails inside the workflow, so the two cases give different messages.
            Assert.Equal(new[] { "'OperatingSystemPolicy' cannot be null or empty" }, ValidatePolicy(policy));

            // Database policies may be left out.
            policy = ExamplePolicy();
            policy.Remove("databaseServerPolicy");
            Assert.Empty(ValidatePolicy(policy));
        }

        [Fact]
        public void PolicyFailActionNeedsItsContextOnSuccessOrOnFailure()
        {
            // The context is not empty; it only lacks the specific key, and that missing key alone
            // is reported.
            var missingContext = new JObject { ["Name"] = "PolicyFail", ["Context"] = new JObject { ["other"] = "x" } };
            var expected = new[] { "'PolicyFail' action does not have required context 'policyFailProcedures'" };
            Assert.Equal(expected, ValidatePolicy(WithWindowsAction(new JObject { ["OnSuccess"] = missingContext })));
            Assert.Equal(expected, ValidatePolicy(WithWindowsAction(new JObject { ["OnFailure"] = missingContext })));

            // Other actions pass as they stand.
            var other = new JObject { ["Name"] = "OutputExpression", ["Context"] = new JObject() };
            Assert.Empty(ValidatePolicy(WithWindowsAction(new JObject { ["OnSuccess"] = other })));
        }

        [Fact]
        public void ProceduresNeedADefaultAndNoDuplicates()
        {
            JObject Action(string procedures) => new JObject
            {
                ["OnSuccess"] = new JObject { ["Name"] = "PolicyFail", ["Context"] = new JObject { ["policyFailProcedures"] = procedures } }
            };

            // The only entry has model subscription, so there is no Any/Any default and only that
            // error is expected.
            var noDefault = Procedures(new { action = "block", licenseModel = "subscription", licenseType = "any" });
            Assert.Equal(new[] { "'Procedures' must have a default procedure, i.e. one where LicenseModel = Any and LicenseType = Any" },
                ValidatePolicy(WithWindowsAction(Action(noDefault))));

            var duplicates = Procedures(new { action = "block", licenseModel = "any", licenseType = "any" },
                new { action = "warn", licenseModel = "any", licenseType = "any" });
            Assert.Equal(new[] { "'Procedures' must not contain duplicate entries for any license model and license type combination" },
                ValidatePolicy(WithWindowsAction(Action(duplicates))));

            var missingAction = Procedures(new { licenseModel = "any", licenseType = "any" });
            // An entry without an action fails inside the procedure list. The result is therefore
            // one composite with a generic top message, and the detail sits in its Results.
            var composite = Assert.IsType<CompositeValidationResult>(Validate(WithWindowsAction(Action(missingAction)).ToObject<Policy>()).Single());
            Assert.Equal("Validation for Procedures failed!", composite.ErrorMessage);
        }

        private class Versioned
        {
            [ValidateVersion(NumberOfParts = 3)]
            public Version Version { get; set; }
        }

        /// <summary>
        /// NumberOfParts = 5 is a count the attribute refuses to work with, which the test below
        /// expects to throw.
        /// </summary>
        private class BadlyConfigured
        {
            [ValidateVersion(NumberOfParts = 5)]
            public Version Version { get; set; }
        }

        [Fact]
        public void ValidateVersionCountsParts()
        {
            Assert.Empty(Validate(new Versioned { Version = new Version(1, 2, 3) }));
            Assert.Single(Validate(new Versioned { Version = new Version(1, 2) }));
            Assert.Single(Validate(new Versioned { Version = new Version(1, 2, 3, 4) }));
            Assert.Equal("Property 'Version' is not of type System.Version", Validate(new Versioned()).Single().ErrorMessage);
            // An unsupported part count throws ValidateVersionAttributeException during validation
            // instead of adding a result.
            Assert.Throws<ValidateVersionAttributeException>(() => Validate(new BadlyConfigured { Version = new Version(1, 2, 3) }));

            var oracle = new OracleDatabase { Version = new Version(19, 3, 0) };
            // OracleDatabase's own annotation asks for four parts, so a three-part version gives
            // exactly one error.
            Assert.Equal("'Version' must be a valid, 4-part version; e.g. '1.2.3.4' is a valid, 4-part version", Validate(oracle).Single().ErrorMessage);
        }
    }
}
