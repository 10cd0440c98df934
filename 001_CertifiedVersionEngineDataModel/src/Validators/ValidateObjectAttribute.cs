/*
 * Validates a nested object by running its own annotations on all of its properties. Any errors
 * are wrapped in a CompositeValidationResult headed with the property's display name. A null value
 * passes, leaving presence to Required. Deeper objects are checked only if their own properties
 * carry this attribute as well.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace CertifiedVersionEngine.DataModel.Validators
{
    [ExcludeFromCodeCoverage]
    public class ValidateObjectAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            var validationResults = new List<ValidationResult>();
            var context = new ValidationContext(value, null, null);
            Validator.TryValidateObject(value, context, validationResults, true);

            if (validationResults.Any())
            {
                var compositeValidationResult = new CompositeValidationResult($"Validation for {validationContext.DisplayName} failed!");
                validationResults.ForEach(compositeValidationResult.AddResult);
                return compositeValidationResult;
            }
            else
            {
                return ValidationResult.Success;
            }
        }
    }
}
