/*
 * Checks that a System.Version value has exactly NumberOfParts numeric parts by matching its
 * string form against a regular expression built from that count. NumberOfParts must lie between 2
 * and 4; any other count throws an exception when a Version is checked instead of returning a
 * result. A value that is not a Version, null included, fails with the type message.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using CertifiedVersionEngine.DataModel.Exceptions;

namespace CertifiedVersionEngine.DataModel.Validators
{
    [SuppressMessage("Minor Code Smell", "S3376:Attribute, EventArgs, and Exception type names should end with the type being extended", Justification = "This is an attribute")]
    public class ValidateVersionAttribute : ValidationAttribute
    {
        private const int minNumberOfParts = 2;
        private const int maxNumberOfParts = 4;

        private const string invalidVersionErrorMessage = "'{0}' must be a valid, {1}-part version; e.g. '1.2.3.4' is a valid, 4-part version";

        private const string numberOfPartsErrorMessage = "Value of '{0}' must be between {1} and {2} inclusive; actual value {3}";

        private const string propertyMustBeVersionTypeErrorMessage = "Property '{0}' is not of type System.Version";

        /// <summary>
        /// Defaults to 4 and can be set per use, as Oracle does.
        /// </summary>
        public int NumberOfParts { get; set; } = 4;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value is System.Version version)
            {
                // Checked on every call, but only when the value is a Version.
                ValidateNumberOfParts();

                var versionRegEx = string.Format("^\\d+(\\.\\d+){{{0}}}$", (NumberOfParts - 1));
                if (Regex.IsMatch(version.ToString(), versionRegEx))
                {
                    return ValidationResult.Success;
                }

                return new ValidationResult(ErrorMessage ?? string.Format(invalidVersionErrorMessage, validationContext.DisplayName, NumberOfParts));
            }

            return new ValidationResult(ErrorMessage ?? string.Format(propertyMustBeVersionTypeErrorMessage, validationContext.DisplayName));
        }

        private void ValidateNumberOfParts()
        {
            if (NumberOfParts < minNumberOfParts || NumberOfParts > maxNumberOfParts)
            {
                throw new ValidateVersionAttributeException(string.Format(numberOfPartsErrorMessage, nameof(NumberOfParts), minNumberOfParts, maxNumberOfParts, NumberOfParts));
            }
        }
    }

}
