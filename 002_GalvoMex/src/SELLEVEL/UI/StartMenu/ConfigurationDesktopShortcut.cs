/*
 * Holds one desktop shortcut's settings as plain get-set properties: location, name, icon, client
 * executable, arguments and working directory. Only ExpandedClientExecutablePath computes a value,
 * and ResolvedClientExecutable is left for other code to fill.
 */
using GalvoMex;


namespace SELLEVEL.UI.StartMenu
{
    public class ConfigurationDesktopShortcut
    {
        private string locationField;
        private string shortcutNameField;
        private string iconField;
        private string clientExecutablePathField;
        private string argumentsField;
        private string clientWorkingDirectoryField;

        public override string ToString()
        {
            // Controls that display items through ToString show the shortcut name.
            return this.ShortcutName;
        }

        /// <summary>
        /// Null, empty or whitespace paths are returned unchanged without calling the expansion,
        /// and any other path is expanded again on every read rather than cached.
        /// </summary>
        public string ExpandedClientExecutablePath => string.IsNullOrWhiteSpace(this.ClientExecutablePath) ? this.ClientExecutablePath : FileOperations.ExpandEnvironmentVariablesSpecial(this.ClientExecutablePath);

        public string ResolvedClientExecutable { get; set; }

        public string Location
        {
            get { return this.locationField; }
            set { this.locationField = value; }
        }

        public string ShortcutName
        {
            get { return this.shortcutNameField; }
            set { this.shortcutNameField = value; }
        }

        public string Icon
        {
            get { return this.iconField; }
            set { this.iconField = value; }
        }

        public string ClientExecutablePath
        {
            get { return this.clientExecutablePathField; }
            set { this.clientExecutablePathField = value; }
        }

        public string Arguments
        {
            get { return this.argumentsField; }
            set { this.argumentsField = value; }
        }

        public string ClientWorkingDirectory
        {
            get { return this.clientWorkingDirectoryField; }
            set { this.clientWorkingDirectoryField = value; }
        }

    }
}
