/*
 * Exposes the shell32 SHChangeNotify export so managed code can post shell change notifications.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.FileSystem
{
    static class Shell32Interop
    {
        [DllImport("shell32.dll")]
        internal static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);
    }
}
