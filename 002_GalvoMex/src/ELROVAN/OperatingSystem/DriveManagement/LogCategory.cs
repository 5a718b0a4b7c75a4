namespace ELROVAN.Logging
{
    /// <summary>
    /// Names of the trace categories that ELROVAN classes register with Tracer.
    /// </summary>
    public static class LogCategory
    {
        public const string DriveManagement = "DriveManagement";
    }
}
