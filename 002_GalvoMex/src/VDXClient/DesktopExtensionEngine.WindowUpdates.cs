/*
 * Handles the client side of releasing a window from management, and the engine's periodic tick.
 * UnmanageWindow clears a window's managed flag and removes its silhouette region. It then
 * restores either the OS region or the current silhouette and adjusts z-order, tells the server
 * the window is gone, and puts its taskbar tab back. The silhouette timer handler tracks
 * workstation lock transitions and sends the server a silhouette-active message on each change. It
 * then drains the pending bounds-change messages collected under _moveLocker and forwards them.
 * IsWindowException reads a registry list of process names to decide whether an executable is
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Timers;
using Microsoft.Win32;
using Native;
using Native.Enums;
using Native.Structs;
using GalvoMex;
using ELROVAN.WindowManagement;
using TorneLix.Messages;
using Timer = System.Timers.Timer;

namespace VDXClient
{
    /// <summary>
    /// Core logic for VDX extension
    /// </summary>
    public partial class DesktopExtensionEngine
    {

        #region Unmanage Window

        /// <summary>
        /// Unmanages the window.
        /// </summary>
        /// <param name="wi">The wi.</param>
        internal void UnmanageWindow(VDXWindowInfo wi)
        {
            // Locking on the window info serialises concurrent unmanage calls for the same window,
            // so the IsManaged check and its reset below act as one step.
            lock (wi)
            {
                bool duplicateClientWindow = false;
                // Only "real" DTC windows are checked for a duplicate client window
                if (wi.IsDelphiTaskbarControllerWindow)
                {
                    lock (_windows)
                    {
                        // A window whose handle is still present in _windows counts as a
                        // duplicate; in that case the whole restore block is skipped and the
                        // window stays managed.
                        if (_windows.Values.FirstOrDefault(x => x.Handle == wi.Handle) != null)
                        {
                            Tracer.Trace("Duplicate Citrix client window found for {0}, not unmanaging", wi.Handle.ToInt64());
                            duplicateClientWindow = true;
                        }
                    }
                }

                // Both conditions gate all the restore work; a window that is already unmanaged
                // goes straight to the parent lookup at the end.
                if (wi.IsManaged && !duplicateClientWindow)
                {
                    SetVDXEvent(string.Format("Unmanage window event received for engine {0}", _engineID.ToString()));
                    // Cleared before the restore work, so a second caller that later gets the lock
                    // sees the window as unmanaged and does nothing, even if the steps below
                    // throw.
                    wi.IsManaged = false;

                    try
                    {
                        Tracer.TraceDebug("Unmanage window {0} with title {1}", wi.Handle.ToInt64(), wi.LastKnownTitle);

                        // Refresh info before we unmanage the window
                        wi.RefreshInfo();

                        if (!UseReverseSilhouetteLogic)
                        {
                            Tracer.TraceDebug("[{0}] UseReverseSilhouetteLogic = true", wi.Handle.ToInt64());

                            // The current region is captured before RemoveWindowRegion strips it,
                            // because the comparison and restore below need the silhouette that
                            // was in force; it is disposed in the finally block.
                            var silhouette = SilhouetteHelper.GetRegion(wi.Handle);

                            try
                            {
                                // Remove any RealEstateManager Silhouette
                                Helpers.RemoveWindowRegion(wi.Handle);                                

                                // Maximized windows get no region and are sized to the whole
                                // session work area; minimized windows get neither a resize nor a
                                // region.
                                if (wi.IsMaximized)
                                {
                                    Tracer.TraceDebug("[{0}] Wi is maximized, set to full working area including DC windows", wi.Handle.ToInt64());

                                    // If was maximized, place over working area including work area
                                    ELROVAN.WindowManagement.Win32WindowHelper.SetWindowPositionAndSize(wi.Handle, RealEstateManager.CurrentSessionWorkArea);
                                                                        
                                }
                                else if (!wi.IsMinimized)
                                {
                                    using (var graphics = Graphics.FromHwnd(wi.Handle))
                                    {
                                        Region regionToApply;

                                        // OSRegion & PreviousRegion exist
                                        // If current silhouette matches the previous one, restore the OS region
                                        if (wi.OSRegion != null && wi.PreviousRegion != null)
                                        {
                                            Tracer.TraceDebug("[{0}] Wi is NOT maximized or minimized", wi.Handle.ToInt64());

                                            // The XOR of the previous and current regions is empty
                                            // only when they cover the same area. For example, two
                                            // identical rectangles give an empty difference, so
                                            // the saved OS region is restored, while any change to
                                            // the silhouette keeps the current silhouette instead.
                                            using (var difference = wi.PreviousRegion.Clone())
                                            {
                                                difference.Xor(silhouette);
                                                regionToApply = difference.IsEmpty(graphics)
                                                    ? wi.OSRegion
                                                    : silhouette;
                                            }
                                        }
                                        else
                                        {
                                            regionToApply = silhouette;
                                        }

                                        var bounds = regionToApply.GetBounds(graphics);

                                        // A region with empty bounds is not applied, leaving the
                                        // window without a region after RemoveWindowRegion.
                                        if (!bounds.IsEmpty)
                                            SilhouetteHelper.ApplyWindowSilhouette(wi.Handle, regionToApply);
                                    }
                                }

                                // Runs only after regionToApply has been chosen and applied, since
                                // that choice reads OSRegion and PreviousRegion from this info.
                                wi.ResetRegionInfo();
                            }
                            finally
                            {
                                silhouette?.Dispose();
                            }

                            // Becomes true when the owning top-level window is tracked and was not
                            // originally topmost, so an owned window leaves topmost together with
                            // its owner.
                            bool notTopMostParent = false;
                            if (wi.FirstParentlessOwnerHandle != IntPtr.Zero)
                            {
                                VDXWindowInfo parentWindow = null;
                                lock (_windows)
                                {
                                    _windows.TryGetValue(wi.FirstParentlessOwnerHandle, out parentWindow);
                                }

                                if (parentWindow != null)
                                {
                                    if (!parentWindow.OriginalTopmost)
                                    {
                                        notTopMostParent = true;
                                    }
                                }
                            }

                            // Windows of type IgnoreSilhouette keep their z-order untouched.
                            if (wi.WindowType != VDXWindowInfo.TypeOfWindow.IgnoreSilhouette)
                            {
                                // If it was not originally topmost, or its parent isn't, push it to the back
                                if (!wi.OriginalTopmost || notTopMostParent)
                                    Win32WindowHelper.SetWindowToNoTopMost(wi.Handle);                            
                            }


                            // Forces the window and its children to repaint at once after the
                            // region and z-order changes.
                            RECT rect = new RECT();

                            User32.RedrawWindow(wi.Handle, ref rect, IntPtr.Zero,
                                                REDRAWWINDOWFLAGS.Invalidate | REDRAWWINDOWFLAGS.InternalPaint | REDRAWWINDOWFLAGS.AllChildren | REDRAWWINDOWFLAGS.UpdateNow);
                        }

                        // Send a destroy internal message
                        WindowDestroyedMessage wdm = new
                            WindowDestroyedMessage
                        {
                            ClientHandle = wi.Handle
                        };

                        // The server is told the window is gone on every unmanage that reaches
                        // this point, whether or not the region branch ran.
                        SendMessageToServer(wdm);

                        // Reset here as well because the region branch, with its own reset, is
                        // skipped when UseReverseSilhouetteLogic is set.
                        wi.ResetRegionInfo();

                        // Restore the custom taskbar tab
                        if (_taskbarHelper != null && wi.ShowInTaskbar)
                            _taskbarHelper.AddTab(wi.Handle);

                        RECT redrawRect = new RECT();

                        // This second repaint also covers the path where the region branch did not
                        // run, and follows the taskbar tab being re-added.
                        User32.RedrawWindow(wi.Handle, ref redrawRect, IntPtr.Zero,
                                            REDRAWWINDOWFLAGS.Invalidate | REDRAWWINDOWFLAGS.InternalPaint | REDRAWWINDOWFLAGS.AllChildren | REDRAWWINDOWFLAGS.UpdateNow);

                        Tracer.TraceDebug("[{0}] Finished unmanaging window with title {1}", wi.Handle.ToInt64(), wi.LastKnownTitle);
                    }
                    catch (Exception ex)
                    {
                        Tracer.TraceDebug("[{0}] Exception in UnmanageWindow() {1}", wi.Handle.ToInt64(), ex.Message);
                        // Exceptions are traced and passed to the shared handler rather than
                        // rethrown, so the caller sees no failure and IsManaged stays false.
                        ExceptionHandler.HandleException(ex);
                    }
                }
            }

            // Double-check the parent & have actual window is in windows collection due to possible race condition above
            if (wi.IsManaged || wi.ShowInTaskbar || wi.FirstParentlessOwnerHandle == IntPtr.Zero)
                return;

            VDXWindowInfo parent = null;

            lock (_windows)
            {
                _windows.TryGetValue(wi.FirstParentlessOwnerHandle, out parent);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Triggers the server window update.
        /// </summary>
        /// <param name="windowInfo">The window information.</param>
        internal void TriggerServerWindowUpdate(VDXWindowInfo windowInfo)
        {
            // Delegates to the two-argument overload, passing the bounds currently stored on the
            // window info.
            TriggerServerWindowUpdate(windowInfo, windowInfo.Bounds);
        }

        #endregion

        #region Core Timer Events

        /// <summary>
        /// This is the engine main timer event that controls checking
        /// for foreground windows etc
        /// </summary>
        private void silhouetteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The tray location is updated on every tick, even while the engine is not yet
            // connected and running.
            SystemTrayManager.SetTrayLocation();

            // Don't do anything for lock state if ELROVAN hasn't unlocked the VDX screen
            if (VDXState != VDXStates.ConnectedEngineRunning)
                return;

            // Stop the timer as we have now got in
            _silhouetteTimer.Stop();

            // The timer was stopped just above, so the lock and queue work here cannot overlap
            // another tick; it is started again at the end of the handler.
            lock (_clientLock)
            {
                // WorkstationLocked State
                bool workstationIsLocked = IsWorkstationLocked();

                // ReSharper disable once InvertIf
                if (workstationIsLocked)
                {
                    // _clientIsLocked holds the last state seen, so the server message and the
                    // form raise happen once per transition rather than on every tick while
                    // locked.
                    if (!_clientIsLocked)
                    {
                        _clientIsLocked = true;

                        Tracer.TraceInfo("Blocking user input");

                        // false tells the server the silhouette is inactive while the workstation
                        // is locked; the unlock branch sends true.
                        SilhouetteActiveMessage sam = new SilhouetteActiveMessage(false);

                        SendMessageToServer(sam);

                        BringFormToTopExtenderVersion(RealEstateManager.MasterMainWindowHandle);
                    }
                }
                else
                {
                    if (_clientIsLocked)
                    {
                        _clientIsLocked = false;

                        Tracer.TraceInfo("Window update on unlock receved. Not making changes, best to let system settle.");

                        SilhouetteActiveMessage sam = new SilhouetteActiveMessage(true);

                        SendMessageToServer(sam);

                        BringFormToTopExtenderVersion(RealEstateManager.MasterMainWindowHandle);

                        // The settling timer is started only while _justUnlocked is still set; its
                        // handler clears the flag and stops the timer.
                        if (_justUnlocked)
                        {
                            _resetUnlockTimer.Start();
                        }
                    }
                }
            }

            WindowBoundsChangedMessage[] wbcml = null;


            // Pending messages are copied and the dictionary is cleared under _moveLocker, then
            // sent after the lock is released, so code adding moves is not held up by server
            // sends. Only the value stored under each key is sent, so repeated moves under one key
            // collapse into the latest one.
            lock (_moveLocker)
            {
                // Any pending move messages?
                if (_wbcm.Values.Count > 0)
                {
                    wbcml = new WindowBoundsChangedMessage[_wbcm.Values.Count];

                    _wbcm.Values.CopyTo(wbcml, 0);
                    _wbcm.Clear();
                }
            }

            if (wbcml != null && wbcml.Length > 0)
            {
                Tracer.TraceDebug("Processing {0} pending move messages", wbcml.Length);

                int i;
                for (i = 0; i < wbcml.Length; i++)
                {
                    WindowBoundsChangedMessage wbcm = wbcml[i];

                    Tracer.TraceDebug("[{0}] Processing priority move message with bounds {1}", wbcm.ClientHandle.ToInt64(), wbcm.Bounds);

                    SendMessageToServer(wbcm);
                }
            }

            // Restarted after the pending moves are sent, so the next interval counts from the end
            // of this tick's work.
            _silhouetteTimer.Start();
        }

        /// <summary>
        /// Resets the unlocked state
        /// </summary>
        private void resetUnlockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs once per start, because the timer stops itself after clearing the flag.
            _justUnlocked = false;
            Tracer.TraceDebug("Finished waiting for unlock settling timer");
            _resetUnlockTimer.Stop();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Determines whether The Application is a known exception
        /// </summary>
        private bool IsWindowException(string appPath)
        {
            if (string.IsNullOrEmpty(appPath))
                return false;

            // IgnoreProcesses is read from the 64-bit HKLM view on each call, with an empty
            // default when the value is missing, which makes the method return false.
            var b = RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry64,
                @"SOFTWARE\RealEstateSecurity\VDX", "IgnoreProcesses", "");

            if (string.IsNullOrEmpty(b))
                return false;

            b = b.ToLowerInvariant();

            // Only the file name is compared, lowercased on both sides, so a path ending in
            // Foo.EXE is checked as foo.exe. Contains is a plain substring test on the whole list
            // string, with no splitting into entries.
            string exe = Path.GetFileName(appPath).ToLowerInvariant();
            Tracer.TraceDebug("IgnoreProcesses = {0}", b);

            if (!b.Contains(exe))
            {
                return false;
            }
            Tracer.TraceDebug("[{0}] not in exception list", exe);
            return true;
        }

        #endregion

    }
}
