using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalvoMex;

namespace ELROVAN.OperatingSystem.Printing
{
    /// <summary>
    /// A printer by its full name: a local printer name or a network printer as
    /// \\server\printer. Network printers are connected to and disconnected from this user.
    /// </summary>
    public class Printer
    {
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool AddPrinterConnection(string pName);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DeletePrinterConnection(string pName);

        public Printer(string fullName) : this(fullName, DeviceConnectMethod.Normal)
        {
        }

        public Printer(string name, DeviceConnectMethod connectMethod)
        {
            FullName = name;
            ConnectMethod = connectMethod;
        }

        public string FullName { get; private set; }

        public DeviceConnectMethod ConnectMethod { get; private set; }

        /// <summary>
        /// A local printer is installed already and needs no connection. The spooler makes a
        /// network connection before AddPrinterConnection returns, so isCreatingConnection is only
        /// true for a connection the spooler reports as still pending.
        /// </summary>
        public bool AddConnection(out bool isCreatingConnection)
        {
            isCreatingConnection = false;
            if (ConnectMethod == DeviceConnectMethod.Local)
            {
                return true;
            }

            bool result = AddPrinterConnection(FullName);
            if (!result)
            {
                int error = Marshal.GetLastWin32Error();
                isCreatingConnection = error == ERROR_IO_PENDING;
                Tracer.TraceError("Connecting printer {0} failed: {1}", FullName, new Win32Exception(error).Message);
            }
            return result;
        }

        /// <summary>
        /// Removes this user's connection to a network printer; a local printer has none.
        /// </summary>
        public bool RemoveConnection()
        {
            if (ConnectMethod == DeviceConnectMethod.Local)
            {
                return false;
            }

            bool result = DeletePrinterConnection(FullName);
            if (!result)
            {
                Tracer.TraceError("Disconnecting printer {0} failed: {1}", FullName, new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }
            return result;
        }

        public override string ToString()
        {
            return FullName;
        }

        private const int ERROR_IO_PENDING = 997;
    }
}
