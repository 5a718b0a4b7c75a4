using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DesktopExtender.Configuration;
using GalvoMex;
using ELROVAN.IPCMessaging;
using ELROVAN.IPCMessaging.Messages;
using ELROVAN.OperatingSystem;
using ELROVAN.OperatingSystem.DriveManagement;
using TorneLix;
using TorneLix.Messages;
using VDXClient.Licensing;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        #region Members

        /// <summary>
        /// Created by the first screen saver message, so it saves the client's settings before the
        /// session changes them; disposed (settings restored) when the engine stops.
        /// </summary>
        ScreenSaver _screenSaver;

        const string AppVPackageRootToken = "[{AppVPackageRoot}]";

        #endregion

        #region Message dispatch

        /// <summary>
        /// Hands a message from the server to its handler.
        /// </summary>
        /// <returns>false when the engine has no handler for the message's type</returns>
        private bool DispatchMessage(BaseMessage message)
        {
            try
            {
                switch (message.Header.MessageType)
                {
                    case MessageType.Configuration:
                        HandleConfigurationXMLMessage((ConfigurationXMLMessage)message);
                        return true;

                    case MessageType.License:
                        HandleLicenseMessage((LicenseMessage)message);
                        return true;

                    case MessageType.SystemInfo:
                        HandleSystemInfoMessage((SystemInfoMessage)message);
                        return true;

                    case MessageType.Shutdown:
                        HandleShutdownMessage((ShutdownMessage)message);
                        return true;

                    case MessageType.CheckFiles:
                        HandleCheckFilesMessage((CheckFilesMessage)message);
                        return true;

                    case MessageType.ConnectDrives:
                        foreach (var drive in ((ConnectDrivesMessage)message).Drives)
                        {
                            ConnectDrive(drive);
                        }
                        return true;

                    case MessageType.ConnectPrinters:
                        foreach (var printer in ((ConnectPrintersMessage)message).Printers)
                        {
                            ConnectPrinter(printer);
                        }
                        return true;

                    case MessageType.SetDefaultPrinter:
                        HandleSetDefaultPrinterMessage((SetDefaultPrinterMessage)message);
                        return true;

                    case MessageType.ShellExecute:
                        HandleShellExecuteMessage((ShellExecuteMessage)message);
                        return true;

                    case MessageType.RequestUSBInfo:
                        HandleRequestUSBInfoMessage((RequestUSBInfoMessage)message);
                        return true;

                    case MessageType.ScreensaverStarted:
                        HandleScreensaverStartedMessage((ScreensaverStartedMessage)message);
                        return true;

                    case MessageType.ScreensaverTimeout:
                        HandleScreensaverTimeoutMessage((ScreensaverTimeoutMessage)message);
                        return true;

                    case MessageType.ValidatePasswordReply:
                        HandleValidatePasswordReplyMessage((ValidatePasswordReplyMesssage)message);
                        return true;

                    case MessageType.ShowSystemTray:
                        HandleShowSystemTrayMessage((ShowSystemTrayMessage)message);
                        return true;

                    case MessageType.HideSystemTray:
                        HandleHideSystemTrayMessage((HideSystemTrayMessage)message);
                        return true;

                    case MessageType.ShowSystemMenu:
                        ProcessShowSystemMenuMessage((ShowSystemMenuMessage)message);
                        return true;

                    case MessageType.StartDetectingLocalApplicationWindows:
                        // PerformAlreadyRunningAppsLogic waits for the system info, which arrives
                        // through this dispatcher, so it runs apart from it.
                        Task.Factory.StartNew(PerformAlreadyRunningAppsLogic);
                        return true;

                    case MessageType.WindowActivated:
                    case MessageType.WindowDeactivated:
                        HandleWindowActivationMessage((WindowActivationBaseMessage)message);
                        return true;

                    case MessageType.WindowSilhouette:
                        if (UseReverseSilhouetteLogic)
                        {
                            ProcessReverseSilhouetteMessage((WindowSilhouetteMessage)message);
                        }
                        else
                        {
                            ProcessClassicSilhouetteMessage((WindowSilhouetteMessage)message);
                        }
                        return true;

                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return true;
        }

        #endregion

        #region Message handlers

        /// <summary>
        /// Takes the configuration the server sends. XML that does not load leaves the previous
        /// configuration in force.
        /// </summary>
        void HandleConfigurationXMLMessage(ConfigurationXMLMessage cxm)
        {
            try
            {
                if (!cxm.HasXmlConfig || ConfigurationHelper.LoadConfigurationFromXmlString(cxm.XmlConfig) == null)
                {
                    Tracer.TraceWarning("Configuration from the server could not be loaded, the previous configuration stays in force");
                    return;
                }

                ClientConfiguration.Initialize(cxm.XmlConfig);
                ClientConfiguration.ValidateConfigurationShortcuts();
                ClientConfiguration.ValidateConfigurationRedirections();
                ClientConfiguration.FixupIcons();

                var clientOptions = ConfigurationHelper.Instance.CurrentConfiguration.ClientConfiguration.ClientOptions;

                // Entries are kept lower-case, the form the window and start menu checks compare. A
                // new list replaces the old one, which other threads may be reading.
                _ignoredApplications = new List<string>(SplitApplicationList(clientOptions.IgnoredApplications));

                _noVirtualZOrderManager.Configure(clientOptions.NoVirtualZOrderClientAppList);

                Tracer.TraceInfo("Configuration from the server applied, {0} ignored applications", _ignoredApplications.Count);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Caches the licence the server sends and answers with the cache's state.
        /// </summary>
        void HandleLicenseMessage(LicenseMessage lm)
        {
            try
            {
                LicenseCache.Instance.CopyFrom(lm.LicenseInfo);
                LicenseCache.Instance.SaveToCacheDatastore();

                var reply = new LicenseMessage();
                LicenseCache.Instance.CopyTo(reply.LicenseInfo);
                reply.Header.CorrelationID = lm.Header.MessageID;
                SendMessageToServer(reply);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Applies the server's work areas to the client's screens. The system info counts as
        /// received even when applying fails, so the window detection does not wait for it.
        /// </summary>
        void HandleSystemInfoMessage(SystemInfoMessage sim)
        {
            try
            {
                SystemInfoMessage.LogServerPartsFromSystemInfo(sim, false);
                RealEstateManager.Configure(sim, RealEstateManager.MasterMainWindowHandle);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                _systemInfoReceived.Set();
            }
        }

        void HandleShutdownMessage(ShutdownMessage sm)
        {
            Tracer.TraceInfo("Shutdown requested by server {0}, session {1}", sm.ServerName, sm.ServerSessionID);

            _shutdownRequested = true;
            Stop(true);
        }

        /// <summary>
        /// Starts the program and keeps the custom icon the server sent with it, so the server
        /// hears of it again when the process has died.
        /// </summary>
        void HandleShellExecuteMessage(ShellExecuteMessage sem)
        {
            int processId = ProcessShellExecute(sem);

            if (processId != 0 && sem.HasExtendedProperties)
            {
                _customIcons[processId] = sem.ExtendedProperties;
            }
        }

        /// <summary>
        /// Activation stops the flashing of a managed window and, when asked to show it active,
        /// brings it to the top.
        /// </summary>
        void HandleWindowActivationMessage(WindowActivationBaseMessage wam)
        {
            try
            {
                VDXWindowInfo wi;
                lock (_windows)
                {
                    _windows.TryGetValue(wam.ClientHandle, out wi);
                }

                if (wi == null || !wi.IsManaged)
                {
                    return;
                }

                Tracer.TraceDebug("{0}", wam);

                FlashStop(wam.ClientHandle);

                if (wam.ShowActive && _allowActivate)
                {
                    BringFormToTopExtenderVersion(wam.ClientHandle);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void HandleShowSystemTrayMessage(ShowSystemTrayMessage sstm)
        {
            try
            {
                Tracer.TraceDebug("Show system tray requested at {0},{1}", sstm.X, sstm.Y);
                SystemTrayManager.RepositionSystemTray(VDX_WM_STARTMENU, _engineID, RealEstateManager.MasterMainWindowHandle, 99);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        void HandleHideSystemTrayMessage(HideSystemTrayMessage hstm)
        {
            try
            {
                SystemTrayManager.HideSystemTray(VDX_WM_STARTMENU);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Gives the client's screen saver the session's timeout; a timeout of zero turns it off.
        /// </summary>
        void HandleScreensaverTimeoutMessage(ScreensaverTimeoutMessage stm)
        {
            try
            {
                if (ScreenSaverDisabled)
                {
                    Tracer.TraceInfo("Screen saver disabled by configuration, timeout {0} not applied", stm.Timeout);
                    return;
                }

                int timeout;
                if (!int.TryParse(stm.Timeout, out timeout))
                {
                    Tracer.TraceWarning("Screen saver timeout '{0}' is not a number", stm.Timeout);
                    return;
                }

                if (_screenSaver == null)
                {
                    _screenSaver = new ScreenSaver();
                }

                if (timeout > 0)
                {
                    _screenSaver.SetScreenSaveTimeout(timeout);
                    _screenSaver.EnableScreenSave(true);
                }
                else
                {
                    _screenSaver.EnableScreenSave(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// The session's screen saver started: the client's starts too, showing the user.
        /// </summary>
        void HandleScreensaverStartedMessage(ScreensaverStartedMessage ssm)
        {
            try
            {
                if (ScreenSaverDisabled)
                {
                    Tracer.TraceInfo("Screen saver disabled by configuration, not started");
                    return;
                }

                if (_screenSaver == null)
                {
                    _screenSaver = new ScreenSaver();
                }

                _screenSaver.SetUsername(Environment.UserName + "\t" + Environment.UserDomainName);
                _screenSaver.Activate();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        bool ScreenSaverDisabled
        {
            get { return ConfigurationHelper.Instance.CurrentConfiguration.ServerConfiguration.ServerOptions.DisableScreenSaver; }
        }

        /// <summary>
        /// The answer to the ValidatePasswordRequestMesssage that subscriberTimer_Elapsed sends.
        /// </summary>
        void HandleValidatePasswordReplyMessage(ValidatePasswordReplyMesssage vprm)
        {
            try
            {
                bool validated = !string.IsNullOrEmpty(vprm.EncryptedPassword);

                Tracer.TraceInfo("\t Password validation reply received, validated: {0}", validated);

                // As for a user authentication that succeeds, logoff is no longer blocked, and the
                // completed validation is marked where Stop removes it.
                if (validated)
                {
                    RegistryOperations.SetDWord(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64,
                        VDXStringsDE.EngineFileName_VDX_DesktopExtensions, Properties.Settings.Default.PasswordValidationCompletedSuccessfully, 1, false);
                    SendBlockShutdownMessage(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            _passwordValidationInProgress = false;
        }

        #endregion

        #region Session state

        /// <summary>
        /// Maps a drive of the session and keeps it in the session state, which unmaps it when the
        /// engine stops.
        /// </summary>
        void MapDrive(ConnectDrivesMessage.DriveInfo d)
        {
            try
            {
                var connectMethod = d.ConnectMethod == ConnectDrivesMessage.DriveInfo.ConnectMethods.Fast
                    ? DeviceConnectMethod.Fast
                    : DeviceConnectMethod.Normal;

                var driveMapping = new DriveMapping(d.DriveLetter, d.UNCPath, connectMethod);

                Tracer.TraceInfo("Mapping drive {0}", d);

                // MapDrive throws when the mapping fails; the catch below then traces the failure
                // and the session state stays unchanged.
                DriveMapping.MapDrive(driveMapping);

                if (!_sessionState.SessionsDrives.ContainsDrive(driveMapping.DriveLetter))
                {
                    _sessionState.SessionsDrives.Add(driveMapping);
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceError("Failed to map drive {0}: {1}", d, ex.Message);
            }
        }

        /// <summary>
        /// Undoes what the session changed on the client when the engine stops: its drives,
        /// printers and default printer, the screen saver settings and the hidden taskbar. Work
        /// areas are restored by Stop itself.
        /// </summary>
        void ApplyLogoffConfiguration()
        {
            Tracer.TraceDebug("Applying logoff configuration");

            // Each step has its own try, so a failing one does not keep the others from running.
            try
            {
                lock (_printerLock)
                {
                    _sessionState.Restore();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            try
            {
                if (_screenSaver != null)
                {
                    _screenSaver.Dispose();
                    _screenSaver = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            try
            {
                ShowTaskbar(ConfigurationHelper.Instance.CurrentConfiguration.ClientConfiguration.ClientOptions.HideClientTaskbar);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Start Process helpers

        /// <summary>
        /// Replaces the package root token of an App-V location with the root folder of the
        /// installed package that holds the location.
        /// </summary>
        /// <returns>The resolved location, or the location as given when no package holds it.</returns>
        string ResolveAppVPackageLocation(string location)
        {
            try
            {
                if (string.IsNullOrEmpty(location) || location.IndexOf(AppVPackageRootToken, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return location;
                }

                string packageStore = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "App-V");

                if (!Directory.Exists(packageStore))
                {
                    return location;
                }

                // The store holds a folder per package, a folder per version inside it and the
                // package's files under Root.
                foreach (string package in Directory.GetDirectories(packageStore))
                {
                    foreach (string version in Directory.GetDirectories(package))
                    {
                        string packageRoot = Path.Combine(version, "Root");
                        string resolved = location.Replace(AppVPackageRootToken, packageRoot, true);

                        if (File.Exists(resolved) || Directory.Exists(resolved))
                        {
                            Tracer.TraceDebug("App-V location {0} resolved to {1}", location, resolved);
                            return resolved;
                        }
                    }
                }

                Tracer.TraceWarning("App-V location {0} is in no installed package", location);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return location;
        }

        /// <summary>
        /// Starts a file from a 32-bit process on a 64-bit OS through the 64-bit command processor,
        /// which the Sysnative alias reaches past the file system redirection.
        /// </summary>
        /// <returns>The PID of the started helper, 0 when it did not start.</returns>
        int StartWithStubHelper(string processName)
        {
            var ret = 0;
            try
            {
                string stubHelper = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative", "cmd.exe");

                var psi = new ProcessStartInfo
                {
                    FileName = stubHelper,
                    Arguments = string.Format("/c start \"\" \"{0}\"", processName),
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                Tracer.TraceDebug("Starting {0} through {1}", processName, stubHelper);

                using (var process = Process.Start(psi))
                {
                    if (process != null)
                    {
                        ret = process.Id;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceWarning("Failed to start {0} through the stub helper: {1}", processName, ex.Message);
                var warn = new WindowCreateFailedMessage { ProcessName = processName, ErrorMessage = ex.Message };
                SendMessageToServer(warn);
            }

            return ret;
        }

        /// <summary>
        /// Sends a message to the helper service registered under the identifier, over its pipe.
        /// </summary>
        void SendBelreTroMessage(Guid belreTroIdentifier, IPCBaseMessage message)
        {
            BelreTro.IPCMessageQueueMonitor.SendPluginMessage(belreTroIdentifier, message);
        }

        #endregion

        /// <summary>
        /// The application names of a configured list (separated by ';' or ','), lower-case.
        /// </summary>
        internal static IEnumerable<string> SplitApplicationList(string applicationList)
        {
            if (string.IsNullOrWhiteSpace(applicationList))
            {
                return Enumerable.Empty<string>();
            }

            return applicationList.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => name.Trim().ToLower())
                .Where(name => name.Length > 0);
        }
    }
}
