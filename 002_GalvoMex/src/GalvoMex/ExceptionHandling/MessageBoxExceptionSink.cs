/*
 * Shows each exception in a modal error dialog with one OK button. The dialog caption is built
 * from the source.
 */
using System.Windows.Forms;

namespace GalvoMex.ExceptionHandling
{
	public class MessageBoxExceptionSink : ExceptionSink
	{
		public override void LogException(string message, string source)
		{
			MessageBox.Show(message, string.Format(ey.acf(60159), source), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
