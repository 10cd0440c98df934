/*
 * Workflow check for database server policies: names must be DatabaseServerWorkflow members, and a
 * null or empty list passes.
 */
using System;
using CertifiedVersionEngine.DataModel.Enums;

namespace CertifiedVersionEngine.DataModel.Validators
{
    internal class ValidateDatabaseServerPolicyAttribute : ValidatePolicyWorkflowsAttribute
    {
        protected override bool AllowNullOrEmptyWorkflows()
        {
            return true;
        }

        protected override Type WorkflowNameValidatorType()
        {
            return typeof(DatabaseServerWorkflow);
        }
    }
}
