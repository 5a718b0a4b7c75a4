namespace SELLEVEL.Configuration {
    using System.Linq;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/DEConfiguration.xsd")]
    public class DesktopExtenderConfigurationClientConfiguration {
        
        private DesktopExtenderConfigurationClientConfigurationClientOptions clientOptionsField;
        
        private System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> clientToServerRedirectionsField;
        
        public DesktopExtenderConfigurationClientConfiguration() {
            this.clientToServerRedirectionsField = new System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>();
            this.clientOptionsField = new DesktopExtenderConfigurationClientConfigurationClientOptions();
        }
        
        public DesktopExtenderConfigurationClientConfigurationClientOptions ClientOptions {
            get {
                return this.clientOptionsField;
            }
            set {
                this.clientOptionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> ClientToServerRedirections {
            get {
                return this.clientToServerRedirectionsField;
            }
            set {
                this.clientToServerRedirectionsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/DEConfiguration.xsd")]
    public class DesktopExtenderConfigurationClientConfigurationClientOptions {
        
        private AutodetectYesNo hideClientTaskbarField;
        
        private bool endClientAppsOnLogoffField;
        
        private AutodetectYesNo detectAlreadyRunningClientAppsField;
        
        private string ignoredApplicationsField;
        
        private string noVirtualZOrderClientAppListField;
        
        private bool windowKeysPassthroughField;
        
        public DesktopExtenderConfigurationClientConfigurationClientOptions() {
            this.hideClientTaskbarField = AutodetectYesNo.autodetect;
            this.windowKeysPassthroughField = false;
            this.endClientAppsOnLogoffField = false;
            this.detectAlreadyRunningClientAppsField = AutodetectYesNo.autodetect;
        }
        
        [System.ComponentModel.DefaultValueAttribute(AutodetectYesNo.autodetect)]
        public AutodetectYesNo HideClientTaskbar {
            get {
                return this.hideClientTaskbarField;
            }
            set {
                this.hideClientTaskbarField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool EndClientAppsOnLogoff {
            get {
                return this.endClientAppsOnLogoffField;
            }
            set {
                this.endClientAppsOnLogoffField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(AutodetectYesNo.autodetect)]
        public AutodetectYesNo DetectAlreadyRunningClientApps {
            get {
                return this.detectAlreadyRunningClientAppsField;
            }
            set {
                this.detectAlreadyRunningClientAppsField = value;
            }
        }
        
        public string IgnoredApplications {
            get {
                return this.ignoredApplicationsField;
            }
            set {
                this.ignoredApplicationsField = value;
            }
        }
        
        public string NoVirtualZOrderClientAppList {
            get {
                return this.noVirtualZOrderClientAppListField;
            }
            set {
                this.noVirtualZOrderClientAppListField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool WindowKeysPassthrough {
            get {
                return this.windowKeysPassthroughField;
            }
            set {
                this.windowKeysPassthroughField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd", IsNullable=true)]
    public class CreationCondition {
        
        private bool checkAppAvailabilityField;
        
        private System.Collections.Generic.List<NamedSecurityItem> allowedUserGroupsField;
        
        private System.Collections.Generic.List<NamedSecurityItem> allowedUserNamesField;
        
        public CreationCondition() {
            this.allowedUserNamesField = new System.Collections.Generic.List<NamedSecurityItem>();
            this.allowedUserGroupsField = new System.Collections.Generic.List<NamedSecurityItem>();
        }
        
        public bool CheckAppAvailability {
            get {
                return this.checkAppAvailabilityField;
            }
            set {
                this.checkAppAvailabilityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("UserGroup", IsNullable=false)]
        public System.Collections.Generic.List<NamedSecurityItem> AllowedUserGroups {
            get {
                return this.allowedUserGroupsField;
            }
            set {
                this.allowedUserGroupsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("UserName", IsNullable=false)]
        public System.Collections.Generic.List<NamedSecurityItem> AllowedUserNames {
            get {
                return this.allowedUserNamesField;
            }
            set {
                this.allowedUserNamesField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd", IsNullable=true)]
    public class NamedSecurityItem {
        
        private string nameField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/DEConfiguration.xsd", IsNullable=true)]
    public class Redirection {
        
        private string fileTypeField;
        
        private string iconField;
        
        private System.Collections.Generic.List<string> verbsField;
        
        private CreationCondition createConditionField;
        
        public Redirection() {
            this.createConditionField = new CreationCondition();
            this.verbsField = new System.Collections.Generic.List<string>();
        }
        
        public string FileType {
            get {
                return this.fileTypeField;
            }
            set {
                this.fileTypeField = value;
            }
        }
        
        public string Icon {
            get {
                return this.iconField;
            }
            set {
                this.iconField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Verb", IsNullable=false)]
        public System.Collections.Generic.List<string> Verbs {
            get {
                return this.verbsField;
            }
            set {
                this.verbsField = value;
            }
        }
        
        public CreationCondition CreateCondition {
            get {
                return this.createConditionField;
            }
            set {
                this.createConditionField = value;
            }
        }
        
        public override string ToString()
        {
            var verbList = this.Verbs.Aggregate(string.Empty, (current, verb) => current + verb + ", ");

            return string.Format("{0}: {1}", this.FileType, verbList.Trim().TrimEnd(new char[] { ',' }));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/DEConfiguration.xsd")]
    public class DesktopExtenderConfigurationServerConfiguration {
        
        private DesktopExtenderConfigurationServerConfigurationServerOptions serverOptionsField;
        
        private System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> serverToClientRedirectionsField;
        
        private System.Collections.Generic.List<SELLEVEL.Configuration.Shortcut> serverToClientShortcutsField;
        
        public DesktopExtenderConfigurationServerConfiguration() {
            this.serverToClientShortcutsField = new System.Collections.Generic.List<SELLEVEL.Configuration.Shortcut>();
            this.serverToClientRedirectionsField = new System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>();
            this.serverOptionsField = new DesktopExtenderConfigurationServerConfigurationServerOptions();
        }
        
        public DesktopExtenderConfigurationServerConfigurationServerOptions ServerOptions {
            get {
                return this.serverOptionsField;
            }
            set {
                this.serverOptionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> ServerToClientRedirections {
            get {
                return this.serverToClientRedirectionsField;
            }
            set {
                this.serverToClientRedirectionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public System.Collections.Generic.List<SELLEVEL.Configuration.Shortcut> ServerToClientShortcuts {
            get {
                return this.serverToClientShortcutsField;
            }
            set {
                this.serverToClientShortcutsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xsd2Code", "3.3.0.16729")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/DEConfiguration.xsd")]
    public class DesktopExtenderConfigurationLicenseConfiguration {
        
        private AutodetectOrList licenseServersFindModeField;
        
        private System.Collections.Generic.List<LicenseServer> licenseServersField;
        
        public DesktopExtenderConfigurationLicenseConfiguration() {
            this.licenseServersField = new System.Collections.Generic.List<LicenseServer>();
            this.licenseServersFindModeField = AutodetectOrList.autodetect;
        }
        
        public AutodetectOrList LicenseServersFindMode {
            get {
                return this.licenseServersFindModeField;
            }
            set {
                this.licenseServersFindModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public System.Collections.Generic.List<LicenseServer> LicenseServers {
            get {
                return this.licenseServersField;
            }
            set {
                this.licenseServersField = value;
            }
        }
    }
}
