using System;
using System.IO;
using System.Security.AccessControl;

namespace GalvoMex.IO {

	/// <summary>
	/// Represents a file on the file system and provides properties and instance methods for creating, copying, deleting,
	/// moving, and opening of files.
	/// </summary>
	public class LongFileInfo : LongFileSystemInfo {
		/// <summary>
		/// Initializes a new instance of the <see cref="LongFileInfo">LongFileInfo</see> class, which acts as a wrapper for
		/// a file path that supports the extended-length syntax.
		/// </summary>
		/// <param name="file">The fully qualified name of the new file, or the relative file name. Do not end the path with
		/// the directory separator character.</param>
		public LongFileInfo(string file) : base(file) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LongFileInfo">LongFileInfo</see> class.
		/// </summary>
		/// <param name="file">The fully qualified name of the file.</param>
		/// <param name="structFindData"> The initial file information.</param>
		internal LongFileInfo(string file, Interop.WIN32_FIND_DATAW structFindData) : base(file, structFindData) { }


		/// <summary>
		/// Creates a StreamWriter that appends text to the file represented by this instance of the 
		/// <see cref="LongFileInfo">LongFileInfo </see> class.
		/// </summary>
		/// <returns>A new StreamWriter.</returns>
		public StreamWriter AppendText() {
			// Text is added after the existing contents; the caller owns the writer and must
			// dispose it to flush and close the file.
			return LongFile.AppendText(_sFullName);
		}

		/// <summary>
		/// Copies an existing file to a new file, prohibiting overwriting.
		/// </summary>
		/// <param name="destinationfile">The name of the new file to copy to</param>
		/// <seealso cref="CopyTo(string, bool)"></seealso>
		public void CopyTo(string destinationfile) {
			// With overwrite false, copying onto an existing file does not replace it.
			CopyTo(destinationfile, false);
		}

		/// <summary>
		/// Copy a file from one location to another.
		/// </summary>
		/// <param name="destinationfile">The name of the new file to copy to</param>
		/// <param name="overwrite">true if the destination file can be overwritten; otherwise, false.</param>
		/// <seealso cref="CopyTo(string)"></seealso>
		public void CopyTo(string destinationfile, bool overwrite) {
			// Only the destination is converted to the extended-length form here; the source is
			// already the stored full name, so both ends of the copy can exceed the usual path
			// limit.
			LongFile.Copy(_sFullName, LongHelper.GetLongWin32Path(destinationfile), overwrite);
		}


		/// <summary>
		/// Creates or overwrites the file.
		/// </summary>
		/// <returns>A new FileStream object.</returns>
		public FileStream Create() {
			// Create replaces an existing file's contents; the caller owns the returned stream and
			// must dispose it to release the file.
			return LongFile.Create(_sFullName);
		}

		/// <summary>
		/// Creates or opens a file for writing text
		/// </summary>
		/// <returns>A StreamWriter that writes a new text file.</returns>
		public StreamWriter CreateText() {
			// The returned writer holds the file open until the caller disposes it.
			return LongFile.CreateText(_sFullName);
		}

		/// <summary>
		/// Decrypts a file that was encrypted using a File Encryption key
		/// </summary>
		/// <remarks>You can only decrypt files that were encrypted using your EFS key.</remarks>
		public void Decrypt() {
			// Decryption works only for the account whose encryption key was used, so a different
			// account's file will fail here.
			LongFile.Decrypt(_sFullName);
		}

		/// <summary>
		/// Encrypts a file so that only the account used to encrypt the file can decrypt it.
		/// </summary>
		public void Encrypt() {
			// After encryption, only the account that ran this call can read the file contents.
			LongFile.Encrypt(_sFullName);
		}

		/// <summary>
		/// Gets the windows discretionary access control list (DACL) of this object.
		/// </summary>
		/// <returns>A FileSecurity instance that encapsulates the access control rules for the file.</returns>
		public FileSecurity GetAccessControl() {
			return LongFile.GetAccessControl(_sFullName);
		}

