using GalvoMex.Diagnostics.Tracing;
using GalvoMex.ExceptionHandling;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace GalvoMex
{
    /// <summary>
    /// This class takes care of setting up the ELROVAN Exceptions and Logging Framework for usage.
    /// It's tightly coupled with the ExceptionHandler, Tracer classes and other configuration helpers.
    /// It's absolutely essential that it's called in with Setup(..) as the first call in the application, and only once.
    /// </summary>
    public static partial class ExceptionsAndLoggingConfiguration
    {


        /// <summary>
        /// Must run once, before any other logging call; a second call throws, and the flag is set
        /// before any work so a failing setup still counts as done.
        /// </summary>
        public static void Setup(ConfigOptions options)
        {
            if (_issetup)
            {
                throw new InvalidOperationException("ExceptionsAndLoggingConfiguration: Calling setup again after already being setup before is not allowed!");
            }
            _issetup = true;

            //Configure... for later usage.
            if (options == null)
            {
                // A null options argument falls back to the defaults: trace logger on, prefix
                // "NoProductName", default registry locations.
                options = new ConfigOptions();
            }

            //Hook into unhandled exceptions, a way to log such later
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            //Set some defaults for this class
            ExceptionHandler.IncludeCallStack = true;
            // These handler defaults are forced on every setup, overriding anything set earlier.
            ExceptionHandler.IncludeFullStacktrace = true;
            ExceptionHandler.IncludeTimestamp = true;

            // Setup starts from an empty logger list, so loggers added before this call are
            // dropped.
            Tracer.RemoveAllLoggers();

            //Possibly include a Tracer logger that will log to the same Trace logging system. By doing so,traceing on level medium also traces to the backing Trace message queue, which can be read by external applications suhc as DebugView.exe or RDA trace viewers.
            if (options.IncludeELROVANTraceLogger)
            {
                Tracer.AddELROVANTraceLogger(Tracer.LogSeverity.Info);
            }

            //Configure the ExceptionHandler to use, so that we can log exceptions nicely when we discover some
            ExceptionHandler.ClearExceptionSinks();
            // Sinks are cleared first, so after setup the event log sink is the only exception
            // sink.
            ExceptionHandler.AddExceptionSink<EventLogExceptionSink>();


            //Read config about file logging
            bool isFileLoggingEnabled = RegistryOperations.GetBooleanFromDWord(options.RegistryLocations, CurrentProcessFileLoggingEnabledRegistryValueName, false);
            // File logging is off unless the registry enables it; a missing value counts as false.
            if (isFileLoggingEnabled)
            {
                string logFilePath = "";
                try
                {
                    // A missing level value reads as 1; a value outside the enum becomes Debug.
                    int dword = RegistryOperations.GetDWord(options.RegistryLocations, DefaultLoggingLevelRegistryValueName, 1);

                    Tracer.LogSeverity defaultLoggingLevel = dword.ToAnEnum<Tracer.LogSeverity>(Tracer.LogSeverity.Debug);

                    string logLocation = RegistryOperations.GetString(options.RegistryLocations, CurrentProcessLogfileLocationRegistryValueName, String.Empty);
                    // A configured folder that cannot be found is reported and replaced by the
                    // temp folder rather than failing setup.
                    if (!String.IsNullOrWhiteSpace(logLocation) && !FolderOperations.FolderExists(logLocation))
                    {
                        Tracer.TraceWarning("ExceptionsAndLoggingConfiguration.Setup: Unable to locate or access folder for logfile writing, reverting to default temp-location: " + logLocation);
                        logLocation = String.Empty;
                    }

                    if (String.IsNullOrWhiteSpace(logLocation))
                    {
                        logLocation = Path.GetTempPath();
                    }

                    // Published only after the folder is settled, so this never holds an unchecked
                    // path.
                    LogLocation = logLocation;


                    // Zeros and an empty name stay in the file name when the lookups below fail;
                    // the failures are swallowed on purpose.
                    int sessionId = 0, processId = 0;
                    string username = "";
                    try
                    {
                        // "$" is removed from the user name (as in machine accounts ending in
                        // "$"), so "HOST$" becomes "HOST".
                        username = Environment.UserName.Replace("$", "");
                    }
                    catch { }
                    try
                    {
                        Process process = Process.GetCurrentProcess();
                        sessionId = process.SessionId;
                        processId = process.Id;
                    }
                    catch { }


                    //This sets the logger...
                    string logName = string.Format((options.LogfilePrefixName.Replace("$", "!")) + "_{0}_{1}_{2}_{3:yyyy-MM-dd}", sessionId, processId, username, DateTime.Now);
                    // With prefix "Tool", session 1, process 4242 and user "bob", the name is
                    // "Tool_1_4242_bob_2024-05-01"; a "$" in the prefix becomes "!" first. The
                    // date comes from DateTime.Now, so a new day gives a new file name.
                    logFilePath = Path.Combine(logLocation, logName);


                    FileLogger fileLogger = new FileLogger(logFilePath, true)
                    {
                        SeverityThreshhold = defaultLoggingLevel
                    };


                    Tracer.AddLogger(options.FileloggerName, fileLogger);
                }
                catch (Exception ex)
                {
                    // Any failure here leaves the other loggers and sinks in place; logFilePath is
                    // empty if the failure came before the name was built.
                    ExceptionHandler.HandleException(ex, "ExceptionsAndLoggingConfiguration.Setup: Unable to set up file logging to '" + logFilePath + "'.");
                }
            }
        }

        /// <summary>
        /// This method is hooked into .NET unhandled exceptions at setup, and we use it to log such exceptions to the same concepts as structured ecxeptions
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so a wrapper carrying its text is traced
            // instead.
            Exception exception = e.ExceptionObject as Exception;

            // First, ommit nulls...
            if (exception == null)
            {
                //Some creative constructor (not an Exception), as we were unable to parse the original
                exception = new Exception(String.Format("The original unhandled exception was not of type 'Exception', but '{0}'!", (e.ExceptionObject ?? "unknown")));
            }

            // Only traced; this handler does not stop the process from ending.
            Tracer.TraceError(exception.ToString());
        }


        // Statics and other hard-coded field values that we need
        private static bool _issetup = false;
        /// <summary>
        /// Null until setup enables file logging; then the folder the log file goes to.
        /// </summary>
        public static string LogLocation { get; private set; }


        #region Configuration options



        /// <summary>
        /// Options read once by Setup; changing them afterwards has no effect.
        /// </summary>
        public class ConfigOptions
        {
            public ConfigOptions(bool includeELROVANTraceLogger, string logfilePrefixName, IEnumerable<RegistryLocation> registryLocations)
            {
                IncludeELROVANTraceLogger = includeELROVANTraceLogger;
                LogfilePrefixName = logfilePrefixName;
                RegistryLocations = registryLocations;
            }
            /// <summary>
            /// Constructors that omit values use true for the trace logger, "NoProductName" for the
            /// prefix and DefaultRegistryLocations.
            /// </summary>
            public ConfigOptions(bool includeELROVANTraceLogger, string logfilePrefixName) : this(includeELROVANTraceLogger, logfilePrefixName, DefaultRegistryLocations)
            { }
            public ConfigOptions(string logfilePrefixName, IEnumerable<RegistryLocation> registryLocations) : this(true, logfilePrefixName, registryLocations)
            { }
            public ConfigOptions(bool includeELROVANTraceLogger, IEnumerable<RegistryLocation> registryLocations) : this(includeELROVANTraceLogger, "NoProductName", registryLocations)
            { }
            public ConfigOptions(IEnumerable<RegistryLocation> registryLocations) : this(true, "NoProductName", registryLocations)
            { }
            public ConfigOptions() : this(true, "NoProductName", DefaultRegistryLocations)
            { }

            /// <summary>
            /// The locations that will be processed in order, during setup of the exception and logging framework
            /// </summary>
            public static IEnumerable<RegistryLocation> DefaultRegistryLocations
            {
                get
                {
                    // The shared key is yielded first, ahead of the product key.
                    yield return Constants.REGISTRYKEY_SOFTWARE_ELROVAN_LOGGINGOPTIONS;
                    yield return CurrentAssemblyProductNameRegistrySubKey;

                }
            }
            public static IEnumerable<RegistryLocation> GetCustomRegistryLocations(string productRegistryKey)
            {
                yield return Constants.REGISTRYKEY_SOFTWARE_ELROVAN_LOGGINGOPTIONS;
                yield return GetCurrentAssemblyProductNameRegistrySubKey(productRegistryKey);
            }

            /// <summary>
            /// Read-only after construction; Setup passes it unchanged to each registry read.
            /// </summary>
            public IEnumerable<RegistryLocation> RegistryLocations { get; private set; }
            public bool IncludeELROVANTraceLogger { get; set; }
            public string LogfilePrefixName { get; set; }

            private string _fileloggerName = "ProductDefaultFileLogger";
            public string FileloggerName
            {
                get
                {
                    return _fileloggerName;
                }
                set
                {
                    _fileloggerName = value;
                }
            }

            /// <summary>
            /// Returns a new instance on every get, so changes to one do not affect the next.
            /// </summary>
            public static ConfigOptions Default
            {
                get
                {
                    return new ConfigOptions();
                }
            }
        }


        public static class Constants
        {
            public const string REGISTRYKEY_SOFTWARE_ELROVAN = @"Software\ELROVAN";
            public const string REGISTRYKEY_SOFTWARE_ELROVAN_LOGGINGOPTIONS = @"Software\ELROVAN\LoggingOptions";
        }

        #endregion
    }
}
