/*
 * Runs an action or a Dispose call while catching any exception, optionally passing it to
 * ExceptionHandler.HandleException, and reports the outcome as a bool.
 */
using System;

namespace GalvoMex
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// Evaluates action to see if an exception is thrown.
		/// </summary>
		public static bool Try(
			this object instance,
			Action action,
			bool handle = false )
		{
			bool thrown;
			thrown = false;

			try
			{
				action();
				// This line runs only when the action returns normally, so the result is true on
				// success and false when an exception was caught.
				thrown = true;
			}
			catch (Exception ex)
			{
				if (handle)
				{
					ExceptionHandler.HandleException( ex );
				}
			}

			return thrown;
		}

		public static bool TryDispose(
			this IDisposable instance,
			bool handle = false )
		{
			bool thrown;
			thrown = false;

			// A null instance returns false at once, without calling Dispose.
			if (instance == null)
			{
				return thrown;
			}

			try
			{
				instance.Dispose();
				thrown = true;
			}
			catch (Exception ex)
			{
				if (handle)
				{
					ExceptionHandler.HandleException( ex );
				}
			}

			return thrown;
		}
	}
}
