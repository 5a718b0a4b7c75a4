using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GalvoMex.IO;

namespace GalvoMex
{
    public static partial class FileOperations
    {
        /// <summary>
        ///     Replaces any invalid characters in the given file name.
        /// </summary>
        /// <param name="fileName">String containing file name characters to evaluate.</param>
        /// <param name="replacement">String to replace the invalid file name characters with.</param>
        /// <returns>Given filename string with invalid working characters replaced.</returns>
        public static string ReplaceInvalidFileNameChars(string fileName, string replacement)
        {
            foreach (var charFailure in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(charFailure.ToString(CultureInfo.InvariantCulture), replacement);
            }

            return fileName;
        }

        /// <summary>
        ///     Takes a Windows path and expands any Environment and/or Special Folder Variables.
        /// </summary>
        /// <param name="path">Path to parse and expand any variables</param>
        /// <returns>Fully qualified path without any variables</returns>
        public static string ExpandEnvironmentVariablesSpecial(string path)
        {
            Environment.SpecialFolder specialFolder = default(Environment.SpecialFolder);

            if (string.IsNullOrWhiteSpace(path))
            {
                return path;
            }

            var parts = path.Split(Path.DirectorySeparatorChar);

            string fullpath = "";
            try
            {
                // Only the form "{{SPECIAL_FOLDER}}\FolderName\rest" is handled here, for example
                // "{{SPECIAL_FOLDER}}\ApplicationData\App\x.ini". The marker match ignores case,
                // but Enum.TryParse matches the folder name case-sensitively. A path with only the
                // marker makes parts[1] throw, and the catch below returns the input unchanged.
                if (parts[0].ToUpper().Equals("{{SPECIAL_FOLDER}}") && Enum.TryParse(parts[1], out specialFolder))
                {
                    fullpath =
                        Environment.GetFolderPath(specialFolder, Environment.SpecialFolderOption.DoNotVerify);
                    // Joins every segment after the first two. If there are none, the count is
                    // zero and the folder path is returned on its own.
                    fullpath = Path.Combine(fullpath, string.Join(Path.DirectorySeparatorChar.ToString(), parts, 2, parts.Length - 2));
                }
                else
                {
                    // Any path that is not in the special-folder form falls back to ordinary %VAR%
                    // expansion.
                    fullpath = Environment.ExpandEnvironmentVariables(path);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "Problem expanding environment variables: " + path);
                // On failure the caller gets the unexpanded path back, so callers can't tell that
                // expansion was skipped.
                fullpath = path;
            }

            return fullpath;
        }

        /// <summary>
        ///     Wrapper around constructing and returning a <see cref="FileInfo" /> object.
        /// </summary>
        /// <remarks>This should be used in place of constructing FileInfo objects directly.</remarks>
        /// <param name="filePath"></param>
        /// <param name="fileInfo">Return value.</param>
        /// <returns>Result of attempting to construct and return a FileInfo object from the given filePath.</returns>
        public static bool TryGetFileInfo(string filePath, out FileInfo fileInfo)
        {
            var retVal = false;
            fileInfo = null;
            try
            {
                fileInfo = new FileInfo(filePath);
                // A FileInfo can be built for a path that does not exist. True here means the path
                // was accepted, not that the file is present.
                retVal = fileInfo != null;
            }
            catch
            {
                // Anything seems unnecessary here so just suppressing this warning
            }

            return retVal;
        }

