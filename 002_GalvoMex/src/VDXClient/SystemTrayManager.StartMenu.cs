using System;
using System.IO;
using ELROVAN.WindowManagement;
using GalvoMex;

namespace VDXClient
{
    public partial class SystemTrayManager
    {
        #region Methods

        /// <summary>
        /// Sends the VDX Start Menu the point -25000,-25000, which lies outside every work area, so
        /// that it hides itself.
        /// </summary>
        public static void HideSystemTray(int vdx_wm_startmenu)
        {
            IntPtr hWnd = GetStartMenuHwnd();
            if (!hWnd.Equals(IntPtr.Zero))
            {
                Tracer.TraceInfo("Hide the VDX Start Menu");
                if (Win32WindowHelper.SendMessageTimeout(hWnd, vdx_wm_startmenu, new IntPtr(-25000), new IntPtr(-25000), Win32WindowHelper.SendMessageTimeoutFlags.AbortIfHung, 4000) == 0)
                {
                    Tracer.TraceError("Error sending message to hide the VDX Start Menu");
                }
            }
        }

        /// <summary>
        /// Writes the VDX Start Menu configuration of this starter (its ID and the master main
        /// window) to a temporary file named after the starter ID, which the Start Menu is given
        /// on its command line. Returns the file's path, or null when it could not be written.
        /// </summary>
        private static string SaveVdxStartMenuConfiguration(Guid starterID, IntPtr masterMainWindowHandle)
        {
            string temporaryConfigFile = null;
            lock (oneAtATime)
            {
                try
                {
                    temporaryConfigFile = Path.Combine(Path.GetTempPath(), string.Format("{0}_VDXStartMenuConfig.txt", starterID));
                    File.WriteAllLines(temporaryConfigFile, new[]
                    {
                        string.Format("StarterID={0}", starterID),
                        string.Format("MasterMainWindowHandle={0}", masterMainWindowHandle.ToInt64())
                    });
                }
                catch (Exception ex)
                {
                    Tracer.TraceError(string.Format("SystemTrayManager::SaveVdxStartMenuConfiguration() : {0}", ex.Message));
                    ExceptionHandler.HandleException(ex);
                    temporaryConfigFile = null;
                }
            }
            return temporaryConfigFile;
        }

        #endregion
    }
}
