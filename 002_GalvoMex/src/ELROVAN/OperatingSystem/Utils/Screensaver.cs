/*
 * Controls the Windows screensaver through user32. It can start the screensaver at once, switch it
 * on or off in the user settings, and report whether one is configured.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Utils
{
    public static class Screensaver
    {
        [DllImport("user32.dll")]
        static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage (IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool SystemParametersInfo(int uiAction, int uiParam, ref bool lpvParam, int uiflags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool SystemParametersInfo(int uiAction, int uiParam, ref int lpvParam, int uiflags);

        const int SC_SCREENSAVE = 0xF140;
        const int WM_SYSCOMMAND = 0x0112;

        const int SPI_SETSCREENSAVEACTIVE = 17;
        const int SPI_GETSCREENSAVERACTIVE = 16;
        const int SPIF_SENDWININICHANGE = 0x0002;
        const int SPIF_UPDATEINIFILE = 0x0001;

        public static void Activate()
        {
            IntPtr hWnd = GetDesktopWindow();
            // Sending WM_SYSCOMMAND with SC_SCREENSAVE to the desktop window asks Windows to start
            // the screensaver now.
            SendMessage(hWnd, WM_SYSCOMMAND, (IntPtr)SC_SCREENSAVE, IntPtr.Zero);
        }

        public static void EnableScreenSave(bool enable)
        {
            int tmp = 0;
            int active = 0;
            if (enable)
                active = 1;

            // The on/off flag travels in uiParam (1 for on, 0 for off). tmp only fills the pointer
            // argument, and SPIF_UPDATEINIFILE writes the change to the user profile.
            SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, active, ref tmp, SPIF_UPDATEINIFILE);
        }

        public static bool GetScreenSaveEnabled()
        {
            bool value = false;

            // True only if a SCRNSAVE.EXE value exists under the current user's Control
            // Panel\Desktop key, whatever that value contains.
            value = GalvoMex.RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, @"Control Panel\Desktop", "SCRNSAVE.EXE");

            return value;
        }
    }
}
