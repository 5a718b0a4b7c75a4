/*
 * Gives a single file a path-based object wrapper. Each operation hands the full path held by the
 * base class (_sFullName) to the matching static LongFile method, so the wrapper keeps no file
 * handle or state of its own. Destination paths need different handling: CopyTo turns its
 * destination into the long Win32 form before the call, while MoveTo passes its destination on
 * unchanged. The directory properties derive the parent path from the stored full name each time
 * they are read, and IsReadOnly refreshes the cached attributes before testing them.
 */
#region Using Directives
using System;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
#endregion

namespace GalvoMex.IO
{
    public class LongFileInfo : LongFileSystemInfo
    {
        public LongFileInfo(string file) : base(file) { }

        /// <summary>
        /// Builds the instance from data already returned by a directory enumeration, so the base
        /// can fill its state without querying the file again.
        /// </summary>
        internal LongFileInfo(string file, Interop.WIN32_FIND_DATAW structFindData) : base(file, structFindData) { }

        public StreamWriter AppendText()
        {
            return LongFile.AppendText(_sFullName);
        }

        public void CopyTo(string destinationfile)
        {
            CopyTo(destinationfile, false);
        }

        public void CopyTo(string destinationfile, bool overwrite)
        {
            // Only the destination is converted to long Win32 form here; the source is already the
            // stored full name.
            LongFile.Copy(_sFullName, LongHelper.GetLongWin32Path(destinationfile), overwrite);
        }

        public FileStream Create()
        {
            return LongFile.Create(_sFullName);
        }

        public StreamWriter CreateText()
        {
            return LongFile.CreateText(_sFullName);
        }

        public void Decrypt()
        {
            LongFile.Decrypt(_sFullName);
        }

        public void Encrypt()
        {
            LongFile.Encrypt(_sFullName);
        }

        public FileSecurity GetAccessControl()
        {
            return LongFile.GetAccessControl(_sFullName);
        }

        public FileSecurity GetAccessControl(AccessControlSections sections)
        {
            return LongFile.GetAccessControl(_sFullName, sections);
        }

        /// <summary>
        /// The destination is passed as given, not converted, and the result reports success
        /// instead of throwing.
        /// </summary>
        public bool MoveTo(string destinationfile)
        {
            return LongFile.MoveFile(_sFullName, destinationfile);
        }

        public FileStream Open(FileMode mode)
        {
            return LongFile.Open(_sFullName, mode);
        }

        public FileStream Open(FileMode mode, FileAccess access)
        {
            return LongFile.Open(_sFullName, mode, access);
        }

        public FileStream Open(FileMode mode, FileAccess access, FileShare share)
        {
            return LongFile.Open(_sFullName, mode, access, share);
        }

        public FileStream OpenRead()
        {
            return LongFile.OpenRead(_sFullName);
        }

        public StreamReader OpenText()
        {
            return LongFile.OpenText(_sFullName);
        }

        public FileStream OpenWrite()
        {
            return LongFile.OpenWrite(_sFullName);
        }

        public void SetAccessControl(FileSecurity filesecurity)
        {
            LongFile.SetAccessControl(_sFullName, filesecurity);
        }

        public LongDirectoryInfo Directory
        {
            get
            {
                LongDirectoryInfo returnvalue = null;
                // A new wrapper is built on each read from the raw parent path, without the
                // GetNormalPath step that DirectoryName applies.
                returnvalue = new LongDirectoryInfo(LongPath.GetDirectoryName(_sFullName));
                return returnvalue;
            }
        }

        public string DirectoryName
        {
            get
            {
                String returnvalue = string.Empty;
                // The parent path is converted back to normal form, so callers get a conventional
                // path string rather than the long Win32 form.
                returnvalue = LongHelper.GetNormalPath(LongPath.GetDirectoryName(_sFullName));
                return returnvalue;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                bool returnvalue = false;
                // Refresh runs first so the answer reflects the file's current attributes rather
                // than values cached when this object was created.
                Refresh();
                if ((Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) { returnvalue = true; }
                return returnvalue;
            }
        }
    }
}
