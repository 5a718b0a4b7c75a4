using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GalvoMex.IO
{
    internal static class Interop
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WIN32_FIND_DATAW
        {
            internal FileAttributes dwFileAttributes;
            internal System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            internal int nFileSizeHigh;
            internal int nFileSizeLow;
            internal int dwReserved0;
            internal int dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            internal string cAlternate;
        }

        [ThreadStatic]
        private static Exception _lastError;

        internal static Exception LastError
        {
            get
            {
                return _lastError;
            }
        }

        private static bool Run(Action action)
        {
            try
            {
                action();
                _lastError = null;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is ArgumentException)
            {
                _lastError = ex;
                return false;
            }
        }

        internal static bool CopyFile(string existingFileName, string newFileName, bool failIfExists)
        {
            return Run(() => File.Copy(existingFileName, newFileName, !failIfExists));
        }

        internal static bool MoveFile(string existingFileName, string newFileName)
        {
            return Run(() =>
            {
                if (Directory.Exists(existingFileName))
                    Directory.Move(existingFileName, newFileName);
                else
                    File.Move(existingFileName, newFileName);
            });
        }

        internal static bool DeleteFile(string fileName)
        {
            return Run(() =>
            {
                if (!File.Exists(fileName))
                    throw new FileNotFoundException(null, fileName);
                File.Delete(fileName);
            });
        }

        internal static bool CreateDirectory(string pathName, IntPtr securityAttributes)
        {
            return Run(() =>
            {
                if (Directory.Exists(pathName) || File.Exists(pathName))
                    throw new IOException(pathName, unchecked((int)0x800700B7));
                Directory.CreateDirectory(pathName);
            });
        }

        internal static bool RemoveDirectory(string pathName)
        {
            return Run(() => Directory.Delete(pathName, false));
        }

        internal static bool PathFindOnPath(StringBuilder file, string[] otherDirs)
        {
            var name = file.ToString();
            var pathDirs = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            var dirs = new System.Collections.Generic.List<string>();
            if (otherDirs != null)
            {
                foreach (var dir in otherDirs)
                {
                    if (dir == null)
                        break;
                    dirs.Add(dir);
                }
            }
            dirs.AddRange(pathDirs);

            foreach (var dir in dirs)
            {
                var candidate = Path.Combine(dir, name);
                if (File.Exists(candidate) || Directory.Exists(candidate))
                {
                    file.Clear();
                    file.Append(Path.GetFullPath(candidate));
                    return true;
                }
            }
            return false;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer);
    }
}
