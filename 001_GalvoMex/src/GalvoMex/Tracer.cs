using System;
using System.Reflection;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics;
using GalvoMex.Diagnostics.Tracing;
using GalvoMex.Diagnostics;
using GalvoMex.Collections;

namespace GalvoMex
{
    abstract public class Tracer : IDisposable, GalvoMex.Diagnostics.ILogger
    {
        #region Enclosed data structures

        protected class LogEntry
        {
            public LogEntry(int threadID)
            {
                // The time is taken on the calling thread when the entry is created, before it is
                // queued.
                Timestamp = DateTime.Now;
                ThreadID = threadID;
            }

            public DateTime Timestamp { get; private set; }
            public Tracer.LogSeverity Severity { get; set; }
            public string Message { get; set; }
            public string Category { get; set; }
            public string CallerType { get; set; }
            public string CallerMethod { get; set; }
            public string ProcessName { get; private set; }
            public string Version { get; set; }
            public int ProcessID { get; set; }
            public int ThreadID { get; set; }
            public string MachineName { get; set; }
            public string UserName { get; set; }

            private bool _initialized = false;
            public static void FillDiagnostics(Tracer.LogEntry entry)
            {
                // The guard makes filling run once per entry. A second call leaves the caller,
                // category and process details unchanged.
                if (entry._initialized == false)
                {
                    // Determine the entity calling the log.
                    MethodBase originalMethod = MethodInfo.GetCurrentMethod();
                    Type parentType = originalMethod.DeclaringType;

                    // Iterate over the stack until we find the first method whose declaring type is not one of the
                    // logging types.
                    int depth = 1;
                    MethodBase method;
                    StackFrame frame;
                    while (true)
                    {
                        // Depth 1 is the method that called FillDiagnostics. Each pass moves one
                        // frame further out.
                        frame = new StackFrame(depth);
                        method = frame.GetMethod();
                        depth++;
                        // Frames are skipped while they belong to LogEntry or to a type that
                        // Tracer can be assigned to, such as this class itself. The
                        // first frame outside them is the code that called one of the Trace
                        // methods. Types derived from this class are not skipped.
                        if (method.DeclaringType != parentType && !(method.DeclaringType.IsAssignableFrom(typeof(Tracer))))
                        {
                            break;
                        }
                    }

                    // Need to grab full name in the event of an overloaded method.
                    StackTrace trace = new StackTrace(frame);
                    // The frame is turned into stack-trace text because that text carries the
                    // parameter types, which tell overloads apart. A MethodBase name alone does
                    // not.
                    string fullMethod = DeobfuscationSupport.Map(trace.ToString());

                    // The category is only worked out when the caller passed the lookup sentinel.
                    // An explicit category is kept as given.
                    bool autodetect = (entry.Category == CAT_LOOKUP);

                    entry.CallerMethod = fullMethod.Trim();
                    entry.CallerType = method.DeclaringType.ToString().Trim();
                    if (autodetect)
                    {
                        // Attempt to automatically determine the category based on the caller's declaring type.
                        string category;
                        // The declaring type must match exactly. Associations are not inherited by
                        // derived types.
                        if (_TypeCategoryAssociations.TryGetValue(method.DeclaringType, out category))
                        {
                            // We have found a category to associate with the calling type.
                            entry.Category = category;
                        }
                        else
                        {
                            // We could not automatically associate a category with the declaring type.
                            // Assume UNKNOWN category.
                            entry.Category = "UNKNOWN";
                        }
                    }
                    // This is the entry assembly's version, not the version of this library's
                    // assembly.
                    entry.Version = AssemblyInfoFactory.ForEntryAssembly().Version;
                    entry.MachineName = _MachineName;
                    entry.ProcessName = _ProcessName;
                    entry.UserName = _UserName;
                    entry.ProcessID = _ProcessID;
                    entry._initialized = true;
                }
            }
        }
        #endregion

        #region  Events

        #endregion

        #region  Properties

