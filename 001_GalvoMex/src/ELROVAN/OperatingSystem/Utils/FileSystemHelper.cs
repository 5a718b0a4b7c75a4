/*
 * Measures folders and disks and reads a file's raw timestamps, using .NET directory enumeration
 * plus two kernel32 imports. GetFolderSize wraps the recursive byte total from
 * GetFolderSizeInBytes, and GetMaxNumberOfFiles walks the same tree to find its most crowded
 * folder. GetFreeDiskSpace and GetUTCFileDateTimeStamp call into kernel32 through the imported
 * declarations. The helpers keep no shared state, and the recursive walks do not catch errors from
 * unreadable folders.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;

namespace ELROVAN.OperatingSystem.Utils
{
    public static class FileSystemHelper 
    {
        #region win 32 functions
        /// <summary>
        /// The caller treats a nonzero return as success and zero as failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Auto)]
        public static extern long GetDiskFreeSpaceEx(string lpDirectoryName, out long lpFreeBytesAvailableToCaller, out long lpTotalNumberOfBytes, out long lpTotalNumberOfFreeBytes);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetFileTime(IntPtr hFile, ref FileTime lpCreationTime, ref FileTime lpLastAccessTime, ref FileTime lpLastWriteTime);

        /// <summary>
        /// Holds the low and high 32-bit halves of a Windows FILETIME, passed by ref so GetFileTime
        /// can fill them in.
        /// </summary>
        [ComVisible(false)]
        public struct FileTime
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }
        #endregion 

        /// <summary>
        /// Converts bytes to kilobytes with Math.Round's default banker's rounding: 1536 bytes
        /// gives 1.5 and rounds to 2, while 2560 bytes gives 2.5 and also rounds to 2.
        /// </summary>
        public static long GetFolderSize(string path, bool includeSubDirs = true)
        {
            double num = Math.Round(FileSystemHelper.GetFolderSizeInBytes(path, includeSubDirs) / 1024.0, 0);
            return (long)num;
        }

        /// <summary>
        /// Adds the lengths of the folder's own files, then recurses into each subfolder when
        /// includeSubDirs is set, so nested files are counted once per level.
        /// </summary>
        public static long GetFolderSizeInBytes(string path, bool includeSubDirs = true)
        {
            long num = 0;
            foreach (string str in Directory.GetFiles(path))
                num += new FileInfo(str).Length;

            if (includeSubDirs)
            {
                string[] directories = Directory.GetDirectories(path);
                for (int index = 0; index < directories.Length; ++index)
                    num += FileSystemHelper.GetFolderSizeInBytes(directories[index], true);
            }
            return num;
        }

        /// <summary>
        /// Returns the largest entry count of any single folder in the tree, not a total; for
        /// example, a root with 3 files and 2 folders scores 5, and a subfolder holding 7 entries
        /// raises the result to 7.
        /// </summary>
        public static long GetMaxNumberOfFiles(string path, bool includeSubDirs = true)
        {
            long num = (long)Directory.GetFiles(path).Length + (long)Directory.GetDirectories(path).Length;
            if (includeSubDirs)
            {
                string[] directories = Directory.GetDirectories(path);
                for (int index = 0; index < directories.Length; ++index)
                {
                    string path1 = directories[index];
                    long maxNumberOfFiles = FileSystemHelper.GetMaxNumberOfFiles(path1, true);
                    if (maxNumberOfFiles > num)
                        num = maxNumberOfFiles;
                }
            }
            return num;
        }

        /// <summary>
        /// Returns megabytes available to the caller, or 0 when the folder does not exist or the
        /// call fails.
        /// </summary>
        public static long GetFreeDiskSpace(string path)
        {
            long num = 0;
            if (Directory.Exists(path))
            {
                long freeBytesAvailableToCaller;
                long totalNumberOfBytes;
                long totalNumberOfFreeBytes;
                num = FileSystemHelper.GetDiskFreeSpaceEx(path, out freeBytesAvailableToCaller, out totalNumberOfBytes, out totalNumberOfFreeBytes);
                bool flag = num != 0;
                if (flag)
                    num = freeBytesAvailableToCaller / 1048576L;
            }
            return num;
        }

        /// <summary>
        /// Returns 48 uppercase hex digits: creation, last-access and last-write times, each
        /// written high half then low half, padded to 8 digits, or an empty string if the file is
        /// missing or cannot be opened.
        /// </summary>
        public static string GetUTCFileDateTimeStamp(FileInfo fileInfo)
        {
            string dt = string.Empty;
            if (!fileInfo.Exists)
                return dt;

            FileSystemHelper.FileTime lpCreationTime = new FileSystemHelper.FileTime();
            FileSystemHelper.FileTime lpLastAccessTime = new FileSystemHelper.FileTime();
            FileSystemHelper.FileTime lpLastWriteTime = new FileSystemHelper.FileTime();

            bool fileTime;
            try
            {
                // Sharing ReadWrite and Delete lets the file open while other processes hold it
                // for writing or deletion.
                using (FileStream stream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    // The raw handle is used only inside the using block, before the stream closes
                    // it.
                    IntPtr fHandle = stream.SafeFileHandle.DangerousGetHandle();
                    fileTime = FileSystemHelper.GetFileTime(fHandle, ref lpCreationTime, ref lpLastAccessTime, ref lpLastWriteTime);
                }
            }
            catch (IOException)
            {
                fileTime = false;
            }
            catch (UnauthorizedAccessException)
            {
                fileTime = false;
            }

            if (fileTime)
            {
                dt = lpCreationTime.dwHighDateTime.ToString("X").PadLeft(8, '0');
                dt = dt + lpCreationTime.dwLowDateTime.ToString("X").PadLeft(8, '0');
                dt = dt + lpLastAccessTime.dwHighDateTime.ToString("X").PadLeft(8, '0');
                dt = dt + lpLastAccessTime.dwLowDateTime.ToString("X").PadLeft(8, '0');
                dt = dt + lpLastWriteTime.dwHighDateTime.ToString("X").PadLeft(8, '0');
                dt = dt + lpLastWriteTime.dwLowDateTime.ToString("X").PadLeft(8, '0');
            }
            return dt;
        }
    }
}
