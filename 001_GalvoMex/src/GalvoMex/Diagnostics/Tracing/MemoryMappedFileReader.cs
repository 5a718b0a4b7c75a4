using System;
using System.Collections.Generic;

namespace GalvoMex.Diagnostics.Tracing
{
    /// <summary>
    /// The trace file is opened in the constructor and closed in Dispose or the finalizer, and
    /// registration with DisposableHelper is undone at the same time.
    /// </summary>
    internal class MemoryMappedFileReader : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMappedFileReader"/> class.
        /// </summary>
        public MemoryMappedFileReader()
        {
            TraceX.OpenTraceFile();
            DisposableHelper.Register(this);
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Without this call, the finalizer would run Dispose(false) again and close the trace
            // file a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            TraceX.CloseTraceFile();
            DisposableHelper.Unregister(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MemoryMappedFileReader"/> class.
        /// </summary>
        ~MemoryMappedFileReader()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns the <see cref="MMFLogEntry"/> entries. Those entries are pending, i.e. they will not be returned again after this method has been called.
        /// </summary>
        /// <returns>The <see cref="MMFLogEntry"/> entries.</returns>
        public List<MMFLogEntry> Read()
        {
            // Whatever TraceX.Read returns is parsed into entries by MMFLogEntry.ParseList.
            string sMMFData = TraceX.Read();
            List<MMFLogEntry> lEntries = MMFLogEntry.ParseList(sMMFData);
            return lEntries;
        }
    }
}
