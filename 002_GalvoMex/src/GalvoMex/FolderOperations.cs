using System.Collections.Generic;
using GalvoMex;
using System;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace GalvoMex
{
    /// <summary>
    ///     Manipulation of files/folders.
    /// </summary>
    public static class FolderOperations
    {
        /// <summary>
        /// Replaces the invalid folder name chars.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="replacement">The replacement.</param>
        /// <returns></returns>
        public static string ReplaceInvalidFolderNameChars(string folderName, string replacement)
        {
            char[] invalidPathChars = Path.GetInvalidFileNameChars();

            for (int x = 0; x < invalidPathChars.Length; x++)
            {
                char invalidChar = invalidPathChars[x];
                // Every occurrence of each invalid path character is replaced in turn. For
                // example, with a replacement of "_", the name "a|b" becomes "a_b".
                folderName = folderName.Replace(invalidChar.ToString(CultureInfo.InvariantCulture), replacement);
            }

            return folderName;
        }

        /// <summary>
        /// Deletes folder and all his content recursively.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public static bool DeleteFolder(string folderPath)
        {
            bool deleteResult = false;

            try
            {
                if (Directory.Exists(folderPath))
                {
                    var directories = Directory.GetDirectories(folderPath, "*",
                        SearchOption.AllDirectories);
                    // Every subfolder's attributes are reset to plain Directory before anything is
                    // deleted, which clears read-only and similar flags that would otherwise make
                    // Directory.Delete fail on that folder.
                    directories.ForEach(directory =>
                                        SetFolderAttributes(directory, FileAttributes.Directory));

                    var files = Directory.GetFiles(folderPath, "*",
                        SearchOption.AllDirectories);
                    // Each file is deleted first through FileOperations.DeleteFile.
                    // Directory.Delete then only has to remove the folders that are left.
                    files.ForEach(file => FileOperations.DeleteFile(file));

                    //finally delete the root folder
                    SetFolderAttributes(folderPath, FileAttributes.Directory);
                    // The recursive flag means that if any file is still present after the pass
                    // above, the delete goes ahead anyway. If it throws, the catch turns that into
                    // a false result.
                    Directory.Delete(folderPath, true);
                }
                // A folder that does not exist counts as success. Deleting an absent path returns
                // true.
                deleteResult = true;
            }
            catch (Exception exc)
            {
                // Errors are only traced and never rethrown. Callers learn of a failure from the
                // false return value alone.
                Tracer.TraceError("Error while deleting folder: {0} .Error: {1}", folderPath, exc.Message);
            }
            return deleteResult;
        }

        /// <summary>
        /// Copies folder form source path to destination dath.
        /// </summary>
        /// <param name="sourceFolder">The source folder.</param>
        /// <param name="destFolder">The destitionation folder.</param>
        /// <returns></returns>
        public static bool CopyFolder(string sourceFolder, string destFolder)
        {
            return CopyFolder(sourceFolder, destFolder, null, null);
        }

        /// <summary>
        /// Copies folder form source path to destination dath.
        /// </summary>
        /// <param name="sourceFolder">The source folder.</param>
        /// <param name="destFolder">The destitionation folder.</param>
        /// <returns></returns>
        public static bool CopyFolder(string sourceFolder, string destFolder, Action<string> folderCopied,
            Action<string> fileCopied)
        {
            // Whitespace-only arguments are rejected as well as null. These throws come before the
            // try, so the caller sees them.
            if (string.IsNullOrWhiteSpace(sourceFolder)) throw new ArgumentNullException("sourceFolder");
            if (string.IsNullOrWhiteSpace(destFolder)) throw new ArgumentNullException("destFolder");

            bool copyResult = false;

            try
            {
                bool createdFolderNew = false;
                // An absent source folder returns false without creating the destination.
                // Short-circuit evaluation means CreateFolderPrivate only runs when the source
                // exists.
                bool createResult = Directory.Exists(sourceFolder) && CreateFolderPrivate(destFolder, out createdFolderNew);
                if (createResult)
                {
                    // The folder callback fires only when the destination was newly created. A
                    // destination that already existed is copied into without a notification.
                    if (folderCopied != null && createdFolderNew)
                    {
                        folderCopied(destFolder);
                    }

                    IEnumerable<string> files = Directory.EnumerateFiles(sourceFolder);

                    foreach (string file in files)
                    {
                        string fileName = Path.GetFileName(file);
                        bool fileNameHasValue = fileName != null;
                        if (fileNameHasValue)
                        {
                            string destinationFilePath = Path.Combine(destFolder, fileName);
                            // Copying with overwrite set to true replaces any file of the same
                            // name already in the destination.
                            File.Copy(file, destinationFilePath, true);

                            bool fileCopiedHasValue = fileCopied != null;
                            if (fileCopiedHasValue)
                            {
                                // The callback receives the source file path, not the destination
                                // path.
                                fileCopied(file);
                            }
                        }
                    }

                    IEnumerable<string> subfolders = Directory.EnumerateDirectories(sourceFolder);
                    bool subfoldersCopied = true;

                    foreach (string subfolder in subfolders)
                    {
                        string subfolderName = Path.GetFileName(subfolder);
                        bool fileNameHasValue = subfolderName != null;
                        if (fileNameHasValue)
                        {
                            string destinationSubfolderPath = Path.Combine(destFolder, subfolderName);
                            // A subfolder that fails to copy is passed to ExceptionHandler, and
                            // its false result makes this level return false as well.
                            subfoldersCopied &= CopyFolder(subfolder, destinationSubfolderPath, folderCopied, fileCopied);
                        }
                    }

                    // The result is set only after every file and subfolder at this level has been
                    // processed. An exception part way through leaves it false, and already copied
                    // files stay in place.
                    copyResult = subfoldersCopied;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, "Error copyting folder '{0}' to path '{1}'.", sourceFolder,
                    destFolder);
            }

            return copyResult;
        }

        /// <summary>
        /// Created a new folder
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static bool CreateFolder(string path)
        {
            bool createdNew;
            return CreateFolderPrivate(path, out createdNew);
        }

        /// <summary>
        /// Determines whether a folder exists.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static bool FolderExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Gets the attributes of a folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns></returns>
        public static FileAttributes GetFolderAttributes(string folderPath)
        {
            return FileOperations.GetFileAttributes(folderPath);
        }

        /// <summary>
        /// Tries gets the attributes of a folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="folderAttributes"></param>
        /// <returns></returns>
        public static Result TryGetFolderAttributes(string folderPath, out FileAttributes folderAttributes)
        {
            return FileOperations.TryGetFileAttributes(folderPath, out folderAttributes);
        }

        /// <summary>
        /// Set attributes to folder
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="attributes"></param>
        public static bool SetFolderAttributes(string folderPath, FileAttributes attributes)
        {
            return FileOperations.SetFileAttributes(folderPath, attributes);
        }

        /// <summary>
        /// Created a new folder
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool CreateFolderPrivate(string path, out bool createdNew)
        {
            bool result = false;
            createdNew = false;

            try
            {
                bool driveIsReady = true;
                // The drive probe runs only for a path matching the pattern @"?:\\", which is one
                // character, a colon and a backslash with nothing after it. A deeper path skips
                // the probe, and any failure there is left to CreateDirectory.
                if (StringLike.Like(path, @"?:\\"))
                {
                    var drive = new DriveInfo(path);
                    driveIsReady = drive.IsReady;
                }

                if (driveIsReady)
                {
                    if (Directory.Exists(path) == false)
                    {
                        var directoryInfo = Directory.CreateDirectory(path);
                        // Success depends on the returned DirectoryInfo reporting that the folder
                        // exists. Only then is createdNew set.
                        if (directoryInfo.Exists)
                        {
                            createdNew = true;
                            result = true;
                        }
                    }
                    else
                    {
                        // An existing folder counts as success, but createdNew stays false.
                        result = true;
                    }
                }
            }
            catch (Exception exc)
            {
                // The path is passed through a null check so that the message can still be
                // formatted when the path is null.
                ExceptionHandler.HandleException(exc, "Failed to create folder {0}", path ?? "null");
            }

            return result;
        }
    }
}
