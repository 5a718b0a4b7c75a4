using System;
using System.Runtime.InteropServices;
using ELROVAN.OperatingSystem.Interop;

namespace ELROVAN.OperatingSystem.Utils
{
    /// <summary>
    /// Shell and window-manager calls: the settings-changed broadcast and the taskbar
    /// application id of a window.
    /// </summary>
    public static class OSUtils
    {
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        private const uint WM_SETTINGCHANGE = 0x001A;
        private const uint SMTO_ABORTIFHUNG = 0x0002;
        private const uint SETTINGS_TIMEOUT = 1000;
        private const ushort VT_LPWSTR = 31;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, UIntPtr wParam, string lParam, uint fuFlags, uint uTimeout, out UIntPtr lpdwResult);

        [DllImport("shell32.dll")]
        private static extern int SHGetPropertyStoreForWindow(IntPtr hwnd, ref Guid iid, [Out, MarshalAs(UnmanagedType.Interface)] out IPropertyStore propertyStore);

        [DllImport("ole32.dll")]
        private static extern int PropVariantClear(ref PropVariant pvar);

        /// <summary>
        /// True on Windows NT 6.1 (Windows 7, Server 2008 R2) and later.
        /// </summary>
        public static bool IsWindows7orHigher
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1); }
        }

        /// <summary>
        /// True when the shell's taskbar window exists.
        /// </summary>
        public static bool IsWindowsTaskbarPresent
        {
            get { return Win32.FindWindow("Shell_TrayWnd", null) != IntPtr.Zero; }
        }

        /// <summary>
        /// Tells all top-level windows that the "windows" section of the settings changed, which
        /// is how running programs learn of a new default printer.
        /// </summary>
        public static void SettingsChangedNotice()
        {
            UIntPtr result;
            SendMessageTimeout(HWND_BROADCAST, WM_SETTINGCHANGE, UIntPtr.Zero, "windows", SMTO_ABORTIFHUNG, SETTINGS_TIMEOUT, out result);
        }

        /// <summary>
        /// Sets the AppUserModelID of a window, which decides the taskbar button it is grouped
        /// under.
        /// </summary>
        public static void SetWindowAppId(IntPtr hwnd, string appId)
        {
            Guid iid = typeof(IPropertyStore).GUID;
            IPropertyStore propertyStore;
            Marshal.ThrowExceptionForHR(SHGetPropertyStoreForWindow(hwnd, ref iid, out propertyStore));
            try
            {
                var key = new PropertyKey(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), 5);
                var value = new PropVariant { vt = VT_LPWSTR, pointerValue = Marshal.StringToCoTaskMemUni(appId) };
                try
                {
                    Marshal.ThrowExceptionForHR(propertyStore.SetValue(ref key, ref value));
                    Marshal.ThrowExceptionForHR(propertyStore.Commit());
                }
                finally
                {
                    PropVariantClear(ref value);
                }
            }
            finally
            {
                Marshal.ReleaseComObject(propertyStore);
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct PropertyKey
        {
            public Guid fmtid;
            public int pid;

            public PropertyKey(Guid fmtid, int pid)
            {
                this.fmtid = fmtid;
                this.pid = pid;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PropVariant
        {
            public ushort vt;
            public ushort wReserved1;
            public ushort wReserved2;
            public ushort wReserved3;
            public IntPtr pointerValue;
            public IntPtr padding;
        }

        [ComImport, Guid("886D8EEB-8CF2-4446-8D02-CDBA1DBDCF99"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPropertyStore
        {
            [PreserveSig]
            int GetCount(out uint cProps);

            [PreserveSig]
            int GetAt(uint iProp, out PropertyKey pkey);

            [PreserveSig]
            int GetValue(ref PropertyKey key, out PropVariant pv);

            [PreserveSig]
            int SetValue(ref PropertyKey key, ref PropVariant pv);

            [PreserveSig]
            int Commit();
        }
    }
}
