/*
 * A message-only exception; the protected SerializationInfo constructor lets the [Serializable]
 * type be rebuilt by serialization and is excluded from coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace CertifiedVersionEngine.DataModel.Exceptions
{
    [Serializable]
    public class ValidateVersionAttributeException : Exception
    {
        public ValidateVersionAttributeException(string message)
            : base(message)
        {
        }

        [ExcludeFromCodeCoverage]
        protected ValidateVersionAttributeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
