namespace ELROVAN.OperatingSystem.Utils
{
    /// <summary>
    /// Trace category names of the ELROVAN plugins.
    /// </summary>
    public static class PluginIds
    {
        public const string OPERATING_SYSTEM = "OperatingSystem";
    }
}
