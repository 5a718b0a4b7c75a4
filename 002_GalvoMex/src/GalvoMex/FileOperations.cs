using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using GalvoMex.IO;

namespace GalvoMex
{
    /// <summary>
    /// Provides static methods for performing operations on files
    /// </summary>
    public static partial class FileOperations
    {
        /// <summary>
        /// Replaces characters in <c>fileName</c> that are not permitted in file names
        /// with the specified replacement character.
        /// </summary>
        /// <param name="fileName">String with invalid filename chars that you want to replace</param>
        /// <param name="replacement">The replacement character.</param>
        /// <returns>A string with the same value as <c>fileName</c>, but without
        /// the characters not permitted in file names.</returns>
        public static string ReplaceInvalidFileNameChars(string fileName, string replacement)
        {
            // Each invalid character is replaced by the whole replacement string, so a longer
            // replacement lengthens the name; an empty replacement just removes the characters.
            var chars = Path.GetInvalidFileNameChars();
            for (var i = 0; i < chars.Length; i++)
            {
                var c = chars[i];
                fileName = fileName.Replace(c.ToString(CultureInfo.InvariantCulture), replacement);
            }
            return fileName;
        }

        /// <summary>
        /// Expands environment variables using <c>Environment.ExpandEnvironmentVariables</c>
        /// as well as special folders like %CommonDocuments% whose behavior <c>is
        /// Environment.ExpandEnvironmentVariables</c> isn't aware of.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>System.String.</returns>
        public static string ExpandEnvironmentVariablesSpecial(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return path;
            }
            Environment.SpecialFolder specialFolder;
            // Splits only on the platform separator, so a path written with the alternate
            // separator is never treated as a special-folder path.
            var parts = path.Split(Path.DirectorySeparatorChar);
            var result = "";
            try
            {
                // Special-folder form: the first segment must match the marker in upper case and
                // the second must parse as a SpecialFolder name; the rest of the segments are
                // appended below. A path with a single segment makes parts[1] throw, which lands
                // in the catch and returns the path unchanged.
                if (parts[0].ToUpper().Equals(EstString.Get(64033)) && Enum.TryParse(parts[1], out specialFolder))
                {
                    // DoNotVerify returns the folder path even if the folder does not exist yet,
                    // so the result can point at a folder that is missing.
                    result =
                        Environment.GetFolderPath(specialFolder, Environment.SpecialFolderOption.DoNotVerify);
                    // Joins segments from index 2 onward; with exactly two segments the count is
                    // zero and only the folder path is returned.
                    result = Path.Combine(result, string.Join(Path.DirectorySeparatorChar.ToString(),
                        parts, 2, parts.Length - 2));
                }
                else
                    result = Environment.ExpandEnvironmentVariables(path);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, EstString.Get(64047) + path);
                // On any failure the input is returned unchanged, so callers always get a usable
                // string back.
                result = path;
            }

