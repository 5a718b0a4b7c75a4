using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GalvoMex;
using ELROVAN.WindowManagement;
using TorneLix.Messages;

namespace VDXClient
{
    internal static class RealEstateManager
    {
        private static readonly object _lock = new object();
        private static List<ScreensAndWorkarea> CurrentScreensAndWorkAreas { get; set; }

        public static bool HasScreensAndWorkAreas
        {
            get
            {
                lock (_lock)
                {
                    // This is the only reader that takes the lock and checks for null. The other
                    // members assume the list is set.
                    return CurrentScreensAndWorkAreas != null && CurrentScreensAndWorkAreas.Count > 0;
                }
            }
        }
        /// <summary>
        ///     When we started up, the primary screen was in the <see cref="SessionWindow" />.
        ///     This will only change if the user changes the primary screen.
        /// </summary>
        public static VDXWindowInfo StartupScreen { get; private set; }
        private static VDXWindowInfo _sessionWindow;
        /// <remarks>
        ///     The default behavior on a session start up is set the <see cref="StartupScreen" />
        ///     as the <see cref="SessionWindow" /> (on the server).
        /// </remarks>
        public static VDXWindowInfo SessionWindow
        {
            get
            {
                // StartupScreen is copied in lazily. Until Init runs, both values stay null.
                if (_sessionWindow == null)
                {
                    _sessionWindow = StartupScreen;
                }
                return _sessionWindow;
            }
            private set => _sessionWindow = value;
        }


        public static Point CurrentSessionLocation =>
            SessionLocationHelper.GetSessionBounds(MasterMainWindowHandle).Location;


        public static Rectangle CurrentSessionWorkArea
        {
            get
            {
                // First get the non-client workareas
                var currentNonCoveredClientAreas = CurrentScreensAndWorkAreas.Where(swa => swa.IsCovered).ToList();

                // Then get the screens containing the work area....
                // pass them to the union function, get the union, done.

                if (currentNonCoveredClientAreas.Count > 0)
                {
                    return Union(currentNonCoveredClientAreas.Select(screen => screen.CurrentWorkArea).ToList());
                }
                // SessionWindow falls back to StartupScreen, so this needs Init to have run first.
                return SessionWindow.Screen.WorkingArea;
            }
        }

        /// <summary>
        ///     Gets whether the window of the specified handle contains it's largest area's on the screen it belongs to.
        /// </summary>
        public static bool LargestWindowPortionOnScreen(IntPtr hWnd)
        {
            var eventScreen = Screen.FromHandle(hWnd);
            // True only when the window's main screen is one of the covered screens.
            return Screens.Contains(eventScreen);
        }

        private static List<Screen> Screens
        {
            get
            {
                var retVal = new List<Screen>();
                foreach (var csa in CurrentScreensAndWorkAreas.FindAll(swa => swa.IsCovered))
                {
                    retVal.Add(csa.Screen);
                }
                return retVal;
            }
        }

        public static List<Rectangle> CurrentCoveredClientWorkAreas
        {
            get
            {
                var coveredCaws = CurrentScreensAndWorkAreas.FindAll(swa => swa.IsCovered);
                if (coveredCaws.Count > 0)
                {
                    return coveredCaws.Select(screen => screen.CurrentWorkArea).ToList();
                }
                return new List<Rectangle>();
            }
        }
        
        public static List<Rectangle> CurrentNonCoveredClientWorkAreas
        {
            get
            {
                var nonCoveredCaws = CurrentScreensAndWorkAreas.FindAll(swa => !swa.IsCovered);
                if (nonCoveredCaws.Count > 0)
                {
                    return nonCoveredCaws.Select(screen => screen.CurrentWorkArea).ToList();
                }
                return new List<Rectangle>();
            }
        }

        public static IntPtr MasterMainWindowHandle { get; private set; }
        public static List<Rectangle> ServerWorkAreas { get; private set; } = new List<Rectangle>();
        public static Point VirtualLocation => _virtualLocation;
        /// <summary>
        ///     Checks against the current screens and their server workareas, to see if the taskbar is covered.
        /// </summary>
        public static bool IsTaskbarCovered()
        {
            // LastOrDefault returns false when no entry holds the taskbar. If several do, the last
            // one decides.
            return CurrentScreensAndWorkAreas.Where(currentScreensAndWorkArea => currentScreensAndWorkArea.ContainsTaskbar)
                .Select(screenData => screenData.IsCovered).LastOrDefault();
        }

