/*
 * Static helpers for folder work on the file system: cleaning a folder name, deleting a tree,
 * copying a tree recursively, and creating, testing and reading or setting attributes of folders.
 * Deletion first resets the attributes of every subfolder and deletes each file through
 * FileOperations, then deletes the tree. Copying creates the destination through
 * CreateFolderPrivate, copies that level's files, then recurses into each subfolder, reporting new
 * folders and copied files through optional callbacks. Errors inside delete, copy and create are
 * caught and passed to the tracer or exception handler, and the method's result stays false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GalvoMex
{
    public static class FolderOperations
    {
        public static string ReplaceInvalidFolderNameChars(string folderName, string replacement)
        {
            char[] invalidFolderNameChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < invalidFolderNameChars.Length; i++)
            {
                char invalidFolderNameChar = invalidFolderNameChars[i];

                // Each invalid character is replaced in turn; an empty replacement removes them,
                // so "a/b" with "_" becomes "a_b" and with "" becomes "ab".
                folderName = folderName.Replace(invalidFolderNameChar.ToString(CultureInfo.InvariantCulture), replacement);
            }

            return folderName;
        }

        public static bool DeleteFolder(string folderPath)
        {
            // Stays false only when an exception is caught.
            bool success = false;

            try
            {
                if (Directory.Exists(folderPath))
                {
                    string[] directories = Directory.GetDirectories(folderPath, StringLike.MatchAll, SearchOption.AllDirectories);
                    // Setting the attributes to Directory alone clears other flags, such as
                    // ReadOnly, on every subfolder before the recursive delete.
                    directories.ForEach(directory => SetFolderAttributes(directory, FileAttributes.Directory));

                    string[] files = Directory.GetFiles(folderPath, StringLike.MatchAll, SearchOption.AllDirectories);
                    // The result of each DeleteFile is not checked here; whatever remains is
                    // handled by the recursive Directory.Delete below.
                    files.ForEach(file => FileOperations.DeleteFile(file));

                    SetFolderAttributes(folderPath, FileAttributes.Directory);

                    Directory.Delete(folderPath, true);
                }

                // Also reached when the folder does not exist, so a missing folder reports true.
                success = true;
            }
            catch (Exception e)
            {
                Tracer.TraceError(Resources.ELROVANFolderOperationsDeleteFolder, folderPath, e.Message);
            }

            return success;
        }

        public static bool CopyFolder(string sourceFolder, string destFolder)
        {
            return CopyFolder(sourceFolder, destFolder, folderCopied: null, fileCopied: null);
        }

        public static bool CopyFolder(string sourceFolder, string destFolder, Action<string> folderCopied, Action<string> fileCopied)
        {
            // These checks sit outside the try, so null or whitespace arguments throw to the
            // caller instead of returning false.
            if (string.IsNullOrWhiteSpace(sourceFolder))
                throw new ArgumentNullException("sourceFolder");

            if (string.IsNullOrWhiteSpace(destFolder))
                throw new ArgumentNullException("destFolder");

            bool success = false;

            try
            {
                // Returns false without copying when the source is missing or the destination
                // cannot be made; folderCopied fires only for a folder this call created.
                if (Directory.Exists(sourceFolder) && CreateFolderPrivate(destFolder, out bool createdNew))
                {
                    if (folderCopied != null && createdNew)
                        folderCopied(obj: destFolder);

                    IEnumerable<string> sourceFiles = Directory.EnumerateFiles(sourceFolder);

                    foreach (string sourceFile in sourceFiles)
                    {
                        string fileName = Path.GetFileName(sourceFile);
                        if (fileName == null)
                            continue;

                        string filePath = Path.Combine(destFolder, fileName);
                        // Existing files with the same name in the destination are replaced.
                        File.Copy(sourceFile, filePath, overwrite: true);

                        bool callback = fileCopied != null;
                        if (callback)
                            fileCopied(obj: sourceFile);
                    }

                    IEnumerable<string> subdirectories = Directory.EnumerateDirectories(sourceFolder);
                    bool subdirectoriesCopied = true;

                    foreach (string subdirectory in subdirectories)
                    {
                        string directoryName = Path.GetFileName(subdirectory);
                        if (directoryName == null)
                            continue;

                        string subdirectoryInDest = Path.Combine(destFolder, directoryName);
                        // A failure in a subfolder is handled inside that call, and its false
                        // result makes this level return false as well.
                        subdirectoriesCopied &= CopyFolder(subdirectory, subdirectoryInDest, folderCopied, fileCopied);
                    }

                    // True only when every recursive subfolder copy succeeded; an exception thrown
                    // earlier leaves it false.
                    success = subdirectoriesCopied;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, Resources.ELROVANFolderOperationsCopyFolder, sourceFolder, destFolder);
            }

            return success;
        }

        public static bool CreateFolder(string path)
        {
            return CreateFolderPrivate(path, out bool _);
        }

        public static bool FolderExists(string path)
        {
            return Directory.Exists(path);
        }

        public static FileAttributes GetFolderAttributes(string folderPath)
        {
            return FileOperations.GetFileAttributes(folderPath);
        }

        public static Result TryGetFolderAttributes(string folderPath, out FileAttributes folderAttributes)
        {
            return FileOperations.TryGetFileAttributes(folderPath, out folderAttributes);
        }

        public static bool SetFolderAttributes(string folderPath, FileAttributes attributes)
        {
            return FileOperations.SetFileAttributes(folderPath, attributes);
        }

        /// <summary>
        /// createdNew is true only when this call made the folder; an existing folder gives success
        /// with createdNew false.
        /// </summary>
        private static bool CreateFolderPrivate(string path, out bool createdNew)
        {
            bool success = false;
            createdNew = false;

            try
            {
                bool isReady = true;

                // For paths matching this pattern, the drive's IsReady decides whether creation is
                // tried at all; a drive that is not ready returns false without an exception.
                if (path.Like(Constant.DeviceNamedPipePrefix))
                {
                    var deviceInfo = new DriveInfo(path);
                    isReady = deviceInfo.IsReady;
                }

                if (isReady)
                {
                    if (!Directory.Exists(path))
                    {
                        DirectoryInfo folderInfo = Directory.CreateDirectory(path);

                        // Creation counts as successful only if the returned DirectoryInfo reports
                        // that the folder exists.
                        bool exists = folderInfo.Exists;
                        if (exists)
                        {
                            createdNew = true;

                            success = true;
                        }
                    }
                    else
                        success = true;
                }
            }
            catch (Exception e)
            {
                // A null path is reported with the Resources.Null text, since it has no value to
                // show.
                ExceptionHandler.HandleException(e, Resources.ELROVANErrorsCreateDirectory2Message, path == null ? Resources.Null : path);
            }

            return success;
        }
    }
}