            return result;
        }

        /// <summary>
        /// Tries to get a <c>FileInfo</c> for the file specified by the given path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="fileInfo">[when true] will be assigned a valid <c>FileInfo</c> for the given path.</param>
        /// <returns><c>true</c> when a <c>FileInfo</c> could be created for the path; <c>false</c> otherwise</returns>
        public static bool TryGetFileInfo(string filePath, out FileInfo fileInfo)
        {
            var fileExists = false;
            fileInfo = null;
            try
            {
                fileInfo = new FileInfo(filePath);
                // A FileInfo can be created for a path that does not exist, so true means the path
                // was accepted, not that the file exists; the check against null is always true
                // after a constructor.
                fileExists = fileInfo != null;
            }
            catch
            {
                // ignored
            }

            return fileExists;
        }

        /// <summary>
        /// Returns a value indicating whether the specified path refers to
        /// an existing file.
        /// </summary>
        /// <param name="filePath">The file to check.</param>
        /// <returns><c>true</c> if the file exists; <c>false</c> otherwise</returns>
        public static bool FileExists(string filePath)
        {
            var exists = false;

            try
            {
                exists = File.Exists(filePath);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return exists;
        }

        /// <summary>
        /// Gets the length (in bytes) of the specified file, or 0 if the given path has no associated file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>System.Int64.</returns>
        public static long FileLength(string filePath)
        {
            long length = 0;
            try
            {
                if (TryGetFileInfo(filePath, out var fileInfo))
                {
                    // Length throws for a missing file; the catch below turns that into 0, which
                    // is also what an empty file returns.
                    length = fileInfo.Length;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return length;
        }

        /// <summary>
        /// Gets the <c>System.IO.FileAttributes</c> for the specified path
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>FileAttributes.</returns>
        public static FileAttributes GetFileAttributes(string filePath)
        {
            FileAttributes fileAttributes = default(FileAttributes);
            var result = TryGetFileAttributes(filePath, out fileAttributes);
            if (!result)
            {
                // Result is assumed to be a FailedResult whenever it converts to false.
                Exception ex = ((FailedResult)result).Exception;
                ExceptionHandler.HandleException(ex);
            }

            return fileAttributes;
        }

        /// <summary>
        /// Gets the <c>System.IO.FileAttributes</c> for the specified path... but
        /// without throwing an exception if <c>filePath</c> doesn't exist.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="fileAttributes">The file attributes.</param>
        /// <returns>Result.</returns>
        public static Result TryGetFileAttributes(string filePath, out FileAttributes fileAttributes)
        {
            // Failures come back as a FailedResult holding the exception instead of throwing; the
            // attributes stay at their default value then.
            Result result = default(Result);
            fileAttributes = default(FileAttributes);
            try
            {
                fileAttributes = File.GetAttributes(filePath);
                result = Result.OKResult;
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
            }

            return result;
        }

        /// <summary>
        /// Sets the <c>System.IO.FileAttributes</c> for the specified path
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="attributes">The attributes.</param>
        /// <returns><c>bool</c> indicating success of operation</returns>
        public static bool SetFileAttributes(string filePath, FileAttributes attributes)
        {
            var setResult = false;
            try
            {
                // Only attributes that the helper allows through are applied; whatever it filters
                // out is dropped, not left as is on the file.
                var settableAttributes = GetSettableAttributes(attributes);
                File.SetAttributes(filePath, settableAttributes);
                setResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return setResult;
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="filePath">The file to delete.</param>
        /// <returns><c>bool</c> indicating success of operation</returns>
        public static bool DeleteFile(string filePath)
        {
            var deleteResult = false;
            try
            {
                var exists = File.Exists(filePath);
                // A missing file counts as deleted.
                if (!exists) return true;

                // remove the file attributes - otherwise file might not be deleted
                File.SetAttributes(filePath, FileAttributes.Normal);
                // Attributes are reset to Normal first because a read-only file cannot be deleted.
                File.Delete(filePath);
                deleteResult = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceError(EstString.Get(64059), filePath, ex.Message);
            }

            // note - we don't want to throw up our hands just because we couldn't clean up a temp file
            return deleteResult;
        }

        /// <summary>
        /// Copies the file.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="destinationFileName">Name of the destination file.</param>
        /// <param name="overwriteDestination">if set to <c>true</c> [overwrite destination].</param>
        /// <returns>Result.</returns>
        public static Result CopyFile(string sourceFileName, string destinationFileName, bool overwriteDestination = true)
        {
            var result = default(Result);
            try
            {
                File.Copy(sourceFileName, destinationFileName, overwriteDestination);
                result = Result.OKResult;
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
                Tracer.TraceError(EstString.Get(64218), sourceFileName, destinationFileName, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Moves a file, given a <c>sourceFileName</c> and <c>destinationFileName</c>
        /// </summary>
        /// <param name="sourceFileName">The file to be moved.</param>
        /// <param name="destinationFileName">The new location for the <c>sourceFileName</c>.</param>
        /// <returns><c>bool</c> indicating success of operation</returns>
        public static bool MoveFile(string sourceFileName, string destinationFileName)
        {
            var moveResult = false;
            try
            {
                // MoveFile fails if destinationFilePath already exists: 
                // https://stackoverflow.com/questions/804597/does-file-move-overwrite-the-destination-with-the-source
                // so it is set aside first and put back if the move fails; if it cannot be set
                // aside, the move is not tried and false is returned.
                string backupFileName = null;
                if (File.Exists(destinationFileName))
                {
                    backupFileName = destinationFileName + "." + Guid.NewGuid().ToString("N");
                    File.Move(destinationFileName, backupFileName);
                }

                try
                {
                    File.Move(sourceFileName, destinationFileName);
                }
                catch
                {
                    if (backupFileName != null) File.Move(backupFileName, destinationFileName);
                    throw;
                }

                if (backupFileName != null) DeleteFile(backupFileName);
                moveResult = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceError(EstString.Get(64130), sourceFileName, destinationFileName, ex.Message);
            }

            return moveResult;
        }

        /// <summary>
        /// Renames the file from <c>sourceFileName</c> to <c>destinationFileName</c>.
        /// </summary>
        /// <param name="sourceFileName">The source file name.</param>
        /// <param name="destinationFileName">The target file name.</param>
        /// <returns><c>bool</c> indicating success of operation</returns>
        public static bool RenameFile(string sourceFileName, string destinationFileName)
        {
            var renameResult = false;
            try
            {
                // File.Move throws if the destination exists; unlike MoveFile, nothing is deleted
                // first.
                File.Move(sourceFileName, destinationFileName);
                renameResult = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceError(EstString.Get(64170), sourceFileName, destinationFileName, ex.Message);
            }

            return renameResult;
        }

        /// <summary>
        /// Reads the contents of a file as a <c>string</c>.
        /// </summary>
        /// <param name="filePath">The path for the file to read in.</param>
        /// <returns>A <c>string</c> containing the file's contents</returns>
        public static string ReadFile(string filePath)
        {
            string result = null;
            try
            {
                // The bytes are decoded as UTF-16 little-endian regardless of the file's real
                // encoding; a byte order mark at the start stays in the returned string, and null
                // means the read failed.
                var data = File.ReadAllBytes(filePath);
                // Convert encoding back to the specified encoding
                result = Encoding.Unicode.GetString(data);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Gets a new temporary file by calling <c>Path.GetTempFileName</c>.
        /// </summary>
        /// <returns>The name of a new temporary (existing) file</returns>
        public static string GetTempFile()
        {
            var filename = string.Empty;

            try
            {
                // GetTempFileName creates an empty file on disk, which the caller must delete; an
                // empty string means it failed.
                filename = Path.GetTempFileName();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return filename;

        }

        /// <summary>
        /// Gets the path of the temporary folder for the current user.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetTempPath()
        {
            var filename = string.Empty;

            try
            {
                filename = Path.GetTempPath();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return filename;

        }

        /// <summary>
        /// Gets the path portion of the specified file if <c>filePath</c> has associated
        /// file; otherwise <c>string.Empty</c>.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>System.String.</returns>
        public static string GetPath(string filePath)
        {
            var path = string.Empty;
            try
            {
                // An index of 0 counts as having no folder part, so a separator at the very start
                // yields an empty result here.
                var filePathIndex = filePath.LastIndexOf(EstString.Get(50456));
                var hasFilePath = filePathIndex > 0;
                if (hasFilePath)
                {
                    path = filePath.Substring(0, filePathIndex);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return path;
        }

        /// <summary>
        /// Gets the file name for the specified file if <c>filePath</c> has a
        /// file associated with it; otherwise <c>string.Empty</c>.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>System.String.</returns>
        public static string GetFile(string filePath)
        {
            var file = string.Empty;
            try
            {
                var filePathIndex = filePath.LastIndexOf(EstString.Get(50456));
                var hasFilePath = filePathIndex > 0;
                if (hasFilePath)
                {
                    // Returns an empty string when no separator is found after the first
                    // character, not the input itself.
                    file = filePath.Substring(filePathIndex + 1);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return file;
        }

        #region Execute methods
        /// <summary>
        /// Executes the process identified by the given <c>filePath</c> with the specified
        /// <c>arguments</c>, using the specified <c>workingDirectory</c> and passing the
        /// given <c>windowStyle</c> startup option; and — if the given
        /// <c>waitForIdleInput</c> is <c>true</c> — delays execution while the initiating
        /// (i.e. calling) thread waits until the process is idle (i.e. waiting for user input).
        /// </summary>
        /// <param name="filePath">The file path of the file to execute.</param>
        /// <param name="arguments">A <c>string</c> containing the arguments to pass to the process being executed.</param>
        /// <param name="workingDirectory">The working directory for the process.</param>
        /// <param name="windowStyle">The style to apply to the window when running the process.</param>
        /// <param name="waitForIdleInput">Whether to wait until the process becomes idle.</param>
        /// <param name="exitCode">Returns the exit code of the process, when the return value is <c>true</c></param>
        /// <param name="forceRunElevated">Run with administrative process rights.</param>
        /// <returns>Success; otherwise FailedResult with Exception.</returns>
        public static Result Execute(string filePath, string arguments,
            string workingDirectory, ProcessWindowStyle windowStyle, bool waitForIdleInput, out int exitCode, bool forceRunElevated = false)
        {
            // Passes true for waitForExit, so this overload always blocks until the process ends.
            var result = Execute(filePath, arguments, workingDirectory, windowStyle, waitForIdleInput, true, out exitCode, forceRunElevated);
            return result;
        }

        /// <summary>
        /// Executes the process identified by the given <c>filePath</c> with the specified
        /// <c>arguments</c>, using the specified <c>workingDirectory</c> and passing the
        /// given <c>windowStyle</c> startup option; and — if the given
        /// <c>waitForIdleInput</c> is <c>true</c> — delays execution while the initiating
        /// (i.e. calling) thread waits until the process is idle (i.e. waiting for user input).
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="arguments">The arguments.</param>
        /// <param name="workingDirectory">The working directory.</param>
        /// <param name="windowStyle">The window style.</param>
        /// <param name="waitForIdleInput">Whether to wait until the process becomes idle.</param>
        /// <param name="waitForExit">Whether to wait until the process exits.</param>
        /// <param name="forceRunElevated">Run with administrative process rights.</param>
        /// <returns>Success; otherwise FailedResult with Exception.</returns>
        public static Result Execute(string filePath, string arguments,
            string workingDirectory, ProcessWindowStyle windowStyle, bool waitForIdleInput, bool waitForExit, bool forceRunElevated = false)
        {

            var result = Execute(filePath, arguments, workingDirectory, windowStyle, waitForIdleInput, waitForExit, out var exitCode, forceRunElevated);
            return result;
        }

        /// <summary>
        /// Executes the process identified by the given <c>filePath</c> with the specified
        /// <c>arguments</c>, using the specified <c>workingDirectory</c> and passing the
        /// given <c>windowStyle</c> startup option; and — if the given
        /// <c>waitForIdleInput</c> is <c>true</c> — delays execution while the initiating
        /// (i.e. calling) thread waits until the process is idle (i.e. waiting for user input).
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="arguments">The arguments.</param>
        /// <param name="workingDirectory">The working directory.</param>
        /// <param name="windowStyle">The window style.</param>
        /// <param name="waitForIdleInput">Whether to wait until the process becomes idle.</param>
        /// <param name="waitForExit">Whether to wait until the process exits.</param>
        /// <param name="exitCode">Return value of the executed process.</param>
        /// <param name="forceRunElevated">Run with administrative process rights.</param>
        /// <returns>Success; otherwise FailedResult with Exception.</returns>
        public static Result Execute(string filePath, string arguments,
            string workingDirectory, ProcessWindowStyle windowStyle, bool waitForIdleInput, bool waitForExit, out int exitCode, bool forceRunElevated = false)
        {
            var result = default(Result);
            exitCode = 0;
            Process process = null;
            try
            {
                result = Execute(filePath, arguments, workingDirectory, windowStyle, waitForIdleInput,
                    out process, forceRunElevated);
                // Result is used directly as a condition, so it converts to bool; exitCode stays 0
                // when not waiting or on failure, so 0 alone does not mean success.
                if (result && waitForExit)
                {
                    exitCode = WaitForProcessExit(process);
                }
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                // The process is always disposed here, so these overloads never hand a Process
                // out; only the out-Process overload does.
                if (process != null)
                {
                    process.Dispose();
                    process = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Waits until the given process has exited, keeping the user interface responsive meanwhile.
        /// </summary>
        /// <param name="process">Process to wait for</param>
        /// <returns>The exit code of the process.</returns>
        private static int WaitForProcessExit(Process process)
        {
            var finished = false;
            while (!finished)
            {
                Application.DoEvents();
                // Polls in 25 ms slices while pumping the message loop so a Windows Forms caller
                // stays responsive; this lets re-entrant UI events run while waiting, and the loop
                // has no timeout.
                finished = process.WaitForExit(25);
            }

            // ExitCode is read only after WaitForExit has returned true, when the process has
            // ended.
            var exitCode = process.ExitCode;
            return exitCode;
        }

        /// <summary>
        /// Executes the process referenced by the given <c>filePath</c> with the specified
        /// <c>arguments</c>, using the specified <c>workingDirectory</c> and passing the
        /// given <c>windowStyle</c> startup option; and — if the given
        /// <c>waitForIdleInput</c> is <c>true</c> — delays execution while the initiating
        /// (i.e. calling) thread waits until the process is idle (i.e. waiting for user input).
        /// </summary>
        /// <param name="filePath">The path to the file system object. The value of the
        /// <c>filePath</c> parameter may include drive letters and directory paths relative
        /// to the current working directory. It should also include the file system object
        /// name and extension, as appropriate.</param>
        /// <param name="arguments">A string containing the arguments to pass to the process
        /// being executed.</param>
        /// <param name="workingDirectory">The working directory to use for the process.</param>
        /// <param name="windowStyle">Determines the style to apply to the window that will
        /// be used when the operating system displays the window for the process.</param>
        /// <param name="waitForIdleInput">Specify <c>true</c> to direct the calling thread
        /// to wait [up to 10,000ms] before resuming execution, until it can determine that
        /// the process being executed is idle (i.e. waiting for user input).</param>
        /// <param name="process">Process that is started with the specified <c>filePath</c>.
        /// </param>
        /// <param name="forceRunElevated">Run with administrative process rights.</param>
        /// <returns>Success; otherwise FailedResult with Exception.</returns>
        public static Result Execute(string filePath, string arguments,
            string workingDirectory, ProcessWindowStyle windowStyle, bool waitForIdleInput, out Process process, bool forceRunElevated = false)
        {
            var result = default(Result);
            process = null;
            try
            {
                var startInfo =
                    new ProcessStartInfo(filePath, arguments)
                    {
                        UseShellExecute = true,
                        WindowStyle = windowStyle,
                        WorkingDirectory = workingDirectory
                    };

                if (forceRunElevated)
                {
                    // The verb is only set when elevation is asked for; otherwise the shell's
                    // default action for the file is used.
                    startInfo.Verb = EstString.Get(64340);
                }
                result = Execute(startInfo, waitForIdleInput, out process);
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Executes the process referenced by the given <c>processStart</c> using the
        /// file system object specified by <c>ProcessStartInfo.FileName</c>, with the
        /// <c>ProcessStartInfo.FileName</c> executed using the indicated
        /// <c>ProcessStartInfo.Arguments</c>; using the given working directory —
        /// specified in <c>ProcessStartInfo.WorkingDirectory</c> — and passing the
        /// <c>ProcessStartInfo.WindowStyle</c> startup option; and — if the given
        /// <c>waitForIdleInput</c> is <c>true</c> — delays execution while the initiating
        /// (i.e. calling) thread waits until the process is idle (i.e. waiting for user input).
        /// </summary>
        /// <param name="processStart">The <c>ProcessStartInfo</c> structure that
        /// contains all the information used to start the process; that is, a file to
        /// execute (i.e. <c>ProcessStartInfo.FileName</c>), an action to perform on
        /// the file (i.e. <c>ProcessStartInfo.Verb</c>), the arguments to pass to the
        /// process being executed (i.e. <c>ProcessStartInfo.Arguments</c>), the
        /// initial directory for the process (i.e. <c>ProcessStartInfo.WorkingDirectory</c>),
        /// and the style to apply to the window that will be used when the operating
        /// system displays the window for the process (i.e. <c>ProcessStartInfo.WindowStyle</c>).</param>
        /// <param name="waitForIdleInput">Specify <c>true</c> to direct the calling thread
        /// to wait [up to 10,000ms] before resuming execution, until it can determine that
        /// the process being executed is idle (i.e. waiting for user input).</param>
        public static Result Execute(ProcessStartInfo processStart, bool waitForIdleInput, out Process process)
        {
            var result = default(Result);
            process = null;
            try
            {
                // http://stackoverflow.com/questions/12288847/wait-for-windows-process-to-finish
                process = Process.Start(processStart);
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
                // A start failure is returned without going through the exception handler, unlike
                // a wait failure below.
                return result;
            }

            try
            {
                // Waits at most 10,000 ms; WaitForInputIdle throws for a process with no message
                // loop, which turns an already started process into a failure result here.
                if (waitForIdleInput) process.WaitForInputIdle(10000);
                result = Result.OKResult;
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }

            // On failure the process is disposed and the out value cleared, so callers only get a
            // Process back together with a success result, and then own it.
            if (!(bool)result && process != null)
            {
                process.Dispose();
                process = null;
            }
            return result;
        }

        /// <summary>
        /// Executes the process referenced by the given <c>processStart</c> using the
        /// process start info specified by <c>ProcessStartInfo</c>, with the
        /// <c>ProcessStartInfo.FileName</c> executed using the indicated
        /// <c>ProcessStartInfo.Arguments</c>; using the given working directory —
        /// specified in <c>ProcessStartInfo.WorkingDirectory</c> — and passing the
        /// <c>ProcessStartInfo.WindowStyle</c> startup option; and — if the given
        /// <c>waitForIdleInput</c> is <c>true</c> — delays execution while the initiating
        /// (i.e. calling) thread waits until the process is idle (i.e. waiting for user input).
        /// </summary>
        /// <param name="processStart">The process start.</param>
        /// <param name="waitForIdleInput">if set to <c>true</c> [wait for idle input].</param>
        /// <param name="waitForExit">if set to <c>true</c> [wait for exit].</param>
        /// <param name="exitCode">The exit code.</param>
        /// <returns>Result.</returns>
        public static Result Execute(ProcessStartInfo processStart, bool waitForIdleInput, bool waitForExit, out int exitCode)
        {
            var result = default(Result);
            exitCode = 0;
            Process process = null;
            try
            {
                result = Execute(processStart, waitForIdleInput, out process);
                if (result && waitForExit)
                    exitCode = WaitForProcessExit(process);
            }
            catch (Exception ex)
            {
                result = new FailedResult(ex);
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                if (process != null)
                {
                    process.Dispose();
                    process = null;
                }
            }

            return result;
        }


        #endregion


        /// <summary>
        /// Tries to open the specified <c>filePath</c> for write.
        /// </summary>
        /// <param name="filePath">The path to the file to be opened for writing.</param>
        /// <param name="fileStream">If <c>filePath</c> is successfully opened for write,
        /// then on return of <c>true</c> <c>fileStream</c> contains the opened file which
        /// the caller <c>MUST</c> dispose.</param>
        /// <returns><c>true</c> if <c>filePath</c> was opened successfully for write;
        /// <c>false</c> otherwise</returns>
        public static bool OpenFileForWrite(string filePath, out FileStream fileStream)
        {
            var writingToFile = false;
            fileStream = null;
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        // OpenOrCreate creates the file if it is missing, so a true return can
                        // leave a new empty file behind.
                        fileStream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        writingToFile = true;
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return writingToFile;
        }

        /// <summary>
        /// Tries to find full path for filePath
        /// </summary>
        /// <param name="filePath">Partial path to find</param>
        /// <param name="fullFilePath">Full path found</param>
        /// <returns>Success; otherwise FailedResult with Exception.</returns>
        public static Result TryFindFullFilePath(string filePath, out string fullFilePath)
        {
            return TryFindFullFilePath(filePath, null, out fullFilePath);
        }

        /// <summary>
        /// Tries to find full path for filePath
        /// </summary>
        /// <param name="filePath">Partial path to find</param>
        /// <param name="additionalFoldersToScan">Optional additional directories to try</param>
        /// <param name="fullFilePath">Full path found</param>
        /// <returns>Success; otherwise FailedResult with Exception.</returns>
        public static Result TryFindFullFilePath(string filePath, string[] additionalFoldersToScan, out string fullFilePath)
        {
            var result = default(Result);
            fullFilePath = null;

            // Null or empty input and overlong input throw instead of returning a FailedResult,
            // unlike failures inside the search, which are returned.
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(EstString.Get(64346));
            // Rejects paths longer than 260 characters before expansion, matching the capacity
            // given to the buffer below; a path that only grows past 260 after expansion is not
            // caught here.
            if (filePath.Length > 260)
                throw new ArgumentOutOfRangeException(EstString.Get(64346), EstString.Get(64357));

            // Environment variables are expanded first so a value like a variable naming a folder
            // becomes rooted and takes the short path below.
            filePath = Environment.ExpandEnvironmentVariables(filePath);

            // A rooted path is resolved directly and reported as found without checking that the
            // file exists, so success here does not prove the file is present.
            if (Path.IsPathRooted(filePath))
            {
                fullFilePath = Path.GetFullPath(filePath);
                return Result.OKResult;
            }

            if (additionalFoldersToScan == null)
            {
                // The trailing null ends the folder list; the search routine is handed an array
                // whose last entry is null, so every list passed to it must end that way.
                additionalFoldersToScan = new[] {Environment.CurrentDirectory, null};
            }
            else
            {
                // Union puts the current directory first, drops duplicate folders, and keeps the
                // null terminator last, so the caller's folders are scanned after the current
                // directory and in their given order.
                additionalFoldersToScan =
                    new[] {Environment.CurrentDirectory}
                        .Union(additionalFoldersToScan)
                        .Union(new string[] {null})
                        .ToArray();
            }

            try
            {
                // The buffer is sized to 260 so the search can write a full path back into it; on
                // success the same builder holds the found path, which is then trimmed.
                var sb = new StringBuilder(filePath, 260);
                var findPathResult = Interop.PathFindOnPath(sb, additionalFoldersToScan);
                if (findPathResult)
                {
                    fullFilePath = sb.ToString().Trim();
                    result = Result.OKResult;
                }
                else
                {
                    result = new FailedResult(string.Format(EstString.Get(64260),filePath));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
                result = new FailedResult(ex);

            }

            return result;
        }

        /// <summary>
        /// Converts the given <c>shortFilePath</c> to the associated <i>non</i>-8.3 file path.
        /// </summary>
        /// <param name="shortFilePath">The short file path to convert.</param>
        /// <returns>The non-8.3 version of the given <c>shortFilePath</c> [when the
        /// <c>shortFilePath</c> is not <c>null</c> or empty]; <c>null or empty string</c>
        /// otherwise.</returns>
        public static string GetLongFilePath(string shortFilePath)
        {
            // Conversion is delegated entirely; null or empty input behaves however the helper
            // treats it.
            var longFilePath = LongHelper.ToLongPathName(shortFilePath);

            return longFilePath;
        }

        /// <summary>
        /// Gets the short version [8.3 format] for the given <c>longFilePath</c>.
        /// </summary>
        /// <param name="longFilePath">Provides the long path for which to get the 8.3 version.</param>
        /// <returns>The 8.3 version of the given <c>longFilePath</c> [when the
        /// <c>longFilePath</c> is not <c>null</c> or empty]; <c>null or empty string</c>
        /// otherwise.</returns>
        public static string GetShortFilePath(string longFilePath)
        {
            var shortFilePath = LongHelper.ToShortPathName(longFilePath);

            return shortFilePath;
        }
    }
}
