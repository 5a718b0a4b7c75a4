using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace GalvoMex.IO {
	/// <summary>
	/// A static class that provides the helper methods for the long path library
	/// </summary>
	public static class LongFileSystemHelper {
		/// <summary>
		/// Win32 Structure for FILETIME.
		/// </summary>
		/// <seealso cref="LongFileSystemHelper.GetFileTime(System.IntPtr,ref LongFileSystemHelper.FileTime,ref LongFileSystemHelper.FileTime,ref LongFileSystemHelper.FileTime)" />
		[ComVisible(false)]
		public struct FileTime {
			/// <summary>
			/// The dw low date time
			/// </summary>
			public uint dwLowDateTime;

			/// <summary>
			/// The dw high date time
			/// </summary>
			public uint dwHighDateTime;
		}

		/// <summary>
		/// DllImport for GetDiskFreeSpaceEx.
		/// </summary>
		/// <param name="lpDirectoryName">The directory name.</param>
		/// <param name="lpFreeBytesAvailableToCaller">The free bytes available to caller.</param>
		/// <param name="lpTotalNumberOfBytes">Total size.</param>
		/// <param name="lpTotalNumberOfFreeBytes">The total number of free bytes.</param>
		/// <returns>Nonzero if the call succeeds; otherwise zero.</returns>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern long GetDiskFreeSpaceEx(string lpDirectoryName, out long lpFreeBytesAvailableToCaller, out long lpTotalNumberOfBytes, out long lpTotalNumberOfFreeBytes);


		/// <summary>
		/// DllImport for GetFileTime.
		/// </summary>
		/// <param name="hFile">An open handle to the file for which to get dates and times. Use the CreateFile function to open the file handle. The handle must have the FILE_READ_ATTRIBUTES access.</param>
		/// <param name="lpCreationTime">A pointer to a FILETIME structure to receive the date and time the file or directory was created. This parameter can be NULL if the application does not require this information.</param>
		/// <param name="lpLastAccessTime">A pointer to a FILETIME structure to receive the date and time the file or directory was last accessed. The last access time includes the last time the file or directory was written to, read from, or (in the case of executable files) run. This parameter can be NULL if the application does not require this information.</param>
		/// <param name="lpLastWriteTime">A pointer to a FILETIME structure to receive the date and time the file or directory was last written to. This parameter can be NULL if the application does not require this information.</param>
		/// <returns>bool</returns>
		/// <remarks>Gets the file times for a handle returned from CreateFile. This function wraps the GetFileTime API of Microsoft Windows.</remarks>
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool GetFileTime(IntPtr hFile, ref FileTime lpCreationTime, ref FileTime lpLastAccessTime, ref FileTime lpLastWriteTime);

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateFileW")]
		private static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		/// <summary>
		/// Gets the size of the folder.
		/// </summary>
		/// <param name="path">The directory path.</param>
		/// <param name="includeSubDirs">if set to <c>true</c> [include sub dirs].</param>
		/// <returns>Size of the folder in kilobytes</returns>
		public static long GetFolderSize(string path, bool includeSubDirs = true) {
			// The byte total is divided by 1024.0 and rounded to the nearest kilobyte, so 1535
			// bytes gives 1 and 1537 bytes gives 2; on an exact .5 Math.Round rounds to the even
			// neighbour, so 1536 bytes gives 2.
			return (long)Math.Round(GetFolderSizeInBytes(path, includeSubDirs) / 1024.0, 0);
		}

		/// <summary>
		/// Gets the size of the folder.
		/// </summary>
		/// <param name="path">The directory path.</param>
		/// <param name="includeSubDirs">if set to <c>true</c> [include sub dirs].</param>
		/// <returns>Size of the folder in bytes</returns>
		public static long GetFolderSizeInBytes(string path, bool includeSubDirs = true) {
			string[] subdirectoryEntries;
			var fileEntries = LongDirectory.GetFiles(path);
			var fileNameLength = fileEntries.Length;
			long lenthbytes = 0;
			var index = 0;
			while (index < fileNameLength) {
				var filename = fileEntries[index];
				// Each file is wrapped in a LongFileInfo so its Length is read through the
				// long-path layer; an empty folder adds nothing and returns 0.
				lenthbytes += new LongFileInfo(filename).Length;
				index++;
			}
			// With includeSubDirs false, only files directly in this folder are counted, and
			// subdirectories are never listed.
			if (!includeSubDirs) {
				return lenthbytes;
			}
			subdirectoryEntries = LongDirectory.GetDirectories(path);
			var subdirectoryLength = subdirectoryEntries.Length;
			var i = 0;

			while (i < subdirectoryLength) {
				var subdirectoryName = subdirectoryEntries[i];
				// The recursive call uses the default includeSubDirs, so once subdirectories are
				// included, every nested level is walked too; the total is the sum of every file
				// at every depth.
				lenthbytes += (GetFolderSizeInBytes(subdirectoryName));
				i++;
			}
			return lenthbytes;
		}

		/// <summary>
		/// Gets the free space on the drive.
		/// </summary>
		/// <param name="path">The path to test.</param>
		/// <returns>long bytes in megabytes</returns>
		public static long GetFreeDiskSpace(string path) {
			long freeBytes;
			var driveExists = LongDirectory.Exists(path);
			var driveIsMapped = driveExists;
			// A path that does not exist as a directory returns 0 without calling the native API,
			// the same value as a full drive.
			if (!driveIsMapped) {
				return (0);
			}
			// The path is converted to the extended-length form before the native call, so free
			// space can be read for paths past the usual length limit.
			if (GetDiskFreeSpaceEx(LongHelper.GetLongWin32Path(path), out var freeBytesAvailable,
				out var totalNumberOfBytes, out var spaceInBytes) != 0) {
				// GetDiskFreeSpaceEx fills three counts, but only the bytes free to the calling
				// user are reported, divided by 1048576 (1024 × 1024) with integer division, so
				// 5,000,000 bytes gives 4 and anything under 1 MB gives 0.
				freeBytes = freeBytesAvailable / 1048576;
			}
			else {
				// A failed call also reports 0, so callers cannot tell "no free space" apart from
				// "query failed" or "path missing".
				freeBytes = 0;
			}

			return (freeBytes);
		}

		/// <summary>
		/// Get the file date and timestamp in the UTC format.
		/// </summary>
		/// <param name="fileInfo">The file info to test.</param>
		/// <returns>string date and timestamp</returns>
		public static string GetUTCFileDateTimeStamp(LongFileInfo fileInfo) {
			IntPtr fileHandle;
			var timestampString = string.Empty;
			FileTime createdTime;
			FileTime accessedTime;
			FileTime writtenTime;
			var fileExists = fileInfo.Exists;
			bool timeExists;
			// A missing file returns the empty string without touching the native API; an empty
			// result also means the time query reported failure.
			if (!fileExists) {
				return (timestampString);
			}
			fileHandle = IntPtr.Zero;
			createdTime = new FileTime();
			writtenTime = new FileTime();
			accessedTime = new FileTime();
			// The three FileTime values start zeroed and are only formatted when GetFileTime
			// reports success.
			// 0x80 = FILE_READ_ATTRIBUTES, 7 = share read/write/delete, 3 = OPEN_EXISTING.
			using (SafeFileHandle handle = CreateFile(LongHelper.GetLongWin32Path(fileInfo.FullName), 0x80, 7, IntPtr.Zero, 3, 0, IntPtr.Zero)) {
				if (handle.IsInvalid) {
					return (timestampString);
				}
				fileHandle = handle.DangerousGetHandle();
				timeExists = GetFileTime(fileHandle, ref createdTime, ref accessedTime, ref writtenTime);
			}
			if (timeExists) {
				// Each 32-bit half is written as eight upper-case hex digits, high part before low
				// part. The order is created, then accessed, then written, so a successful call
				// yields a 48-character string.
				timestampString = createdTime.dwHighDateTime.ToString("X").PadLeft(8, '0');
				timestampString += createdTime.dwLowDateTime.ToString("X").PadLeft(8, '0');
				timestampString += accessedTime.dwHighDateTime.ToString("X").PadLeft(8, '0');
				timestampString += accessedTime.dwLowDateTime.ToString("X").PadLeft(8, '0');
				timestampString += writtenTime.dwHighDateTime.ToString("X").PadLeft(8, '0');
				timestampString += writtenTime.dwLowDateTime.ToString("X").PadLeft(8, '0');
			}

			return (timestampString);
		}


	}
}
