/*
 * Decides whether tracked windows lie on the remote session's area, and reacts when the session
 * window itself moves or resizes. The three window checks share one rule. When the session runs
 * full screen across every monitor, a window counts as on the session; otherwise the window's
 * reference bounds are clipped against RealEstateManager.CurrentSessionWorkArea.
 * HandleSessionWindowMovedSize tracks the full-screen state in RunningFullScreen and switches
 * silhouette mode on or off through ApplySilhouetteBehaviour and UnapplySilhouetteBehaviour.
 * Applying it adjusts the taskbar and working areas, then re-manages each on-session window held
 * in _windows.
 */
using Microsoft.Win32;
using Native;
using Native.Enums;
using Native.Structs;
using ELROVAN;
using GalvoMex;
using ELROVAN.WindowManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Timers;
using System.Windows.Forms;
using TorneLix;
using TorneLix.Messages;
using DorveLio;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        private bool IsWindowOnSession(VDXWindowInfo actualWindow)
        {
            // Full screen over every monitor makes the whole desktop part of the session, so no
            // geometry test is done and the window is reported on the session.
            if (RunningFullScreen && FullScreenCoversAllMonitors)
            {
                Tracer.TraceDebug(ey.acf(46721), new object[]
                {
                    actualWindow.Handle.ToInt64()
                });
                return true;
            }
            bool result = false;
            // referenceBounds is passed by ref and replaced with its intersection, so the trace
            // below logs the overlapping part, not the window's own bounds.
            Rectangle referenceBounds = actualWindow.GetReferenceBounds();
            if (IntersectsWithCurrentSessionWorkArea(ref referenceBounds))
            {
                Tracer.TraceDebug(ey.acf(46949), new object[]
                {
                    actualWindow.Handle.ToInt64(),
                    referenceBounds
                });
                result = true;
            }
            else
            {
                Tracer.TraceDebug(ey.acf(46880), new object[]
                {
                    actualWindow.Handle.ToInt64(),
                    referenceBounds
                });
            }
            return result;
        }

        /// <summary>
        /// Clips windowRect in place to the session work area and reports whether an overlap
        /// remains. Rectangle.Intersect returns Rectangle.Empty when there is no overlap, and a
        /// zero-width or zero-height rectangle when the two only share an edge or corner.
        /// </summary>
        private static bool IntersectsWithCurrentSessionWorkArea(ref Rectangle windowRect)
        {
            Rectangle currentSessionWorkArea = RealEstateManager.CurrentSessionWorkArea;
            windowRect.Intersect(currentSessionWorkArea);
            if (!windowRect.IsEmpty)
            {
                // Example: window (0,0,800,600) against work area (400,300,1920,1080) leaves
                // (400,300,400,300), which has positive size and counts as overlap.
                if (windowRect.Width > 0 && windowRect.Height > 0)
                {
                    return true;
                }
                // Only zero-sized results at a non-zero position get here. Width above zero with
                // height zero returns false, width zero with height above zero returns false, and
                // both zero (a shared corner) returns true.
                if (windowRect.Width != 0)
                {
                    return false;
                }
                return windowRect.Height == 0;
            }
            return false;
        }

        internal bool IsWindowMovedIntoSession(VDXWindowInfo actualWindow)
        {
            if (RunningFullScreen && FullScreenCoversAllMonitors)
            {
                Tracer.TraceDebug(ey.acf(47075), new object[]
                {
                    actualWindow.Handle.ToInt64()
                });
                return true;
            }
            Rectangle referenceBounds = actualWindow.GetReferenceBounds();
            if (IntersectsWithCurrentSessionWorkArea(ref referenceBounds))
            {
                Tracer.TraceDebug(ey.acf(47180), new object[]
                {
                    actualWindow.Handle.ToInt64(),
                    referenceBounds
                });
                return true;
            }
            Tracer.TraceDebug(ey.acf(47120), new object[]
            {
                actualWindow.Handle.ToInt64(),
                referenceBounds
            });
            return false;
        }

        /// <summary>
        /// Not simply the inverse of IsWindowMovedIntoSession: full screen over all monitors and a
        /// window that is not on screen both give false, so neither case is reported as leaving the
        /// session.
        /// </summary>
        internal bool IsWindowMovedOutOfSession(VDXWindowInfo actualWindow)
        {
            if (RunningFullScreen && FullScreenCoversAllMonitors)
            {
                Tracer.TraceDebug(ey.acf(47320), new object[]
                {
                    actualWindow.Handle.ToInt64()
                });
                return false;
            }
            if (!Win32WindowHelper.IsWindowOnScreen(actualWindow.Handle))
            {
                Tracer.TraceDebug(ey.acf(47428), new object[]
                {
                    actualWindow.Handle.ToInt64()
                });
                return false;
            }
            Rectangle referenceBounds = actualWindow.GetReferenceBounds();
            // This also clips referenceBounds in place, so the trace logs the overlap rather than
            // the full bounds.
            bool doesIntersect = IntersectsWithCurrentSessionWorkArea(ref referenceBounds);
            string text;
            if (doesIntersect)
            {
                text = ey.acf(47387);
            }
            else
            {
                text = ey.acf(47582);
            }
            Tracer.TraceDebug(text, new object[]
            {
                actualWindow.Handle.ToInt64(),
                referenceBounds
            });
            return !doesIntersect;
        }

        internal void HandleSessionWindowMovedSize()
        {
            // While _taskbarBusy is set, the whole move/size handling is skipped and the stored
            // location is left as it was.
            bool taskbarBusy = _taskbarBusy;
            if (taskbarBusy)
            {
                return;
            }
            // Nothing is done unless the session window reports a change; the else branch only
            // traces.
            bool flag = RealEstateManager.SessionWindow.IsChanged();
            if (flag)
            {
                Tracer.TraceDebug(ey.acf(47529), new object[]
                {
                    RealEstateManager.SessionWindow.Handle.ToInt64(),
                    RealEstateManager.SessionWindow.Bounds
                });
                WindowChangeType windowChangeType = RealEstateManager.SessionWindow.GetChange(false);
                Tracer.Trace(ey.acf(47742), new object[]
                {
                    windowChangeType
                });
                bool flag3 = FullScreenHelper.IsRunningFullScreen(RealEstateManager.SessionWindow);
                bool flag2 = RealEstateManager.AnyScreensResized();
                // The reposition path runs when displays were resized while the session is full
                // screen, or right after an unlock. It resizes the session window and returns
                // without touching RunningFullScreen.
                bool flag4 = (flag2 && flag3) || _justUnlocked;
                if (flag4)
                {
                    UnapplySilhouetteBehaviour();
                    Screen[] allScreens = Screen.AllScreens;
                    int i = 0;
                    // Every screen whose bounds contain CurrentSessionLocation gets a
                    // SetWindowPositionAndSize call; with non-overlapping screens that is at most
                    // one.
                    while (i < allScreens.Length)
                    {
                        Screen screen = allScreens[i];
                        Tracer.TraceDebug(ey.acf(47643), new object[]
                        {
                            screen.Bounds.Width.ToString()
                        });
                        bool flag5 = screen.Bounds.Contains(RealEstateManager.CurrentSessionLocation);
                        if (flag5)
                        {
                            Rectangle rectangle = default(Rectangle);
                            // After an unlock the window goes back to _savedBounds. Otherwise it
                            // takes the full bounds of the screen holding the session, for example
                            // (1920,0,1920,1080) for a second monitor to the right.
                            bool flag6 = _justUnlocked;
                            if (flag6)
                            {
                                rectangle = _savedBounds;
                            }
                            else
                            {
                                rectangle = screen.Bounds;
                            }
                            Tracer.TraceDebug(ey.acf(47664), new object[]
                            {
                                rectangle.Width
                            });
                            Win32WindowHelper.SetWindowPositionAndSize(RealEstateManager.SessionWindow.Handle, rectangle);
                        }
                        i++;
                    }
                    // Silhouette is removed before the resize and reapplied after, so working
                    // areas and window management are recomputed for the new size.
                    ApplySilhouetteBehaviour();
                    RealEstateManager.SessionWindow.StoreLastKnownLocation();
                    return;
                }
                // Only a change in full-screen state continues past this branch. If the state is
                // unchanged, the method returns early and StoreLastKnownLocation is not called.
                bool flag7 = flag3;
                if (flag7)
                {
                    bool flag8 = !RunningFullScreen;
                    if (flag8)
                    {
                        Tracer.TraceDebug(ey.acf(47766), new object[0]);
                        RunningFullScreen = true;
                    }
                    else
                    {
                        Tracer.TraceDebug(ey.acf(47831), new object[0]);
                        return;
                    }
                }
                else
                {
                    bool runningFullScreen = RunningFullScreen;
                    if (runningFullScreen)
                    {
                        Tracer.TraceDebug(ey.acf(47888), new object[0]);
                        RunningFullScreen = false;
                        // Leaving full screen also raises a VDX event whose name is formatted with
                        // _engineID.
                        SetVDXEvent(string.Format(ey.acf(48070), _engineID.ToString()));
                    }
                    else
                    {
                        Tracer.TraceDebug(ey.acf(47949), new object[0]);
                        return;
                    }
                }
                // The silhouette switch only happens while the engine is connected and running,
                // but the new location is stored in either case.
                bool flag9 = VDXState == VDXStates.ConnectedEngineRunning;
                if (flag9)
                {
                    bool runningFullScreen2 = RunningFullScreen;
                    if (runningFullScreen2)
                    {
                        ApplySilhouetteBehaviour();
                    }
                    else
                    {
                        UnapplySilhouetteBehaviour();
                        // A zero region handle, as in Win32 SetWindowRgn, means no region, so the
                        // master main window is no longer clipped once the silhouette is off.
                        Helpers.SetWindowRgn(RealEstateManager.MasterMainWindowHandle, IntPtr.Zero, true);
                    }
                }
                RealEstateManager.SessionWindow.StoreLastKnownLocation();
            }
            else
            {
                Tracer.Trace(ey.acf(48082), new object[0]);
            }
        }

        /// <summary>
        /// Order of steps: taskbar and working areas first, then either ShowBackground (reverse
        /// logic) or dropping topmost from the master main window. After that the server is told,
        /// and every tracked window on the session is re-managed.
        /// </summary>
        private void ApplySilhouetteBehaviour()
        {
            string text = ey.acf(48112);
            object[] array = new object[0];
            Tracer.TraceDebug(text, array);
            ShowOrHideTaskbar(false);
            RealEstateManager.ApplyWorkingAreas();
            bool useReverseSilhouetteLogic = UseReverseSilhouetteLogic;
            if (useReverseSilhouetteLogic)
            {
                ShowBackground();
            }
            else
            {
                Tracer.TraceDebug(ey.acf(48009), new object[]
                {
                    RealEstateManager.MasterMainWindowHandle.ToInt64()
                });
                SessionRemoveTopmost();
            }
            Dictionary<IntPtr, VDXWindowInfo> windows = _windows;
            // The lock on _windows covers the server message and the whole loop. The values are
            // copied with ToArray, so calls in the loop that change _windows cannot break the
            // iteration.
            lock (windows)
            {
                SilhouetteActiveMessage silhouetteActiveMessage = new SilhouetteActiveMessage(true);
                SendMessageToServer(silhouetteActiveMessage);
                VDXWindowInfo[] array2 = _windows.Values.ToArray();
                for (int i = 0; i < array2.Length; i++)
                {
                    VDXWindowInfo vDXWindowInfo = array2[i];
                    vDXWindowInfo.RefreshInfo();
                    // Entries whose handle is no longer a window, or whose type is
                    // IgnoreSilhouette, are left alone; stale entries are not removed here.
                    bool flag = !Win32WindowHelper.IsWindow(vDXWindowInfo.Handle);
                    if (!flag && vDXWindowInfo.WindowType != VDXWindowInfo.TypeOfWindow.IgnoreSilhouette)
                    {
                        // Uses IsWindowOnSession, so when full screen covers every monitor, each
                        // remaining window is managed.
                        bool flag2 = IsWindowOnSession(vDXWindowInfo);
                        if (flag2)
                        {
                            ManageWindow(vDXWindowInfo, false);
                            RECT updateRect = default(RECT);
                            // Invalidates and repaints the window and all its children at once
                            // after ManageWindow, before RefreshWindow runs.
                            User32.RedrawWindow(vDXWindowInfo.Handle, ref updateRect, IntPtr.Zero, REDRAWWINDOWFLAGS.Invalidate | REDRAWWINDOWFLAGS.InternalPaint | REDRAWWINDOWFLAGS.AllChildren | REDRAWWINDOWFLAGS.UpdateNow);
                            RefreshWindow(vDXWindowInfo);
                        }
                    }
                }
            }
        }

        private void SessionRemoveTopmost()
        {
            Win32WindowHelper.SetWindowToNoTopMost(RealEstateManager.MasterMainWindowHandle);
        }

        private void SessionRestoreTopmost()
        {
            // Topmost is put back only if the session window was topmost originally; otherwise the
            // master main window stays non-topmost.
            bool flag = RealEstateManager.SessionWindow.OriginalTopmost;
            if (flag)
            {
                Win32WindowHelper.SetWindowToTopMost(RealEstateManager.MasterMainWindowHandle);
            }
        }
    }
}
