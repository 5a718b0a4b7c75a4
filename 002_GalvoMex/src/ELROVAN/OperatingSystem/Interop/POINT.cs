using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Interop
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }
}