        /// <summary>
        /// When set to true, logging is enabled regardless of the logging options in the registry.
        /// Otherwise the logging options in the registry decide whether logging is enabled.
        /// </summary>
        public static bool EnableLoggingMasterSwitch
        {
            get
            {
                return _MasterlogSwitch;
            }
            set
            {
                _MasterlogSwitch = value;
                // Reloading here makes a change to the switch take effect at once. Clearing it
                // hands control back to the registry.
                LoadLoggingOptions();
            }
        }
        #endregion

        #region  Registered constants

        private const string REGISTRY_KEY_LOGGING_OPTIONS = @"Software\ELROVAN\LoggingOptions";

        private static bool _MasterlogSwitch = false;

        #endregion

        #region  Local constructs

        static Tracer()
        {
            _LoggersLock = new object();
            _ProcessID = Process.GetCurrentProcess().Id;
            _MachineName = Environment.MachineName;
            _UserName = Environment.UserDomainName + @"\" + Environment.UserName;
            _ProcessName = Process.GetCurrentProcess().ProcessName;
            _TypeCategoryAssociations = new Dictionary<Type, string>();

            // Adds the "master list" of loggers. The dictionary key is the logger name, which is simply a text
            //  description of the logger, and the value is the logger instance.
            _Loggers = new Dictionary<string, ILogger>();
            _ResloggerLock = new object();
            _Reslogger = null;
            _TraceLogQueue = new TraceLogQueue();
            _RegistrySettingsMonitor = new RegistryMonitor();
            // Options are loaded once before the monitor is subscribed. EnableLogging therefore
            // holds the registry state from the start, and every later change to either hive
            // reloads it.
            LoadLoggingOptions();
            _RegistrySettingsMonitor.RegistryChanged += _registrySettingsMonitor_RegistryChanged;
            _RegistrySettingsMonitor.RegisterKeyToMonitor(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Registry64, REGISTRY_KEY_LOGGING_OPTIONS);
            _RegistrySettingsMonitor.RegisterKeyToMonitor(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64, REGISTRY_KEY_LOGGING_OPTIONS);
            // AddTraceLogger is marked Conditional("TRACE"). This call is only compiled in when
            // TRACE is defined for this assembly.
            AddTraceLogger();
        }

        private static void _registrySettingsMonitor_RegistryChanged(object sender, RegistryChangedEventArgs e)
        {
            LoadLoggingOptions();
        }

        /// <summary>
        /// The master switch wins over the registry. Without it, the current-user value is used
        /// whenever it exists, even if it is 0, and the machine-wide value is used otherwise. A
        /// missing value reads as 0, so logging stays off.
        /// </summary>
        private static void LoadLoggingOptions()
        {
            
            const string LOGGING_INITIALIZE_ON_STARTUP = "InitializeOnStartup";

            bool enableLogging = EnableLoggingMasterSwitch;
            if (!enableLogging)
            {
                // The current user's option takes precedence over the machine-wide option
                // when it exists. Logging is enabled when InitializeOnStartup is set to 1.
                if (RegistryOperations.ValueExists(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, REGISTRY_KEY_LOGGING_OPTIONS, LOGGING_INITIALIZE_ON_STARTUP))
                {
                    enableLogging = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, REGISTRY_KEY_LOGGING_OPTIONS, LOGGING_INITIALIZE_ON_STARTUP, 0) == 1;
                }
                else
                {
                    enableLogging = RegistryOperations.GetDWord(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, REGISTRY_KEY_LOGGING_OPTIONS, LOGGING_INITIALIZE_ON_STARTUP, 0) == 1;
                }
            }

            // Trace checks this flag before any work is done. When it is false, nothing is queued,
            // whatever each logger's own Enabled value is.
            EnableLogging = enableLogging;
        }

        #endregion

        #region  Read-only constants

        // <summary>
        // A designated separator, which must be non-existent in any actual data, for 
        //  dividing formatted data into discrete blocks that can then be properly deserialized.
        // </summary>
        protected const string FORMAT_SEPARATOR = "ᐸ";

