using System;
using System.IO;
using GalvoMex;

namespace ELROVAN.OperatingSystem
{
    /// <summary>
    ///     Represents the system file path wow64 mapping mechanism
    /// </summary>
    public static class FileSystemRedirection
    {
        /// <summary>
        ///     The Program Files folder
        /// </summary>
        private static readonly string _ProgramFiles;

        /// <summary>
        ///     The Program Files (x86) folder
        /// </summary>
        private static readonly string _ProgramFilesX86;

        /// <summary>
        ///     The Short Program Files folder
        /// </summary>
        private static readonly string _ProgramFilesShort;

        /// <summary>
        ///     The Short Program Files (x86) folder
        /// </summary>
        private static readonly string _ProgramFilesX86Short;

        /// <summary>
        ///     The System32 folder
        /// </summary>
        internal static readonly string _System32;

        /// <summary>
        ///     The System (x86) folder
        /// </summary>
        internal static readonly string _System3264;

        /// <summary>
        ///     Initializes the static instance
        /// </summary>
        static FileSystemRedirection()
        {
            _ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles,
                Environment.SpecialFolderOption.DoNotVerify);
            _ProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86,
                Environment.SpecialFolderOption.DoNotVerify);
            // Short 8.3 forms are kept so that paths written in short form also match the Program
            // Files mapping.
            _ProgramFilesShort = FileOperations.GetShortFilePath(_ProgramFiles);
            _ProgramFilesX86Short = FileOperations.GetShortFilePath(_ProgramFilesX86);
            _System32 = Environment.GetFolderPath(Environment.SpecialFolder.System,
                Environment.SpecialFolderOption.DoNotVerify);
            _System3264 = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86,
                Environment.SpecialFolderOption.DoNotVerify);
        }

        /// <summary>
        ///     Maps the specified file system path to its wow64 equivalent
        /// </summary>
        /// <param name="fileSystemPath">The path to map.</param>
        /// <param name="includeProgramFiles">if supplied <c>true</c> then also map program files folder</param>
        /// <returns>The mapped path.</returns>
        public static string MapToWow64(string fileSystemPath, bool includeProgramFiles = false)
        {
            // Variables are expanded before the check, so a path like %windir%\System32\x is
            // mapped as well.
            fileSystemPath = Environment.ExpandEnvironmentVariables(fileSystemPath);
            // A 64-bit process sees the real folders, so it gets only the expanded path back.
            if (Environment.Is64BitProcess)
            {
                return fileSystemPath;
            }

            if (includeProgramFiles)
            {
                // Matching uses whole folder names only. For example, "C:\Program Files\App\a.exe"
                // becomes "C:\Program Files (x86)\App\a.exe", but "C:\Program FilesX" does not
                // match.
                if (fileSystemPath.StartsWithPath(_ProgramFiles))
                {
                    return string.Format(@"{0}{1}", _ProgramFilesX86, fileSystemPath.Substring(_ProgramFiles.Length));
                }

                // The long form is tested first. The short form is tested only when the path was
                // not given in long form.
                if (fileSystemPath.StartsWithPath(_ProgramFilesShort))
                {
                    return string.Format(@"{0}{1}", _ProgramFilesX86Short,
                        fileSystemPath.Substring(_ProgramFilesShort.Length));
                }
            }

            // These tools are left with their System32 path and are never sent to the 32-bit
            // system folder.
            if (fileSystemPath.StartsWithPath(
                Path.Combine(_System32, "MsiExec.exe")) ||
                fileSystemPath.StartsWithPath(
                    Path.Combine(_System32, "regsvr32.exe")) ||
                fileSystemPath.StartsWithPath(
                    Path.Combine(_System32, "regedit.exe")) ||
                fileSystemPath.StartsWithPath(
                    Path.Combine(_System32, "services.msc")) ||
                fileSystemPath.StartsWithPath(
                    Path.Combine(_System32, "rundll32.exe")))
            {
                return fileSystemPath;
            }

            // PowerShell stays unmapped only on Windows 7 / Server 2008 R2 or later. On older
            // versions it falls through to the System32 mapping below.
            if (fileSystemPath.StartsWithPath(
                Path.Combine(_System32, "WindowsPowerShell")) &&
                Environment.OSVersion.Version.IsWinSrv2008R2OrWin7OrGreater())
            {
                return fileSystemPath;
            }

            // For example, "C:\Windows\System32\cmd.exe" becomes the SystemX86 folder plus
            // "\cmd.exe".
            if (fileSystemPath.StartsWithPath(_System32))
            {
                fileSystemPath = string.Format(@"{0}{1}", _System3264, fileSystemPath.Substring(_System32.Length));
            }

            // Other paths, Windows\Microsoft.NET among them, are not redirected.
            return fileSystemPath;
        }

        /// <summary>
        ///     Returns a value indicating whether the specified original file system path starts with the specified path
        /// </summary>
        /// <param name="original">The original path.</param>
        /// <param name="path">The path to compare with.</param>
        internal static bool StartsWithPath(this string original, string path)
        {
            // The path counts as a match if it equals the folder, or starts with the folder
            // followed by a backslash. Case is ignored in both checks.
            var result = original.Equals(path, StringComparison.InvariantCultureIgnoreCase) ||
                         original.StartsWith(string.Format(@"{0}\", path),
                             StringComparison.InvariantCultureIgnoreCase);
            return result;
        }
    }
}
