#pragma warning disable 1591

namespace SELLEVEL.Configuration {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/DEConfiguration.xsd")]
    public partial class DesktopExtenderConfigurationServerConfigurationServerOptions {
        
        private bool enableVDXField;
        
        private bool ignoreWorkspaceManagerField;
        
        private bool disableScreenSaverField;
        
        private bool enableClientStartMenuField;
        
        private string customClientStartMenuTitleField;
        
        private bool enableClientDesktopField;
        
        private string customClientDesktopTitleField;
        
        private bool enableClientSystemTrayField;
        
        private string customClientSystemTrayTitleField;
        
        private string customClientMenuBalloonTipTitleField;
        
        private string customClientMenuBalloonTipTextField;
        
        private bool enableClientAppShortcutsField;
        
        private bool enableFileTypeRedirectionField;
        
        private ClipBehavior clipBehaviorField;

        // note that there is a real schema option for this, but .net generated the wrong field name and messed this up, and selectively doesn't make a field name, for some reason.
        [System.Xml.Serialization.XmlIgnore]
        public bool ShowTrayIcon {
            get {
                return true;
            }
            set {
            }
        }

        public string CheckedDesktopBaseLocation {
            get {
                string value = this.CustomClientDesktopTitle;
                // due to legacy defaults issues change these empty or null values
                try {
                    value = GetValidPath(value);
                } catch (System.Exception) {
                    string logSource = ey.acf(21432);
                    GalvoMex.Tracer.TraceWarning(logSource);
                    GalvoMex.EventLogOperations.Write(logSource, ey.acf(21696), System.Diagnostics.EventLogEntryType.Warning);
                    value = string.Empty;
                }
                if (string.IsNullOrWhiteSpace(value))
                    value = ey.acf(21700);

                return value;
            }
        }

