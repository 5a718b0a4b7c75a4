/*
 * Wraps long-path directory and file helpers into folder-level operations that mostly report
 * success as a Boolean. Copying handles one folder level per call and recurses into subfolders.
 * Each destination folder is made through the shared private creator, so the callback fires only
 * for folders that call actually created. Deletion first resets subfolder attributes and removes
 * files one by one, then deletes the whole tree. Attribute reads and writes pass the folder path
 * straight to the file-level helpers.
 */
using ELROVAN;
using GalvoMex.IO;
using System;
using System.Collections.Generic;
using System.IO;

namespace GalvoMex
{
    public static class LongFolderOperations
    {
        /// <summary>
        /// Returns true both when the folder was deleted and when it did not exist; only an
        /// exception, which is traced rather than rethrown, yields false.
        /// </summary>
        public static bool DeleteFolder(String folderPath)
        {
            Boolean result = false;

            try
            {
                if (LongDirectory.Exists(folderPath) == true)
                {
                    // Every nested subfolder's attributes are replaced with Directory alone,
                    // dropping any other flags before the recursive delete below.
                    var subFolders = LongDirectory.GetDirectories(folderPath, "*", SearchOption.AllDirectories);
                    subFolders.ForEach(directory => SetFolderAttributes(directory, FileAttributes.Directory));

                    // Files at all depths are removed one at a time through the file helper before
                    // the tree itself is deleted.
                    var files = LongDirectory.GetFiles(folderPath, "*", SearchOption.AllDirectories);
                    files.ForEach(@file => LongFileOperations.DeleteFile(@file));

                    SetFolderAttributes(folderPath, FileAttributes.Directory);

                    // The recursive flag removes the root together with any subfolders left after
                    // the file pass.
                    LongDirectory.Delete(folderPath, true);
                }

                result = true;
            }
            catch (Exception exception)
            {
                Tracer.TraceError(ELROVANException.UserMessages.FolderDeleteFailed, folderPath, exception.Message);
            }

            return result;
        }

        /// <summary>
        /// Copies all of the contents of a folder and subfolders to a new folder.
        /// </summary>
        public static bool CopyFolder(String sourceFolder, String destFolder)
        {
            bool result;

            // Passing null for both callbacks makes the overload skip all notifications.
            result = CopyFolder(sourceFolder, destFolder, null, null);

            return result;
        }

        /// <summary>
        /// Copies all of the contents of a folder and subfolders to a new folder.
        /// </summary>
        public static bool CopyFolder(String sourceFolder, String destFolder, Action<String> folderCopied,
            Action<String> fileCopied)
        {
            Boolean result = false;
            Boolean createdNew;

            // These checks sit outside the try block, so a blank or null path throws to the caller
            // instead of returning false.
            if (String.IsNullOrWhiteSpace(sourceFolder)) { throw new ArgumentNullException("sourceFolder"); }
            if (String.IsNullOrWhiteSpace(destFolder)) { throw new ArgumentNullException("destFolder"); }

            try
            {
                // A missing source, or a destination that cannot be created, leaves the result
                // false without copying anything; an existing destination is accepted and merged
                // into.
                if ((LongDirectory.Exists(sourceFolder)) && (CreateFolderPrivate(destFolder, out createdNew)))
                {
                    // Because folderCopied fires only when this call created the destination,
                    // copying again onto an existing tree reports no folders.
                    if ((folderCopied != null) && (createdNew))
                    {
                        folderCopied(destFolder);
                    }

                    // Only files directly in this folder are copied here; deeper files are reached
                    // through the recursive calls below.
                    IEnumerable<String> files = LongDirectory.EnumerateFiles(sourceFolder);

                    foreach (String sourceFile in files)
                    {
                        String fileName;

                        fileName = Path.GetFileName(sourceFile);

                        if (fileName != null)
                        {
                            String destFile;
                            Boolean haveFileCopyHandler;

                            haveFileCopyHandler = (fileCopied != null);

                            destFile = Path.Combine(destFolder, fileName);

                            // Existing destination files are overwritten, and fileCopied receives
                            // the source path, not the destination path.
                            LongFile.Copy(sourceFile, destFile, true);

                            if (haveFileCopyHandler == true)
                            {
                                fileCopied(sourceFile);
                            }
                        }
                    }

                    Boolean allSubFoldersCopied = true;
                    IEnumerable<String> directories = LongDirectory.EnumerateDirectories(sourceFolder);

                    foreach (String directory in directories)
                    {
                        String subSourceFolder;
                        String subFileName;
                        String destSubFolder;

                        subSourceFolder = directory;

                        subFileName = Path.GetFileName(subSourceFolder);
                        
                        // A directory whose name cannot be extracted is skipped without affecting
                        // the result.
                        if (subFileName == null) { continue; }

                        destSubFolder = Path.Combine(destFolder, subFileName);

                        // A failed subfolder copy makes this level return false, while the
                        // remaining subfolders are still copied.
                        if (CopyFolder(subSourceFolder, destSubFolder, folderCopied, fileCopied) == false)
                        {
                            allSubFoldersCopied = false;
                        }
                    }

                    // True here requires the source to exist, the destination to be available and
                    // every recursive copy beneath to succeed.
                    result = allSubFoldersCopied;
                }
            }
            catch (Exception exception)
            {
                // If the handler returns, result stays false, even when some files were already
                // copied.
                ExceptionHandler.HandleException(exception, ELROVANException.UserMessages.FolderCopyFailed, sourceFolder, destFolder);
            }

            return result;
        }

