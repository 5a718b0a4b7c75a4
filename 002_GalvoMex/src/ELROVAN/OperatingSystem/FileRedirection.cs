using System;
using System.Runtime.InteropServices;
using GalvoMex;

namespace ELROVAN.OperatingSystem
{
    /// <summary>
    ///     Represents the Wow64 native file system redirection mechanism for 32bit processes running on 64bit OS
    /// </summary>
    public class FileRedirection : IDisposable
    {
        /// <summary>
        ///     Indicates whether the Wow64 redirection is available
        /// </summary>
        private readonly bool _available = false;

        /// <summary>
        ///     The old disable value
        /// </summary>
        private IntPtr _oldValue = IntPtr.Zero;

        /// <summary>
        ///     Initializes a new instance
        /// </summary>
        public FileRedirection()
        {
            // Redirection exists only for a 32-bit process on a 64-bit OS. In every other case
            // Disable and Revert do nothing and return false.
            _available = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
        }

        /// <summary>
        ///     Gets a value indicating whether the Wow64 redirection is available
        /// </summary>
        public bool Available => _available;

        /// <summary>
        ///     Gets a value indicating whether the redirection is currently disabled
        /// </summary>
        public bool RedirectionDisabled { get; private set; }

        [DllImport("Kernel32.dll", SetLastError = true, EntryPoint = "Wow64DisableWow64FsRedirection")]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("Kernel32.dll", SetLastError = true, EntryPoint = "Wow64RevertWow64FsRedirection")]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        /// <summary>
        ///     Disables the redirection
        /// </summary>
        public bool Disable()
        {
            var isDisabled = false;
            try
            {
                // Disable only runs when redirection is not already off. A second Disable
                // therefore returns false and cannot overwrite the saved token.
                if (Available && !RedirectionDisabled)
                {
                    // The native call writes its restore token into _oldValue. Revert must pass
                    // back that same value, so it is kept per instance.
                    isDisabled = Wow64DisableWow64FsRedirection(ref _oldValue);
                    if (isDisabled)
                    {
                        // The flag is set only when the call succeeds. A failed call leaves the
                        // state unchanged, so Revert will not run with an unset token.
                        RedirectionDisabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as a missing entry point are handed to the handler instead of
                // being thrown. The caller only sees false.
                ExceptionHandler.HandleException(ex);
            }

            return isDisabled;
        }

        /// <summary>
        ///     Reverts the redirection
        /// </summary>
        public bool Revert()
        {
            var isReverted = false;
            try
            {
                if (Available && RedirectionDisabled)
                {
                    // Revert only runs after a successful Disable. Calling it again after a
                    // successful revert is a no-op.
                    isReverted = Wow64RevertWow64FsRedirection(_oldValue);
                    if (isReverted)
                    {
                        RedirectionDisabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return isReverted;
        }

        /// <summary>
        ///     Releases all resources used by the current instance
        /// </summary>
        public void Dispose()
        {
            // Dispose restores redirection, so a using block around Disable turns it back on even
            // if the body throws.
            Revert();
        }
    }
}
