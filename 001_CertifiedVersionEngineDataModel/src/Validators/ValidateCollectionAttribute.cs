/*
 * Validates each element of an enumerable property and gathers the failures into one
 * CompositeValidationResult. Each failing element gets its own nested composite, labeled with the
 * element's index. If ValidationType is set, each element is checked only against a new instance
 * of that attribute. Otherwise every annotated property of the element is checked. A null or
 * non-enumerable value passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace CertifiedVersionEngine.DataModel.Validators
{
    [ExcludeFromCodeCoverage]
    public class ValidateCollectionAttribute : ValidationAttribute
    {
        public Type ValidationType { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var compositeValidationResult = new CompositeValidationResult($"Validation for {validationContext.DisplayName} failed!");

            // Built once per call: empty when ValidationType is null, otherwise holding one new
            // attribute instance.
            var validators = GetValidators().ToList();

            if (value is IEnumerable enumerable)
            {
                var index = 0;
                foreach (var item in enumerable)
                {
                    var validationResults = new List<ValidationResult>();

                    var context = new ValidationContext(item, null, null);
                    if (ValidationType != null)
                    {
                        Validator.TryValidateValue(item, context, validationResults, validators);
                    }
                    else
                    {
                        Validator.TryValidateObject(item, context, validationResults, true);
                    }

                    if (validationResults.Count != 0)
                    {
                        // The index counts every element, passing ones included, so a failure in
                        // the third element is labeled Procedures[2].
                        var recordValidationResult = new CompositeValidationResult($"Validation for {validationContext.DisplayName}[{index}] failed!");
                        validationResults.ForEach(recordValidationResult.AddResult);

                        compositeValidationResult.AddResult(recordValidationResult);
                    }

                    index++;
                }
            }

            // Success unless at least one element produced errors; the outer message is never
            // returned on its own.
            return compositeValidationResult.Results.Any() ? compositeValidationResult : ValidationResult.Success;
        }

        private IEnumerable<ValidationAttribute> GetValidators()
        {
            if (ValidationType == null)
            {
                yield break;
            }

            // ValidationType must derive from ValidationAttribute and have a public parameterless
            // constructor, or the creation or the cast throws.
            yield return (ValidationAttribute)Activator.CreateInstance(ValidationType);
        }
    }
}
