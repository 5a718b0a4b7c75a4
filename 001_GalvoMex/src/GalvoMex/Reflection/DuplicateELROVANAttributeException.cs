/*
 * Exception type, derived from InvalidOperationException, for an ELROVANAttribute applied to more
 * than one type; callers pass a ready message or let the message be built from the attribute and
 * both types.
 */
using System;

namespace GalvoMex.Reflection
{    
    public class DuplicateELROVANAttributeException : System.InvalidOperationException
    {
        public DuplicateELROVANAttributeException(string message) : base(message)
        {
        }
        /// <summary>
        /// The message names the conflicting type first and the existing type last, and renders the
        /// attribute through its ToString.
        /// </summary>
        public DuplicateELROVANAttributeException(ELROVANAttribute attribute,
            Type existingType,
            Type conflictingType,
            Exception innerException = null) : base(string.Format("{0} cannot be applied to {1} because this attribute has already been applied to {2}", attribute, conflictingType, existingType), innerException)
        {
        }
        public DuplicateELROVANAttributeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