        /// <summary>
        ///     Wrapper for checking for the existence of a file via a given file path.
        /// </summary>
        /// <remarks>
        ///     This exists because this simple call can be a very slow process.  Putting it in a wrapper allows us to take measures in getting
        ///     this answer if we need to in the future to expedite it.
        /// </remarks>
        /// <param name="filePath"></param>
        /// <returns>Indicator if given file exists.</returns>
        public static bool FileExists(string filePath)
        {
            var retVal = false;
            try
            {
                retVal = System.IO.File.Exists(filePath);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        ///     Convenience method to return the length of a file if it exists.  If the file doesn't exist, it returns 0.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>Length of file if it exists, 0 if the file doesn't exist.</returns>
        public static long FileLength(string filePath)
        {
            var retVal = 0L;
            try
            {
                if (TryGetFileInfo(filePath, out var fileInfo))
                {
                    // Length throws for a missing file. The catch below turns that into a return
                    // value of 0 and a logged exception.
                    retVal = fileInfo.Length;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }
        /// <summary>
        ///     Wrapper around System.IO.File.GetAttributes()
        /// </summary>
        /// <remarks>We do this so we can handle any potential caught exception as a matter of course in a single place</remarks>
        /// <param name="filePath"></param>
        /// <returns>File attributes for the given file if they exist, otherwise 0</returns>
        public static FileAttributes GetFileAttributes(string filePath)
        {
            var retVal      = default(FileAttributes);
            // Result converts to bool. A false result is known to be a FailedResult, which carries
            // the exception.
            var resultValue = TryGetFileAttributes(filePath, out retVal);
            if (!resultValue)
            {
                var ex = ((FailedResult)resultValue).Exception;
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        ///     Wrapper around System.IO.File.GetAttributes()
        /// </summary>
        /// <remarks>We do this so we can handle any potential caught exception as a matter of course in a single place</remarks>
        /// <param name="filePath"></param>
        /// <param name="fileAttributes">
        ///     Outvalue containing the attributes of the file located at
        ///     <paramref name="filePath" />
        /// </param>
        /// <returns>
        ///     Value indicating success or failure of attempt to retrieve the attributes for the given file
        ///     at <paramref name="filePath" />
        /// </returns>
        public static Result TryGetFileAttributes(string filePath, out FileAttributes fileAttributes)
        {
            var retVal = default(Result);
            // The value is 0 on failure, so callers can't tell "no attributes" from "could not
            // read".
            fileAttributes = 0;
            try
            {
                fileAttributes = System.IO.File.GetAttributes(filePath);
                retVal         = Result.OKResult;
            }
            catch (Exception ex)
            {
                retVal = new FailedResult(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Method to set file attributes
        /// </summary>
        /// <param name="filePath">Path to file</param>
        /// <param name="attributes">Attributes to set</param>
        /// <returns>True if successful, False if an error occured</returns>
        public static bool SetFileAttributes(string filePath, FileAttributes attributes)
        {
            var retVal = false;
            try
            {
                // Attributes are first reduced to the ones that SetAttributes is allowed to apply.
                var resultAttributes = GetSettableAttributes(attributes);
                System.IO.File.SetAttributes(filePath, resultAttributes);

                retVal = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        ///     Wrapper for deleting the given file.  If the file doesn't exist, it returns true/success.
        /// </summary>
        /// <remarks></remarks>
        /// <param name="filePath"></param>
        /// <returns>
        ///     Flag indicating that no file remains at the given
        ///     <paramref name="filePath" />
        ///     .  Returns false/failure if the file could not be deleted.
        /// </returns>
        public static bool DeleteFile(string filePath)
        {
            var retVal = false;
            try
            {
                // A missing file counts as success.
                if (System.IO.File.Exists(filePath))
                {
                    // Clearing attributes first lets read-only files be deleted, because Delete
                    // would fail on them.
                    System.IO.File.SetAttributes(filePath, FileAttributes.Normal);
                    System.IO.File.Delete(filePath);
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceError("Exception deleting file: {0}, {1}", filePath, ex.Message);
            }

            return retVal;
        }
        /// <summary>
        ///     Wrapper around moving a file from one location to another.
        /// </summary>
        /// <remarks>Provides a single place to work out special problems, in the future.</remarks>
        /// <param name="sourceFileName"></param>
        /// <param name="destinationFileName"></param>
        /// <returns>Flag indicating success or failure.</returns>
        public static bool MoveFile(string sourceFileName, string destinationFileName)
        {
            var retVal = false;
            try
            {
                // File.Move fails when the destination exists, so any existing target is set aside
                // first and put back if the move fails. The old target is deleted after the move.
                string backupFileName = null;
                if (System.IO.File.Exists(destinationFileName))
                {
                    backupFileName = destinationFileName + "." + Guid.NewGuid().ToString("N");
                    System.IO.File.Move(destinationFileName, backupFileName);
                }

                try
                {
                    System.IO.File.Move(sourceFileName, destinationFileName);
                }
                catch
                {
                    if (backupFileName != null) System.IO.File.Move(backupFileName, destinationFileName);
                    throw;
                }

                if (backupFileName != null) DeleteFile(backupFileName);

                retVal = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceError("Exception moving file: {0} to {1}, {2}", sourceFileName, destinationFileName,
                                          ex.Message);
            }

            return retVal;
        }

        /// <summary>
        ///     Wrapper around renaming a file via System.IO.File.Move
        /// </summary>
        /// <param name="sourceFileName">Source fully qualified file path to rename.</param>
        /// <param name="destinationFileName">Destination fully qualified file path to rename <paramref name="sourceFileName" /> to.</param>
        /// <returns>Flag indicating success or failure.</returns>
        public static bool RenameFile(string sourceFileName, string destinationFileName)
        {
            var retVal = false;
            try
            {
                // Unlike MoveFile, this does not remove an existing destination, so the rename
                // fails if the target already exists.
                System.IO.File.Move(sourceFileName, destinationFileName);
                retVal = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceError("Exception renaming file {0} to {1}.  Exception thrown: {2}", sourceFileName, destinationFileName, ex.Message);
            }
            return retVal;
        }

        /// <summary>
        ///     Wrapper around reading the content of the file at a given <paramref name="filePath" /> and then returning it as
        ///     a string.
        /// </summary>
        /// <param name="filePath">Fully qualified location to read the file.</param>
        /// <returns>File contents as a string.</returns>
        public static string ReadFile(string filePath)
        {
            string retVal = null;
            try
            {
                var byteContents = System.IO.File.ReadAllBytes(filePath);
                // The bytes are always decoded as UTF-16 little-endian. Files in any other
                // encoding come back garbled, and a byte-order mark stays in the string.
                retVal = Encoding.Unicode.GetString(byteContents);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Wrapper around creating a temporary file via System.IO.Path.GetTempFileName.
        /// </summary>
        /// <returns>The fully qualified path of the new temporary file, or an empty string on failure.</returns>
        public static string GetTempFile()
        {
            var filePath = string.Empty;
            try
            {
                // GetTempFileName creates an empty file on disk. The caller owns that file and
                // must delete it.
                filePath = System.IO.Path.GetTempFileName();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return filePath;
        }

        /// <summary>
        ///     Wrapper around returning the fully qualified path of the system's temporary directory.
        /// </summary>
        /// <returns>The fully qualified path of the system's temporary directory.</returns>
        public static string GetTempPath()
        {
            var path = string.Empty;
            try
            {
                path = System.IO.Path.GetTempPath();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return path;
        }

        /// <summary>
        ///     Wrapper around returning the path from a fully qualified file path.
        /// </summary>
        /// <param name="filePath">String representing a fully qualified file path.</param>
        /// <returns>The path of the given fully qualified file path.</returns>
        public static string GetPath(string filePath)
        {
            const char lastSlashChar = '\\';
            var path = string.Empty;
            try
            {
                var lastSlashIndex = filePath.LastIndexOf(lastSlashChar);
                // An index of 0 (a leading backslash) or -1 (no backslash) gives an empty string.
                // A trailing backslash gives the path without it, for example "C:\a\b\" becomes
                // "C:\a\b".
                if (lastSlashIndex > 0)
                {
                    path = filePath.Substring(0, lastSlashIndex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return path;
        }

        /// <summary>
        ///     Wrapper around returning the file from a fully qualified file path.
        /// </summary>
        /// <param name="filePath">String representing a fully qualified file path.</param>
        /// <returns>The file of the given fully qualified file path.</returns>
        public static string GetFile(string filePath)
        {
            const char lastSlashChar = '\\';
            var file = string.Empty;
            try
            {
                var lastSlashIndex = filePath.LastIndexOf(lastSlashChar);
                // Paths with no backslash, or with only a leading one, give an empty string, not
                // the input. A trailing backslash also gives an empty string.
                if (lastSlashIndex > 0)
                {
                    file = filePath.Substring(lastSlashIndex + 1);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return file;
        }

        // Publicly exposed method, calls its overloaded corresponding Execute method with a default
        // for the waitForExit parameter.
        public static Result Execute(string filePath, string arguments, string workingDirectory,
                                     ProcessWindowStyle windowStyle, bool waitForIdleInput, out int exitCode, bool forceRunElevated = false)
        {
            Result retVal;

            // Waits for exit by default. The exit code is returned but not checked here.
            retVal = Execute(filePath, arguments, workingDirectory, windowStyle, waitForIdleInput, true, out exitCode, forceRunElevated);

            return retVal;
        }

        /// <summary>
        /// Overload for callers that don't need the exit code. If waitForExit is false, the process
        /// is still disposed after it starts.
        /// </summary>
        public static Result Execute(string filePath, string arguments, string workingDirectory,
                                     ProcessWindowStyle windowStyle, bool waitForIdleInput, bool waitForExit, bool forceRunElevated = false)
        {
            Result retVal;

            retVal = Execute(filePath, arguments, workingDirectory, windowStyle, waitForIdleInput, waitForExit, out int exitCode, forceRunElevated);

            return retVal;
        }

        // This overload starts the indicated process, given the parameters, and, if waitForExit is set, waits for the
        // process to complete. It should be left to the caller to be sure no errors occurred based on the value of the
        // return parameter exitCode.
        public static Result Execute(string filePath, string arguments, string workingDirectory,
                                     ProcessWindowStyle windowStyle, bool waitForIdleInput, bool waitForExit, out int exitCode, bool forceRunElevated = false)
        {
            var retVal       = default(Result);
            Process process  = null;
            exitCode         = 0;

            try
            {
                retVal = Execute(filePath, arguments, workingDirectory, windowStyle, waitForIdleInput, out process, forceRunElevated);
                if (retVal)
                {
                    if (waitForExit)
                    {
                        exitCode = WaitForProcessExit(process);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // Disposing releases the handle only. It does not stop a process that was started
                // without waiting.
                if (process != null)
                {
                    process.Dispose();
                    process = null;
                }
            }

            return retVal;
        }

        // This overload expects anything that is not a "vanilla" process start, to be handled during the creation and
        // population of the ProcessStartInfo object, and is therefore taken as a given here.
        public static Result Execute(string filePath, string arguments, string workingDirectory,
                                     ProcessWindowStyle windowStyle, bool waitForIdleInput, out Process process, bool forceRunElevated = false)
        {
            var retVal   = default(Result);
            process = null;

            try
            {
                //No actual work is executed yet, all options need to be validated during the creation of processStart.
                var processStart = new ProcessStartInfo(filePath, arguments)
                                   {
                                       UseShellExecute  = true,
                                       WindowStyle      = windowStyle,
                                       WorkingDirectory = workingDirectory
                                   };
                if (forceRunElevated)
                {
                    // The "runas" verb asks for elevation. If the user declines the prompt,
                    // Process.Start throws and a failed result is returned.
                    processStart.Verb = "runas";
                }
                retVal = Execute(processStart, waitForIdleInput, out process);
            }
            catch (Exception ex)
            {
                retVal = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }

        // Simply starts the process, based on the parameter processStart and returns a boolean value indicating success
        // or failure. This method in no way handles bad parameter issues, and exposes the exception if raised during the
        // creation of the process. Caller should ensure their ProcessStart parameters are exactly as they need to be, to
        // avoid all possible unintended exceptions.
        public static Result Execute(ProcessStartInfo processStart, bool waitForIdleInput, out Process process)
        {
            var retVal = default(Result);
            process = null;
            try
            {
                // Process.Start can return null when shell execute reuses an existing process. A
                // null process with waitForIdleInput set throws below, and that is reported as a
                // failure.
                process = Process.Start(processStart);
            }
            catch (Exception ex)
            {
                retVal = new FailedResult(ex);
                // Start failures are returned without being logged, unlike the failures below.
                return retVal;
            }

            try
            {
                if (waitForIdleInput)
                {
                    // Waits at most 10 seconds, and the result is ignored. A timeout still counts
                    // as success. A process with no message loop, such as a console program,
                    // throws here, and that start is reported as failed.
                    process.WaitForInputIdle(10000);
                }
                retVal = Result.OKResult;
            }
            catch (Exception ex)
            {
                retVal = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }

            // On failure the process handle is disposed and the out value set to null, so callers
            // only dispose on success. The process itself keeps running.
            if (!(bool)retVal)
            {
                if (process != null)
                {
                    process.Dispose();
                    process = null;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same as the path-based overload but takes a prepared ProcessStartInfo. The process
        /// handle is always disposed before returning.
        /// </summary>
        public static Result Execute(ProcessStartInfo processStart, bool waitForIdleInput, bool waitForExit, out int exitCode)
        {
            var retVal   = default(Result);
            exitCode = 0;
            Process process = null;
            try
            {
                var result = Execute(processStart, waitForIdleInput, out process);
                retVal = result;
                if ((bool)result)
                {
                    if (waitForExit)
                    {
                        exitCode = WaitForProcessExit(process);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }

            if (process != null)
            {
                process.Dispose();
                process = null;
            }

            return retVal;
        }

        public static bool OpenFileForWrite(string filePath, out FileStream fileStream)
        {
            var retVal = false;
            fileStream = null;
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        // OpenOrCreate creates a missing file and does not truncate an existing
                        // one, so a shorter write leaves old trailing bytes. The caller owns the
                        // stream and must dispose it. Open errors are swallowed, and only false is
                        // returned.
                        fileStream = System.IO.File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        retVal     = true;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return retVal;
        }
        /// <summary>
        /// Convenience overload that scans only the current directory and the default search
        /// locations.
        /// </summary>
        public static Result TryFindFullFilePath(string filePath, out string fullFilePath)
        {
            return TryFindFullFilePath(filePath, null, out fullFilePath);
        }

        /// <summary>
        /// Resolves a bare or relative file name to a full path. Rooted paths are returned after
        /// expansion without checking that the file exists; other names are searched for on disk.
        /// </summary>
        public static Result TryFindFullFilePath(string filePath, string[] additionalFoldersToScan,
                                                 out string fullFilePath)
        {
            var retVal   = default(Result);
            fullFilePath = null;

            // Null or empty input throws instead of returning a failed result, unlike the rest of
            // this class.
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException("filePath");
            // The limit is checked before environment variables are expanded, so an expanded path
            // can still be longer than 260 characters.
            if (filePath.Length > 260)
                throw new ArgumentOutOfRangeException("filePath", @"File path is over the 260 character limit.");

            filePath = Environment.ExpandEnvironmentVariables(filePath);

            if (Path.IsPathRooted(filePath))
            {
                retVal       = Result.OKResult;
                fullFilePath = Path.GetFullPath(filePath);
            }
            else
            {
                if (additionalFoldersToScan == null)
                {
                    // The current directory is scanned first. The null entry marks the end of the
                    // folder list for the native call.
                    additionalFoldersToScan = new[] { Environment.CurrentDirectory, null };
                }
                else
                {
                    // Union removes duplicates, so a folder also passed by the caller is scanned
                    // once, in the current-directory position. The trailing null terminates the
                    // array for the native search.
                    additionalFoldersToScan =
                        new[] { Environment.CurrentDirectory }.Union(additionalFoldersToScan).Union(new string[] { null }).ToArray();
                }

                try
                {
                    // The native call writes the found path back into this buffer, so its capacity
                    // must hold a full path of up to 260 characters.
                    var path = new StringBuilder(filePath, 260);

                    bool shlwapiRetVal = Interop.PathFindOnPath(path, additionalFoldersToScan);

                    if (shlwapiRetVal)
                    {
                        retVal = Result.OKResult;

                        // Trim removes any padding left in the buffer after the native call.
                        fullFilePath = path.ToString().Trim();
                    }
                    else
                    {
                        retVal = new FailedResult(String.Format("Executable not located in specified path {0}", filePath));
                    }
                }
                catch (Exception ex)
                {
                    retVal = new FailedResult(ex);
                    ExceptionHandler.HandleException(ex);
                }
            }

            return retVal;
        }

        public static string GetLongFilePath(string shortFilePath)
        {
            return LongHelper.ToLongPathName(shortFilePath);
        }

        public static string GetShortFilePath(string longFilePath)
        {
            return LongHelper.ToShortPathName(longFilePath);
        }
    }
}
