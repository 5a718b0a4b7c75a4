/*
 * Answers size and timestamp questions for long paths by mixing the Long* wrappers with direct
 * Kernel32 calls. Folder size totals each file's Length through LongFileInfo, recursing into
 * subfolders unless told not to, and can scale the total to kilobytes. Free space and file times
 * call the native functions on the long Win32 form of the path. Failures and missing paths give 0
 * or an empty string instead of exceptions.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace GalvoMex.IO
{
  public static class LongFileSystemHelper
    {
        #region Nested type: FileTime
        /// <summary>
        /// Holds the two 32-bit halves of a native FILETIME, filled by reference in GetFileTime.
        /// </summary>
        [ComVisibleAttribute(false)]
        public struct FileTime
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }
        #endregion


        [DllImport("Kernel32.dll", SetLastError = true, EntryPoint = "GetFileTime")]public static extern Boolean GetFileTime([InAttribute] IntPtr hFile, ref LongFileSystemHelper.FileTime lpCreationTime, ref LongFileSystemHelper.FileTime lpLastAccessTime, ref LongFileSystemHelper.FileTime lpLastWriteTime);
        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "GetDiskFreeSpaceEx")]public static extern long GetDiskFreeSpaceEx(string lpDirectoryName, out long lpFreeBytesAvailableToCaller, out long lpTotalNumberOfBytes, out long lpTotalNumberOfFreeBytes);
        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateFileW")]private static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);


        #region GetFolderSize
        public static long GetFolderSize(string path, bool includeSubDirs = true)
        {
            double size = 0;
            long returnvalue = 0;
            size = GetFolderSizeInBytes(path, includeSubDirs);
            // Divides as a double, then rounds with Math.Round's default to-even rule: 1536 bytes
            // gives 1.5 and becomes 2, while 2560 bytes gives 2.5 and also becomes 2.
            returnvalue = (long)Math.Round(size / 1024);
            return returnvalue;
        }
        public static long GetFolderSizeInBytes(string path, bool includeSubDirs = true)
        {
            long size = 0;
            string[] files = LongDirectory.GetFiles(path);
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                size += new LongFileInfo(file).Length;
            }

            // Files of the top folder are counted first; with includeSubDirs false the walk stops
            // here, so nested contents are excluded.
            if (!includeSubDirs) { return size; }
            string[] directories = LongDirectory.GetDirectories(path);
            for (int i = 0; i < directories.Length; i++)
            {
                string directory = directories[i];
                // Each subfolder is recursed with true, so the full tree below it is included
                // whatever depth it has.
                size += GetFolderSizeInBytes(directory, true);
            }
            return size;
        }
        #endregion
        #region GetFreeDiskSpace
        public static long GetFreeDiskSpace(string path)
        {
            long temp = 0;
            long returnvalue = 0;
            bool exists = LongDirectory.Exists(path);
            // A missing directory and a failed native call both return 0, so callers cannot tell
            // those cases from a full disk.
            if (!exists) { return returnvalue; }
            temp = GetDiskFreeSpaceEx(LongHelper.GetLongWin32Path( path), out long availablebytes, out long totalbytes, out long totalfreebytes);
            if (temp == 0) { return returnvalue; }
            // Uses the bytes free to the caller, not the total free, with integer division to
            // whole megabytes: 1,610,612,736 bytes gives 1536.
            returnvalue = availablebytes / 1024 / 1024;
            return returnvalue;
        }
        #endregion

        public static string GetUTCFileDateTimeStamp(LongFileInfo fileInfo)
        {
            IntPtr CreationHandle = IntPtr.Zero;
            FileTime creationtime = default(FileTime);
            FileTime lastAccesstime = default(FileTime);
            FileTime lastChandle = default(FileTime);
            Boolean returnvalue = false;
            string returnstring = string.Empty;
            bool exists = fileInfo.Exists;
            if (!exists) { return returnstring; }
            // 0x80 = FILE_READ_ATTRIBUTES, 7 = share read/write/delete, 3 = OPEN_EXISTING.
            using (SafeFileHandle fileHandle = CreateFile(LongHelper.GetLongWin32Path(fileInfo.FullName), 0x80, 7, IntPtr.Zero, 3, 0, IntPtr.Zero))
            {
                if (fileHandle.IsInvalid) { return returnstring; }
                // The raw handle is used only inside the using block, so the handle is still open
                // when GetFileTime runs and is closed right after.
                CreationHandle = fileHandle.DangerousGetHandle();
                returnvalue = GetFileTime(CreationHandle, ref creationtime, ref lastAccesstime, ref lastChandle);
            }
            if(!returnvalue) { return returnstring; }
            // The result is 48 hex digits: creation, last access, then last write time, each
            // written high half first and each half padded to 8 digits, which keeps the layout the
            // same for every value.
            returnstring += (creationtime.dwHighDateTime.ToString("X").PadLeft(8, '0'));
            returnstring += (creationtime.dwLowDateTime.ToString("X").PadLeft(8, '0'));
            returnstring += (lastAccesstime.dwHighDateTime.ToString("X").PadLeft(8, '0'));
            returnstring += (lastAccesstime.dwLowDateTime.ToString("X").PadLeft(8, '0'));
            returnstring += (lastChandle.dwHighDateTime.ToString("X").PadLeft(8, '0'));
            returnstring += (lastChandle.dwLowDateTime.ToString("X").PadLeft(8, '0'));
            return returnstring;
        }
    }

}
