using System;
using System.IO;

namespace GalvoMex.IO
{
    public abstract class LongFileSystemInfo
    {
        protected string _sFullName;

        protected LongFileSystemInfo(string path)
        {
            _sFullName = LongHelper.GetLongWin32Path(path);
        }

        internal LongFileSystemInfo(string path, Interop.WIN32_FIND_DATAW findData)
            : this(path)
        {
        }

        public string FullName
        {
            get
            {
                return LongHelper.GetNormalPath(_sFullName);
            }
        }

        public virtual string Name
        {
            get
            {
                return LongPath.GetFileName(FullName);
            }
        }

        public virtual bool Exists
        {
            get
            {
                return LongHelper.PathExists(_sFullName);
            }
        }

        public long Length
        {
            get
            {
                return new FileInfo(_sFullName).Length;
            }
        }

        public FileAttributes Attributes
        {
            get
            {
                return LongHelper.PathExists(_sFullName) ? File.GetAttributes(_sFullName) : (FileAttributes)0;
            }
            set
            {
                File.SetAttributes(_sFullName, value);
            }
        }

        public DateTime CreationTime
        {
            get { return CreationTimeUtc.ToLocalTime(); }
            set { CreationTimeUtc = value.ToUniversalTime(); }
        }

        public DateTime CreationTimeUtc
        {
            get { return IsDirectory ? Directory.GetCreationTimeUtc(_sFullName) : File.GetCreationTimeUtc(_sFullName); }
            set
            {
                if (IsDirectory)
                    Directory.SetCreationTimeUtc(_sFullName, value);
                else
                    File.SetCreationTimeUtc(_sFullName, value);
            }
        }

        public DateTime LastAccessTime
        {
            get { return LastAccessTimeUtc.ToLocalTime(); }
            set { LastAccessTimeUtc = value.ToUniversalTime(); }
        }

        public DateTime LastAccessTimeUtc
        {
            get { return IsDirectory ? Directory.GetLastAccessTimeUtc(_sFullName) : File.GetLastAccessTimeUtc(_sFullName); }
            set
            {
                if (IsDirectory)
                    Directory.SetLastAccessTimeUtc(_sFullName, value);
                else
                    File.SetLastAccessTimeUtc(_sFullName, value);
            }
        }

        public DateTime LastWriteTime
        {
            get { return LastWriteTimeUtc.ToLocalTime(); }
            set { LastWriteTimeUtc = value.ToUniversalTime(); }
        }

        public DateTime LastWriteTimeUtc
        {
            get { return IsDirectory ? Directory.GetLastWriteTimeUtc(_sFullName) : File.GetLastWriteTimeUtc(_sFullName); }
            set
            {
                if (IsDirectory)
                    Directory.SetLastWriteTimeUtc(_sFullName, value);
                else
                    File.SetLastWriteTimeUtc(_sFullName, value);
            }
        }

        private bool IsDirectory
        {
            get
            {
                return Directory.Exists(_sFullName);
            }
        }

        public void Refresh()
        {
        }

        public virtual bool Delete()
        {
            LongFile.Delete(_sFullName);
            return true;
        }
    }
}
