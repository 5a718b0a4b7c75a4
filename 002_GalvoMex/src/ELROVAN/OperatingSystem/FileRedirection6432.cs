using System;

namespace ELROVAN.OperatingSystem
{
    /// <summary>
    ///     Gives a 64-bit process the path a 32-bit process reaches through wow64 file system redirection
    /// </summary>
    public static class FileRedirection6432
    {
        /// <summary>
        ///     Redirects a path in the System32 folder to the System (x86) folder, as wow64 does for a
        ///     32-bit process; any other path is returned as given.
        /// </summary>
        /// <param name="fileSystemPath">The path to redirect.</param>
        /// <returns>The redirected path.</returns>
        public static string Redirect(string fileSystemPath)
        {
            string system32 = FileSystemRedirection._System32;

            // Without a 64-bit OS there is no wow64, and without a System32 folder nothing to redirect.
            if (!Environment.Is64BitOperatingSystem || string.IsNullOrEmpty(system32) || string.IsNullOrEmpty(fileSystemPath))
            {
                return fileSystemPath;
            }

            // Whole folder names only: "C:\Windows\System32\cmd.exe" is redirected, "C:\Windows\System32x" is not.
            if (fileSystemPath.StartsWithPath(system32))
            {
                return string.Format(@"{0}{1}", FileSystemRedirection._System3264, fileSystemPath.Substring(system32.Length));
            }

            return fileSystemPath;
        }
    }
}