        public static Screen TaskbarScreen
        {
            get
            {
                return CurrentScreensAndWorkAreas.Where(currentScreensAndWorkArea => currentScreensAndWorkArea.ContainsTaskbar)
                    .Select(screenData => screenData.Screen).FirstOrDefault();
            }
           
        }
        
        public static bool AnyScreensResized()
        {
            var currentScreenBounds = new List<Rectangle>();
            foreach (var screen in Screen.AllScreens)
            {
                currentScreenBounds.Add(screen.Bounds);
            }

            var screensChanged = false;
            // At the first stored screen whose bounds no longer match any live screen, the whole
            // list is rebuilt. Previously applied work areas are dropped and not re-applied here.
            foreach (var screenAndWorkarea in CurrentScreensAndWorkAreas)
            {
                if (!currentScreenBounds.Contains(screenAndWorkarea.ScreenBounds))
                {
                    // The list is cleared first because FillCurrentScreenAndWorkareas only builds
                    // it when it is null.
                    CurrentScreensAndWorkAreas = null;
                    FillCurrentScreenAndWorkareas();
                    screensChanged = true;
                    break;
                }
            }
            return screensChanged;
        }

        /// <summary>
        ///     Checks against the screen/work areas to determine if the primary screen of the server is included in the current
        /// </summary>
        /// session's bounds.
        public static bool PrimaryScreenInSession()
        {
            if (SessionWindow == null) return false;
            // Session bounds come from the stored window info, not from the live window position.
            var sessionBounds = SessionWindow.Bounds;
            return sessionBounds.IntersectsWith(Screen.PrimaryScreen.Bounds);
        }

        /// <summary>
        ///     Get the information on which monitor is hosting the task bar. 
        /// </summary>

        private static Screen GetTaskbarScreen()
        {
            Screen taskbarScreen = null;
            var hWnd = Win32WindowHelper.FindWindow(Core2.WindowClassNames.TASK_BAR, ""); // Find the windows taskbar
            if (!hWnd.Equals(IntPtr.Zero)) // if it exists
            {
                var rect = Win32WindowHelper.GetBounds(hWnd); // Get its location

                //Get the screen from the coordinates
                var center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                var screens = Screen.AllScreens;
                for (var i = 0; i < screens.Length; i++)
                {
                    var aScreen = screens[i];
                    var screenRect = aScreen.Bounds;
                    if (screenRect.Contains(center))
                    {
                        taskbarScreen = screens[i];
                        break;
                    }
                    Tracer.TraceInfo("GetTaskbarScreen trace #5: screenrect: {0} (i={1})");
                }
            }
            else
                Tracer.TraceInfo("GetTaskbarScreen trace #3: Tray Window is null");
            return taskbarScreen;
        }

        /// <summary>
        ///     This checks if server's taskbar is covered in session.
        /// </summary>
        public static bool OnTaskbarScreen()
        {
            var retVal = false;
            try
            {
                if (!MasterMainWindowHandle.Equals(IntPtr.Zero))
                {
                    var wr = Win32WindowHelper.GetBounds(MasterMainWindowHandle);
                    // GetTaskbarScreen returns null when no taskbar is found or its center is on
                    // no screen. The resulting exception is caught below, and the result stays
                    // false.
                    retVal = wr.IntersectsWith(GetTaskbarScreen().Bounds);
                }
                else
                {
                    Tracer.TraceInfo("RealEstateManager -- OnTaskbarScreen: no master main window handle");
                }
            }
            catch (Exception e)
            {
                Tracer.TraceError("RealEstateManager -- OnTaskbarScreen exception: ", e.Message);
            }
            return retVal;
        }

