/*
 * Loads a native library through LoadLibraryEx with caller-chosen flags and keeps the returned
 * module handle in an instance field, next to imports for reading string resources and freeing a
 * module.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ELROVAN.OperatingSystem.Utils

{
	public partial class NativeLibaryWrapper : IDisposable
	{
		/// <summary>
		/// Values combine bitwise, e.g. LOAD_LIBRARY_AS_DATAFILE | LOAD_LIBRARY_AS_IMAGE_RESOURCE
		/// gives 0x22.
		/// </summary>
		[Flags]
		public enum LoadLibraryFlags : int
		{
			DONT_RESOLVE_DLL_REFERENCES = 0x00000001,
			LOAD_LIBRARY_AS_DATAFILE = 0x00000002,
			LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008,
			LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010,
			LOAD_LIBRARY_AS_IMAGE_RESOURCE = 0x00000020,
			LOAD_LIBRARY_AS_DATAFILE_EXCLUSIVE = 0x00000040
		}


		[DllImport("user32", CharSet = CharSet.Auto)]
		private static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr LoadLibraryEx(string path, IntPtr hFile, LoadLibraryFlags flags);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int FreeLibrary(IntPtr hModule);

		/// <summary>
		/// LoadLibraryEx returns zero on failure, so a failed load leaves this at IntPtr.Zero.
		/// </summary>
		private IntPtr _libraryPointer = IntPtr.Zero;


		public NativeLibaryWrapper(string libraryName, LoadLibraryFlags loadingFlags)
		{
			// The hFile argument is passed as IntPtr.Zero, the value LoadLibraryEx expects for
			// that parameter.
			_libraryPointer = LoadLibraryEx(libraryName, IntPtr.Zero, loadingFlags);
		}
	}
}
