/*
 * Workflow check for database client policies: names must be DatabaseClientWorkflow members, and a
 * null or empty list passes.
 */
using CertifiedVersionEngine.DataModel.Enums;
using System;

namespace CertifiedVersionEngine.DataModel.Validators
{
    internal class ValidateDatabaseClientPolicyAttribute : ValidatePolicyWorkflowsAttribute
    {
        protected override bool AllowNullOrEmptyWorkflows()
        {
            return true;
        }
        protected override Type WorkflowNameValidatorType()
        {
            return typeof(DatabaseClientWorkflow);
        }
    }
}
