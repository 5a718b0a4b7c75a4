/*
 * Static helpers that mirror the file operations of System.IO.File but route every path through
 * LongHelper, which converts it to the long Win32 form before the OS call. Streams come from
 * LongHelper.CreateFile, whose handle is wrapped in a FileStream, so reads and writes then use the
 * ordinary .NET stream and reader/writer classes. Timestamps and attributes go through a
 * LongFileInfo built for each call. Copy, delete and move call Interop directly and turn a false
 * result into an exception via LongHelper.ThrowExceptionForHR. Moves across different volumes
 * become a copy followed by a delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Text;

namespace GalvoMex.IO
{
    /// <summary>
    /// Provides functions for file system operations which require extended paths.
    /// </summary>
    public static partial class LongFile
    {
        /// <summary>
        /// Defaults to Encoding.UTF8, as do the other overloads here that take no encoding.
        /// </summary>
        public static void AppendAllText(string path, string contents)
        {
            AppendAllText(path, contents, Encoding.UTF8);
        }

        /// <summary>
        /// The handle is requested with FileMode.Append and FileShare.Read, so other readers may
        /// keep the file open while text is added at its end.
        /// </summary>
        public static void AppendAllText(string path, string contents, Encoding encoding)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.Read, FileMode.Append), FileAccess.Write))
            {
                using (var streamWriter = new StreamWriter(fs, encoding))
                {
                    streamWriter.Write(contents);
                    streamWriter.Close();
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// The caller owns the returned writer and must dispose it to flush and close the
        /// underlying handle.
        /// </summary>
        public static StreamWriter AppendText(string path)
        => new StreamWriter(new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.Read, FileMode.Append), FileAccess.ReadWrite), Encoding.UTF8);

        /// <summary>
        /// The overwrite flag is inverted into Interop.CopyFile's fail-if-exists argument, so
        /// overwrite true becomes false. On failure the error is reported against the source path.
        /// </summary>
        public static void Copy(string source, string destination, bool overwrite)
        {
            var b = Interop.CopyFile(LongHelper.GetLongWin32Path(source), LongHelper.GetLongWin32Path(destination), !overwrite);
            if (b)
                return;
            LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(source));
        }

        /// <summary>
        /// Each Create overload asks for FileMode.Create with FileShare.None, so no other handle
        /// may share the file while the returned stream is open.
        /// </summary>
        public static FileStream Create(string path)
        => new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.None, FileMode.Create), FileAccess.ReadWrite);

        public static FileStream Create(string path, int buffersize)
        => new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.None, FileMode.Create), FileAccess.ReadWrite, buffersize);

        /// <summary>
        /// The FileOptions value is cast to uint and passed to LongHelper.CreateFile as an extra
        /// flags argument.
        /// </summary>
        public static FileStream Create(string path, int buffersize, FileOptions options)
        => new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.None, FileMode.Create, (uint)options), FileAccess.ReadWrite, buffersize);

        public static StreamWriter CreateText(string path)
        => new StreamWriter(new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.Read, FileMode.Create), FileAccess.Write), Encoding.UTF8);

        public static void Decrypt(string path)
        {
            // Delegates straight to LongHelper and does no path conversion here.
            LongHelper.DecryptFile(path);
        }
        public static void Encrypt(string path)
        {
            // Calls EncryptFile, which is declared in another part of this partial class.
            EncryptFile(path);
        }

        /// <summary>
        /// The path is converted to the long Win32 form before the existence check.
        /// </summary>
        public static bool Exists(string path)
        => LongHelper.PathExists(LongHelper.GetLongWin32Path(path));

        static void ThrowIfFileNotFound(LongFileInfo fileInfo)
        {
            // An attribute value of zero is how a LongFileInfo signals a missing file, so any
            // non-zero value counts as present.
            if (fileInfo.Attributes != (FileAttributes)0) // 0 = NotExist!
                return;
            throw new FileNotFoundException($"File '{fileInfo.FullName}' not found!", fileInfo.FullName);
        }

        /// <summary>
        /// Unlike the timestamp getters below, this checks existence first and throws
        /// FileNotFoundException for a missing file.
        /// </summary>
        public static FileAttributes GetAttributes(string path)
        {

            var fileinfo = new LongFileInfo(path);
            ThrowIfFileNotFound(fileinfo);
            var attributes = fileinfo.Attributes;
            return attributes;
        }

        /// <summary>
        /// The timestamp getters build a fresh LongFileInfo each call and do no existence check of
        /// their own.
        /// </summary>
        public static DateTime GetCreationTime(string path)
        => new LongFileInfo(path).CreationTime;

        public static DateTime GetCreationTimeUtc(string path)
        => new LongFileInfo(path).CreationTimeUtc;

        public static DateTime GetLastAccessTime(string path)
        => new LongFileInfo(path).LastAccessTime;

        public static DateTime GetLastAccessTimeUtc(string path)
        => new LongFileInfo(path).LastAccessTimeUtc;

        public static DateTime GetLastWriteTime(string path)
        => new LongFileInfo(path).LastWriteTime;

        public static DateTime GetLastWriteTimeUtc(string path)
        => new LongFileInfo(path).LastWriteTimeUtc;

        /// <summary>
        /// Returns the result of MoveFile, which throws instead of returning false when the OS call
        /// fails.
        /// </summary>
        public static bool Move(string source, string destination)
        => MoveFile(source, destination);

        /// <summary>
        /// Opens for read and write and lets other handles only read.
        /// </summary>
        public static FileStream Open(string path, FileMode mode)
        => new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.Read, mode), FileAccess.ReadWrite);

        public static FileStream Open(string path, FileMode mode, FileAccess access)
        => new FileStream(LongHelper.CreateFile(path, access, FileShare.Read, mode), access);

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
        => new FileStream(LongHelper.CreateFile(path, access, share, mode), access);

        /// <summary>
        /// Shares ReadWrite, so the file can be read even while another handle is writing it.
        /// </summary>
        public static FileStream OpenRead(string path)
        => new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read);

        public static StreamReader OpenText(string path)
        => new StreamReader(new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read), Encoding.UTF8);

        /// <summary>
        /// Opens or creates the file for writing and shares it with no other handle.
        /// </summary>
        public static FileStream OpenWrite(string path)
        {
            // the exact opposite from OpenRead
            return new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.OpenOrCreate), FileAccess.Write);
        }

        /// <summary>
        /// Reads in 1024-byte chunks. Take a 2500-byte file: two full reads append 1024 bytes each
        /// and allocate a fresh buffer, then a read of 452 copies just those bytes and the loop
        /// ends. An exact multiple such as 2048 ends on a read of 0.
        /// </summary>
        public static byte[] ReadAllBytes(string path)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read))
            using (var binaryReader = new BinaryReader(fs))
            {
                var bytes = new List<byte>();
                var buffer = new byte[1024];
                int bytesRead;
                do
                {
                    bytesRead = fs.Read(buffer, 0, buffer.Length);
                    // A full buffer is added whole and the loop goes back to the while test, which
                    // is true because bytesRead is positive.
                    if (bytesRead.Equals(buffer.Length))
                    {
                        bytes.AddRange(buffer);
                        buffer = new byte[1024];
                        continue;
                    }
                    if (bytesRead <= 0)
                        break;
                    // A partial read copies only the bytes read, so stale data from the rest of
                    // the buffer is not added.
                    for (var i = 0; i < bytesRead; i++)
                    {
                        bytes.Add(buffer[i]);
                    }
                    break;
                } while (bytesRead > 0);
                return bytes.ToArray();
            }
        }

        public static string[] ReadAllLines(string path)
        => ReadAllLines(path, Encoding.UTF8);

        /// <summary>
        /// Reads line by line until EndOfStream. A file with no lines returns null rather than an
        /// empty array.
        /// </summary>
        public static string[] ReadAllLines(string path, Encoding encoding)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read))
            using (var sr = new StreamReader(fs, encoding))
            {
                var contents = new List<string>();
                while (!sr.EndOfStream)
                {
                    contents.Add(sr.ReadLine());
                }
                return contents.Count > 0 ? contents.ToArray() : null;
            }
        }

        /// <summary>
        /// As an iterator, this opens the file only when enumeration starts. The using blocks close
        /// it when enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<string> ReadLines(string path)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read))
            using (var sr = new StreamReader(fs, encoding: Encoding.UTF8))
            {
                while (!sr.EndOfStream)
                {
                    yield return sr.ReadLine();
                }
            }
        }

        public static string ReadAllText(string path)
        => ReadAllText(path, Encoding.UTF8);

        /// <summary>
        /// Shares ReadWrite and reads the whole stream into one string in the given encoding.
        /// </summary>
        public static string ReadAllText(string path, Encoding encoding)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read))
            using (var sr = new StreamReader(fs, encoding))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// The setters below apply the change only through the LongFileInfo property setter that
        /// each one assigns.
        /// </summary>
        public static void SetAttributes(string path, FileAttributes fileattributes)
        {
            var info = new LongFileInfo(path);
            info.Attributes = fileattributes;
        }

        public static void SetCreationTime(string path, DateTime time)
        {
            var info = new LongFileInfo(path);
            info.CreationTime = time;
        }

        public static void SetCreationTimeUtc(string path, DateTime time)
        {
            var info = new LongFileInfo(path);
            info.CreationTimeUtc = time;
        }

        public static void SetLastAccessTime(string path, DateTime time)
        {
            var info = new LongFileInfo(path);
            info.LastAccessTime = time;
        }

        public static void SetLastAccessTimeUtc(string path, DateTime time)
        {
            var info = new LongFileInfo(path);
            info.LastAccessTimeUtc = time;
        }

        public static void SetLastWriteTime(string path, DateTime time)
        {
            var info = new LongFileInfo(path);
            info.LastWriteTime = time;
        }

        public static void SetLastWriteTimeUtc(string path, DateTime time)
        {
            var info = new LongFileInfo(path);
            info.LastWriteTimeUtc = time;
        }

        /// <summary>
        /// Passes FileMode.CreateNew, where the text writers pass FileMode.Create, and writes the
        /// array through a BinaryWriter.
        /// </summary>
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.CreateNew), FileAccess.Write))
            using (var reader = new BinaryWriter(fs))
            {
                reader.Write(bytes);
            }
        }

        public static void WriteAllLines(string path, string[] contents)
        => WriteAllLines(path, contents, Encoding.UTF8);

        /// <summary>
        /// Each element is written with WriteLine, so every line, the last included, ends with the
        /// writer's newline.
        /// </summary>
        public static void WriteAllLines(string path, string[] contents, Encoding encoding)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.Create), FileAccess.Write))
            using (var sw = new StreamWriter(fs, encoding))
            {
                foreach (var line in contents)
                {
                    sw.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// The access-control members always throw NotImplementedException.
        /// </summary>
        public static FileSecurity GetAccessControl(string path)
        {
            throw new NotImplementedException("This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string.");
        }

        public static FileSecurity GetAccessControl(string path, AccessControlSections sections)
        {
            throw new NotImplementedException("This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string.");
        }

        public static void SetAccessControl(string path, FileSecurity filesecurity)
        {
            throw new NotImplementedException("This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string.");
        }

        /// <summary>
        /// Converts both paths to the long Win32 form and throws through ThrowExceptionForHR when
        /// the copy fails, so it returns only true. MoveFile's cross-volume branch relies on this.
        /// </summary>
        private static bool CopyFile(string source, string destination, bool failonexist)
        {
            string normal_source = LongHelper.GetLongWin32Path(source);
            string normal_destination = LongHelper.GetLongWin32Path(destination);
            bool result = Interop.CopyFile(normal_source, normal_destination, failonexist);
            if (!result)
            {
                LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(source));
            }
            return result;
        }

        /// <summary>
        /// Throws on failure, naming the path in normal form, so a false result is never returned
        /// to the caller.
        /// </summary>
        private static bool DeleteFile(string path)
        {
            bool result = Interop.DeleteFile(LongHelper.GetLongWin32Path(path));
            if (!result)
            {
                LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(path));
            }
            return result;
        }

        /// <summary>
        /// Compares the path roots of the converted paths case-insensitively to decide the
        /// strategy. The same root uses a native move, and a different root copies then deletes.
        /// </summary>
        internal static bool MoveFile(string source, string destination)
        {
            String normalizedSourcePath = LongHelper.GetLongWin32Path(source);
            String normalizedDestinationPath = LongHelper.GetLongWin32Path(destination);
            bool moved = false;
            // For example, roots "C:\" and "c:\" both lower to "c:\", so they are treated as the
            // same volume.
            bool isSameVolume = LongPath.GetPathRoot(normalizedSourcePath).ToLower().Equals(LongPath.GetPathRoot(normalizedDestinationPath).ToLower());
            if (isSameVolume)
            {
                // A failed native move is reported against the destination path.
                moved = Interop.MoveFile(normalizedSourcePath, normalizedDestinationPath);
                if (!moved)
                {
                    LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(destination));
                }
            }
            else
            {
                // Passes false as failonexist, so an existing destination does not stop the copy.
                // The delete runs only if the copy did not throw, so the source is kept if copying
                // fails.
                CopyFile(normalizedSourcePath, normalizedDestinationPath, false);
                DeleteFile(normalizedSourcePath);
                moved = true;
            }
            return moved;
        }

        public static void WriteAllText(string path, string contents)
        => WriteAllText(path, contents, Encoding.UTF8);

        /// <summary>
        /// Uses FileMode.Create with FileShare.None and writes the string as is, with no added
        /// newline.
        /// </summary>
        public static void WriteAllText(string path, string contents, Encoding encoding)
        {
            using (var fs = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.Create), FileAccess.Write))
            using (var sw = new StreamWriter(fs, encoding))
            {
                sw.Write(contents);
            }
        }
    }

}
