/*
 * Mirrors a bitmap info layout: a header followed by an inline colour table.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Interop
{
    internal struct BITMAPINFO
    {
        internal BITMAPINFOHEADER icHeader;

        /// <summary>
        /// SizeConst fixes the table at 256 RGBQUAD entries, so the array must hold exactly that
        /// many when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        internal RGBQUAD[] icColors;
    }
}
