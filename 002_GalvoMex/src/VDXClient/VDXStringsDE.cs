namespace VDXClient
{
    public static class VDXStringsDE
    {
        /// <summary>
        /// HKCU key of the BlockLogoff value that the subscriber timer sets while a password
        /// validation runs.
        /// </summary>
        public const string EngineFileName_VDX_DesktopExtensions = @"SOFTWARE\ELROVAN\VDX";
    }
}
