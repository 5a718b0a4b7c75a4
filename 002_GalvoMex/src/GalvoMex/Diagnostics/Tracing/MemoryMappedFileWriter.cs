/*
 * Forwards log entries to the trace file opened through TraceX, keeping it open between
 * construction and disposal; instances register with DisposableHelper on creation and unregister
 * when disposed.
 */
using System;
using System.IO.MemoryMappedFiles;

#pragma warning disable 1591

namespace GalvoMex.Diagnostics.Tracing
{
    // ReSharper disable once InconsistentNaming
    internal class MemoryMappedFileWriter : IDisposable
    {
        public MemoryMappedFileWriter()
        {
            DisposableHelper.Register(this);
            TraceX.OpenTraceFile();
        }

        public void Write(MMFLogEntry entry)
        {
            // Entries are written as their ToString(false) text.
            TraceX.Write(entry.ToString(false));
        }
        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The same close-and-unregister steps run whatever the value of disposing, so finalization
        /// does them too.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // get rid of unmanaged resources
            TraceX.CloseTraceFile();
            DisposableHelper.Unregister(this);
        }

        #endregion IDisposable Support

        // The finalizer:
        ~MemoryMappedFileWriter()
        {
            Dispose(false);
        }
    }
}
