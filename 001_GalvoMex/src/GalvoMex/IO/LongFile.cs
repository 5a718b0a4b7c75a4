using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace GalvoMex.IO
{
	/// <summary>
	/// The LongFile class provides static methods to generate <see cref="System.IO.FileStream" />, <see cref="System.IO.StreamWriter" />, <see cref="System.IO.StreamReader" /> and <see cref="System.IO.BinaryWriter" /> objects, or directly manipulate files with paths up to a legacy maximum of 32,767 characters in length (about 32 Kb).
	/// </summary>
	public static partial class LongFile
	{
		/// <summary>
		///     Appends the specified string to the file.
		/// </summary>
		/// <param name="path">The file to append the specified string.</param>
		/// <param name="contents">The string to append to the file.</param>
		public static void AppendAllText(string path, string contents) {
			// UTF-8 is the default encoding for this overload.
			AppendAllText(path, contents, Encoding.UTF8);
		}

		/// <summary>
		///     Appends the specified string to the file using the specified encoding.
		/// </summary>
		/// <param name="path">The file to append the specified string.</param>
		/// <param name="contents">The string to append to the file.</param>
		/// <param name="encoding">The character encoding to use.</param>
		public static void AppendAllText(string path, string contents, Encoding encoding) {
			// FileMode.Append places the position at the end of the file and needs write-only
			// access. FileShare.Read lets other readers open the file while the append runs.
			using (FileStream stream = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.Read, FileMode.Append), FileAccess.Write))
			using (StreamWriter writer = new StreamWriter(stream, encoding))
			{
				// The whole string is written through the writer's buffer. It reaches the file
				// when the writer is closed.
				writer.Write(contents);
				// The writer is closed before the stream so its buffer is flushed into the stream
				// first. The using blocks then dispose both again, which has no further effect.
				writer.Close();
				stream.Close();
			}
		}

		/// <summary>
		///     Creates a new <see cref="System.IO.StreamWriter" /> class with UTF-8 encoding that appends text to an existing LongPath file.
		/// </summary>
		/// <param name="path">The LongPath file path to an existing file.</param>
		/// <returns>A new StreamWriter object.</returns>
		public static StreamWriter AppendText(string path) {
			// The returned writer owns the stream and its native handle. The caller must dispose
			// the writer to flush it and release the file.
			return new StreamWriter(new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.Read, FileMode.Append), FileAccess.ReadWrite), Encoding.UTF8);
		}

		/// <summary>
		///     Creates a new <see cref="System.IO.FileStream" />; if the file already exists, it will be truncated.
		/// </summary>
		/// <param name="path">The LongPath file path to create.</param>
		/// <returns>A new FileStream object.</returns>
		public static FileStream Create(string path) {
			// FileShare.None keeps every other opener out until the stream is disposed.
			// FileMode.Create truncates an existing file to zero length.
			return new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.None, FileMode.Create), FileAccess.ReadWrite);
		}

		/// <summary>
		///     Creates a new <see cref="System.IO.FileStream" /> with the specified buffer size; if the file already exists, it will be truncated.
		/// </summary>
		/// <param name="path">The LongPath file path to create.</param>
		/// <param name="buffersize">The size, in bytes, of the buffer.</param>
		/// <returns>A new FileStream object.</returns>
		public static FileStream Create(string path, int buffersize) {
			// The buffersize value is passed unchanged to FileStream, which rejects zero or
			// negative sizes.
			return new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.None, FileMode.Create), FileAccess.ReadWrite, buffersize);
		}

		/// <summary>
		///     Creates a new <see cref="System.IO.FileStream" /> with the specified buffer size and options; if the file already exists, it will be truncated.
		/// </summary>
		/// <param name="path">The LongPath file path to create.</param>
		/// <param name="buffersize">The size, in bytes, of the buffer.</param>
		/// <param name="options">Options that can used to specify additional file attributes. The most useful may be <see cref="System.IO.FileOptions.Encrypted" />; others can likewise be specified.</param>
		/// <returns>A new FileStream object.</returns>
		public static FileStream Create(string path, int buffersize, FileOptions options) {
			// The FileOptions value is cast to uint and passed to the native create call as extra
			// flags, for example Encrypted.
			return new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.None, FileMode.Create, (uint)options), FileAccess.ReadWrite, buffersize);
		}

		/// <summary>
		///     Creates a new <see cref="System.IO.StreamWriter" /> with UTF-8 encoding; if the file already exists, it will be truncated.
		/// </summary>
		/// <param name="path">The LongPath file path to create.</param>
		/// <returns>A <see cref="System.IO.StreamWriter" /> that writes to the LongPath file.</returns>
		public static StreamWriter CreateText(string path) {
			// The stream is opened write-only with FileShare.Read. FileMode.Create truncates any
			// existing file.
			return new StreamWriter(new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.Read, FileMode.Create), FileAccess.Write), Encoding.UTF8);
		}

		/// <summary>
		/// Copies through the native call using long Win32 forms of both paths. When the call
		/// fails, the error is raised through ThrowExceptionForHR.
		/// </summary>
		private static bool CopyFile(string source, string destination, bool failonexist) {
			string normal_source = LongHelper.GetLongWin32Path(source);
			string normal_destination = LongHelper.GetLongWin32Path(destination);
			bool result = Interop.CopyFile(normal_source, normal_destination, failonexist);
			if (!result) {
				// The error always names the source path in normal form, even when the destination
				// caused the failure.
				LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(source));
			}
			return result;
		}

		/// <summary>
		/// Decrypts a file that was encrypted by the current account using the <see cref="Encrypt(String)" /> method.
		/// </summary>
		/// <remarks>Windows XP/2003 Server and later. Windows 98/ME/XP Home Edition: This method is not supported.</remarks>
		/// <param name="path">A file path to decrypt.</param>
		public static void Decrypt(string path) {
			LongHelper.DecryptFile(path);
		}

		/// <summary>
		/// Encrypts a file so that only the account used to encrypt the file can decrypt it.
		/// </summary>
		/// <remarks>Windows XP/2003 Server and later. Windows 98/ME/XP Home Edition: This method is not supported.</remarks>
		/// <param name="path">A file path to encrypt.</param>
		public static void Encrypt(string path) {
			// This calls an EncryptFile member of this partial class.
			EncryptFile(path);
		}

		/// <summary>
		///     Determines whether the specified file exists.
		/// </summary>
		/// <param name="path">The path to the file.</param>
		/// <returns>true if the caller has the required permissions and path contains the name of an existing file; otherwise, false. This method also returns false if path is null, an invalid LongPath path or a zero-length Path string. If the caller does not have sufficient permissions to read the specified file, no exception is thrown and the method returns false regardless of the existence of path.</returns>
		public static bool Exists(string path) {
			// The path is converted to its long Win32 form before the existence check.
			return LongHelper.PathExists(LongHelper.GetLongWin32Path(path));
		}

		/// <summary>
		///     Gets a <see cref="System.Security.AccessControl.FileSecurity" /> object that encapsulates the access control list (ACL) entries for a specified file. [Not Implemented]
		/// </summary>
		/// <param name="path">The file for which to retrieve the access control list (ACL).</param>
		/// <returns>A <see cref="System.Security.AccessControl.FileSecurity" /> object that encapsulates the access control rules for the file described by the path parameter.</returns>
		/// <exception cref="System.NotImplementedException">This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string. </exception>
		public static FileSecurity GetAccessControl(string path) {
			throw new NotImplementedException("This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string.");
		}

		/// <summary>
		///     Gets a <see cref="System.Security.AccessControl.FileSecurity" /> object that encapsulates the specified type of access control list (ACL) entries for a particular file. [Not Implemented]
		/// </summary>
		/// <param name="path">The file for which to retrieve the access control list (ACL).</param>
		/// <param name="sections">One of the <see cref="System.Security.AccessControl.AccessControlSections" /> values that specifies which group of access control entries to retrieve.</param>
		/// <returns>A <see cref="System.Security.AccessControl.FileSecurity" /> object that encapsulates the access control rules for the file described by the path parameter.</returns>
		/// <exception cref="System.NotImplementedException">This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string. </exception>
		public static FileSecurity GetAccessControl(string path, AccessControlSections sections) {
			throw new NotImplementedException("This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string.");
		}

		private static void ThrowIfFileNotFound(LongFileInfo fileInfo) {
			// An attribute value of zero is taken to mean the file is missing. This is the only
			// existence check made before attributes are returned.
			if (fileInfo.Attributes == (FileAttributes)0)
			{
				throw new FileNotFoundException("File not found: \"" + fileInfo.FullName + "\"", fileInfo.FullName);
			}
		}

		/// <summary>
		///     Gets a <see cref="System.IO.FileAttributes" /> object of the file on the path.
		/// </summary>
		/// <param name="path">The path to get the <see cref="System.IO.FileAttributes" />.</param>
		/// <returns>The <see cref="System.IO.FileAttributes" /> object of the file on the path.</returns>
		/// <exception cref="System.IO.FileNotFoundException">Thrown if the file on the path cannot be found.</exception>
		public static FileAttributes GetAttributes(string path) {
			// Only GetAttributes runs this check. The time getters below return whatever
			// LongFileInfo reports, with no not-found check.
			LongFileInfo info = new LongFileInfo(path);
			ThrowIfFileNotFound(info);
			return info.Attributes;
		}

		/// <summary>
		///     Gets a <see cref="System.DateTime"> DateTime</see> object that represents the local time the file or directory was created.
		/// </summary>
		/// <param name="path">The path of the file.</param>
		/// <returns>A <see cref="System.DateTime"> DateTime</see> structure set to the local creation date and time for the specified file or directory. This value is expressed in local time.</returns>
		public static DateTime GetCreationTime(string path) {
			return new LongFileInfo(path).CreationTime;
		}

		/// <summary>
		///     Gets a <see cref="System.DateTime"> DateTime</see> object that represents the date and time the file or directory was created expressed as Coordinated Universal Time (UTC).
		/// </summary>
		/// <param name="path">The path of the file.</param>
		/// <returns>A <see cref="System.DateTime"> DateTime</see> structure set to the UTC creation date and time for the specified file or directory. This value is expressed in UTC time.</returns>
		public static DateTime GetCreationTimeUtc(string path) {
			return new LongFileInfo(path).CreationTimeUtc;
		}

		/// <summary>
		///     Gets a <see cref="System.DateTime"> DateTime</see> object that represents the local time the file or directory was last accessed.
		/// </summary>
		/// <param name="path">The path of the file.</param>
		/// <returns>A <see cref="System.DateTime"> DateTime</see> structure set to the local date and time the file or directory was last accessed. This value is expressed in local time.</returns>
		public static DateTime GetLastAccessTime(string path) {
			return new LongFileInfo(path).LastAccessTime;
		}

		/// <summary>
		///     Gets a <see cref="System.DateTime"> DateTime</see> object that represents the date and time the file or directory was last accessed, expressed as Coordinated Universal Time (UTC).
		/// </summary>
		/// <param name="path">The path of the file or directory.</param>
		/// <returns> A <see cref="System.DateTime"> DateTime</see> structure set to the UTC date and time the file or directory was last accessed. This value is expressed in UTC time</returns>
		public static DateTime GetLastAccessTimeUtc(string path) {
			return new LongFileInfo(path).LastAccessTimeUtc;
		}

		/// <summary>
		///     Gets a <see cref="System.DateTime"> DateTime</see> object that represents the local time the file or directory was last written to.
		/// </summary>
		/// <param name="path">The path of the file or directory.</param>
		/// <returns>A <see cref="System.DateTime"> DateTime</see> structure set to the local date and time the file or directory was last written to. This value is expressed in local time.</returns>
		public static DateTime GetLastWriteTime(string path) {
			return new LongFileInfo(path).LastWriteTime;
		}

		/// <summary>
		///     Returns the date and time the specified file or directory was last written to.
		/// </summary>
		/// <param name="path">The path of the file or directory.</param>
		/// <returns>A <see cref="System.DateTime"> DateTime</see> structure set to the date and time the file or directory was last written to. This value is expressed as Coordinated Universal Time (UTC).</returns>
		public static DateTime GetLastWriteTimeUtc(string path) {
			return new LongFileInfo(path).LastWriteTimeUtc;
		}

		/// <summary>
		/// Deletes through the native call using the long Win32 form of the path. Any failure is
		/// raised against the normal form of the path.
		/// </summary>
		private static bool DeleteFile(string path) {
			bool result = Interop.DeleteFile(LongHelper.GetLongWin32Path(path));
			if (!result)
			{
				LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(path));
			}
			return result;
		}

		/// <summary>
		///     Moves a specified file to a new location, providing the option to specify a new file name.
		/// </summary>
		/// <param name="source">The name of the file to move.</param>
		/// <param name="destination">The new path for the file.</param>
		/// <returns>True if the file is moved succesfully; otherwise, false.</returns>
		public static bool Move(string source, string destination) {
			return MoveFile(source, destination);
		}

		internal static bool MoveFile(string source, string destination) {
			// How to: http://msdn.microsoft.com/en-us/library/windows/desktop/aa365239.aspx
			String normalizedSourcePath = LongHelper.GetLongWin32Path(source);
			String normalizedDestinationPath = LongHelper.GetLongWin32Path(destination);
			bool moved = false;
			// Both paths are first converted to their long Win32 form and their roots are compared
			// without regard to case, so "C:\a" and "c:\b" count as the same volume. Only then can
			// a plain native move be used.
			bool isSameVolume = LongPath.GetPathRoot(normalizedSourcePath).ToLower().Equals(LongPath.GetPathRoot(normalizedDestinationPath).ToLower());
			if (isSameVolume)
			{
				// Simple: Same volume
				moved = Interop.MoveFile(normalizedSourcePath, normalizedDestinationPath);
				if (!moved)
				{
					// A failed same-volume move is reported against the destination path,
					// converted back to its normal form.
					LongHelper.ThrowExceptionForHR(LongHelper.GetNormalPath(destination));
				}
			}
			else
			{
				// Complex: different volume, needs copy
				CopyFile(normalizedSourcePath, normalizedDestinationPath, false);
				// The source is deleted only after CopyFile has returned. If the copy raises an
				// error, this line never runs and the source stays in place.
				DeleteFile(normalizedSourcePath);
				// This branch reports success only once both the copy and the delete have returned
				// without raising an error.
				moved = true;
			}
			return moved;
		}

		/// <summary>
		///     Opens a <see cref="System.IO.FileStream" /> on the specified path with read/write access for the mode required, sharing only read access to the file being opened.
		/// </summary>
		/// <param name="path">The file to open.</param>
		/// <param name="mode">A <see cref="System.IO.FileMode" /> value that specifies whether a file is created if one does not exist, and determines whether the contents of existing files are retained or overwritten.</param>
		/// <returns>A <see cref="System.IO.FileStream" /> value that provides access to the opened file.</returns>
		public static FileStream Open(string path, FileMode mode) {
			// Read and write access is always requested here. With FileShare.Read, other openers
			// can read the file but not write it.
			return new FileStream(LongHelper.CreateFile(path, FileAccess.ReadWrite, FileShare.Read, mode), FileAccess.ReadWrite);
		}

		/// <summary>
		///     Opens a <see cref="System.IO.FileStream" /> on the specified path with the specified access for the mode required, sharing only read access to the file being opened.
		/// </summary>
		/// <param name="path">The file to open.</param>
		/// <param name="mode">A <see cref="System.IO.FileMode" /> value that specifies whether a file is created if one does not exist, and determines whether the contents of existing files are retained or overwritten.</param>
		/// <param name="access">A <see cref="System.IO.FileAccess" /> value that specifies the operations that can be performed on the file.</param>
		/// <returns>A <see cref="System.IO.FileStream" /> value that provides access to the opened file.</returns>
		public static FileStream Open(string path, FileMode mode, FileAccess access) {
			// The same access value goes to both the native handle and the FileStream, so the two
			// always match.
			return new FileStream(LongHelper.CreateFile(path, access, FileShare.Read, mode), access);
		}

		/// <summary>
		///     Opens a <see cref="System.IO.FileStream" /> on the specified path for the mode required with a level of access determined by the FileAccess value and a level of shared access determined by the FileShare value.
		/// </summary>
		/// <param name="path">The file to open.</param>
		/// <param name="mode">A <see cref="System.IO.FileMode" /> value that specifies whether a file is created if one does not exist, and determines whether the contents of existing files are retained or overwritten.</param>
		/// <param name="access">A <see cref="System.IO.FileAccess" /> value that specifies the operations that can be performed on the file.</param>
		/// <param name="share">A <see cref="System.IO.FileShare" /> value specifying the type of access other FileStream objects have to this file.</param>
		/// <returns>A <see cref="System.IO.FileStream" /> value that provides access to the opened file.</returns>
		public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) {
			// The mode, access and share values are passed through unchanged. Their meaning
			// follows the native create call made by LongHelper.CreateFile.
			return new FileStream(LongHelper.CreateFile(path, access, share, mode), access);
		}

		/// <summary>
		///     Opens an existing LongPath file for reading.
		/// </summary>
		/// <param name="path">The path to the file.</param>
		/// <returns>A read-only <see cref="System.IO.FileStream" /> on the specified path.</returns>
		public static FileStream OpenRead(string path) {
			// FileShare.ReadWrite lets other processes keep writing to the file while it is read.
			// FileMode.Open fails if the file does not exist.
			return new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read);
		}

		/// <summary>
		/// Opens an existing UTF-8 encoded LongPath file for reading.
		/// </summary>
		/// <param name="path">The LongPath file to be opened for reading.</param>
		/// <returns>A <see cref="System.IO.StreamReader" /> on the LongPath file.</returns>
		public static StreamReader OpenText(string path) {
			// The reader decodes with UTF-8, and it owns the stream. Disposing the reader closes
			// the file.
			return new StreamReader(new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read), Encoding.UTF8);
		}

		/// <summary>
		///     Opens a LongPath file for writing, creating it if it does not exist.
		/// </summary>
		/// <param name="path">The path to the file.</param>
		/// <returns>An unshared <see cref="System.IO.FileStream" /> object on the specified path with <see cref="System.IO.FileAccess.Write" /> access.</returns>
		public static FileStream OpenWrite(string path) {
			// OpenOrCreate keeps any existing content. Writing fewer bytes than the file already
			// holds leaves the old trailing bytes in place.
			return new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.OpenOrCreate), FileAccess.Write);
		}

		/// <summary>
		///     Opens a text file, reads all lines of the file into a <see cref="System.String">string</see> array, and then closes the file.
		///     <para>
		///         If you need to read lines from a file one at a time, instead use ReadLines() method.
		///     </para>
		/// </summary>
		/// <param name="path">The file to open for reading.</param>
		/// <returns>A <see cref="System.String">string</see> array containing all lines of the file, or null if the file is empty.</returns>
		public static string[] ReadAllLines(string path) {
			return ReadAllLines(path, Encoding.UTF8);
		}

		/// <summary>
		///     Opens a text file, reads all lines of the file into a <see cref="System.String">string</see> array, and then closes the file.
		///     <para>
		///         If you need to read lines from a file one at a time, instead use ReadLines() method.
		///     </para>
		/// </summary>
		/// <param name="path">The file to open for reading.</param>
		/// <param name="encoding">The <see cref="System.Text.Encoding">encoding</see> applied to the contents of the file.</param>
		/// <returns>A <see cref="System.String">string</see> array containing all lines of the file, or null if the file is empty.</returns>
		public static string[] ReadAllLines(string path, Encoding encoding) {
			using (FileStream stream = new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read))
			using (StreamReader reader = new StreamReader(stream, encoding))
			{
				List<string> line_list = new List<string>();
				// An empty file yields null rather than an empty array, so callers must handle
				// null.
				if (reader.EndOfStream)
				{
					return null;
				}
				// Each ReadLine strips the line terminator. A final terminator at the end of the
				// file does not add an empty last line.
				while (!reader.EndOfStream)
				{
					line_list.Add(reader.ReadLine());
				}
				return line_list.ToArray();
			}
		}

		/// <summary>
		/// Returns an enumerable collection of UTF-8 encoded lines of a LongPath text file.
		/// </summary>
		/// <param name="path">The file containing lines.</param>
		/// <returns>Lines of the LongPath file.</returns>
		public static IEnumerable<string> ReadLines(string path) {
			// This is an iterator, so the file is not opened until enumeration starts. The file
			// stays open, shared for read and write, until enumeration finishes or the enumerator
			// is disposed.
			using (FileStream stream = new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read))
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
			{
				while (!reader.EndOfStream)
				{
					yield return reader.ReadLine();
				}
			}
		}

		/// <summary>
		///     Opens a LongPath file, reads all lines of the file, and then closes the file.
		///     <para>
		///         If you need to read text file from a file one line at a time, instead use OpenText() method.
		///     </para>
		/// </summary>
		/// <param name="path">The file to open for reading.</param>
		/// <returns>A <see cref="System.String">string</see> containing all lines of the file.</returns>
		public static string ReadAllText(string path) {
			// UTF-8 is the encoding this overload uses to decode the file.
			return ReadAllText(path, Encoding.UTF8);
		}

		/// <summary>
		///     Opens a LongPath file, reads all lines of the file, and then closes the file.
		///     <para>
		///         If you need to read text file from a file one line at a time, instead use OpenText() method.
		///     </para>
		/// </summary>
		/// <param name="path">The file to open for reading.</param>
		/// <param name="encoding">The <see cref="System.Text.Encoding">encoding</see> applied to the contents of the file.</param>
		/// <returns>A <see cref="System.String">string</see> containing all lines of the file.</returns>
		public static string ReadAllText(string path, Encoding encoding) {
			using (FileStream stream = new FileStream(LongHelper.CreateFile(path, FileAccess.Read, FileShare.ReadWrite, FileMode.Open), FileAccess.Read))
			using (StreamReader reader = new StreamReader(stream, encoding))
			{
				// ReadToEnd returns an empty string for an empty file, unlike ReadAllLines, which
				// returns null.
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		///     Sets a <see cref="System.Security.AccessControl.FileSecurity" /> object on the specified path. [Not Implemented]
		/// </summary>
		/// <param name="path">The LongPath path of the source file.</param>
		/// <param name="filesecurity">The file security.</param>
		/// <exception cref="System.NotImplementedException">This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string. </exception>
		public static void SetAccessControl(string path, FileSecurity filesecurity) {
			throw new NotImplementedException("This method is not implemented because the class System.Security.AccessControl is intrinsically based on the literal string concept of a path string.");
		}

		/// <summary>
		///     Sets a <see cref="System.IO.FileAttributes" /> object on the specified path.
		/// </summary>
		/// <param name="path">The path to file to set the <see cref="System.IO.FileAttributes" />.</param>
		/// <param name="fileattributes">The file attributes.</param>
		public static void SetAttributes(string path, FileAttributes fileattributes) {
			// The attributes are set through LongFileInfo with no existence check in this method.
			LongFileInfo fileinfo = new LongFileInfo(path);
			fileinfo.Attributes = fileattributes;
		}

		/// <summary>
		///     Sets the date and time the file was created.
		/// </summary>
		/// <param name="path">The LongPath file for which to set the creation date and time information.</param>
		/// <param name="time">A <see cref="System.DateTime">DateTime</see> object containing the value to set for the creation date and time of path. This value is expressed in local time.</param>
		public static void SetCreationTime(string path, DateTime time) {
			// Local time is passed to LongFileInfo as given. The conversion to UTC is left to that
			// class.
			LongFileInfo fileinfo = new LongFileInfo(path);
			fileinfo.CreationTime = time;
		}

		/// <summary>
		///     Sets the date and time, in coordinated universal time (UTC), that the file was created.
		/// </summary>
		/// <param name="path">The LongPath file for which to set the creation date and time information.</param>
		/// <param name="time">A <see cref="System.DateTime">DateTime</see> object containing the value to set for the creation date and time of path. This value is expressed in UTC time.</param>
		public static void SetCreationTimeUtc(string path, DateTime time) {
			LongFileInfo fileinfo = new LongFileInfo(path);
			fileinfo.CreationTimeUtc = time;
		}

		/// <summary>
		///     Sets the date and time the file was last accessed.
		/// </summary>
		/// <param name="path">The LongPath file for which to set the access date and time information.</param>
		/// <param name="time">A <see cref="System.DateTime">DateTime</see> object containing the value to set for the last access date and time of path. This value is expressed in local time.</param>
		public static void SetLastAccessTime(string path, DateTime time) {
			LongFileInfo fileinfo = new LongFileInfo(path);
			fileinfo.LastAccessTime = time;
		}

		/// <summary>
		///     Sets the date and time, in coordinated universal time (UTC), that the file was last accessed.
		/// </summary>
		/// <param name="path">The LongPath file for which to set the access date and time information.</param>
		/// <param name="time">A <see cref="System.DateTime">DateTime</see> object containing the value to set for the last access date and time of path. This value is expressed in UTC time.</param>
		public static void SetLastAccessTimeUtc(string path, DateTime time) {
			LongFileInfo fileinfo = new LongFileInfo(path);
			fileinfo.LastAccessTimeUtc = time;
		}

		/// <summary>
		///     Sets the date and time the file was last written.
		/// </summary>
		/// <param name="path">The LongPath file for which to set the date and time information.</param>
		/// <param name="time">A <see cref="System.DateTime">DateTime</see> object containing the value to set for the last write date and time of path. This value is expressed in local time.</param>
		public static void SetLastWriteTime(string path, DateTime time) {
			LongFileInfo fileinfo = new LongFileInfo(path);
			fileinfo.LastWriteTime = time;
		}

		/// <summary>
		///     Sets the date and time, in coordinated universal time (UTC), that the file was last written.
		/// </summary>
		/// <param name="path">The LongPath file for which to set the date and time information.</param>
		/// <param name="time">A <see cref="System.DateTime">DateTime</see> object containing the value to set for the last write date and time of path. This value is expressed in UTC time.</param>
		public static void SetLastWriteTimeUtc(string path, DateTime time) {
			LongFileInfo fileinfo = new LongFileInfo(path);
			fileinfo.LastWriteTimeUtc = time;
		}

		/// <summary>
		/// Creates a new LongPath file, writes the specified byte array to the file, and then closes the file.
		/// </summary>
		/// <param name="path">The LongPath file to write to.</param>
		/// <param name="bytes">The bytes to write to the file.</param>
		public static void WriteAllBytes(string path, byte[] bytes) {
			// FileMode.CreateNew makes this call fail when the file already exists.
			using (FileStream stream = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.CreateNew), FileAccess.Write))
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				// BinaryWriter writes the raw array with no length prefix.
				writer.Write(bytes);
			}
		}


		/// <summary>
		///     Creates a new file, write the contents to the file, and then closes the file. If the target file already exists, it is overwritten.
		/// </summary>
		/// <param name="path">The file to write to.</param>
		/// <param name="contents">The string array to write to the file.</param>
		public static void WriteAllLines(string path, string[] contents) {
			WriteAllLines(path, contents, Encoding.UTF8);
		}

		/// <summary>
		///     Creates a new file, write the contents to the file, and then closes the file using the specified encoding. If the target file already exists, it is overwritten.
		/// </summary>
		/// <param name="path">The file to write to.</param>
		/// <param name="contents">The string array to write to the file.</param>
		/// <param name="encoding">An Encoding object that represents the character encoding applied to the string.</param>
		public static void WriteAllLines(string path, string[] contents, Encoding encoding) {
			// FileMode.Create truncates an existing file. Each line is followed by the writer's
			// newline, so the output ends with a newline when contents is not empty.
			using (FileStream stream = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.Create), FileAccess.Write))
			using (StreamWriter writer = new StreamWriter(stream, encoding))
			{
				// A null contents array throws when the foreach starts. By then the file has
				// already been created or truncated.
				foreach (string line in contents)
				{
					writer.WriteLine(line);
				}
			}
		}


		/// <summary>
		///     Creates a new file, write the contents to the file, and then closes the file. If the target file already exists, it is overwritten.
		/// </summary>
		/// <param name="path">The file to write to.</param>
		/// <param name="contents">The string to write to the file.</param>
		public static void WriteAllText(string path, string contents) {
			WriteAllText(path, contents, Encoding.UTF8);
		}

		/// <summary>
		///     Creates a new file using the specified encoding, write the contents to the file, and then closes the file. If the target file already exists, it is overwritten.
		/// </summary>
		/// <param name="path">The file to write to.</param>
		/// <param name="contents">The string to write to the file.</param>
		/// <param name="encoding">An Encoding object that represents the character encoding applied to the string.</param>
		public static void WriteAllText(string path, string contents, Encoding encoding) {
			using (FileStream stream = new FileStream(LongHelper.CreateFile(path, FileAccess.Write, FileShare.None, FileMode.Create), FileAccess.Write))
			using (StreamWriter writer = new StreamWriter(stream, encoding))
			{
				// The encoding may write a preamble before the text. For example, Encoding.UTF8
				// adds three bytes before the first character.
				writer.Write(contents);
			}
		}
	}
}
