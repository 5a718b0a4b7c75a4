/*
 * Handles window-level events for the desktop extension engine: moves and resizes, session lock
 * and unlock, handle replacement, title changes, server requests for a system menu, and stopping
 * taskbar flashing. The move handler does most of the work. It finds the window in the shared
 * _windows table, refreshes it while holding the window's own lock, and decides whether the move
 * brings an unmanaged window into the session or takes a managed one out. It then reports the
 * window's new position to the server. Title changes reach the server only when they differ from
 * the stored title, and a replaced handle is handled as a destroy followed by a create.
 */
using Microsoft.Win32;
using Native;
using Native.Enums;
using Native.Structs;
using GalvoMex;
using System;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using TorneLix.Messages;
using SELLEVEL.Configuration;
using VDXClient.Properties;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        public void ProcessWindowMovedSizedEvent(ELROVAN.WindowManagement.WindowEventArgs e)
        {
            // The whole handler runs inside this try, so any exception is passed to
            // ExceptionHandler instead of reaching the code that raised the event.
            try
            {
                // The session window is repositioned only when a master handle is known and
                // reverse silhouette logic is off. Either way, a move of the master window still
                // goes on to HandleSessionWindowMovedSize further down.
                if (RealEstateManager.MasterMainWindowHandle != IntPtr.Zero &&
                    e.WindowHandle.Equals(RealEstateManager.MasterMainWindowHandle) && !UseReverseSilhouetteLogic)
                {
                    RePositionSessionWindow();
                }

                // The cast assumes the event is a WindowMovedEventArgs; any other subtype throws
                // InvalidCastException, which the catch below absorbs.
                if (((ELROVAN.WindowManagement.WindowMovedEventArgs)e).IsSuspicous)
                {
                    Tracer.TraceDebug("E: {0} - IsSuspicous", e.WindowHandle.ToInt64());
                    // If no window of class Shell_TrayWnd exists, the suspicious window is pushed
                    // to -32000,-32000 and the handler stops. When the taskbar window is present,
                    // processing goes on normally.
                    if (ELROVAN.WindowManagement.Win32WindowHelper.FindWindow("Shell_TrayWnd", "") == IntPtr.Zero)
                    {
                        // we just caused explorer to crash, don't want it to show.
                        ELROVAN.WindowManagement.Win32WindowHelper.SetWindowPosition(e.WindowHandle, -32000, -32000);

                        return;
                    }
                }

                if (e.WindowHandle.Equals(RealEstateManager.MasterMainWindowHandle))
                {
                    HandleSessionWindowMovedSize();
                }
                else
                {
                    // Until the handshake flag is set, moves of non-session windows are only
                    // logged and dropped, not queued for later.
                    if (!_shookHands)
                    {
                        Tracer.TraceDebug("No shakey-shakey: {0}", e.WindowHandle.ToInt64());
                    }
                    else
                    {
                        VDXWindowInfo movedWindow;

                        // The _windows lock is held only for the lookup; the rest of the work
                        // locks movedWindow itself, so other threads may change _windows in the
                        // meantime.
                        lock (_windows)
                        {
                            if (!_windows.TryGetValue(e.WindowHandle, out movedWindow))
                            {
                                Tracer.TraceDebug("Window Not Found: {0}", e.WindowHandle.ToInt64());
                                return;
                            }
                        }

                        Tracer.TraceDebug("E: {0} - {1}", e.WindowHandle.ToInt64(),
                            movedWindow.LastKnownTitle);

                        VDXWindowInfo firstParentlessOwner;

                        Rectangle newBounds;

                        lock (movedWindow)
                        {
                            // RefreshInfo must run before Bounds is read, or the comparison with
                            // LastKnownLocation would use stale bounds.
                            movedWindow.RefreshInfo();

                            newBounds = movedWindow.Bounds;

                            // Unchanged bounds mean nothing really moved. A managed window that is
                            // not IgnoreSilhouette and not already topmost is made topmost when
                            // the RemoveTopMost value is 1, which is also the default when the
                            // value is absent. Either way the handler returns without telling the
                            // server.
                            if (newBounds.Equals(movedWindow.LastKnownLocation.Bounds))
                            {
                                Tracer.TraceDebug("Window Bounds: {0} - {1}", e.WindowHandle.ToInt64(),
                                    movedWindow.Bounds);
                                if (movedWindow.IsManaged &&
                                    movedWindow.WindowType !=
                                    VDXWindowInfo.TypeOfWindow.IgnoreSilhouette &&
                                    !movedWindow.ExStyle.HasFlag(ELROVAN.WindowManagement.WindowExStyles.WS_EX_TOPMOST))
                                {
                                    if (1 == RegistryOperations.GetDWord(RegistryHive.CurrentUser,
                                            RegistryView.Registry64,
                                            @"Software\ELROVAN Software\VDX", "RemoveTopMost", 1))
                                    {
                                        Tracer.TraceDebug("E: {0} - Setting to TopMost {1}",
                                            e.WindowHandle.ToInt64(), movedWindow.Bounds);

                                        ELROVAN.WindowManagement.Win32WindowHelper.SetWindowToTopMost(
                                            movedWindow.Handle);
                                    }
                                }

                                return;
                            }

                            // Unmanaged windows are tested for entering the session and managed
                            // ones for leaving it; a window that does neither keeps its current
                            // state.
                            if (movedWindow.IsManaged == false)
                            {
                                if (IsWindowMovedIntoSession(movedWindow))
                                {
                                    // If the window's first parentless owner is a Delphi taskbar
                                    // controller, that owner is moved to the moved window's right
                                    // edge and top, keeping its own size. For example, with moved
                                    // bounds Right 800 and Top 100, a 1x1 owner lands at (800,100)
                                    // as 1x1. The final false argument asks for no repaint.
                                    if (movedWindow.FirstParentlessOwnerHandle != IntPtr.Zero)
                                    {
                                        firstParentlessOwner = null;

                                        lock (_windows)
                                        {
                                            if (!_windows.TryGetValue(movedWindow.FirstParentlessOwnerHandle,
                                                    out firstParentlessOwner))
                                            {
                                                Tracer.TraceDebug("Window Not Found: {0}",
                                                    movedWindow.FirstParentlessOwnerHandle.ToInt64());
                                            }
                                            else if (firstParentlessOwner.IsDelphiTaskbarControllerWindow)
                                            {
                                                Native.User32.MoveWindow(firstParentlessOwner.Handle,
                                                    movedWindow.Bounds.Right,
                                                    movedWindow.Bounds.Top,
                                                    firstParentlessOwner.Bounds.Width,
                                                    firstParentlessOwner.Bounds.Height,
                                                    false);

                                                ManageWindow(firstParentlessOwner, false);
                                            }
                                        }
                                    }

                                    // The owner is managed first with false and the moved window
                                    // after it with true.
                                    ManageWindow(movedWindow, true);
                                }
                            }
                            else
                            {
                                if (IsWindowMovedOutOfSession(movedWindow))
                                {
                                    // The owner's new position is taken from movedWindow.Bounds,
                                    // which RefreshInfo already updated above.
                                    UnmanageWindow(movedWindow);

                                    if (movedWindow.FirstParentlessOwnerHandle != IntPtr.Zero)
                                    {
                                        firstParentlessOwner = null;

                                        lock (_windows)
                                        {
                                            if (
                                                !_windows.TryGetValue(movedWindow.FirstParentlessOwnerHandle,
                                                    out firstParentlessOwner))
                                            {
                                                Tracer.TraceDebug("Window Not Found: {0}",
                                                    movedWindow.FirstParentlessOwnerHandle.ToInt64());
                                            }
                                            else if (firstParentlessOwner.IsDelphiTaskbarControllerWindow)
                                            {
                                                Native.User32.MoveWindow(firstParentlessOwner.Handle,
                                                    movedWindow.Bounds.Right,
                                                    movedWindow.Bounds.Top,
                                                    firstParentlessOwner.Bounds.Width,
                                                    firstParentlessOwner.Bounds.Height,
                                                    false);

                                                UnmanageWindow(firstParentlessOwner);
                                            }
                                        }
                                    }

                                    UnmanageWindow(movedWindow);

                                    // The session mask is reapplied only when reverse silhouette
                                    // logic is on and the session runs full screen.
                                    if (UseReverseSilhouetteLogic)
                                    {
                                        if (RunningFullScreen)
                                        {
                                            ApplySessionMask();
                                        }
                                    }
                                }
                            }

                            // IsManaged is read again after the enter and leave decisions. A
                            // window managed just now is reported from here, and one unmanaged
                            // just now falls through to the failure trace.
                            if (movedWindow.IsManaged)
                            {
                                Tracer.TraceDebug("Window Moved: {0} - {1}", movedWindow.Handle.ToInt64(),
                                    movedWindow.Bounds);

                                // The server update is sent before StoreLastKnownLocation, while
                                // the stored location still describes the window's previous place.
                                TriggerServerWindowUpdate(movedWindow);

                                // The kiosk state is read before the location is stored, so the
                                // kiosk check below still uses the location from before this
                                // move.
                                bool wasKiosk = movedWindow.LastKnownLocation.IsKiosk;
                                movedWindow.StoreLastKnownLocation();

                                // Example: the window was kiosk before this move and is not kiosk
                                // now. Then every window whose stored location is still kiosk gets
                                // a fresh server update.
                                if (!movedWindow.IsKiosk)
                                {
                                    if (wasKiosk)
                                    {
                                        lock (_windows)
                                        {
                                            // The deferred Where query is enumerated inside the
                                            // lock, so the loop sees a _windows table that other
                                            // lockers cannot change while it runs.
                                            var lias = _windows.Values.Where(win => win.LastKnownLocation.IsKiosk);

                                            foreach (var win in lias)
                                            {
                                                TriggerServerWindowUpdate(win);
                                            }
                                        }
                                    }
                                }

                                if (UseReverseSilhouetteLogic)
                                {
                                    if (RunningFullScreen)
                                    {
                                        ApplySessionMask();
                                    }
                                }
                            }
                            else
                            {
                                // This trace logs the bounds carried by the event, not the
                                // refreshed bounds.
                                Tracer.TraceDebug("Window Move Failed: {0} - {1}", movedWindow.Handle.ToInt64(),
                                    e.Bounds);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GalvoMex.ExceptionHandler.HandleException(ex);
            }
        }

        private void ProcessSessionSwitchEvent(object sender, SessionSwitchEventArgs e)
        {
            // Only lock and unlock are handled; every other switch reason is ignored.
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    // The master window's bounds are captured in _savedBounds when the workstation
                    // locks.
                    _savedBounds = ELROVAN.WindowManagement.Win32WindowHelper.GetBounds(RealEstateManager
                       .MasterMainWindowHandle);
                    Tracer.TraceDebug("Saved Width: {0}", _savedBounds.Width);
                    break;

                case SessionSwitchReason.SessionUnlock:
                    Tracer.TraceDebug("Resume From Lock.");

                    // On Windows 10 over RDP with full screen covering all monitors, unlock only
                    // sets _justUnlocked and leaves the work to code that checks that flag. In
                    // every other case the working areas are reapplied at once.
                    if (SELLEVEL.Configuration.OsVersionInfo.MajorVersion == 10 &&
                        VirtualChannel.Instance.Protocol == SessionProtocols.RDP &&
                        FullScreenCoversAllMonitors)
                    {
                        Tracer.TraceDebug("VM running at Full Screen.");

                        _justUnlocked = true;
                    }
                    else
                    {
                        RealEstateManager.ApplyWorkingAreas();
                    }

                    break;
            }
        }

        /// <summary>
        /// Treats a window whose handle was replaced as the old handle being destroyed and the new one being created.
        /// </summary>
        public void ProcessWindowReplacedEvent(ELROVAN.WindowManagement.WindowReplacedEventArgs e)
        {
            Tracer.TraceDebug("Trig 1 [{0}] F {1} T {2}", e.Title, e.PreviousWindowHandle.ToInt64(), e.WindowHandle.ToInt64());

            // The destroy runs before the create, so the old handle's entry is dealt with before
            // the new handle is added. Taskbar visibility is read live from the new handle,
            // because the replace event does not carry it.
            ProcessWindowDestroyedEvent(new ELROVAN.WindowManagement.WindowDestroyedEventArgs()
            {
                WindowHandle = e.PreviousWindowHandle
            });

            ProcessWindowCreatedEvent(new ELROVAN.WindowManagement.WindowCreatedEventArgs()
            {
                WindowHandle = e.WindowHandle,
                ShowInTaskbar = ELROVAN.WindowManagement.Win32WindowHelper.IsShownInTaskbar(e.WindowHandle),
                Title = e.Title
            });
        }

        private void ProcessShowSystemMenuMessage(TorneLix.Messages.ShowSystemMenuMessage msg)
        {
            lock (_windows)
            {
                // The menu is shown only for handles present in _windows, at the current screen
                // cursor position, and the call runs while the lock is held.
                if (_windows.ContainsKey(msg.hWnd))
                {
                    ELROVAN.WindowManagement.Win32WindowHelper.ShowSystemMenu(msg.hWnd, System.Windows.Forms.Cursor.Position);
                }
            }
        }

        public void ProcessWindowTitleChangedEvent(ELROVAN.WindowManagement.WindowEventArgs e)
        {
            VDXWindowInfo w;

            lock (_windows)
            {
                // Title events for handles not in _windows are ignored.
                if (!_windows.TryGetValue(e.WindowHandle, out w))
                {
                    return;
                }
            }

            // Because the new title is compared with the stored one, repeated events with the same
            // title send nothing. The stored title is updated before the message goes out.
            if (!w.LastKnownTitle.Equals(e.Title))
            {
                w.LastKnownTitle = e.Title;

                Tracer.TraceDebug("Title: {0} - {1}", e.Title, e.WindowHandle.ToInt64());

                // update the server
                var updMsg = new WindowTitleChangeMessage()
                {
                    ClientHandle = e.WindowHandle,
                    WindowTitle = e.Title
                };

                SendMessageToServer(updMsg);
            }
        }

        public static void FlashStop(IntPtr hWnd)
        {
            var f = new FLASHWINFO();
            // FlashWindowEx expects cbSize to hold the marshaled size of FLASHWINFO. FLASHW_STOP
            // stops the flashing, and uCount is zeroed with it.
            f.cbSize = Convert.ToUInt32(Marshal.SizeOf(typeof(FLASHWINFO)));
            f.hwnd = hWnd;
            f.dwFlags = FLASHWINDOWFLAGS.FLASHW_STOP;
            f.uCount = 0;
            // The return value of FlashWindowEx is not checked.
            User32.FlashWindowEx(ref f);
        }
    }
}
