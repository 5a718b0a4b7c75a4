/*
 * Keeps client window shapes in step with silhouette messages from the server. The classic path
 * handles each silhouette in turn. It looks up the tracked window in _windows, skips unmanaged,
 * hidden or minimized ones, and converts the incoming absolute region into window-local form. For
 * windowed or kiosk windows it widens that region with uncovered work areas, clips it to OSRegion
 * and applies it. For maximized windows it reports to the server when the window's own region has
 * changed. The reverse path coalesces bursts through a shared queue, stores each silhouette as a
 * GDI region handle in the window's Mask and then calls ApplySessionMask, while an empty
 * silhouette list stops the engine instead. Both paths serialise on _regionlocker, and
 * CheckMicroLogging gates raw region dumps and switches itself off after its first failed check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Native;
using GalvoMex;
using ELROVAN.WindowManagement;
using TorneLix;
using TorneLix.Messages;
using SELLEVEL.Configuration;
using VDXClient;
using DorveLio;

namespace VDXClient
{
	public partial class DesktopExtensionEngine
	{
		/// <summary>
		/// Processes the classic silhouette message.
		/// </summary>
		/// <param name="mbpm">The mbpm.</param>
		private void ProcessClassicSilhouetteMessage(WindowSilhouetteMessage mbpm)
        {
			// Holding _regionlocker for the whole batch keeps this from interleaving with the
			// reverse path, which takes the same lock, so window regions are not rebuilt by both
			// at once.
			lock (_regionlocker)
            {
                foreach (var windowInfo in mbpm.Silhouettes)
                {
                    var hWindow = windowInfo.ClientHandle;

                    if (CheckMicroLogging())
                    {
                        // The raw bytes are dumped before any checks, so files are written even
                        // for windows skipped later; the tick count and handle value in the name
                        // give each dump its own file.
                        if (windowInfo.RegionData != null)
                            File.WriteAllBytes(string.Format(@"C:\ProgramData\ELROVAN\VDX\RegionDataClient_{0}_{1}.bin", DateTime.Now.Ticks, windowInfo.ClientHandle.ToInt64()), windowInfo.RegionData);
                    }

                    // A handle whose window no longer exists is dropped without a trace; the error
                    // at the end is reached only for live windows missing from _windows.
                    if (Win32WindowHelper.IsWindow(hWindow))
                    {
                        VDXWindowInfo info = null;
                        // Only the map lookup runs under _windows' lock; the entry itself is then
                        // guarded by locking info.
                        lock (_windows)
                        {
                            _windows.TryGetValue(hWindow, out info);
                        }


                        if (info != null)
                        {
                            lock (info)
                            {
                                // Each continue here leaves the per-window lock and moves on to
                                // the next silhouette, leaving this window's region untouched.
                                if (!info.IsManaged)
                                {
					            	Tracer.TraceDebug("Window not managed, escaping {0}", hWindow.ToInt64());
                                    continue;
                                }

                                // Refreshing first means visibility, minimized state, style,
                                // bounds and borders used below describe the window as it is now.
                                info.RefreshInfo();

                                if (!info.IsVisible)
                                {
                                    Tracer.TraceDebug("Window not visible, escaping {0}", hWindow.ToInt64());
                                    continue;
                                }

                                if (info.IsMinimized)
                                {
                                    Tracer.TraceDebug("Window is minimized, escaping {0}", hWindow.ToInt64());
                                    continue;
                                }

                                if (info.ExStyle.HasFlag(WindowExStyles.WS_EX_TOPMOST))
                                {
                                    Tracer.TraceDebug("Window is top-most, keep it on top {0}", hWindow.ToInt64());
                                    // Top-most is re-asserted on every message while the window
                                    // stays in that style.
                                    Win32WindowHelper.SetWindowToTopMost(hWindow);
                                }

                                // oldRegion is the region currently set on the window and
                                // newRegion the server's shape; both are disposed when the block
                                // ends, so anything kept past it is stored as a clone.
                                using (var oldRegion = SilhouetteHelper.GetRegion(hWindow))
                                using (var newRegion = SilhouetteHelper.RegionDataToRegion(windowInfo.RegionData)) //Incoming region with absolute coordinates
                                {
                                    try
                                    {
                                        // For a non-maximized window the incoming shape is clipped
                                        // to the window size and shifted by the border offset:
                                        // bounds 800x600 with borders 8 and 31 clip to
                                        // (0,1,800,599), then move 8 right and 31 down. A
                                        // maximized window keeps its shape untranslated and
                                        // instead updates OSRegion, seeding it from the current
                                        // region when no region was applied yet.
                                        using (var graphics = Graphics.FromHwnd(hWindow))
                                        {
                                            //Start local position region conversion

                                            if (!info.IsMaximized)
                                            {
                                                //Limit window region to max window size but not the client part.
                                                newRegion.Intersect(new Rectangle(0, 1, (int)info.Bounds.Width, (int)info.Bounds.Height - 1));
                                                //Match window border style (The offset from screen to the client region.)
                                                newRegion.Translate((int)info.BorderWidth, (int)info.BorderHeight);
                                            }
                                            else if (info.PreviousRegion == null)
                                            {
                                                //In rare cases when session starts maximized on the server the PreviousRegion is still null
                                                info.OSRegion = oldRegion.Clone();
                                            }
                                            else
                                            {
                                                //When client window is changed, current window region changes, hence a comparison is done and send new window region to server if there is any diff.
                                                //We dont need to verify this on separate thread, if its been changed, we send a message to server and this is a cheap operation.
                                                using (var compareRegion = info.PreviousRegion.Clone())
                                                {
                                                    // XOR leaves only the area where the last applied
                                                    // region and the window's present region differ, so
                                                    // an empty result means nothing changed.
                                                    compareRegion.Xor(oldRegion);

                                                    if (!compareRegion.IsEmpty(graphics))
                                                    {
                                                        // The changed region becomes the new clipping
                                                        // reference and is reported to the server with its
                                                        // raw data; nothing is sent when GetRegionData
                                                        // returns null.
                                                        info.OSRegion = oldRegion.Clone();
                                                        var regionData = oldRegion.GetRegionData();
                                                        if (regionData != null)
                                                        {
                                                            var drMessage = new DroneContourMessage
                                                                {
                                                                    ClientHandle = hWindow,
                                                                    RegionData = regionData.Data
                                                                };

                                                            SendMessageToServer(drMessage);
                                                        }
                                                    }
                                                }
                                            }

                                            //Stop local position conversion

                                            using (var mask = oldRegion.Clone())
                                            {
                                                // XOR of the current and incoming regions is empty
                                                // when they match, in which case nothing is applied
                                                // and PreviousRegion keeps its old value.
                                                mask.Xor(newRegion);

                                                if (!mask.IsEmpty(graphics))
                                                {
                                                    // Only windowed or kiosk windows have their shape
                                                    // widened by the uncovered client work areas.
                                                    if (info.IsWindowed || info.IsKiosk)
                                                    {
                                                        var workingAreas = RealEstateManager.CurrentNonCoveredClientWorkAreas;

                                                        //HACK: IE doesn't like regions offscreen, and this hack can be extended,
                                                        //we need to get the windows edges equal to the busybuilder screens´
                                                        //We do this only for IE kiosk / win mode browsers.
                                                        ELROVANWindowInfo info1;

                                                        lock (_windows)
                                                        {
                                                            // The first managed kiosk window in _windows adds
                                                            // one more area: the bounding box of the parts
                                                            // covered by either its bounds or the session work
                                                            // area but not by both.
                                                            info1 = _windows.Values.FirstOrDefault(win => win.IsManaged && win.IsKiosk);

                                                            if (info1 != null)
                                                            {
                                                                using (var busyRegion = new Region(info1.Bounds))
                                                                {
                                                                    busyRegion.Xor(RealEstateManager.CurrentSessionWorkArea);

                                                                    var rect = busyRegion.GetBounds(graphics);

                                                                    // Rectangle.Round rounds each float coordinate of
                                                                    // the bounds to the nearest integer.
                                                                    workingAreas.Add(Rectangle.Round(rect));
                                                                }
                                                            }
                                                        }

                                                        if (workingAreas.Count > 0)
                                                        {
                                                            foreach (var rectangle in workingAreas)
                                                            {
                                                                var rectToCheck = rectangle;

                                                                // A local copy is changed, so the list entry stays
                                                                // as it was. Example: area (0,0,1920,1080) with
                                                                // window bounds (100,50,800,600) intersects to
                                                                // (100,50,800,600), and the offset below turns it
                                                                // into window-local (0,0,800,600).
                                                                rectToCheck.Intersect(info.Bounds);

                                                                // Areas that do not touch the window are skipped, so
                                                                // only overlapping parts are unioned into newRegion.
                                                                if (!rectToCheck.IsEmpty)
                                                                {
                                                                    //Get window bounds
                                                                    var size = info.Bounds;
                                                                    //Grab window location
                                                                    var point = size.Location;
                                                                    //Offset to start to draw new rectangle at 0,0
                                                                    rectToCheck.Offset(-point.X, -point.Y);
                                                                    //Union the old local/session window area into new region, to work when crossing absolute/session border.
                                                                    newRegion.Union(rectToCheck);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    //If client window is maximized don't apply cropping
                                                    if (!info.IsMaximized && info.OSRegion != null && info.OSRegion.GetBounds(graphics) != RectangleF.Empty)
                                                    {
                                                        // A stored OSRegion whose bounds come out empty is
                                                        // ignored here rather than clipping the shape away
                                                        // entirely.
                                                        newRegion.Intersect(info.OSRegion);
                                                    }

                                                    // The repaint makes the new shape show at once, and
                                                    // a clone is kept as PreviousRegion because
                                                    // newRegion is disposed when its using block ends.
                                                    SilhouetteHelper.ApplyWindowSilhouette(hWindow, newRegion);

                                                    Win32WindowHelper.ForceRepaint(hWindow);

                                                    info.PreviousRegion = newRegion.Clone();
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure for one window goes to ExceptionHandler and
                                        // the loop carries on with the next silhouette.
                                        ExceptionHandler.HandleException(ex);
                                    }
                                }

                            }
                            // Reached whenever info was found, processed or not, so the error
                            // trace below runs only for a live window that _windows does not hold.
                            continue;
                        }

                        Tracer.TraceError("Requested silhouette for client window that is no longer with me: " + windowInfo.ClientHandle.ToInt64());
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether micrologging can be used; once it cannot, further checks are skipped.
        /// </summary>
        /// <returns>bool</returns>
        private bool CheckMicroLogging()
        {
            // Once _skipMicroLogging is set, later calls return false at once without reading
            // settings or the disk; while every check passes, all are repeated on each call.
            if (!_skipMicroLogging)
            {
                if (SELLEVEL.Configuration.ExceptionsAndLoggingSettings.EnableMicroLogging)
                {
                    if (Directory.Exists(@"C:\ProgramData\ELROVAN\VDX"))
                    {
                        var cDrive = new DriveInfo("C");
                        // The integer divisions give whole GiB and truncate: 10.9 GiB counts as 10
                        // and passes, 9.99 GiB counts as 9 and fails.
                        if (cDrive.AvailableFreeSpace/1024/1024/1024 >= 10)
                        {
                            return true;
                        }
                        else
                        {
                            // Each failed check sets the skip flag, and nothing in this method
                            // clears it again, so a later change in conditions is not noticed
                            // here.
                            _skipMicroLogging = true;
                            Tracer.TraceInfo("This client does not have enough disk space available, logging disabled.");

                        }
                    }
                    else
                    {
                        _skipMicroLogging = true;
                        Tracer.TraceInfo("The micrologging folder does not exist, logging disabled.");
                    }
                }
                else
                {
                    _skipMicroLogging = true;
                    Tracer.TraceInfo("'EnableMicroLogging' is false. Most likely the ELROVAN Workspace Manager agent is not installed, logging is still disabled.");
                }
            }
            return false;
        }



        /// <summary>
        /// Processes the reverse silhouette message.
        /// </summary>
        /// <param name="mbpmIn">The mbpm in.</param>
        private void ProcessReverseSilhouetteMessage(WindowSilhouetteMessage mbpmIn)
        {
            // The desktop handle only serves to create the Graphics context used for GetHrgn
            // below.
            IntPtr hDesktop = User32.GetDesktopWindow();

            Queue<WindowSilhouetteMessage> q;
            // The queue coalesces bursts: a caller that finds a message already waiting dequeues
            // the older one and returns, leaving only the newest for the caller still waiting on
            // _regionlocker. Messages A, B and C arriving before A's caller dequeues end with only
            // C queued and processed.
            lock (silhouetteMessageStack)
            {
                // q is the same queue object, so locking q below takes this same lock.
                q = silhouetteMessageStack;
                silhouetteMessageStack.Enqueue(mbpmIn);
                if (silhouetteMessageStack.Count > 1)
                {
                    silhouetteMessageStack.Dequeue();
                    Tracer.TraceInfo("Setting silhouettemessagestack to 0");
                    return;
                }
            }

            IntPtr hwndTemp = hDesktop;

            lock (_regionlocker)
            {
 
                var pointMask = RealEstateManager.CurrentSessionLocation;

                try
                {
                    lock (q)
                    {
                        // The message taken here may be newer than the one passed in, since later
                        // callers replace the queued entry.
                        mbpmIn = silhouetteMessageStack.Dequeue();
                    }

                    // An empty silhouette list is treated as the client closing: the engine is
                    // flagged to stop, and the master main window is raised with its window region
                    // removed, because a null region handle clears any clipping.
                    if (mbpmIn.Silhouettes.Count == 0 )
                    {
                        _stopSilhouette = true;
                        Tracer.TraceInfo("Client is closing....stopping silhouette engine");
                        Win32WindowHelper.SetWindowToTop(RealEstateManager.MasterMainWindowHandle);
                        Helpers.SetWindowRgn(RealEstateManager.MasterMainWindowHandle, IntPtr.Zero, true);
                        BringFormToTopExtenderVersion(RealEstateManager.MasterMainWindowHandle);
                    }
                    else
                    {
                        Tracer.TraceInfo("Client is active....continuing silhouette engine");
                        _stopSilhouette = false;
                        // The master main window's border sizes are read once per message and
                        // reused for every translation below.
                        ELROVANWindowInfo mainWindowInfo = ELROVANWindowInfo.CreateFromWindowHandle(RealEstateManager.MasterMainWindowHandle);

                        using (var gfx = Graphics.FromHwnd(hwndTemp))
                        {
                            foreach (var windowInfo in mbpmIn.Silhouettes)
                            {
                                if (windowInfo.RegionData != null)
                                {
                                    try
                                    {
                                        Region newRegion = null;

                                        // A 36-byte payload becomes an empty region instead of
                                        // being parsed.
                                        if (windowInfo.RegionData.Length == 36)
                                            newRegion = new Region(new Rectangle(0, 0, 0, 0));
                                        else
                                        {
                                            // RegionData has no public constructor taking bytes,
                                            // so its non-public one is invoked through reflection
                                            // to rebuild the server's region.
                                            newRegion = new Region((RegionData) Activator.CreateInstance(
                                                typeof (RegionData),
                                                BindingFlags.Instance | BindingFlags.NonPublic,
                                                null,
                                                new object[] {windowInfo.RegionData},
                                                null));

                                            // Moves the region from virtual-screen to window
                                            // coordinates: a virtual location of (-1920, 0) with
                                            // borders 8 and 31 shifts it by (1928, 31).
                                            newRegion.Translate(-RealEstateManager.VirtualLocation.X + mainWindowInfo.BorderWidth,
                                                -RealEstateManager.VirtualLocation.Y + mainWindowInfo.BorderHeight);
                                        }

                                        lock (_windows)
                                        {
                                        
                                            // The indexer throws for a handle not in _windows,
                                            // which the catch below logs as a mask error. GetHrgn
                                            // creates a separate GDI region, so Mask stays usable
                                            // after newRegion is disposed.
                                            _windows[windowInfo.ClientHandle].Mask = newRegion.GetHrgn(gfx);
                                            newRegion.Dispose();

                                            if (CheckMicroLogging())
                                            {

                                                // The dump is taken from the stored mask, so it
                                                // holds the translated shape rather than the raw
                                                // input bytes.
                                                File.WriteAllBytes(
                                                    string.Format(
                                                        @"C:\ProgramData\ELROVAN\VDX\RegionDataClient_{0}_{1}.bin",
                                                        DateTime.Now.Ticks,
                                                        windowInfo.ClientHandle.ToInt64()),
                                                    Region.FromHrgn(_windows[windowInfo.ClientHandle].Mask)
                                                        .GetRegionData()
                                                        .Data);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // This lookup only supplies a name for the log: the
                                        // process name when the window is tracked, otherwise the
                                        // raw handle.
                                        VDXWindowInfo info;
                                        lock (_windows)
                                        {
                                            _windows.TryGetValue(windowInfo.ClientHandle, out info);
                                        }
                                        Tracer.TraceError("Error creating mask {0} : {1}", info != null ? info.ProcessName : windowInfo.ClientHandle.ToString(), e.Message);
                                    }
                                }
                                else
                                {
                                    // Windows without region data keep whatever Mask they had
                                    // before.
                                    Tracer.TraceInfo("Invalid region data for client window {0}",
                                        windowInfo.ClientHandle);
                                }
                            }
                        }
                    }

                    // ApplySessionMask runs in both branches, after every Mask in the message has
                    // been set; the catch below only logs.
                    ApplySessionMask();
                }
                catch (Exception e)
                {
                  Tracer.TraceError("Error processing silhouette message : {0}", e.Message);
                }
            }
        }
    }
}
