using System;
using System.Runtime.InteropServices;
using System.IO;

namespace ELROVAN.FileSystem
{
    public static class UncHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct UNIVERSALNAMEINFO
        {
            public IntPtr lpUniversalName;
        }

        private const int MAX_PATH = 260;
        private const int UNIVERSAL_NAME_INFO_LEVEL = 1;
        private const int REMOTE_NAME_INFO_LEVEL = 2;

        private enum WNetGetUniversalNameError
        {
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

        [DllImport("mpr", CharSet = CharSet.Auto)]
        static private extern int WNetGetUniversalName(
            string lpLocalPath,
            int dwInfoLevel,
            IntPtr lpBuffer,
            ref int lpBufferSize);

        /// <summary>
        /// Fast common UNC path retrieval method
        /// </summary>
        /// <param name="path">Path to convert to UNC</param>
        /// <returns>UNC path, the original path if it cannot be resolved, or an empty string on an exception</returns>
        public static string NetGetUniversalName(string path)
        {
            string retVal = string.Empty;

            IntPtr buffer = IntPtr.Zero;
            try
            {
                int iBuffSize = 0;

                FileSystemInfo fileSystemInfo = new FileInfo(path);

                // Sizes the buffer in bytes: the struct plus MAX_PATH and the file name length in
                // characters. For a name of 12 characters, that is the struct plus 272 characters.
                iBuffSize = IntPtr.Size + (MAX_PATH + fileSystemInfo.Name.Length) * Marshal.SystemDefaultCharSize;

                // Allocate memory
                buffer = Marshal.AllocHGlobal(iBuffSize);

                // WNetGetUniversalName writes the struct and the string it points to into this
                // same buffer. So the string must be read before the buffer is freed.
                WNetGetUniversalNameError elrovan = (WNetGetUniversalNameError)WNetGetUniversalName(path, UNIVERSAL_NAME_INFO_LEVEL, buffer, ref iBuffSize);

                if (elrovan == WNetGetUniversalNameError.RESULT_OK)
                {
                    // lpUniversalName points inside buffer, so PtrToStringAuto must run while
                    // buffer is still allocated.
                    UNIVERSALNAMEINFO info = (UNIVERSALNAMEINFO)Marshal.PtrToStructure(buffer, typeof(UNIVERSALNAMEINFO));
                    retVal = Marshal.PtrToStringAuto(info.lpUniversalName);
                }
                else
                {
                    // Any non-zero result, such as a local drive or too small a buffer, keeps the
                    // original path.
                    retVal = path;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a path that FileInfo rejects, leave retVal as the empty
                // string rather than the input path.
                GalvoMex.Tracer.TraceError(ex.Message);
            }
            finally
            {
                // Runs on every exit path, so the buffer is freed even when the call or FileInfo
                // throws.
                if (buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
            }

            return retVal;
        }
    }
}
