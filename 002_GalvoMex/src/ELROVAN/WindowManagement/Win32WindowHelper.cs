using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ELROVAN.WindowManagement.Interop;
using Native;
using Native.Delegates;
using Native.Structs;

namespace ELROVAN.WindowManagement
{
    /// <summary>
    /// Window queries and manipulations over user32, by window handle.
    /// </summary>
    public static class Win32WindowHelper
    {
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            Normal = 0x0000,
            Block = 0x0001,
            AbortIfHung = 0x0002,
            NoTimeoutIfNotHung = 0x0008,
            ErrorOnExit = 0x0020
        }

        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;

        private const uint GW_HWNDNEXT = 2;
        private const uint GW_HWNDPREV = 3;
        private const uint GW_OWNER = 4;

        private const uint GA_ROOT = 2;

        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;

        private static readonly IntPtr HWND_TOP = new IntPtr(0);
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        private const uint RDW_INVALIDATE = 0x0001;
        private const uint RDW_ERASE = 0x0004;
        private const uint RDW_ALLCHILDREN = 0x0080;
        private const uint RDW_UPDATENOW = 0x0100;
        private const uint RDW_FRAME = 0x0400;

        private const uint TPM_RETURNCMD = 0x0100;
        private const uint WM_CLOSE = 0x0010;
        private const uint WM_SYSCOMMAND = 0x0112;

        private const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;

