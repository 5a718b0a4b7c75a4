/*
 * Routes input from outside the window manager into the engine: IPC launch requests, settings
 * changes and USB drive changes, plus the scan of windows that already exist when a session
 * starts. PerformAlreadyRunningAppsLogic waits briefly for system info, records every existing
 * window handle, then calls EnumerateLocalWindows. EnumerateLocalWindows sorts the windows so
 * owners come before the windows they own, and passes each one to OnWindowCreated. OnWindowCreated
 * filters out windows it will not manage, moves session-started windows onto the session work
 * area, and hands the rest to ManageWindow. The _enumerateLocalWindowsRequested flag and
 * _enumerateLocalWindowsLock merge overlapping enumeration requests into extra passes of a single
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using DesktopExtender.Configuration;
using GalvoMex;
using ELROVAN.OperatingSystem;
using ELROVAN.OperatingSystem.USBSupport;
using ELROVAN.IPCMessaging.Messages;
using TorneLix;
using TorneLix.Messages;
using ELROVAN.IPCMessaging;
using SELLEVEL.Configuration;
using ELROVAN.WindowManagement;
using GalvoMex.Security;


namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        #region Enumerate Windows

        /// <summary>
        /// Messages are handled only while the engine is in the connected-and-running state; in any
        /// other state they are dropped without a trace. The header and the body are read in turn
        /// from the same stream, so the body is parsed from where the header ended.
        /// </summary>
        private void _belreTroListener_BelreTroMessageReceived(object sender, IPCMessaging.Listeners.BelreTroMessageReceivedEventArgs e)
        {
            if (VDXState != VDXStates.ConnectedEngineRunning) return;

            MemoryStream msgStream = new MemoryStream(e.Message);
            try
            {
                IPCMessageHeader msgHeader = IPCMessageHeader.FromStream(msgStream);

                // The created instance only tells known message types from unknown ones; each case
                // reads the body into its own message object.
                IPCBaseMessage message = IPCMessageManager.CreateInstanceFor(msgHeader.MessageType);

                if (message != null)
                {
                    switch (msgHeader.MessageType)
                    {
                        case IPCMessageType.StartProcessWithElevatedPrivileges:

                            Tracer.TraceInfo("Received request to start process with elevated privileges");

                            IPCLaunchRequestMessage launchRequest = new IPCLaunchRequestMessage();

                            // This must come after the header read, because it continues from the
                            // stream position the header parse left behind.
                            launchRequest.Deserialize(msgStream);

                            // Each launch field, credentials included, is copied one by one into
                            // the shell-execute request sent to the server. A new field on the
                            // launch message is not forwarded unless it is added here.
                            ShellExecuteMessage elevateRequest = new ShellExecuteMessage();

                            elevateRequest.Commandline = launchRequest.ExecutablePath;
                            elevateRequest.Arguments = launchRequest.Argument;
                            elevateRequest.Verb = launchRequest.Verb;
                            elevateRequest.UseShellExecute = launchRequest.UseShellExecute;
                            elevateRequest.WorkingDirectory = launchRequest.WorkingDirectory;
                            elevateRequest.Disable64FileRedirection = launchRequest.Disable64FileRedirection;

                            elevateRequest.Credentials.Domain = launchRequest.Credentials.Domain;
                            elevateRequest.Credentials.Username = launchRequest.Credentials.Username;
                            elevateRequest.Credentials.Password = launchRequest.Credentials.Password;
                            elevateRequest.ProcessWindowStyle = launchRequest.ProcessWindowStyle;
                            elevateRequest.ProcessPriority = launchRequest.ProcessPriority;

                            SendMessageToServer(elevateRequest);

                            Tracer.TraceDebug("Desktop Extension Engine processing launch request {0}", RealEstateManager.MasterMainWindowHandle.ToInt64());

                            //We are going to bring up VDX if we are asked by the agent to start elevated.
                            Win32WindowHelper.BringFormToTop(RealEstateManager.MasterMainWindowHandle);

                            break;
                        default:

                            string error = "Unabled to handle message type ac8e9523-298d-4b8f-8c1f-bf41e841afd3, unknown message type '{0}'";

                            IPCMessageType messageType = msgHeader.MessageType;

                            Tracer.TraceInfo(String.Format(error, messageType.ToString()));

                            break;
                    }
                }
                else
                {
                    Tracer.TraceWarning("Unabled to handle message type f7a4c217-16cd-4661-bfa2-8c30f13361a6, unknown message received");
                }

            }
            finally
            {
                if (msgStream != null)
                {
                    msgStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Only the DebugMode property is mirrored from the settings instance; changes to any other
        /// property are ignored.
        /// </summary>
        void SettingChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DebugMode"))
                DebugMode = Settings.Instance.DebugMode;
        }

        /// <summary>
        /// Any drive change, in either direction, sends the server a freshly built USB info
        /// snapshot. Exceptions go to the handler, so a failure is not raised back into the
        /// detector's event.
        /// </summary>
        void _usbDriveDetector_DeviceChanged(object sender, DriveDetectorEventArgs e)
        {
            try
            {
                USBInfoMessage message = CreateUSBInfoMessage();

                SendMessageToServer(message);
            }
            catch (Exception E)
            {
                ExceptionHandler.HandleException(E);
            }
        }

        /// <summary>
        /// _allowActivate stays false for the whole run and is set back to true in the finally
        /// block, even when an exception is thrown. The scan runs only while
        /// ExecutedAlreadyRunningAppsLogic is false.
        /// </summary>
        void PerformAlreadyRunningAppsLogic()
        {
            Tracer.TraceDebug("VDI: Not Invoked");

            _allowActivate = false;
            try
            {
                if(!ExecutedAlreadyRunningAppsLogic)
                {
                    Tracer.TraceDebug("VDI: Waiting for System Info");

                    // The wait lasts at most 5000 ms; after a timeout the scan still goes ahead,
                    // only with a warning.
                    if (!_systemInfoReceived.WaitOne(5000))
                    {
                        Tracer.TraceWarning("Timeout waiting for system info");
                    }

                    // Resetting the signal makes any later wait block until system info arrives
                    // again.
                    _systemInfoReceived.Reset();

                    // This is a snapshot of every window handle that exists before the session's
                    // own windows are processed.
                    _windowsBeforeSessionStarted.Clear();

                    foreach (ELROVANWindowInfo window in WindowEnumerator.EnumerateAllWindows())
					{
                        _windowsBeforeSessionStarted.Add(window.Handle);
					}

                    EnumerateLocalWindows();

                    // The flag is set only after enumeration returns. If an exception is thrown
                    // earlier, the flag stays false and the next call runs the scan again.
                    ExecutedAlreadyRunningAppsLogic = true;
                }
                else
                {
                    Tracer.TraceInfo("Already detected running: {0}", ConfigurationHelper.Instance.CurrentConfiguration.ClientConfiguration.ClientOptions.DetectAlreadyRunningClientApps);
                }
            }
            catch (Exception E)
            {
                ExceptionHandler.HandleException(E);
            }
            finally
            {
                _allowActivate = true;
            }
        }

        /// <summary>
        /// The flag is set before the lock is taken. A caller that finds it already set returns at
        /// once. A caller that sets it while another thread is inside the loop either causes one
        /// more pass or waits on the lock and then finds nothing left to do.
        /// </summary>
        void EnumerateLocalWindows()
        {
            if (!_enumerateLocalWindowsRequested)
            {

                _enumerateLocalWindowsRequested = true;

                Tracer.TraceDebug("Received enumerate windows event on Thread {0}", Thread.CurrentThread.ManagedThreadId);

                lock (_enumerateLocalWindowsLock)
                {
                    Tracer.TraceDebug("Entered lock on thread {0}", Thread.CurrentThread.ManagedThreadId);

                    bool shouldRefresh = false;

                    // Each pass clears the flag before enumerating, so a request made during a
                    // pass is served by the next iteration.
                    while (_enumerateLocalWindowsRequested)
                    {
                        shouldRefresh = true;

                        _enumerateLocalWindowsRequested = false;

                        try
                        {
                            List<ELROVANWindowInfo> windows = WindowEnumerator.EnumerateAllWindows();

                            // The order matters because each owner window reaches OnWindowCreated
                            // before the windows it owns.
                            windows = Sort(windows);

                            if(ExceptionsAndLoggingSettings.EnableMicroLogging)
                            {
                                Tracer.TraceDebug("Total windows that need to be processed: {0}", windows.Count);

                                int i = 0;

                                // With micro logging on, every window is also logged with a
                                // 1-based position in the sorted order.
                                foreach (ELROVANWindowInfo tmp in windows)
                                {
                                    i++;

                                    Tracer.TraceDebug("VDI Enumerate Local Windows({0}): {1}", i, tmp);
                                }
                            }


                            foreach (ELROVANWindowInfo window in windows)
                            {
                                Tracer.TraceDebug(String.Format("ELROVAN: Processing Local Window: Handle: {0} '{1}' [{2:X8}] Owner: {3}  Parentless: {4}", window.Handle.ToInt64(), window.Title, window.ShowInTaskbar.ToString(), window.OwnerHandle.ToInt64(), window.FirstParentlessOwnerHandle.ToInt64()));

                                // Each window has its own try, so one failing window does not stop
                                // the rest of the pass.
                                try
                                {
                                    Tracer.TraceDebug(String.Format("Calling OnWindowCreated {0}", window.Handle.ToInt64()));

                                    OnWindowCreated(window.Handle, window.Title, window.ShowInTaskbar);
                                }
                                catch (Exception E)
                                {
                                    ExceptionHandler.HandleException(E);
                                }
                            }
                        }
                        catch (Exception E)
                        {
                            ExceptionHandler.HandleException(E);
                        }                        
                    }

                    // The refresh runs only if at least one pass ran; a thread that entered the
                    // lock after its request was already served skips it.
                    if (shouldRefresh)
                    {
                        RefreshAllManagedWindows();
                    }

                    Tracer.TraceDebug("Exiting lock on thread {0}", Thread.CurrentThread.ManagedThreadId);
                }
            }
            else
            {
                Tracer.TraceDebug("Enumerate local windows already requested");
            }
        }

        /// <summary>
        /// Windows with no parentless owner come first, in their input order. Each later round adds
        /// every window whose owner handle is no longer in the remaining list. For example, with A
        /// (no owner), B owned by A and C owned by B: A is added first, round one adds B but not C
        /// because B is still remaining, and round two adds C. The caller's list is emptied.
        /// </summary>
        static List<ELROVANWindowInfo> Sort(List<ELROVANWindowInfo> source)
        {
            List<ELROVANWindowInfo> result = new List<ELROVANWindowInfo>();
            
            List<ELROVANWindowInfo> ownerlessWindows = source.FindAll((wi) => wi.FirstParentlessOwnerHandle == IntPtr.Zero);

            if (ownerlessWindows != null)
            {
                result.AddRange(ownerlessWindows);
            }

            source.RemoveAll((wi) => wi.FirstParentlessOwnerHandle == IntPtr.Zero);

            while(source.Count > 0)
            {
                foreach(ELROVANWindowInfo wi in source)
                {
                    if (source.Find((x) => { return x.Handle == wi.FirstParentlessOwnerHandle; }) == null)
                    {
                        result.Add(wi);
                    }
                }

                // Removing the windows already added lets their owned windows qualify in the next
                // round.
                source.RemoveAll((x) => { return result.Exists((d) => d.Handle == x.Handle); });
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Windows with empty bounds, and windows that AreWeGoingToManage rejects, are returned
        /// from without being managed.
        /// </summary>
        internal void OnWindowCreated(IntPtr windowHandle, string title, bool showInTaskbar)
        {
            VDXWindowInfo windowInfo = null;

            bool isAcadWindow = false;

            IntPtr acadDrawingParent = IntPtr.Zero;

            try
            {
                Tracer.TraceDebug("VDI: OnWindowCreated 0x{0:X8}", windowHandle.ToInt64());

                Rectangle bounds = Win32WindowHelper.GetBounds(windowHandle);

                if (bounds.IsEmpty)
                {
                    Tracer.TraceDebug("Ignoring window 0x{0:X8}, as it has no size", windowHandle.ToInt64());

                    return;
                }

                if (!AreWeGoingToManage(windowHandle))
                {
                    return;
                }
                else
                {
                    // For the three detected drawing applications, a lowercased class name that
                    // starts with "theappframe" and ends with "2" forces showInTaskbar to true.
                    // For example, "TheAppFrame2" qualifies, while "TheAppFrame" does not.
                    SELLEVEL.Configuration.AppDetector.Application app = SELLEVEL.Configuration.AppDetector.Detect(windowHandle);

                    if (app == SELLEVEL.Configuration.AppDetector.Application.acad ||
                        app == SELLEVEL.Configuration.AppDetector.Application.acadlt ||
                        app == SELLEVEL.Configuration.AppDetector.Application.dwgviewr)
                    {
                        string className = GetClassName(windowHandle).ToLower();

                        if (className.StartsWith("theappframe"))
                        {
                            //AutoCAD 2012 uses Class name Theappframe.  When this class is used, we will force this window show in TaskBar
                            //regardless.  If we want to allow launching again through the in-session taskbar, we must force this.

                            if (className.EndsWith("2"))
                            {
                                showInTaskbar = true;
                            }

                        }
                    }

                    Tracer.TraceDebug("VDI: Window 0x{0:X8} {1} '{2}' [{3}]", windowHandle.ToInt64(), bounds, title, showInTaskbar);

                    Tracer.TraceDebug("VDI: OnWindowCreated: 0x{0:X8} managed", windowHandle.ToInt64());

                    // If no window info can be built, only an error is logged and the window is
                    // not managed.
                    windowInfo = CreateWindowInfo(windowHandle, title, showInTaskbar);

                    if (windowInfo != null)
                    {

                        // A window started from the session that lies outside it is moved into
                        // work area index 0. RefreshInfo then updates the stored info, so the
                        // later session check sees the new position.
                        if (windowInfo.IsStartedFromVDXSession)
                        {

                            if (IsWindowOnSession(windowInfo) == false)
                            {

                                FullScreenHelper.SetWindowToSessionBounds(windowInfo, 0, RealEstateManager.CurrentSessionWorkArea);

                                windowInfo.RefreshInfo();

                            }

                        }

                        // A Delphi taskbar controller window is always set to the full session
                        // bounds, whatever its current position.
                        if (windowInfo.IsDelphiTaskbarControllerWindow)
                        {
                            Tracer.TraceInfo("Setting Task Bar Controller Window {0} to Full Session Bounds", windowInfo.Handle);

                            FullScreenHelper.SetWindowToSessionBounds(windowInfo, 0, RealEstateManager.CurrentSessionWorkArea);

                            windowInfo.RefreshInfo();
                        }

                        // Windows still outside the session are not managed, unless they are
                        // Delphi taskbar controller windows.
                        if ((IsWindowOnSession(windowInfo) == false) && (windowInfo.IsDelphiTaskbarControllerWindow == false))
                        {
                            //Setting attributes on window that is on remote monitor!

                            return;
                        }

                        windowInfo.IsAcadMainWindow = isAcadWindow;

                        windowInfo.AcadDrawingParent = acadDrawingParent;

                        ManageWindow(windowInfo, true);
                    }
                    else
                    {
                        Tracer.TraceError("Error creating window info for window 0x{0:X8} '{1}'", windowHandle.ToInt64(), title);
                    }

                }
            }
            catch (System.Exception Ex)
            {
                // Any exception goes to the handler, and a window whose processing fails partway
                // is not passed to ManageWindow.
                ExceptionHandler.HandleException(Ex);
            }
        }
    }
}
