using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions
{
    /// <summary>
    /// Raised when data from an outside system can't be read or used.
    /// </summary>
    public class ValidationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException"/> class.
        /// </summary>
        public ValidationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>Creates a new exception with its cause.</summary>
        public static ValidationException GetNew(string message, Exception innerException)
            => new ValidationException(message, innerException);
    }
}
