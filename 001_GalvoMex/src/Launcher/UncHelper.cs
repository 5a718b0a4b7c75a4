/*
 * Converts a local or mapped-drive path of an existing file to its universal (UNC) name through
 * WNetGetUniversalName. If the file does not exist or the call returns any nonzero code, the input
 * path comes back unchanged. An exception is traced and yields an empty string, and the unmanaged
 * buffer is freed on every path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using GalvoMex;

namespace Launcher
{
    public static class UncHelper
    {
        private const int MAX_PATH = 260;
        /// <summary>
        /// Selects the UNIVERSAL_NAME_INFO layout, whose only field is the string pointer mirrored
        /// by UNIVERSALNAMEINFO.
        /// </summary>
        private const int UNIVERSAL_NAME_INFO_LEVEL = 0x00000001;
        private const int REMOTE_NAME_INFO_LEVEL = 0x00000002;

        [StructLayout(LayoutKind.Sequential)]
        private struct UNIVERSALNAMEINFO
        {
            public IntPtr lpUniversalName;
        }
     
        [DllImport("mpr", CharSet = CharSet.Auto)]
        static extern int WNetGetUniversalName(string lpLocalPath,
            int dwInfoLevel,
            IntPtr lpBuffer,
            ref int lpBufferSize);
        /// <summary>
        /// Only RESULT_OK is compared; every other code takes the fallback to the input path.
        /// </summary>
        private enum WNetGetUniversalNameError
        {
            // From winnetwk.h
            RESULT_OK = 0,
            ERROR_NOT_SUPPORTED = 50,
            ERROR_MORE_DATA = 234,
            ERROR_BAD_DEVICE = 1200,
            ERROR_CONNECTION_UNAVAIL = 1201,
            ERROR_NO_NET_OR_BAD_PATH = 1203,
            ERROR_EXTENDED_ERROR = 1208,
            ERROR_NO_NETWORK = 1222,
            ERROR_NOT_CONNECTED = 2250 
        }

        public static string NetGetUniversalName(string path)
        {
            string strReturnValue = "";
            string strNetPath;
            int iBufferSize = 0;
            IntPtr pInfo = IntPtr.Zero;

            try
            {
                if (File.Exists(path))
                {
                    var fi = new FileInfo(path);

                    // The buffer holds the struct plus the string it points to, sized in bytes.
                    iBufferSize = IntPtr.Size + (MAX_PATH + fi.Name.Length) * Marshal.SystemDefaultCharSize;
                    // On a 64-bit process with "index.html" (10 characters) and 2-byte characters:
                    // 8 + (260 + 10) * 2 = 548 bytes.
                    pInfo = Marshal.AllocHGlobal(iBufferSize);

                    if (WNetGetUniversalName(path, UNIVERSAL_NAME_INFO_LEVEL, pInfo, ref iBufferSize) == (int)WNetGetUniversalNameError.RESULT_OK)
                    {
                        // lpUniversalName points into this same buffer, so the string must be read
                        // before the finally block frees pInfo.
                        var universalNameInfo = (UNIVERSALNAMEINFO)Marshal.PtrToStructure(pInfo, typeof(UNIVERSALNAMEINFO));
                        strReturnValue = Marshal.PtrToStringAuto(universalNameInfo.lpUniversalName);
                    }
                    else
                    {
                        strReturnValue = path;
                    }
                }
                else
                {
                    strNetPath = path;
                    // Returning inside try still runs finally, where pInfo is still zero, so
                    // nothing is freed.
                    return strNetPath;

                }                

            }
            catch (Exception e)
            {
                Tracer.TraceError(e.Message);
            }
            finally
            {

                if (pInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pInfo);
            }
            return strReturnValue;
        }
    }
}
