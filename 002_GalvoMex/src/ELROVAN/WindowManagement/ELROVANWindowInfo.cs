using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Native;

namespace ELROVAN.WindowManagement
{
    /// <summary>
    /// A snapshot of a top-level window: geometry, styles and relations, read by RefreshInfo.
    /// </summary>
    public class ELROVANWindowInfo
    {
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        protected ELROVANWindowInfo(IntPtr windowHandle)
        {
            Handle = windowHandle;
            ProcessName = Win32WindowHelper.GetProcessNameForWindow(windowHandle);
            RefreshInfo();
        }

        public static ELROVANWindowInfo CreateFromWindowHandle(IntPtr windowHandle)
        {
            return new ELROVANWindowInfo(windowHandle);
        }

        public IntPtr Handle { get; private set; }

        public Rectangle Bounds { get; private set; }

        /// <summary>
        /// The bounds the window returns to from minimized or maximized.
        /// </summary>
        public Rectangle RestoreBounds { get; private set; }

        public WindowStyles Style { get; private set; }

        public WindowExStyles ExStyle { get; private set; }

        public int BorderWidth { get; private set; }

        public int BorderHeight { get; private set; }

        public IntPtr ParentHandle { get; private set; }

        public IntPtr OwnerHandle { get; private set; }

        public IntPtr FirstParentlessOwnerHandle { get; private set; }

        public string Title { get; private set; }

        public string ProcessName { get; private set; }

        public Screen Screen { get; private set; }

        public bool IsMinimized
        {
            get { return Style.HasFlag(WindowStyles.WS_MINIMIZE); }
        }

        public bool IsMaximized
        {
            get { return Style.HasFlag(WindowStyles.WS_MAXIMIZE); }
        }

        /// <summary>
        /// Neither minimized nor maximized, yet covering its whole screen.
        /// </summary>
        public bool IsKiosk
        {
            get { return !IsMinimized && !IsMaximized && Screen != null && Bounds.Contains(Screen.Bounds); }
        }

        public bool IsWindowed
        {
            get { return !IsMinimized && !IsMaximized && !IsKiosk; }
        }

        public bool IsVisible
        {
            get { return Style.HasFlag(WindowStyles.WS_VISIBLE); }
        }

        public bool Enabled
        {
            get { return !Style.HasFlag(WindowStyles.WS_DISABLED); }
        }

        public bool ShowInTaskbar
        {
            get { return Win32WindowHelper.IsShownInTaskbar(Style, ExStyle, OwnerHandle); }
        }

        public void TitleRefresh()
        {
            Title = Win32WindowHelper.GetWindowText(Handle);
        }

        /// <summary>
        /// Reads the window's current state. For a window that no longer exists everything reads
        /// as zero, so it counts as invisible.
        /// </summary>
        public void RefreshInfo()
        {
            WINDOWINFO info = new WINDOWINFO(null);
            User32.GetWindowInfo(Handle, ref info);
            WINDOWPLACEMENT placement = WINDOWPLACEMENT.Default;
            GetWindowPlacement(Handle, ref placement);

            Bounds = Rectangle.FromLTRB(info.rcWindow.Left, info.rcWindow.Top, info.rcWindow.Right, info.rcWindow.Bottom);
            RestoreBounds = Rectangle.FromLTRB(placement.NormalPosition.Left, placement.NormalPosition.Top, placement.NormalPosition.Right, placement.NormalPosition.Bottom);
            Style = (WindowStyles)info.dwStyle;
            ExStyle = (WindowExStyles)info.dwExStyle;
            BorderWidth = (int)info.cxWindowBorders;
            BorderHeight = (int)info.cyWindowBorders;
            ParentHandle = Win32WindowHelper.GetParent(Handle);
            OwnerHandle = Win32WindowHelper.GetOwner(Handle);
            FirstParentlessOwnerHandle = Win32WindowHelper.GetFirstParentlessOwner(Handle);
            // A minimized window sits off-screen, so its screen is taken from where it restores to.
            Screen = Screen.FromRectangle(IsMinimized ? RestoreBounds : Bounds);
        }

        /// <summary>
        /// Refreshes the info and tells whether geometry, styles or relations differ from the
        /// previous snapshot.
        /// </summary>
        public bool IsChanged()
        {
            Rectangle bounds = Bounds;
            Rectangle restoreBounds = RestoreBounds;
            WindowStyles style = Style;
            WindowExStyles exStyle = ExStyle;
            IntPtr parent = ParentHandle;
            IntPtr owner = OwnerHandle;

            RefreshInfo();

            return bounds != Bounds
                || restoreBounds != RestoreBounds
                || style != Style
                || exStyle != ExStyle
                || parent != ParentHandle
                || owner != OwnerHandle;
        }
    }
}