		/// <summary>
		/// Get the access control list associated with the file.
		/// </summary>
		/// <param name="sections">The information about the security.</param>
		/// <returns>A FileSecurity instance that encapsulates the access control rules for the file.</returns>
		/// <seealso cref="System.Security.AccessControl.AccessControlSections" />
		public FileSecurity GetAccessControl(AccessControlSections sections) {
			// The sections value limits which parts of the security descriptor are read, such as
			// the owner or the access rules.
			return LongFile.GetAccessControl(_sFullName, sections);
		}

		/// <summary>
		/// Moves the file to a new location.
		/// </summary>
		/// <param name="destinationfile">The path to move the file to, which can be an relative or absolute path.</param>
		/// <returns>A <code>true</code> value if the file was moved; otherwise <code>false</code>.</returns>
		public bool MoveTo(string destinationfile) {
			// The destination goes to LongFile.MoveFile as given, without the extended-length
			// conversion that CopyTo applies, and the bool result is returned rather than thrown.
			return LongFile.MoveFile(_sFullName, destinationfile);
		}

		/// <summary>
		/// Opens a file in the specified mode.
		/// </summary>
		/// <param name="mode">A file stream <see cref="System.IO.FileMode" /> constant that determines how to open or create
		/// the file.</param>
		/// <returns>A file stream that encapsulates the file in the requested mode.</returns>
		/// <remarks> Options for the file mode include <code>FileMode.Create</code>,
		/// <code>FileMode.CreateNew</code>, <code>FileMode.Open</code>, <code>FileMode.OpenOrCreate</code>,
		/// <code>FileMode.Truncate</code>, and <code>FileMode.Append</code>. </remarks>
		/// <seealso cref="System.IO.FileMode" />
		public FileStream Open(FileMode mode) {
			// The mode alone decides whether an existing file is kept, truncated or appended to;
			// the caller disposes the returned stream.
			return LongFile.Open(_sFullName, mode);
		}

		/// <summary>
		/// Opens a file in the specified mode and access type.
		/// </summary>
		/// <param name="mode">A file stream <see cref="System.IO.FileMode" /> constant Specifying the mode (for example,
		/// Create or Append) in which to open the file.</param>
		/// <param name="access">A file stream <see cref="System.IO.FileAccess" /> constant Specifying whether to open the
		/// file as Read Only, Read/Write, or Write Only. </param>
		/// <returns>A file stream that encapsulates the file in the specified mode and with the specified file access.
		/// </returns>
		/// <seealso cref="System.IO.FileStream"/>
		/// <seealso cref="System.IO.FileMode"/>
		/// <seealso cref="System.IO.FileAccess"/>
		public FileStream Open(FileMode mode, FileAccess access) {
			// Access must fit the mode; for example, Append needs write access.
			return LongFile.Open(_sFullName, mode, access);
		}

		/// <summary>
		/// Opens a file in the specified mode, file access type, and file share.
		/// </summary>
		/// <param name="mode">A file stream <see cref="System.IO.FileMode" /> constants that determine how to open or create the
		/// file.</param>
		/// <param name="access">A file stream <see cref="System.IO.FileAccess" />  constant that determines how the file can
		/// be accessed.</param>
		/// <param name="share">A file stream <see cref="System.IO.FileShare" />constant that determines how the file will be
		/// shared by processes. </param>
		/// <returns>A file stream that encapsulates the file in the specified mode, with the specified access, and the file
		/// share.</returns>
		/// <seealso cref="System.IO.FileStream"/>
		/// <seealso cref="System.IO.FileMode"/>
		/// <seealso cref="System.IO.FileAccess"/>
		/// <seealso cref="System.IO.FileShare"/>
		public FileStream Open(FileMode mode, FileAccess access, FileShare share) {
			// The share value controls what other handles may do with the file while this stream
			// stays open.
			return LongFile.Open(_sFullName, mode, access, share);
		}

