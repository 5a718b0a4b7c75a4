using System;

namespace Native.Enums
{
    [Flags]
    public enum SETWINDOWPOSFLAGS : uint
    {
        SWP_NOSIZE = 0x0001,
        SWP_NOMOVE = 0x0002,
        SWP_SHOWWINDOW = 0x0040
    }
}
