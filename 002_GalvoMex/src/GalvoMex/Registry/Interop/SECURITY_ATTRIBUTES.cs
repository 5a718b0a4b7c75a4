/*
 * Managed layout of the Win32 security attributes record passed to native key creation, with
 * fields kept in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace GalvoMex.Registry.Interop
{
    static partial class Win32Native
    {
        [StructLayout(LayoutKind.Sequential)]
        internal class SECURITY_ATTRIBUTES
        {
            internal int nLength;
            internal IntPtr pSecurityDescriptor;
            internal int bInheritHandle;
        }
    }
}
