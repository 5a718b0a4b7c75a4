/*
 * Base type for exception output targets. Two sinks count as equal exactly when they are the same
 * concrete class, and a sink never equals null.
 */
using System;

namespace GalvoMex.ExceptionHandling
{
	public abstract partial class ExceptionSink : IEquatable<ExceptionSink>
	{
		public abstract void LogException(string message, string source);

		public bool Equals(ExceptionSink other)
		{
			return other != null && GetType() == other.GetType();
		}
	}
}
