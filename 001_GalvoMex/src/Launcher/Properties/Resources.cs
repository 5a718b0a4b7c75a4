namespace ElrovanWindow.Trace.Properties
{
    internal static class Resources
    {
        internal const string BelreTro_Win32Process = "The window registered for the launch request belongs to no running process.";
        internal const string BelreTro_Win32Error = "Registering the window message failed with Win32 error {0}.";
        internal const string VDX_UnregisteredMessage = "The window message for the launch request could not be registered.";
        internal const string VDX_SendMessageVistaDenied = "The launch request was not delivered: the target window refused the message.";
        internal const string VDX_LaunchFailed = "The launch request failed.";
        internal const string VDX_TranslateEnvironment = "%{0}%";
        internal const string Launcher_UnableToParseCommandLine = "Unable to parse the command line: ";
        internal const string Launcher_ExecutablePath = "Executable path: {0}";
        internal const string Launcher_Argument = "Argument: {0}";
        internal const string Launcher_WorkingDir = "Working directory: {0}";
    }
}
