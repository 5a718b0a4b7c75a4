#define DEBUG
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Globalization;
using GalvoMex.Diagnostics.Tracing;
using GalvoMex.Collections;

using Microsoft.Win32;

namespace GalvoMex
{
    #region Tracer

    public abstract partial class Tracer : IDisposable, GalvoMex.Diagnostics.ILogger
    {
        private const String REGISTRY_KEY_LOGGING_OPTIONS = @"Software\ELROVAN\LoggingOptions";

        protected const string FORMAT_SEPARATOR = "ᐸ";

        /// <summary>
        /// Severity of a trace event.
        /// </summary>
        public enum LogSeverity
        {
            /// <summary>
            /// ShouldLog compares these numerically, so a new level must keep the order from least
            /// to most severe.
            /// </summary>
            Debug = 1,
            Info = 2,
            Status = 3,
            Warning = 4,
            Error = 5,
            Critical = 6,
            Fatal = 7,
        }

        private class TraceLogQueue : MonitoredQueue<LogEntry>
        {
            /// <summary>
            /// Creates a new logging item queue.
            /// </summary>
            public TraceLogQueue() : base(10)
            {
                // The queue starts its monitoring thread at construction, which happens when the
                // static field initializes.
                StartMonitoring(ThreadPriority.Normal);
            }

            /// <summary>
            /// Enqueues a new log entry for writing.
            /// </summary>
            /// <param name="entry">The log entry.</param>
            public void EnqueueItem(LogEntry entry)
            {
                Enqueue(entry);
            }

            /// <summary>
            /// Implementation of the <see cref="MonitoredQueue&lt;LoggingItem&gt;" />.<see cref="StoppableQueueBase&lt;LoggingItem&gt;.ItemDequeued" /> method.
            /// </summary>
            /// <param name="entry">Dequeued item.</param>
            protected override void ItemDequeued(LogEntry entry)
            {
                // Null entries are ignored rather than passed to loggers.
                if (entry != null)
                {
                    // The lock is held while every logger formats and writes, so RemoveLogger and
                    // RemoveAllLoggers wait for the current entry and never dispose a logger
                    // mid-write.
                    lock (_LoggersLock)
                    {
                        // Only loggers deriving from Tracer write here; other ILoggers are skipped.
                        foreach (Tracer logger in _Loggers.Values.OfType<Tracer>())
                        {
                            if (logger.ShouldLog(entry.Severity))
                            {
                                // The empty separator means nothing is appended after the message.
                                string message = logger.FormatMessage(entry, "");
                                logger.PerformLog(message);
                            }
                        }
                    }
                }
            }
        }

        #region LogEntry

        /// <summary>
        /// Passes information about a single trace event to the loggers.
        /// </summary>
        protected class LogEntry
        {
            /// <summary>
            /// Gets the time that the trace event logged. This is not the time the log message was verified.
            /// </summary>
            /// <value>The timestamp.</value>
            public DateTime Timestamp { get; private set; }


            /// <summary>
            /// Gets or sets the severity of the trace event.
            /// </summary>
            /// <value>The severity.</value>
            public LogSeverity Severity { get; set; }


            /// <summary>
            /// Gets or sets the trace message.
            /// </summary>
            /// <value>The message.</value>
            public string Message { get; set; }


            /// <summary>
            /// The trace category.
            /// </summary>
            public string Category { get; set; }


            /// <summary>
            /// Gets or sets the type of the caller.
            /// </summary>
            /// <value>The type of the caller.</value>
            public string CallerType { get; set; }


            /// <summary>
            /// Gets or sets the name of the caller's method.
            /// </summary>
            /// <value>The name of the caller's method.</value>
            public string CallerMethod { get; set; }


            /// <summary>
            /// Gets the name of the currently executing process.
            /// </summary>
            /// <value>The name of the currently executing process.</value>
            public string ProcessName { get; private set; }


            /// <summary>
            /// Version of the currently executing ELROVAN API.
            /// </summary>
            /// <value>The ELROVAN API Version.</value>
            public string Version { get; set; }


            /// <summary>
            /// Gets or sets the ID of the currently executing process.
            /// </summary>
            /// <value>The ID of the currently executing process.</value>
            public int ProcessID { get; set; }


