namespace VDXClient
{
    public static class VDXConstants
    {
        /// <summary>
        /// HKLM key that holds the DesktopManagerUnwantedProcs and DesktopManagerUnwantedClasses
        /// lists.
        /// </summary>
        public const string ServerPluginsRegPathProAgent = @"SOFTWARE\ELROVAN\VDX\ServerPlugins\ProAgent";
    }
}
