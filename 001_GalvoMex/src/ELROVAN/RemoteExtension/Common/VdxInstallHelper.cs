namespace ELROVAN.RemoteExtension.Common
{
    public static class VdxInstallHelper
    {
        /// <summary>
        /// The name the client's add-in is registered under with the remote-desktop clients.
        /// </summary>
        public const string VDX_ADDIN_NAME = "VDX";
    }
}
