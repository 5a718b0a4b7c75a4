using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using GalvoMex;
using ELROVAN.OperatingSystem.Utils;

namespace ELROVAN.OperatingSystem.Printing
{
    /// <summary>
    /// Classe finanlizzata a gestire l'utilizzo e l'installazione di stampanti
    /// </summary>
    public static class PrinterManager
    {
        #region Private Constants

        private const string REGISTRYKEY_PRINTERDEFAULTDEVICE = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows";
        private const string REGISTRYVAL_DEVICE = "Device";

        /// <summary>
        /// Win32 error 122, returned by the probe calls that ask for the required buffer size.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 0x7a;
        private const int ERROR_FILE_NOT_FOUND = 2;

        private const string FORCEPRINTERCONNECTIONS = "ForcePrinterConnections";
        private const string PRINTERSCONNECTIONS = @"Printers\Connections";
        private const string YES = @"yes";

        #endregion Private Constants

        #region Public Enums

        /// <summary>
        /// Values are combined bitwise for EnumPrinters. PRINTER_ENUM_FAVORITE has the same value
        /// as PRINTER_ENUM_CONNECTIONS.
        /// </summary>
        [Flags]
        public enum PrinterEnumFlags
        {
            /// <summary>
            /// If PRINTER_ENUM_DEFAULT is the only flag set, the function enumerates the local printer if there is one, otherwise, it enumerates printers from all print providers. To get per-user printer connections, specify the PRINTER_ENUM_CONNECTIONS flag.
            /// </summary>
            PRINTER_ENUM_DEFAULT = 0x00000001,

            /// <summary>
            /// Specifies a local printer.
            /// </summary>
            PRINTER_ENUM_LOCAL = 0x00000002,

            /// <summary>
            /// Connessioni a stampanti dell'utente corrente
            /// </summary>
            PRINTER_ENUM_CONNECTIONS = 0x00000004,
            /// <summary>
            /// Stampanti preferite (stesso valore di PRINTER_ENUM_CONNECTIONS)
            /// </summary>
            PRINTER_ENUM_FAVORITE = 0x00000004,

            /// <summary>
            /// Enumera la stampante indicata dal nome
            /// </summary>
            PRINTER_ENUM_NAME = 0x00000008,
            PRINTER_ENUM_REMOTE = 0x00000010,

            /// <summary>
            /// Stampanti condivise
            /// </summary>
            PRINTER_ENUM_SHARED = 0x00000020,

            /// <summary>
            /// Stampanti in rete
            /// </summary>
            PRINTER_ENUM_NETWORK = 0x00000040,

            /// <summary>
            /// The pszName parameter is a higher-level name.
            /// </summary>
            PRINTER_ENUM_EXPAND = 0x00004000,

            /// <summary>
            ///  contains a list of items
            /// </summary>
            PRINTER_ENUM_CONTAINER = 0x00008000,

            /// <summary>
            /// The mask covers the ICON1 through ICON8 bits, 0x00010000 to 0x00800000.
            /// </summary>
            PRINTER_ENUM_ICONMASK = 0x00ff0000,	// Mask for all types of icons
            PRINTER_ENUM_ICON1 = 0x00010000,
            PRINTER_ENUM_ICON2 = 0x00020000,
            PRINTER_ENUM_ICON3 = 0x00040000,
            PRINTER_ENUM_ICON4 = 0x00080000,
            PRINTER_ENUM_ICON5 = 0x00100000,
            PRINTER_ENUM_ICON6 = 0x00200000,
            PRINTER_ENUM_ICON7 = 0x00400000,
            PRINTER_ENUM_ICON8 = 0x00800000,

            PRINTER_ENUM_HIDE = 0x01000000
        }

        #endregion Public Enums

        #region Public Structs

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_DEFAULTS
        {
            /// <summary>
            /// Layout must match the native struct field for field. Reordering or retyping a field
            /// shifts every field after it.
            /// </summary>
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public Int32 DesiredAccess;
        }

        /// <summary>
        /// Struct for API call
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_INFO_2
        {
            /// <summary>
            /// Fields are marshalled in declaration order to match the native PRINTER_INFO_2
            /// layout. Moving, adding or removing a field breaks PtrToStructure and the stride used
            /// in GetPrinters.
            /// </summary>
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

        #endregion Public Structs

        #region Private Methods - Import

        [DllImport("winspool.drv", EntryPoint = "GetDefaultPrinter", CallingConvention = CallingConvention.StdCall, SetLastError=true, CharSet = CharSet.Auto)]
        private static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int pcchBuffer);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetDefaultPrinter(String printerName);