            /// <summary>
            /// Gets or sets the ID of the currently executing thread.
            /// </summary>
            /// <value>The ID of the currently executing thread.</value>
            public int ThreadID { get; set; }


            /// <summary>
            /// Gets or sets the name of the "machine" (i.e., hostname or IP address).
            /// </summary>
            /// <value>The name of the currently executing machine.</value>
            public string MachineName { get; set; }


            /// <summary>
            /// Gets or sets the name of the currently authenticated user.
            /// </summary>
            /// <value>The name of the currently authenticated user.</value>
            public string UserName { get; set; }

            /// <summary>
            /// This is set only at the end of FillDiagnostics.
            /// </summary>
            private bool _initialized = false;

            /// <summary>
            /// Initializes a new instance of the LoggerEntry class.
            /// </summary>
            /// <param name="threadID">The ID of the currently executing thread.</param>
            /// <remarks>Generally speaking, a <see cref="LogEntry" /> should be 
            /// constructed in the calling thread so that the logging methods can 
            /// obtain thread-specific information. Handing it off to a background 
            /// (writing) thread will JACK UP all the info you're trying to gather!</remarks>
            public LogEntry(int threadID)
            {
                Timestamp = DateTime.Now;
                ThreadID = threadID;
            }

            /// <summary>
            /// Attempts to determine the trace category (via 
            /// inferring an association with the caller's class) and caller's method 
            /// name.
            /// </summary>
            /// <param name="entry">The trace log entry to populate.</param>
            public static void FillDiagnostics(LogEntry entry)
            {
                // don't do a thing if it's already been initialized
                if (entry._initialized)
                {
                    // Repeated calls are no-ops, so the stack walk and the field fills happen once
                    // per entry.
                    return;
                }

                // method that logged - getting logger name or attempting to infer 
                // it from within the calling code requires information about the 
                // calling method.
                MethodBase loggingMethod = MethodBase.GetCurrentMethod();
                // This is the declaring type of FillDiagnostics, which is LogEntry, not
                // Tracer.
                Type loggerType = loggingMethod.DeclaringType;

                // the trace log category (like "BITS", "IIS", etc.) should be
                // inferred from the calling type. start at parent and work back,
                // skipping any of the logging infrastructure types!
                int frameAt = 1;

                // The first frame checked is 2, because frame 0 is FillDiagnostics and frame 1 is
                // Trace(LogSeverity, ...). Frames are skipped while their declaring type is
                // LogEntry or a type that Tracer is assignable to (itself, a base
                // class or an interface). Types derived from it are not skipped.
                while (true)
                {
                    frameAt++;

                    var frame = new StackFrame(frameAt);
                    var method = frame.GetMethod();

                    // found frame outside the logging infrastructure
                    if (method.DeclaringType != loggerType &&
                        !method.DeclaringType.IsAssignableFrom(typeof(Tracer)))
                    {
                        break;
                    }
                }

                var stackFrame = new StackFrame(frameAt);
                var callingMethod = stackFrame.GetMethod();

                // This is a single-frame trace of the first caller outside the logging types.
                var trace = new StackTrace(stackFrame);

                string fullMethodName = Diagnostics.DeobfuscationSupport.Map(trace.ToString());
                // Only the lookup sentinel, equal to CAT_LOOKUP, triggers inference. An explicit
                // category is kept as given.
                bool isDefaultCategory = entry.Category == "<LOOKUP>";

                // Trim strips the leading whitespace and trailing line break of the trace text.
                entry.CallerMethod = fullMethodName.Trim();

                if (isDefaultCategory)
                {
                    String categoryName;

                    // The match is on the exact declaring type, with no fallback to base types.
                    // Unmatched types get "<<AUTO-UNKNOWN>>".
                    if (!_TypeCategoryAssociations.TryGetValue(callingMethod.DeclaringType, out categoryName))
                    {
                        categoryName = "<<AUTO-UNKNOWN>>";
                    }

                    entry.Category = categoryName;
                }

                entry.CallerType = callingMethod.DeclaringType.ToString().Trim();

                // logger output
				entry.Version = AssemblyInfoFactory.ForEntryAssembly().Version;
                // These fields are cached once per process at type initialization, so every entry
                // gets identical values without further system calls.
                entry.ProcessID = _ProcessID;
                entry.MachineName = _MachineName;
                entry.UserName = _UserName;
                entry.ProcessName = _ProcessName;

                entry._initialized = true;
            }
        }

