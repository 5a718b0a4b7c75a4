using SELLEVELFramework;
using SELLEVEL.General;
using SELLEVEL.Configuration;
using SELLEVELMessages.Actions;
using SELLEVELMessages.Commands;
using SELLEVELMessages.Discovery;
using SELLEVELInfo;
using DeviceID;
using SELLEVELMessages.Generic;
using SELLEVELMessages.Status;
using System.Management;
using SELLEVEL.General.Networking;
using SELLEVEL.Configuration.Discovery;
using SELLEVEL.General.WorkProcessHandlers;
using SELLEVELMessages.Compatibility;
using SELLEVEL.Configuration.Compatibility;
using SELLEVEL.General.NativeFileGrab;
using FileData = SELLEVELMessages.NativeMessages.FileGrab.NativeFileGrabResult.FileData;
using SELLEVELMessages.Support;
using System.Reflection.Emit;
using SELLEVEL.General.Discovery;
using SELLEVEL.General.GroupPolicy;
using System.DirectoryServices;
using System.ServiceProcess;
using SELLEVELMessages.Installer;
using System.Windows.Forms;
using DorveLio.Support;

namespace DorveLio
{
    /// <summary>
    /// This class is the SELLEVEL message handler for plugin messages
    /// </summary>
    public static class SELLEVELMsgHandler
    {
        #region Install Services


        /// <summary>
        /// Callback with no arguments used to signal an uninstall.
        /// </summary>
        public delegate void NotifyUninstall();

        /// <summary>
        /// Handler for service install messages; the body is empty, so the message is accepted and
        /// nothing is done.
        /// </summary>
        public static void HandleServiceInstallMsg(UnknownSELLEVELMessage message, Core core)
        {

        }

        /// <summary>
        /// Handler for service uninstall messages; like the install handler it has an empty body
        /// and leaves core unchanged.
        /// </summary>
        public static void HandleServiceUninstallMsg(UnknownSELLEVELMessage message, Core core)
        {

        }


        #endregion


    }
}
