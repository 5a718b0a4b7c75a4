/*
 * Decides things about top-level windows and remembers recent window activity.
 * AcadAdministrationRecord keeps one main window handle with a list of drawing window handles.
 * AppBar checks a window's extended style and bounds against the screens. BounceProtector keeps a
 * per-handle expiry time so that repeat events on the same window within a second can be blocked.
 */
namespace VDXClient
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;

    using GalvoMex;
    using ELROVAN.WindowManagement;

    /// <summary>
    /// Pairs a main window handle with the handles of its drawing windows; the list is created
    /// empty by both constructors, so it is not null unless a caller sets it so.
    /// </summary>
    public class AcadAdministrationRecord
    {
        public IntPtr MainWindow { get; private set; }

        public List<IntPtr> Drawings { get; set; }

        public AcadAdministrationRecord(IntPtr mainWindow)
        {
            this.MainWindow = mainWindow;
            this.Drawings = new List<IntPtr>();
        }

        /// <summary>
        /// Leaves MainWindow at its default, IntPtr.Zero.
        /// </summary>
        private AcadAdministrationRecord()
        {
            this.Drawings = new List<IntPtr>();
        }
    }

    internal static class AppBar
    {
        /// <summary>
        /// Returns true only for a tool window that is also topmost, lies inside some screen's full
        /// bounds, and lies inside no screen's working area. For example, on a 1920x1080 screen
        /// whose working area ends at y=1040, a 40-pixel-high window at y=1040 fits the bounds but
        /// not the working area, so it counts.
        /// </summary>
        public static Boolean IsAppBar(VDXWindowInfo windowInfo)
        {
            bool result = false;

            if (windowInfo.ExStyle.HasFlag(WindowExStyles.WS_EX_TOOLWINDOW) && windowInfo.ExStyle.HasFlag(WindowExStyles.WS_EX_TOPMOST))
            {
                Screen[] screens = Screen.AllScreens;
                int screenIndex;
                for (screenIndex = 0; screenIndex < screens.Length; screenIndex++)
                {
                    Rectangle screenBounds;

                    Screen screen = screens[screenIndex];

                    screenBounds = screen.Bounds;
                    if (screenBounds.Contains(windowInfo.Bounds))
                    {
                        result = true;

                        screenBounds = screen.WorkingArea;
                        // The working area lies within the bounds, so a fit here settles the
                        // answer as false and ends the search.
                        if (screenBounds.Contains(windowInfo.Bounds))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }

            return result;
        }
    }

    class BounceProtector
    {
        /// <summary>
        /// Maps a window handle to the time until which it stays blocked; expired entries stay
        /// until Remove.
        /// </summary>
        private Dictionary<IntPtr, DateTime> bounceSet = new Dictionary<IntPtr, DateTime>();

        /// <summary>
        /// Sets or extends the block to one second from now; adding again restarts the second
        /// rather than adding a second entry.
        /// </summary>
        public void Add(IntPtr handle)
        {
            if (bounceSet.ContainsKey(handle))
            {
                bounceSet[handle] = DateTime.Now.AddMilliseconds(1000);
            }
            else
            {
                bounceSet.Add(handle, DateTime.Now.AddMilliseconds(1000));
            }
        }

        public void Remove(IntPtr handle)
        {
            if (bounceSet.ContainsKey(handle))
            {
                bounceSet.Remove(handle);
            }
        }

        /// <summary>
        /// Unknown handles are never blocked; a known handle is blocked only while its stored time
        /// is still in the future.
        /// </summary>
        public bool Block(IntPtr hWnd)
        {
            bool result = false;

            if (bounceSet.ContainsKey(hWnd))
            {
                DateTime now = DateTime.Now;

                result = bounceSet[hWnd] > now;

                Tracer.TraceInfo("BounceProtector::Block() on {0} with timing check {1} <= {2}; result = {3}", hWnd.ToInt64(), now.ToString("MM/dd/yyyy hh:mm:ss.fff tt"), bounceSet[hWnd].ToString("MM/dd/yyyy hh:mm:ss.fff tt"), result.ToString());
            }

            return result;
        }
    }
}
