using System;

namespace ELROVAN.WindowManagement
{
    /// <summary>
    /// GWL_STYLE bits.
    /// </summary>
    [Flags]
    public enum WindowStyles : uint
    {
        WS_MAXIMIZEBOX = 0x00010000,
        WS_MINIMIZEBOX = 0x00020000,
        WS_THICKFRAME = 0x00040000,
        WS_SYSMENU = 0x00080000,
        WS_DLGFRAME = 0x00400000,
        WS_BORDER = 0x00800000,
        WS_CAPTION = 0x00C00000,
        WS_MAXIMIZE = 0x01000000,
        WS_DISABLED = 0x08000000,
        WS_VISIBLE = 0x10000000,
        WS_MINIMIZE = 0x20000000,
        WS_CHILD = 0x40000000,
        WS_POPUP = 0x80000000
    }

    /// <summary>
    /// GWL_EXSTYLE bits.
    /// </summary>
    [Flags]
    public enum WindowExStyles : uint
    {
        WS_EX_TOPMOST = 0x00000008,
        WS_EX_MDICHILD = 0x00000040,
        WS_EX_TOOLWINDOW = 0x00000080,
        WS_EX_APPWINDOW = 0x00040000,
        WS_EX_LAYERED = 0x00080000,
        WS_EX_NOACTIVATE = 0x08000000
    }
}
