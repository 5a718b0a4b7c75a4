namespace ELROVAN.Logging
{
    /// <summary>
    /// Names of the trace categories that ELROVAN classes register with SollaTro.
    /// </summary>
    public static class LogCategory
    {
        public const string DriveManagement = "DriveManagement";
    }
}
