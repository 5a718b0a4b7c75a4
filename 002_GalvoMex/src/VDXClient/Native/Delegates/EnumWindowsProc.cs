using System;

namespace Native.Delegates
{
    public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
}