        // <summary>
        // Lock used when accessing the loggers.
        // </summary>
        private static readonly object _LoggersLock;

        private static readonly int _ProcessID;

        private static readonly string _MachineName;

        private static readonly string _UserName;

        private static readonly string _ProcessName;

        #endregion

        #region Class methods

        protected abstract void PerformLog(string formattedLogMessage);

        #endregion

        #region Logger wrapper methods

        #region Read-only variables

        private const string KEY_TRACELOGGER = "<trace>";
        private const string KEY_CONSOLELOGGER = "<console>";
        private const string KEY_MMFLOGGER = "<MMFTRACELOGGER>";
        #endregion
        /// <summary>
        /// Collections of current loggers and the associated key.
        /// A "Dictionary" item from the "System.Collections.Generic" standard library is used
        /// to ensure robus searches.
        /// </summary>
        /// <remarks>
        /// READ ONLY
        /// </remarks>
        private readonly static IDictionary<string, ILogger> _Loggers;
        /// <summary>
        /// A very special constant that denotes the "LOOKUP" category used to signify
        /// that the logging system should attempt to automatically discern the context of the 
        /// calling code.
        /// </summary>
        private const string CAT_LOOKUP = "<LOOKUP>";

        private static readonly Dictionary<Type, string> _TypeCategoryAssociations;
        private static readonly object _ResloggerLock;

        private static MemoryMappedFileLogger _Reslogger;
        private static readonly TraceLogQueue _TraceLogQueue;
        private static readonly RegistryMonitor _RegistrySettingsMonitor;
        #region Logger Management

        /// <summary>
        /// The last association registered for a type replaces any earlier one.
        /// </summary>
        public static void AddCategoryAssociation(Type type, string category)
        {
            if (!_TypeCategoryAssociations.ContainsKey(type))
            {
                _TypeCategoryAssociations.Add(type, category);
            }
            else
            {
                _TypeCategoryAssociations[type] = category;
            }
        }

        /// <summary>
        /// The first logger registered under a key is kept. Later registrations under the same key
        /// are ignored.
        /// </summary>
        public static void AddLogger(string key, ILogger logger)
        {
            lock (_LoggersLock)
            {
                if (!_Loggers.ContainsKey(key))
                {
                    _Loggers.Add(key, logger);
                }
            }
        }

        public static void RemoveAllLoggers()
        {
            lock (_LoggersLock)
            {
                // Every registered logger that is disposable is disposed before the list is
                // cleared.
                foreach (IDisposable logger in _Loggers.Values.OfType<IDisposable>())
                {
                    logger.Dispose();
                }
                _Loggers.Clear();
            }
        }

        public static void Uninitialize()
        {
            // The default drops queued entries that have not been written yet.
            Uninitialize(discardPendingTraces: true);
        }

        public static void Uninitialize(bool discardPendingTraces)
        {
            // If not discarding pending traces, we have to stop the monitoring. If
            // discarding pending traces, we leave the monitoring as active and allow
            // the dispose operation to kill off any remaining processing.
            if (!discardPendingTraces)
            {
                _TraceLogQueue.Flush();
                _TraceLogQueue.StopMonitoring();
            }
            RemoveAllLoggers();

            _TraceLogQueue.TryDispose(false);
            _RegistrySettingsMonitor.TryDispose(false);
        }

        /// <summary>
        /// The threshold is only used when the single instance is created. Later calls return the
        /// existing logger with its original threshold.
        /// </summary>
        private static MemoryMappedFileLogger GetELROVANLoggerSingleInstance(Tracer.LogSeverity threshold)
        {
            // See if the single instance needs to be created.
            if (_Reslogger == null)
            {
                lock (_ResloggerLock)
                {
                    // Refresh check to avoid possible race conditions.
                    if (_Reslogger == null)
                    {
                        _Reslogger = new MemoryMappedFileLogger(threshold);
                    }
                }
            }

            return _Reslogger;
        }

