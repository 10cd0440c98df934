/*
 * ValidationResult that carries child results beneath its own message, so a collection or nested
 * object can report each failure under one header. AddResult appends children in call order, and
 * Results exposes them as an enumerable. The constructors only pass through to the base class.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace CertifiedVersionEngine.DataModel.Validators
{
    [ExcludeFromCodeCoverage]
    public class CompositeValidationResult : ValidationResult
    {
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        public IEnumerable<ValidationResult> Results { get { return _results; } }

        public CompositeValidationResult(string errorMessage) : base(errorMessage)
        {
        }

        public CompositeValidationResult(string errorMessage, IEnumerable<string> memberNames) : base(errorMessage, memberNames)
        {
        }

        protected CompositeValidationResult(ValidationResult validationResult) : base(validationResult)
        {
        }

        public void AddResult(ValidationResult validationResult)
        {
            _results.Add(validationResult);
        }
    }
}
