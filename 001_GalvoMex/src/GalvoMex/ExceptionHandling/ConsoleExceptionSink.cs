/*
 * Writes each exception message to the console with a local timestamp to ten-thousandths of a
 * second; the source argument is ignored.
 */
using System;

namespace GalvoMex.ExceptionHandling
{
    public class ConsoleExceptionSink : ExceptionSink
    {
        public override void LogException(string message, string source)
        {
            DateTime now = DateTime.Now;
            Console.WriteLine("[" + now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + @"] " + message);
        }
    }
}