		/// <summary>
		/// Creates a read-only FileStream.
		/// </summary>
		/// <returns>An IO.FileStream with read-only permission. </returns>
		public FileStream OpenRead() {
			// Other writers are governed by the share mode LongFile.OpenRead chooses; the stream
			// is the caller's to dispose.
			return LongFile.OpenRead(_sFullName);
		}

		/// <summary>
		/// Create a <see cref="System.IO.StreamReader">StreamReader</see> that reads from an existing text file.
		/// </summary>
		/// <returns>A <see cref="System.IO.StreamReader">StreamReader</see> for the file.</returns>
		public StreamReader OpenText() {
			// The reader keeps the file open until disposed.
			return LongFile.OpenText(_sFullName);
		}

		/// <summary>
		/// Creates a <see cref="System.IO.FileStream">FileStream</see> object with write permissions.
		/// </summary>
		/// <returns>A <see cref="System.IO.FileStream">FileStream</see> object with write permissions.</returns>
		public FileStream OpenWrite() {
			// The stream is the caller's to dispose, which releases the file.
			return LongFile.OpenWrite(_sFullName);
		}


		/// <summary>
		/// Replaces the contents of a file specified by the current Long Path object with the contents of the file identified
		/// by the specified path.
		/// </summary>
		/// <param name="destination"> The name of the file that replaces the original file.</param>
		/// <param name="backupfilename">The name of the file that acts as a backup copy of the file being replaced.</param>
		/// <returns>FileInfo A FileInfo class instance for the original file.</returns>
		public LongFileInfo Replace(string destination, string backupfilename) {
			throw new NotImplementedException(SR.GetString(SR.NotImplemented));
		}

		/// <summary>
		/// Replaces the contents of a file specified by the current Long Path object with the contents of the file identified
		/// by the specified path.
		/// </summary>
		/// <param name="destination">The name of the file that replaces the original file.</param>
		/// <param name="backupfilename">The name of the file that acts as a backup copy of the file being replaced.</param>
		/// <param name="ignoremetadataerror">Specify true to ignore the merge errors that occur while replacing the file
		/// encrypted, compressed; otherwise, false.</param>
		/// <returns>FileInfo A FileInfo class instance for the original file.</returns>
		public LongFileInfo Replace(string destination, string backupfilename, bool ignoremetadataerror) {
			throw new NotImplementedException(SR.GetString(SR.NotImplemented));
		}

		/// <summary>
		/// Applies Windows access control security to a file.
		/// </summary>
		/// <param name="filesecurity">A FileSecurity object that describes an access control list (ACL) entry for the file.
		/// </param>
		/// <seealso cref="System.IO.File.SetAccessControl(string, FileSecurity)"/>
		public void SetAccessControl(FileSecurity filesecurity) {
			// The given rules are written onto the file at its stored full name.
			LongFile.SetAccessControl(_sFullName, filesecurity);
		}

		/// <summary>
		/// Gets an instance of a parent directory.
		/// </summary>
		/// <returns> A LongDirectory object representing the parent directory of this file.</returns>
		public new LongDirectoryInfo Directory {
			// The parent is built from the stored full name on every get, so each access returns a
			// new LongDirectoryInfo instance.
			get { return new LongDirectoryInfo(LongPath.GetDirectoryName(_sFullName)); }
		}


		/// <summary>
		/// Gets the file's directory path.
		/// </summary>
		/// <returns>A string containing the file's directory path.</returns>
		public string DirectoryName {
			// The directory part of the stored extended-length name is converted back to a normal
			// path for display or for APIs that expect ordinary paths.
			get { return LongHelper.GetNormalPath(LongPath.GetDirectoryName(_sFullName)); }
		}

		/// <summary>
		/// Gets a Boolean value determining whether the current file is read-only.
		/// </summary>
		/// <returns>A value of true if the file is read-only; otherwise, false.</returns>
		public new bool IsReadOnly {
			get {
				// Refresh runs first so the flag reflects the file as it is now, not the
				// attributes cached when this instance was built or last read.
				Refresh();
				// Only the ReadOnly bit is tested, so other attributes such as Hidden or Archive
				// do not affect the result.
				return (Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
			}
		}
	}
}
