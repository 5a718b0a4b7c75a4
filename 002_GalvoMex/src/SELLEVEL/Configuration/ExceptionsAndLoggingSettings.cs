using System;
using System.Text;
using Microsoft.Win32;
using GalvoMex;
using System.IO;
using GalvoMex.ExceptionHandling;
using System.Diagnostics;
using GalvoMex.Diagnostics.Tracing;

namespace SELLEVEL.Configuration
{
    public static class ExceptionsAndLoggingSettings
    {
        private const int DefaultTimer = 50;

        [Conditional("DEBUG")]
        public static void ConditionallyDebuggerBreak()
        {
            if (System.Diagnostics.Debugger.IsAttached)
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// This returns a <b>positive integer value</b> indicating the timeout used
        /// around any event log entry timing code.
        /// </summary>
        public static int Milliseconds
        {
            get
            {
                // The user value wins unless it equals DefaultTimer; only then is the machine
                // value read, so a user cannot force 50 over a different machine setting.
                int result = RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64, ey.acf(56599), ey.acf(21900), DefaultTimer);
                if (result == DefaultTimer)
                    result = RegistryOperations.GetDWord(RegistryHive.LocalMachine, RegistryView.Registry64, ey.acf(20503), ey.acf(21900), DefaultTimer);
                // this can't be set to zero, so if it is zero, use DefaultTimer
                if (result == 0)
                    result = DefaultTimer;

                return result;
            }
        }

        public static bool EnableMicroLogging
        {
            get
            {
                // Non-short-circuit OR, so both hives are always read; a value of 1 in either
                // enables micro logging, and any other value counts as off.
                return 1 == RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64, ey.acf(56599), ey.acf(21915), 0 /* enable-micro-logging, disabled by default */) |
                     1 == RegistryOperations.GetDWord(RegistryHive.LocalMachine, RegistryView.Registry64, ey.acf(64099), ey.acf(21915), 0);
            }
        }

        public static string LogLocation { get; private set; }

        /// <summary>
        /// Set ups up the exception handling <b>and</b> setups the logging for file sinks and so forth.
        /// </summary>
        public static void Setup(string prefixName = "VDX", bool includeELROVANTraceLogger = true)
        {
            // Sinks and loggers are cleared first so calling Setup more than once does not stack
            // duplicate handlers or file loggers.
            GalvoMex.ExceptionHandler.ClearExceptionSinks();
            GalvoMex.ExceptionHandler.AddExceptionSink(new EventLogExceptionSink());
            // add on a message box exception handler when enabled
            if (1 == RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64, ey.acf(56599), ey.acf(21932), 0))
                GalvoMex.ExceptionHandler.AddExceptionSink(new MessageBoxExceptionSink());
            GalvoMex.ExceptionHandler.IncludeFullStacktrace = true;

            Tracer.RemoveAllLoggers();
            GalvoMex.Tracer.AddELROVANTraceLogger(Tracer.LogSeverity.Info);

            // version logging - only activates when desired, by its name being recorded
            if (1 == RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64, ey.acf(56599), ey.acf(63745), 0 /* enable-version-logging, disabled by default */) |
                     1 == RegistryOperations.GetDWord(RegistryHive.LocalMachine, RegistryView.Registry64, ey.acf(64099), ey.acf(63745), 0))
            {
                string fileName = "";
                try
                {
                    // Severity defaults to 1 when unset; ToAnEnum falls back to Debug when the
                    // stored number does not convert.
                    Tracer.LogSeverity severity = RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64, ey.acf(56599), ey.acf(63758), 1).ToAnEnum(Tracer.LogSeverity.Debug);
                    string logFileLocation = RegistryOperations.GetString(RegistryHive.CurrentUser, RegistryView.Registry64, ey.acf(56599), ey.acf(63777), "");
                    // and if that didn't work it is worked up in HKLM.
                    if (string.IsNullOrWhiteSpace(logFileLocation))
                        logFileLocation = RegistryOperations.GetString(RegistryHive.LocalMachine, RegistryView.Registry64, ey.acf(64099), ey.acf(63777), "");
                    // check that the directory exists
                    if (!string.IsNullOrWhiteSpace(logFileLocation) && !Directory.Exists(logFileLocation))
                    {
                        Tracer.TraceWarning(ey.acf(63793) + logFileLocation);
                        logFileLocation = "";
                    }
                    // use the default if nothing is defined
                    if (string.IsNullOrWhiteSpace(logFileLocation))
                        logFileLocation = Path.GetTempPath(); // C:\Users\<username>\AppData\Local\Temp
                    // LogLocation is set only when version logging is enabled and reaches this
                    // point; otherwise it stays null.
                    LogLocation = logFileLocation;

                    int sessionId = 0;
                    int processId = 0;
                    // name based upon session id
                    // get the process id
                    string userName = "";
                    // A failure reading the user name leaves it empty rather than stopping trace
                    // file creation.
                    try
                    {
                        userName = System.Environment.UserName.Replace(ey.acf(49894), "");
                    }
                    catch
                    {
                    }
                    // If the process query fails, session and process id both stay 0 in the file
                    // name.
                    try
                    {
                        Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                        sessionId = currentProcess.SessionId;
                        processId = currentProcess.Id;
                    }
                    catch
                    {
                    }
                    // The format string gets the session id, process id, user name and current
                    // time as arguments 0 to 3, so two processes or sessions writing to the same
                    // folder get separate trace files.
                    string traceFileName = string.Format(prefixName.Replace(ey.acf(49894), ey.acf(63956)) + ey.acf(63958), sessionId, processId, userName, DateTime.Now);
                    fileName = Path.Combine(logFileLocation, traceFileName);
                    // deleteIfExists clears any existing file of the same name, which the time in
                    // the name makes unlikely.
                    FileLogger fileLogger = new FileLogger(fileName, deleteIfExists: true) { SeverityThreshhold = severity };
                    Tracer.AddLogger(ey.acf(22125), fileLogger);
                    Tracer.TraceDebug(ey.acf(22082), ey.acf(39433), AssemblyInfoFactory.ForExecutingAssembly().InformationalVersion);
                    string version = (string)Microsoft.Win32.Registry.GetValue(ey.acf(22134), ey.acf(22070), "");
                    if (!string.IsNullOrEmpty(version))
                        Tracer.TraceInfo(ey.acf(22210), version);
                    Tracer.TraceInfo(ey.acf(22233),
                        System.Environment.OSVersion.Version.Major,
                        System.Environment.OSVersion.Version.Minor);
                }
                catch (Exception ex)
                {
                    // fileName stays empty if the failure happened before the path was built, so
                    // the message may show no path.
                    ExceptionHandler.HandleException(ex, ey.acf(22253) + fileName + ey.acf(22260));
                }
            }
        }
    }
}
