/*
 * Turns a local or mapped-drive path into its UNC form by calling WNetGetUniversalName from mpr at
 * universal-name level, and hands back the input path unchanged when the call reports an error.
 * The native call fills an unmanaged buffer that is grown and retried once if too small, and the
 * finally block frees it on every exit.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using GalvoMex;

namespace ELROVAN.FileSystem
{
    public static class UncHelper
    {
        private const int MAX_PATH = 260;
        private const int UNIVERSAL_NAME_INFO_LEVEL = 1;
        private const int REMOTE_NAME_INFO_LEVEL = 2;

        [DllImport("mpr", CharSet = CharSet.Auto)]
        private static extern int WNetGetUniversalName(string lpLocalPath, int dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);

        public static string NetGetUniversalName(string path)
        {
            int WNetGetUniversalNameReturnInt = 0;
            bool Success = false;
            UNIVERSALNAMEINFO uni = new UNIVERSALNAMEINFO();
            string result = string.Empty;
            int bufferSize = 0;
            IntPtr buffer = IntPtr.Zero;

            try
            {
                FileSystemInfo fileInfo = new FileInfo(path);

                // The first guess is in bytes: MAX_PATH plus the file name length, so a name such
                // as "a.txt" gives 265 bytes.
                bufferSize = MAX_PATH + fileInfo.Name.Length;
                buffer = Marshal.AllocHGlobal(bufferSize);

                WNetGetUniversalNameReturnInt = WNetGetUniversalName(path, UNIVERSAL_NAME_INFO_LEVEL, buffer, ref bufferSize);
                if (WNetGetUniversalNameReturnInt == (int)WNetGetUniversalNameError.ERROR_MORE_DATA)
                {
                    // The API wrote the required size in bytes into bufferSize.
                    Marshal.FreeHGlobal(buffer);
                    // Clearing the pointer stops the finally block from freeing the old buffer a
                    // second time if the new allocation throws.
                    buffer = IntPtr.Zero;
                    buffer = Marshal.AllocHGlobal(bufferSize);
                    WNetGetUniversalNameReturnInt = WNetGetUniversalName(path, UNIVERSAL_NAME_INFO_LEVEL, buffer, ref bufferSize);
                }
                Success = (WNetGetUniversalNameReturnInt == (int)WNetGetUniversalNameError.RESULT_OK);

                if (Success)
                {
                    // The buffer starts with this one-pointer struct, and the string it points to
                    // lies inside the same buffer, so it must be read before the finally block
                    // frees it.
                    uni = (UNIVERSALNAMEINFO)Marshal.PtrToStructure(buffer, typeof(UNIVERSALNAMEINFO));
                    result = Marshal.PtrToStringAuto(uni.lpUniversalName);
                }
                else
                {
                    // Any failure code, such as ERROR_NOT_CONNECTED for a drive that is not
                    // mapped, returns the path as given.
                    result = path;
                }
            }
            catch (Exception Err)
            {
                // When an exception is thrown, the result stays an empty string, not the input
                // path.
                Tracer.TraceError(Err.Message);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
            }

            return result;
        }

        private struct UNIVERSALNAMEINFO
        {
            public IntPtr lpUniversalName;
        }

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
            ERROR_NOT_CONNECTED = 2250,
        }
    }
}
