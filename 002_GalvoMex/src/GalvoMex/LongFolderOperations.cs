namespace GalvoMex
{
    using System;
    using System.IO;
    using System.Linq;
    using GalvoMex.IO;

    /// <summary>
    /// Static class that provides common folder operations that should be used instead of 3rd-party libraries.
    /// </summary>
    public static class LongFolderOperations
    {
        /// <summary>
        /// Deletes a directory and any containing files and sub-directories.  This method will find
        /// ALL files in the folder and sub-folders and will remove the read-only attribute on
        /// those files and sub-folders.
        /// </summary>
        /// <param name="folderPath">Specifies the path of the directory to be deleted.</param>
        /// <returns>This method returns a boolean if the file(s) were successfully deleted, and false if an
        /// error occurred. If an error occurred, the exception information is logged to the log file.</returns>
        public static bool DeleteFolder(string folderPath)
        {
            // Stays false unless every step in the try block completes, so any exception reaches
            // the caller as false after being traced.
            var success = false;

            try
            {
                // If nothing exists, then we are already done.
                if (LongDirectory.Exists(folderPath))
                {
                    // Before we actually delete the folder, we have to ensure that all
                    // sub-folders are no longer read-only and that all files are removed.
                    LongDirectory.GetDirectories(folderPath, "*", SearchOption.AllDirectories)
                        .ForEach(directory => LongFolderOperations.SetFolderAttributes(directory, FileAttributes.Directory));
                    // Files go only after every sub-folder has had its attributes reset to
                    // Directory alone, which clears read-only on each one before anything is
                    // removed.
                    LongDirectory.GetFiles(folderPath, "*", SearchOption.AllDirectories)
                        .ForEach(file => LongFileOperations.DeleteFile(file));

                    // Ensure that the folder itself is not read-only before deleting it.
                    LongFolderOperations.SetFolderAttributes(folderPath, FileAttributes.Directory);
                    // The recursive delete still runs after the files are gone, because it has to
                    // take out the now-empty sub-folder tree.
                    LongDirectory.Delete(folderPath, true);
                }

                // A path that does not exist counts as success, so deleting twice returns true
                // both times.
                success = true;
            }
            catch (Exception e)
            {
                // Only the exception message is traced, not the stack trace, and the exception is
                // not rethrown.
                Tracer.TraceError("LongFolderOperations Exception: DeleteFolder, folderPath: {0}, exception: {1}", folderPath, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Copies a folder from a source directory to a destination directory.
        /// </summary>
        /// <param name="sourceFolder">Name of the folder to copy.</param>
        /// <param name="destFolder">Name of the destination folder to create.</param>
        /// <returns><c>true</c> if the folder is successfully copied; false otherwise.</returns>
        public static bool CopyFolder(string sourceFolder, string destFolder)
        {
            return CopyFolder(sourceFolder, destFolder, null, null);
        }

        /// <summary>
        /// Copies a folder from a source path to a destination path.
        /// </summary>
        /// <param name="sourceFolder">Source folder name to copy and include as part of <paramref name="destFolder"/> path.</param>
        /// <param name="destFolder">Destination folder name.</param>
        /// <param name="folderCopied">Folder copied callback.</param>
        /// <param name="fileCopied">File copied callback.</param>
        /// <returns>Returns <c>true</c> to indicate the folder copy was successful; otherwise, <c>false</c> to indicate it was not.</returns>
        public static bool CopyFolder(string sourceFolder, string destFolder, Action<string> folderCopied, Action<string> fileCopied)
        {
            // Blank or whitespace-only arguments throw here instead of returning false, because
            // these checks sit outside the try block.
            if (string.IsNullOrWhiteSpace(sourceFolder)) throw new ArgumentNullException("sourceFolder");
            if (string.IsNullOrWhiteSpace(destFolder)) throw new ArgumentNullException("destFolder");

            var success = false;

            try
            {
                bool created = false;
                // A missing source short-circuits before anything is created, so no empty
                // destination is left behind and the method returns false.
                var parentCreated = LongDirectory.Exists(sourceFolder) &&
                                    LongFolderOperations.CreateFolderPrivate(destFolder, out created);

                if (parentCreated)
                {
                    // The folder callback fires only when this call created the destination, so a
                    // destination that already existed raises no folder event.
                    if (folderCopied != null && created) folderCopied(destFolder);

                    foreach (string file in LongDirectory.EnumerateFiles(sourceFolder))
                    {
                        string fileName = Path.GetFileName(file);
                        if (fileName != null)
                        {
                            string destFileName = Path.Combine(destFolder, fileName);
                            // Overwrite is true, so an existing file at the destination is
                            // replaced instead of failing the copy.
                            LongFile.Copy(file, destFileName, true);
                            if (fileCopied != null) fileCopied(file);
                        }
                    }

                    // Only the top level is enumerated here; deeper levels are reached by
                    // recursion, one call per sub-folder.
                    bool subFoldersCopied = true;
                    foreach (string subFolderPath in LongDirectory.EnumerateDirectories(sourceFolder))
                    {
                        string subFolder = Path.GetFileName(subFolderPath);
                        if (subFolder == null)
                            continue;

                        string subDestFolder = Path.Combine(destFolder, subFolder);

                        // A sub-folder that fails to copy makes this level return false as well.
                        subFoldersCopied &= CopyFolder(subFolderPath, subDestFolder, folderCopied, fileCopied);
                    }

                    success = subFoldersCopied;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, "LongFolderOperations Exception: CopyFolder, sourceFolder: {0}, destFolder: {1}", sourceFolder, destFolder);
            }

            return success;
        }

        /// <summary>
        /// Creates a folder <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path of the folder to create.</param>
        /// <returns>This method returns a boolean if the folder was successfully created, and false if an
        /// error occurred. If an error occurred, the exception information is logged to the log file.</returns>
        public static bool CreateFolder(string path)
        {
            bool createdNew;
            return CreateFolderPrivate(path, out createdNew);
        }

        /// <summary>
        /// Creates a folder <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path of the folder to create.</param>
        /// <param name="createdNew">Sets to <c>true</c> if a new folder was created; otherwise, <c>false</c> indicating that the folder already existed.</param>
        /// <returns>This method returns a boolean if the folder was successfully created, and false if an error occurred.
        /// If an error occurred, the exception information is logged to the log file.</returns>
        private static bool CreateFolderPrivate(string path, out bool createdNew)
        {
            var success = false;
            createdNew = false;

            try
            {
                // Only paths in the \\??\UNC\ form get the readiness check; local and other paths
                // go straight to creation.
                if (path.Like(@"\\??\UNC\*"))
                {
                    // If the drive is not ready, creating the folder would hang.
                    var driveInfo = new DriveInfo(path.Shorten(3));
                    // Returning here leaves both success and createdNew false, so a drive that is
                    // not ready looks like a failed create.
                    if (driveInfo.IsReady == false)
                    {
                        return success;
                    }
                }

                if (!LongDirectory.Exists(path))
                {
                    LongDirectory.CreateDirectory(path);

                    // Existence is checked again after creation, and only a confirmed folder
                    // counts as a new one.
                    var directoryExists = LongDirectory.Exists(path);
                    if (directoryExists)
                    {
                        createdNew = true;
                        success = true;
                    }
                }
                else
                {
                    // A folder that already existed is success with createdNew left false, which
                    // lets callers tell it apart from a fresh create.
                    success = true;
                }
            }
            catch (Exception e)
            {
                string tracingString = "LongFolderOperations Exception: CreateFolder, path: {0}";
                // A null path is logged as "is null" so the format argument is never null.
                ExceptionHandler.HandleException(e, tracingString, path ?? "is null");
            }

            return success;
        }

        /// <summary>
        /// Checks the specified path and indicates whether it exists.
        /// </summary>
        /// <param name="path">Specifies the path to check.</param>
        /// <returns>Returns <c>true</c> if the folder exists.</returns>	
        public static bool FolderExists(string path)
        {
            var folderExists = LongDirectory.Exists(path);
            return folderExists;
        }

        /// <summary>
        /// Gets the attributes of the folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>The attributes or FileAttributes.None.</returns>
        public static FileAttributes GetFolderAttributes(string folderPath)
        {
            // The file-attribute helper is reused for folders, so the result follows its rules,
            // including None on failure.
            return LongFileOperations.GetFileAttributes(folderPath);
        }

        /// <summary>
        /// Tries to get the attributes of the folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="folderAttributes">The attributes or FileAttributes.None.</param>
        /// <returns><c>true</c> on success.</returns>
        public static Result TryGetFolderAttributes(string folderPath, out FileAttributes folderAttributes)
        {
            return LongFileOperations.TryGetFileAttributes(folderPath, out folderAttributes);
        }

        /// <summary>
        /// Sets the folder's attributes.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="attributes">The attributes.</param>
        /// <returns>True = success.</returns>
        public static bool SetFolderAttributes(string folderPath, FileAttributes attributes)
        {
            // Passing Directory alone replaces the whole attribute set, which is how DeleteFolder
            // clears read-only.
            return LongFileOperations.SetFileAttributes(folderPath, attributes);
        }
    }
}
