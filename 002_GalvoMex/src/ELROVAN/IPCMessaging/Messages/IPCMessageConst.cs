namespace ELROVAN.IPCMessaging.Messages
{
    public static class IPCMessageConst
    {
        /// <summary>
        /// Name of the registered window message that announces a message in shared memory
        /// </summary>
        public const string ELROVAN_VDX_MESSAGEEXCHANGE = @"ELROVAN_VDX_MESSAGEEXCHANGE";

        /// <summary>
        /// Command line argument names, read as "/name:value"
        /// </summary>
        public const string NEWCOMMAND = @"NewCommand:";
        public const string CHARITEMREPLACED = @"CharItemReplaced:";
        public const string WORKINGDIR = @"WorkingDir:";
    }
}
