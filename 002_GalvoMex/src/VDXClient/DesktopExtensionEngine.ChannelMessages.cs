using System;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;
using Microsoft.Win32;
using GalvoMex;
using ELROVAN.OperatingSystem.USBSupport;
using ELROVAN.WindowManagement;
using IPCMessaging.Listeners;
using TorneLix;
using TorneLix.Messages;
using VDXClient.Licensing;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        #region Members

        static int VDX_WM_STARTMENU;
        static IntPtr _sysListView;
        static string _clientIdentifier;
        static BounceProtector _bounceProtector;
        static object sendLock;
        static bool Windows10;
        static bool _ysnExcludeProcsRetrieved;
        static string _strExcludeProcs;
        static bool _ysnUnwantedProcesessesRetrieved;
        static string _strUnwantedProcs;
        static bool _ysnUnwantedClassesRetrieved;
        static string _strUnwantedClasses;

        object _conduit;
        bool _shookHands;
        bool _shutdownRequested;
        bool _passwordValidationInProgress;
        bool _enumeratedClientDesktop;
        bool _enumeratedClientStartMenu;
        readonly object _loadingFinishedLock = new object();
        bool _enumerateLocalWindowsRequested;
        bool _useReverseSilhouetteLogic;
        bool _DONOTUSEDIRECTLY_runningFullScreen;
        bool _stopSilhouette;
        bool _skipMicroLogging;
        bool _justUnlocked;
        bool _clientIsLocked;
        bool _taskbarReset;
        bool _taskbarBusy;
        Rectangle _savedBounds;
        IntPtr _progmanWnd;

        frmBackground _backgroundForm;
        frmDesktopExtension _desktopExtensionForm;
        BelreTroListener _belreTroListener;
        TaskbarHelper _taskbarHelper;
        WindowEventQueueMonitor _windowMessageQueueMonitor;
        USBDriveDetector _usbDriveDetector;

        System.Timers.Timer _silhouetteTimer;
        System.Timers.Timer _resetUnlockTimer;
        System.Timers.Timer _windowHealthTimer;
        System.Timers.Timer _subscriberTimer;

        #endregion

        /// <summary>
        /// Wires the engine to the channel, the window manager, the timers and the session events,
        /// and starts the enumerations of the local start menu and desktop.
        /// </summary>
        private void Start()
        {
            dynamic conduit = this._conduit;
            conduit.MessageReceived += new EventHandler<MessageReceivedEventArgs>(VirtualChannel_MessageReceived);
            conduit.Disconnected += new EventHandler(VirtualChannel_Disconnected);

            _windowMessageQueueMonitor = new WindowEventQueueMonitor(this);
            _windowMessageQueueMonitor.StartMonitoring();

            WindowManager = new WindowManager();
            WindowManager.WindowActivated += _windowManager_WindowActivated;
            WindowManager.WindowCreated += _windowManager_WindowCreated;
            WindowManager.WindowDestroyed += _windowManager_WindowDestroyed;
            WindowManager.WindowMovedSized += _windowManager_WindowMovedSized;
            WindowManager.WindowFlashed += _windowManager_WindowFlashed;
            WindowManager.WindowTitleChanged += _windowManager_WindowTitleChanged;
            WindowManager.WindowReplaced += _windowManager_WindowReplaced;

            _silhouetteTimer = new System.Timers.Timer(250);
            _silhouetteTimer.Elapsed += silhouetteTimer_Elapsed;
            _resetUnlockTimer = new System.Timers.Timer(2000);
            _resetUnlockTimer.Elapsed += resetUnlockTimer_Elapsed;
            _windowHealthTimer = new System.Timers.Timer(5000);
            _windowHealthTimer.Elapsed += windowHealthTimer_Elapsed;
            _subscriberTimer = new System.Timers.Timer(1000);
            _subscriberTimer.Elapsed += subscriberTimer_Elapsed;
            _silhouetteTimer.Start();
            _windowHealthTimer.Start();
            _subscriberTimer.Start();

            SystemEvents.SessionSwitch += ProcessSessionSwitchEvent;

            _usbDriveDetector = new USBDriveDetector();
            _usbDriveDetector.DeviceArrived += _usbDriveDetector_DeviceChanged;
            _usbDriveDetector.DeviceRemoved += _usbDriveDetector_DeviceChanged;

            DetermineSessionWindow();

            StartMenuEnumerator.ShouldStop = false;
            DesktopItemEnumerator.ShouldStop = false;
            StartMenuEnumerator.Start(this);
            DesktopItemEnumerator.Start(this);
        }

        /// <summary>
        /// Packs the message with its header and queues it on the virtual channel. A message whose
        /// header was copied from another one cannot be sent.
        /// </summary>
        internal void SendMessageToServer(BaseMessage message)
        {
            if (!message.CanBeSend)
            {
                Tracer.TraceWarning("Message {0} cannot be sent", message.Header);
                return;
            }

            try
            {
                lock (sendLock)
                {
                    VirtualChannel.Instance.Send(Packer.Pack(message));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Turns a received message into its message object and hands it to the waiting reply
        /// callback, the handshake, or the handler for its type. A type without handler is dropped.
        /// </summary>
        private void VirtualChannel_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                BaseMessage message = MessageManager.CreateMessage(e.Header, e.MessageBodyStream);
                if (message == null)
                {
                    Tracer.TraceWarning("Message of unknown type dropped: {0}", MessageHeader.FromBytes(e.Header));
                    return;
                }

                Tracer.TraceDebug("Message received: {0}", message.Header);

                if (MessageCorrelationManager.HandleCorrelation(message.Header, message))
                    return;

                if (message is HandshakeMessage)
                {
                    HandleHandshakeMessage((HandshakeMessage)message);
                }
                else if (!DispatchMessage(message))
                {
                    Tracer.TraceWarning("No handler for message type {0}, message dropped", message.Header.MessageType);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Takes the server's part of the (pre-)handshake and answers with the client's part and the
        /// cached licence. The handshake itself starts the engine.
        /// </summary>
        private void HandleHandshakeMessage(HandshakeMessage handshake)
        {
            _connectionInfo.ServerSessionID = handshake.ServerInfo.ServerSessionID;
            _connectionInfo.ServerInterfaceVersion = handshake.ServerInfo.ServerInterfaceVersion;
            _connectionInfo.ServerFileVersion = handshake.ServerInfo.ServerFileVersion;
            _connectionInfo.WorkspaceManagerPresentServerSide = handshake.ServerInfo.WorkspaceManagerPresentServerSide;
            _connectionInfo.WorkspaceManagerInControlServerSide = handshake.ServerInfo.WorkspaceManagerInControlServerSide;
            _connectionInfo.Protocol = VirtualChannel.Instance.Protocol;
            UpdateConnectionInfoUI();

            LicenseCache.Instance.CopyFrom(handshake.LicenseInfo);
            if (!string.IsNullOrEmpty(handshake.XmlConfig))
                HandleConfigurationXMLMessage(new ConfigurationXMLMessage { XmlConfig = handshake.XmlConfig });

            HandshakeMessage reply = handshake is PreHandshakeMessage ? new PreHandshakeMessage() : new HandshakeMessage();
            reply.Header.CorrelationID = handshake.Header.MessageID;
            reply.ServerInfo = handshake.ServerInfo;
            reply.ClientInfo.Is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
            reply.ClientInfo.Is64BitProcess = Environment.Is64BitProcess;
            reply.ClientInfo.SessionFullScreen = RunningFullScreen;
            reply.ClientInfo.ClientUniqueIdentifier = _clientIdentifier;
            reply.ClientInfo.ClientFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(DesktopExtensionEngine).Assembly.Location).FileVersion ?? string.Empty;
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            if (nic != null)
            {
                reply.ClientInfo.ClientMACAddress = nic.GetPhysicalAddress().ToString();
                reply.ClientInfo.ClientIPAddress = nic.GetIPProperties().UnicastAddresses.Select(a => a.Address.ToString()).FirstOrDefault() ?? string.Empty;
            }
            LicenseCache.Instance.CopyTo(reply.LicenseInfo);
            SendMessageToServer(reply);

            if (!(handshake is PreHandshakeMessage))
            {
                _shookHands = true;
                VDXState = VDXStates.ConnectedEngineRunning;
            }
        }

    }
}
