/*
 * Uninstall deletes the RDP client add-in key under HKEY_CURRENT_USER, named after the VDX add-in,
 * and discards any error.
 */
using Microsoft.Win32;
using GalvoMex;
using ELROVAN.RemoteExtension.Common;

namespace BelreTro
{
    internal class RDPInstallHelper
    {
        static string RDP_ADDIN_BASEKEY = @"SOFTWARE\Microsoft\Terminal Server Client\Default\AddIns\";
        static string VDX_PLUGIN_BASEKEY = @"SOFTWARE\ELROVAN\ELROVAN_RDP_VDX_PLUGIN";
        static string _vdxDriverName = VdxInstallHelper.VDX_ADDIN_NAME;
        /// <summary>
        /// Static initializers run in declaration order. If this line moved above the fields it
        /// reads, those null parts would concatenate as empty strings.
        /// </summary>
        static string _pluginRegistryPath = RDP_ADDIN_BASEKEY + @"\" + _vdxDriverName;

        /// <summary>
        /// Uninstall RDP from registry and file system
        /// </summary>
        public static void Uninstall()
        {
            try
            {
                // Any exception from the delete is discarded, so Uninstall never reports failure.
                RegistryOperations.DeleteKey(RegistryHive.CurrentUser, _pluginRegistryPath);
            }
            catch
            { }
        }
    }
}
