using System;

namespace Native.Enums
{
    [Flags]
    public enum REDRAWWINDOWFLAGS : uint
    {
        Invalidate = 0x0001,
        InternalPaint = 0x0002,
        AllChildren = 0x0080,
        UpdateNow = 0x0100
    }
}
