/*
 * Workflow check for operating system policies: names must be OperatingSystemWorkflow members, and
 * a null or empty list fails.
 */
using CertifiedVersionEngine.DataModel.Enums;
using System;

namespace CertifiedVersionEngine.DataModel.Validators
{
    internal class ValidateOperatingSystemPolicyAttribute : ValidatePolicyWorkflowsAttribute
    {
        protected override bool AllowNullOrEmptyWorkflows()
        {
            return false;
        }

        protected override Type WorkflowNameValidatorType()
        {
            return typeof(OperatingSystemWorkflow);
        }
    }
}
