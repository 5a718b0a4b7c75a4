/*
 * Shuts the desktop extension engine down in a fixed sequence of phases. It restores the taskbar,
 * raises the stop event, drops timers and event subscriptions, closes the conduit, stops keyboard
 * and listener input, and detaches or closes tracked client windows. It then applies logoff
 * configuration, restores work areas and the window region, and settles any pending password
 * validation. Almost every phase has its own try/catch that only logs a warning, so a failure in
 * one phase does not skip the later ones. CloseAllClientWindows walks the shared _windows table
 * under a lock and keeps going past handles that are no longer valid windows.
 */
using DesktopExtender.Configuration;
using IPCMessaging.Listeners;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using GalvoMex;
using ELROVAN.OperatingSystem.Utils;
using ELROVAN.WindowManagement;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.ServiceProcess;
using System.Security.Principal;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using VDXClient.Properties;
using TorneLix;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        /// <summary>
        /// sessionEnds is passed through to CloseAllClientWindows, where it decides whether client
        /// windows may be closed rather than only released.
        /// </summary>
        private void Stop(bool sessionEnds)
        {
            this._shookHands = false;
            // Immediately set the taskbar visible
            if (_taskbarReset)
            {
                Tracer.TraceDebug("FindAndResetTaskbar - hWndTaskbar is null", new object[0]);
                // The tray window is looked up again here instead of reusing a stored handle, and
                // is put back into the AlwaysOnTop appbar state before any other cleanup can fail.
                IntPtr windowHandle = Win32WindowHelper.FindWindow("Shell_traywnd", "");
                TaskbarHelper2.SetTaskbarState(TaskbarHelper2.AppBarStates.AlwaysOnTop, windowHandle);
            }
            try
            {
                // These steps share one try block, so if SetVDXEvent or closing the background
                // form throws, none of the timers below are detached.
                SetVDXEvent(string.Format(VDXCommonLib.Strings.VDXEngineStop, _engineID.ToString()));
                _backgroundForm.Close();
                Tracer.TraceDebug("PerformCleanup - removing background form", new object[0]);
                if (_silhouetteTimer != null)
                {
                    _silhouetteTimer.Stop();
                    // Unsubscribing before the field is nulled keeps an Elapsed event that is
                    // already queued from reaching the handler once teardown has begun.
                    _silhouetteTimer.Elapsed -= silhouetteTimer_Elapsed;
                    _silhouetteTimer = null;
                }
                Tracer.TraceDebug("PerformCleanup - removing health check timer", new object[0]);
                if (_windowHealthTimer != null)
                {
                    _windowHealthTimer.Elapsed -= windowHealthTimer_Elapsed;
                    _windowHealthTimer = null;
                }
                if (_resetUnlockTimer != null)
                {
                    _resetUnlockTimer.Stop();
                    _resetUnlockTimer.Elapsed -= resetUnlockTimer_Elapsed;
                    _resetUnlockTimer = null;
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceWarning(EventStrings.VDXPerformCleanupException_TraceWarning + ex.ToString(), new object[0]);
            }
            // These flags sit outside any try block, so the enumerators are told to stop even when
            // the timer cleanup above threw.
            StartMenuEnumerator.ShouldStop = true;
            DesktopItemEnumerator.ShouldStop = true;

            // Unregister conduit events
            try
            {
                Tracer.TraceDebug("Unregister conduit events", new object[0]);
                // Because the conduit is dynamic, its members are bound at run time, and a missing
                // member throws an exception that the catch below logs.
                dynamic conduit = this._conduit;
                conduit.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(VirtualChannel_MessageReceived);
                // A new delegate for the same method and target compares equal to the one that was
                // subscribed, so this removal still detaches the original handler.
                EventHandler value = new EventHandler(VirtualChannel_Disconnected);
                conduit.Disconnected -= value;
                Tracer.TraceDebug("PerformCleanup - disconnecting conduit", new object[0]);
                conduit.Close();
            }
            catch (Exception ex2)
            {
                Tracer.TraceWarning(EventStrings.VDXPerformCleanupException_TraceWarning + ex2.ToString(), new object[0]);
            }
            try
            {
                // The handlers are only removed and the callback only invoked while WindowManager
                // exists and is not disposed; otherwise nothing is done apart from a trace.
                if (WindowManager != null && !WindowManager.IsDisposed)
                {
                    Tracer.TraceDebug("PerformCleanup - removing event handlers", new object[0]);
                    WindowManager.WindowActivated -= _windowManager_WindowActivated;
                    WindowManager.WindowCreated -= _windowManager_WindowCreated;
                    WindowManager.WindowDestroyed -= _windowManager_WindowDestroyed;
                    WindowManager.WindowMovedSized -= _windowManager_WindowMovedSized;
                    WindowManager.WindowFlashed -= _windowManager_WindowFlashed;
                    WindowManager.WindowTitleChanged -= _windowManager_WindowTitleChanged;
                    // UnhookEventsCallback runs through WindowManager.Invoke after the managed
                    // event handlers have been detached.
                    WindowManager.Invoke(new EventHandler(UnhookEventsCallback));
                    // GC.KeepAlive keeps WindowManager reachable until this point, so it cannot be
                    // collected while the invoked callback is still running.
                    GC.KeepAlive(WindowManager);
                }
                else
                {
                    Tracer.TraceDebug("WindowManaager is null or disposed", new object[0]);
                }
            }
            catch (Exception ex3)
            {
                Tracer.TraceWarning(EventStrings.PerformCleanupWindowManagerInvokeException_TraceWarning + ex3.ToString(), new object[0]);
            }
            try
            {
                // The keyboard and the listener are stopped before ShutdownUI. If any step throws,
                // the remaining steps in this block are skipped.
                KeyboardHelper.Stop();
                Tracer.TraceDebug("PerformCleanup - keyboard stopped.", new object[0]);
                _belreTroListener.Stop();
                _belreTroListener.BelreTroMessageReceived -= _belreTroListener_BelreTroMessageReceived;
                _belreTroListener = null;
                Tracer.TraceDebug("Shutting down VDX Helper Listener thread", new object[0]);
                ShutdownUI();
            }
            catch (Exception ex4)
            {
                Tracer.TraceWarning(EventStrings.VDXPerformCleanupException_TraceWarning + ex4.ToString(), new object[0]);
            }
            Tracer.TraceDebug("DesktopExtensionEngine - Waiting for threads to exit", new object[0]);
            // CloseAllClientWindows catches and logs its own exceptions, so this call needs no
            // try/catch here.
            CloseAllClientWindows(sessionEnds);
            try
            {
                Tracer.TraceDebug("Removing configuration log files", new object[0]);
                // Logoff configuration is applied before the log files are removed. If it throws,
                // RemoveConfigLogfiles is skipped because both calls share this try block.
                ApplyLogoffConfiguration();

                ConfigurationHelper.Instance.RemoveConfigLogfiles();
            }
            catch (Exception ex5)
            {
                Tracer.TraceWarning(EventStrings.VDXRemoveConfigLogFilesException_TraceWarning + ex5.ToString(), new object[0]);
            }
            try
            {
                Tracer.TraceDebug("Revert work area changes", new object[0]);
                // Work areas are restored only after the client windows have been released above.
                RealEstateManager.RestoreClientWorkingAreas();
            }
            catch (Exception ex6)
            {
                Tracer.TraceWarning(EventStrings.VDXRestoreClientWorkingAreasException_TraceWarning + ex6.ToString(), new object[0]);
            }

            try
            {
                if (UseReverseSilhouetteLogic)
                {
                    // A zero region handle clears the window region that was set on the master
                    // main window, and the final true requests a redraw.
                    Helpers.SetWindowRgn(RealEstateManager.MasterMainWindowHandle, IntPtr.Zero, true);
                }
            }
            catch (Exception ex7)
            {
                Tracer.TraceWarning(EventStrings.SetWindowRgnException_TW + ex7.ToString());
            }

            // Handle case where if user does not enter password, then assume user closed VDX
            // from underneath VDX.
            try
            {
                // When validation is still pending, the stored completion value is deleted from
                // the 64-bit HKCU view and the process is killed. In that case
                // SendBlockShutdownMessage is never reached.
                if (_passwordValidationInProgress)
                {
                    RegistryOperations.DeleteValue(RegistryHive.CurrentUser, RegistryView.Registry64,
                        VDXStringsDE.EngineFileName_VDX_DesktopExtensions,
                        Properties.Settings.Default.PasswordValidationCompletedSuccessfully);
                    Process.GetCurrentProcess().Kill();
                }
                // This runs only when no password validation is in progress.
                SendBlockShutdownMessage(false);
            }
            catch (Exception ex8)
            {
                Tracer.TraceWarning(EventStrings.PasswordValidationException, ex8.Message);
            }
        }

        /// <summary>
        /// Each tracked window is unmanaged if needed, optionally closed, removed from
        /// WindowManager and, unless it was originally topmost, pushed to the bottom. An exception
        /// that is not handled inside the loop ends the pass, and the remaining entries are left
        /// unprocessed.
        /// </summary>
        private void CloseAllClientWindows(bool sessionEnds)
        {
            try
            {
                // The count is read before the lock is taken, so it is only a snapshot for the
                // trace.
                Tracer.TraceDebug(EventStrings.WindowCount_TD + _windows.Values.Count.ToString() + EventStrings.SessionEnds_TD + sessionEnds.ToString(), new object[0]);
                // Locking _windows keeps other code that locks the same table from changing it
                // during enumeration.
                lock (_windows)
                {
                    foreach (VDXWindowInfo vdxwindowInfo in _windows.Values)
                    {
                        Tracer.TraceDebug(EventStrings.CloseAllClientWindowsHandleValue_TD, new object[]
                        {
                        vdxwindowInfo.Handle.ToInt64()
                        });
                        // Stale handles skip unmanaging and closing, but they still go through the
                        // removal and z-order steps below.
                        bool isWindow = Win32WindowHelper.IsWindow(vdxwindowInfo.Handle);
                        if (isWindow)
                        {
                            if (vdxwindowInfo.IsManaged)
                            {
                                UnmanageWindow(vdxwindowInfo);
                            }
                            // A window is closed only when all three conditions hold. For example,
                            // with sessionEnds and EndClientAppsOnLogoff both true but
                            // _shutdownRequested false, the window is unmanaged but left open.
                            if (sessionEnds)
                            {
                                if (ConfigurationHelper.Instance.CurrentConfiguration.ClientConfiguration.ClientOptions.EndClientAppsOnLogoff)
                                {
                                    if (_shutdownRequested)
                                    {
                                        Tracer.TraceDebug(EventStrings.CloseAllClientWindowsCloseWindow_TraceDebug, new object[]
                                        {
                                    vdxwindowInfo.Handle.ToInt64()
                                        });
                                        // This inner catch lets a failed close be handled without
                                        // leaving the loop, so later windows are still processed.
                                        try
                                        {
                                            Win32WindowHelper.CloseWindow(vdxwindowInfo.Handle);
                                        }
                                        catch (Exception ex)
                                        {
                                            ExceptionHandler.HandleException(ex);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Tracer.TraceDebug(EventStrings.CloseAllClientWindowsHandleBad_TraceDebug, new object[]
                            {
                        vdxwindowInfo.Handle.ToInt64()
                            });
                        }
                        // Every entry is removed from WindowManager, whether its handle was valid
                        // or not.
                        WindowManager.RemoveManagedWindow(vdxwindowInfo.Handle);
                        // Windows that were not originally topmost are sent to the bottom of the
                        // z-order, so their original stacking is not left raised.
                        if (!vdxwindowInfo.OriginalTopmost)
                        {
                            Win32WindowHelper.SetWindowToBottom(vdxwindowInfo.Handle);
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                Tracer.TraceCritical(ex2.ToString(), new object[0]);
            }
        }
    }
}
