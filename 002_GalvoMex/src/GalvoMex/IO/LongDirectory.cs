/*
 * Provides directory operations for long paths, mirroring System.IO.Directory, by converting paths
 * to LongHelper's long Win32 form and calling native Interop functions. Creation walks backwards
 * from the end of the path to the deepest existing ancestor, then creates the missing levels from
 * the shallowest down. Recursive deletion removes subdirectories first, then files, then the
 * directory itself. Listing and timestamp members hand off to LongHelper and LongDirectoryInfo,
 * while copying uses the standard Directory class for folders and LongFile for each file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Policy;
using Microsoft.Win32.SafeHandles;
using FileMode = System.IO.FileMode;

namespace GalvoMex.IO
{
    public static partial class LongDirectory
    {
        /// <summary>
        /// Both separator characters that LongPath defines count, so a path mixing forward and back
        /// slashes is split the same way.
        /// </summary>
        internal static bool IsDirectorySeparator(char c)
        {
            return c == LongPath.DirectorySeparatorChar || c == LongPath.AltDirectorySeparatorChar;
        }

        internal static void InternalCreateDirectory(string fullPath)
        {
            var j = fullPath.Length;

            // One trailing separator is ignored, so "C:\a\b\" is handled like "C:\a\b", and j
            // becomes the effective length used below; the j >= 2 test keeps a lone separator
            // intact.
            if (j >= 2 && IsDirectorySeparator(fullPath[j - 1]))
                j--;
            var rootLength = GetRootLength(fullPath);

            // When the trimmed length is 2 and index 1 is a separator, the call throws an
            // IOException whose message is the system directory path.
            if (j == 2 && IsDirectorySeparator(fullPath[1]))
                throw new IOException(Environment.SystemDirectory);

            var stackDir = new List<string>();

            var stop = false;

            if (j > rootLength)
            {
                // Each pass tests the prefix ending at i, then the inner while moves i back to the
                // previous separator and the loop's i-- steps past it; for "C:\a\b" (rootLength 3)
                // it tests "C:\a\b", then "C:\a", then stops at the root.
                for (int i = j - 1; i >= rootLength && !stop; i--)
                {
                    // Scanning stops at the first prefix that exists, because every shorter prefix
                    // is taken to exist too.
                    var dir = fullPath.Substring(0, i + 1);

                    if (!Exists(dir)) // Create only the ones missing
                        stackDir.Add(dir);
                    else
                        stop = true;

                    while (i > rootLength && fullPath[i] != LongPath.DirectorySeparatorChar && fullPath[i] != LongPath.AltDirectorySeparatorChar)
                        i--;
                }
            }

            // stackDir holds the deepest path first, so taking items from the end creates parents
            // before children, for example "C:\a" before "C:\a\b".
            while (stackDir.Count > 0)
            {
                var path = stackDir[stackDir.Count - 1];

                stackDir.RemoveAt(stackDir.Count - 1);

                // A path of 32767 characters or more throws PathTooLongException before any native
                // call, and levels created earlier in this loop stay in place.
                if (path.Length >= 32767)
                    throw new PathTooLongException();

                // IntPtr.Zero is passed for the security attributes argument.
                var success = Interop.CreateDirectory(LongHelper.GetLongWin32Path(path), IntPtr.Zero);

                // On failure, the error is raised through ThrowExceptionForHR with the normal,
                // unprefixed path and a list holding 183.
                if (!success)
                    LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(path), new int[] { 183 });
            }
        }

        /// <summary>
        /// Counts the leading characters that form the root: "C:\x" gives 3, "C:x" gives 2, "\x"
        /// gives 1, and "\\srv\share\x" gives 11, which covers "\\srv\share" but not the separator
        /// after it.
        /// </summary>
        internal static int GetRootLength(string path)
        {
            int rootLength = 0;
            int length = path.Length;
            if (length >= 1 && IsDirectorySeparator(path[0]))
            {
                rootLength = 1;
                if (length >= 2 && IsDirectorySeparator(path[1]))
                {
                    rootLength = 2;
                    int separatorsLeft = 2;
                    // In the double-separator form, the first separator after the server name is
                    // passed by decrementing separatorsLeft, and the second one ends the loop.
                    while (rootLength < length && (path[rootLength] != LongPath.DirectorySeparatorChar && path[rootLength] != LongPath.AltDirectorySeparatorChar || --separatorsLeft > 0))
                    {
                        rootLength++;
                    }
                }
                return rootLength;
            }
            // Drive-letter form: VolumeSeparatorChar at index 1, plus one more character when a
            // separator follows it.
            if (length >= 2 && path[1] == LongPath.VolumeSeparatorChar)
            {
                rootLength = 2;
                if (length >= 3 && IsDirectorySeparator(path[2]))
                {
                    rootLength++;
                }
            }
            return rootLength;
        }

        /// <summary>
        /// If the full path already exists, the scan stops on its first test and nothing is created
        /// or thrown.
        /// </summary>
        public static void CreateDirectory(string directory)
        {
            InternalCreateDirectory(directory);
        }

        public static void Decrypt(string path)
        {
            LongHelper.DecryptFile(path);
        }

        /// <summary>
        /// Non-recursive removal returns the native RemoveDirectory result, which is false rather
        /// than an exception when removal fails.
        /// </summary>
        public static bool Delete(string path)
        {
            return DeleteDirectory(path, false);
        }

        public static bool Delete(string path, bool recursive)
        {
            return DeleteDirectory(path, recursive);
        }

        /// <summary>
        /// Returns true without doing anything when the path does not exist; otherwise the result
        /// comes only from the final RemoveDirectory on path itself.
        /// </summary>
        private static bool DeleteDirectory(string path, bool recursive)
        {
            if (Exists(path))
            {
                if (!recursive)
                    return Interop.RemoveDirectory(LongHelper.GetLongWin32Path(path));

                // Subdirectories are emptied and removed depth-first before this directory's own
                // files, so the final RemoveDirectory sees an empty folder when every step
                // succeeded.
                var dirs = GetDirectories(path);

                for (int i = 0; i < dirs.Length; i++)
                {
                    var dir = dirs[i];
                    DeleteDirectory(dir, recursive);
                }

                var files = GetFiles(path);
                
                for (int i = 0; i < files.Length; i++)
                {
                    var file = files[i];

                    // Each listed file is converted to long Win32 form before LongFile.Delete.
                    LongFile.Delete(LongHelper.GetLongWin32Path(file));
                }

                return Interop.RemoveDirectory(LongHelper.GetLongWin32Path(path));
            }
            return true;
        }

        public static void Encrypt(string path)
        {
            LongFile.EncryptFile(path);
        }

        public static bool Exists(string dir)
        {
            if(dir.IndexOf("::$INDEX_ALLOCATION") >= dir.Length - 2)
                return Directory.Exists(LongHelper.GetNormalPath(dir));
            
            // For a path starting with "\??\", Directory.Exists is used on the normal path when
            // the first backslash at or after index 8 is also the last backslash in the string.
            if (dir.IndexOf(@"\??\") == 0)
            {
                var index = dir.IndexOf(@"\", 8);

                if (dir.LastIndexOf(@"\", dir.Length - 1) == index)
                    return Directory.Exists(LongHelper.GetNormalPath(dir));
            }
            else if (dir.IndexOf("PREFIX_PLACEHOLDER") == 0)
            {
                // The same test, searching from index 3, applies Directory.Exists to the path
                // unchanged.
                var index = dir.IndexOf(@"\", 3);

                if (dir.LastIndexOf(@"\", dir.Length - 1) == index)
                    return Directory.Exists(dir);
            }

            // A trailing backslash is dropped before LongHelper.PathExists, so "C:\a\" and "C:\a"
            // are checked alike.
            if(dir.LastIndexOf(@"\", dir.Length - 1) == dir.Length - 1)
                dir = dir.Remove(dir.Length - 1);

            return LongHelper.PathExists(dir);
        }

        /// <summary>
        /// Creates the destination if needed, copies this level's files first, then recurses into
        /// each subdirectory under the same name; overwrite is passed to every LongFile.Copy, and
        /// listing uses the standard Directory class.
        /// </summary>
        public static void CopyDirectory(string source, string destination, bool recursive, bool overwrite)
        {
            if (!Directory.Exists(destination))
            {
                var dir = Directory.CreateDirectory(destination);
            }

            var files = Directory.GetFiles(source);

            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                LongFile.Copy(file, LongPath.Combine(destination, LongPath.GetFileName(file)), overwrite);
            }

            if (recursive)
            {
                var dirs = Directory.GetDirectories(source);

                for (int i1 = 0; i1 < dirs.Length; i1++)
                {
                    var dir = dirs[i1];
                    CopyDirectory(dir, LongPath.Combine(destination, LongPath.GetFileName(dir)), recursive, overwrite);
                }
            }
        }

        public static System.Security.AccessControl.DirectorySecurity GetAccessControl(string path)
        {
            throw new NotImplementedException("VenisonRabbit");
        }

        public static FileSecurity GetAccessControl(string path, AccessControlSections sections)
        {
            throw new NotImplementedException("VenisonRabbit");
        }

        /// <summary>
        /// Every timestamp getter and setter builds a fresh LongDirectoryInfo for each call, so
        /// consecutive calls share no cached state.
        /// </summary>
        public static DateTime GetCreationTime(string dir)
        {
            return (new LongDirectoryInfo(dir)).CreationTime;
        }

        public static DateTime GetCreationTimeUtc(string path)
        {
            return (new LongDirectoryInfo(path)).CreationTimeUtc;
        }

        /// <summary>
        /// Get overloads copy LongHelper's sequence into an array, while the matching Enumerate
        /// overloads return that sequence as it is.
        /// </summary>
        public static string[] GetDirectories(string dir)
        {
            return LongHelper.FindDirectories(dir).ToArray();
        }

        public static string[] GetDirectories(string dir, string searchPattern)
        {
            return LongHelper.FindDirectories(dir, searchPattern).ToArray();
        }

        public static string[] GetDirectories(string dir, string searchPattern, SearchOption searchOption)
        {
            return LongHelper.FindDirectories(dir, searchPattern, searchOption).ToArray();
        }

        public static IEnumerable<string> EnumerateDirectories(string path)
        {
            return LongHelper.FindDirectories(path);
        }

        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern)
        {
            return LongHelper.FindDirectories(path, searchPattern);
        }

        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            return LongHelper.FindDirectories(path, searchPattern, searchOption);
        }

        /// <summary>
        /// File listing follows the same pattern with LongHelper.FindFiles.
        /// </summary>
        public static string[] GetFiles(string dir)
        {
            return LongHelper.FindFiles(dir).ToArray();
        }

        public static string[] GetFiles(string dir, string searchPattern)
        {
            return LongHelper.FindFiles(dir, searchPattern).ToArray();
        }

        public static string[] GetFiles(string dir, string searchPattern, SearchOption searchOption)
        {
            return LongHelper.FindFiles(dir, searchPattern, searchOption).ToArray();
        }

        public static IEnumerable<string> EnumerateFiles(string path)
        {        
            return LongHelper.FindFiles(path);
        }

        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            return LongHelper.FindFiles(path, searchPattern);
        }

        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return LongHelper.FindFiles(path, searchPattern, searchOption);
        }

        public static DateTime GetLastAccessTime(string dir)
        {
            return (new LongDirectoryInfo(dir)).LastAccessTime;
        }
        
        public static DateTime GetLastAccessTimeUtc(string path)
        {
            return (new LongDirectoryInfo(path)).LastAccessTimeUtc;
        }
        
        public static DateTime GetLastWriteTime(string dir)
        {
            return (new LongDirectoryInfo(dir)).LastWriteTime;
        }

        public static DateTime GetLastWriteTimeUtc(string path)
        {
            return (new LongDirectoryInfo(path)).LastWriteTimeUtc;
        }

        /// <summary>
        /// Collects DriveInfo.Name for each drive in the order GetDrives returns them, for example
        /// "C:\".
        /// </summary>
        public static string[] GetLogicalDrives()
        {
            System.IO.DriveInfo[] driveInfoArray = System.IO.DriveInfo.GetDrives();
            List<string> list = new List<string>(driveInfoArray.Length);
            for (int i = 0; i < driveInfoArray.Length; i++)
            {
                System.IO.DriveInfo driveInfo = driveInfoArray[i];
                list.Add(driveInfo.Name);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Wraps whatever LongPath.GetDirectoryName returns in a new LongDirectoryInfo, with no
        /// existence check.
        /// </summary>
        public static LongDirectoryInfo GetParent(string path)
        {
            return new LongDirectoryInfo(LongPath.GetDirectoryName(path));
        }

        /// <summary>
        /// Directories are moved through LongFile.MoveFile, the same call used for files, and its
        /// boolean result is returned.
        /// </summary>
        public static bool Move(string source, string destination)
        {
            return LongFile.MoveFile(source, destination);
        }
        
        public static void SetAccessControl(string path, System.Security.AccessControl.DirectorySecurity directorysecurity)
        {
            throw new NotImplementedException("VenisonRabbit");
        }

        public static void SetCreationTime(string path, DateTime time)
        {
            (new LongDirectoryInfo(path)).CreationTime = time;
        }

        public static void SetCreationTimeUtc(string path, DateTime time)
        {
            (new LongDirectoryInfo(path)).CreationTimeUtc = time;
        }

        public static void SetLastAccessTime(string path, DateTime time)
        {
            (new LongDirectoryInfo(path)).LastAccessTime = time;
        }

        public static void SetLastAccessTimeUtc(string path, DateTime time)
        {
            (new LongDirectoryInfo(path)).LastAccessTimeUtc = time;
        }

        public static void SetLastWriteTime(string path, DateTime time)
        {
            (new LongDirectoryInfo(path)).LastWriteTime = time;
        }

        public static void SetLastWriteTimeUtc(string path, DateTime time)
        {
            (new LongDirectoryInfo(path)).LastWriteTimeUtc = time;
        }
        
        /// <summary>
        /// Entries mix files and directories as LongHelper.FindFileSystemEntries yields them.
        /// </summary>
        public static string[] GetFileSystemEntries(string path)
        {
            return LongHelper.FindFileSystemEntries(path).ToArray();
        }

        public static string[] GetFileSystemEntries(string path, string searchPattern)
        {
            return LongHelper.FindFileSystemEntries(path, searchPattern).ToArray();
        }

        public static string[] GetFileSystemEntries(string path, string searchPattern, SearchOption searchOption)
        {
            return LongHelper.FindFileSystemEntries(path, searchPattern, searchOption).ToArray();
        }
    }
}
