/*
 * Tracer that logs each entry as an MMFLogEntry object handed to a MemoryMappedFileWriter, rather
 * than as text. FormatMessage converts the entry's fields to strings, stores them in mmfEntry and
 * returns an empty string. PerformLog writes that stored object and clears the field, so the two
 * must run in that order for each entry. Disposing releases the writer first, then the base.
 */
namespace GalvoMex.Diagnostics.Tracing
{
    using System;
    using System.Globalization;
    using System.IO.MemoryMappedFiles;
    using System.Runtime.Serialization.Json;
    using System.Security.AccessControl;
    using System.Security.Principal;

    internal class MemoryMappedFileLogger : Tracer
    {
        public MemoryMappedFileLogger(LogSeverity threshold) : base(threshold)
        {
        }

        protected override string FormatMessage(LogEntry entry, string separator)
        {
            // The timestamp is rendered with the invariant culture so its text does not vary with
            // the machine's locale.
            mmfEntry = new MMFLogEntry
                           {
                               Category = entry.Category,
                               Message = entry.Message,
                               Severity = entry.Severity.ToString(),
                               Timestamp = entry.Timestamp.ToString(CultureInfo.InvariantCulture),
                               CallerType = entry.CallerType.ToString(),
                               CallerMethod = entry.CallerMethod.ToString(),
                               ProcessName = entry.ProcessName,
                               ProcessID = entry.ProcessID.ToString(),
                               ThreadID = entry.ThreadID.ToString(),
                               UserName = entry.UserName,
                               MachineName = entry.MachineName,
                               Version = entry.Version,
                           };
            return string.Empty;
        }

        protected override void PerformLog(string formattedLogMessage)
        {
            _writer.Write(mmfEntry);
            // Clearing the field keeps one entry from being written twice if PerformLog runs again
            // without FormatMessage.
            mmfEntry = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _writer.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Private Variables
        private MemoryMappedFileWriter _writer = new MemoryMappedFileWriter();

        private MMFLogEntry mmfEntry;
        #endregion Private Variables
    }
}
