using System;
using GalvoMex;

namespace ELROVAN.OperatingSystem
{
    /// <summary>
    /// Paths are compared case-insensitively, and each rule returns as soon as it matches, so the
    /// order of the checks decides which mapping wins.
    /// </summary>
    public static class FileSystemRedirection
    {
        /// <summary>
        /// ProgramFiles-Path
        /// </summary>
        private static readonly string _ProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolderOption.DoNotVerify);

        /// <summary>
        /// ProgramFilesx86-Path
        /// </summary>
        private static readonly string _ProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86, Environment.SpecialFolderOption.DoNotVerify);

        /// <summary>
        /// ProgramFiles-Path short
        /// </summary>
        private static readonly string _ProgramFilesShort = FileOperations.GetShortFilePath(_ProgramFiles);

        /// <summary>
        /// ProgramFilesx86-Path short
        /// </summary>
        private static readonly string _ProgramFilesX86Short = FileOperations.GetShortFilePath(_ProgramFilesX86);

        /// <summary>
        /// Windows-Path
        /// </summary>
        private static readonly string _Windir = Environment.GetFolderPath(Environment.SpecialFolder.Windows, Environment.SpecialFolderOption.DoNotVerify);

        /// <summary>
        /// System-Path
        /// </summary>
        private static readonly string _System32 = Environment.GetFolderPath(Environment.SpecialFolder.System, Environment.SpecialFolderOption.DoNotVerify);

        /// <summary>
        /// SystemX86-Path
        /// </summary>
        private static readonly string _System3264 = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86, Environment.SpecialFolderOption.DoNotVerify);


        /// <summary>
        /// Re-Maps a 64-Bit path to the ProgramFilesX86 directory
        /// This forces 32-Bit Applications (e.g. 64-Bit ELROVAN Client without the FileRedirection to disabled) to access the 32-Bit directories when accessing system directories.
        /// In 64-Bit Applications the FileRedirection is disabled so this method is not necessary, because the fileSystemPath param won't get translated
        /// </summary>
        /// <param name="fileSystemPath">The Path which is going to be mapped</param>
        /// <param name="includeProgramFiles">if this flag is set to true fileSystemPath paths inside ProgramFiles-directories will also be mapped</param>
        /// <returns>Returns the new path</returns>
        public static string MapToWow64(string fileSystemPath, bool includeProgramFiles = false)
        {
            // Expand System-Envvars
            fileSystemPath = Environment.ExpandEnvironmentVariables(fileSystemPath);

            // No redirection needed, if this is a 64-Bit process
            if (Environment.Is64BitProcess) return fileSystemPath;


            // This only runs when the caller opts in; without the flag, paths under ProgramFiles
            // are returned unchanged.
            if (includeProgramFiles && StartsWithPath(fileSystemPath, _ProgramFiles))
            {
                // [PogramFiles]\[x] -> [PogramFiles(x>86)]\[x]
                fileSystemPath = string.Format(@"{0}{1}", _ProgramFilesX86, fileSystemPath.Substring(_ProgramFiles.Length));
                return fileSystemPath;
            }
            // Both sides are upper-cased because the short (8.3) form can differ in case from the
            // path the caller gives; the tail after the prefix is kept exactly as passed.
            if (includeProgramFiles && StartsWithPath(fileSystemPath.ToUpperInvariant(), _ProgramFilesShort.ToUpperInvariant()))
            {
                // [ProgramFiles]\[x] -> [ProgramFiles(x86)]\[x]
                fileSystemPath = string.Format(@"{0}{1}", _ProgramFilesX86Short, fileSystemPath.Substring(_ProgramFilesShort.Length));
                return fileSystemPath;
            }

            #region DDSupport

            // These folders under System32 are excluded and returned unchanged, so this check must
            // come before the general System32 mapping below.
            if (StartsWithPath(fileSystemPath, System.IO.Path.Combine(_System32, dl.vr(56459))) || StartsWithPath(fileSystemPath, System.IO.Path.Combine(_System32, dl.vr(56467))) || StartsWithPath(fileSystemPath, System.IO.Path.Combine(_System32, dl.vr(56474))) || StartsWithPath(fileSystemPath, System.IO.Path.Combine(_System32, dl.vr(56422))) || StartsWithPath(fileSystemPath, System.IO.Path.Combine(_System32, dl.vr(56429))))
            {
                return fileSystemPath;
            }

            // This folder is left in place only on Windows Server 2008 R2, Windows 7 or later; on
            // older systems it falls through to the System32 mapping.
            if (StartsWithPath(fileSystemPath, System.IO.Path.Combine(_System32, dl.vr(56439))) && VersionExtensionMethods.IsWinSrv2008R2OrWin7OrGreater(Environment.OSVersion.Version))
            {
                return fileSystemPath;
            }

            // Example: with _System32 "C:\Windows\System32", the path "C:\Windows\System32\x.dll"
            // becomes _System3264 + "\x.dll".
            if (StartsWithPath(fileSystemPath, _System32))
            {
                // [System32]\[x] -> [System(x86)]\[x]
                fileSystemPath = string.Format(@"{0}{1}", _System3264, fileSystemPath.Substring(_System32.Length));
                return fileSystemPath;
            }

            #endregion

            // Unlike the other checks, this uses a plain prefix match without a separator, so it
            // also matches longer names that begin with the combined path. The part after the
            // Windows folder itself is appended to _System3264.
            if (fileSystemPath.StartsWith(System.IO.Path.Combine(_Windir, dl.vr(56387)), StringComparison.InvariantCultureIgnoreCase))
            {
                // [windir]\[x] -> [System(x86)]\[x]
                fileSystemPath = string.Format(@"{0}{1}", _System3264, fileSystemPath.Substring(_Windir.Length));
                return fileSystemPath;
            }
            return fileSystemPath;
        }

        /// <summary>
        /// Checks if a path starts with another path
        /// </summary>
        /// <param name="original">The Path which is going to be checked</param>
        /// <param name="path">The Path which which is checked against</param>
        /// <returns>True if this path starts with the other path</returns>
        private static bool StartsWithPath(this string original, string path)
        {
            // The separator is added so that "C:\Windows\System32" does not match
            // "C:\Windows\System32x"; an exact, case-insensitive match also counts.
            var _startsWith = original.Equals(path, StringComparison.InvariantCultureIgnoreCase) || original.StartsWith(string.Format(@"{0}\", path), StringComparison.InvariantCultureIgnoreCase);
            return _startsWith;
        }

    }
}
