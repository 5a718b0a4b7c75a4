using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Text;
using GalvoMex;
using GalvoMex.ExceptionHandling;
using GalvoMex.Diagnostics.Tracing;
using System.IO;
using GalvoMex.Properties;

namespace GalvoMex
{
    /// <summary>
    /// Use methods in this class to set up 
    /// default configuration for exceptions handling and logging.
    /// </summary>
    public static class ExceptionsAndLoggingConfiguration
    {
        /// <summary>
        /// Sets up default configuration for exceptions handling and logging.
        /// </summary>
        /// <param name="options">Indicates setup options. If the options are not set,
        /// default values from <see cref="ConfigOptions.Default"/> will be used.</param>
        public static void Setup(ConfigOptions options)
        {
            // Setup runs at most once per process; a second call throws before any handler or sink
            // is touched, so subscriptions and loggers are never registered twice.
            if (_issetup)
            {
                throw new InvalidOperationException(
                    Resources.ExceptionsAndLoggingConfiguration_ispossibletosetupusingthismethodonlyonce);
            }

            // The flag is set before any work, so a Setup that fails partway still counts as done
            // and cannot be retried.
            _issetup = true;

            // A null options object falls back to the parameterless ConfigOptions, which uses the
            // default registry locations, an empty prefix and the trace logger.
            if (options == null)
            {
                options = new ConfigOptions();
            }

            // Added before the sinks and loggers are rebuilt, so the handler is already subscribed
            // while the rest of the setup runs.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            ExceptionHandler.IncludeCallStack = true;
            ExceptionHandler.IncludeFullStacktrace = true;
            ExceptionHandler.IncludeTimestamp = true;

            // Sinks are cleared first so that the event log sink is the only one afterwards,
            // whatever was registered earlier.
            ExceptionHandler.ClearExceptionSinks();
            ExceptionHandler.AddExceptionSink<EventLogExceptionSink>();

            // Loggers are removed before any are added, so only the trace logger and file logger
            // configured here remain.
            Tracer.RemoveAllLoggers();
            if (options.IncludeELROVANTraceLogger)
            {
                Tracer.AddELROVANTraceLogger(Tracer.LogSeverity.Info);
            }

            // When the registry value is missing, logging defaults to off and Setup ends here
            // without creating a file logger or setting LogLocation.
            var loggingEnabled = RegistryOperations.GetBooleanFromDWord(
                options.RegistryLocations,
                Constants.REGISTRYKEY_SOFTWARE_ELROVAN_LOGGINGOPTIONS,
                false);

            if (!loggingEnabled)
            {
                return; // No Logging required
            }

            // Declared outside the try so the catch can add the path it had reached to the error
            // message; it stays empty if the failure happens before the path is built.
            var logFilepath = "";

            try
            {
                // A missing level defaults to 1; ToAnEnum falls back to Debug when the value does
                // not map to a severity.
                var logLevel = RegistryOperations.GetDWord(
                    options.RegistryLocations,
                    Constants.REGISTRYKEY_SOFTWARE_ELROVAN_LOGGINGOPTIONS,
                    1);
                    var logSeverity = logLevel.ToAnEnum(Tracer.LogSeverity.Debug);

                var logDirectory = 
                    RegistryOperations.GetString(
                    options.RegistryLocations,
                    Constants.REGISTRYKEY_SOFTWARE_ELROVAN_LOGGINGOPTIONS,
                    string.Empty);

                // A configured folder that does not exist is reported and discarded, so logging
                // goes to the temp folder instead of failing.
                if (logDirectory != string.Empty
                    && !FolderOperations.FolderExists(logDirectory))
                {
                    Tracer.TraceWarning(
                        Resources.ExceptionsAndLoggingConfiguration_LogDirectoryCouldNotBeFound + logDirectory);

                    logDirectory = string.Empty;
                }

                if (string.IsNullOrWhiteSpace(logDirectory))
                {
                    // Did not find a logfilepath provided, so set it default here
                    logDirectory = Path.GetTempPath();
                }

                // Static property which will be used for logging in FileLogger below.
                LogLocation = logDirectory;

                // Session, id and username keep these defaults when reading them throws, so the
                // file name can still be built.
                int session = 0, id = 0;
                string username = "";
                try
                {
                    // Dollar signs are stripped from the user name before it becomes part of the
                    // file name.
                    username = Environment.UserName.Replace(@"$", "");
                }
                catch
                {
                }

                try
                {
                    var currentProcess = Process.GetCurrentProcess();
                    session = currentProcess.SessionId;
                    id = currentProcess.Id;
                }
                catch
                {
                }

                // The format places session, process id, user name and the current time in slots 0
                // to 3 after the prefix, so concurrent sessions and processes write to separate
                // files; dollar signs in the prefix become underscores.
                var filename = string.Format(
                    options.LogfilePrefixName.Replace(@"$", "_") + Resources.naming_Date_Location,
                    session,
                    id,
                    username,
                    DateTime.Now);

                logFilepath = Path.Combine(logDirectory, filename);
                var logger = new FileLogger(logFilepath, true)
                {
                    SeverityThreshhold = logSeverity
                };
                Tracer.AddLogger(options.FileloggerName, logger);
            }
            catch (Exception ex)
            {
                // Any failure while building the file logger goes to the exception sinks rather
                // than out of Setup; the handlers and trace logger configured above stay in place.
                ExceptionHandler.HandleException(
                    ex,
                    Resources.ExceptionsAndLoggingConfiguration_Exception_occured_during_defaultConfigurationSetup + logFilepath);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The runtime may raise a non-Exception object; it is wrapped so its text can still be
            // traced, and a null object yields an empty string in the message.
            var ex = e.ExceptionObject as Exception;
            if (ex == null)
            {
                ex = new Exception(String.Format(WinTabResources.UnhandledExceptionOccured,
                                                    e.ExceptionObject ?? ""));
            }

            Tracer.TraceError(ex.ToString());
        }

        /// <summary>
        /// Location where log file can be found
        /// </summary>
        public static string LogLocation { get; private set; }

        /// <summary>
        /// Holds configuration options for
        /// <see cref="ExceptionsAndLoggingConfiguration"/> setup.
        /// </summary>
        public class ConfigOptions
        {
            /// <summary>
            /// Registry locations which will be queried in order when we look for registry values.
            /// </summary>
            public static IEnumerable<RegistryLocation> DefaultRegistryLocations
            {
                // Locations are yielded in the order they are searched: machine-wide, then the
                // 32-bit view, then the current user.
                get
                {
                    yield return RegistryLocation.LocalMachine_Software;
                    yield return RegistryLocation.LocalMachine_Software_Wow6432Node;
                    yield return RegistryLocation.CurrentUser;
                }
            }

            /// <summary>
            /// Gets custom (product-specific) registry locations.
            /// </summary>
            /// <param name="productRegistryKey">
            /// Product registry key. This key will replace "Software\ELROVAN" key in the registry.
            /// </param>
            /// <returns></returns>
            public static IEnumerable<RegistryLocation> GetCustomRegistryLocations(string productRegistryKey)
            {
                // Same order as DefaultRegistryLocations, with the product key in place of the
                // Software\ELROVAN key.
                yield return new RegistryLocation(RegistryHive.LocalMachine, productRegistryKey);
                yield return new RegistryLocation(RegistryHive.LocalMachine, @"Software\Wow6432Node\" + productRegistryKey);
                yield return new RegistryLocation(RegistryHive.CurrentUser, productRegistryKey);
            }

            /// <summary>
            /// Each read returns a new instance, so changes made to it never affect later callers.
            /// </summary>
            public static ConfigOptions Default
            {
                get
                {
                    return new ConfigOptions();
                }
            }

            /// <summary>
            /// Registy values will be searched in these locations (in this order).
            /// </summary>
            public IEnumerable<RegistryLocation> RegistryLocations { get; private set; }

            /// <summary>
            /// Indicates whether "ELROVAN Trace" Windows Event Logger should be added to diagnostics service.
            /// </summary>
            public bool IncludeELROVANTraceLogger { get; set; }

            /// <summary>
            /// Indicates prefix name of logfile.
            /// </summary>
            public string LogfilePrefixName { get; set; }

            /// <summary>
            /// Name under which the log file logger will be added to logger collection in <see cref="Tracer"/>. 
            /// </summary>
            public string FileloggerName
            {
                get { return _fileloggerName; }
                set { _fileloggerName = value; }
            }

            /// <summary>
            /// Used as the logger's name when Setup adds the file logger to Tracer.
            /// </summary>
            string _fileloggerName = @"FileLogger";

            /// <summary>
            /// Initializes new instance of <see cref="ConfigOptions"/>.
            /// </summary>
            public ConfigOptions(bool includeELROVANTraceLogger,
                string logfilePrefixName,
                IEnumerable<RegistryLocation> registryLocations)
            {
                IncludeELROVANTraceLogger = includeELROVANTraceLogger;
                LogfilePrefixName = logfilePrefixName;
                RegistryLocations = registryLocations;
            }

            /// <summary>
            /// Initializes new instance of <see cref="ConfigOptions"/> using 
            /// default registry locations collection.
            /// </summary>
            public ConfigOptions(bool includeELROVANTraceLogger, string logfilePrefixName)
                : this(includeELROVANTraceLogger, logfilePrefixName, DefaultRegistryLocations)
            { }
            /// <summary>
            /// Initializes new instance of <see cref="ConfigOptions"/> using 
            /// includes ELROVANTraceLogger as default.
            /// </summary>
            public ConfigOptions(
                string logfilePrefixName,
                IEnumerable<RegistryLocation> registryLocations)
                : this(true, logfilePrefixName, registryLocations)
            { }

            /// <summary>
            /// Initializes new instance of <see cref="ConfigOptions"/> using 
            /// Default logfile prefix and specifying whether to include ELROVANTraceLogger.
            /// </summary>
            public ConfigOptions(bool includeELROVANTraceLogger,
                IEnumerable<RegistryLocation> registryLocations)
                : this(includeELROVANTraceLogger, "", registryLocations)
            { }

            /// <summary>
            /// Initializes new instance of <see cref="ConfigOptions"/> using 
            /// Default logfile prefix and includes ELROVANTraceLogger as default.
            /// </summary>
            public ConfigOptions(IEnumerable<RegistryLocation> registryLocations)
                : this(true, "", registryLocations)
            { }

            /// <summary>
            /// Initializes new instance of <see cref="ConfigOptions"/> using
            /// default logfile prefix, and uses the default
            /// registry locations.
            /// </summary>
            public ConfigOptions()
                : this(true, "", DefaultRegistryLocations)
            { }
        }

        /// <summary>
        /// Contains constants reused within <see cref="ExceptionsAndLoggingConfiguration"/>.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Represents ELROVAN registry key.
            /// </summary>
            public const string REGISTRYKEY_SOFTWARE_ELROVAN = @"Software\ELROVAN";

            /// <summary>
            /// Represents logging options registry key.
            /// </summary>
            public const string REGISTRYKEY_SOFTWARE_ELROVAN_LOGGINGOPTIONS = REGISTRYKEY_SOFTWARE_ELROVAN + @"\LoggingOptions";
        }

        private static bool _issetup = false;
    }
}
