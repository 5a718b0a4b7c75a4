using GalvoMex;
using ELROVAN.IPCMessaging.Messages;

namespace Launcher
{
    /// <summary>
    /// Implementation of ApplicationLauncher class for handling URL mode command line arguments
    /// </summary>
    class ApplicationLauncherURLMode : ApplicationLauncher
    {

        /// <summary>
        /// URL mode never fills a request, so Launch never sends anything for it.
        /// </summary>
        protected override bool FillLaunchRequest(IPCLaunchRequestMessage plr)
        {
            return false;
        }
    }
}
