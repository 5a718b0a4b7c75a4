using System;
using System.Windows.Forms;

namespace GalvoMex.ExceptionHandling
{
    /// <summary>
    /// Displays a MessageBox when an exception is encountered in another thread.
    /// </summary>
    public class MessageBoxExceptionSink : ExceptionSink
    {
        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="source">The source indicating where the error was encountered.</param>
        public override void LogException(string message, string source)
        {
            // The source becomes the caption, so "Reader" gives "Exception in Reader". The call
            // blocks the calling thread until OK is pressed.
            MessageBox.Show(message, string.Format("Exception in {0}", source), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
