namespace ELROVAN.WindowManagement
{
    public static class Win32ProcInterop
    {
        /// <summary>
        /// Window class of the taskbar application bar.
        /// </summary>
        public const string APPBAR = "Shell_TrayWnd";
    }
}
