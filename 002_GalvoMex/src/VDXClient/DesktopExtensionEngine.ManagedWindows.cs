using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;
using Native;
using GalvoMex;
using ELROVAN.WindowManagement;
using TorneLix.Messages;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        /// <summary>
        /// Access right that OpenInputDesktop asks for when probing the input desktop.
        /// </summary>
        private const uint DESKTOP_SWITCHDESKTOP = 0x0100;

        #region Manage Window

        /// <summary>
        /// Manages the window: the inverse of UnmanageWindow. The window is tracked, kept above the
        /// session window (classic silhouette logic), loses its local taskbar tab and is announced
        /// to the server, which then sends its silhouettes.
        /// </summary>
        /// <param name="wi">The window information.</param>
        /// <param name="activate">Whether the server should activate the window once it has
        /// created it.</param>
        internal void ManageWindow(VDXWindowInfo wi, bool activate)
        {
            lock (wi)
            {
                if (wi.IsManaged)
                {
                    Tracer.TraceDebug("Window {0} is already managed", wi.Handle.ToInt64());
                    return;
                }

                SetVDXEvent(string.Format("Manage window event received for engine {0}", _engineID.ToString()));
                wi.IsManaged = true;

                try
                {
                    Tracer.TraceDebug("Manage window {0} with title {1}", wi.Handle.ToInt64(), wi.LastKnownTitle);

                    lock (_windows)
                    {
                        if (!_windows.ContainsKey(wi.Handle))
                        {
                            _windows.Add(wi.Handle, wi);
                        }
                    }

                    WindowManager.AddManagedWindow(wi.Handle);

                    wi.RefreshInfo();

                    // Region bookkeeping starts afresh; the silhouettes the server sends for the
                    // window fill it again.
                    wi.ResetRegionInfo();

                    if (!UseReverseSilhouetteLogic && wi.WindowType != VDXWindowInfo.TypeOfWindow.IgnoreSilhouette)
                    {
                        // The same RemoveTopMost value that the move handler reads decides
                        // whether a managed window is put on top of the session window.
                        if (1 == RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64,
                                @"Software\ELROVAN Software\VDX", "RemoveTopMost", 1))
                        {
                            Win32WindowHelper.SetWindowToTopMost(wi.Handle);
                        }
                    }

                    // The window now has its tab in the session's taskbar, so the local one goes.
                    if (_taskbarHelper != null && wi.ShowInTaskbar)
                        _taskbarHelper.DeleteTab(wi.Handle);

                    // Windows found by enumeration come without a title.
                    if (wi.LastKnownTitle == null)
                    {
                        wi.LastKnownTitle = Win32WindowHelper.GetWindowText(wi.Handle);
                    }

                    WindowCreatedMessage wcm = new WindowCreatedMessage
                    {
                        ClientHandle = wi.Handle,
                        ClientOwnerHandle = wi.FirstParentlessOwnerHandle,
                        ProcessName = wi.ProcessName,
                        WindowTitle = wi.LastKnownTitle,
                        Bounds = wi.Bounds.ToSessionLocation(),
                        RestoreBounds = wi.RestoreBounds.ToSessionLocation(),
                        WindowType = (WindowCreatedMessage.TypeOfWindow)wi.WindowType,
                        IconData = wi.IconData,
                        RegionData = SilhouetteHelper.GetRegionRawData(wi.Handle),
                        WindowStyle = (ulong)wi.Style,
                        WindowExStyle = (ulong)wi.ExStyle,
                        ShowInTaskBar = wi.ShowInTaskbar,
                        // A modal window has disabled its owner
                        ShowModal = wi.OwnerHandle != IntPtr.Zero && !User32.IsWindowEnabled(wi.OwnerHandle),
                        // No window is activated while the already running applications are
                        // being taken over.
                        ForceActivateClient = activate && _allowActivate
                    };

                    SendMessageToServer(wcm);

                    if (Settings.Instance.UseBitmaps)
                    {
                        SendWindowBitmap(wi);
                    }

                    wi.StoreLastKnownLocation();

                    Tracer.TraceDebug("[{0}] Finished managing window with title {1}", wi.Handle.ToInt64(), wi.LastKnownTitle);
                }
                catch (Exception ex)
                {
                    Tracer.TraceDebug("[{0}] Exception in ManageWindow() {1}", wi.Handle.ToInt64(), ex.Message);
                    ExceptionHandler.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Sends the image of the window as PNG, with its bounds.
        /// </summary>
        private void SendWindowBitmap(VDXWindowInfo wi)
        {
            Rectangle bounds = wi.Bounds;

            using (Bitmap bitmap = Win32WindowHelper.GetBitmap(wi.Handle, false))
            {
                // A window without area has no image
                if (bitmap == null)
                    return;

                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);

                    WindowBitmapMessage wbm = new WindowBitmapMessage
                    {
                        ClientHandle = wi.Handle,
                        ImageBytes = stream.ToArray(),
                        BoundingBox = bounds.ToSessionLocation()
                    };

                    SendMessageToServer(wbm);
                }
            }
        }

        /// <summary>
        /// Tells the server the current bounds of every managed window.
        /// </summary>
        private void RefreshAllManagedWindows()
        {
            VDXWindowInfo[] managedWindows;

            lock (_windows)
            {
                managedWindows = _windows.Values.Where(wi => wi.IsManaged).ToArray();
            }

            foreach (VDXWindowInfo wi in managedWindows)
            {
                RefreshWindow(wi);
            }
        }

        /// <summary>
        /// Reads the window's state again and queues its bounds for the server.
        /// </summary>
        private void RefreshWindow(VDXWindowInfo wi)
        {
            try
            {
                lock (wi)
                {
                    if (!wi.IsManaged)
                        return;

                    wi.RefreshInfo();

                    TriggerServerWindowUpdate(wi);

                    wi.StoreLastKnownLocation();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Queues a bounds message for the window. The silhouette timer sends the queued messages;
        /// a newer message for the same window replaces the older one.
        /// </summary>
        internal void TriggerServerWindowUpdate(VDXWindowInfo windowInfo, Rectangle bounds)
        {
            WindowBoundsChangedMessage wbcm = new WindowBoundsChangedMessage
            {
                ClientHandle = windowInfo.Handle,
                Bounds = bounds.ToSessionLocation(),
                IsMaximized = windowInfo.IsMaximized,
                IsMinimized = windowInfo.IsMinimized
            };

            lock (_moveLocker)
            {
                _wbcm[windowInfo.Handle] = wbcm;
            }
        }

        #endregion

        #region Silhouette

        /// <summary>
        /// The inverse of ApplySilhouetteBehaviour: the server is told the silhouette is off, every
        /// managed window is released, the session window gets its place back and the taskbar and
        /// working areas follow the current state.
        /// </summary>
        private void UnapplySilhouetteBehaviour()
        {
            Tracer.TraceDebug("Removing silhouette behaviour from main window {0}", RealEstateManager.MasterMainWindowHandle.ToInt64());

            VDXWindowInfo[] windows;

            lock (_windows)
            {
                SilhouetteActiveMessage silhouetteActiveMessage = new SilhouetteActiveMessage(false);
                SendMessageToServer(silhouetteActiveMessage);
                windows = _windows.Values.ToArray();
            }

            // UnmanageWindow takes each window's lock and then _windows, so the list is walked
            // outside the _windows lock.
            foreach (VDXWindowInfo wi in windows)
            {
                if (wi.IsManaged)
                {
                    UnmanageWindow(wi);
                }
            }

            if (UseReverseSilhouetteLogic)
            {
                if (_backgroundForm != null && !_backgroundForm.IsDisposed)
                {
                    _backgroundForm.InvokeEx(f => f.Hide());
                }
            }
            else
            {
                SessionRestoreTopmost();
            }

            RealEstateManager.ApplyWorkingAreas();
            ShowOrHideTaskbar(false);
        }

        /// <summary>
        /// Reverse silhouette logic: the session window is shaped so that the managed windows show
        /// through it. It keeps its whole frame except the masks of the managed windows that are
        /// visible and enabled.
        /// </summary>
        private void ApplySessionMask()
        {
            // After the server stopped the silhouette the session window keeps its full shape
            if (_stopSilhouette)
            {
                Tracer.TraceDebug("Silhouette stopped, session mask not applied");
                return;
            }

            try
            {
                IntPtr mainWindowHandle = RealEstateManager.MasterMainWindowHandle;
                Rectangle sessionBounds = Win32WindowHelper.GetBounds(mainWindowHandle);

                // Window region coordinates start at the window's top-left corner
                IntPtr sessionRegion = Helpers.CreateRectRgn(0, 0, sessionBounds.Width, sessionBounds.Height);
                IntPtr sessionMask = Helpers.CreateRectRgn(0, 0, 0, 0);

                try
                {
                    // The masks stay locked until they are combined, because a destroyed window
                    // deletes its mask under the same lock.
                    lock (_windows)
                    {
                        IntPtr[] masks = _windows.Values
                            .Where(wi => wi.IsManaged && wi.IsVisible && wi.Enabled)
                            .Select(wi => wi.Mask)
                            .ToArray();

                        int count = Helpers.GetSessionMask(masks, sessionMask);

                        Tracer.TraceDebug("Session mask made of {0} windows", count);

                        if (count > 0)
                        {
                            Helpers.CombineRgn(sessionRegion, sessionRegion, sessionMask, Helpers.CombineRgnStyles.RGN_DIFF);
                        }
                    }

                    // After a successful call the system owns the region
                    if (Helpers.SetWindowRgn(mainWindowHandle, sessionRegion, true) == 0)
                    {
                        Tracer.TraceDebug("Failed to apply the session mask to {0}", mainWindowHandle.ToInt64());
                        Helpers.DeleteObject(sessionRegion);
                    }
                }
                finally
                {
                    Helpers.DeleteObject(sessionMask);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Moves the session position window to where the session now is.
        /// </summary>
        private void RePositionSessionWindow()
        {
            try
            {
                if (_sessionPosWindowHandle == IntPtr.Zero)
                    return;

                Point sessionLocation = RealEstateManager.CurrentSessionLocation;

                Tracer.TraceDebug("Session position window {0} moved to {1}", _sessionPosWindowHandle.ToInt64(), sessionLocation);

                Win32WindowHelper.SetWindowPosition(_sessionPosWindowHandle, sessionLocation.X, sessionLocation.Y);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Background

        /// <summary>
        /// Places the background form over the session window.
        /// </summary>
        private void UpdateBackgroundWindow()
        {
            // On a scaled display the engine has no background form
            if (_backgroundForm == null || _backgroundForm.IsDisposed)
                return;

            Rectangle sessionBounds = Win32WindowHelper.GetBounds(RealEstateManager.MasterMainWindowHandle);

            Tracer.TraceDebug("Background window set to {0}", sessionBounds);

            _backgroundForm.InvokeEx(f => f.SetScreenBounds(sessionBounds));
        }

        /// <summary>
        /// Shows the background form over the session window, without activating it.
        /// </summary>
        private void ShowBackground()
        {
            if (_backgroundForm == null || _backgroundForm.IsDisposed)
                return;

            UpdateBackgroundWindow();

            _backgroundForm.InvokeEx(f =>
            {
                Win32WindowHelper.ShowWindowNoActivate(f.Handle);
                Win32WindowHelper.SetWindowToBottom(f.Handle);
            });
        }

        /// <summary>
        /// Finds the desktop's list view (SysListView32 under Progman/SHELLDLL_DefView), the parent
        /// of the background form.
        /// </summary>
        private void GetSysListView()
        {
            try
            {
                _progmanWnd = Win32WindowHelper.FindWindow("Progman", null);

                IntPtr defView = Win32WindowHelper.GetChildWindowByClassName(_progmanWnd, "SHELLDLL_DefView");

                _sysListView = Win32WindowHelper.GetChildWindowByClassName(defView, "SysListView32");

                Tracer.TraceDebug("Desktop list view: {0}", _sysListView.ToInt64());
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Win32

        /// <summary>
        /// A locked workstation switches input to the secure desktop, which this process may not
        /// open.
        /// </summary>
        private static bool IsWorkstationLocked()
        {
            try
            {
                IntPtr inputDesktop = User32.OpenInputDesktop(0, false, DESKTOP_SWITCHDESKTOP);

                if (inputDesktop == IntPtr.Zero)
                    return true;

                User32.CloseDesktop(inputDesktop);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            return false;
        }

        private static string GetClassName(IntPtr hWnd)
        {
            StringBuilder className = new StringBuilder(256);
            User32.GetClassName(hWnd, className, className.Capacity);
            return className.ToString();
        }

        private static IntPtr GetWindow(IntPtr hWnd, GetWindow_Cmd uCmd)
        {
            return Win32WindowHelper.GetWindow(hWnd, (uint)uCmd);
        }

        private static int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount)
        {
            return Win32WindowHelper.GetWindowText(hWnd, lpString, nMaxCount);
        }

        /// <summary>
        /// Sets the named event for whoever waits on it; nothing happens when no one created it.
        /// </summary>
        private static void SetVDXEvent(string eventName)
        {
            try
            {
                IntPtr eventHandle = Kernel32.OpenEvent((uint)SYNCOBJECTACCESS.EVENT_MODIFY_STATE, false, eventName);

                if (eventHandle == IntPtr.Zero)
                {
                    Tracer.TraceDebug("No event named '{0}' to set", eventName);
                    return;
                }

                try
                {
                    Kernel32.SetEvent(eventHandle);
                }
                finally
                {
                    Kernel32.CloseHandle(eventHandle);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs on the WindowManager's thread: closing the WindowManager removes its window hooks.
        /// </summary>
        private void UnhookEventsCallback(object sender, EventArgs e)
        {
            try
            {
                SystemEvents.SessionSwitch -= ProcessSessionSwitchEvent;
                _usbDriveDetector?.Dispose();

                Tracer.TraceDebug("Closing the window manager");

                WindowManager.Close();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Process Window Activated events.
        /// </summary>
        public void ProcessWindowActivatedEvent(WindowActivatedEventArgs e)
        {
            VDXWindowInfo wi = null;
            lock (_windows)
            {
                _windows.TryGetValue(e.WindowHandle, out wi);
            }

            if (wi == null)
            {
                // We didn't know about this window either
                return;
            }

            // Activations are forwarded to the server only for windows that are both tracked and
            // managed.
            if (!wi.IsManaged)
            {
                return;
            }

            Tracer.TraceDebug("Window activated, Handle: [{0}], previous: [{1}]", e.WindowHandle.ToInt64(), e.PreviousWindowHandle.ToInt64());

            WindowActivatedMessage wam = new WindowActivatedMessage
            {
                ClientHandle = e.WindowHandle,
                PreviousClientHandle = e.PreviousWindowHandle,
                IsMaximized = wi.IsMaximized,
                IsMinimized = wi.IsMinimized
            };
            SendMessageToServer(wam);
        }

        /// <summary>
        /// Sends the server the state of every managed window.
        /// </summary>
        private void windowHealthTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _windowHealthTimer.Stop();

            try
            {
                if (VDXState == VDXStates.ConnectedEngineRunning)
                {
                    VDXWindowInfo[] managedWindows;

                    lock (_windows)
                    {
                        managedWindows = _windows.Values.Where(wi => wi.IsManaged).ToArray();
                    }

                    WindowHealthMessage whm = new WindowHealthMessage();

                    foreach (VDXWindowInfo wi in managedWindows)
                    {
                        lock (wi)
                        {
                            wi.RefreshInfo();

                            whm.Windows.Add(new WindowHealthMessage.WindowInfo
                            {
                                WindowHandle = wi.Handle,
                                LastKnownTitle = wi.LastKnownTitle ?? string.Empty,
                                LastKnownBounds = wi.Bounds.ToSessionLocation(),
                                IsVisible = wi.IsVisible,
                                Enabled = wi.Enabled,
                                Maximized = wi.IsMaximized,
                                Minimized = wi.IsMinimized,
                                WindowStyles = (uint)wi.Style,
                                WindowExStyles = (uint)wi.ExStyle
                            });
                        }
                    }

                    SendMessageToServer(whm);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

            _windowHealthTimer.Start();
        }

        #endregion
    }
}
