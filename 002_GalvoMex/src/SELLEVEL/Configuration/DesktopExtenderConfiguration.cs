namespace SELLEVEL.Configuration {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://tempuri.org/DEConfiguration.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://tempuri.org/DEConfiguration.xsd", IsNullable = false)]
    public class DesktopExtenderConfiguration
    {
        public const string DEFAULT_CUSTOM_CLIENT_START_MENU_TITLE = "Local Start Menu";
        public const string DEFAULT_CUSTOM_CLIENT_DESKTOP_TITLE = "Local Desktop";
        public const string DEFAULT_CUSTOM_CLIENT_SYSTRAY_TITLE = "Local Notification Area";
        public const string DEFAULT_CUSTOM_CLIENTITEMS_BALLOONTIP_TITLE = "Click on the VDX icon";
        public const string DEFAULT_CUSTOM_CLIENTITEMS_BALLOONTIP_TEXT = "Access your local programs and documents here using Quamenia Virtual Desktop Extender.";
        
        private DesktopExtenderConfigurationClientConfiguration clientConfigurationField;

        private DesktopExtenderConfigurationServerConfiguration serverConfigurationField;

        private DesktopExtenderConfigurationLicenseConfiguration licenseConfigurationField;

        private decimal schemaVersionField;

        [XmlIgnore]
        public bool IsValid { get; set; }

        [XmlIgnore]
        public bool ConfigSettingsLoadedFromRegistry { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ConfigSettingsUri {get; set;}

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ShortcutsAndRedirectionConfigLoadedFrom {get; set;}

        public DesktopExtenderConfiguration() {
            this.licenseConfigurationField = new DesktopExtenderConfigurationLicenseConfiguration();
            this.clientConfigurationField = new DesktopExtenderConfigurationClientConfiguration();
            this.serverConfigurationField = new DesktopExtenderConfigurationServerConfiguration();
        }
        
        /// <remarks/>
        public DesktopExtenderConfigurationClientConfiguration ClientConfiguration {
            get {
                return this.clientConfigurationField;
            }
            set {
                this.clientConfigurationField = value;
            }
        }
        
        /// <remarks/>
        public DesktopExtenderConfigurationServerConfiguration ServerConfiguration {
            get {
                return this.serverConfigurationField;
            }
            set {
                this.serverConfigurationField = value;
            }
        }
        
        /// <remarks/>
        public DesktopExtenderConfigurationLicenseConfiguration LicenseConfiguration {
            get {
                return this.licenseConfigurationField;
            }
            set {
                this.licenseConfigurationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal schemaVersion {
            get {
                return this.schemaVersionField;
            }
            set {
                this.schemaVersionField = value;
            }
        }
    }
}
