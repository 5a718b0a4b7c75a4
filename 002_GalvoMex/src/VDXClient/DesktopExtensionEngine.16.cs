using System;
using System.Drawing;
using ELROVAN.OperatingSystem.USBSupport;
using ELROVAN.WindowManagement;
using IPCMessaging.Listeners;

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
    }
}
