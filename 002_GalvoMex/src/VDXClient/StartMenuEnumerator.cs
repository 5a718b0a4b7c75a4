using System;
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using GalvoMex;
using ELROVAN.MemoryMappedFile;
using Native;
using ELROVAN.OperatingSystem.FileSystem;
using SELLEVEL.Configuration;
using VDXClient;
using TorneLix.Messages;
using ELROVAN.WindowManagement;

namespace VDXClient
{
    internal static class StartMenuEnumerator
    {
        private const int CHUNKSIZE = 15;

        public static bool ShouldStop { get; set; }

        public static void Start(DesktopExtensionEngine engine)
        {
            System.Threading.Tasks.Task.Factory.StartNew(StartThreaded, engine);
        }

        private static void StartThreaded(object state)
        {
            DesktopExtensionEngine engine = state as DesktopExtensionEngine;

            if (engine == null)
            {
                return;
            }

            try
            {
                List<ConfigurationStartmenuShortcut> full = CollectStartMenu(engine._ignoredApplications);

                if (full == null)
                {
                    return;
                }
                
                // to prevent opening a very large number of connections we will limit the number of information we send
                for (int i = 0; i < full.Count && !ShouldStop; i += CHUNKSIZE)
                {
                    int chunkSize = full.Count - i < CHUNKSIZE ? full.Count - i : CHUNKSIZE;

                    ConfigurationStartmenuShortcuts configuration = new ConfigurationStartmenuShortcuts(full.GetRange(i, chunkSize));

                    StartMenuShortcutsMessage msg = new StartMenuShortcutsMessage
                    {
                        Shortcuts = configuration.Serialize()
                    };

                    engine.SendMessageToServer(msg);

                    System.Threading.Thread.SpinWait(10);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                if (!ShouldStop)
                    engine.EnumeratedClientStartMenu = true;
            }
        }

        public static List<ConfigurationStartmenuShortcut> CollectStartMenu(List<string> ignoredApplications)
        {
            List<ConfigurationStartmenuShortcut> final = new List<ConfigurationStartmenuShortcut>();
            foreach (FileSystemShortcut shortcut in StartMenuManager.Collect(ignoredApplications))
            {
                ConfigurationStartmenuShortcut c = ConfigurationStartmenuShortcut.FromFileSystem(shortcut);
                c.Location = MakeRelative(shortcut);
                final.Add(c);
            }

            return final;
        }

        /// <summary>
        /// Returns the location of the shortcut relative to the Programs folder
        /// of the current user, or of all users for shared shortcuts
        /// </summary>
        /// <param name="original">The shortcut found in the start menu</param>
        /// <returns>The relative location</returns>
        private static string MakeRelative(FileSystemShortcut original)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            bool allUsers = original.IsAllUsers;
            if (allUsers)
            {
                root = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
            }

            string result = original.Location.Replace(root, "");
            if (result.StartsWith("\\"))
            {
                return result.Substring(1);
            }
            else
            {
                return result;
            }
        }
    }
}
