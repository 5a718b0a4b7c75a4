/*
 * Tracer that logs through a MemoryMappedFileWriter. FormatMessage copies each entry's fields into
 * the mmfEntry field, with timestamp, severity and ids turned into strings. PerformLog then writes
 * that stored entry and clears it, so the two methods share state through that field.
 */
namespace GalvoMex.Diagnostics.Tracing
{
    internal class MemoryMappedFileLogger : Tracer
    {
        private MemoryMappedFileWriter _writer = new MemoryMappedFileWriter();

        protected override string FormatMessage(LogEntry entry, string separator)
        {
            string logMessage = string.Empty;

            //Format the data we'll be logging and record it
            mmfEntry = new MMFLogEntry()
            {
                Category = entry.Category,
                Message = entry.Message,
                Severity = entry.Severity.ToString(),
                Timestamp = entry.Timestamp.ToString("yyyy-MM-dd HH:mm:ss"),
                CallerType = entry.CallerType,
                CallerMethod = entry.CallerMethod,
                ProcessName = entry.ProcessName,
                ProcessID = entry.ProcessID.ToString(),
                ThreadID = entry.ThreadID.ToString(),
                UserName = entry.UserName,
                MachineName = entry.MachineName,
                Version = entry.Version
            };

            // Always empty; the data reaches PerformLog through mmfEntry instead.
            return logMessage;
        }

        public MemoryMappedFileLogger(LogSeverity threshold) : base(threshold)
        {
        }

        protected override void PerformLog(string formattedLogMessage)
        {
            _writer.Write(mmfEntry);
            // Clearing the field means each stored entry is written at most once.
            mmfEntry = null;
        }

        private MMFLogEntry mmfEntry;
        protected override void Dispose(bool disposing)
        {
            // The writer is released only on explicit disposal; base disposal runs either way.
            if (disposing)
                _writer.Dispose();

            base.Dispose(disposing);
        }
    }
}
