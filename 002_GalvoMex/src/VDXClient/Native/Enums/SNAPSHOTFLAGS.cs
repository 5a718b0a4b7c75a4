using System;

namespace Native.Enums
{
    /// <summary>
    /// CreateToolhelp32Snapshot dwFlags.
    /// </summary>
    [Flags]
    public enum SNAPSHOTFLAGS : uint
    {
        Process = 0x00000002
    }
}