        private static void FillCurrentScreenAndWorkareas()
        {
            // Does nothing when the list already exists, so repeated Init calls keep the entries
            // and their applied state.
            if (CurrentScreensAndWorkAreas == null)
            {
                CurrentScreensAndWorkAreas = new List<ScreensAndWorkarea>();
                foreach (var screen in Screen.AllScreens)
                {
                    CurrentScreensAndWorkAreas.Add(new ScreensAndWorkarea(screen));
                }
            }
        }

        private static Point _virtualLocation;

        public static void Init(IntPtr masterMainWindowHandle)
        {
            MasterMainWindowHandle = masterMainWindowHandle;
            SessionWindow = VDXWindowInfo.Create(MasterMainWindowHandle);
            FillCurrentScreenAndWorkareas();
            // StartupScreen is captured once, on the first Init. Later calls only replace
            // SessionWindow.
            if (StartupScreen == null)
            {
                StartupScreen = SessionWindow;
            }
        }

        /// <summary>
        ///     Configure the work area vector according to the client's screens and the Session width and height provided by
        ///     the server.
        /// </summary>
        public static List<Rectangle> Configure(SystemInfoMessage cm, IntPtr masterMainWindowHandle)
        {
            Init(masterMainWindowHandle);

            foreach (var anInt in cm.ServerScreenSizes) //Debug
            {
                Tracer.TraceDebugWithCategory(Tracer.INFO_CATEGORY, "ServerScreenSize- ", anInt);
            }
            
            lock (_lock)
            {
                var swaData = cm.ServerWorkingAreas; // Boundries of the server space in which a window can be maximized
                // The list is cleared and refilled under the lock, so readers holding the
                // returned reference see it change.
                ServerWorkAreas.Clear();

                for (var i = 0; i < swaData.Length; i++)
                {
                    var serverWorkArea = swaData[i];

                    
                    // Grows the virtual origin toward the smallest X and Y seen. It never resets
                    // between calls and starts at (0,0), so it only moves when a server work area
                    // has a negative coordinate. For example, areas at (-1920,0) and (0,0) give
                    // (-1920,0).
                    _virtualLocation.X = serverWorkArea.X < VirtualLocation.X ? serverWorkArea.X : _virtualLocation.X;
                    _virtualLocation.Y = serverWorkArea.Y < VirtualLocation.Y ? serverWorkArea.Y : _virtualLocation.Y;

                    ServerWorkAreas.Add(serverWorkArea);
                    Tracer.TraceDebugWithCategory(Tracer.INFO_CATEGORY, "Added work areas- ",
                        serverWorkArea);
                }
                ApplyWorkingAreas();
            }
            return ServerWorkAreas;
        }

        public static void ApplyWorkingAreas()
        {
            var primaryScreenInSession = PrimaryScreenInSession();
            // When the primary screen is in the session, session and client coordinates are
            // treated as the same, so no offset is used.
            var resultLocation = primaryScreenInSession ? new Point(0, 0) : CurrentSessionLocation;
            // Client areas are reset before server areas are applied, so each pass starts from the
            // real screen areas and not from the last applied result.
            RestoreClientWorkingAreas(); // setting work area to current actual
            if (!FullScreenHelper.IsRunningFullScreen(MasterMainWindowHandle))
            {
                    
                foreach (var screenDataItem in CurrentScreensAndWorkAreas)
                {
                    Tracer.TraceDebugWithCategory(Tracer.INFO_CATEGORY,
                        "Looking for fit for screenitem ", screenDataItem.ScreenBounds);
                    foreach (var serverWorkArea in ServerWorkAreas)
                    {
                        var swArea = serverWorkArea;
                        Tracer.TraceDebugWithCategory(Tracer.INFO_CATEGORY,
                            "Found matching server workarea to client area: ", swArea);
                        // Server work areas are in session coordinates. When the primary screen is
                        // not in the session, they are shifted by the session window's client
                        // location before being intersected with each screen.
                        swArea.Offset(resultLocation); //Location of Session - Lastpos
                        Tracer.TraceDebugWithCategory(Tracer.INFO_CATEGORY,
                            "Server workarea at session location: ", swArea);
                        var deviceWorkAreaWithinScreenArea = screenDataItem.ScreenBounds;
                        deviceWorkAreaWithinScreenArea.Intersect(swArea);
                        // A zero width or height means this server area does not overlap the
                        // screen. Every overlapping server area is applied in turn, so with
                        // several overlaps the last one applied is the one that remains.
                        if (deviceWorkAreaWithinScreenArea.Width != 0 && deviceWorkAreaWithinScreenArea.Height != 0)
                        {
                            screenDataItem.ApplyServerWorkingArea(deviceWorkAreaWithinScreenArea);
                            Tracer.TraceDebugWithCategory(Tracer.INFO_CATEGORY,
                                "Applied work area to screen: ", deviceWorkAreaWithinScreenArea, screenDataItem.ScreenBounds);
                        }
                    }
                }
            }
            else
            {
                Tracer.TraceDebugWithCategory(Tracer.INFO_CATEGORY,
                    "This process is running full screen - using the entire screen. ", SessionWindow.Bounds);
            }
        }
        /// <summary>
        ///     Restores each screen's work area to what it was before we started configuring them.
        /// </summary>
        public static void RestoreClientWorkingAreas()
        {
            if (CurrentScreensAndWorkAreas != null)
            {
                foreach (
                    var screen in CurrentScreensAndWorkAreas.Where(screen => !screen.IsCovered))
                {
                    screen.RefreshClientArea();
                }
                foreach (var screen in CurrentScreensAndWorkAreas.Where(screen => screen.IsCovered))
                {
                    screen.RestoreClientWorkingArea();
                }
            }
        }

