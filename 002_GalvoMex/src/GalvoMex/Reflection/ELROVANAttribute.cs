using System;

namespace GalvoMex.Reflection
{
  /// <summary>
  /// The ELROVANAttribute links classes to their technical classes.
  /// </summary>
  public class ELROVANAttribute : System.Attribute
  {
    /// <summary>
    /// Gets or sets a type of the TechnicalClassType.
    /// </summary>
    public System.Type TechnicalClassType { get; internal set; }
  }

  /// <summary>
  /// DuplicateELROVANAttributeException
  /// </summary>
  public class DuplicateELROVANAttributeException : System.InvalidOperationException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateELROVANAttributeException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public DuplicateELROVANAttributeException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateELROVANAttributeException"/> class.
    /// </summary>
    /// <param name="attribute">The attribute.</param>
    /// <param name="existingType">Name of the existing type.</param>
    /// <param name="conflictingType">Type of the conflicting.</param>
    /// <param name="innerException">The inner exception.</param>
    public DuplicateELROVANAttributeException(ELROVANAttribute attribute, System.Type existingType, System.Type conflictingType, System.Exception innerException = null) : base($@"Attribute of type {attribute} at {conflictingType} is missing or duplicated. Existing attribute at {existingType}", innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicateELROVANAttributeException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public DuplicateELROVANAttributeException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
  }
}
