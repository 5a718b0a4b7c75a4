namespace VDXClient
{
    /// <summary>
    /// Trace texts of the engine's shutdown. The _TraceWarning, _TW and _TD texts without a
    /// placeholder are followed by a value or an exception; the others are format strings.
    /// </summary>
    public static class EventStrings
    {
        public const string VDXPerformCleanupException_TraceWarning = "PerformCleanup - exception: ";
        public const string PerformCleanupWindowManagerInvokeException_TraceWarning = "PerformCleanup - exception while unhooking the window manager events: ";
        public const string VDXRemoveConfigLogFilesException_TraceWarning = "PerformCleanup - exception while removing the configuration log files: ";
        public const string VDXRestoreClientWorkingAreasException_TraceWarning = "PerformCleanup - exception while restoring the client work areas: ";
        public const string SetWindowRgnException_TW = "PerformCleanup - exception while removing the region of the master main window: ";
        public const string PasswordValidationException = "PerformCleanup - exception while ending the password validation: {0}";
        public const string WindowCount_TD = "CloseAllClientWindows - windows: ";
        public const string SessionEnds_TD = ", session ends: ";
        public const string CloseAllClientWindowsHandleValue_TD = "CloseAllClientWindows - window {0}";
        public const string CloseAllClientWindowsCloseWindow_TraceDebug = "CloseAllClientWindows - closing window {0}";
        public const string CloseAllClientWindowsHandleBad_TraceDebug = "CloseAllClientWindows - window {0} is no longer a window";
    }
}
