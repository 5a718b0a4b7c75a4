/*
 * Plain data holder describing a shortcut: its location and name, an icon given as a string or as
 * raw bytes, the target executable with arguments and working directory, and a resolved
 * executable. It has no behaviour beyond formatting itself for display.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ELROVAN.OperatingSystem.FileSystem
{
    public class FileSystemShortcut
    {
        //Properties
        private string _locationField = "";
        public bool IsAllUsers { get; set; }
        /// <summary>
        /// String properties share one pattern: backing fields start as empty strings, so an unset
        /// value reads as "" rather than null unless null is assigned.
        /// </summary>
        public string Location { get => _locationField; set => _locationField = value; }

        private string _shortcutNameField = "";
        public string ShortcutName { get => _shortcutNameField; set => _shortcutNameField = value; }

        /// <summary>
        /// Unlike the string properties, this has no initialiser and stays null until set.
        /// </summary>
        public byte[] IconBytes { get; set; }

        private string _iconField = "";
        public string Icon { get => _iconField; set => _iconField = value; }

        private string _executablePathField = "";
        public string ExecutablePath { get => _executablePathField; set => _executablePathField = value; }

        private string _argumentsField = "";
        public string Arguments { get => _argumentsField; set => _argumentsField = value; }

        private string _workingDirectoryField = "";
        public string WorkingDirectory { get => _workingDirectoryField; set => _workingDirectoryField = value; }

        private string _resolvedExecutableField = "";
        public string ResolvedExecutable { get => _resolvedExecutableField; set => _resolvedExecutableField = value; }

        // Helper methods
        public override string ToString()
        {
            // With ShortcutName "Editor" and ExecutablePath "app.exe" this yields "Editor
            // (app.exe)".
            return string.Format("{0} ({1})", ShortcutName, ExecutablePath);
        }
    }
}
