using System.Drawing;
using System.Runtime.InteropServices;

namespace Native.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Size Size
        {
            get { return new Size(Right - Left, Bottom - Top); }
        }
    }
}
