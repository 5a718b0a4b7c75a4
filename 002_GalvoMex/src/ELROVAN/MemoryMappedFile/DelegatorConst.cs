namespace ELROVAN.MemoryMappedFile
{
    public static class DelegatorConst
    {
        /// <summary>
        /// Current user key under which the listener windows of the delegation are registered
        /// </summary>
        public const string mainRegistryPath = @"Software\ELROVAN\Delegator";

        /// <summary>
        /// Value name of a session's listener window, followed by the session id
        /// </summary>
        public const string SessionPath = @"Session";

        /// <summary>
        /// Stands in for a backslash in a registry key name
        /// </summary>
        public const string Slash = @"/";
    }
}
