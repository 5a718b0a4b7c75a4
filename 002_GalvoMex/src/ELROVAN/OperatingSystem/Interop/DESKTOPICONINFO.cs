/*
 * Holds an icon position, a list-view item and a fixed 255-byte text buffer, laid out for
 * marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Interop
{
    internal struct DESKTOPICONINFO
    {
        internal POINT point;
        internal LVITEM lvitem;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        internal byte[] szTextBuffer;
    }
}
