using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Interop
{
    /// <summary>
    /// The list-view item of commctrl.h. pszText is an address in the process that owns the
    /// list view.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct LVITEM
    {
        internal int mask;
        internal int iItem;
        internal int iSubItem;
        internal int state;
        internal int stateMask;
        internal IntPtr pszText;
        internal int cchTextMax;
        internal int iImage;
        internal IntPtr lParam;
    }
}