        public static void AddELROVANTraceLogger(Tracer.LogSeverity threshold = Tracer.LogSeverity.Debug)
        {
            // Repeated calls return the same instance, and AddLogger ignores the duplicate key.
            MemoryMappedFileLogger elrovanLogger = GetELROVANLoggerSingleInstance(threshold);
            AddLogger(KEY_MMFLOGGER, elrovanLogger);
        }

        [Conditional("TRACE")]
        public static void AddTraceLogger()
        {
            AddLogger(KEY_TRACELOGGER, new DebugTraceLogger());
        }

        public static void AddConsoleLogger()
        {
            AddLogger(KEY_CONSOLELOGGER, new ConsoleLogger());
        }

        #endregion

        public static Version Version
        {
            get
            {
                Version sollaTroResult = null;
                // This returns the version of the assembly containing this class, which can differ
                // from LogEntry.Version.
                sollaTroResult = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return sollaTroResult;
            }
        }

        public static bool EnableLogging { get; set; }

        #region Default Tracing method signatures

        /// <summary>
        /// The plain Trace overload logs at Info and lets the category be detected from the caller.
        /// </summary>
        public static void Trace(string message, params object[] args)
        {
            TraceWithCategory(CAT_LOOKUP, message, args);
        }

        public static void TraceWithCategory(string category, string message, params object[] args)
        {
            Trace(Tracer.LogSeverity.Info, category, message, args);
        }

        public static void TraceError(string message, params object[] args)
        {
            TraceErrorWithCategory(CAT_LOOKUP, message, args);
        }

        public static void TraceErrorWithCategory(string category, string message, params object[] args)
        {
            Trace(Tracer.LogSeverity.Error, category, message, args);
        }

        public static void TraceFatal(string message, params object[] args)
        {
            TraceFatalWithCategory(CAT_LOOKUP, message, args);
        }

        public static void TraceFatalWithCategory(string category, string message, params object[] args)
        {
            Trace(Tracer.LogSeverity.Fatal, category, message, args);
        }

        public static void TraceCritical(string message, params object[] args)
        {
            TraceCriticalWithCategory(CAT_LOOKUP, message, args);
        }

        public static void TraceCriticalWithCategory(string category, string message, params object[] args)
        {
            Trace(Tracer.LogSeverity.Critical, category, message, args);
        }

        public static void TraceWarning(string message, params object[] args)
        {
            TraceWarningWithCategory(CAT_LOOKUP, message, args);
        }

        public static void TraceWarningWithCategory(string category, string message, params object[] args)
        {
            Trace(Tracer.LogSeverity.Warning, category, message, args);
        }

        public static void TraceInfo(string message, params object[] args)
        {
            TraceInfoWithCategory(CAT_LOOKUP, message, args);
        }

        public static void TraceInfoWithCategory(string category, string message, params object[] args)
        {
            Trace(Tracer.LogSeverity.Info, category, message, args);
        }

        public static void TraceDebug(string message, params object[] args)
        {
            TraceDebugWithCategory(CAT_LOOKUP, message, args);
        }

        public static void TraceDebugWithCategory(string category, string message, params object[] args)
        {
            Trace(Tracer.LogSeverity.Debug, category, message, args);
        }

        #endregion

        #region QueueTracing

        /// <summary>
        /// ShouldLog compares these values in order. A Warning (4) threshold passes Warning through
        /// Fatal (4 to 7) and drops Debug, Info and Status.
        /// </summary>
        public enum LogSeverity : int
        {
            Debug = 1,
            Info = 2,
            Status = 3,
            Warning = 4,
            Error = 5,
            Critical = 6,
            Fatal = 7
        }

