using System;
using System.IO.MemoryMappedFiles;
using GalvoMex;

namespace ELROVAN.MemoryMappedFile
{
    /// <summary>
    /// A named memory-mapped file shared between processes: one side creates and writes it, the
    /// other opens the same name and reads it.
    /// </summary>
    public class SharedMemory
    {
        private System.IO.MemoryMappedFiles.MemoryMappedFile _memoryFile = null;

        /// <summary>
        /// Gets the number of bytes of the opened file
        /// </summary>
        public uint Size { get; private set; }

        /// <summary>
        /// Gets whether a file is open
        /// </summary>
        public bool FileExists
        {
            get
            {
                return _memoryFile != null;
            }
        }

        /// <summary>
        /// Creates the named file with the size, or opens an existing one when openExisting is set.
        /// </summary>
        public bool OpenMemoryFile(string name, uint size, bool openExisting)
        {
            CloseMemoryFile();

            try
            {
                if (openExisting)
                {
                    _memoryFile = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(name, MemoryMappedFileRights.Read);
                }
                else
                {
                    _memoryFile = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(name, size, MemoryMappedFileAccess.ReadWrite);
                }

                Size = size;
            }
            catch (Exception e)
            {
                Tracer.TraceError("Unable to open shared memory {0}: {1}", name, e.Message);
            }

            return FileExists;
        }

        public void Write(byte[] data)
        {
            using (MemoryMappedViewAccessor accessor = _memoryFile.CreateViewAccessor(0, Size, MemoryMappedFileAccess.Write))
            {
                accessor.WriteArray(0, data, 0, data.Length);
                accessor.Flush();
            }
        }

        public byte[] Read()
        {
            byte[] data = new byte[Size];

            using (MemoryMappedViewAccessor accessor = _memoryFile.CreateViewAccessor(0, Size, MemoryMappedFileAccess.Read))
            {
                accessor.ReadArray(0, data, 0, data.Length);
            }

            return data;
        }

        public void CloseMemoryFile()
        {
            if (_memoryFile != null)
            {
                _memoryFile.Dispose();
                _memoryFile = null;
            }

            Size = 0;
        }
    }
}
