using System;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;

namespace GalvoMex.Diagnostics.Tracing
{
    internal static class TraceX
    {
        private const string MapName = "GalvoMex.TraceX";
        private const string MutexName = "GalvoMex.TraceX.Mutex";
        private const int Capacity = 4 * 1024 * 1024;
        private const int HeaderSize = sizeof(int);

        private static readonly object _Lock = new object();
        private static MemoryMappedFile _File;
        private static Mutex _Mutex;
        private static int _OpenCount;

        internal static void OpenTraceFile()
        {
            lock (_Lock)
            {
                if (_OpenCount == 0)
                {
                    _File = MemoryMappedFile.CreateOrOpen(MapName, Capacity);
                    _Mutex = new Mutex(false, MutexName);
                }
                _OpenCount++;
            }
        }

        internal static void CloseTraceFile()
        {
            lock (_Lock)
            {
                if (_OpenCount == 0)
                    return;

                _OpenCount--;
                if (_OpenCount == 0)
                {
                    _File.Dispose();
                    _File = null;
                    _Mutex.Dispose();
                    _Mutex = null;
                }
            }
        }

        internal static void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            lock (_Lock)
            {
                // A logger that was disposed and registered again writes on: the file is reopened.
                if (_File == null)
                    OpenTraceFile();
                _Mutex.WaitOne();
                try
                {
                    using (var accessor = _File.CreateViewAccessor(0, Capacity))
                    {
                        int length = accessor.ReadInt32(0);
                        if (HeaderSize + length + bytes.Length > Capacity)
                            length = 0;
                        accessor.WriteArray(HeaderSize + length, bytes, 0, bytes.Length);
                        accessor.Write(0, length + bytes.Length);
                    }
                }
                finally
                {
                    _Mutex.ReleaseMutex();
                }
            }
        }

        internal static string Read()
        {
            lock (_Lock)
            {
                _Mutex.WaitOne();
                try
                {
                    using (var accessor = _File.CreateViewAccessor(0, Capacity))
                    {
                        int length = accessor.ReadInt32(0);
                        var bytes = new byte[length];
                        accessor.ReadArray(HeaderSize, bytes, 0, length);
                        accessor.Write(0, 0);
                        return Encoding.UTF8.GetString(bytes);
                    }
                }
                finally
                {
                    _Mutex.ReleaseMutex();
                }
            }
        }
    }
}
