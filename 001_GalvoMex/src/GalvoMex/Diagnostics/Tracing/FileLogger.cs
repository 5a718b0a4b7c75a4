/*
 * Appends each log entry as one tab-separated UTF-8 line to a fixed file, adding thread and caller
 * details to the console's fields. Every write opens the file, seeks to its end and closes it
 * again, so nothing stays open between entries; the constructor can delete an old file first.
 */
using System.IO;
using System.Text;

namespace GalvoMex.Diagnostics.Tracing
{
    public class FileLogger : Tracer
    {
        public FileLogger(string logfileFullName, bool deleteIfExists)
            : base(LogSeverity.Debug)
        {
            _filename = logfileFullName;
            // Clearing happens before any write, so passing true starts an empty log; a failed
            // delete goes unnoticed because the result is discarded.
            if (deleteIfExists)
                ClearLog();
        }
        protected override string FormatMessage(LogEntry entry, string separator)
        {
            string retVal = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", entry.Timestamp, entry.Severity, entry.ThreadID, entry.Category, entry.CallerType, entry.CallerMethod, entry.Message);
            return retVal;
        }
        protected sealed override void PerformLog(string formattedLogMessage)
        {
            // Any failure, such as the file being locked, drops this one entry without reaching
            // the caller.
            try
            {
                // OpenOrCreate plus the seek to the end appends to an existing file or starts a
                // new one; FileShare.Read lets others read the log while it is open but refuses a
                // second writer.
                var fileStream = File.Open(GetLogFileName(), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
                using (fileStream)
                {
                    fileStream.Seek(0, SeekOrigin.End);
                    using (var sw = new StreamWriter(fileStream, Encoding.UTF8))
                    {
                        sw.WriteLine(formattedLogMessage);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the log.
        /// </summary>
        /// <returns></returns>
        public bool ClearLog()
        {
            bool retVal;
            // The result is true unless FileOperations.DeleteFile throws.
            try
            {
                string logFile = GetLogFileName();
                FileOperations.DeleteFile(logFile);
                retVal = true;
            }
            catch
            {
                retVal = false;
            }
            return retVal;
        }

        private string GetLogFileName()
        {
            return _filename;
        }
        /// <summary>
        /// Set once in the constructor; every write and clear uses this same path.
        /// </summary>
        private readonly string _filename = string.Empty;
    }
}