        [DllImport("winspool.drv", EntryPoint = "EnumPrinters", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool EnumPrinters(PrinterEnumFlags Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "GetPrinter", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool GetPrinter(IntPtr hPrinter, uint dwLevel, IntPtr pPrinter, uint dwBuf, ref uint dwNeeded);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinter", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern Int32 OpenPrinter(String pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);

        #endregion Private Methods - Import

        #region Public Methods

        /// <summary>
        /// Metodo che legge tutte le stampanti
        /// </summary>
        /// <returns>Elenco delle stampanti</returns>
        public static List<Printer> GetPrinters()
        {
            // Connections are added first and local printers after them. No duplicates are
            // removed, so a name returned by both enumerations appears twice.
            List<Printer> _printers = new List<Printer>();

            var _printer_info_2s = GetPrinters(PrinterEnumFlags.PRINTER_ENUM_CONNECTIONS);

            if (_printer_info_2s != null)
                foreach (var _printer_info_2 in _printer_info_2s)
                    _printers.Add(new Printer(_printer_info_2.pPrinterName));

            // A failed enumeration throws here, so GetPrinters() fails as a whole rather than
            // returning a partial list.
            _printer_info_2s = GetPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL);

            if (_printer_info_2s != null)
                foreach (var _printer_info_2 in _printer_info_2s)
                    _printers.Add(new Printer(_printer_info_2.pPrinterName));

            return _printers;
        }

        /// <summary>
        /// Metodo che restituisce un elenco di stampanit rese disponibile dal computer
        /// </summary>
        /// <param name="flags"></param>
        /// <returns></returns>
        private static PRINTER_INFO_2[] GetPrinters(PrinterEnumFlags flags)
        {
            PRINTER_INFO_2[] _printerInfo2s = null;
            uint _cbNeeded = 0;
            uint _cbNumberOfPrinters = 0;
            int _lastwin32Error;
            int _cbPI2Size = 0;

            // Probe call with a null buffer and size 0. Success here means there is nothing to
            // enumerate, so null is returned and callers must treat null as "no printers" rather
            // than as an error.
            if (EnumPrinters(flags, null, 0x2, IntPtr.Zero, 0, ref _cbNeeded, ref _cbNumberOfPrinters))
                return null;

            // Read the error straight after the probe, before any other call that sets the last
            // Win32 error. Only ERROR_INSUFFICIENT_BUFFER leads on to the second call; any other
            // code is thrown as a Win32Exception.
            _lastwin32Error = Marshal.GetLastWin32Error();

            if (_lastwin32Error == ERROR_INSUFFICIENT_BUFFER)
            {
                IntPtr _pPrinterEnum = IntPtr.Zero;

                try
                {
                    // The buffer must hold the structs and also the strings they point to, so its
                    // size comes from _cbNeeded and not from count times struct size.
                    _pPrinterEnum = Marshal.AllocHGlobal((int)_cbNeeded);

                    // Second call into the sized buffer. If it fails, the new error code is read
                    // and thrown once the finally block has freed the buffer.
                    if (EnumPrinters(flags, null, 0x2, _pPrinterEnum, _cbNeeded, ref _cbNeeded, ref _cbNumberOfPrinters))
                    {
                        // The array is sized from the count returned by the second call, which may
                        // differ from the probe if printers changed in between.
                        _printerInfo2s = new PRINTER_INFO_2[_cbNumberOfPrinters];

                        IntPtr _pCurrent = _pPrinterEnum;
                        Type _printerInfo2Type = typeof(PRINTER_INFO_2);
                        _cbPI2Size = Marshal.SizeOf(_printerInfo2Type);

                        for (int _index = 0; _index < _cbNumberOfPrinters; _index++)
                        {
                            // The PRINTER_INFO_2 entries sit back to back at the start of the
                            // buffer. Each is copied out and its strings become managed strings,
                            // so the results remain valid after the buffer is freed.
                            _printerInfo2s[_index] = (PRINTER_INFO_2)Marshal.PtrToStructure(_pCurrent, _printerInfo2Type);
                            // Step by the marshalled struct size. For example, with an 88-byte
                            // struct the third entry starts at offset 176.
                            _pCurrent += _cbPI2Size;
                        }

                        return _printerInfo2s;
                    }

                    _lastwin32Error = Marshal.GetLastWin32Error();
                }
                finally
                {
                    if (_pPrinterEnum != IntPtr.Zero)
                        Marshal.FreeHGlobal(_pPrinterEnum);
                }
            }

            throw new Win32Exception(_lastwin32Error);
        }

        /// <summary>
        /// Method that connects the given printers that are not connected yet.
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
        /// Method that connects a printer if it is not connected yet.
        /// </summary>
        /// <param name="printer">Printer to add.</param>
        /// <returns>List of the printers connected.</returns>
        public static List<Printer> AddPrinter(Printer printer)
        {
            var _printers = new List<Printer>() { printer };
            return AddPrinters(_printers);
        }

        /// <summary>
        /// Method that removes connections from a printer set printers.
        /// </summary>
        /// <param name="printers">Printer to remove the connection.</param>
        /// <returns>List of printers whose connection has been removed.</returns>
        public static List<Printer> RemovePrinters(List<Printer> printers)
        {
            // Where is lazy, so RemoveConnection runs for each printer only when ToList enumerates
            // it. A null input returns null.
            return printers?.Where(printer => printer.RemoveConnection())?.ToList();
        }

        /// <summary>
        /// Metodo ce restituisce la stampante predefinita
        /// </summary>
        /// <returns>Ritorna <see cref="Printer"/>; altrimenti Null.</returns>
        public static Printer GetDefaultPrinter()
        {
            var _inUse = false;

            Printer _printer = null;

            try
            {
                int _bufferSize = 0;

                // Probe with a null buffer. Success here means the call reported no name, so null
                // is returned.
                if (GetDefaultPrinter(null, ref _bufferSize))
                    return _printer;

                var _lastError = Marshal.GetLastWin32Error();
                if (_lastError == ERROR_INSUFFICIENT_BUFFER)
                {
                    _lastError = 0;

                    // _bufferSize now holds the character count reported by the probe, including
                    // the terminating null, which is the capacity the second call needs.
                    var _printerName = new StringBuilder(_bufferSize);
                    if (GetDefaultPrinter(_printerName, ref _bufferSize))
                    {
                        _inUse = true;

                        _printer = new Printer(_printerName.ToString());
                    }
                    else
                        _lastError = Marshal.GetLastWin32Error();
                }

                // ERROR_FILE_NOT_FOUND is what the call reports when no default printer is set.
                // That normal case is not logged; any other failure is traced as a warning.
                if (!_inUse && _lastError != ERROR_FILE_NOT_FOUND)
                    Tracer.TraceWarning($"Nessuna stampante predefinita impostata dell'utente: {_lastError}");
            }
            catch (Exception ex)
            {
                // Exceptions are passed to the handler and not rethrown, so callers get null on
                // any failure.
                ExceptionHandler.HandleException(ex);
            }

            return _printer;
        }

        /// <summary>
        /// Metodo che rimuove la stampante predefinita
        /// </summary>
        public static void RemoveDefaultPrinter()
        {
            MakeDefaultPrinter(printer: null, connectFirst: false, notifyRunningPrograms: true);
        }

        /// <summary>
        /// Metodo che imposta una stampante come predefinita
        /// </summary>
        /// <param name="printer">Stampa da impostare come predefinita</param>
        /// <param name="connectFirst">Effettua la connessione alla stampante solo se indicato</param>
        /// <param name="notifyRunningPrograms">Notifica la modifica a tutti i programmi in esecuzione</param>
        /// <returns>Restituisce la stampante predefinita risultante <see cref="Printer"/>; altrimenti null.</returns>
        public static Printer MakeDefaultPrinter(Printer printer, bool connectFirst = true, bool notifyRunningPrograms = true)
        {
            bool _isPrinterCreated = false;
            bool _isPrinterActive = false;

            // ---------------------------------------------------------------------
            if (printer == null || string.IsNullOrWhiteSpace(printer.FullName))
            {
                // Clearing the default works by deleting the Device value under HKCU. No running
                // programs are notified on this path, whatever notifyRunningPrograms is set to.
                RegistryOperations.DeleteValue(RegistryHive.CurrentUser, REGISTRYKEY_PRINTERDEFAULTDEVICE, REGISTRYVAL_DEVICE);
            }
            else
            {
                // ---------------------------------------------------------------------
                if (connectFirst && !GetPrinters().Exists(p => p.FullName.Equals(printer.FullName)))
                    printer.AddConnection(out _isPrinterCreated);

                // ---------------------------------------------------------------------
                _isPrinterActive = SetDefaultPrinter(printer.FullName);
                // Running programs are notified only after the default has actually changed.
                if (_isPrinterActive && notifyRunningPrograms)
                    OSUtils.SettingsChangedNotice();
            }

            // ---------------------------------------------------------------------

            return GetDefaultPrinter();
        }

        #endregion Public Methods
    }
}