        /// <summary>
        /// Creates a folder (if not already existing).
        /// </summary>
        public static Boolean CreateFolder(String path)
        {
            Boolean result;
            Boolean createdNew;

            result = CreateFolderPrivate(path, out createdNew);

            return result;
        }

        /// <summary>
        /// Shared by CreateFolder and CopyFolder; createdNew separates a folder made now from one
        /// that already existed, which CopyFolder needs for its callback.
        /// </summary>
        private static Boolean CreateFolderPrivate(String path, out Boolean createdNew)
        {
            Boolean result = false;
            Boolean createdNewFolder = false;
            
            try
            {
                Boolean driveIsReady = true;
                // A path such as D:\Data matches the drive pattern, so that drive's readiness is
                // checked first; paths without a drive letter skip this check.
                Boolean hasDrive = StringLike.Like(path, @"*:\*");
                if (hasDrive == true)
                {
                    DriveInfo drive = new DriveInfo(path.Shorten(3));

                    driveIsReady = drive.IsReady;
                }

                // When the drive is not ready, no creation is attempted and the result stays
                // false.
                if (driveIsReady == true)
                {
                    Boolean exists = LongDirectory.Exists(path);

                    if (exists == false)
                    {
                        LongDirectory.CreateDirectory(path);

                        // Success is confirmed by checking existence again rather than relying on
                        // CreateDirectory having returned.
                        Boolean createIsSuccessful = LongDirectory.Exists(path);

                        if (createIsSuccessful == true)
                        {
                            createdNewFolder = true;
                            result = true;
                        }
                    }
                    else
                    {
                        // An already existing folder counts as success, with createdNew left
                        // false.
                        result = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, ELROVANException.UserMessages.FolderCreateFailed, (path ?? "null"));
            }
            finally
            {
                // Assigning in finally gives the out parameter a value on every path, including
                // after a handled exception.
                createdNew = createdNewFolder;
            }

            return result;
        }

        /// <summary>
        /// Determines whether a folder path exists.
        /// </summary>
        public static Boolean FolderExists(String path)
        {
            Boolean result;

            result = LongDirectory.Exists(path);

            return result;
        }

        /// <summary>
        /// Returns the file attributes for a folder.
        /// </summary>
        public static FileAttributes GetFolderAttributes(String folderPath)
        {
            FileAttributes result;

            // The folder path goes unchanged to the file-level helper, which returns the
            // attributes.
            result = LongFileOperations.GetFileAttributes(folderPath);

            return result;
        }

        /// <summary>
        /// Attempts to retrieve the folder attributes for a folder.
        /// </summary>
        public static Result TryGetFolderAttributes(String folderPath, out FileAttributes folderAttributes)
        {
            Result result;

            // The helper's Result is returned as is, and folderAttributes is filled by that same
            // call.
            result = LongFileOperations.TryGetFileAttributes(folderPath, out folderAttributes);

            return result;
        }

        /// <summary>
        /// Sets the attributes of a folder.
        /// </summary>
        /// <param name="folderPath">Path to the folder.</param>
        /// <param name="attributes">Attributes that should be applied to the folder.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public static Boolean SetFolderAttributes(String folderPath, System.IO.FileAttributes attributes)
        {
            Boolean result;

            // DeleteFolder uses this to reset attributes on each folder before removal.
            result = LongFileOperations.SetFileAttributes(folderPath, attributes);

            return result;
        }
    }
}
