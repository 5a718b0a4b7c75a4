/*
 * Wraps another exception so it can be thrown again. The message is fixed, and the wrapped
 * exception is available as InnerException.
 */
using System;
using System.Runtime.Serialization;

namespace GalvoMex.ExceptionHandling
{
	[Serializable]
	public class RethrownException : Exception
	{
		private const string DEFAULT_MESSAGE = "Exception rethrown by ExceptionHandler. See inner exception value.";

		public RethrownException(Exception inner) : base(DEFAULT_MESSAGE, inner)
		{ }

		/// <summary>
		/// Required for the serialization that [Serializable] declares, so the exception can be
		/// rebuilt from stored data.
		/// </summary>
		protected RethrownException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