        #endregion LogEntry

        private const string KEY_TRACELOGGER = "<trace>";
        private const string KEY_CONSOLELOGGER = "<console>";
        private const string KEY_MMFLOGGER = "<MMFTRACELOGGER>";

        private const string CAT_LOOKUP = "<LOOKUP>";

        public const string INFO_CATEGORY = "Info";

        /// <summary>
        /// Off by default; logging then depends on the registry values.
        /// </summary>
        private static bool _MasterlogSwitch = false;

        public static bool EnableLoggingMasterSwitch
        {
            get
            {
                return _MasterlogSwitch;
            }
            set
            {
                // Setting the switch re-evaluates EnableLogging at once. True forces it on, and
                // false falls back to the registry values.
                _MasterlogSwitch = value;

                LoadLoggingOptions();
            }
        }

        private static readonly object _LoggersLock = new object();

        // normally there would be some contention for a REALLY noisy 
        // thread... but in this case, we're interested in two key 
        // facts about the machine/process at all times...
        private static readonly int _ProcessID = Process.GetCurrentProcess().Id;
        /// <summary>
        /// These are read once when the type initializes and shared by all entries, so later
        /// changes in the environment are not seen.
        /// </summary>
        private static readonly string _MachineName = Environment.MachineName;
        private static readonly string _UserName = Environment.UserName;
        private static readonly string _ProcessName = Process.GetCurrentProcess().ProcessName;

        private static readonly Dictionary<Type, string> _TypeCategoryAssociations = new Dictionary<Type, string>();

        private static readonly IDictionary<string, Diagnostics.ILogger> _Loggers = new Dictionary<string, Diagnostics.ILogger>();

        private static readonly object _ResloggerLock = new object();
        private static MemoryMappedFileLogger _Reslogger = null;

        /// <summary>
        /// Static fields initialize in textual order, and this constructor starts the writer
        /// thread, whose ItemDequeued locks _LoggersLock and reads _Loggers. Both are declared
        /// above so they exist before the thread can run; keep this field after them.
        /// </summary>
        private static readonly TraceLogQueue _TraceLogQueue = new TraceLogQueue();

        private static readonly RegistryMonitor _RegistrySettingsMonitor = new RegistryMonitor(RegistryView.Registry64, "HKEY_LOCAL_MACHINE\\" + REGISTRY_KEY_LOGGING_OPTIONS);

        static Tracer()
        {
            // Options are loaded before the monitor is subscribed, so EnableLogging holds the
            // registry state from the start and every later change to either hive reloads it.
            LoadLoggingOptions();
            _RegistrySettingsMonitor.RegistryChanged += _registrySettingsMonitor_RegistryChanged;
            _RegistrySettingsMonitor.RegisterKeyToMonitor(RegistryHive.CurrentUser, RegistryView.Registry64, REGISTRY_KEY_LOGGING_OPTIONS);
            _RegistrySettingsMonitor.Start();
        }

        private static void _registrySettingsMonitor_RegistryChanged(object sender, RegistryChangedEventArgs e)
        {
            LoadLoggingOptions();
        }

        private static void LoadLoggingOptions()
        {
            // A master switch that is on always wins. Otherwise a current-user "Enabled" value,
            // whenever present, overrides the machine value even when it is 0. Only exactly 1
            // enables logging, and a missing value reads as 0, meaning off.
            bool logSwitchEnabled = EnableLoggingMasterSwitch;

            if (!logSwitchEnabled)
            {
                if (RegistryOperations.ValueExists(RegistryHive.CurrentUser,
                    RegistryView.Registry64,
                    REGISTRY_KEY_LOGGING_OPTIONS,
                    "Enabled"))
                {
                    // if there's a user value, override the machine value
                    logSwitchEnabled = (1 == RegistryOperations.GetDWord(RegistryHive.CurrentUser,
                        RegistryView.Registry64,
                        REGISTRY_KEY_LOGGING_OPTIONS,
                        "Enabled",
                        0));
                }
                else
                {
                    // read from the machine value
                    logSwitchEnabled = (1 == RegistryOperations.GetDWord(RegistryHive.LocalMachine,
                        RegistryView.Registry64,
                        REGISTRY_KEY_LOGGING_OPTIONS,
                        "Enabled",
                        0));
                }
            }

            // EnableLogging is assigned on every path, so it always reflects the last evaluation.
            EnableLogging = logSwitchEnabled;
        }

