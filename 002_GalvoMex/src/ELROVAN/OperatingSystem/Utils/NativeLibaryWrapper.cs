/*
 * Loads a native module with LoadLibraryEx under the given flags and keeps its handle until
 * Dispose releases it with FreeLibrary. Dispose clears the handle after freeing it, so calling
 * Dispose again frees nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ELROVAN.OperatingSystem.Utils
{
    public class NativeLibaryWrapper : IDisposable
    {
        /// <summary>
        /// Flags are generally interpreted by a dedicated utility method.
        /// </summary>
        [Flags]
        public enum LoadLibraryFlags
        {
            /// <summary>
            /// Bit masks passed unchanged to LoadLibraryEx that can be combined, e.g.
            /// LOAD_LIBRARY_AS_DATAFILE | LOAD_LIBRARY_AS_IMAGE_RESOURCE gives 0x22.
            /// </summary>
            DONT_RESOLVE_DLL_REFERENCES = 0x00000001,
            LOAD_LIBRARY_AS_DATAFILE = 0x00000002,
            LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008,
            LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010,
            LOAD_LIBRARY_AS_IMAGE_RESOURCE = 0x00000020,
            LOAD_LIBRARY_AS_DATAFILE_EXCLUSIVE = 0x00000040
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);

        [DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
        private static extern IntPtr LoadLibraryEx(string path, IntPtr hFile, LoadLibraryFlags flags);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int FreeLibrary(IntPtr hModule);

        public NativeLibaryWrapper(string libraryName, LoadLibraryFlags loadingFlags)
        {
            // On failure LoadLibraryEx returns a null handle, which leaves the field zero, so
            // Dispose then does nothing.
            _libraryPointer = LoadLibraryEx(libraryName, IntPtr.Zero, loadingFlags);
        }

        #region Implementation of IDispose Pattern
        public void Dispose()
        {
            if (_libraryPointer != IntPtr.Zero)
            {
                FreeLibrary(_libraryPointer);
                _libraryPointer = IntPtr.Zero;
            }
        }
        #endregion Implementation of IDispose Pattern


        #region Private Implementation
        /// <summary>
        /// Zero means no module is held; Dispose resets the field to this value after freeing.
        /// </summary>
        private IntPtr _libraryPointer = IntPtr.Zero;
        #endregion
    }
}
