/*
 * Holds the settings for a file system shortcut: its location and name, its icon as a path or raw
 * bytes, the target executable with arguments and working directory, a resolved executable path
 * and an all-users flag. It has no behaviour beyond storing these values and building a display
 * string.
 */
using ELROVAN.OperatingSystem.FileSystem;

namespace ELROVAN.OperatingSystem.FileSystem
{
    using System.Xml.Serialization;

    public class FileSystemShortcut
    {
        /// <summary>
        /// Each string backing field is initialised, so its getter returns a non-null string until
        /// a caller assigns null.
        /// </summary>
        private string _locationField = "";

        private string _shortcutNameField = "";

        private string _iconField = "";

        private string _executablePathField = "";

        private string _argumentsField = "";

        private string _workingDirectoryField = "";

        private string _resolvedExecutableField = "";

        /// <summary>
        /// This flag defaults to false, so unless set the shortcut is not marked as all-users.
        /// </summary>
        public bool IsAllUsers { get; set; }

        public string Location
        {
            get { return _locationField; }
            set { _locationField = value; }
        }

        public string ShortcutName
        {
            get { return _shortcutNameField; }
            set { _shortcutNameField = value; }
        }

        /// <summary>
        /// Unlike the string properties, IconBytes has no initialiser and stays null until it is
        /// assigned.
        /// </summary>
        public byte[] IconBytes { get; set; }

        public string Icon
        {
            get { return _iconField; }
            set { _iconField = value; }
        }

        public string ExecutablePath
        {
            get { return _executablePathField; }
            set { _executablePathField = value; }
        }

        public string Arguments
        {
            get { return _argumentsField; }
            set { _argumentsField = value; }
        }

        public string WorkingDirectory
        {
            get { return _workingDirectoryField; }
            set { _workingDirectoryField = value; }
        }

        public string ResolvedExecutable
        {
            get { return _resolvedExecutableField; }
            set { _resolvedExecutableField = value; }
        }

        public override string ToString()
        {
            // For example, ShortcutName "Editor" and ExecutablePath "C:\Tools\ed.exe" give "Editor
            // - C:\Tools\ed.exe", and a null value formats as empty text.
            return string.Format("{0} - {1}", ShortcutName, ExecutablePath);
        }
    }
}