        #region // dynamic logger registration //

        /// <summary>
        /// Associates a specific <see cref="Type" /> of class is with a specific
        /// trace log category. Classes which do not appear in the associations 
        /// cache are logged with an unknown category.
        /// </summary>
        /// <param name="type">The type to associate with a category.</param>
        /// <param name="category">The category associated with the class.</param>
        /// <remarks><para>If, at logging time, the code cannot find a match between 
        /// the calling <see cref="Type" /> and a logging category, it uses 
        /// an unknown tag as the category for the logged events.</para>
        /// <para>For more information on trace log categories and associations, see
        /// the <see cref="Tracer.Trace(LogSeverity, string, string, object[])" /> or
        /// <see cref="Tracer.TraceError(string, object[])" /> methods.</para>
        /// </remarks>
        public static void AddCategoryAssociation(Type type, string category)
        {
            // Adds or overwrites, so the last association made for a type wins.
            if (!_TypeCategoryAssociations.ContainsKey(type))
            {
                _TypeCategoryAssociations.Add(
                    type,
                    category);
            }
            else
            {
                _TypeCategoryAssociations[type] = category;
            }
        }

        public static void AddLogger(string key, Diagnostics.ILogger logger)
        {
            lock (_LoggersLock)
            {
                if (!_Loggers.ContainsKey(key))
                {
                    _Loggers.Add(key, logger);
                }
            }
        }

        /// <summary>
        /// Deregisters and disposes a dynamically registered logger.
        /// </summary>
        /// <param name="key">The unique key that identifies the logger registration.</param>
        public static void RemoveLogger(string key)
        {
            lock (_LoggersLock)
            {
                Diagnostics.ILogger logger;
                // The logger is removed before it is disposed, all under the lock, so the writer
                // thread never sees a disposed logger. An unknown key does nothing.
                if (_Loggers.TryGetValue(key, out logger))
                {
                    _Loggers.Remove(key);
                    logger.Dispose();
                }
            }
        }

        /// <summary>
        /// Deregisters and disposes all registered loggers.
        /// </summary>
        public static void RemoveAllLoggers()
        {
            lock (_LoggersLock)
            {
                // Each logger is disposed and then the map is cleared in one locked step.
                foreach (Diagnostics.ILogger logger in _Loggers.Values)
                {
                    logger.Dispose();
                }

                _Loggers.Clear();
            }
        }

        /// <summary>
        /// Disposes all active loggers, including the
        /// built-in registered <see cref="TraceLogger"/> and <see cref="ConsoleLogger"/> instances.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.Diagnostics.TraceListener.Dispose", Justification="Exception handling")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.Diagnostics.ConsoleTraceListener.Dispose", Justification = "Exception handling")]
        public static void Uninitialize()
        {
            // The default drops entries still queued.
            Uninitialize(true);
        }

        public static void Uninitialize(bool discardPendingTraces)
        {
            // Stopping and flushing must come before RemoveAllLoggers, which empties _Loggers that
            // pending entries are written to.
            if (!discardPendingTraces)
            {
                _TraceLogQueue.StopMonitoring();
                _TraceLogQueue.Flush();
            }

            RemoveAllLoggers();

            _TraceLogQueue.TryDispose(false);
            _RegistrySettingsMonitor.TryDispose(false);
        }

        /// <summary>
        /// Ensures the ELROVANTraceLogger is created via thread-safe lazy loading.
        /// </summary>
        /// <param name="threshold">The minimum threshold that's required to log.</param>
        /// <returns>The reference to the logger.</returns>
        private static MemoryMappedFileLogger GetELROVANLoggerSingleInstance(LogSeverity threshold)
        {
            // The first caller's threshold wins. Later calls with another threshold get the
            // existing instance unchanged.
            if (_Reslogger == null)
            {
                lock (_ResloggerLock)
                {
                    if (_Reslogger == null)
                    {
                        _Reslogger = new MemoryMappedFileLogger(threshold);
                    }
                }            
            }

            return _Reslogger;
        }

