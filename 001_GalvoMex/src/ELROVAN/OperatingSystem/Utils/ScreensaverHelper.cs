/*
 * Static wrappers over user32 and the registry that start, enable, query and configure the Windows
 * screen saver. Activate sends a screen-saver system command to the desktop window. The setters
 * call SystemParametersInfo with the new setting in uiParam and a dummy integer as the pointer
 * argument. SetScreenSaverActive and IsScreenSaverSecure both persist and broadcast their change
 * through saveOptions and trace a warning on failure. IsScreenSaveEnabled reads the saved registry
 * value, while IsScreenSaverActive asks SystemParametersInfo for the current state.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ELROVAN.OperatingSystem.Utils
{
    public static class ScreensaverHelper
    {
        private const Int32 SC_SCREENSAVE = 0xF140;
        private const Int32 WM_SYSCOMMAND = 0x0112;
        private const Int32 SPIF_SENDWININICHANGE = 0x2;
        private const Int32 SPIF_UPDATEINIFILE = 0x1;
        private const Int32 SPI_GETSCREENSAVEACTIVE = 16;
        private const Int32 SPI_SETSCREENSAVEACTIVE = 17;
        private const Int32 SPI_GETSCREENSAVETIMEOUT = 14;
        private const Int32 SPI_SETSCREENSAVETIMEOUT = 15;
        private const Int32 SPI_GETSCREENSAVERRUNNING = 114;
        private const Int32 SPI_GETSCREENSAVESECURE = 118;
        private const Int32 SPI_SETSCREENSAVESECURE = 119;
        private const UInt32 DESKTOP_WRITEOBJECTS = 128;
        private const UInt32 DESKTOP_READOBJECTS = 1;
        /// <summary>
        /// Writes the change to the user profile and broadcasts it, so other running programs learn
        /// of the new setting.
        /// </summary>
        private const int saveOptions = SPIF_SENDWININICHANGE | SPIF_UPDATEINIFILE;

        [DllImport("user32")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("user32")]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SystemParametersInfo(Int32 uiAction, Int32 uiParam, ref bool lpvParam, Int32 uiflags);

        [DllImport("user32", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SystemParametersInfo(Int32 uiAction, Int32 uiParam, ref Int32 lpvParam, Int32 uiflags);

        [DllImport("user32", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr OpenDesktop(String hDesktop, Int32 Flags, Boolean Inherit, UInt32 DesiredAccess);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern Boolean CloseDesktop(IntPtr hDesktop);

        public static void Activate()
        {
            // SC_SCREENSAVE, sent as a WM_SYSCOMMAND to the desktop window, starts the configured
            // screen saver at once.
            SendMessage(GetDesktopWindow(), WM_SYSCOMMAND, new IntPtr(SC_SCREENSAVE), IntPtr.Zero);
        }

        public static void EnableScreenSave(bool enable)
        {
            // The dummy is needed only to satisfy the ref signature; for SPI_SETSCREENSAVEACTIVE
            // the new state travels in uiParam.
            Int32 iTimeOut = 0;
            // The flag value 1 only updates the user profile and sends no broadcast. The call's
            // result is dropped, so a failure goes unseen by the caller.
            bool bResult = SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, enable ? 1 : 0, ref iTimeOut, 1);
        }

        /// <summary>
        /// Reads the persisted setting from the registry, not the state reported by
        /// SystemParametersInfo.
        /// </summary>
        public static bool IsScreenSaveEnabled
        {
            get
            {
                bool bResult = false;
                // Reads the ScreenSaveActive value; a missing value or a value of "0" reads as
                // disabled.
                bResult = Core.RegistryOperations.ValueExists(RegistryHive.CurrentUser, @"Control Panel\Desktop", "ScreenSaveActive")
                    && Convert.ToString(Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "ScreenSaveActive", null)).Trim() != "0";
                return (bResult);
            }
        }

        public static bool IsScreenSaverActive
        {
            get
            {
                bool active = false;
                // The call writes a BOOL into active. If it fails, active stays false, so a
                // failure reads the same as "disabled" apart from the traced warning.
                bool bResult = SystemParametersInfo(SPI_GETSCREENSAVEACTIVE, 0, ref active, 0);
                if (!bResult)
                {
                    Core.Tracer.TraceWarning("IsScreenSaveActive Failed to get screensaver state.");
                }
                return active;
            }
        }

        /// <summary>
        /// Activates/inactivates the screen saver
        /// </summary>
        /// <returns>works</returns>
        public static bool SetScreenSaverActive(bool active)
        {
            Int32 iTimeOut = 0;
            bool bResult = SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, active ? 1 : 0, ref iTimeOut, saveOptions);
            if (!bResult)
            {
                Core.Tracer.TraceWarning("SetScreenSaverActive Failed to set screensaver state.");
            }
            return (bResult);
        }

        /// <summary>
        /// Makes the screensaver either secure or not (no password).
        /// </summary>
        public static bool IsScreenSaverSecure
        {
            set
            {
                Int32 iTimeOut = 0;
                // The new secure state goes in uiParam, and a failure is only traced. This
                // property has no getter, so the state cannot be read back through it.
                bool bResult = SystemParametersInfo(SPI_SETSCREENSAVESECURE, (value == true) ? 1 : 0, ref iTimeOut, saveOptions);
                if (!bResult)
                {
                    Core.Tracer.TraceWarning(@"Error Returned From ScreenSaverHelper.IsScreenSaverSecure method");
                }
            }
        }
    }
}
