using System;

namespace GalvoMex.Diagnostics.Tracing
{
    internal class MemoryMappedFileWriter : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMappedFileWriter"/> class.
        /// </summary>
        public MemoryMappedFileWriter()
        {
            TraceX.OpenTraceFile();
            DisposableHelper.Register(this);
        }

        /// <summary>
        /// The text written here is parsed back by MMFLogEntry.ParseList on the reader side, so the
        /// ToString(false) format must stay readable by it.
        /// </summary>
        public void Write(MMFLogEntry entry)
        {
            TraceX.Write(entry.ToString(false));
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This stops the finalizer from closing the trace file and unregistering a second
            // time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            TraceX.CloseTraceFile();
            DisposableHelper.Unregister(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MemoryMappedFileWriter"/> class.
        /// </summary>
        ~MemoryMappedFileWriter()
        {
            Dispose(false);
        }
    }
}