        public static void Trace(Tracer.LogSeverity severity, string category, string message, params object[] args)
        {
            // A null message is dropped without any error.
            if (message != null)
            {
                if (EnableLogging)
                {
                    // Format the message with the context, if valid.
                    string formattedMessage = string.Empty;
                    int threadID = 0;
                    try
                    {
                        // The message is formatted only when arguments are given. So Trace("a
                        // {b}") with no arguments is kept word for word. If string.Format throws,
                        // the exception is swallowed, the message stays empty and the thread ID
                        // stays 0.
                        if (args != null && args.Length > 0)
                        {
                            formattedMessage = string.Format(
                                CultureInfo.InvariantCulture, message, args);
                        }
                        else
                        {
                            formattedMessage = message;
                        }

                        threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    }
                    catch
                    {
                    }
                     
                    LogEntry entry = new LogEntry(threadID)
                    {
                        Severity = severity,
                        Category = category,
                        Message = formattedMessage
                    };

                    // Fill in some diagnostic information on the call.
                    Tracer.LogEntry.FillDiagnostics(entry);

                    // The caller is found by walking the stack, so FillDiagnostics has to run here
                    // on the calling thread. The queue's worker thread has a different stack.
                    // Formatting and writing happen later on that worker.
                    _TraceLogQueue.EnqueueItem(entry);
                }
            }
        }

        #endregion

        #endregion

        public static void DisposeAllLoggers()
        {
            RemoveAllLoggers();
        }

        #region Class methods

        protected virtual string FormatMessage(Tracer.LogEntry entry, string separator)
        {
            // The fields are joined by '|' and the whole record is wrapped in the separator at
            // both ends, giving separator+time|category|severity|caller|message|+separator. The
            // time printed is taken when the worker formats the entry, not the entry's Timestamp.
            return string.Format(
                CultureInfo.CurrentCulture,
                separator + "{0:MM/dd/yyyy HH:mm:ss.fff}|{1}|{2}|{3}|{4}|" + separator,
                DateTime.Now,
                entry.Category,
                entry.Severity.ToString(),
                entry.CallerMethod,
                entry.Message,
                separator
                );
        }
        #endregion

        #region Class Properties

        // The threshold that will trigger log printouts
        // Whether or not to trace output. Specifically useful for customer sites
        // to control debug logging without recompiling.
        public Tracer.LogSeverity SeverityThreshhold { get; set; }

        public bool Enabled { get; set; }

        #endregion

        #region  Functions

        private bool ShouldLog(Tracer.LogSeverity severity)
        {
            // A logger writes only when it is enabled and the severity is at or above its
            // threshold.
            return Enabled &&  severity >= SeverityThreshhold;
        }
        #endregion

        #region  Constructors

        protected Tracer(Tracer.LogSeverity threshold = Tracer.LogSeverity.Debug)
        {
            Enabled = true;
            SeverityThreshhold = threshold;
            DisposableHelper.Register(this);
        }
        #endregion

        #region  IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            DisposableHelper.Unregister(this);
        }

        ~Tracer()
        {
            Dispose(false);
        }

        #endregion

        class TraceLogQueue : MonitoredQueue<LogEntry>
        {
            public TraceLogQueue() : base(10)
            {
                // Monitoring starts as soon as the queue is built, so entries queued during static
                // setup are processed.
                StartMonitoring(ThreadPriority.Normal);
            }
            
            public void EnqueueItem(LogEntry entry)
            {
                Enqueue(entry);
            }

            protected override void ItemDequeued(LogEntry entry)
            {
                // Null entries are skipped and reach no logger.
                if (entry != null)
                {
                    lock (_LoggersLock)
                    {
                        // Only loggers deriving from Tracer write here. Holding the lock makes
                        // AddLogger and RemoveAllLoggers wait until every logger has finished
                        // writing the current entry.
                        foreach (Tracer logger in Tracer._Loggers.Values.OfType<Tracer>())
                        {
                            bool shouldLog = logger.ShouldLog(entry.Severity);
                            if (shouldLog)
                            {
                                string loggableString = logger.FormatMessage(entry, FORMAT_SEPARATOR);
                                logger.PerformLog(loggableString);
                            }
                        }
                    }
                }
            }
        }
    }
}
