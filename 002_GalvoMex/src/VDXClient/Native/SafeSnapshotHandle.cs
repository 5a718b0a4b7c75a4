using Microsoft.Win32.SafeHandles;

namespace Native
{
    /// <summary>
    /// A toolhelp snapshot handle; INVALID_HANDLE_VALUE marks a failed CreateToolhelp32Snapshot.
    /// </summary>
    public sealed class SafeSnapshotHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeSnapshotHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return Kernel32.CloseHandle(handle);
        }
    }
}
