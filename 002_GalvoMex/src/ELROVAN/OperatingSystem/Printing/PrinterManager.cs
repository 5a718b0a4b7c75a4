using Microsoft.Win32;
using GalvoMex;
using ELROVAN.OperatingSystem.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ELROVAN.OperatingSystem.Printing
{
    /// <summary>
    /// This class manages the installation and removal of network printers
    /// </summary>
    public static partial class PrinterManager
    {
        private const string REGISTRYKEY_PRINTERDEFAULTDEVICE = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows";
        private const string REGISTRYVAL_DEVICE = "Device";
        /// <summary>
        /// The two-call buffer-sizing pattern in GetPrinters and GetDefaultPrinter expects this
        /// error code from its first call.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;
        private const string FORCEPRINTERCONNECTIONS = "ForcePrinterConnections";
        private const string PRINTERSCONNECTIONS = @"Printers\Connections";
        private const string YES = "yes";

        #region Win32 Declarations
        /// <summary>
        /// With CharSet.Auto, the LPTStr fields and the API calls are marshalled as UTF-16 on
        /// Windows NT-based systems.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        [FlagsAttribute()]
        public enum PrinterEnumFlags
        {
            PRINTER_ENUM_DEFAULT = 0x00000001,
            PRINTER_ENUM_LOCAL = 0x00000002,
            PRINTER_ENUM_CONNECTIONS = 0x00000004,
            /// <summary>
            /// This has the same value as PRINTER_ENUM_CONNECTIONS, so the two flags are
            /// interchangeable.
            /// </summary>
            PRINTER_ENUM_FAVORITE = 0x00000004,
            PRINTER_ENUM_NAME = 0x00000008,
            PRINTER_ENUM_REMOTE = 0x00000010,
            PRINTER_ENUM_SHARED = 0x00000020,
            PRINTER_ENUM_NETWORK = 0x00000040,
            PRINTER_ENUM_EXPAND = 0x00004000,
            PRINTER_ENUM_CONTAINER = 0x00008000,
            PRINTER_ENUM_ICONMASK = 0x00ff0000,
            PRINTER_ENUM_ICON1 = 0x00010000,
            PRINTER_ENUM_ICON2 = 0x00020000,
            PRINTER_ENUM_ICON3 = 0x00040000,
            PRINTER_ENUM_ICON4 = 0x00080000,
            PRINTER_ENUM_ICON5 = 0x00100000,
            PRINTER_ENUM_ICON6 = 0x00200000,
            PRINTER_ENUM_ICON7 = 0x00400000,
            PRINTER_ENUM_ICON8 = 0x00800000,
            PRINTER_ENUM_HIDE = 0x01000000,
        }

        /// <summary>
        /// Field order and types must match the native PRINTER_INFO_2 exactly. PtrToStructure and
        /// the Marshal.SizeOf stride in GetPrinters both depend on this layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_INFO_2
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pServerName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPrinterName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pShareName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPortName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDriverName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pComment;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pLocation;
            public IntPtr pDevMode;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pSepFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPrintProcessor;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDatatype;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int pcchBuffer);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool SetDefaultPrinter(string printerName);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool EnumPrinters(PrinterEnumFlags Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        [DllImport("winspool.drv", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern int ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool GetPrinter(IntPtr hPrinter, uint dwLevel, IntPtr pPrinter, uint dwBuf, ref uint dwNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);
        #endregion

        /// <summary>
        /// Gets all the printers defined for this workstation
        /// </summary>
        /// <param name="flags">Printer enumeration flags</param>
        /// <returns>A list of printers</returns>
        private static PRINTER_INFO_2[] GetPrinters(PrinterEnumFlags flags)
        {
            uint bytesNeeded = 0;
            uint printerCount = 0;

            // first call: get the size of the buffer
            if (EnumPrinters(flags
                                        , null          // name
                                        , 2             // printer info level
                                        , IntPtr.Zero   // buffer     
                                        , 0             // size of buffer
                                        , ref bytesNeeded   // number of bytes needed for all data
                                        , ref printerCount  // number of entries that can fit in buffer
                                        ) == true)
                return null;

            int lastError = Marshal.GetLastWin32Error();

            // Any failure other than "buffer too small" is a real error and is thrown at once.
            if (lastError != ERROR_INSUFFICIENT_BUFFER)
                throw new Win32Exception(lastError);

            PRINTER_INFO_2[] infos = null;

            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = Marshal.AllocHGlobal((int)bytesNeeded);

                // The size is reported in bytes, not as a record count. bytesNeeded covers both
                // the records and their string data.
                if (EnumPrinters(flags
                                        , null          // name
                                        , 2             // printer info level
                                        , ptr           // buffer      
                                        , bytesNeeded   // size of buffer
                                        , ref bytesNeeded   // number of bytes needed for all data
                                        , ref printerCount  // number of entries that can fit in buffer
                                        ) == false)
                    lastError = Marshal.GetLastWin32Error();
                else
                {
                    Type type = typeof(PRINTER_INFO_2);
                    int offset = Marshal.SizeOf(type);
                    // The buffer starts with printerCount fixed-size PRINTER_INFO_2 records laid
                    // end to end, so each step advances by Marshal.SizeOf. The strings they point
                    // to sit later in the same buffer.
                    IntPtr current = ptr;
                    uint i = 0;
                    infos = new PRINTER_INFO_2[printerCount]; // create the array with the correct number of printers

                    while (i < printerCount)
                    {
                        // PtrToStructure copies the strings into managed memory here. This must
                        // happen before the buffer is freed in the finally block.
                        infos[i] = (PRINTER_INFO_2)Marshal.PtrToStructure(current, type);
                        current = current + offset;
                        i++;
                    }
                }
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptr);
            }

            // infos stays null only when the second EnumPrinters call failed, so lastError holds
            // that call's error.
            if (infos == null)
                throw new Win32Exception(lastError);

            return infos;
        }

        /// <summary>
        /// Gets all network and local printers defined on this machine
        /// </summary>
        /// <returns>A list of printers</returns>
        public static List<Printer> GetPrinters()
        {
            List<Printer> printers = new List<Printer>();
            // Connections are listed first and local printers after them, and the returned list
            // keeps that order.
            PRINTER_INFO_2[] infos = GetPrinters(PrinterEnumFlags.PRINTER_ENUM_CONNECTIONS);

            // GetPrinters(flags) returns null when there is nothing to enumerate, so each result
            // is checked before use.
            if (infos != null)
            {
                for (int i = 0; i < infos.Length; i++)
                {
                    PRINTER_INFO_2 info = infos[i];
                    printers.Add(new Printer(info.pPrinterName));
                }
            }

            // ok, now see if there are any local printers
            infos = GetPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL);

            if (infos != null)
            {
                // get local printers
                foreach (PRINTER_INFO_2 info in infos)
                {
                    Printer printer = new Printer(info.pPrinterName);
                    printers.Add(printer);
                }
            }

            return printers;
        }

        /// <summary>
        /// Method that connects printers if they are not connected yet.
        /// </summary>
        /// <param name="printers">Printer to add.</param>
        /// <returns>List of the printers connected.</returns>
        public static List<Printer> AddPrinters(List<Printer> printers)
        {
            if (printers == null)
                return null;

            // This snapshot is taken once, before any connection is added. Printers connected
            // during the loop are caught only by the _activePrinters check.
            var _printersActive = GetPrinters();

            var _activePrinters = new List<Printer>();

            foreach (Printer printer in printers)
            {
                // ---------------------------------------------------------------------
                // Connection of this printer, only if not already handled or connected
                if (!_activePrinters.Exists(p => p.FullName.Equals(printer.FullName)) && !_printersActive.Exists(p => p.FullName.Equals(printer.FullName)))
                {
                    var _printerConnection = printer.AddConnection(out bool _isCreatingConnection);

                    // A printer counts as connected only when AddConnection succeeds and does not
                    // report a connection still being created, so pending connections are left out
                    // of the result.
                    if (_printerConnection && !_isCreatingConnection)
                    {
                        _activePrinters.Add(printer);
                    }
                }
            }

            return _activePrinters;
        }

        /// <summary>
        /// Adds a printer
        /// </summary>
        /// <param name="printer">The printer to add</param>
        public static List<Printer> AddPrinter(Printer printer)
        {
            List<Printer> printers = new List<Printer>();
            printers.Add(printer);

            // A single printer is wrapped in a list so that it goes through the same path as bulk
            // adds.
            return AddPrinters(printers);
        }

        /// <summary>
        /// Returns a print name. If no local name is defined, returns
        /// the passed printerName, which should be a UNC.
        /// </summary>
        /// <param name="printerName">The printer name to look up</param>
        /// <returns>The printer name</returns>
        public static string GetPrinterName(string printerName)
        {
            IntPtr printerHandle;
            PRINTER_DEFAULTS printerDefaults;
            uint bufferedBytes;
            bool success = false;
            IntPtr pIntPtr = IntPtr.Zero;
            PRINTER_INFO_2 printerInfo;

            Tracer.Trace(ey.acf(1931), printerName);

            printerDefaults = new PRINTER_DEFAULTS();
            // The OpenPrinter result is not checked. When the name cannot be opened, the
            // GetPrinter size query reports 0 bytes and the method falls through to return the
            // input name.
            OpenPrinter(printerName, out printerHandle, ref printerDefaults);

            bufferedBytes = 0;
            // This call is only meant to obtain the size, so its false result is expected. A
            // nonzero bufferedBytes is the real signal.
            success = GetPrinter(printerHandle, 2, IntPtr.Zero, 0, ref bufferedBytes);

            // GetPrinter will always fail since dwBuf = 0
            if (bufferedBytes != 0)
            {
                try
                {
                    pIntPtr = Marshal.AllocHGlobal((Int32)bufferedBytes);
                    success = GetPrinter(printerHandle, 2, pIntPtr, bufferedBytes, ref bufferedBytes);
                    if (success == true)
                    {
                        printerInfo = (PRINTER_INFO_2)(Marshal.PtrToStructure(pIntPtr, typeof(PRINTER_INFO_2)));
                        Tracer.Trace(ey.acf(1957), printerInfo.pPrinterName);
                        // The handle is closed on this early-return path as well, because the
                        // closing call after the if block is not reached from here.
                        ClosePrinter(printerHandle);
                        return printerInfo.pPrinterName;
                    }
                }
                finally
                {
                    if (pIntPtr != IntPtr.Zero)
                        Marshal.FreeHGlobal(pIntPtr);
                }
            }

            ClosePrinter(printerHandle);
            Tracer.Trace(ey.acf(1983), printerName);
            return printerName;
        }

        /// <summary>
        /// Removes the connections of the given printers
        /// </summary>
        /// <param name="printers">The printers to remove</param>
        /// <returns>The removed printers</returns>
        public static List<Printer> RemovePrinters(List<Printer> printers)
        {
            // Where is lazy, so RemoveConnection runs for each printer only as ToList enumerates.
            // The result holds just the printers whose removal returned true. A null list gives
            // null.
            return printers == null ? null : printers.Where(printer => printer.RemoveConnection()).ToList();
        }

        /// <summary>
        /// Gets the current default printer
        /// </summary>
        /// <returns>The default printer, or null if there is none</returns>
        public static Printer GetDefaultPrinter()
        {
            Printer defaultPrinter = null;

            try
            {
                int bufferSize = 0;
                bool callSuccess = false;

                // first call: get buffer size (store in size)
                if (GetDefaultPrinter(null, ref bufferSize))
                    return defaultPrinter;

                int lastError = Marshal.GetLastWin32Error();

                if (lastError == ERROR_INSUFFICIENT_BUFFER)
                {
                    StringBuilder stringbuffer = new StringBuilder(bufferSize);

                    // second call: get actual value (cannot use lastError because it resets on success)
                    callSuccess = GetDefaultPrinter(stringbuffer, ref bufferSize);
                    if (callSuccess == true)
                        defaultPrinter = new Printer(stringbuffer.ToString());
                    else
                        lastError = Marshal.GetLastWin32Error();
                }

                // callSuccess is still false here both when the second call failed and when the
                // first call failed with an unexpected error.
                if (callSuccess == false)
                {
                    // ERROR_FILE_NOT_FOUND (2) means no default printer is set. That is an
                    // expected state, so it returns null without a warning.
                    if (lastError == 2) // ERROR_FILE_NOT_FOUND: there's no printer connected to the system as default yet, so don't complain at those cases...
                        return null;

                    Tracer.TraceWarning(ey.acf(2156) + lastError);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex); }

            return defaultPrinter;
        }

        /// <summary>
        /// Removes the default printer; there's no Win32API call for this, so the default device value is removed from the registry
        /// </summary>
        public static void RemoveDefaultPrinter()
        {
            // Passing null sends MakeDefaultPrinter to its registry-deletion branch. connectFirst
            // is false because there is nothing to connect.
            MakeDefaultPrinter(null, connectFirst: false, notifyRunningPrograms: true);
        }

        /// <summary>
        /// Changes the default printer
        /// </summary>
        /// <param name="printer">Printer to change to, null to remove any default printer</param>
        /// <param name="connectFirst">Set to true when the printer must be connected</param>
        /// <param name="notifyRunningPrograms">if set to <c>true</c>, this function notifies all running programs that settings have changed</param>
        /// <returns>The default printer after the operation</returns>
        public static Printer MakeDefaultPrinter(Printer printer, bool connectFirst = true, bool notifyRunningPrograms = true)
        {
            if (printer != null && !String.IsNullOrWhiteSpace(printer.FullName))
            {
                if (connectFirst)
                {
                    List<Printer> connectedPrinters = GetPrinters();
                    // This is an exact, case-sensitive comparison of full names. A printer listed
                    // under different casing is treated as absent and gets connected again.
                    if (!connectedPrinters.Exists(p => p.FullName.Equals(printer.FullName)))
                        printer.AddConnection(out bool addWasSuccessFul);
                }

                // The single & makes SetDefaultPrinter run even when notifyRunningPrograms is
                // false. The notice is sent only when both are true.
                bool success = SetDefaultPrinter(printer.FullName) & notifyRunningPrograms;

                if (success)
                {
                    OSUtils.SettingsChangedNotice();
                }
            }
            else
            {
                // remove the default printer
                // there's no Win32API call to set an empty default printer, so the value is removed from the registry
                RegistryOperations.DeleteValue(RegistryHive.CurrentUser, ey.acf(2068), ey.acf(2251));
            }

            // The default is read back rather than assumed, so the caller sees what the spooler
            // actually holds. This is null when none is set.
            return GetDefaultPrinter();
        }
    }
}
