using System;
using System.Runtime.InteropServices;
using System.Security;
using GalvoMex;

namespace ELROVAN.OperatingSystem
{
    /// <summary>
    /// Helper for disabling the Wow64 FileRedirection
    /// </summary>
    public class FileRedirection : IDisposable
    {
        /// <summary>
        /// Gets a value indicating if the FileRedirection can be disabled for the calling thread
        /// Can only be disabled if the operating system is 64-bit and the process is 32-bit
        /// </summary>
        public bool Available => _available;

        /// <summary>
        /// Gets a value indicating if the FileRedirection is disabled
        /// </summary>
        public bool RedirectionDisabled { get; private set; } = false;

        /// <summary>
        /// Disable the FileRedirection for this Thread
        /// </summary>
        /// <returns>True if it has been disabled by this call</returns>
        public bool Disable()
        {
            // Stays false unless the native call runs and succeeds, so callers can tell whether
            // this particular call disabled redirection.
            bool result = false;
            try
            {
                if (Available && !RedirectionDisabled) // Dont disable if unavailable or already disabled
                {
                    // The native call writes the state needed for the later revert into _oldValue,
                    // so a second disable must not overwrite it; the guard above ensures that.
                    result = Wow64DisableWow64FsRedirection(ref _oldValue);
                }

                // Only moves false to true; a failed call leaves an earlier disabled state as it
                // was.
                if (!RedirectionDisabled) RedirectionDisabled = result;

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }


        /// <summary>
        /// Reenables the FileSystemRedirection if it has been disabled before
        /// </summary>
        /// <returns>True if it has been reenabled by this call</returns>
        public bool Revert()
        {
            bool result = false;
            try
            {
                // Reverting without an earlier successful disable would pass a zero _oldValue, so
                // the flag check keeps the call paired with Disable.
                if (Available && RedirectionDisabled) // no statement if unavailable or already reverted
                {
                    result = Wow64RevertWow64FsRedirection(_oldValue);
                }

                // If the revert fails, the flag stays true so Dispose or a later Revert can try
                // again.
                if (RedirectionDisabled) RedirectionDisabled = !result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }


        /// <summary>
        /// Reenables the FileSystemRedirection
        /// </summary>
        public void Dispose()
        {
            // Dispose has no effect if this instance never disabled redirection or has already
            // reverted.
            Revert();
        }
        #region Internals

        /// <summary>
        /// if the wow64fsredirect can be disabled
        /// </summary>
        private readonly bool _available = false;

        /// <summary>
        /// PointerType to save the status of the FileSystemRedirection
        /// </summary>
        private IntPtr _oldValue = IntPtr.Zero;

        /// <summary>
        /// create a new Disabler
        /// </summary>
        public FileRedirection()
        {
            // Redirection only applies to a 32-bit process on a 64-bit system, so the native calls
            // are skipped anywhere else.
            _available = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
        }

        #endregion

        #region DLL IMPORTS

        /// <summary>
        /// Restores the Redirection
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        /// <summary>
        /// disables the Redirection
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        #endregion
    }
}
