namespace VDXClient
{
    public static class RegistryHelper
    {
        /// <summary>
        /// DWORD value under HKCU\Software\Recover with the process id of the manager whose windows
        /// are not managed.
        /// </summary>
        public const string StopManagingWindowsReg = "StopManagingWindows";
    }
}
