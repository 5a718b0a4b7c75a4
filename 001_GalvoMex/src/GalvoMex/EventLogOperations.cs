/*
 * Writes messages to the Windows event log and creates the named source under the Application log
 * when it does not exist yet. The overload without a source uses DefaultSource.
 */
using System.Diagnostics;

namespace GalvoMex
{
    public static class EventLogOperations
    {
        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        private static string _defaultSource = null;
        public static string DefaultSource
        {
            get
            {
                return _defaultSource;
            }
            set
            {
                _defaultSource = value;
            }
        }
        public static void Write(string message, EventLogEntryType eventType)
        {
            Write(message, DefaultSource, eventType);
        }
        public static void Write(string message, string source, EventLogEntryType eventType)
        {
            // Any exception from the source check, its creation or the write is swallowed, so a
            // logging failure never reaches the caller.
            try
            {
                bool notRegistered = !EventLog.SourceExists(source);
                if (notRegistered)
                    EventLog.CreateEventSource(source, "Application");
                EventLog.WriteEntry(source, message, eventType);
            }
            catch { }
        }
    }
}