        /// <summary>
        /// Registers the ELROVAN trace logger.
        /// </summary>
        public static void AddELROVANTraceLogger(LogSeverity threshold = LogSeverity.Debug)
        {
            AddLogger(KEY_MMFLOGGER, GetELROVANLoggerSingleInstance(threshold));
        }

        /// <summary>
        /// Registers the <see cref="TraceLogger"/> to write log statements to a log file.
        /// </summary>
        [Conditional("TRACE")]
        public static void AddTraceLogger()
        {
            // Because of [Conditional("TRACE")], calls to this method are omitted unless TRACE is
            // defined where the call is compiled.
            AddLogger(KEY_TRACELOGGER, new Diagnostics.Tracing.DebugTraceLogger());
        }

        /// <summary>
        /// Registers the <see cref="ConsoleLogger"/> to write log statements to the console.
        /// </summary>
        /// <value>The console logger.</value>
        public static void AddConsoleLogger()
        {
            AddLogger(KEY_CONSOLELOGGER, new Diagnostics.Tracing.ConsoleLogger());
        }


        /// <summary>
        /// Gets the version of the executing assembly.
        /// </summary>
        /// <value>The version.</value>
        public static Version Version
        {
            get 
            {
                // This is the assembly holding this code, which may differ from the entry assembly
                // reported in each entry.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; 
            }
        }

