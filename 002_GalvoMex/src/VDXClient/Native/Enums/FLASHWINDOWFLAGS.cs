using System;

namespace Native.Enums
{
    [Flags]
    public enum FLASHWINDOWFLAGS : uint
    {
        FLASHW_STOP = 0
    }
}
