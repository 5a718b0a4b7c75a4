using System;
using System.Threading;

namespace GalvoMex
{
    /// <summary>
    /// Extension method class for <see cref="ManualResetEvent"/>.
    /// </summary>
    public static class ManualResetEventExtensionMethods
    {
        /// <summary>
        /// Tries to set event wait handle.
        /// </summary>
        /// <param name="eventWaitHandle"></param>
        /// <param name="handle"></param>
        public static bool TrySet(this EventWaitHandle eventWaitHandle, bool handle = false)
        {
            // False is returned when the handle is null, when Set reports failure, or when Set
            // throws.
            var isSuccess = false;

            if (eventWaitHandle != null)
            {
                try
                {
                    isSuccess = eventWaitHandle.Set();
                }
                catch (Exception ex)
                {
                    isSuccess = false;
                    // Exceptions are passed to the handler only on request; otherwise they are
                    // swallowed and only the false result reports them.
                    if (handle)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                }
            }

            return isSuccess;
        }
    }
}
