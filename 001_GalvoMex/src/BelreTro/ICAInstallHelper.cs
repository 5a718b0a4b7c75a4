/*
 * Registers a virtual driver with the Citrix ICA client through the 32-bit view of the local
 * machine registry. Install writes the driver's own key under the ICA 3.0 modules key, then has
 * AddCitrixDriverInRegistry add the driver to the comma-separated VirtualDriverEx list, which the
 * read, write and remove helpers treat as a list of trimmed names. Nothing is written unless a
 * Citrix key already exists.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System;
using Path = System.IO.Path;

namespace BelreTro {
    internal partial class ICAInstallHelper {

        private const string VDX_ICAPLUGIN_DLLNAME = "VDXICAPlugin.dll";
        private const string ICA_MODULES_KEYNAME = @"SOFTWARE\Citrix\ICA Client\Engine\Configuration\Advanced\Modules";
        private const string ICA_3_0_KEYNAME = ICA_MODULES_KEYNAME + @"\ICA 3.0";
        private const string ICA_DRIVER_VALUENAME = "VirtualDriverEx";
        /// <summary>
        /// This is evaluated on each access, so every check reads the registry again.
        /// </summary>
        private static bool _citrixPresent => GalvoMex.RegistryOperations.KeyExists(RegistryHive.LocalMachine, RegistryView.Registry32, @"SOFTWARE\Citrix");

        public static void Install(string vdxDriverName) {
            // This is a key path, not a value name: for "VDXDrv" it ends in "\ICA 3.0\VDXDrv".
            var valueName = ICA_3_0_KEYNAME + @"\" + vdxDriverName;
            try {
                if(_citrixPresent) {
                    GalvoMex.RegistryOperations.SetString(RegistryHive.LocalMachine, RegistryView.Registry32, valueName, "DriverName", VDX_ICAPLUGIN_DLLNAME, false);
                    GalvoMex.RegistryOperations.SetString(RegistryHive.LocalMachine, RegistryView.Registry32, valueName, "DriverNameWin32", VDX_ICAPLUGIN_DLLNAME, false);
                    GalvoMex.RegistryOperations.SetString(RegistryHive.LocalMachine, RegistryView.Registry32, valueName, "DisplayName", @"VDXMicrosoft \ TestVDXICAPlugin", false);

                    AddCitrixDriverInRegistry(vdxDriverName);
                }
            } catch {
                // Any failure is only traced and then swallowed, so callers get no sign that
                // registration failed.
                GalvoMex.Tracer.TraceCritical(@"Failed to write ICA keys in the Registry.");
            }
        }

        private static List<string> GetCitrixDriversFromRegistry() {
            var drivers = GalvoMex.RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry32, ICA_MODULES_KEYNAME, ICA_DRIVER_VALUENAME, string.Empty);
            // For " Thinwire3.0, , VDX " the result is ["Thinwire3.0", "VDX"]; a missing or empty
            // value gives an empty list.
            return !string.IsNullOrEmpty(drivers) ? new List<string>(drivers.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(d => d.Trim()).Where(d => d.Length > 0)) : new List<string>();
        }

        private static void WriteCitrixDriversToRegistry(List<string> drivers) {
            // Entries are written back joined by comma and space; reading trims them.
            var value = string.Join(@", ", drivers.ToArray());
            GalvoMex.RegistryOperations.SetString(RegistryHive.LocalMachine, RegistryView.Registry32, ICA_MODULES_KEYNAME, ICA_DRIVER_VALUENAME, value, false);
        }

        private static void RemoveCitrixDriverFromRegistry(string vdxDriverName) {
            var drivers = GetCitrixDriversFromRegistry();
            // The whole list is written back even if no entry matched.
            drivers.RemoveAll(d => GalvoMex.StringLike.Like(d, vdxDriverName));
            WriteCitrixDriversToRegistry(drivers);
        }
    }
}
