using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DesktopExtender.Configuration;
using Microsoft.Win32;
using SELLEVEL.Configuration;
using Xunit;

namespace VDXClient.Tests
{
    public class ConfigurationTests
    {
        private const string Ns = "http://tempuri.org/DEConfiguration.xsd";

        private const string FullXml =
            "<DesktopExtenderConfiguration schemaVersion=\"1.1\" xmlns=\"" + Ns + "\">" +
            "<ClientConfiguration><ClientOptions>" +
            "<HideClientTaskbar>yes</HideClientTaskbar><EndClientAppsOnLogoff>true</EndClientAppsOnLogoff>" +
            "<DetectAlreadyRunningClientApps>no</DetectAlreadyRunningClientApps><IgnoredApplications>calc.exe</IgnoredApplications>" +
            "<NoVirtualZOrderClientAppList>notepad.exe</NoVirtualZOrderClientAppList><WindowKeysPassthrough>true</WindowKeysPassthrough>" +
            "</ClientOptions><ClientToServerRedirections><Redirection><FileType>.txt</FileType>" +
            "<Verbs><Verb>open</Verb><Verb>print</Verb></Verbs>" +
            "<CreateCondition><CheckAppAvailability>false</CheckAppAvailability><AllowedUserGroups /><AllowedUserNames /></CreateCondition>" +
            "</Redirection></ClientToServerRedirections></ClientConfiguration>" +
            "<ServerConfiguration><ServerOptions>" +
            "<CustomClientStartMenuTitle>Local Apps</CustomClientStartMenuTitle><CustomClientDesktopTitle>Local Files</CustomClientDesktopTitle>" +
            "<CustomClientSystemTrayTitle>Local Tray</CustomClientSystemTrayTitle><CustomClientMenuBalloonTipTitle>Title</CustomClientMenuBalloonTipTitle>" +
            "<CustomClientMenuBalloonTipText>Text</CustomClientMenuBalloonTipText><ClipBehavior>session</ClipBehavior>" +
            "</ServerOptions><ServerToClientRedirections />" +
            "<ServerToClientShortcuts><Shortcut><Location>CLIENT_DESKTOP</Location><ShortcutName>Editor</ShortcutName>" +
            "<ClientExecutablePath>%windir%\\notepad.exe</ClientExecutablePath>" +
            "<CreateCondition><CheckAppAvailability>false</CheckAppAvailability>" +
            "<AllowedUserGroups><UserGroup><Name>Editors</Name></UserGroup></AllowedUserGroups><AllowedUserNames /></CreateCondition>" +
            "</Shortcut></ServerToClientShortcuts></ServerConfiguration>" +
            "<LicenseConfiguration><LicenseServersFindMode>list</LicenseServersFindMode><LicenseServers>" +
            "<LicenseServer><Name>lic1.example.org</Name></LicenseServer><LicenseServer><Name>lic2.example.org</Name></LicenseServer>" +
            "</LicenseServers></LicenseConfiguration></DesktopExtenderConfiguration>";

        private static ConfigurationHelper NewHelper(bool runningServerSide)
        {
            return (ConfigurationHelper)Activator.CreateInstance(typeof(ConfigurationHelper),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { runningServerSide }, null);
        }

        private static XElement WithoutNamespaceDeclarations(string xml)
        {
            XElement root = XElement.Parse(xml);
            root.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            return root;
        }

        [Fact]
        public void XmlConfigurationLoadsIntoTheModelAndWritesBackEqual()
        {
            DesktopExtenderConfiguration config = ConfigurationHelper.LoadConfigurationFromXmlString(FullXml);

            Assert.True(config.IsValid);
            Assert.Equal(1.1m, config.schemaVersion);
            var options = config.ClientConfiguration.ClientOptions;
            Assert.Equal(AutodetectYesNo.yes, options.HideClientTaskbar);
            Assert.Equal(AutodetectYesNo.no, options.DetectAlreadyRunningClientApps);
            Assert.True(options.EndClientAppsOnLogoff && options.WindowKeysPassthrough);
            Assert.Equal("calc.exe", options.IgnoredApplications);
            Assert.Equal(".txt: open, print", config.ClientConfiguration.ClientToServerRedirections.Single().ToString());
            Assert.Equal(ClipBehavior.session, config.ServerConfiguration.ServerOptions.ClipBehavior);
            Shortcut shortcut = config.ServerConfiguration.ServerToClientShortcuts.Single();
            Assert.Equal("Editor", shortcut.ShortcutName);
            Assert.Equal("Editors", shortcut.CreateCondition.AllowedUserGroups.Single().Name);
            Assert.Equal(AutodetectOrList.list, config.LicenseConfiguration.LicenseServersFindMode);
            Assert.Equal(new[] { "lic1.example.org", "lic2.example.org" }, config.LicenseConfiguration.LicenseServers.Select(s => s.Name));

            string written = ConfigurationHelper.WriteToXmlString(config);
            Assert.True(XNode.DeepEquals(WithoutNamespaceDeclarations(FullXml), WithoutNamespaceDeclarations(written)), written);
        }