        private const uint PW_CLIENTONLY = 0x0001;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommand nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsVisible(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetTopWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "SendMessageTimeout")]
        private static extern IntPtr SendMessageTimeoutNative(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags fuFlags, uint uTimeout, out IntPtr lpdwResult);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bRevert);

        [DllImport("user32.dll")]
        private static extern int TrackPopupMenuEx(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "QueryFullProcessImageNameW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool QueryFullProcessImageName(IntPtr hProcess, uint dwFlags, StringBuilder lpExeName, ref uint lpdwSize);

        public static int GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }

        public static string GetErrorMessage(int errorCode)
        {
            return new Win32Exception(errorCode).Message;
        }

        public static Rectangle GetBounds(IntPtr hWnd)
        {
            RECT rect;
            if (!User32.GetWindowRect(hWnd, out rect))
            {
                return Rectangle.Empty;
            }
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public static string GetWindowText(IntPtr hWnd)
        {
            int length = GetWindowTextLength(hWnd);
            StringBuilder sb = new StringBuilder(length + 1);
            GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        public static WindowStyles GetWindowStyle(IntPtr hWnd)
        {
            return (WindowStyles)GetWindowLong(hWnd, GWL_STYLE);
        }

        public static WindowExStyles GetWindowExStyle(IntPtr hWnd)
        {
            return (WindowExStyles)GetWindowLong(hWnd, GWL_EXSTYLE);
        }

        /// <summary>
        /// GetWindowLongPtr only exists in 64-bit user32; the style bits fit the low 32 bits either way.
        /// </summary>
        private static uint GetWindowLong(IntPtr hWnd, int nIndex)
        {
            if (IntPtr.Size == 8)
            {
                return unchecked((uint)GetWindowLongPtr64(hWnd, nIndex).ToInt64());
            }
            return unchecked((uint)GetWindowLong32(hWnd, nIndex));
        }

        public static IntPtr GetOwner(IntPtr hWnd)
        {
            return GetWindow(hWnd, GW_OWNER);
        }

        public static IntPtr GetWindowNext(IntPtr hWnd)
        {
            return GetWindow(hWnd, GW_HWNDNEXT);
        }

        public static IntPtr GetWindowPrev(IntPtr hWnd)
        {
            return GetWindow(hWnd, GW_HWNDPREV);
        }

        /// <summary>
        /// The owner of the window's top-level (parentless) ancestor; IntPtr.Zero when that window
        /// has no owner.
        /// </summary>
        public static IntPtr GetFirstParentlessOwner(IntPtr hWnd)
        {
            IntPtr root = User32.GetAncestor(hWnd, GA_ROOT);
            if (root == IntPtr.Zero)
            {
                root = hWnd;
            }
            return GetOwner(root);
        }

        public static List<IntPtr> GetChildWindows(IntPtr hWndParent)
        {
            List<IntPtr> children = new List<IntPtr>();
            EnumChildWindows(hWndParent, (hWnd, lParam) =>
            {
                children.Add(hWnd);
                return true;
            }, IntPtr.Zero);
            return children;
        }

        /// <summary>
        /// The first descendant of the window whose class name equals className (case-insensitive),
        /// or IntPtr.Zero.
        /// </summary>
        public static IntPtr GetChildWindowByClassName(IntPtr hWndParent, string className)
        {
            foreach (IntPtr child in GetChildWindows(hWndParent))
            {
                StringBuilder sb = new StringBuilder(256);
                GetClassName(child, sb, sb.Capacity);
                if (string.Equals(sb.ToString(), className, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            return IntPtr.Zero;
        }

        public static int GetProcessIDForWindow(IntPtr hWnd)
        {
            uint processId;
            User32.GetWindowThreadProcessId(hWnd, out processId);
            return (int)processId;
        }

        /// <summary>
        /// The process name without extension, as Process.ProcessName gives it; empty when the
        /// process cannot be found.
        /// </summary>
        public static string GetProcessNameForWindow(IntPtr hWnd)
        {
            int processId = GetProcessIDForWindow(hWnd);
            if (processId == 0)
            {
                return string.Empty;
            }
            try
            {
                using (Process process = Process.GetProcessById(processId))
                {
                    return process.ProcessName;
                }
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The full path of the executable of the window's process; empty when it cannot be queried.
        /// </summary>
        public static string GetModuleFileNameForWindow(IntPtr hWnd)
        {
            int processId = GetProcessIDForWindow(hWnd);
            if (processId == 0)
            {
                return string.Empty;
            }
            IntPtr hProcess = Kernel32.OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, (uint)processId);
            if (hProcess == IntPtr.Zero)
            {
                return string.Empty;
            }
            try
            {
                uint size = 1024;
                StringBuilder sb = new StringBuilder((int)size);
                if (!QueryFullProcessImageName(hProcess, 0, sb, ref size))
                {
                    return string.Empty;
                }
                return sb.ToString();
            }
            finally
            {
                Kernel32.CloseHandle(hProcess);
            }
        }

        /// <summary>
        /// The file name of the main module of the window's process, e.g. "notepad.exe".
        /// </summary>
        public static string GetMainModuleForWindow(IntPtr hWnd)
        {
            return Path.GetFileName(GetModuleFileNameForWindow(hWnd));
        }

        /// <summary>
        /// The taskbar rule: a visible window gets a button when it has WS_EX_APPWINDOW, or when it
        /// has no owner and is no tool window.
        /// </summary>
        public static bool IsShownInTaskbar(IntPtr hWnd)
        {
            return IsShownInTaskbar(GetWindowStyle(hWnd), GetWindowExStyle(hWnd), GetOwner(hWnd));
        }

        public static bool IsShownInTaskbar(WindowStyles style, WindowExStyles exStyle, IntPtr ownerHandle)
        {
            if (!style.HasFlag(WindowStyles.WS_VISIBLE))
            {
                return false;
            }
            if (exStyle.HasFlag(WindowExStyles.WS_EX_APPWINDOW))
            {
                return true;
            }
            return ownerHandle == IntPtr.Zero && !exStyle.HasFlag(WindowExStyles.WS_EX_TOOLWINDOW);
        }

        public static bool IsWindowOnScreen(IntPtr hWnd)
        {
            Rectangle bounds = GetBounds(hWnd);
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.IntersectsWith(bounds))
                {
                    return true;
                }
            }
            return false;
        }

        public static long SendMessageTimeout(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags flags, int timeout)
        {
            IntPtr result;
            return SendMessageTimeoutNative(hWnd, (uint)msg, wParam, lParam, flags, (uint)timeout, out result).ToInt64();
        }

        public static void SetWindowToTopMost(IntPtr hWnd)
        {
            SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        public static void SetWindowToNoTopMost(IntPtr hWnd)
        {
            SetWindowPos(hWnd, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        public static void SetWindowToTop(IntPtr hWnd)
        {
            SetWindowPos(hWnd, HWND_TOP, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        public static void SetWindowToBottom(IntPtr hWnd)
        {
            SetWindowPos(hWnd, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        public static void SetWindowPosition(IntPtr hWnd, int x, int y)
        {
            SetWindowPos(hWnd, IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
        }

        public static void SetWindowPositionAndSize(IntPtr hWnd, Rectangle bounds)
        {
            SetWindowPos(hWnd, IntPtr.Zero, bounds.X, bounds.Y, bounds.Width, bounds.Height, SWP_NOZORDER | SWP_NOACTIVATE);
        }

        public static void ShowWindowNoActivate(IntPtr hWnd)
        {
            ShowWindow(hWnd, ShowWindowCommand.SW_SHOWNOACTIVATE);
        }

        /// <summary>
        /// Restores a minimized window, then brings it to the foreground and to the top of the
        /// z-order.
        /// </summary>
        public static void BringFormToTop(IntPtr hWnd)
        {
            if (User32.IsIconic(hWnd))
            {
                ShowWindow(hWnd, ShowWindowCommand.SW_RESTORE);
            }
            User32.SetForegroundWindow(hWnd);
            BringWindowToTop(hWnd);
        }

        /// <summary>
        /// Asks the window to close (WM_CLOSE), as its close button does.
        /// </summary>
        public static void CloseWindow(IntPtr hWnd)
        {
            PostMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        public static void ForceRepaint(IntPtr hWnd)
        {
            RedrawWindow(hWnd, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_ERASE | RDW_FRAME | RDW_ALLCHILDREN | RDW_UPDATENOW);
        }

        /// <summary>
        /// Shows the window's system menu at the given screen point and carries out the chosen
        /// command.
        /// </summary>
        public static void ShowSystemMenu(IntPtr hWnd, Point location)
        {
            IntPtr menu = GetSystemMenu(hWnd, false);
            if (menu == IntPtr.Zero)
            {
                return;
            }
            int command = TrackPopupMenuEx(menu, TPM_RETURNCMD, location.X, location.Y, hWnd, IntPtr.Zero);
            if (command != 0)
            {
                PostMessage(hWnd, WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
            }
        }

        /// <summary>
        /// Renders the window (or only its client area) into a bitmap of its size and puts that
        /// on the clipboard. Must run on an STA thread.
        /// </summary>
        public static void CaptureBitmap(IntPtr hWnd, bool clientAreaOnly)
        {
            using (Bitmap bitmap = GetBitmap(hWnd, clientAreaOnly))
            {
                // SetImage copies the bitmap into the clipboard, so it can be disposed here.
                if (bitmap != null)
                {
                    Clipboard.SetImage(bitmap);
                }
            }
        }

        /// <summary>
        /// Draws the window into a bitmap of its size; a window without area gives null.
        /// </summary>
        public static Bitmap GetBitmap(IntPtr hWnd, bool clientAreaOnly)
        {
            Rectangle bounds = GetBounds(hWnd);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return null;
            }
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                IntPtr hdc = graphics.GetHdc();
                try
                {
                    PrintWindow(hWnd, hdc, clientAreaOnly ? PW_CLIENTONLY : 0);
                }
                finally
                {
                    graphics.ReleaseHdc(hdc);
                }
            }
            return bitmap;
        }
    }
}
