/*
 * Shared strings: the product id pattern, validation error messages, and the action name and
 * context key used by PolicyFailAction.
 */
namespace CertifiedVersionEngine.DataModel.Utils
{
    public static class Constants
    {
        /// <summary>
        /// (?-i) turns off case-insensitive matching, and ^ and $ anchor the whole string, so
        /// uppercase hex digits or surrounding braces fail.
        /// </summary>
        public const string GuidRegEx = @"(?-i)^[a-f0-9]{8}(-[a-f0-9]{4}){3}-[a-f0-9]{12}$";
        public const string ProductIdRegExErrorMessage = "'ProductId' must be a lowercase hexidecimal UUID, 32-digits, separated by hypens, and not enclosed in braces, e.g. 00000000-0000-0000-0000-000000000000";
        public const string ProceduresDefaultLicenseTypeErrorMessage = @"'Procedures' must have a default procedure, i.e. one where LicenseModel = Any and LicenseType = Any";
        public const string ProceduresDistinctLicenseTypesErrorMessage = @"'Procedures' must not contain duplicate entries for any license model and license type combination";
        /// <summary>
        /// InvalidWorkflowName and NoWorkflowsErrorMessage are format strings whose {0} and {1}
        /// must be filled with string.Format.
        /// </summary>
        public const string InvalidWorkflowName = "'WorkflowName' \"{0}\" must be one of \"{1}\"";
        public const string NoWorkflowsErrorMessage = "'{0}' cannot be null or empty";
        public const string NoRulesErrorMessage = "Workflow 'Rules' cannot be null or empty";
        public const string WindowsMajorVersionNumberRangeErrorMessage = "'MajorVersionNumber' must be greater than or equal to 5";
        public const string PolicyFailActionName = "PolicyFail";
        public const string PolicyFailActionContext = "policyFailProcedures";
    }
}
