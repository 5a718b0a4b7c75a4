/*
 * Runs an action, or disposes an object, while catching any exception, and reports success as a
 * bool. Caught exceptions go to ExceptionHandler only when handle is set.
 */
using System;

namespace GalvoMex
{
    public static class ObjectExtensions
    {
        public static bool Try(this object instance, Action action, bool handle = false)
        {
            bool success = false;
            try
            {
                action.Invoke();
                success = true;
            }
            catch (Exception ex)
            {
                // With handle false, the exception is dropped and only the false result shows that
                // the action failed.
                if (handle)
                    ExceptionHandler.HandleException(ex);
            }
            return success;
        }
        public static bool TryDispose(this IDisposable instance, bool handle = false)
        {
            bool success = false;
            // A null instance returns false without calling Dispose or the exception handler.
            if (instance != null)
                try
                {
                    instance.Dispose();
                    success = true;
                }
                catch (Exception ex)
                {
                    if (handle)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                }
            return success;
        }
    }
}
