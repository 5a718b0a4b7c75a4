/*
 * Shows or hides the desktop taskbars that lie within the session window's bounds, and wraps shell
 * app-bar calls that read or set the taskbar's auto-hide and always-on-top state.
 * SetTaskbarVisibility finds the main taskbar window by class and, depending on autoDetect,
 * toggles it and one matching child window through ShowHideStartButtonProc. It then collects more
 * taskbars through GetTaskbars and toggles each one. GetTaskbars refills the shared
 * _shellTrayWindows list by enumerating top-level windows with EnumWindpwsProc. The callbacks
 * share data only through the static _show and _shellTrayWindows fields, so _show has to be set
 * before the child-window enumeration runs.
 */
using System;
using System.Collections.Generic;
using Native;
using Native.Delegates;
using Native.Enums;
using Native.Structs;
using GalvoMex;
using ELROVAN.WindowManagement;
using SELLEVEL.Configuration;

namespace VDXClient
{
    /// <summary>
    /// Every member added here is static, so no instance state is involved.
    /// </summary>
    public class TaskbarHelper2 : TaskbarHelper
    {
        #region Custom Native Methods and Structures

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        //Specific call used to find taskbar which is normally not seen by windows enumerator
        public static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        //Special shell message utilized for autohide windows bar manipulation
        public static extern uint SHAppBarMessage(uint dwMessage, ref APPBARDATA pData);

        //Particular Data structure to handle autohide taskbar through shell API call
        public struct APPBARDATA
        {
            /// <summary>
            /// Has to hold the byte size of the struct; SetTaskbarState and GetTaskbarState fill it
            /// in with Marshal.SizeOf before each call.
            /// </summary>
            public uint cbSize;

            public IntPtr hWnd;

            public uint uCallbackMessage;

            public uint uEdge;

            public System.Drawing.Rectangle rc;

            /// <summary>
            /// Carries the requested state flags for the SetState message; GetState leaves it
            /// unused.
            /// </summary>
            public int lParam;
        }

        //Possible shell app bar messages
        public enum AppBarMessages
        {
            /// <summary>
            /// Values count up from zero, so GetState is 4 and SetState is 10 when cast to the uint
            /// message code.
            /// </summary>
            New = 0,
            Remove,
            QueryPos,
            SetPos,
            GetState,
            GetTaskBarPos,
            Activate,
            GetAutoHideBar,
            SetAutoHideBar,
            WindowPosChanged,
            SetState
        }

        //Possible windows task bar states
        public enum AppBarStates
        {
            /// <summary>
            /// These are bit flags, so a state of 0x03 means both auto-hide and always-on-top.
            /// </summary>
            AutoHide = 0x01,
            AlwaysOnTop = 0x02
        }

        //subroutine to set the state of windows taskbar window
        public static void SetTaskbarState(AppBarStates option, IntPtr hWnd)
        {
            var msgData = new APPBARDATA();
            msgData.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(msgData);
            msgData.hWnd = hWnd;
            // The chosen state travels in lParam, for example AutoHide sends 1.
            msgData.lParam = (int)option;
            SHAppBarMessage((uint)AppBarMessages.SetState, ref msgData);
        }

        //subroutine to get the state of windows taskbar window
        public static AppBarStates GetTaskbarState(IntPtr hWnd)
        {
            var msgData = new APPBARDATA();
            msgData.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(msgData);
            msgData.hWnd = hWnd;
            // The raw result may combine flags, for example 3 casts to a value equal to AutoHide
            // and AlwaysOnTop together, so callers should test bits rather than compare for
            // equality.
            return (AppBarStates)SHAppBarMessage((uint)AppBarMessages.GetState, ref msgData);
        }

        #endregion   

        /// <summary>
        /// Filled by EnumWindpwsProc; GetTaskbars clears it before each enumeration.
        /// </summary>
        public static List<IntPtr> _shellTrayWindows = new List<IntPtr>();