        /// <summary>
        ///     Get the work area of the screen that contains the specified center
        /// </summary>
        public static Rectangle GetWorkAreaContainingCoordinate(Point center)
        {
            var retVal = Rectangle.Empty;
            foreach (var currentScreensAndWorkArea in CurrentScreensAndWorkAreas)
            {
                var screen = currentScreensAndWorkArea.CurrentWorkArea;
                // The first work area containing the point wins. Rectangle.Empty is returned when
                // none does.
                if (screen.Contains(center))
                {
                    retVal = currentScreensAndWorkArea.CurrentWorkArea;
                    break;
                }
            }

            return retVal;
        }

        public static Rectangle ToSessionLocation(this Rectangle rectangle)
        {
            var isPrimary = PrimaryScreenInSession();
            if (!isPrimary)
            {
                // Client to session converts by subtracting the session origin. ToClientLocation
                // adds it back, so the two calls reverse each other while the session location
                // stays unchanged.
                rectangle.Offset(-CurrentSessionLocation.X, -CurrentSessionLocation.Y);
            }
            return rectangle;
        }

        public static Rectangle ToClientLocation(this Rectangle rectangle)
        {
            var isPrimary = PrimaryScreenInSession();
            if (!isPrimary)
            {
                rectangle.Offset(CurrentSessionLocation.X, CurrentSessionLocation.Y);
            }
            return rectangle;
        }

        /// <summary>
        /// Takes a session and returns a rectangle that surrounds it
        /// making a larger rectangle the contents of the session's
        /// bounding rectangle so thati f re-maximized the borderless
        /// session's window it will show the borders.
        /// </summary>
        public static Rectangle ToClientMaximizeBounds(this Rectangle rectangle, int borderWidth, int borderHeight)
        {
            // The rectangle grows by one border on each side. For example, (10,10,100,50) with
            // borders 4 and 3 gives (6,7,108,56).
            return new Rectangle(rectangle.X - borderWidth, rectangle.Y - borderHeight, rectangle.Width + 2 * borderWidth,
                rectangle.Height + 2 * borderHeight);
        }

        private static Rectangle Union(List<Rectangle> rectangles)
        {
            // The list must hold at least one rectangle. An empty list throws here.
            var retVal = rectangles[0];
            for (var i = 1; i < rectangles.Count; i++)
            {
                retVal = Rectangle.Union(retVal, rectangles[i]);
            }
            return retVal;
        }

        public static Rectangle GetClientDesktopArea()
        {
            // This is the union of full screen bounds and ignores work areas. It throws when the
            // list is empty.
            return Union(CurrentScreensAndWorkAreas.Select(screen => screen.ScreenBounds).ToList());
        }
    }
}
