/*
 * Runs the client side of a desktop extension engine that talks to a server over a virtual channel
 * and acts on its printer, USB and file-check requests. The static constructor runs once per
 * process and prepares shared state: trace categories, Windows 10 detection, empty filter strings,
 * client configuration and a registered taskbar window message. Each instance constructor records
 * connection details, starts the helper-service listener and the inter-client channel, builds the
 * UI, may create a taskbar helper, and only then calls Start and subscribes to settings changes.
 * The USB and file-check handlers copy the request's message ID into the reply's correlation ID
 * before calling SendMessageToServer. Mapped and default printers are added to the shared session
 * printer list, skipping any whose FullName is already there.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;
using ELROVAN;
using GalvoMex;
using ELROVAN.OperatingSystem;
using ELROVAN.OperatingSystem.Printing;
using ELROVAN.WindowManagement;
using IPCMessaging.Listeners;
using TorneLix.Messages;
using ELROVAN.OperatingSystem.USBSupport;
using ELROVAN.OperatingSystem.Utils;
using SELLEVEL.Configuration;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        #region Members
        bool _allowActivate = true;
        readonly object _printerLock = new object();

        Dictionary<int, string> _customIcons = new Dictionary<int, string>();
        Guid _belreTroServiceIdentifier = new Guid("96295C3A-FF15-4F8D-88AC-2166CAD6562A");
        readonly SessionState _sessionState = new SessionState();
        /// <summary>
        /// Timer interval is 250 milliseconds; the constructor does not start the timer itself.
        /// </summary>
        System.Timers.Timer _refreshTimer = new System.Timers.Timer(250);
        /// <summary>
        /// Tracked windows keyed by native window handle, so each handle maps to at most one info
        /// record.
        /// </summary>
        readonly Dictionary<IntPtr, VDXWindowInfo> _windows = new Dictionary<IntPtr, VDXWindowInfo>();
        IntPtr _sessionPosWindowHandle = IntPtr.Zero;
        Guid _engineID = Guid.Empty; // GUID to identify this particular instance of the class
        Dictionary<IntPtr, bool> _topRepairDict = new Dictionary<IntPtr, bool>();
        List<IntPtr> _NonCreateEventApps = new List<IntPtr>();
        List<IntPtr> _windowsBeforeSessionStarted = new List<IntPtr>();
        List<IntPtr> _windowsWithoutCreateEvent = new List<IntPtr>();
        object _enumerateLocalWindowsLock = new object();
        readonly ConnectionInfo _connectionInfo = new ConnectionInfo();
        public List<string> _ignoredApplications = new List<string>();

        NoVirtualZOrderManager _noVirtualZOrderManager = new NoVirtualZOrderManager();
        readonly object _moveLocker = new object();

        readonly Dictionary<IntPtr, WindowBoundsChangedMessage> _wbcm = new Dictionary<IntPtr, WindowBoundsChangedMessage>();
        object _clientLock = new object();
        readonly object _regionlocker = new object();
        /// <summary>
        /// Held in a Queue, so silhouette messages come out first in, first out.
        /// </summary>
        Queue<WindowSilhouetteMessage> silhouetteMessageStack = new Queue<WindowSilhouetteMessage>();
        /// <summary>
        /// Created unsignaled, so anything waiting on it blocks until something calls Set.
        /// </summary>
        readonly ManualResetEvent _systemInfoReceived = new ManualResetEvent(false);

        # endregion members and delegates

        /// <summary>
        /// Runs once per process before the first instance or static member is used, so everything
        /// set here is shared by all engines in the process.
        /// </summary>
        static DesktopExtensionEngine()
        {
            VDX_WM_STARTMENU = 0;
            _sysListView = IntPtr.Zero;
            ELROVAN_WM_TASKBAR = 0;

            // A fresh GUID per process start, so the client identifier differs on every launch.
            _clientIdentifier = GalvoMex.GuidExtensionMethods.ToELROVANString(System.Guid.NewGuid());

            _bounceProtector = new BounceProtector();
            sendLock = new object();

            // Only major version 10 with minor version 0 sets Windows10; any other version leaves
            // it at its default.
            if (SELLEVEL.Configuration.OsVersionInfo.MajorVersion == 10 && SELLEVEL.Configuration.OsVersionInfo.MinorVersion == 0)
            {
                Tracer.TraceInfo("Operating system detected as Windows 10");
                Windows10 = true;
            }

            var currentProcessID = ELROVAN.WindowManagement.WindowManager.OurProcessID;

            // The same process-ID category is attached to the engine and both forms, so their
            // trace output can be grouped by process.
            Tracer.AddCategoryAssociation(typeof(DesktopExtensionEngine), "pid-" + currentProcessID.ToString());
            Tracer.AddCategoryAssociation(typeof(frmDesktopExtension), "pid-" + currentProcessID.ToString());
            Tracer.AddCategoryAssociation(typeof(frmSystemTrayIcon), "pid-" + currentProcessID.ToString());

            Tracer.TraceInfo("DesktopExt logging enabled...");

            // Each filter string starts empty, and its flag marks it as not yet retrieved.
            _ysnExcludeProcsRetrieved = false;

            _strExcludeProcs = string.Empty;

            _ysnUnwantedProcesessesRetrieved = false;

            _strUnwantedProcs = string.Empty;

            _ysnUnwantedClassesRetrieved = false;

            _strUnwantedClasses = string.Empty;

            ClientConfiguration.Initialize();
            Tracer.TraceInfo("Client configuration initialized");

            FootPrintHelper.SetupFootprinting("Desktop Extension", currentProcessID.ToString());

            try
            {
                ELROVAN_WM_TASKBAR = Win32HookHelper.RegisterWindowMessage("TaskbarCreated");

                // A zero result means RegisterWindowMessage failed, so registration is tried
                // exactly once more. If the second call also returns zero, ELROVAN_WM_TASKBAR stays
                // zero.
                if (ELROVAN_WM_TASKBAR == 0)
                {
                    ELROVAN_WM_TASKBAR = Win32HookHelper.RegisterWindowMessage("TaskbarCreated");
                    Tracer.TraceError("Register window message using 'Taskbarcreated' failed, trying again...");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Creates the engine for the given server and virtual channel
        /// </summary>
        /// <param name="servername"></param>
        /// <param name="channel"></param>
        /// <param name="conduit"></param>
        public DesktopExtensionEngine(string servername, int channel, object conduit)
        {
            WindowManager = null;

            if (Guid.Empty.Equals(_engineID))
            {
                this._engineID = Guid.NewGuid();
            }

            // The background form is only built when the ratio of physical to logical screen
            // height is exactly 1.0, i.e. no display scaling; with 150 percent scaling (2160 /
            // 1440 = 1.5) it is skipped.
            if (ScalingFactor() == 1.0f)
            {
                Tracer.TraceDebug("Client is running as {0}", servername);

                GetSysListView();

                // _sysListView must already be filled in by GetSysListView before the form is
                // built from it.
                this._backgroundForm = new frmBackground(_sysListView);
                ELROVAN.WindowManagement.Win32WindowHelper.ShowWindowNoActivate(this._backgroundForm.Handle);
                this._backgroundForm.Hide();
            }

            // Cleared here and only set again when RunningFullScreen is assigned true.
            FullScreenCoversAllMonitors = false;

            VDXState = VDXStates.ConnectedEngineStopped;
            ClientShuttingDown = false;
            this._conduit = conduit;
            
            this._connectionInfo.VirtualChannel = channel;
            // Blank or whitespace-only names become "Unknown"; Trim is called on servername, so a
            // null name throws here.
            if (string.IsNullOrEmpty(servername.Trim()))
            {
                this._connectionInfo.Servername = "Unknown";
            }
            else
            {
                this._connectionInfo.Servername = servername;
            }
            this._connectionInfo.IsConnected = true;
            this._shookHands = false;
            
            this.ExecutedAlreadyRunningAppsLogic = false;

            // set server related connection info to an invalid state
            this._connectionInfo.ServerSessionID = -1;
            this._connectionInfo.ServerInterfaceVersion = -1;

            // start Helper service messaging channel
            this._belreTroListener = new BelreTroListener();
            // The handler is attached before Start so no message that arrives right after starting
            // is missed.
            this._belreTroListener.BelreTroMessageReceived += _belreTroListener_BelreTroMessageReceived;
            this._belreTroListener.Start();

            // start messaging channel for other client processes
            if (InterClientCommunication.Register(this._engineID))
            {
                InterClientCommunication.SendMessageToServer += SendMessageToServer;
            }
            else
            {
                Tracer.TraceCritical(string.Format("An error occured whilst trying to register with the client-to-client channel for engine ID {0}.  DesktopExtension messages will not nicely work", this._engineID));
            }

            SetupUI();
            UpdateConnectionInfoUI();

            // Explorer is checked once here; the nested conditions below all need to pass before a
            // taskbar helper exists.
            bool explorerIsNotRunning = !ELROVAN.WindowManagement.WindowManager.ExplorerIsRunning;

            if (ELROVAN.OperatingSystem.Utils.OSUtils.IsWindows7orHigher == true)
            {
                if (ELROVAN.OperatingSystem.Utils.OSUtils.IsWindowsTaskbarPresent == true)
                {
                    if (explorerIsNotRunning == false)
                    {
                        // The taskbar helper is created only when the showTaskbar DWORD in the
                        // 64-bit machine hive reads 0; 0 is also the final argument passed to
                        // GetDWord.
                        if (GalvoMex.RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.LocalMachine,
                                    Microsoft.Win32.RegistryView.Registry64,
                                    "Software\\ELROVAN Software\\ELROVAN Automation Manager\\RealEstate", "showTaskbar",
                                    0) ==
                            0)
                        {
                            _taskbarHelper = new TaskbarHelper();
                        }
                    }
                }
            }

            // Start runs after connection info, listeners and UI are all in place; the settings
            // subscription comes last, so setting changes are not handled during construction.
            this.Start();

            Settings.Instance.PropertyChanged += SettingChanged;
        }

        /// <summary>
        /// Connects the requested printer and makes it the default, all under _printerLock so
        /// concurrent default-printer messages are handled one at a time.
        /// </summary>
        void HandleSetDefaultPrinterMessage(SetDefaultPrinterMessage sdpm)
        {
            try
            {
                lock (_printerLock)
                {
                    // Local connect method maps to DeviceConnectMethod.Local; every other value is
                    // treated as Network.
                    var connectMethod = sdpm.DefaultPrinter.ConnectMethod == ConnectPrintersMessage.PrinterInfo.ConnectMethods.Local
                        ? DeviceConnectMethod.Local
                        : DeviceConnectMethod.Network;

                    var newDefaultPrinter = new Printer(sdpm.DefaultPrinter.Name, connectMethod);

                    Tracer.TraceInfo("Connecting default printer {0}", newDefaultPrinter.FullName);

                    // Success is judged by AddPrinters returning at least one printer; the printer
                    // is only added to SessionPrinters when its FullName is not already listed.
                    if (PrinterManager.AddPrinters(new List<Printer> { newDefaultPrinter }).Count > 0)
                    {
                        Tracer.TraceInfo("Connected default printer {0}", newDefaultPrinter.FullName);

                        if (!_sessionState.SessionPrinters.Exists(sp => sp.FullName.Equals(newDefaultPrinter.FullName)))
                        {
                            _sessionState.SessionPrinters.Add(newDefaultPrinter);
                        }
                    }
                    else
                    {
                        Tracer.TraceInfo("Could not connect default printer {0}", newDefaultPrinter.FullName);
                    }

                    // Making it default is attempted even when connecting failed; whatever
                    // MakeDefaultPrinter returns is stored as the session default.
                    Tracer.TraceInfo("Making {0} the default printer", newDefaultPrinter.FullName);
                    _sessionState.SessionDefaultPrinter = PrinterManager.MakeDefaultPrinter(newDefaultPrinter, false, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Any exception while building or sending the reply is passed to the exception handler, so
        /// no reply is sent in that case.
        /// </summary>
        void HandleRequestUSBInfoMessage(RequestUSBInfoMessage ruim)
        {
            try
            {
                var usbInfoMessage = CreateUSBInfoMessage();
                // Copying the request's message ID lets the server pair this reply with its
                // request.
                usbInfoMessage.Header.CorrelationID = ruim.Header.MessageID;
                SendMessageToServer(usbInfoMessage);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Builds a reply listing connected mass-storage devices; the message is always returned,
        /// and is empty if enumeration fails.
        /// </summary>
        USBInfoMessage CreateUSBInfoMessage()
        {
            var usbInfoMessage = new USBInfoMessage();

            try
            {
                foreach (var device in USBManager.GetConnectedMassStorageDevices())
                {
                    // Each device has its own try block, so a failure on one device is handled and
                    // the loop goes on to the next.
                    try
                    {
                        // A device missing an instance ID, vendor, product or serial number is
                        // traced and left out of the reply.
                        if (device.InstanceID == null)
                        {
                            Tracer.TraceError("USB device has no instance ID");
                            continue;
                        }

                        if (device.Vendor == null)
                        {
                            Tracer.TraceError("USB device has no vendor");
                            continue;
                        }

                        if (device.Product == null)
                        {
                            Tracer.TraceError("USB device has no product");
                            continue;
                        }

                        if (device.SerialNumber == null)
                        {
                            Tracer.TraceError("USB device has no serial number");
                            continue;
                        }

                        usbInfoMessage.UsbDevices.Add(new USBInfoMessage.USBInfo
                        {
                            InstanceID = device.InstanceID,
                            Vendor = device.Manufacturer,
                            Product = device.Product,
                            Serial = device.SerialNumber,
                            VendorID = device.VendorID.ToString("X4"),
                            ProductID = device.ProductID.ToString("X4")
                        });
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return usbInfoMessage;
        }

        /// <summary>
        /// Adds a single printer and records it in the session; if AddPrinters returns an empty
        /// list, First throws and the catch traces the failure with the printer name.
        /// </summary>
        void MapPrinter(ConnectPrintersMessage.PrinterInfo p)
        {
            try
            {
                var printers = new List<Printer>();

                var connectMethod = p.ConnectMethod == ConnectPrintersMessage.PrinterInfo.ConnectMethods.Local
                    ? DeviceConnectMethod.Local
                    : DeviceConnectMethod.Network;

                var printer = new Printer(p.Name, connectMethod);
                printers.Add(printer);

                var addedPrinters = PrinterManager.AddPrinters(printers);
                var addedPrinter = addedPrinters.First();

                // FullName is the duplicate key, so mapping the same printer twice keeps one
                // session entry.
                if (!_sessionState.SessionPrinters.Exists(sp => sp.FullName.Equals(addedPrinter.FullName)))
                {
                    _sessionState.SessionPrinters.Add(addedPrinter);
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceError("Failed to map printer {0}: {1}", p.Name, ex.Message);
            }
        }

        /// <summary>
        /// Replies with only those requested files that exist, echoing the original FileInfo
        /// entries rather than the expanded paths.
        /// </summary>
        void HandleCheckFilesMessage(CheckFilesMessage cfm)
        {
            try
            {
                var existingFiles = new List<CheckFilesMessage.FileInfo>();

                foreach (var file in cfm.Files)
                {
                    // A new redirection object is made and disposed for each file, so disabling it
                    // for one entry is not carried into the next.
                    using (var redirection = new FileRedirection())
                    {
                        if (file.Disable64FileRedirection)
                        {
                            redirection.Disable();
                        }

                        var path = file.Path;

                        // Null or whitespace paths skip environment-variable expansion and are
                        // passed to FileExists as they are.
                        if (!string.IsNullOrWhiteSpace(path))
                        {
                            path = FileOperations.ExpandEnvironmentVariablesSpecial(path);
                        }

                        if (FileOperations.FileExists(path))
                        {
                            existingFiles.Add(file);
                        }
                        else
                        {
                            Tracer.TraceInfo("File {0} does not exist", path);
                        }
                    }
                }

                // An empty Files list is sent when none of the requested files exist.
                var response = new CheckFilesMessage { Files = existingFiles };
                response.Header.CorrelationID = cfm.Header.MessageID;
                SendMessageToServer(response);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Ratio of the desktop's physical vertical resolution to its logical vertical resolution:
        /// 1080 physical over 1080 logical gives 1.0, 2160 over 1440 gives 1.5.
        /// </summary>
        static float ScalingFactor()
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr desktop = g.GetHdc();
                int logicalScreenHeight = Native.Gdi32.GetDeviceCaps(desktop, Native.Windows.VERTRES);
                int physicalScreenHeight = Native.Gdi32.GetDeviceCaps(desktop, Native.Windows.DESKTOPVERTRES);
                // The device context is released before returning so the screen Graphics object
                // can be disposed cleanly.
                g.ReleaseHdc(desktop);
                
                return (float)physicalScreenHeight / (float)logicalScreenHeight;
            }
        }

        /// <summary>
        /// Gets or sets whether the session is running fullscreen
        /// </summary>
        public bool RunningFullScreen { 
            get
            {
                return this._DONOTUSEDIRECTLY_runningFullScreen;
            }
            set 
            {
                this._DONOTUSEDIRECTLY_runningFullScreen = value;

                Tracer.TraceDebug("RunningFullScreen set to " + this._DONOTUSEDIRECTLY_runningFullScreen.ToString());
                
                // Assigning false returns here, so FullScreenCoversAllMonitors keeps whatever
                // value it had before.
                if (value == false)
                {
                    return;
                }

                // True only when the session window's bounds equal the whole client desktop area
                // returned by RealEstateManager.
                this.FullScreenCoversAllMonitors = RealEstateManager.SessionWindow.Bounds.Equals(RealEstateManager.GetClientDesktopArea());

                Tracer.TraceDebug("FullScreenCoversAllMonitors set to " + this.FullScreenCoversAllMonitors.ToString());
            }
        }

        bool FullScreenCoversAllMonitors { get; set; }

        public bool UseReverseSilhouetteLogic
        {
            get { return this._useReverseSilhouetteLogic; }
            private set { this._useReverseSilhouetteLogic = value; }
        }
        /// <summary>
        /// The constructor sets this to null, so members that use it need it assigned elsewhere
        /// first.
        /// </summary>
        public WindowManager WindowManager { get; private set; }

        internal bool ExecutedAlreadyRunningAppsLogic
        {
            get;
            set;
        }

        internal bool EnumeratedClientDesktop
        {
            set
            {
                // Both enumeration flags funnel into CheckLoadingFinished, so each assignment
                // re-checks whether loading is complete. Flag and check share one lock, so of two
                // enumerations that end at the same moment only the later one sees both flags.
                lock (_loadingFinishedLock)
                {
                    this._enumeratedClientDesktop = value;
                    CheckLoadingFinished();
                }
            }
        }

        /// <summary>
        /// Uses the same lock and the same loading check as EnumeratedClientDesktop, so the two
        /// flags are always set and checked one at a time.
        /// </summary>
        internal bool EnumeratedClientStartMenu
        {
            set
            {
                lock (_loadingFinishedLock)
                {
                    this._enumeratedClientStartMenu = value;
                    CheckLoadingFinished();
                }
            }
        }

        /// <summary>
        /// Will only have usefull information after the engine has been connected
        /// </summary>
        public ConnectionInfo CurrentConnectionInfo
        {
            // Server session ID and interface version read -1 here until the server supplies them.
            get { return _connectionInfo; }
        }

        public bool DebugMode
        {
            set
            {
                // Write-only; it only sets the WindowManager's Visible flag, which needs
                // WindowManager to be non-null.
                WindowManager.Visible = value;
            }
        }

        /// <summary>
        /// Static, so the state is shared by every engine in the process; the constructor sets it
        /// to ConnectedEngineStopped.
        /// </summary>
        public static VDXStates VDXState { get; private set; }
        public static bool ClientShuttingDown { get; private set; }
    }
}
