using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Interop
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        internal int x;
        internal int y;
    }
}
