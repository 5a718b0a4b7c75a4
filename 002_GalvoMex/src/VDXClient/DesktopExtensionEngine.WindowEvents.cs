/*
 * Picks the window that stands for the remote session, points RealEstateManager at it, works out
 * whether it runs full screen across the whole client desktop, and may switch an auto-hide taskbar
 * to always-on-top while putting the session window's bounds back afterwards. The window manager
 * handlers only wrap each event as a WindowEvent and enqueue it on _windowMessageQueueMonitor. The
 * public Process methods handle created, destroyed and flashed events. They share the _windows
 * dictionary, locking it on each access, and report destroyed and flashed windows to the server. A
 * destroyed master window in the Background state reruns session detection instead of the usual
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TorneLix;
using GalvoMex;
using ELROVAN.WindowManagement;
using TorneLix.Messages;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        /// <summary>
        /// The candidate handle comes first from the master main window, falling back to the
        /// current process's main window. A process-name search can then replace it: rdpshell, then
        /// svchost, for RDP, or wfshell otherwise. Whatever handle results is logged, compared with
        /// the master and passed on.
        /// </summary>
        private void DetermineSessionWindow()
        {
            IntPtr check = IntPtr.Zero;
            // Lets queued window messages be handled before the master handle is read.
            Application.DoEvents();
            IntPtr m = RealEstateManager.MasterMainWindowHandle;
            if (!m.Equals(IntPtr.Zero))
            {
                // After a half-second pause the master handle is checked again, so a window that
                // was destroyed meanwhile falls back to the process main window.
                Thread.Sleep(500);

                if (ELROVAN.WindowManagement.Win32WindowHelper.IsWindow(RealEstateManager.MasterMainWindowHandle))
                {
                    check = RealEstateManager.MasterMainWindowHandle;
                }
                else
                {
                    check = Process.GetCurrentProcess().MainWindowHandle;
                }
            }
            else
            {
                check = Process.GetCurrentProcess().MainWindowHandle;
            }

            // Determine what the session window is
            Process[] pt = Process.GetProcessesByName("rdpclip");
            // The search runs when there is no candidate or when any rdpclip process exists, so in
            // the rdpclip case even a live master handle can be replaced.
            if (check.Equals(IntPtr.Zero) || pt.Length > 0)
            {
                // The RDP branch is chosen only when the current process name starts with "rdp",
                // case-insensitively; any other name, including a process found through rdpclip,
                // takes the wfshell branch.
                if (Process.GetCurrentProcess().ProcessName.ToLowerInvariant().StartsWith("rdp"))
                {
                    Tracer.TraceDebug("This is an RDP protocol session, determine proper window...");
                    pt = Process.GetProcessesByName("rdpshell");
                    // Only the first process returned is used, and its MainWindowHandle can itself
                    // be zero, which is why the zero checks below follow.
                    if (pt.Length > 0)
                    {
                        check = pt[0].MainWindowHandle;
                        Tracer.TraceDebug("RDP protocol details located, rdpshell handle value located: {0}", check.ToInt64());
                    }

                    if (check.Equals(IntPtr.Zero))
                    {
                        Tracer.TraceDebug("Problem detecting RDP protocol details, trying to use svchost.exe...");
                        pt = Process.GetProcessesByName("svchost");
                        if (pt.Length > 0)
                        {
                            check = pt[0].MainWindowHandle;
                            Tracer.TraceDebug("RDP protocol details located, svchost handle value located: {0}", check.ToInt64());
                        }
                    }

                    // This last fallback only logs every process name; it never assigns check, so
                    // the handle stays zero after it.
                    if (check.Equals(IntPtr.Zero))
                    {
                        Tracer.TraceDebug("Problem detecting RDP protocol (svchost), trying slow and steady...");

                        Process[] pss = Process.GetProcesses();
                        Process ps;

                        for (int i = 0; i < pss.Length; i++)
                        {
                            ps = pss[i];

                            Tracer.TraceDebug("Looking at process: {0}", ps.ProcessName);
                        }
                    }
                }
                else
                {
                    Tracer.TraceDebug("Trying to find ICA protocol session window...");
                    // In this branch the handle taken here is the main window of the first wfshell
                    // process.
                    pt = Process.GetProcessesByName("wfshell");
                    // With no wfshell process, check keeps its earlier value, which may still be
                    // the master handle.
                    if (pt.Length > 0)
                    {
                        check = pt[0].MainWindowHandle;
                        Tracer.TraceDebug("ICA protocol details located, wfshell handle value located: {0}", check.ToInt64());
                    }
                }
            }

            Tracer.TraceDebug("Detecting session window having handle: {0}", check.ToInt64());

            // Set up the session and master Main Window links
            if (check != RealEstateManager.MasterMainWindowHandle)
            {
                // Init runs only when the handle changed, and RunningFullScreen is then read from
                // the master handle as Init left it. When the handles match, RunningFullScreen
                // keeps its previous value.
                Tracer.TraceDebug("Sessionwindow != MasterMainWindow: {0}-{1}", RealEstateManager.MasterMainWindowHandle.ToInt64(), check.ToInt64());
                RealEstateManager.Init(check);
                RunningFullScreen = ELROVAN.WindowManagement.FullScreenHelper.IsRunningFullScreen(RealEstateManager.MasterMainWindowHandle);
                if (RunningFullScreen)
                {
                    UpdateBackgroundWindow();
                }

                // Only pushes the handle to the form; an unchanged handle is not sent again.
                SetSessionHandleLabel(check);
            }
            else
            {
                Tracer.TraceDebug("Sessionwindow == MasterMainWindow: {0}", RealEstateManager.MasterMainWindowHandle.ToInt64());
            }

            // Determine whether the current window that we're looking at is running in full screen or not
            if (RunningFullScreen)
            {
                VDXWindowInfo info = RealEstateManager.SessionWindow;
                Rectangle bounds = info.Bounds;
                // Exact equality is required: a 1920x1080 window at 0,0 on a 3840x1080 two-monitor
                // desktop area gives false.
                FullScreenCoversAllMonitors = bounds.Equals(RealEstateManager.GetClientDesktopArea());
            }
            else
            {
                FullScreenCoversAllMonitors = false;
            }

            Tracer.TraceDebug("FullScreenCoversAllMonitors: " + FullScreenCoversAllMonitors);

            // Handle the Taskbar
            if (!_taskbarReset && FullScreenCoversAllMonitors)
            {
                // Get the taskbar window
                IntPtr taskbarWindow = Win32WindowHelper.FindWindow(Win32ProcInterop.APPBAR, "");

                // Make sure the taskbar is set to autohide
                if (TaskbarHelper2.GetTaskbarState(taskbarWindow) == TaskbarHelper2.AppBarStates.AutoHide)
                {
                    Tracer.TraceDebug("Resetting the taskbar...");

                    // Get the bounds of the session window, we need to reposition this after the taskbar changes
                    Rectangle bounds = Win32WindowHelper.GetBounds(check);

                    // _taskbarBusy stays true through the state change, both half-second sleeps
                    // and the window restore, about one second in all.
                    _taskbarBusy = true;

                    // Change the taskbar AutoHide
                    TaskbarHelper2.SetTaskbarState(TaskbarHelper2.AppBarStates.AlwaysOnTop, taskbarWindow);

                    _taskbarReset = true;

                    // Sleep for 500 msecs
                    Thread.Sleep(500);

                    Tracer.TraceDebug("On-going session window bounds.Width: {0}", bounds.Width.ToString());

                    // Set the window size back to what it was before
                    Win32WindowHelper.SetWindowPositionAndSize(check, bounds);

                    // Sleep for 500 msecs
                    Thread.Sleep(500);

                    Tracer.TraceDebug("Taskbar reset completed.");

                    _taskbarBusy = false;
                }
            }

            // Show or hide the taskbar depending on what state it's in
            ShowOrHideTaskbar(false);
        }

        /// <summary>
        /// Sends the handle to the form on its UI thread through InvokeEx. A missing or disposed
        /// form is skipped, and any exception is swallowed so detection is never stopped by the
        /// form.
        /// </summary>
        void SetSessionHandleLabel(IntPtr main)
        {

            Tracer.TraceDebug("Title of session window detected as...{0}", main.ToInt64());

            try
            {
                frmDesktopExtension temp = _desktopExtensionForm;
                if (!(temp == null) && !_desktopExtensionForm.IsDisposed)
                {
                    _desktopExtensionForm.InvokeEx(a => a.SessionHandle = main);
                }
            }
            catch
            {
            }
        }

        #region Window Event Handlers....

        /// <summary>
        /// The handlers below do no work themselves: each tags the original event args with a
        /// WindowEventTypes value and enqueues them, so the real handling happens wherever the
        /// queue is drained.
        /// </summary>
        void _windowManager_WindowActivated(object sender, WindowActivatedEventArgs e)
        {
            WindowEventQueueMonitor.WindowEvent we = new WindowEventQueueMonitor.WindowEvent();
            we.WindowEventType = WindowEventQueueMonitor.WindowEventTypes.WindowActivated;
            we.WindowEventArgs = e;
            _windowMessageQueueMonitor.Enqueue(we);
        }

        void _windowManager_WindowReplaced(object sender, WindowReplacedEventArgs e)
        {
            WindowEventQueueMonitor.WindowEvent we = new WindowEventQueueMonitor.WindowEvent();
            we.WindowEventType = WindowEventQueueMonitor.WindowEventTypes.WindowReplaced;
            we.WindowEventArgs = e;
            _windowMessageQueueMonitor.Enqueue(we);
        }

        void _windowManager_WindowTitleChanged(object sender, WindowEventArgs e)
        {
            WindowEventQueueMonitor.WindowEvent we = new WindowEventQueueMonitor.WindowEvent();
            we.WindowEventType = WindowEventQueueMonitor.WindowEventTypes.WindowTitleChanged;
            we.WindowEventArgs = e;
            _windowMessageQueueMonitor.Enqueue(we);
        }

        void _windowManager_WindowDestroyed(object sender, WindowEventArgs e)
        {
            WindowEventQueueMonitor.WindowEvent we = new WindowEventQueueMonitor.WindowEvent();
            we.WindowEventType = WindowEventQueueMonitor.WindowEventTypes.WindowDestroyed;
            we.WindowEventArgs = e;
            _windowMessageQueueMonitor.Enqueue(we);
        }

        void _windowManager_WindowFlashed(object sender, WindowEventArgs e)
        {
            WindowEventQueueMonitor.WindowEvent we = new WindowEventQueueMonitor.WindowEvent();
            we.WindowEventType = WindowEventQueueMonitor.WindowEventTypes.WindowFlashed;
            we.WindowEventArgs = e;
            _windowMessageQueueMonitor.Enqueue(we);
        }

        void _windowManager_WindowCreated(object sender, WindowCreatedEventArgs e)
        {
            WindowEventQueueMonitor.WindowEvent we = new WindowEventQueueMonitor.WindowEvent();
            we.WindowEventType = WindowEventQueueMonitor.WindowEventTypes.WindowCreated;
            we.WindowEventArgs = e;
            _windowMessageQueueMonitor.Enqueue(we);
        }

        void _windowManager_WindowMovedSized(object sender, WindowEventArgs e)
        {
            WindowEventQueueMonitor.WindowEvent we = new WindowEventQueueMonitor.WindowEvent();
            we.WindowEventType = WindowEventQueueMonitor.WindowEventTypes.WindowMovedSized;
            we.WindowEventArgs = e;
            _windowMessageQueueMonitor.Enqueue(we);
        }

        /// <summary>
        /// Process Window Created events.
        /// </summary>
        public void ProcessWindowCreatedEvent(WindowCreatedEventArgs e)
        {
            Tracer.TraceDebug("Window created, Handle: [{0}], Title: [{1}], Class name: [{2}]", e.WindowHandle.ToInt64(), e.Title, e.ClassName);

            // Without a known master window no parent check is made.
            if (RealEstateManager.MasterMainWindowHandle != IntPtr.Zero)
            {
                // A direct child of the master window is made topmost and raised. A failed raise
                // is only logged with the Win32 error text and does not stop the method.
                if (Win32WindowHelper.GetParent(e.WindowHandle) == RealEstateManager.MasterMainWindowHandle)
                {
                    Tracer.TraceDebug("Window [{0}] is a child of the master main window [{1}]", e.WindowHandle.ToInt64(), RealEstateManager.MasterMainWindowHandle.ToInt64());

                    Win32WindowHelper.SetWindowToTopMost(e.WindowHandle);

                    if (!Win32WindowHelper.BringWindowToTop(e.WindowHandle))
                    {
                        int e2 = Win32WindowHelper.GetLastError();
                        Tracer.TraceWarning("<vdx:desktopextensionengine.processwindowcreatedevent BringWindowToTop fail={0}/>", Win32WindowHelper.GetErrorMessage(e2));
                    }
                }
            }

            // Every created window reaches OnWindowCreated, whether or not it was a child of the
            // master.
            OnWindowCreated(e.WindowHandle, e.Title, e.ShowInTaskbar);
        }

        /// <summary>
        /// Process Window Destroyed events.
        /// </summary>
        public void ProcessWindowDestroyedEvent(WindowDestroyedEventArgs e)
        {
            // In the Background state, losing the master window means the session window must be
            // found again. The silhouette is undone first, then detection reruns, then the
            // move/size handling. The early return skips the _windows cleanup and sends no server
            // message.
            if (VDXState == VDXStates.Background)
            {
                if (RealEstateManager.MasterMainWindowHandle != IntPtr.Zero && e.WindowHandle == RealEstateManager.MasterMainWindowHandle)
                {
                    Tracer.TraceDebug(string.Format("Window Destroyed, Handle: [{0}]", e.WindowHandle.ToInt64()));

                    UnapplySilhouetteBehaviour();
                    DetermineSessionWindow();
                    HandleSessionWindowMovedSize();
                    return;
                }
            }

            // The handle is dropped from _NonCreateEventApps even when _windows does not know the
            // window.
            if (_NonCreateEventApps != null)
            {
                if (_NonCreateEventApps.Contains(e.WindowHandle))
                {
                    _NonCreateEventApps.Remove(e.WindowHandle);
                }
            }

            lock (_windows)
            {
                // Unknown handles return here, so no destroyed message is sent and the
                // dead-process check does not run for them.
                if (!_windows.ContainsKey(e.WindowHandle))
                {
                    // We didn't know about this window either
                    return;
                }

                _bounceProtector.Remove(e.WindowHandle);
                // Disposed while still reachable through the dictionary, then removed. The
                // bounce-protector entry for the handle is cleared as well.
                _windows[e.WindowHandle].Dispose();
                _windows.Remove(e.WindowHandle);
            }

            Tracer.TraceDebug("Window Destroyed, Handle: [{0}], manipulations completed.", e.WindowHandle.ToInt64());

            // Built before the dead-process check so ExtendedProperties can be filled in below.
            TorneLix.Messages.WindowDestroyedMessage wdd = new TorneLix.Messages.WindowDestroyedMessage { ClientHandle = e.WindowHandle };

            // The session mask is reapplied only when reverse silhouette logic is on and the
            // session runs full screen.
            if (UseReverseSilhouetteLogic)
            {
                if (RunningFullScreen)
                {
                    ApplySessionMask();
                }
            }

            #region Dead process check
            // Look at the pids we know about and see if any of them have died
            var ids = _customIcons.Keys.ToArray();
            // The keys are copied to an array first, so removing dead entries inside the loop does
            // not change a collection being enumerated. Every exception from GetProcessById counts
            // as a dead process. The values of dead entries are joined with a trailing bar, so two
            // dead entries with values A and B give "A|B|".
            var sb = new StringBuilder();
            for (int i = 0; i < ids.Length; i++)
            {
                int id = ids[i];
                try
                {
                    Process.GetProcessById(id);
                }
                catch (Exception)
                {
                    // The process is dead
                    sb.Append((_customIcons[id]) + "|");
                    _customIcons.Remove(id);
                    Tracer.TraceInfo(string.Format("Process '{0}' has died", id));
                }
            }

            // ExtendedProperties is set only when at least one process was found dead; otherwise
            // it is left as the message created it.
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                wdd.ExtendedProperties = sb.ToString();
            }
            #endregion

            SendMessageToServer(wdd);
        }

        public void ProcessWindowFlashedEvent(WindowEventArgs e)
        {
            VDXWindowInfo wi = null;
            lock (_windows)
            {
                // The lookup is done under the lock, but the checks and the send run after it is
                // released.
                _windows.TryGetValue(e.WindowHandle, out wi);
            }

            if (wi == null)
            {
                // We didn't know about this window either
                return;
            }

            // Unmanaged windows are ignored, so only flashes of managed windows reach the server.
            if (!wi.IsManaged)
            {
                // VDX doesn't own this window
                return;
            }

            Tracer.TraceDebug("Window flashed, Handle: [{0}]", e.WindowHandle.ToInt64());

            // Only the client handle is sent with the flash; no title or state goes with it.
            TorneLix.Messages.WindowFlashedMessage wfm = new TorneLix.Messages.WindowFlashedMessage { ClientHandle = e.WindowHandle };
            SendMessageToServer(wfm);
        }

        #endregion Window Event Handlers....
    }
}
