using ELROVAN.WindowManagement;

namespace Core2
{
    public static class WindowClassNames
    {
        /// <summary>
        /// Window class of the Windows taskbar.
        /// </summary>
        public const string TASK_BAR = Win32ProcInterop.APPBAR;
    }
}
