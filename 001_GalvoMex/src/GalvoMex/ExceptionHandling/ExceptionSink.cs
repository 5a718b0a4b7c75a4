using System;

namespace GalvoMex.ExceptionHandling
{
    /// <summary>
    /// Base class for handling exceptions in another thread.
    /// </summary>
    public abstract class ExceptionSink : IEquatable<ExceptionSink>
    {
        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="source">The source indicating where the error was encountered.</param>
        public abstract void LogException(string message, string source);

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The instance to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(ExceptionSink other)
        {
            // Two sinks are equal when they have the exact same runtime type, whatever their
            // state. A subclass never equals its base class.
            return other != null && GetType() == other.GetType();
        }
    }
}
