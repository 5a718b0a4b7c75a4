using System;
using System.Runtime.InteropServices;
using Native.Enums;

namespace Native.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct FLASHWINFO
    {
        public uint cbSize;
        public IntPtr hwnd;
        public FLASHWINDOWFLAGS dwFlags;
        public uint uCount;
        public uint dwTimeout;
    }
}
