using System;
using System.Runtime.Serialization;

namespace GalvoMex.ExceptionHandling
{
    /// <summary>
    /// This exception is rethrown by <see cref="ExceptionHandler"/> to enforce the consumer of that method to deal with the inner exception.
    /// </summary>
    [Serializable]
    public class RethrownException : Exception
    {
        /// <summary>
        /// Every instance carries this same text, so the message says nothing about the failure.
        /// The cause is reachable only through InnerException, which callers must read. The
        /// serialization constructor passes info and context to the base, so this type can still be
        /// rebuilt where serialized exceptions are used.
        /// </summary>
        private const string DEFAULT_MESSAGE = "Exception rethrown by ExceptionHandler. See inner exception value.";

        /// <summary>
        /// Initializes a new instance of the <see cref="RethrownException"/> class.
        /// </summary>
        /// <param name="inner">The inner exception.</param>
        public RethrownException(Exception inner)
            : base(DEFAULT_MESSAGE, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RethrownException"/> class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// The <paramref name="info"/> parameter is null.
        /// </exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">
        /// The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0).
        /// </exception>
        protected RethrownException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
