using ELROVAN.OperatingSystem.Interop;
using GalvoMex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SystemTray.Shell
{
    /// <summary>
    /// Reads the icons of the local notification area, the toolbar in the taskbar's tray window,
    /// and hands them to a NotifyIconBar. The toolbar belongs to the shell's process, so its
    /// buttons are read through a buffer in that process, which is kept until UnInitSystemTray.
    /// </summary>
    public class SystemTray
    {
        #region Private Const
        private const uint TB_GETBUTTON = 0x0417;
        private const uint TB_BUTTONCOUNT = 0x0418;
        // PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE
        private const int PROCESS_VM_ACCESS = 0x0038;
        private const int MEM_COMMIT = 0x1000;
        private const int MEM_RELEASE = 0x8000;
        private const int PAGE_READWRITE = 0x04;
        #endregion

        #region Private Variables
        private IntPtr processHandle;
        private IntPtr remoteButton;
        #endregion

        #region Private Structs
        [StructLayout(LayoutKind.Sequential)]
        private struct TBBUTTON
        {
            public int iBitmap;
            public int idCommand;
            public byte fsState;
            public byte fsStyle;
            public byte bReserved0;
            public byte bReserved1;
            public IntPtr dwData;
            public IntPtr iString;
        }

        /// <summary>
        /// What the shell keeps for a notification icon; a toolbar button's dwData points to it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct TRAYDATA
        {
            public IntPtr hwnd;
            public uint uID;
            public uint uCallbackMessage;
            public uint Reserved0;
            public uint Reserved1;
            public IntPtr hIcon;
        }
        #endregion

        public SystemTray(NotifyIconBar notifyIconBar)
        {
            notifyIconBar.SetIcons(ReadIcons());
        }

        /// <summary>
        /// Releases the buffer in the shell's process and the handle to that process.
        /// </summary>
        public void UnInitSystemTray()
        {
            if (remoteButton != IntPtr.Zero)
            {
                Win32.VirtualFreeEx(processHandle, remoteButton, UIntPtr.Zero, MEM_RELEASE);
                remoteButton = IntPtr.Zero;
            }
            if (processHandle != IntPtr.Zero)
            {
                Win32.CloseHandle(processHandle);
                processHandle = IntPtr.Zero;
            }
        }

        private List<Icon> ReadIcons()
        {
            List<Icon> icons = new List<Icon>();
            try
            {
                IntPtr trayWindow = Win32.FindWindow("Shell_TrayWnd", null);
                if (trayWindow == IntPtr.Zero)
                {
                    Tracer.TraceInfo("No taskbar, so no notification area icons.");
                    return icons;
                }
                IntPtr toolbar = Win32.FindWindowEx(trayWindow, IntPtr.Zero, "TrayNotifyWnd", null);
                toolbar = Win32.FindWindowEx(toolbar, IntPtr.Zero, "SysPager", null);
                toolbar = Win32.FindWindowEx(toolbar, IntPtr.Zero, "ToolbarWindow32", null);
                if (toolbar == IntPtr.Zero)
                {
                    Tracer.TraceError("Could not find the notification area toolbar.");
                    return icons;
                }

                uint processId;
                Win32.GetWindowThreadProcessId(toolbar, out processId);
                processHandle = Win32.OpenProcess(PROCESS_VM_ACCESS, false, processId);
                if (processHandle == IntPtr.Zero)
                {
                    Tracer.TraceError("Could not open the shell process.");
                    return icons;
                }
                int buttonSize = Marshal.SizeOf(typeof(TBBUTTON));
                remoteButton = Win32.VirtualAllocEx(processHandle, IntPtr.Zero, (UIntPtr)buttonSize, MEM_COMMIT, PAGE_READWRITE);
                if (remoteButton == IntPtr.Zero)
                {
                    Tracer.TraceError("Could not get memory in the shell process.");
                    return icons;
                }

                int count = (int)Win32.SendMessage(toolbar, TB_BUTTONCOUNT, IntPtr.Zero, IntPtr.Zero);
                int trayDataSize = Marshal.SizeOf(typeof(TRAYDATA));
                IntPtr localBuffer = Marshal.AllocHGlobal(Math.Max(buttonSize, trayDataSize));
                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        // The toolbar writes the button into the buffer in its own process; its
                        // dwData is an address in that process too.
                        Win32.SendMessage(toolbar, TB_GETBUTTON, new IntPtr(i), remoteButton);
                        if (!Win32.ReadProcessMemory(processHandle, remoteButton, localBuffer, (UIntPtr)buttonSize, out _))
                            continue;
                        TBBUTTON button = (TBBUTTON)Marshal.PtrToStructure(localBuffer, typeof(TBBUTTON));
                        if (!Win32.ReadProcessMemory(processHandle, button.dwData, localBuffer, (UIntPtr)trayDataSize, out _))
                            continue;
                        TRAYDATA trayData = (TRAYDATA)Marshal.PtrToStructure(localBuffer, typeof(TRAYDATA));
                        // Icon handles are valid in every process.
                        if (trayData.hIcon != IntPtr.Zero)
                            icons.Add(Icon.FromHandle(trayData.hIcon));
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(localBuffer);
                }
                Tracer.TraceInfo(string.Format("Found {0} notification area icons", icons.Count));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return icons;
        }
    }
}
