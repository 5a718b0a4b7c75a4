/*
 * Keeps one process-wide configuration object for the desktop extender and loads it from a local
 * file, a downloaded URI, an XML string or registry values. Initialize creates the single
 * instance. SetConfiguration is the main entry point: it picks registry or URI loading based on a
 * registry flag, adjusts the clip behavior for the OS version and stores the result through a
 * setter that traces every setting. The Validate* methods then filter the shortcut and redirection
 * lists in place, either by local availability checks or by the current user's groups and name,
 * which come from a lazily created UserManager. All registry reads search the same fixed order of
 * hives and keys, and one shared XmlSerializer does every XML read and write.
 */
using GalvoMex;
using ELROVAN.OperatingSystem;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using SELLEVEL.Configuration;

namespace DesktopExtender.Configuration
{
    public partial class ConfigurationHelper
    {
        public const    string  LOADDEFAULTS_URI_MARKER = "<DEFAULT>";

        /// <summary>
        /// Searched first, under the current user and then under the local machine;
        /// LEGACY_CONFIG_KEY is consulted only when neither hive has the value under this key.
        /// </summary>
        private const   string  MAIN_CONFIG_KEY     = @"Software\VDX\DesktopExtender";
        private const   string  LEGACY_CONFIG_KEY   = @"Software\DesktopExtender";

        /// <summary>
        /// Set to "None" by the static constructor. SetConfiguration and
        /// SetConfigurationFromXmlString compare input against it with case-sensitive string
        /// equality and use EmptyConfiguration instead of parsing.
        /// </summary>
        public static   string  EmptyConfig;

        /// <summary>
        /// Stays null until Initialize (or SetConfiguration, which calls it) has run, so Instance
        /// returns null and IsRunningOnServerSide throws before that point.
        /// </summary>
        private static  ConfigurationHelper  _instance = null;

        public static   ConfigurationHelper  Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Read only by ConfigurationAsXmlString, where a value that parses to major 9 and minor 5
        /// changes the clip settings before serializing.
        /// </summary>
        public static   string                          ServerFileVersion { get; set; }

        /// <summary>
        /// Assigned by LoadConfigurationFromUri right after the read succeeds, which includes the
        /// shortcut load in the registry path. The parameterless SaveConfiguration writes to this
        /// name.
        /// </summary>
        private         string                          _configurationFileName = String.Empty;

        /// <summary>
        /// Only the property below and TraceLogSettings touch this field directly, so every
        /// replacement goes through the setter and gets traced.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private         DesktopExtenderConfiguration    _DONOTUSEDIRECTLY_theConfiguration = null;

        /// <summary>
        /// Put in front of "*.log" to build the search pattern used by RemoveConfigLogfiles.
        /// </summary>
        private         string                          _uniqueLogFilePart = "";

        /// <summary>
        /// Fixed at construction. It controls whether a UserManager is ever created; without one,
        /// every group and user-name check passes.
        /// </summary>
        private         bool                            _runningServerSide    = false;

        /// <summary>
        /// Internal so that callers go through Initialize, which enforces a single instance.
        /// </summary>
        internal        ConfigurationHelper(bool runningServerSide)
        {
            _runningServerSide = runningServerSide;
        }

        /// <summary>
        /// Storing a configuration, including null, immediately dumps its settings to the trace.
        /// </summary>
        private DesktopExtenderConfiguration XXX_theConfiguration
        {
            get
            {
                return _DONOTUSEDIRECTLY_theConfiguration;
            }
            set
            {
                _DONOTUSEDIRECTLY_theConfiguration = value;
                // Must come after the field assignment because TraceLogSettings reads the field,
                // not the value argument.
                TraceLogSettings();
            }
        }

        /// <summary>
        /// Null until a configuration is set, and also after SetConfigurationFromXmlString gets XML
        /// that fails to deserialize. A failed URI load gives a non-null object instead.
        /// </summary>
        public          DesktopExtenderConfiguration    CurrentConfiguration
        {
            get { return XXX_theConfiguration; }
        }

        /// <summary>
        /// Callers should test this rather than null alone, since a failed URI load produces an
        /// object with IsValid false.
        /// </summary>
        public          bool                            HasValidConfiguration
        {
            get { return ((XXX_theConfiguration != null) && (XXX_theConfiguration.IsValid)); }
        }

