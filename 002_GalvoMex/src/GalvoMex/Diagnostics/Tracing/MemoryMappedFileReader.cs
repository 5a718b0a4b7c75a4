using System;
using System.Collections.Generic;

namespace GalvoMex.Diagnostics.Tracing
{
    /// <summary>
    /// Class to read trace from the memory.
    /// </summary>
    internal class MemoryMappedFileReader : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MemoryMappedFileReader"/>.
        /// </summary>
        public MemoryMappedFileReader()
        {
            TraceX.OpenTraceFile();
            // Reached only after the trace file opened, so a failed open leaves nothing
            // registered.
            DisposableHelper.Register(this);
        }

        #region ---- Disposing ----

        /// <summary>
        /// Releases all allocated resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running Dispose(false) and closing the trace file a second
            // time after an explicit dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all allocated resources.
        /// </summary>
        /// <param name="disposing">
        /// Whether or not an attempt to Dispose managed objects.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is not checked, so the explicit and finalizer paths both close
            // the trace file and unregister.
            TraceX.CloseTraceFile();
            DisposableHelper.Unregister(this);
        }

        /// <summary>
        /// Finalizer for MemoryMappedFileReader.
        /// </summary>
        ~MemoryMappedFileReader()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Reads the trace messages from memory mapped file.
        /// </summary>
        public List<MMFLogEntry> Read()
        {
            string logEntry = TraceX.Read();

            List<MMFLogEntry> logEntries = MMFLogEntry.ParseList(logEntry);

            return logEntries;
        }
    }
}
