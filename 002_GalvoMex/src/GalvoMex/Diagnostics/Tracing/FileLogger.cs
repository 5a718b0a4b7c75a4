using System.IO;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Text;

namespace GalvoMex.Diagnostics.Tracing
{
	/// <summary>
	/// A GalvoMex.Diagnostics.Tracer subclass that logs to a file (which is specified via the constructor).
	/// </summary>
	/// <remarks>For thread safety when this class is used from multiple threads this class uses File Streams with an exclusive lock.</remarks>
	public class FileLogger : Tracer
	{
		#region fields

		private readonly string _filename = string.Empty;

		#endregion fields

		#region methods

		protected override string FormatMessage(LogEntry entry, string separator)
		{
			string s = string.Format(ey.acf(60426), entry.Timestamp, entry.Severity, entry.ThreadID, entry.Category, entry.CallerType, entry.CallerMethod, entry.Message);
			return s;
		}

		protected sealed override void PerformLog(string formattedLogMessage)
		{
			try
			{
				// FileShare.Read lets others read the file while it is open but refuses a second
				// writer, so concurrent writes fail rather than interleave.
				using (FileStream fs = File.Open(GetLogFileName(), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
				{
					// OpenOrCreate starts at offset zero, so seeking to the end makes each write
					// an append instead of overwriting old lines.
					fs.Seek(0, SeekOrigin.End);
					using (var sr = new StreamWriter(fs, Encoding.UTF8))
					{
						sr.WriteLine(formattedLogMessage);
						sr.Flush();
						sr.Close();
					}
				}
			}
			catch
			{
				//any exceptions regarding the logging of traces will be discarded
			}
		}

		/// <summary>
		/// Deletes the log file and reports success; any failure to delete is turned into false
		/// instead of an exception.
		/// </summary>
		public bool ClearLog()
		{
			bool rc;
			try
			{
				string filename = GetLogFileName();
				FileOperations.DeleteFile(filename);
				rc = true;
			}
			catch
			{
				rc = false;
			}
			return rc;
		}

		private string GetLogFileName()
		{
			string s = _filename;
			return s;
		}

		#endregion methods

		#region constructors

		/// <summary>
		/// The file is opened fresh on every write, so the path only needs to be valid when a
		/// message is logged.
		/// </summary>
		public FileLogger(string logfileFullName, bool deleteIfExists)
			: base(LogSeverity.Debug)
		{
			_filename = logfileFullName;

			// clear the log when requested.  This allows anywhere in the code to reset the debug log
			if (deleteIfExists)
			{
				ClearLog();
			}
		}

		#endregion constructors
	}
}