        #endregion

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(string message, params object[] args)
        {
            // CAT_LOOKUP asks FillDiagnostics to infer the category from the caller's type. This
            // overload logs at Info, like TraceInfo.
            TraceWithCategory(CAT_LOOKUP, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceWithCategory(string category, string message, params object[] args)
        {
            Trace(LogSeverity.Info, category, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceError(string message, params object[] args)
        {
            TraceErrorWithCategory(CAT_LOOKUP, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceErrorWithCategory(string category, string message, params object[] args)
        {
            Trace(LogSeverity.Error, category, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceFatal(string message, params object[] args)
        {
            TraceFatalWithCategory(CAT_LOOKUP, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceFatalWithCategory(string category, string message, params object[] args)
        {
            Trace(LogSeverity.Fatal, category, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceCritical(string message, params object[] args)
        {
            TraceCriticalWithCategory(CAT_LOOKUP, message, args);
        }


        public static void TraceCriticalWithCategory(string category, string message, params object[] args)
        {
            Trace(LogSeverity.Critical, category, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceWarning(string message, params object[] args)
        {
            TraceWarningWithCategory(CAT_LOOKUP, message, args);
        }

        /// <param name="messageId">The number of the message.</param>
        /// <param name="args">The args.</param>
        public static void TraceWarning(int messageId, params object[] args)
        {
            TraceWarning(messageId + ": " + string.Join(", ", args));
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceWarningWithCategory(string category, string message, params object[] args)
        {
            Trace(LogSeverity.Warning, category, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceInfo(string message, params object[] args)
        {
            TraceInfoWithCategory(CAT_LOOKUP, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceInfoWithCategory(string category, string message, params object[] args)
        {
            Trace(LogSeverity.Info, category, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceDebug(string message, params object[] args)
        {
            TraceDebugWithCategory(CAT_LOOKUP, message, args);
        }

        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void TraceDebugWithCategory(string category, string message, params object[] args)
        {
            Trace(LogSeverity.Debug, category, message, args);
        }


        /// <summary>
        /// Gets or sets a value indicating whether trace events are logged.
        /// </summary>
        public static bool EnableLogging { get; set; }

        /// <summary>
        /// Method that actually can also be called with tracing.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="category">The msg category.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static void Trace(LogSeverity severity, string category, string message, params object[] args)
        {

            // NOTICE:  this method WILL catch exceptions :p
            if (message is null || !EnableLogging)
            {
                return;
            }

            string resultant = String.Empty;
            int threadID = 0;

            try
            {
                // Format is applied only when args are given, so a message with literal braces and
                // no args passes through unchanged.
                if (args != null && args.Length > 0)
                {
                    // If Format throws, for example on a placeholder index beyond args, the catch
                    // leaves resultant as String.Empty. It also skips the thread lookup, so such
                    // an entry is still queued with an empty message and ThreadID 0.
                    resultant = String.Format(CultureInfo.InvariantCulture, message, args);
                }
                else
                {
                    resultant = message;
                }

                threadID = Thread.CurrentThread.ManagedThreadId;
            }
            catch { }

            // Built on the calling thread so that Timestamp and ThreadID describe the caller, not
            // the writer thread.
            var entry = new LogEntry(threadID)
            {
                Severity = severity,
                Category = category,
                Message = resultant,
            };

            // let's get a little more info about where this got logged 
            // from so that we can categorize it, etc...
            LogEntry.FillDiagnostics(entry);

            // enqueue after we inspect the stack info, so the writer
            // thread never formats an entry that is not filled in yet
            _TraceLogQueue.EnqueueItem(entry);
        }

        /// <summary>
        /// Deregisters and disposes all registered loggers.
        /// </summary>
        public static void DisposeAllLoggers()
        {
            RemoveAllLoggers();
        }

        #region ILogger Members (partial)

        /// <summary>
        /// Formats message (logger ouput) for the logger.
        /// </summary>
        /// <param name="entry">The log entry.</param>
        /// <param name="separator">The text appended to the message.</param>
        /// <returns>The formatted message.</returns>
        protected virtual string FormatMessage(LogEntry entry, string separator)
        {
            // The time printed is DateTime.Now on the writer thread at formatting time, not
            // entry.Timestamp. For example, category "Net", Warning, message "disk low" gives
            // "<now> |Net|Warning| <caller frame> disk low", with separator appended last.
            string formattedMessage = String.Format(
                CultureInfo.CurrentCulture,
                "{0} |{1}|{2}| {3} {4}{5}",
                DateTime.Now,
                entry.Category,
                ((LogSeverity)entry.Severity).ToString(),
                entry.CallerMethod,
                entry.Message,
                separator
                );

            return formattedMessage;
        }

        /// <summary>
        /// When overridden in a derived class, defines a severity threshold that invokes output of the trace.
        /// </summary>
        /// <value>The severity threshhold.</value>
        public LogSeverity SeverityThreshhold { get; set; }

        /// <summary>
        /// When overridden in a derived class, determines whether log events will be dispatched to this Logger.
        /// </summary>
        /// <value><c>true</c>, if logging for this Logger is enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }

        private bool ShouldLog(LogSeverity severity)
        {
            // With threshold Warning (4), Warning, Error, Critical and Fatal (4 to 7) pass, while
            // Info (2) is dropped. A disabled logger passes nothing.
            bool doesLogSeverityRuleApply = (Enabled && ((int)severity >= (int)this.SeverityThreshhold));

            return doesLogSeverityRuleApply;
        }

        /// <summary>
        /// Initializes a new Tracer
        /// </summary>
        /// <param name="threshold">The minimum entry severity requirement for the logger.</param>
        protected Tracer(LogSeverity threshold = LogSeverity.Debug)
        {
            // so we can ditch at shutdown, if we have to...
            DisposableHelper.Register(this);
            // With the default threshold of Debug (1), a new logger accepts every severity and is
            // enabled at once.
            SeverityThreshhold = threshold;
            Enabled = true;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before
        /// the <see cref="Tracer"/> is reclaimed by garbage collection.
        /// </summary>
        ~Tracer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged
        /// resources.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            Dispose(true);
            // Once disposed explicitly, the finalizer is skipped so Dispose(false) does not run a
            // second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs actual disposal operations for <see cref="IDisposable.Dispose"/>.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // Balances the Register in the constructor and runs on both the Dispose and finalizer
            // paths.
            DisposableHelper.Unregister(this);
        }

        #endregion


        #region ILogger Members

        /// <summary>
        /// Logs an action that will actually be outputted via one or more loggings.
        /// This method returns immediately, without waiting for the thing to log.
        /// </summary>
        /// <param name="formattedLogMessage"></param>
        protected abstract void PerformLog(string formattedLogMessage);

        #endregion
    }
    #endregion
}
