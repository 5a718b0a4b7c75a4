using System;

namespace Native
{
    public static class Constants
    {
        /// <summary>
        /// WM_SYSCOMMAND command that restores a minimized or maximized window.
        /// </summary>
        public const int SC_RESTORE = 0xF120;

        /// <summary>
        /// WM_SYSCOMMAND command that maximizes a window.
        /// </summary>
        public const int SC_MAXIMIZE = 0xF030;

        public static readonly IntPtr HWND_TOP = IntPtr.Zero;
    }
}
