using GalvoMex.ExceptionHandling;
using System;
using System.Threading;

namespace GalvoMex
{
    /// <summary>
    /// Helper for signalling wait handles without letting Set() throw.
    /// </summary>
    public static class ManualResetEventExtensionMethods
    {
        /// <summary>
        /// Safe setter for Set() operations, as this call can and will throw if calling Dispose() before, one of the edge-cases difficult to track and requires some locking and similar.
        /// </summary>
        /// <param name="eventWaitHandle">The instance</param>
        /// <param name="handle">Whether a caught exception is passed on to the exception handler (default value False)</param>
        /// <returns></returns>
        public static bool TrySet(this EventWaitHandle eventWaitHandle, bool handle = false)
        {
            // Returns false for a null handle or when Set() throws, including after Dispose;
            // otherwise Set()'s own result.
            bool result;

            if (eventWaitHandle != null)
            {
                try
                {
                    result = eventWaitHandle.Set();
                }
                catch (Exception ex)
                {
                    result = false;
                    //Don't throw from here ;) .. just trace
                    if (handle)
                    {
                        // Exceptions are swallowed unless handle is true; even then they are only
                        // passed to the handler, never rethrown.
                        ExceptionHandler.HandleException(ex);
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
