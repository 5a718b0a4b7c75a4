/*
 * Writes the message to the console, prefixed with the current local time. The source argument is
 * ignored.
 */
using System;

namespace GalvoMex.ExceptionHandling
{
	public class ConsoleExceptionSink : ExceptionSink
	{
		public override void LogException(string message, string source)
		{
			Console.WriteLine(String.Format(ey.acf(60112), DateTime.Now.ToString(ey.acf(60135)), message));
		}
	}
}
