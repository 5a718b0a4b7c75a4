/*
 * These static helpers wrap the long-path file calls from GalvoMex.IO so that exceptions are
 * caught rather than passed to the caller. On failure the caller gets a default value such as
 * false, 0, null or an empty string. Depending on the method, the failure is also sent to
 * ExceptionHandler.HandleException, written with Tracer.TraceError, returned inside a
 * FailedResult, or dropped silently. Some helpers build on others: FileLength uses TryGetFileInfo,
 * GetFileAttributes uses TryGetFileAttributes, and MoveFile calls DeleteFile to remove its backup.
 */
using GalvoMex.IO;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

namespace GalvoMex
{
    public static partial class LongFileOperations
    {

        /// <summary>
        /// A path whose first segment is "&lt;STARTUP&gt;" (any case) and whose second segment
        /// parses as an Environment.SpecialFolder name is rebuilt under that folder. With '\' as
        /// the separator, "&lt;STARTUP&gt;\ApplicationData\App\x.cfg" becomes the ApplicationData
        /// folder combined with "App\x.cfg". Any other path goes through normal %VAR% expansion.
        /// Null or whitespace input comes back unchanged.
        /// </summary>
        public static string ExpandEnvironmentVariablesSpecial(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return path;

            string[] pathParts = path.Split(LongPath.DirectorySeparatorChar);

            string expandedPath = string.Empty;
            try
            {
                Environment.SpecialFolder specialFolder;
                // The && short-circuits, so pathParts[1] is read only after the first segment
                // matches. A bare "<STARTUP>" with no second segment throws
                // IndexOutOfRangeException, which the catch below turns into returning the input
                // path.
                if (pathParts[0].ToUpper().Equals("<STARTUP>") && Enum.TryParse(pathParts[1], out specialFolder))
                {
                    // DoNotVerify returns the folder path even when that folder does not exist on
                    // disk.
                    expandedPath = Environment.GetFolderPath(specialFolder, Environment.SpecialFolderOption.DoNotVerify);
                    // The remainder starts at index 2 with count Length - 2. With exactly two
                    // segments the count is 0, so the joined remainder is empty.
                    expandedPath = LongPath.Combine(expandedPath, String.Join(LongPath.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), pathParts, 2, pathParts.Length - 2));
                }
                else
                {
                    expandedPath = Environment.ExpandEnvironmentVariables(path);
                }

            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, "Failed to expand the specified path: " + path);
                // On any failure the caller gets the original, unexpanded path back.
                expandedPath = path;
            }
            return expandedPath;
        }

        /// <summary>
        /// Any exception is swallowed without being reported. True means only that the LongFileInfo
        /// was constructed; when false, fileInfo is null.
        /// </summary>
        public static bool TryGetFileInfo(string filePath, out LongFileInfo fileInfo)
        {
            bool result = false;
            fileInfo = null;
            try
            {
                fileInfo = new global::GalvoMex.IO.LongFileInfo(filePath);
                if (fileInfo != null)
                {
                    result = true;
                }
            }
            catch { }
            return result;
        }

        public static bool FileExists(string filePath)
        {
            bool fileExists = false;
            try
            {
                fileExists = global::GalvoMex.IO.LongFile.Exists(filePath);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            return fileExists;
        }

        /// <summary>
        /// A return of 0 is ambiguous: it can mean an empty file, a failed TryGetFileInfo (which
        /// reports nothing), or an exception from reading Length (which goes to the handler).
        /// </summary>
        public static long FileLength(string filePath)
        {
            long length = 0;
            try
            {
                LongFileInfo fileInfo;
                if (LongFileOperations.TryGetFileInfo(filePath, out fileInfo))
                {
                    length = fileInfo.Length;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            return length;
        }

        /// <summary>
        /// On failure, TryGetFileAttributes sets the out value to 0, overwriting the Normal set
        /// here. The caller therefore gets 0 (no flags), not Normal.
        /// </summary>
        public static FileAttributes GetFileAttributes(string filePath)
        {
            FileAttributes fileAttributes = FileAttributes.Normal;
            Result result = TryGetFileAttributes(filePath, out fileAttributes);
            if (!(bool)result)
            {
                // TryGetFileAttributes returns only OKResult or a FailedResult, so a false result
                // can be cast to FailedResult to reach its exception.
                Exception exception = ((global::GalvoMex.IO.FailedResult)result).Exception;
                ExceptionHandler.HandleException(exception);
            }
            return fileAttributes;
        }

        public static Result TryGetFileAttributes(string filePath, out FileAttributes fileAttributes)
        {
            Result result;
            // The out parameter is assigned before the try so it has a value even when
            // GetAttributes throws.
            fileAttributes = 0;
            try
            {
                fileAttributes = global::GalvoMex.IO.LongFile.GetAttributes(filePath);
                result = Result.OKResult;
            }
            catch (Exception e)
            {
                result = new FailedResult(e);
            }
            return result;
        }

        public static bool SetFileAttributes(string filePath, FileAttributes attributes)
        {
            bool result = false;
            try
            {
                // The requested flags are passed through GetSettableAttributes, and only its
                // result is applied.
                FileAttributes settableAttributes = GetSettableAttributes(attributes);
                LongFile.SetAttributes(filePath, settableAttributes);
                result = true;
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }

            return result;
        }

        /// <summary>
        /// Returns true when the file was deleted and also when it did not exist to begin with.
        /// Attributes are reset to Normal first so that flags such as ReadOnly do not block Delete.
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            bool deleted = false;
            try
            {
                if (LongFile.Exists(filePath))
                {
                    LongFile.SetAttributes(filePath, FileAttributes.Normal);
                    global::GalvoMex.IO.LongFile.Delete(filePath);
                }
                deleted = true;
            }
            catch (Exception e)
            {
                Tracer.TraceError("Failed to delete file. Path: {0}, Error: {1}", filePath, e.Message);
            }
            return deleted;
        }

        /// <summary>
        /// The result carries the exception on failure, and the failure is traced as well. The
        /// destination is overwritten unless overwriteDestination is false.
        /// </summary>
        public static Result CopyFile(string sourceFileName, string destinationFileName, bool overwriteDestination = true)
        {
            Result result;
            try
            {
                string sourceFileName2 = sourceFileName;
                string destinationFileName2 = destinationFileName;
                bool overwriteDestination2 = overwriteDestination;
                global::GalvoMex.IO.LongFile.Copy(sourceFileName2, destinationFileName2, overwriteDestination2);
                result = Result.OKResult;
            }
            catch (Exception e)
            {
                result = new FailedResult(e);
                Tracer.TraceError("Failed to copy the specified file. Source: {0}, Destination: {1}, Error: {2}", sourceFileName, destinationFileName, e.Message);
            }
            return result;
        }

        public static bool MoveFile(string sourceFileName, string destinationFileName)
        {
            // When destinationFileName names an existing directory the whole body is skipped, so
            // false is returned without any trace.
            bool moved = false;
            try
            {
                // The destination is set aside first so that Move does not fail on an existing file,
                // and is put back if the move fails.
                if (!LongDirectory.Exists(destinationFileName))
                {
                    string backupFileName = null;
                    if (LongFile.Exists(destinationFileName))
                    {
                        // The backup name is the destination plus "." and a 32-hex-digit GUID ("N"
                        // format), which avoids colliding with a neighbouring file.
                        backupFileName = destinationFileName + "." + Guid.NewGuid().ToString("N");
                        LongFile.Move(destinationFileName, backupFileName);
                    }
                    try
                    {
                        LongFile.Move(sourceFileName, destinationFileName);
                    }
                    catch
                    {
                        // If restoring the backup throws, that exception replaces the original one
                        // in the outer catch and the backup file is left in place.
                        if (backupFileName != null) LongFile.Move(backupFileName, destinationFileName);
                        throw;
                    }
                    // A failure to delete the backup is only traced by DeleteFile; the move still
                    // counts as done.
                    if (backupFileName != null) DeleteFile(backupFileName);
                    moved = true;
                }
            }
            catch (Exception e)
            {
                Tracer.TraceError("Failed to move the specified file. Source: {0}, Destination: {1}, Error: {2}", sourceFileName, destinationFileName, e.Message);
            }
            return moved;
        }

        /// <summary>
        /// Unlike MoveFile, an existing destination is not set aside first, so it reaches
        /// LongFile.Move as is.
        /// </summary>
        public static bool RenameFile(string sourceFileName, string destinationFileName)
        {
            bool renamed = false;
            try
            {
                LongFile.Move(sourceFileName, destinationFileName);
                renamed = true;
            }
            catch (Exception e)
            {
                Tracer.TraceError("Failed to rename the specified file. Source: {0}, Destination: {1}, Error: {2}", sourceFileName, destinationFileName, e.Message);
            }
            return renamed;
        }

        public static string ReadFile(string filePath)
        {
            string result = null;
            try
            {
                var data = global::GalvoMex.IO.LongFile.ReadAllBytes(filePath);
                // The bytes are decoded as UTF-16 little-endian, and GetString does not strip a
                // byte-order mark. Null is returned on failure.
                result = Encoding.Unicode.GetString(data);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            return result;
        }

        /// <summary>
        /// An empty string on return signals that creating the temp file failed.
        /// </summary>
        public static string GetTempFile()
        {
            string tempFile = string.Empty;
            try
            {
                tempFile = global::GalvoMex.IO.LongPath.GetTempFileName();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            return tempFile;
        }

        /// <summary>
        /// An empty string on return signals that the temp path could not be read.
        /// </summary>
        public static string GetTempPath()
        {
            string tempPath = string.Empty;
            try
            {
                tempPath = global::GalvoMex.IO.LongPath.GetTempPath();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            return tempPath;
        }

        /// <summary>
        /// Returns everything before the last separator: with '\', "C:\a\b.txt" gives "C:\a". A
        /// separator at index 0 or no separator at all gives an empty string. A null path throws
        /// inside the try and is reported.
        /// </summary>
        public static string GetPath(string filePath)
        {
            string path = string.Empty;
            try
            {
                int index = filePath.LastIndexOf(LongPath.DirectorySeparatorChar);
                if (index > 0)
                {
                    path = filePath.Substring(0, index);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            return path;
        }

        /// <summary>
        /// Uses the same index &gt; 0 rule as GetPath, so "b.txt" with no separator returns empty
        /// rather than "b.txt", and a trailing separator also yields empty.
        /// </summary>
        public static string GetFile(string filePath)
        {
            string file = string.Empty;            
            try
            {
                int index = filePath.LastIndexOf(LongPath.DirectorySeparatorChar);
                if (index > 0)
                {
                    file = filePath.Substring(index + 1);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }

            return file;
        }
        /// <summary>
        /// OpenOrCreate does not truncate an existing file. On success the caller owns the returned
        /// stream and must dispose it. A null or empty path returns false.
        /// </summary>
        public static bool OpenFileForWrite(string filePath, out FileStream fileStream)
        {
            bool opened = false;
            fileStream = null;
            try
            {
                if (!String.IsNullOrEmpty(filePath))
                {
                    try
                    {
                        // Open failures are swallowed by the inner catch, so they leave opened
                        // false and never reach the outer handler.
                        fileStream = LongFile.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        opened = true;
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

            return opened;
        }
    }
}