        /// <summary>
        /// Traces each option plus the counts of the three lists. The whole body sits inside a
        /// catch-all, so a missing nested section ends the dump quietly and does not break the
        /// assignment that triggered it.
        /// </summary>
        private void TraceLogSettings()
        {

            try
            {
                var config = _DONOTUSEDIRECTLY_theConfiguration;
                if (config == null)
                {
                    Tracer.TraceInfo("Configuration not available for logging...");
                    return;
                }

                Tracer.TraceInfo("Configuration settings:");
                Tracer.TraceInfo("IsValid: " + config.IsValid.ToString());
                Tracer.TraceInfo("ConfigSettingsLoadedFromRegistry: " + config.ConfigSettingsLoadedFromRegistry.ToString());
                Tracer.TraceInfo("ConfigSettingsUri: " + config.ConfigSettingsUri);
                Tracer.TraceInfo("SchemaVersion: " + config.schemaVersion.ToString());
                Tracer.TraceInfo("ClipBehavior: " + config.ServerConfiguration.ServerOptions.ClipBehavior);
                Tracer.TraceInfo("CustomClientDesktopTitle: " + config.ServerConfiguration.ServerOptions.CustomClientDesktopTitle);
                Tracer.TraceInfo("CustomClientSystemTrayTitle: " + config.ServerConfiguration.ServerOptions.CustomClientSystemTrayTitle);
                Tracer.TraceInfo("CustomClientMenuBalloonTipTitle: " + config.ServerConfiguration.ServerOptions.CustomClientMenuBalloonTipTitle);
                Tracer.TraceInfo("CustomClientMenuBalloonTipText: " + config.ServerConfiguration.ServerOptions.CustomClientMenuBalloonTipText);
                Tracer.TraceInfo("DisableScreenSaver: " + config.ServerConfiguration.ServerOptions.DisableScreenSaver.ToString());
                Tracer.TraceInfo("EnableClientAppShortcuts: " + config.ServerConfiguration.ServerOptions.EnableClientAppShortcuts.ToString());
                Tracer.TraceInfo("EnableClientDesktop: " + config.ServerConfiguration.ServerOptions.EnableClientDesktop.ToString());
                Tracer.TraceInfo("EnableClientStartMenu: " + config.ServerConfiguration.ServerOptions.EnableClientStartMenu.ToString());
                Tracer.TraceInfo("EnableClientSystemTray: " + config.ServerConfiguration.ServerOptions.EnableClientSystemTray.ToString());
                Tracer.TraceInfo("EnableFileTypeRedirection: " + config.ServerConfiguration.ServerOptions.EnableFileTypeRedirection.ToString());
                Tracer.TraceInfo("EnableVDX: " + config.ServerConfiguration.ServerOptions.EnableVDX.ToString());
                Tracer.TraceInfo("IgnoreWorkspaceManager: " + config.ServerConfiguration.ServerOptions.IgnoreWorkspaceManager.ToString());
                Tracer.TraceInfo("DetectAlreadyRunningClientApps: " + config.ClientConfiguration.ClientOptions.DetectAlreadyRunningClientApps.ToString());
                Tracer.TraceInfo("EndClientAppsOnLogoff: " + config.ClientConfiguration.ClientOptions.EndClientAppsOnLogoff.ToString());
                Tracer.TraceInfo("HideClientTaskbar: " + config.ClientConfiguration.ClientOptions.HideClientTaskbar.ToString());
                Tracer.TraceInfo("IgnoredApplications: " + config.ClientConfiguration.ClientOptions.IgnoredApplications);
                Tracer.TraceInfo("NoVirtualZOrderClientAppList: " + config.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList);
                Tracer.TraceInfo("WindowKeysPassthrough: " + config.ClientConfiguration.ClientOptions.WindowKeysPassthrough.ToString());
                Tracer.TraceInfo("ShortcutsAndRedirectionConfigLoadedFrom: " + config.ShortcutsAndRedirectionConfigLoadedFrom);
                // Only list sizes are logged; individual shortcuts and redirections are not
                // traced.
                Tracer.TraceInfo("ServerToClientRedirections: " + config.ServerConfiguration.ServerToClientRedirections.Count.ToString());
                Tracer.TraceInfo("ServerToClientShortcuts: " + config.ServerConfiguration.ServerToClientShortcuts.Count.ToString());
                Tracer.TraceInfo("ClientToServerRedirections: " + config.ClientConfiguration.ClientToServerRedirections.Count.ToString());
                Tracer.TraceInfo("End of configuration settings");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an empty string when no configuration is set; otherwise returns the serialized
        /// current configuration, possibly changed first as below.
        /// </summary>
        public    string    ConfigurationAsXmlString
        {
            get
            {
                if (XXX_theConfiguration == null)
                    return string.Empty;
                if (!string.IsNullOrEmpty(ServerFileVersion))
                {
                    // The initial Version is overwritten by TryParse; only the parsed value is
                    // used.
                    var parsedVersion = new Version();
                    if (Version.TryParse(ServerFileVersion, out parsedVersion))
                    {
                        if ((parsedVersion.Major == 9) && (parsedVersion.Minor == 5))
                        {
                            // The old value is captured first because the session test must see it
                            // before it is overwritten with individual.
                            var clipbehavior = XXX_theConfiguration.ServerConfiguration.ServerOptions.ClipBehavior;
                            XXX_theConfiguration.ServerConfiguration.ServerOptions.ClipBehavior = ClipBehavior.individual;
                            // Individual together with "*" is the combination that
                            // LoadConfigurationFromXmlString turns into disabled when the XML is
                            // read back.
                            if (clipbehavior.Equals(ClipBehavior.session))
                                XXX_theConfiguration.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList = "*";
                        }
                    }
                }
                return WriteToXmlString(XXX_theConfiguration);
            }
        }

        /// <summary>
        /// Created lazily and only on the server side; stays null on the client or when creation
        /// threw.
        /// </summary>
        private        UserManager  _userManager  = null;

        /// <summary>
        /// Each read triggers TryCreateUserManager, but only the first read actually tries to
        /// construct the manager; the result may be null.
        /// </summary>
        private UserManager UserManager
        {
            get
            {
                TryCreateUserManager();
                return _userManager;
            }
        }

        /// <summary>
        /// Makes sure creation is tried at most once, so a constructor that throws, or the
        /// client-side case, is not repeated on every group or user check.
        /// </summary>
        private         bool  _triedCreatingUserManager = false;

        private bool TryCreateUserManager()
        {
            // Returns at once when a manager already exists or an earlier attempt was made; after
            // a failed or client-side attempt this is always false.
            bool userManagerCreated = (_userManager != null);
            if (userManagerCreated || _triedCreatingUserManager)
                return userManagerCreated;

            // Set before the attempt so that an exception inside it still counts as tried.
            _triedCreatingUserManager = true;
            try
            {
                // On the client nothing is created, and callers treat the null manager as allowing
                // everyone.
                if (_runningServerSide)
                {
                    _userManager = new UserManager();
                    userManagerCreated = true;
                }

            }
            catch (Exception ex)
            {
                // The failure is traced and handed to the exception handler; the manager stays
                // null, so later group and user checks pass.
                Tracer.TraceCritical(ex.ToString());
                Tracer.TraceCritical("Cannot check group mebership...");
                ExceptionHandler.HandleException(ex);
                _userManager = null;
                userManagerCreated = false;
            }
            return userManagerCreated;
        }


        /// <summary>
        /// Filled each time IconTempDir is read; DeleteIconTempDir relies on it.
        /// </summary>
        static        string    _IconTempDir = string.Empty;
        /// <summary>
        /// Recomputes and creates the directory on every read, so a directory deleted by
        /// DeleteIconTempDir comes back on the next access.
        /// </summary>
        public static string    IconTempDir
        {
            get
            {
                EnsureIconTempDirExists();
                return _IconTempDir;
            }
        }

        /// <summary>
        /// Does nothing unless IconTempDir has been read in this process, since only that fills the
        /// path. The delete is recursive and removes all extracted files.
        /// </summary>
        public static void DeleteIconTempDir()
        {
            if (!string.IsNullOrWhiteSpace(_IconTempDir))
                if (Directory.Exists(_IconTempDir))
                    Directory.Delete(_IconTempDir, true);
        }

        private static void EnsureIconTempDirExists()
        {
            // Per-machine folder under the user's temp path, for example a machine named HOST1
            // gives "<temp>\VDX_HOST1".
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "VDX_" + System.Environment.MachineName);
            _IconTempDir = dir;
            if (!System.IO.Directory.Exists(_IconTempDir))
                System.IO.Directory.CreateDirectory(_IconTempDir);
        }

        /// <summary>
        /// Reads the registry on every access using the usual lookup order, and falls back to an
        /// empty string when the value is missing or empty.
        /// </summary>
        public static string    GetDefaultSourceUri
        {
            get { return GetRegistryStringSetting("DefaultSourceUri", string.Empty); }
        }

        /// <summary>
        /// Requires Initialize to have run, because it dereferences the singleton without checking
        /// it.
        /// </summary>
        public static bool      IsRunningOnServerSide
        {
            get { return _instance._runningServerSide; }
        }

        /// <summary>
        /// Deletes each log file in the logging location that matches the pattern. Any exception,
        /// such as a missing folder or a locked file, ends the loop silently, and the files after
        /// it are kept.
        /// </summary>
        public  void    RemoveConfigLogfiles()
        {
            try
            {
                string[] files = Directory.GetFiles(SELLEVEL.Configuration.ExceptionsAndLoggingSettings.LogLocation, _uniqueLogFilePart + "*.log");
                for (int index = 0; index < files.Length; index++)
                {
                    string fileToDelete = files[index];
                    System.IO.File.Delete(fileToDelete);
                    Tracer.TraceDebug("Deleted logfile " + fileToDelete);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Works on the singleton's configuration, not on this instance. CurrentConfiguration must
        /// be set. Each entry has its own try, so one failed icon extraction leaves only that entry
        /// blank.
        /// </summary>
        public void FixupServersideIcons()
        {
            foreach (var sc in Instance.CurrentConfiguration.ServerConfiguration.ServerToClientShortcuts)
                try
                {
                    // Only blank icons are filled, with the executable's icon bytes encoded as
                    // Base64; configured icon values are kept.
                    if (string.IsNullOrWhiteSpace(sc.Icon))
                        sc.Icon = Convert.ToBase64String(IconExtractor.GetIconForFile(sc.ExpandedClientExecutablePath));
                }
                catch
                {
                }
            // Redirection icons come from the file type's associated icon rather than from an
            // executable path.
            foreach (var red in Instance.CurrentConfiguration.ServerConfiguration.ServerToClientRedirections)
                try
                {
                    if (string.IsNullOrWhiteSpace(red.Icon))
                        red.Icon = Convert.ToBase64String(IconExtractor.GetIconFromFiletype(red.FileType));
                }
                catch
                {
                }
        }
        /// <summary>
        /// Client-side counterpart for client-to-server redirections, with the same per-entry error
        /// isolation and blank-only filling.
        /// </summary>
        public void FixupClientsideIcons()
        {
            foreach (var red in Instance.CurrentConfiguration.ClientConfiguration.ClientToServerRedirections)
                try
                {
                    if (string.IsNullOrWhiteSpace(red.Icon))
                        red.Icon = Convert.ToBase64String(IconExtractor.GetIconFromFiletype(red.FileType));
                }
                catch
                {
                }
        }

        /// <summary>
        /// Runs the location filter (verbs exist) and then the security filter (groups and user
        /// name). The filtered list is written back into the configuration, so dropped entries are
        /// gone for later callers. When the configuration is invalid or redirection is disabled,
        /// the list becomes empty. CurrentConfiguration must be non-null, because the write-back
        /// happens in both branches.
        /// </summary>
        public  List<Redirection>   ValidateConfiguredClientToServerRedirections_ServersideChecks()
        {
            List<Redirection> formedList = null;
            if (HasValidConfiguration
            && CurrentConfiguration.ServerConfiguration.ServerOptions.EnableFileTypeRedirection)
            {
                // Location first, so that group and user checks only run for entries whose verbs
                // exist.
                formedList = ValidateRedirectionsLocation(CurrentConfiguration.ClientConfiguration.ClientToServerRedirections);
                formedList = ValidateRedirectionsSecurity(formedList);
            }
            else
                formedList = new List<Redirection>();
            CurrentConfiguration.ClientConfiguration.ClientToServerRedirections = formedList;
            return formedList;
        }

        /// <summary>
        /// Client-side variant: only checks that the server-to-client redirections' verbs exist
        /// locally; group and user filtering happens in the server-side method. It is gated by the
        /// server option EnableFileTypeRedirection.
        /// </summary>
        public  List<Redirection>   ValidateConfiguredServerToClientRedirections_ClientsideChecks()
        {
            List<Redirection> formedList = null;
            if (HasValidConfiguration
            && CurrentConfiguration.ServerConfiguration.ServerOptions.EnableFileTypeRedirection)
                formedList = ValidateRedirectionsLocation(CurrentConfiguration.ServerConfiguration.ServerToClientRedirections);
            else
                formedList = new List<Redirection>();
            CurrentConfiguration.ServerConfiguration.ServerToClientRedirections = formedList;
            return formedList;
        }

        /// <summary>
        /// Server-side counterpart to the method above: applies only the group and user filter to
        /// the server-to-client list and writes the result back.
        /// </summary>
        public  List<Redirection>   ValidateConfiguredServerToClientRedirections_ServersideChecks()
        {
            List<Redirection> formedList = null;
            if (HasValidConfiguration
            && CurrentConfiguration.ServerConfiguration.ServerOptions.EnableFileTypeRedirection)
                formedList = ValidateRedirectionsSecurity(CurrentConfiguration.ServerConfiguration.ServerToClientRedirections);
            else
                formedList = new List<Redirection>();
            CurrentConfiguration.ServerConfiguration.ServerToClientRedirections = formedList;
            return formedList;
        }

        /// <summary>
        /// Keeps matching entries in their original order; source must not be null.
        /// </summary>
        private  List<Redirection>  ValidateRedirectionsLocation(List<Redirection> source)
        {
            List<Redirection> result = source.FindAll(match => IsValidRedirectionLocation(match));

            if (result == null)
                result = new List<Redirection>();
            return result;
        }

        /// <summary>
        /// Keeps entries that pass the group and user checks, in their original order; source must
        /// not be null.
        /// </summary>
        private  List<Redirection>  ValidateRedirectionsSecurity(List<Redirection> source)
        {
            List<Redirection> result = source.FindAll(match => IsValidRedirectionSecurity(match));

            if (result == null)
                result = new List<Redirection>();
            return result;
        }

        /// <summary>
        /// True unless CheckAppAvailability is set and some verb is missing from the file type's
        /// association; it stops at the first missing verb. Example: verbs open and bim on .blah,
        /// where only open exists, gives false and traces bim. An empty verb list, or the check
        /// turned off, gives true.
        /// </summary>
        private  bool   IsValidRedirectionLocation(Redirection rd)
        {
            bool result = true;
            try
            {
                if (rd.CreateCondition.CheckAppAvailability)
                {
                    FileAssociation fa = new FileAssociation(rd.FileType);
                    foreach (string verb in rd.Verbs)
                        if (!fa.VerbExists(verb))
                        {
                            Tracer.TraceInfo(String.Format("Cannot create redirection for filetype [ {0} ] verb [ {1} ] as it does not exist", rd.FileType, verb));
                            result = false;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a missing CreateCondition or an unreadable
                // association, marks only this entry invalid so that FindAll keeps going over the
                // others.
                result = false;
                string message = String.Format("Redirection invalid : [ {0} ]", rd.ToString());
                ExceptionHandler.HandleException(ex, message);
                Tracer.TraceWarning(message);
            }
            return result;
        }

        /// <summary>
        /// Both the group test and the user-name test must pass. The user-name test runs only after
        /// the group test succeeds, and any exception rejects the entry.
        /// </summary>
        private  bool   IsValidRedirectionSecurity(Redirection rd)
        {
            bool result = true;
            try
            {
                //  Check security settings
                result = CheckGroupMembership(rd.CreateCondition.AllowedUserGroups);
                if (!result)
                    Tracer.TraceInfo(String.Format("Cannot create redirection for filetype [ {0} ] as user is not member of allowed usergroups", rd.FileType));
                else
                {
                    // Reached only when a group restriction is absent or satisfied, so a user must
                    // meet both lists when both are configured.
                    result = CheckUserName(rd.CreateCondition.AllowedUserNames);
                    if (!result)
                        Tracer.TraceInfo(String.Format("Cannot create redirection for filetype [ {0} ] as user is not equal to mentioned users", rd.FileType));
                }
            }
            catch (Exception ex)
            {
                result = false;
                string message = String.Format("Redirection invalid : [ {0} ]", rd.ToString());
                ExceptionHandler.HandleException(ex, message);
                Tracer.TraceWarning(message);
            }
            return result;
        }

        /// <summary>
        /// Client-side shortcut filter: keeps only shortcuts whose executable exists when
        /// availability checking is on. It is gated by EnableClientAppShortcuts and writes the
        /// result back into the configuration.
        /// </summary>
        public  List<Shortcut>  ValidateConfiguredServerToClientShortcuts_ClientsideChecks()
        {
            List<Shortcut> formedList = null;
            if (HasValidConfiguration
            && CurrentConfiguration.ServerConfiguration.ServerOptions.EnableClientAppShortcuts)
                formedList = ValidateShortcutsLocation(CurrentConfiguration.ServerConfiguration.ServerToClientShortcuts);
            else
                formedList = new List<Shortcut>();
            CurrentConfiguration.ServerConfiguration.ServerToClientShortcuts = formedList;
            return formedList;
        }

        /// <summary>
        /// Server-side shortcut filter by group and user name, with the same gating and write-back
        /// as the client-side variant.
        /// </summary>
        public  List<Shortcut>  ValidateConfiguredServerToClientShortcuts_ServersideChecks()
        {
            List<Shortcut> formedList = null;
            if (HasValidConfiguration
            && CurrentConfiguration.ServerConfiguration.ServerOptions.EnableClientAppShortcuts)
                formedList = ValidateShortcutsSecurity(CurrentConfiguration.ServerConfiguration.ServerToClientShortcuts);
            else
                formedList = new List<Shortcut>();
            CurrentConfiguration.ServerConfiguration.ServerToClientShortcuts = formedList;
            return formedList;
        }

        private  List<Shortcut> ValidateShortcutsLocation(List<Shortcut> source)
        {
            List<Shortcut> result = source.FindAll(match => IsValidShortCutLocation(match));

            if (result == null)
                result = new List<Shortcut>();
            return result;
        }

        /// <summary>
        /// Unlike the redirection check, this starts at false. An exception therefore rejects the
        /// shortcut, and only a completed check sets true.
        /// </summary>
        private  bool   IsValidShortCutLocation(Shortcut sc)
        {
            bool result = false;
            try
            {
                if (sc.CreateCondition.CheckAppAvailability)
                {
                    // Tests the expanded path, so environment variables in ClientExecutablePath
                    // are resolved before the existence check.
                    if (!FileOperations.FileExists(sc.ExpandedClientExecutablePath))
                    {
                        Tracer.TraceInfo(String.Format("Cannot create shortcut [ {0} ] as path [ {1} ] does not exist", sc.ShortcutName, sc.ExpandedClientExecutablePath));
                        return result;
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                string message = String.Format("Shortcut invalid : [ {0} ]", sc.ToString());
                ExceptionHandler.HandleException(ex, message);
                Tracer.TraceWarning(message);
            }
            return result;
        }

        private  List<Shortcut> ValidateShortcutsSecurity(List<Shortcut> source)
        {
            List<Shortcut> result = source.FindAll(match => IsValidShortCutSecurity(match));

            if (result == null)
                result = new List<Shortcut>();
            return result;
        }

        /// <summary>
        /// Same two-stage rule as IsValidRedirectionSecurity: groups first, then user names, and
        /// any exception rejects the shortcut.
        /// </summary>
        private  bool   IsValidShortCutSecurity(Shortcut sc)
        {
            bool result = true;
            try
            {
                //  Check security settings
                result = CheckGroupMembership(sc.CreateCondition.AllowedUserGroups);
                if (!result)
                    Tracer.TraceInfo(String.Format("Cannot create shortcut [ {0} ] as path [ {1} ] as user is not member of allowed usergroups", sc.ShortcutName, sc.ExpandedClientExecutablePath));
                else
                {
                    result = CheckUserName(sc.CreateCondition.AllowedUserNames);
                    if (!result)
                        Tracer.TraceInfo(String.Format("Cannot create shortcut [ {0} ] as path [ {1} ] as user is not equal to mentioned users", sc.ShortcutName, sc.ExpandedClientExecutablePath));
                }
            }
            catch (Exception ex)
            {
                result = false;
                string message = String.Format("Shortcut invalid : [ {0} ]", sc.ToString());
                ExceptionHandler.HandleException(ex, message);
                Tracer.TraceWarning(message);
            }
            return result;
        }

        /// <summary>
        /// True when no UserManager exists (client side or failed creation), so group restrictions
        /// filter nothing in that case.
        /// </summary>
        private  bool   IsGroupMember(string groupname)
        {
            bool result = true;
            if (UserManager != null)
                result = UserManager.IsGroupMember(groupname);
            return result;
        }

        /// <summary>
        /// True for a null or empty list or when no UserManager exists. Otherwise the current user
        /// name must match at least one entry through StringLike.Like, with both sides lowercased
        /// first so that case does not matter.
        /// </summary>
        private  bool   CheckUserName(List<NamedSecurityItem> usernames)
        {
            bool result = true;
            // The UserManager property is read repeatedly here, but only its first read ever
            // attempts creation.
            if (UserManager != null && usernames != null)
                if (usernames.Count > 0)
                    result = usernames.Exists(user => StringLike.Like(UserManager.UserName.ToLowerInvariant(), user.Name.ToLowerInvariant(), GalvoMex.StringLike.CompareMethod.Text));
            return result;
        }

        /// <summary>
        /// An empty or null group list allows every user; otherwise the user must be a member of
        /// at least one of the listed groups.
        /// </summary>
        private  bool   CheckGroupMembership(List<NamedSecurityItem> usergroups)
        {
            bool result = true;
            if (usergroups != null)
                if (usergroups.Count > 0)
                    result = usergroups.Exists(group => IsGroupMember(group.Name));
            return result;
        }





        /// <summary>
        /// Deserializes and then always applies the two clip adjustments, with no editor exemption.
        /// On failure it returns null rather than an invalid object. Downloaded configurations from
        /// LoadConfigurationFromUri pass through here, so they get these adjustments even when
        /// SetConfiguration is called for the editor.
        /// </summary>
        public static DesktopExtenderConfiguration LoadConfigurationFromXmlString(string xmlString)
        {
            DesktopExtenderConfiguration result = null;
            try
            {
                result = ReadFromXmlString(xmlString);

                // Individual combined with a list of exactly "*" becomes disabled. Because this
                // runs first, that combination escapes the OS-version rule below.
                if (result.ServerConfiguration.ServerOptions.ClipBehavior == ClipBehavior.individual
                && !string.IsNullOrEmpty(result.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList)
                && result.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList.Equals("*"))
                    result.ServerConfiguration.ServerOptions.ClipBehavior = ClipBehavior.disabled;

                // Any remaining individual setting on OS version 6.2 or later (major above 6, or
                // major 6 with minor at least 2) becomes session with an empty list. Example:
                // version 10.0 with individual and list "app.exe" gives session and "", while 6.1
                // keeps individual.
                if (result.ServerConfiguration.ServerOptions.ClipBehavior == ClipBehavior.individual
                && (Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2)))
                {
                    Tracer.TraceInfo("ClipBehavior [Session] requires Windows 8 or higher - session virtualization disabled");
                    result.ServerConfiguration.ServerOptions.ClipBehavior = ClipBehavior.session;
                    result.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList = "";
                }
                // Only reached when deserialization and both adjustments completed.
                result.IsValid = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceCritical("Can't load configuration from <{0}>", xmlString);
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }



        /// <summary>
        /// Built once in the static constructor and shared by every read and write method here
        /// except the sample-file method, which creates its own.
        /// </summary>
        static     XmlSerializer      _serializer = null;

        /// <summary>
        /// Each read opens a new stream from the assembly's embedded resources, and the caller owns
        /// it. GetManifestResourceStream returns null when no resource has that name.
        /// </summary>
        internal static Stream    XsdResource
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("VDX.Configuration.Serializers.DesktopExtenderConfiguration.vdx-configuration.xsd");
            }
        }

        /// <summary>
        /// Copies the embedded schema to a file with comments stripped by IgnoreComments. It
        /// returns false with the exception message on any failure, including an existing file that
        /// cannot be overwritten.
        /// </summary>
        public static  bool ExtractXsd(string filename, out string error)
        {
            error = "";
            bool result = false;
            try
            {
                Stream s = XsdResource;
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                XmlReader sourcereader = XmlReader.Create(s, settings);
                XmlDocument xd = new XmlDocument();
                xd.Load(sourcereader);
                xd.Save(filename);
                result = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Delegates to ConfigurationXMLValidator, which writes its output to the given writer. Any
        /// exception from construction or validation results in false.
        /// </summary>
        public static bool ValidateAgainstXSD(Stream xml, TextWriter output)
        {
            bool result = false;
            try
            {
                ConfigurationXMLValidator test = new ConfigurationXMLValidator(output);
                result = test.Validate(xml);
            }
            catch (Exception ex)
            {   //  Just eat it!
            }
            return result;
        }





        /// <summary>
        /// Runs before any static member is used, so _serializer and EmptyConfig are ready for the
        /// static load and save helpers.
        /// </summary>
        static ConfigurationHelper()
        {
            EmptyConfig = "None";
            _instance = null;
            _serializer = new XmlSerializer(typeof(DesktopExtenderConfiguration));
            Tracer.AddCategoryAssociation(typeof(ConfigurationHelper), "Configuration");
        }



        /// <summary>
        /// The first call wins. Later calls keep the original server-side flag and only trace a
        /// warning. Since SetConfiguration always calls this with true, an earlier client-side
        /// Initialize(false) stays in effect.
        /// </summary>
        public static  void    Initialize(bool runningServerSide)
        {
            if (_instance == null)
                _instance = new ConfigurationHelper(runningServerSide);
            else
                Tracer.TraceWarning("Attempt to initialize ConfigurationHelper a second tme");
        }

        /// <summary>
        /// Maps the DWORD 0, 1 and 2 to session, individual and disabled. A missing value reads as
        /// -1 and, like any other number, falls back to defvalue. Example: 1 gives individual, 5
        /// gives defvalue.
        /// </summary>
        private  static  ClipBehavior   GetRegistryClipBehaviorSetting(string setting, ClipBehavior defvalue)
        {
            ClipBehavior result = defvalue;
            try
            {
                int textvalue = GetRegistryIntSetting(setting, -1);
                switch (textvalue)
                {
                    case 0: result = ClipBehavior.session; break;
                    case 1: result = ClipBehavior.individual; break;
                    case 2: result = ClipBehavior.disabled; break;
                    default: result = defvalue; break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to no, yes and autodetect; a missing value or any other number gives
        /// defvalue.
        /// </summary>
        private  static   AutodetectYesNo    GetRegistryAutodetectYesNoSetting(string setting, AutodetectYesNo defvalue)
        {
            AutodetectYesNo result = defvalue;
            try
            {
                int textvalue = GetRegistryIntSetting(setting, -1);
                switch (textvalue)
                {
                    case 0: result = AutodetectYesNo.no; break;
                    case 1: result = AutodetectYesNo.yes; break;
                    case 2: result = AutodetectYesNo.autodetect; break;
                    default: result = defvalue; break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        /// <summary>
        /// The first location holding the value wins: current user then local machine under the
        /// main key, then the same under the legacy key, all in the 64-bit view. Example: main key
        /// 1 under local machine and legacy key 0 under current user gives 1. The last lookup
        /// passes defvalue to GetDWord without an existence check.
        /// </summary>
        private  static  int GetRegistryIntSetting(string setting, int defvalue)
        {
            int result;
            if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting))
                result = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting, defvalue);
            else if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting))
                result = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting, defvalue);
            else if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting))
                result = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting, defvalue);
            else
                result = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting, defvalue);
            return result;
        }

        /// <summary>
        /// Uses the same lookup order as the int reader. An empty string found in a higher-priority
        /// location does not fall through to lower ones; it is replaced by defvalue.
        /// </summary>
        private  static  string  GetRegistryStringSetting(string setting, string defvalue)
        {
            string result;
            if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting))
                result = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting, defvalue);
            else if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting))
                result = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting, defvalue);
            else if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting))
                result = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting, defvalue);
            else
                result = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting, defvalue);
            if (result.Equals(string.Empty))
                result = defvalue;
            return result;
        }

        /// <summary>
        /// The default becomes 1 or 0 for the registry read. Only a stored value of exactly 1
        /// counts as true, so 2 gives false even when the default is true.
        /// </summary>
        private  static  bool    GetRegistryBoolSetting(string setting, bool defSettingValue)
        {
            int defvalue = (defSettingValue == true ? 1 : 0);
            int intResult;
            if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting))
                intResult = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting, defvalue);
            else if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting))
                intResult = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, MAIN_CONFIG_KEY, setting, defvalue);
            else if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting))
                intResult = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting, defvalue);
            else
                intResult = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, LEGACY_CONFIG_KEY, setting, defvalue);
            return (intResult == 1 ? true : false);
        }

        /// <summary>
        /// Picks the first key that exists, not the first key that has values, and returns its
        /// non-blank string values as name/value pairs. Lists are never merged across hives, so an
        /// existing but empty key under the current user hides entries under the local machine.
        /// </summary>
        private  static  List<Tuple<string, string>>  GetRegistryStringListSetting(string basekey)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            Microsoft.Win32.RegistryHive hive;
            // Path.Combine joins the registry subkey with a backslash, for example basekey
            // "LicenseServers" gives MAIN_CONFIG_KEY followed by "\LicenseServers".
            string key = Path.Combine(MAIN_CONFIG_KEY, basekey);
            if (RegistryOperations.KeyExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, key))
                hive = Microsoft.Win32.RegistryHive.CurrentUser;
            else if (RegistryOperations.KeyExists(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, key))
                hive = Microsoft.Win32.RegistryHive.LocalMachine;
            else
            {
                key = Path.Combine(LEGACY_CONFIG_KEY, basekey);
                if (RegistryOperations.KeyExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, key))
                    hive = Microsoft.Win32.RegistryHive.CurrentUser;
                else if (RegistryOperations.KeyExists(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, key))
                    hive = Microsoft.Win32.RegistryHive.LocalMachine;
                else
                    return result;
            }

            // Entries appear in the order the registry returns the value names.
            foreach (string valueName in RegistryOperations.GetValueNames(hive, Microsoft.Win32.RegistryView.Registry64, key))
            {
                string value = RegistryOperations.GetString(hive, Microsoft.Win32.RegistryView.Registry64, key, valueName, "");
                if (!string.IsNullOrWhiteSpace(value))
                    result.Add(new Tuple<string, string>(valueName, value));
            }
            return result;
        }

        /// <summary>
        /// Initializes the singleton as server side, builds a configuration and stores it through
        /// the tracing setter. forEditor skips registry loading and the clip adjustments below, so
        /// the editor sees the file as written; downloaded XML is still adjusted inside
        /// LoadConfigurationFromXmlString.
        /// </summary>
        public static void SetConfiguration(string configUri, bool forEditor=false)
        {
            ConfigurationHelper.Initialize(true);
            DesktopExtenderConfiguration newconfig = null;

            // The switch itself follows the usual lookup order and defaults to false, so URI
            // loading is the default.
            bool loadFromRegistry = GetRegistryBoolSetting("LoadConfigFromRegistry", false);
            if (loadFromRegistry && !forEditor)
            {
                Tracer.TraceInfo("Loading configurations from registry");
                newconfig = ConfigurationHelper.Instance.LoadConfigurationFromRegistry();
                // Options come from the registry but the three lists come from configUri. If that
                // load fails, the lists stay as the DesktopExtenderConfiguration constructor left
                // them.
                ConfigurationHelper.Instance.FillShortcutsAndRedirections(newconfig, configUri);
            }
            else
            {
                // An exact, case-sensitive match against "None" gives an empty but valid
                // configuration instead of trying to parse the text as a URI.
                if (configUri == EmptyConfig)
                {
                    Tracer.TraceInfo(
                        "Version of file uri handling that doesn't support passing <none> - most likely left over registry settings from a previous version");
                    newconfig = EmptyConfiguration();
                }
                else
                {
                    Tracer.TraceInfo("Loading configurations from " + configUri);
                    // LoadConfigurationFromUri never returns null, so the checks below can
                    // dereference the result even after a failed load.
                    newconfig = ConfigurationHelper.Instance.LoadConfigurationFromUri(configUri);
                    //WORKAROUND: There are weird combinations of client and server platforms with which configured VDX settings do not work as expected (like no virtual windows ordering)
                    //            So, these settings are fixed here to avoid messed up client computers
                    if (!forEditor && 
                        newconfig.ServerConfiguration.ServerOptions.ClipBehavior == ClipBehavior.individual
                        && !string.IsNullOrEmpty(newconfig.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList)
                        && newconfig.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList.Equals("*"))
                        newconfig.ServerConfiguration.ServerOptions.ClipBehavior = ClipBehavior.disabled;
                    //WORKAROUND: On some platforms session virtualization wrecks serverside paths - in conjunction with the client known issue with ClipBehavior session
                    //            These are enough reasons to prohibit it
                    if (!forEditor && newconfig.ServerConfiguration.ServerOptions.ClipBehavior == ClipBehavior.individual
                    && (Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2)))
                    {
                        Tracer.TraceInfo("ClipBehavior [Session] requires Windows 8 or higher - session virtualization disabled");
                        newconfig.ServerConfiguration.ServerOptions.ClipBehavior = ClipBehavior.session;
                        newconfig.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList = "";
                    }
                }
            }
            // The registry path skips the clip adjustments, so a registry ClipBehavior of
            // individual is stored unchanged.
            ConfigurationHelper.Instance.XXX_theConfiguration = newconfig;
        }

        /// <summary>
        /// new Uri needs an absolute URI; a relative path throws and ends up as an invalid
        /// configuration. A download whose XML fails to parse leaves result null, so the property
        /// writes below throw, and the catch plus the null check turn that into an invalid
        /// configuration.
        /// </summary>
        private DesktopExtenderConfiguration    LoadConfigurationFromUri(string configUri)
        {
            DesktopExtenderConfiguration result = null;
            try
            {
                Uri uri = new Uri(configUri);
                if (uri.Scheme != Uri.UriSchemeFile)
                {
                    //  Not a local file - download it...
                    using (WebClient wcu = new WebClient())
                    {
                        result = LoadConfigurationFromXmlString(wcu.DownloadString(configUri));
                        _configurationFileName = configUri;
                    }
                }
                else
                {   //  Local Drive
                    // The file branch passes configUri itself to ReadFromXmlFile.
                    result = ConfigurationHelper.ReadFromXmlFile(configUri);
                    _configurationFileName = configUri;
                }

                result.ConfigSettingsLoadedFromRegistry = false;
                result.ConfigSettingsUri = configUri;
                result.ShortcutsAndRedirectionConfigLoadedFrom = configUri;
                result.IsValid = true;
            }
            catch (InvalidOperationException ioex)
            {
                if (ioex.InnerException != null)
                    Tracer.TraceCritical(string.Format("Can't load configuration from <{0}>; Error: [{1}]", configUri, ioex.InnerException.ToString()));
                else
                    Tracer.TraceCritical(string.Format("Can't load configuration from <{0}>; Error: [{1}]", configUri, ioex.ToString()));
            }
            catch (Exception ex)
            {
                Tracer.TraceCritical(string.Format("Can't load configuration from <{0}>; Error: [{1}]", configUri, ex.ToString()));
            }
            // Guarantees a non-null result; failures come back as a default object with IsValid
            // false.
            if (result == null)
            {
                result = new DesktopExtenderConfiguration();
                result.IsValid = false;
            }
            return result;
        }

        /// <summary>
        /// Loads the full configuration from configUri but keeps only its three lists, so options
        /// in that file are ignored in the registry path. An invalid load leaves the target's lists
        /// as they were.
        /// </summary>
        private void FillShortcutsAndRedirections(DesktopExtenderConfiguration configuration, string configUri)
        {
            Tracer.TraceInfo("Load shortcuts and redirections from " + configUri);
            DesktopExtenderConfiguration config = LoadConfigurationFromUri(configUri);
            if (config.IsValid)
            {
                CopyShortcutsAndRedirections(config, configuration);
                configuration.ShortcutsAndRedirectionConfigLoadedFrom = configUri;
            }
            else
                Tracer.TraceWarning("Loaded shortcuts and redirections configuration is invalid");
        }

        /// <summary>
        /// Assigns the two redirection lists and the shortcut list from source to destination and
        /// leaves every other setting in destination alone. It returns false when source is invalid
        /// or an assignment throws.
        /// </summary>
        public bool CopyShortcutsAndRedirections(DesktopExtenderConfiguration source, DesktopExtenderConfiguration destination)
        {
            bool result = false;
            try
            {
                if (source.IsValid)
                {
                    destination.ServerConfiguration.ServerToClientRedirections = source.ServerConfiguration.ServerToClientRedirections;
                    destination.ClientConfiguration.ClientToServerRedirections = source.ClientConfiguration.ClientToServerRedirections;
                    destination.ServerConfiguration.ServerToClientShortcuts = source.ServerConfiguration.ServerToClientShortcuts;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        /// <summary>
        /// Unlike SetConfiguration, this does not touch the singleton, does not read the registry
        /// flag and has no editor exemption. A parse failure stores null.
        /// </summary>
        public void     SetConfigurationFromXmlString(string xmlString)
        {
            if (xmlString == EmptyConfig)
                XXX_theConfiguration = EmptyConfiguration();
            else
                XXX_theConfiguration = LoadConfigurationFromXmlString(xmlString);
        }

        /// <summary>
        /// Marked valid, so HasValidConfiguration is true and the Validate* methods filter whatever
        /// default lists the constructor creates.
        /// </summary>
        private static DesktopExtenderConfiguration EmptyConfiguration()
        {
            return new DesktopExtenderConfiguration { IsValid = true };
        }

        /// <summary>
        /// Builds options only; the shortcut and redirection lists are filled later by
        /// FillShortcutsAndRedirections. On an exception the partly filled object is returned with
        /// IsValid false.
        /// </summary>
        private    DesktopExtenderConfiguration    LoadConfigurationFromRegistry()
        {
            DesktopExtenderConfiguration result = new DesktopExtenderConfiguration();
            try
            {
                result.ConfigSettingsLoadedFromRegistry = true;    //  This is a registry - remember our source
                result.ClientConfiguration.ClientOptions.WindowKeysPassthrough = GetRegistryBoolSetting("WindowKeysPassthrough", false);
                result.ServerConfiguration.ServerOptions.IgnoreWorkspaceManager = GetRegistryBoolSetting("IgnoreWorkspaceManager", false);                                //      Should we ignore workspace manager ?
                result.ServerConfiguration.ServerOptions.EnableFileTypeRedirection = GetRegistryBoolSetting("EnableFileTypeRedirection", true);                     //      Should we activate filetype redirection ?
                result.ServerConfiguration.ServerOptions.EnableVDX = GetRegistryBoolSetting("EnableVDX", true);                                    //      Should we activate VDX ?
                result.ServerConfiguration.ServerOptions.ClipBehavior = GetRegistryClipBehaviorSetting("ClipBehavior", ClipBehavior.session);                                                //      Should we activate clipped window behavior ?
                // Always shown in this path; there is no registry value for it.
                result.ServerConfiguration.ServerOptions.ShowTrayIcon = true;                                          //      Show the tray icon
                result.ServerConfiguration.ServerOptions.EnableClientStartMenu = GetRegistryBoolSetting("EnableClientStartMenu", true);                                  //      Should the desktop extender activate the client application start menu ?
                result.ServerConfiguration.ServerOptions.EnableClientSystemTray = GetRegistryBoolSetting("EnableClientSystemTray", true);                                 //      Should the desktop extender activate the client application sytem tray ?
                result.ServerConfiguration.ServerOptions.EnableClientAppShortcuts = GetRegistryBoolSetting("EnableClientAppShortcuts", true);
                result.ServerConfiguration.ServerOptions.EnableClientDesktop = GetRegistryBoolSetting("EnableClientDesktop", true);                                    //      Should the desktop extender activate the client application server desktop ?
                result.ServerConfiguration.ServerOptions.CustomClientMenuBalloonTipTitle = GetRegistryStringSetting("CustomClientMenuBalloonTipTitle", "");                      //      If custom traytip wanted then use this setting
                result.ServerConfiguration.ServerOptions.CustomClientMenuBalloonTipText = GetRegistryStringSetting("CustomClientMenuBalloonTipText", "");                       //      If custom traytip wanted then use this setting
                result.ServerConfiguration.ServerOptions.CustomClientSystemTrayTitle = GetRegistryStringSetting("CustomClientSystemTrayTitle", "");                           //      If custom system tray title is wanted then use this setting
                result.ServerConfiguration.ServerOptions.CustomClientDesktopTitle = GetRegistryStringSetting("CustomClientDesktopTitle", "");                               //      If custom desktop title is wanted then use this setting
                result.ClientConfiguration.ClientOptions.IgnoredApplications = GetRegistryStringSetting("IgnoredApplicationsRunningOnClient", "");                  //      The list of applications that are known to be already running on the client - this is used when on enforce "None"
                result.ClientConfiguration.ClientOptions.EndClientAppsOnLogoff = GetRegistryBoolSetting("EndClientAppsOnLogoff", false);                                   //      Possibility to stop all client side redirected apps or shortcut applications on client session logoff
                result.ClientConfiguration.ClientOptions.HideClientTaskbar = GetRegistryAutodetectYesNoSetting("HideClientTaskbar", AutodetectYesNo.autodetect);                                    //      When this flag is set to 'Autodetect' the client side desktop extender checks for applications who on conflict with the client taskbar auto-hidin behavior - this will be a force taskbar always on in this case
                result.ClientConfiguration.ClientOptions.DetectAlreadyRunningClientApps = GetRegistryAutodetectYesNoSetting("DetectAlreadyRunningClientApps", AutodetectYesNo.autodetect); //      Whether the client enforces non-system default behavior when new ClientApps come in - system default behavior in this case would bring up the taskbar occasionally, as there are applications who do so as well
                result.ClientConfiguration.ClientOptions.NoVirtualZOrderClientAppList = GetRegistryStringSetting("NoVirtualZOrderClientAppList", "");                       //      Applications that want not to be reordered in B-Z order when virtually stacked - '*' to disable it completely; disabling it prevents explorer crashs when using openfile/savefile mixture of apps
                result.ConfigSettingsUri = string.Empty;
                result.ShortcutsAndRedirectionConfigLoadedFrom = string.Empty;
                // Default true means autodetect; a stored 0 switches to using the explicit server
                // list.
                result.LicenseConfiguration.LicenseServersFindMode = (GetRegistryBoolSetting("LicenseServersAutodetect", true) ? AutodetectOrList.autodetect : AutodetectOrList.list);
                // Only the value data becomes a server name; value names are ignored. Example: a
                // value named "1" holding "srv1" adds a LicenseServer named "srv1".
                foreach (var listentry in GetRegistryStringListSetting("LicenseServers"))
                    result.LicenseConfiguration.LicenseServers.Add(new LicenseServer { Name = listentry.Item2 });
                result.IsValid = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceCritical("Error in configuration settings");
                ExceptionHandler.HandleException(ex);
                result.IsValid = false;
            }
            return result;
        }

        /// <summary>
        /// Writes to the name recorded by the last successful URI load.
        /// </summary>
        public  bool    SaveConfiguration()
        {
            return SaveConfiguration(_configurationFileName);
        }

        /// <summary>
        /// Returns false on any exception; the failure is traced and handed to the exception
        /// handler.
        /// </summary>
        public  bool    SaveConfiguration(string configFilename)
        {
            bool result = false;
            try
            {
                WriteToXmlFile(configFilename);
                result = true;
            }
            catch (Exception ex)
            {
                Tracer.TraceCritical("Can't save configuration to <{0}>", configFilename);
                ExceptionHandler.HandleException(ex);
            }
            return result;
        }

        private  static  DesktopExtenderConfiguration   ReadFromXmlFile(string configFilename)
        {
            // The reader is disposed after deserializing; parse errors propagate to the caller.
            using (StreamReader reader = File.OpenText(configFilename))
                return Deserialize(reader);
        }

        private  static  DesktopExtenderConfiguration   ReadFromXmlString(string xml)
        {
            using (StringReader reader = new StringReader(xml))
                return Deserialize(reader);
        }

        /// <summary>
        /// Creates or truncates the file and writes the current configuration with the shared
        /// serializer; exceptions propagate to SaveConfiguration.
        /// </summary>
        private void WriteToXmlFile(string configFilename)
        {
            using (StreamWriter writer = File.CreateText(configFilename))
            {
                writer.AutoFlush = true;

                _serializer.Serialize(writer, XXX_theConfiguration);

                writer.Close();
            }
        }

        private string WriteToXmlString()
        {
            return WriteToXmlString(XXX_theConfiguration);
        }

        /// <summary>
        /// A StringWriter reports UTF-16 as its encoding, so the XML declaration in the returned
        /// string says utf-16 whatever encoding is later used to store it.
        /// </summary>
        public  static  string WriteToXmlString(DesktopExtenderConfiguration config)
        {
            string result = "";
            using (StringWriter writer = new StringWriter())
            {
                _serializer.Serialize(writer, config);
                writer.Flush();
                result = writer.GetStringBuilder().ToString();
            }
            return result;
        }

        /// <summary>
        /// The caller owns the writer and must flush and dispose it.
        /// </summary>
        private void WriteToWriter(TextWriter writer)
        {
            _serializer.Serialize(writer, XXX_theConfiguration);
        }

        /// <summary>
        /// Throws InvalidOperationException for malformed XML or a root element that does not
        /// match; the callers catch it.
        /// </summary>
        private static DesktopExtenderConfiguration Deserialize(TextReader reader)
        {
            return (DesktopExtenderConfiguration)_serializer.Deserialize(reader);
        }

        /// <summary>
        /// Creates or overwrites a sample configuration file
        /// </summary>
        public  static  void CreateASampleConfigurationFile()
        {
            Shortcut scTest;
            NamedSecurityItem nsi;
            Redirection redTest;

            try
            {
                DesktopExtenderConfiguration result = new DesktopExtenderConfiguration();

                // Create a new serializer
                XmlSerializer ser =
                    new XmlSerializer(typeof(DesktopExtenderConfiguration));

                // The fixed input file must already exist; otherwise the catch below ends the
                // method with nothing written.
                using (FileStream fs = File.OpenRead(@"c:\temp\config.xml"))
                {
                    result = (DesktopExtenderConfiguration)ser.Deserialize(fs);
                }

                result.ClientConfiguration.ClientOptions.HideClientTaskbar = AutodetectYesNo.autodetect;
                result.ClientConfiguration.ClientOptions.EndClientAppsOnLogoff = true;
                result.ClientConfiguration.ClientOptions.WindowKeysPassthrough = true;
                result.ServerConfiguration.ServerOptions.DisableScreenSaver = true;

                // The sample shortcut turns on availability checking and both group and user
                // restrictions, so it exercises both the location and the security filters.
                scTest = new Shortcut
                {
                    Arguments = "-w params",
                    ClientExecutablePath = "C:\\Windows\\Notepad.exe",
                    Icon = "C:\\Windows\\Notepad.exe",
                    Location = "CLIENT_DESKTOP",
                    ShortcutName = "Baaa",
                    ClientWorkingDirectory = "C:\\private"
                };
                scTest.CreateCondition.CheckAppAvailability = true;
                nsi = new NamedSecurityItem { Name = "SAMPLEUSER" };
                scTest.CreateCondition.AllowedUserGroups.Add(nsi);
                scTest.CreateCondition.AllowedUserNames.Add(new NamedSecurityItem { Name = "SAMPLEUSER" });
                result.ServerConfiguration.ServerToClientShortcuts.Add(scTest);

                // The sample redirection has two verbs and keeps its default create condition.
                redTest = new Redirection { FileType = ".blah" };
                redTest.Verbs.Add("open");
                redTest.Verbs.Add("bim");
                result.ServerConfiguration.ServerToClientRedirections.Add(redTest);

                // Round trip in memory; the result is discarded, and only a serialization or parse
                // exception matters here.
                using (MemoryStream i = new MemoryStream())
                {
                    ser.Serialize(i, result);
                    i.Position = 0;
                    ser.Deserialize(i);
                }

                // Create a new serializer
                XmlSerializer ser2 = new XmlSerializer(typeof(DesktopExtenderConfiguration));
                // Serialize the object and close the TextWriter:
                StreamWriter textWriter = File.CreateText(@"c:\temp\outconfig.xml");
                // Writes the sample with a separately created serializer rather than the shared
                // one.
                ser2.Serialize(textWriter, result);
                textWriter.Flush();
                textWriter.Close();
                // Reading the written file back makes an unparsable result throw, which the catch
                // below absorbs.
                StreamReader reader1 = File.OpenText(@"c:\temp\outconfig.xml");
                DesktopExtenderConfiguration result1 = (DesktopExtenderConfiguration)ser2.Deserialize(reader1);
                reader1.Close();
            }
            catch (Exception e)
            {
            }
        }
    }
}