        [Fact]
        public void EmptyConfigurationIsValidWithDefaults()
        {
            ConfigurationHelper helper = NewHelper(false);
            helper.SetConfigurationFromXmlString(ConfigurationHelper.EmptyConfig);

            Assert.True(helper.HasValidConfiguration);
            Assert.Equal(AutodetectYesNo.autodetect, helper.CurrentConfiguration.ClientConfiguration.ClientOptions.HideClientTaskbar);
            Assert.Empty(helper.CurrentConfiguration.ServerConfiguration.ServerToClientShortcuts);
        }

        [Fact]
        public void ClientSettingsAreReadFromTheCurrentUserRegistry()
        {
            const string key = @"Software\VDX\DesktopExtender";
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, FullXml);
                using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(key))
                {
                    settings.SetValue("LoadConfigFromRegistry", 1, RegistryValueKind.DWord);
                    settings.SetValue("HideClientTaskbar", 0, RegistryValueKind.DWord);
                    settings.SetValue("DetectAlreadyRunningClientApps", 1, RegistryValueKind.DWord);
                    settings.SetValue("ClipBehavior", 2, RegistryValueKind.DWord);
                    settings.SetValue("EndClientAppsOnLogoff", 1, RegistryValueKind.DWord);
                    settings.SetValue("IgnoredApplicationsRunningOnClient", "mspaint.exe");
                    settings.SetValue("LicenseServersAutodetect", 0, RegistryValueKind.DWord);
                    using (RegistryKey servers = settings.CreateSubKey("LicenseServers"))
                        servers.SetValue("1", "lic3.example.org");
                }

                ConfigurationHelper.SetConfiguration(file);
                DesktopExtenderConfiguration config = ConfigurationHelper.Instance.CurrentConfiguration;

                Assert.True(config.IsValid && config.ConfigSettingsLoadedFromRegistry);
                var options = config.ClientConfiguration.ClientOptions;
                Assert.Equal(AutodetectYesNo.no, options.HideClientTaskbar);
                Assert.Equal(AutodetectYesNo.yes, options.DetectAlreadyRunningClientApps);
                Assert.True(options.EndClientAppsOnLogoff);
                Assert.False(options.WindowKeysPassthrough);
                Assert.Equal("mspaint.exe", options.IgnoredApplications);
                Assert.Equal(ClipBehavior.disabled, config.ServerConfiguration.ServerOptions.ClipBehavior);
                Assert.Equal(AutodetectOrList.list, config.LicenseConfiguration.LicenseServersFindMode);
                Assert.Equal("lic3.example.org", config.LicenseConfiguration.LicenseServers.Single().Name);
                Assert.Equal("Editor", config.ServerConfiguration.ServerToClientShortcuts.Single().ShortcutName);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
                File.Delete(file);
            }
        }

        [Fact]
        public void SetupTracesToAFileWhenLoggingAndVersionLoggingAreEnabled()
        {
            // The registry names are hidden strings; the stand-in table gives them as "#<n>".
            string key = HiddenName(56599);
            string options = @"Software\ELROVAN\LoggingOptions";
            string folder = Path.Combine(Path.GetTempPath(), "vdx-trace-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain domain = null;
            try
            {
                using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(key))
                {
                    settings.SetValue(HiddenName(63745), 1, RegistryValueKind.DWord);
                    settings.SetValue(HiddenName(63777), folder);
                }
                using (RegistryKey logging = Registry.CurrentUser.CreateSubKey(options))
                    logging.SetValue("Enabled", 1, RegistryValueKind.DWord);

                // Tracing starts afresh in a domain of its own, as in a program that starts.
                domain = AppDomain.CreateDomain("trace", null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(SetupAndTrace);

                for (int wait = 0; wait < 50 && (Directory.GetFiles(folder).Length == 0 || new FileInfo(Directory.GetFiles(folder).Single()).Length == 0); wait++)
                    System.Threading.Thread.Sleep(100);
                Assert.NotEmpty(File.ReadAllText(Directory.GetFiles(folder).Single()));
            }
            finally
            {
                Directory.Delete(folder, true);
                Registry.CurrentUser.DeleteSubKeyTree(options, false);
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        private static void SetupAndTrace()
        {
            ExceptionsAndLoggingSettings.Setup("VDXTEST");
            GalvoMex.Tracer.TraceWarning("trace check");
        }

        private static string HiddenName(int number)
        {
            return "#" + number;
        }

        [Fact]
        public void GroupRuleKeepsEmptyListsAndDropsNonMatchingLists()
        {
            ConfigurationHelper helper = NewHelper(true);
            helper.SetConfigurationFromXmlString(ConfigurationHelper.EmptyConfig);
            var shortcuts = helper.CurrentConfiguration.ServerConfiguration.ServerToClientShortcuts;
            shortcuts.Add(new Shortcut { ShortcutName = "Everyone" });
            var restricted = new Shortcut { ShortcutName = "Restricted" };
            restricted.CreateCondition.AllowedUserGroups.Add(new NamedSecurityItem { Name = "vdx-no-such-group-7f3a" });
            shortcuts.Add(restricted);

            Assert.Equal(new[] { "Everyone" }, helper.ValidateConfiguredServerToClientShortcuts_ServersideChecks().Select(s => s.ShortcutName));
        }
    }
}
