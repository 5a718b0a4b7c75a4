using System;
using System.Collections.Generic;
using GalvoMex;
using ELROVAN.OperatingSystem.FileSystem;
using SELLEVEL.Configuration;
using TorneLix.Messages;

namespace VDXClient
{
    internal static class DesktopItemEnumerator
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
                List<ConfigurationDesktopShortcut> full = CollectDesktop(engine._ignoredApplications);

                if (full == null)
                {
                    return;
                }

                // to prevent opening a very large number of connections we will limit the number of information we send
                for (int i = 0; i < full.Count && !ShouldStop; i += CHUNKSIZE)
                {
                    int chunkSize = full.Count - i < CHUNKSIZE ? full.Count - i : CHUNKSIZE;

                    ConfigurationDesktopShortcuts configuration = new ConfigurationDesktopShortcuts(full.GetRange(i, chunkSize));

                    DesktopShortcutsMessage msg = new DesktopShortcutsMessage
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
                    engine.EnumeratedClientDesktop = true;
            }
        }

        public static List<ConfigurationDesktopShortcut> CollectDesktop(List<string> ignoredApplications)
        {
            List<ConfigurationDesktopShortcut> final = new List<ConfigurationDesktopShortcut>();
            foreach (FileSystemShortcut shortcut in DesktopManager.Collect(ignoredApplications))
            {
                ConfigurationDesktopShortcut c = ConfigurationDesktopShortcut.FromFileSystem(shortcut);
                c.Location = MakeRelative(shortcut);
                final.Add(c);
            }

            return final;
        }

        /// <summary>
        /// Returns the location of the shortcut relative to the Desktop folder
        /// of the current user, or of all users for shared shortcuts
        /// </summary>
        /// <param name="original">The shortcut found on the desktop</param>
        /// <returns>The relative location</returns>
        private static string MakeRelative(FileSystemShortcut original)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            bool allUsers = original.IsAllUsers;
            if (allUsers)
            {
                root = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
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
