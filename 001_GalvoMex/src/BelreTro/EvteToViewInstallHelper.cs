/*
 * Adds plugin DLL paths to a comma-separated registry value under the client key, in both the
 * 32-bit and 64-bit registry views, and removes them again on uninstall. It also writes or removes
 * a reconnect command entry under the agent key. Install and Uninstall both run the 32-bit step,
 * then the 64-bit step, then the agent step. Each step acts only when executableName equals the
 * running assembly's location, the relevant key exists, and the InstalledDirectory value gives a
 * path. The per-view steps catch and trace their own exceptions, but the agent step is not wrapped
 * in a try.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

using GalvoMex;

using BelreTro;

namespace BelreTro
{
    class EvteToViewInstallHelper
    {
        #region constants

        /// <summary>
        /// Probed separately in the Registry32 and Registry64 views. It holds both the
        /// VirtualChannelDLLs list and the AlwaysOnTop value.
        /// </summary>
        private const string EVTETO_CLIENT_KEYNAME = @"SOFTWARE\EvteTo, Inc.\EvteTo VDM\Client";
        private const string EVTETO_VCDLL_VALUENAME = "VirtualChannelDLLs";
        private const string EVTETO_ALWAYSONTOP_VALUENAME = "AlwaysOnTop";
        private const string EVTETO_AGENT_KEYNAME = @"SOFTWARE\EvteTo, Inc.\EvteTo VDM\Agent";
        private const string EVTETO_COMMANDS_TO_RUN_ON_RECONNECT = @"SOFTWARE\EvteTo, Inc.\EvteTo VDM\Agent\Configuration\CommandsToRunOnReconnect";

        #endregion

        #region members

        /// <summary>
        /// Each access queries the registry again; nothing is cached, so the result reflects the
        /// registry at the moment of the read.
        /// </summary>
        private static bool _EvteToClient32Present
        {
            get
            {
                return RegistryOperations.KeyExists(RegistryHive.LocalMachine, RegistryView.Registry32, EVTETO_CLIENT_KEYNAME);

            }
        }
        private static bool _EvteToClient64Present
        {
            get
            {
                return RegistryOperations.KeyExists(RegistryHive.LocalMachine, RegistryView.Registry64, EVTETO_CLIENT_KEYNAME);

            }
        }
        /// <summary>
        /// Uses RegistryView.Default, which follows the bitness of the running process, unlike the
        /// client checks that name a view explicitly.
        /// </summary>
        private static bool _EvteToAgentPresent
        {
            get
            {
                return RegistryOperations.KeyExists(RegistryHive.LocalMachine, RegistryView.Default, EVTETO_AGENT_KEYNAME);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Install32 and Install64 each swallow their own exceptions, so a failure in one view does
        /// not stop the other. An exception from the reconnect write reaches the caller.
        /// </summary>
        public static void Install(string executableName)
        {
            Install32(executableName);

            Install64(executableName);

            //
            // write to commands to run on reconnect for host clean up
            //
            if (_EvteToAgentPresent && executableName.Equals(Assembly.GetExecutingAssembly().Location))
                WriteEvteToViewReconnectToRegistery();
        }

        private static void Install64(string executableName)
        {
            try
            {
                // Empty when InstalledDirectory is missing or empty, which turns this whole step
                // into a no-op.
                var dllPath = GetInstalledVDX_x64_Dll();
                if (_EvteToClient64Present && !String.IsNullOrEmpty(dllPath))
                {
                    // String.Equals is ordinal and case-sensitive, so a path that differs only in
                    // letter case from the assembly location skips registration.
                    if (executableName.Equals(Assembly.GetExecutingAssembly().Location))
                        AddEvteToViewPluginInRegistry(dllPath, RegistryView.Registry64);
                }
            }
            catch
            {
                Tracer.TraceCritical("Unable to install ELRETEC x64 plugin");
            }
        }

        private static void Install32(string executableName)
        {
            try
            {
                var dllPath = GetInstalledVDX_x86_Dll();
                // This checks the same key as _EvteToClient32Present, just read inline.
                if (RegistryOperations.KeyExists(RegistryHive.LocalMachine, RegistryView.Registry32, EVTETO_CLIENT_KEYNAME) && !String.IsNullOrEmpty(dllPath))
                {
                    if (executableName.Equals(Assembly.GetExecutingAssembly().Location))
                    {
                        // Only the 32-bit view gets AlwaysOnTop, written as "False"
                        // (bool.ToString), and it is written before the plugin list is updated.
                        RegistryOperations.SetString(
                            RegistryHive.LocalMachine,
                            RegistryView.Registry32,
                            EVTETO_CLIENT_KEYNAME,
                            EVTETO_ALWAYSONTOP_VALUENAME,
                            false.ToString(),
                            false);
                        AddEvteToViewPluginInRegistry(dllPath, RegistryView.Registry32);
                    }
                }
            }
            catch
            {
                Tracer.TraceCritical("Unable to install ELRETEC x86 plugin");
            }
        }

        /// <summary>
        /// Mirrors Install in the same order, with the same executable-path and key-presence guards
        /// for each step.
        /// </summary>
        public static void Uninstall(string executableName)
        {
            Uninstall32(executableName);

            Uninstall64(executableName);

            if (_EvteToAgentPresent && executableName.Equals(Assembly.GetExecutingAssembly().Location))
                RemoveEvteToViewReconnectToRegistery();

        }
        private static void Uninstall64(string executableName)
        {
            try
            {
                // Uses the same path lookup as Install64, so the string removed is the same one
                // that was added.
                var dllPath = GetInstalledVDX_x64_Dll();
                if (_EvteToClient64Present && !String.IsNullOrEmpty(dllPath))
                {
                    if (executableName.Equals(Assembly.GetExecutingAssembly().Location))
                    {
                        RemoveEvteToViewPluginFromRegistry(dllPath, RegistryView.Registry64);
                    }
                }
            }
            catch
            {
                Tracer.TraceCritical("Unable to install ELRETEC x64 plugin");
            }
        }
        private static void Uninstall32(string executableName)
        {
            try
            {
                var dllPath = GetInstalledVDX_x86_Dll();
                if (_EvteToClient32Present && !String.IsNullOrEmpty(dllPath))
                {
                    if (executableName.Equals(Assembly.GetExecutingAssembly().Location))
                    {
                        RemoveEvteToViewPluginFromRegistry(dllPath, RegistryView.Registry32);
                    }
                }
            }
            catch
            {
                Tracer.TraceCritical("Unable to install ELRETEC x86 plugin");
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Mutable static field; the three path getters below all read InstalledDirectory from this
        /// key.
        /// </summary>
        private static string VDX_PLUGIN_BASEKEY = @"SOFTWARE\BRALAZA\BelreTro";

        private static string GetInstalledVDX_x64_Dll()
        {
            // For example, InstalledDirectory "C:\App" gives "C:\App\DorveLio_x64.dll"; a missing
            // value gives "".
            var installedDir = RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry64, VDX_PLUGIN_BASEKEY, "InstalledDirectory", string.Empty);
            var dllPath = "";
            if (installedDir != string.Empty)
                dllPath = Path.Combine(installedDir, "DorveLio_x64.dll");
            return dllPath;
        }

        private static string GetInstalledVDX_x86_Dll()
        {
            // Reads InstalledDirectory from the 64-bit view, the same value as the x64 getter, so
            // both DLL paths share one directory.
            var installedDir = RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry64, VDX_PLUGIN_BASEKEY, "InstalledDirectory", string.Empty);
            var dllPath = "";
            if (installedDir != string.Empty)
                dllPath = Path.Combine(installedDir, "DorveLio_x86.dll");
            return dllPath;
        }

        private static string GetInstalledVDXEngine()
        {
            // Supplies the command written into the reconnect key; an empty result means nothing
            // is written there.
            var installedDir = RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry64, VDX_PLUGIN_BASEKEY, "InstalledDirectory", string.Empty);
            var dllPath = "";
            if (installedDir != string.Empty)
                dllPath = Path.Combine(installedDir, "ELRETECEngine.exe");
            return dllPath;
        }
        /// <summary>
        /// Appends only when no existing entry matches dllPath under StringLike.Like; otherwise the
        /// registry is left untouched. For example, "a.dll,b.dll" plus "c.dll" becomes
        /// "a.dll,b.dll,c.dll".
        /// </summary>
        private static void AddEvteToViewPluginInRegistry(string dllPath, RegistryView registryView)
        {
            var plugins = GetEvteToViewPluginsFromRegistry(registryView);
            if(! plugins.Exists(d => StringLike.Like(d, dllPath)))
            {
                plugins.Add(dllPath);
                WriteEvteToViewPluginsToRegistry(plugins, registryView);
            }
        }

        /// <summary>
        /// get the plugins in the registry
        /// </summary>
        private static List<string> GetEvteToViewPluginsFromRegistry(RegistryView registryView)
        {
            // Defaults to an empty string when the value is absent, which yields an empty list
            // below.
            var regVal = RegistryOperations.GetString(RegistryHive.LocalMachine, registryView, EVTETO_CLIENT_KEYNAME, EVTETO_VCDLL_VALUENAME, String.Empty);
            if (!String.IsNullOrEmpty(regVal))
                return new List<string>(regVal.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            return new List<string>();
        }

        /// <summary>
        /// Save the plugin list to the registry
        /// </summary>
        /// <param name="drivers">list of plugins</param>
        private static void WriteEvteToViewPluginsToRegistry(List<string> drivers, RegistryView registryView)
        {
            // Joins with a bare comma. Because every write follows a read through the splitter,
            // empty entries are dropped on each rewrite.
            string plugins = String.Join(",", drivers.ToArray());
            RegistryOperations.SetString(
                RegistryHive.LocalMachine,
                registryView,
                EVTETO_CLIENT_KEYNAME,
                EVTETO_VCDLL_VALUENAME,
                plugins,
                false
                );
        }

        /// <summary>
        /// remove the plugin from the registry entry
        /// </summary>
        /// <param name="vdxDriverName">driver to remove</param>
        private static void RemoveEvteToViewPluginFromRegistry(string vdxDriverName, RegistryView registryView)
        {
            // RemoveAll drops every matching entry, including duplicates. The list is rewritten
            // even when nothing matched, and removing the last entry passes an empty string to
            // SetString instead of deleting the value.
            var plugins = GetEvteToViewPluginsFromRegistry(registryView);
            plugins.RemoveAll(d => StringLike.Like(d, vdxDriverName));
            WriteEvteToViewPluginsToRegistry(plugins, registryView);
        }

        /// <summary>
        /// write to commands to run on reconnect for host clean up
        /// </summary>
        private static void WriteEvteToViewReconnectToRegistery()
        {
            // The key is created first so that the write below has a target.
            if (!RegistryOperations.KeyExists(RegistryHive.LocalMachine, RegistryView.Default, EVTETO_COMMANDS_TO_RUN_ON_RECONNECT))
                RegistryOperations.CreateKey(RegistryHive.LocalMachine, RegistryView.Default, EVTETO_COMMANDS_TO_RUN_ON_RECONNECT, false);
            // The entry is written whenever the engine path is known.
            if (!String.IsNullOrEmpty(GetInstalledVDXEngine()))
            {
                // The new value is the engine path alone.
                RegistryOperations.SetString(RegistryHive.LocalMachine, RegistryView.Default, EVTETO_COMMANDS_TO_RUN_ON_RECONNECT, "ELRETECHelper", GetInstalledVDXEngine(), false);
            }
        }

        /// <summary>
        /// remove from commands to run on reconnect for host clean up
        /// </summary>
        private static void RemoveEvteToViewReconnectToRegistery()
        {
            // Only the "ELRETECHelper" value is removed, so other commands stored in the same key
            // survive.
            RegistryOperations.DeleteValue(RegistryHive.LocalMachine, RegistryView.Default, EVTETO_COMMANDS_TO_RUN_ON_RECONNECT, "ELRETECHelper");
            // The key itself is deleted only once it holds no values at all.
            if (RegistryOperations.GetValueNames(RegistryHive.LocalMachine, RegistryView.Default, EVTETO_COMMANDS_TO_RUN_ON_RECONNECT).Count == 0)
            {
                RegistryOperations.DeleteKey(RegistryHive.LocalMachine, RegistryView.Default, EVTETO_COMMANDS_TO_RUN_ON_RECONNECT);
            }
        }

        #endregion
    }
}