        private static bool EnumWindpwsProc(IntPtr hWnd, IntPtr lParam)
        {
            RECT winRect;
            System.Drawing.Size winSize;
            bool enumResult = true;
            try
            {
                var winClassString = new System.Text.StringBuilder(255);
                User32.GetClassName(hWnd, winClassString, 255);
                // Only the window's class name is lowercased before the comparison.
                if (winClassString.ToString().ToLower().Equals(ey.acf(46224)))
                {
                    User32.GetWindowRect(hWnd, out winRect);
                    winSize = winRect.Size;
                    // A window with a 0x0 rectangle is skipped, so hidden zero-size instances
                    // never reach the list.
                    if (!winSize.Equals(new System.Drawing.Size(0, 0)))
                    {
                        _shellTrayWindows.Add(hWnd);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure on one window is only logged; enumResult stays true, so enumeration
                // goes on with the next window.
                Tracer.TraceError(ey.acf(62233), new System.Object[] { ex.Message });
            }

            return enumResult;
        }

        /// <summary>
        /// Enumerates the top-level windows and returns the taskbars that EnumWindpwsProc
        /// finds inside bounds or, when intersecting is set, overlapping them.
        /// </summary>
        public static List<IntPtr> GetTaskbars(System.Drawing.Rectangle bounds, bool intersecting)
        {
            var taskbars = new List<IntPtr>();
            // Without this clear, handles from a previous call would stay in the list and be
            // returned again as duplicates.
            _shellTrayWindows.Clear();
            User32.EnumWindows(new EnumWindowsProc(EnumWindpwsProc), IntPtr.Zero);
            foreach (var hWnd in _shellTrayWindows)
            {
                var taskbarBounds = Win32WindowHelper.GetBounds(hWnd);
                // With bounds 0,0,1920,1080, a taskbar at 0,1040 sized 1920x40 passes either test,
                // but one straddling the right edge only passes when intersecting is true.
                if (intersecting ? bounds.IntersectsWith(taskbarBounds) : bounds.Contains(taskbarBounds))
                {
                    taskbars.Add(hWnd);
                }
            }
            return taskbars;
        }

        private static bool _show = false;

        public static int SetTaskbarVisibility(bool show, AutodetectYesNo autoDetect)
        {
            // ShowHideStartButtonProc reads this field, so it must be set before any enumeration
            // below.
            _show = show;
            var tbHandles = new List<IntPtr>();
            var taskbarHWND = User32.FindWindow(ey.acf(33628), "");
            try
            {
                // Zero is the enum's default value; this branch also does nothing when no session
                // window exists.
                if (autoDetect == 0)
                {
                    var wInfo = new WINDOWINFO();
                    User32.GetWindowInfo(taskbarHWND, ref wInfo);
                    if (RealEstateManager.SessionWindow != null)
                    {
                        // The main taskbar is toggled here only when its whole window rectangle
                        // fits inside the session window.
                        if (RealEstateManager.SessionWindow.Bounds.Contains(System.Drawing.Rectangle.FromLTRB(wInfo.rcWindow.Left, wInfo.rcWindow.Top, wInfo.rcWindow.Right, wInfo.rcWindow.Bottom)))
                        {
                            //Ensures the taskbar is still managed. Occasionally shows as more than one.
                            User32.ShowWindow(taskbarHWND, show ? SHOWWINDOWCOMMANDS.SW_SHOWNORMAL : SHOWWINDOWCOMMANDS.SW_HIDE);
                            //Ensure all taskbars are handled to address other monitor display preference
                            User32.EnumWindows(new EnumWindowsProc(ShowHideStartButtonProc), taskbarHWND);
                        }
                        //refresh list of windows
                        tbHandles = GetTaskbars(RealEstateManager.SessionWindow.Bounds, false);
                    }
                }
                else if (autoDetect == AutodetectYesNo.yes)
                {

                    User32.ShowWindow(taskbarHWND, show == true ? SHOWWINDOWCOMMANDS.SW_SHOWNORMAL : SHOWWINDOWCOMMANDS.SW_HIDE);
                    // This mode also picks up taskbars that only partly overlap the session
                    // window.
                    tbHandles = GetTaskbars(RealEstateManager.SessionWindow.Bounds, true);
                    User32.EnumWindows(new EnumWindowsProc(ShowHideStartButtonProc), taskbarHWND);

                }
                foreach (var thWnd in tbHandles)
                {
                    Tracer.TraceInfo(ey.acf(62260), new object[] { show.ToString(), thWnd.ToInt64() });
                    User32.ShowWindow(thWnd, show == true ? SHOWWINDOWCOMMANDS.SW_SHOWNORMAL : SHOWWINDOWCOMMANDS.SW_HIDE);
                    // Each handle adds a 100 ms pause, so three taskbars delay the return by 300
                    // ms.
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(ey.acf(62444), new object[] { ex.Message });
                // On failure it still tries to toggle the main taskbar and its child directly,
                // without the bounds checks.
                User32.ShowWindow(taskbarHWND, show == true ? SHOWWINDOWCOMMANDS.SW_SHOWNORMAL : SHOWWINDOWCOMMANDS.SW_HIDE);
                User32.EnumWindows(new EnumWindowsProc(ShowHideStartButtonProc), taskbarHWND);
            }

            // Returns 0 when neither branch ran, the session window was null, or no taskbar
            // matched.
            return tbHandles.Count;
        }

        private static bool ShowHideStartButtonProc(IntPtr hWnd, IntPtr lParam)
        {
           
            var winClassString = new System.Text.StringBuilder(255);
            User32.GetClassName(hWnd, winClassString, 255);
            if (winClassString.ToString().Equals(ey.acf(62461)))
            {
                IntPtr apWinParent;
                apWinParent = User32.GetParent(hWnd);
                // lParam holds the main taskbar handle that SetTaskbarVisibility passes to
                // EnumWindows.
                if (apWinParent.Equals(lParam))
                {
                    User32.ShowWindow(hWnd, _show == true ? SHOWWINDOWCOMMANDS.SW_SHOWNORMAL : SHOWWINDOWCOMMANDS.SW_HIDE);
                    // Returning false stops the enumeration, so at most one matching child is
                    // toggled per call.
                    return false;
                }
            }
            return true;
            
        }
    }
}