        private static string GetValidPath(string path) {
            if (string.IsNullOrWhiteSpace(path))
                return path;
            foreach (string part in path.Trim().Split(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar))
                if (part.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                    throw new System.ArgumentException(path);
            return path.Trim();
        }
        
        public DesktopExtenderConfigurationServerConfigurationServerOptions() {
            this.enableVDXField = true;
            this.ignoreWorkspaceManagerField = false;
            this.disableScreenSaverField = true;
            this.enableClientStartMenuField = true;
            this.customClientStartMenuTitleField = ey.acf(21857);
            this.enableClientDesktopField = true;
            this.customClientDesktopTitleField = ey.acf(22004);
            this.enableClientSystemTrayField = true;
            this.customClientSystemTrayTitleField = ey.acf(21766);
            this.customClientMenuBalloonTipTitleField = ey.acf(21872);
            this.customClientMenuBalloonTipTextField = ey.acf(21793);
            this.enableClientAppShortcutsField = true;
            this.clipBehaviorField = SELLEVEL.Configuration.ClipBehavior.individual;
            this.enableFileTypeRedirectionField = true;
        }
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool EnableVDX {
            get {
                return this.enableVDXField;
            }
            set {
                this.enableVDXField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IgnoreWorkspaceManager {
            get {
                return this.ignoreWorkspaceManagerField;
            }
            set {
                this.ignoreWorkspaceManagerField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool DisableScreenSaver {
            get {
                return this.disableScreenSaverField;
            }
            set {
                this.disableScreenSaverField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool EnableClientStartMenu {
            get {
                return this.enableClientStartMenuField;
            }
            set {
                this.enableClientStartMenuField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("Local Start Menu")]
        public string CustomClientStartMenuTitle {
            get {
                return this.customClientStartMenuTitleField;
            }
            set {
                this.customClientStartMenuTitleField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool EnableClientDesktop {
            get {
                return this.enableClientDesktopField;
            }
            set {
                this.enableClientDesktopField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("Local Desktop")]
        public string CustomClientDesktopTitle {
            get {
                return this.customClientDesktopTitleField;
            }
            set {
                this.customClientDesktopTitleField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool EnableClientSystemTray {
            get {
                return this.enableClientSystemTrayField;
            }
            set {
                this.enableClientSystemTrayField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("Local System Tray")]
        public string CustomClientSystemTrayTitle {
            get {
                return this.customClientSystemTrayTitleField;
            }
            set {
                this.customClientSystemTrayTitleField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("Click on the VDX icon")]
        public string CustomClientMenuBalloonTipTitle {
            get {
                return this.customClientMenuBalloonTipTitleField;
            }
            set {
                this.customClientMenuBalloonTipTitleField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("Access your local programs and documents here using Quamenia Virtual Desktop Extender.")]
        public string CustomClientMenuBalloonTipText {
            get {
                return this.customClientMenuBalloonTipTextField;
            }
            set {
                this.customClientMenuBalloonTipTextField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool EnableClientAppShortcuts {
            get {
                return this.enableClientAppShortcutsField;
            }
            set {
                this.enableClientAppShortcutsField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool EnableFileTypeRedirection {
            get {
                return this.enableFileTypeRedirectionField;
            }
            set {
                this.enableFileTypeRedirectionField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(SELLEVEL.Configuration.ClipBehavior.individual)]
        public ClipBehavior ClipBehavior {
            get {
                return this.clipBehaviorField;
            }
            set {
                this.clipBehaviorField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd", IsNullable=true)]
    public class Shortcut {
        
        private string locationField;
        
        private string shortcutNameField;
        
        private string iconField;
        
        private string clientExecutablePathField;
        
        private string argumentsField;
        
        private string clientWorkingDirectoryField;
        
        private CreationCondition createConditionField;
        
        public Shortcut() {
            this.createConditionField = new CreationCondition();
        }
        
        public string Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        /// <remarks/>
        public string ShortcutName {
            get {
                return this.shortcutNameField;
            }
            set {
                this.shortcutNameField = value;
            }
        }
        
        /// <remarks/>
        public string Icon {
            get {
                return this.iconField;
            }
            set {
                this.iconField = value;
            }
        }
        
        /// <remarks/>
        public string ClientExecutablePath {
            get {
                return this.clientExecutablePathField;
            }
            set {
                this.clientExecutablePathField = value;
            }
        }
        
        /// <remarks/>
        public string Arguments {
            get {
                return this.argumentsField;
            }
            set {
                this.argumentsField = value;
            }
        }
        
        /// <remarks/>
        public string ClientWorkingDirectory {
            get {
                return this.clientWorkingDirectoryField;
            }
            set {
                this.clientWorkingDirectoryField = value;
            }
        }
        
        /// <remarks/>
        public CreationCondition CreateCondition {
            get {
                return this.createConditionField;
            }
            set {
                this.createConditionField = value;
            }
        }

        public override string ToString() {
            return ShortcutName;
        }

        public string ExpandedClientExecutablePath {
            get {
                if (string.IsNullOrWhiteSpace(this.ClientExecutablePath))
                    return this.ClientExecutablePath;

                return GalvoMex.FileOperations.ExpandEnvironmentVariablesSpecial(this.ClientExecutablePath);
            }
        }

        /// <summary>
        /// Port a FileSystemShortcut into a Configuration.Shortcut.
        /// </summary>
        /// <param name="fsShortcut">The source Shortcut, declared in the Quamenia OperatingSystem assembly.</param>
        public static Shortcut FromFileSystem(ELROVAN.OperatingSystem.FileSystem.FileSystemShortcut fsShortcut)
        {
            return new Shortcut()
            {
                Arguments = fsShortcut.Arguments,
                ClientExecutablePath = fsShortcut.ExecutablePath,
                ClientWorkingDirectory = fsShortcut.WorkingDirectory,
                Icon = fsShortcut.Icon,
                Location = fsShortcut.Location,
                ShortcutName = fsShortcut.ShortcutName
            };
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd", IsNullable=true)]
    public class LicenseServer {
        
        private string nameField;

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public override string ToString() {
            string name = this.Name;
            // when a null name occurs
            if (string.IsNullOrEmpty(name))
                name = ey.acf(21893);

            return string.Format(ey.acf(64067), name);
        }
    }
}
#pragma warning restore 1591
