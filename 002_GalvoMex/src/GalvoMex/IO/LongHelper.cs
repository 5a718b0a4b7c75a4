using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace GalvoMex.IO
{
    internal static class LongHelper
    {
        private const string LongPathPrefix = @"\\?\";
        private const string LongUncPathPrefix = @"\\?\UNC\";

        internal static string GetLongWin32Path(string path)
        {
            return Path.GetFullPath(GetNormalPath(path));
        }

        internal static string GetNormalPath(string path)
        {
            if (path.StartsWith(LongUncPathPrefix, StringComparison.OrdinalIgnoreCase))
                return @"\\" + path.Substring(LongUncPathPrefix.Length);
            if (path.StartsWith(LongPathPrefix, StringComparison.Ordinal))
                return path.Substring(LongPathPrefix.Length);
            return path;
        }

        internal static bool PathExists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        private static readonly ConditionalWeakTable<SafeFileHandle, FileStream> _OpenStreams = new ConditionalWeakTable<SafeFileHandle, FileStream>();

        internal static SafeFileHandle CreateFile(string path, FileAccess access, FileShare share, FileMode mode, uint options = 0)
        {
            var stream = new FileStream(GetLongWin32Path(path), mode, access, share, 4096, (FileOptions)options);
            var handle = stream.SafeFileHandle;
            _OpenStreams.Add(handle, stream);
            return handle;
        }

        internal static void DecryptFile(string path)
        {
            File.Decrypt(GetLongWin32Path(path));
        }

        internal static void ThrowExceptionForHR(string path)
        {
            ThrowExceptionForHR(path, new int[0]);
        }

        internal static void ThrowExceptionForHR(string path, int[] ignoredErrors)
        {
            var error = Interop.LastError;
            if (error == null || ignoredErrors.Contains(error.HResult & 0xFFFF))
                return;
            ExceptionDispatchInfo.Capture(error).Throw();
        }

        internal static IEnumerable<string> FindDirectories(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.EnumerateDirectories(GetLongWin32Path(path), searchPattern, searchOption);
        }

        internal static IEnumerable<string> FindFiles(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.EnumerateFiles(GetLongWin32Path(path), searchPattern, searchOption);
        }

        internal static IEnumerable<string> FindFileSystemEntries(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return Directory.EnumerateFileSystemEntries(GetLongWin32Path(path), searchPattern, searchOption);
        }

        internal static IEnumerable<LongDirectoryInfo> FindDirectoriesInfos(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return FindDirectories(path, searchPattern, searchOption).Select(dir => new LongDirectoryInfo(dir));
        }

        internal static IEnumerable<LongFileInfo> FindFilesInfos(string path, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return FindFiles(path, searchPattern, searchOption).Select(file => new LongFileInfo(file));
        }

        internal static string ToLongPathName(string path)
        {
            return ConvertPathName(path, Interop.GetLongPathName);
        }

        internal static string ToShortPathName(string path)
        {
            return ConvertPathName(path, Interop.GetShortPathName);
        }

        private static string ConvertPathName(string path, Func<string, StringBuilder, uint, uint> convert)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            var buffer = new StringBuilder(260);
            var length = convert(path, buffer, (uint)buffer.Capacity);
            if (length > buffer.Capacity)
            {
                buffer = new StringBuilder((int)length);
                length = convert(path, buffer, (uint)buffer.Capacity);
            }
            if (length == 0)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return buffer.ToString();
        }
    }
}
