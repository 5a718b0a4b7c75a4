using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Native.Structs;

namespace ELROVAN.WindowManagement
{
    public static class FullScreenHelper
    {
        private const uint SPI_SETWORKAREA = 0x002F;
        private const uint SPIF_SENDCHANGE = 0x0002;

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref RECT pvParam, uint fWinIni);

        public static bool IsRunningFullScreen(IntPtr windowHandle)
        {
            return IsRunningFullScreen(Win32WindowHelper.GetBounds(windowHandle));
        }

        public static bool IsRunningFullScreen(ELROVANWindowInfo windowInfo)
        {
            return IsRunningFullScreen(windowInfo.Bounds);
        }

        public static bool IsRunningFullScreen(Rectangle windowBounds)
        {
            return IsRunningFullScreen(windowBounds, Screen.AllScreens.Select(s => s.Bounds).ToArray());
        }

        /// <summary>
        /// A window runs full screen when its bounds are exactly those of one screen, or of the
        /// desktop that all screens span together. A maximized window reaches past the screen by
        /// its borders, so it does not count.
        /// </summary>
        public static bool IsRunningFullScreen(Rectangle windowBounds, Rectangle[] screenBounds)
        {
            if (screenBounds.Length == 0)
            {
                return false;
            }
            return screenBounds.Contains(windowBounds) || windowBounds == screenBounds.Aggregate(Rectangle.Union);
        }

        /// <summary>
        /// Places the window over the session area, shrunk by margin on every side.
        /// </summary>
        public static void SetWindowToSessionBounds(ELROVANWindowInfo windowInfo, int margin, Rectangle sessionBounds)
        {
            Rectangle bounds = sessionBounds;
            bounds.Inflate(-margin, -margin);
            Win32WindowHelper.SetWindowPositionAndSize(windowInfo.Handle, bounds);
        }

        /// <summary>
        /// Sets the work area of the screen that holds the rectangle and tells all windows.
        /// </summary>
        public static void SetWorkingArea(Rectangle workArea)
        {
            RECT rect = new RECT { Left = workArea.Left, Top = workArea.Top, Right = workArea.Right, Bottom = workArea.Bottom };
            if (!SystemParametersInfo(SPI_SETWORKAREA, 0, ref rect, SPIF_SENDCHANGE))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}
