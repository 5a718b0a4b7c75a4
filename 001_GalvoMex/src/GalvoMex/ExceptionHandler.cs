using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

using GalvoMex.ExceptionHandling;
using GalvoMex.Diagnostics;

namespace GalvoMex
{
    public static partial class ExceptionHandler
    {
        private static string _source;
        private static bool _sinksEnabled = true;

        private static readonly object _lockMe;
        private static readonly List<ExceptionSink> _exceptionSinks;

        private static readonly string _companyName;
        private static readonly SemaphoreSlim _semaphore;

        public static string Source
        {
            set { _source = value; }
        }

        public static ExceptionRethrowPolicy ExceptionRethrowPolicy { get; set; }

        public static bool IncludeTimestamp { get; set; }

        public static bool IncludeFullStacktrace { get; set; }

        public static bool IncludeCallStack { get; set; }

        /// <summary>
        /// Every read of this property creates a new helper that blocks other callers. Read it once
        /// in a using block and dispose it, or the sinks stay off and the next caller waits a
        /// minute.
        /// </summary>
        public static IDisposable SinkDisabler
        {
            get
            {
                IDisposable scoped = new SinkDisableHelper();
                return scoped;
            }
        }

        static ExceptionHandler()
        {
            _exceptionSinks = new List<ExceptionSink>();
            _semaphore = new SemaphoreSlim(1,1);
            _source = null;

            // The company name comes from this assembly and is used to decide which modules appear
            // in GetStackTrace. If it is empty, only modules whose company is also empty match.
            object[] att = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            if (att != null && att.Length > 0 && att[0] != null && att[0] is AssemblyCompanyAttribute)
            {
                _companyName = ((AssemblyCompanyAttribute)att[0]).Company.ToString();
            }
            else
            {
                Tracer.TraceWarning("AssemblyCompanyAttribute is missing in VERSIONINFO resource.");
                _companyName = "";
            }
            _lockMe = new object();

            // Errors are swallowed by default. Callers opt into rethrowing with Spitz.
            ExceptionRethrowPolicy = ExceptionRethrowPolicy.Swallows; //preserve the original behaviour

            // Every process starts with a message-box sink. Call RemoveExceptionSink or
            // ClearExceptionSinks to avoid UI prompts.
            AddExceptionSink<MessageBoxExceptionSink>();
        }

        [Obsolete("Please use the generic AddExceptionSink method instead.")]
        public static void AddExceptionSink(ExceptionSink sink)
        {
            lock (_lockMe)
            {
                // Duplicates are detected with Contains, which uses the sink's Equals.
                if (!_exceptionSinks.Contains(sink))
                {
                    _exceptionSinks.Add(sink);
                }
            }
        }

        public static void RemoveExceptionSink<T>()
            where T : ExceptionSink
        {
            lock (_lockMe)
            {
                // Only an exact type match is removed, not subclasses, and only the first match.
                ExceptionSink sink = _exceptionSinks.Find(match => (match.GetType() == typeof(T)));
                if (sink != null)
                {
                    _exceptionSinks.Remove(sink);
                }
            }
        }

        public static void ClearExceptionSinks()
        {
            lock (_lockMe)
            {
                _exceptionSinks.Clear();
            }
        }

        public static void Exception(string message, string source)
        {
            // The sink list is copied under _lockMe, and _sinksEnabled is read without
            // synchronization. The trace line below is always written, even while sinks are
            // disabled.
            if (_sinksEnabled == true)
            {
                List<ExceptionSink> sinks;
                lock (_lockMe)
                {
                    sinks = new List<ExceptionSink>(_exceptionSinks);
                }

                foreach (ExceptionSink sink in sinks)
                {
                    sink.LogException(message, source);
                }
            }

            Tracer.TraceErrorWithCategory(source, message);
        }

        #region Public HandleException methods

        public static void HandleException(Exception ex)
        {
            HandleException(ex, string.Empty);
        }


        public static void HandleException(Exception ex, string extraInfo,
            params Object[] args)
        {
            // Any failure while building or sending the report is swallowed, so reporting never
            // raises its own exception. Only the rethrow policy in the finally block can throw.
            try
            {
                String stackTrace = string.Empty;

                if (ex.StackTrace != null)
                {
                    stackTrace = DeobfuscationSupport.Map(ex.StackTrace);
                }


                CultureInfo cultureInfo = CultureInfo.InvariantCulture;
                StringBuilder oStack = new StringBuilder();
                if (IncludeTimestamp)
                {
                    oStack.AppendLine(string.Format(cultureInfo, "{0}: {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), ex.Message));
                }
                else
                {
                    oStack.AppendLine(string.Format(cultureInfo, "Exception: {0}", new object[] { ex.Message }));
                }

                if (!string.IsNullOrWhiteSpace(extraInfo))
                {
                    try
                    {
                        // Formatting happens only when args are given, so braces in a plain
                        // extraInfo string are left alone. If formatting fails, the raw string is
                        // appended instead through finally.
                        if (args != null && args.Length > 0)
                            extraInfo = String.Format(cultureInfo, extraInfo, args);
                    }
                    catch
                    {
                        //ignore
                    }
                    finally
                    {
                        oStack.AppendLine();
                        oStack.AppendLine(extraInfo);
                    }
                }


                // Every nested cause is listed in order, outermost first, with one message per
                // level.
                Exception innerException = ex.InnerException;
                while (innerException != null)
                {
                    oStack.AppendLine();
                    oStack.AppendLine(string.Format(cultureInfo, "With inner Exception: {0}", innerException.Message));
                    innerException = innerException.InnerException;
                };


                // An attached debugger forces the full trace. Otherwise the HKLM value
                // IncludeFullStacktrace can enable it, and only a DWORD equal to 1 does. A value
                // of another type throws on the cast and is ignored.
                bool includeFullStacktrace = IncludeFullStacktrace || Debugger.IsAttached;
                if (!includeFullStacktrace)
                {
                    try
                    {
                        using (var overrideKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ElbedexPlc\GalvoMex\ExceptionSinks", false))
                        {
                            if (overrideKey != null)
                            {
                                includeFullStacktrace = ((int)overrideKey.GetValue(@"IncludeFullStacktrace", 0, RegistryValueOptions.None) == 1);
                            }
                        }
                    }
                    catch
                    {
                        //ignore registry access errors
                    }
                }


                // Same rule as the full trace, using the IncludeCallStack value.
                bool includeCallStack = IncludeCallStack || Debugger.IsAttached;
                if (!includeCallStack)
                {
                    try
                    {
                        using (var overrideKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ElbedexPlc\GalvoMex\ExceptionSinks", false))

                        {
                            if (overrideKey != null)
                            {
                                includeCallStack = ((int)overrideKey.GetValue(@"IncludeCallStack", 0, RegistryValueOptions.None) == 1);
                            }
                        }
                    }
                    catch
                    {
                        //ignore registry access errors
                    }
                }


                string info = AssemblyInfoFactory.ForEntryAssembly().InformationalVersion;
                if (!String.IsNullOrWhiteSpace(info))
                {
                    oStack.AppendLine();
                    oStack.AppendLine(string.Format(cultureInfo, "GalvoMex: {0}", info));
                }

                if (includeFullStacktrace)
                {
                    oStack.AppendLine();
                    oStack.AppendLine("Execution trace:");
                    oStack.AppendLine(stackTrace);
                }
                else
                {
                    oStack.AppendLine();
                    // Without the full trace, only the first line of the mapped stack trace is
                    // kept. An empty trace gives an empty line.
                    oStack.AppendLine(stackTrace.Split('\n')[0]);
                }

                if (includeCallStack)
                {
                    oStack.AppendLine();
                    oStack.AppendLine("Call-stack:");

                    // Lists the current call stack, not the exception's own trace, and drops
                    // frames belonging to ExceptionHandler.
                    var callFrames = new StackTrace(true).GetFrames()
                        .Select(f => new { f, method = f.GetMethod() })
                        .Where(a => a.method.DeclaringType != typeof(ExceptionHandler))
                        .Select(a => new { a.method, Frame = a.f });

                    foreach (var callFrame in callFrames)
                    {
                        StackTrace frameTrace = new StackTrace(callFrame.Frame);
                        oStack.Append(DeobfuscationSupport.Map(frameTrace.ToString()));
                    }
                }


                Exception(oStack.ToString(), _source);
            }
            catch
            {
            }
            finally
            {
                switch (ExceptionRethrowPolicy)
                {
                    case ExceptionRethrowPolicy.Swallows:
                        // do nothing
                        break;
                    // Spitz wraps ex in a new RethrownException so the original becomes the inner
                    // exception. This rethrow runs in finally, so it happens even when building or
                    // sending the report failed.
                    case ExceptionRethrowPolicy.Spitz:
                        // rethrow (don't use plain "throw" statement, it won't reset the stack trace!
                        throw new RethrownException(ex);
                    default:
                        break;
                }
            }
        }

        #endregion;


        /// <summary>
        /// Extract the callstack from the exception. The callstack is cleaned up by removing any calls shown for the helper
        /// class itself.
        /// </summary>
        /// <param name="ex">Exception to extract callstack from.</param>
        /// <param name="firstOnly">When true, the function will exit after the first method that is included in the trace.</param>
        private static string GetStackTrace(Exception ex, bool firstOnly)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // First get a stacktrace
                StackTrace trace = new StackTrace(true);
                StackFrame frame;
                MethodBase method;
                string lastname = string.Empty;

                int repeat;
                int framenumber;
                int skipped;
                int lastFrame;
                bool exclude;
                string fname = string.Empty;

                Dictionary<string, bool> filter = new Dictionary<string, bool>();
                bool hit;

                repeat = 0;
                skipped = 0;

                // Skip the frames of ExceptionHandler itself
                do
                {
                    // Assumes at least one frame outside ExceptionHandler exists. If none does,
                    // GetFrame returns null and the catch returns whatever has been built so far.
                    frame = trace.GetFrame(skipped);
                    method = frame.GetMethod();
                    skipped++;
                    exclude = (method.DeclaringType == typeof(ExceptionHandler));
                }
                while (exclude);

                // skipped is one past the first frame that was not excluded.
                lastFrame = trace.FrameCount - 1;

                // Loop over the remaining frames in the stacktrace

                for (framenumber = skipped - 1; framenumber <= lastFrame; framenumber++)
                {
                    // Get frame, method and the name

                    frame = trace.GetFrame(framenumber);
                    method = frame.GetMethod();

                    // Look up the module in the cache
                    hit = filter.TryGetValue(method.Module.FullyQualifiedName, out exclude);
                    if (!hit)
                    {
                        // Check against the company name of the module
                        exclude = true;
                        FileVersionInfo vinfo;
                        try
                        {
                            vinfo = FileVersionInfo.GetVersionInfo(method.Module.FullyQualifiedName);
                        }
                        catch(Exception)
                        {
                            vinfo = null;
                        }

                        if (vinfo != null)
                        {
                            // A module is kept when IncludeFullStacktrace is set or its company
                            // attribute matches this assembly's. Modules whose version info cannot
                            // be read are always excluded.
                            exclude = (IncludeFullStacktrace || vinfo.CompanyName == _companyName) ? false : true;
                        }
                        //Cache the module in the dictionary
                        filter.Add(method.Module.FullyQualifiedName, exclude);
                    }

                    // Include method in the trace if not filtered
                    if (!exclude)
                    {
                        // Generate the name that will be displayed
                        fname = method.DeclaringType.Name + "." + method.Name;
                        if (firstOnly)
                        {
                            return fname;
                        }

                        // Add file-name and line-number if there's debug information in the binary
                        int ln = frame.GetFileLineNumber();
                        if (ln > 0)
                        {
                            fname += string.Format(" ({0})", ln.ToString());
                        }

                        // Check whether we should add the trace, we will only add it if it's different
                        // from the previous method that was encountered in the call stack
                        if (fname == lastname && lastname != string.Empty)
                        {
                            repeat++;
                        }
                        else
                        {
                            if (repeat > 0)
                            {
                                AddProcedureToStackTrace(sb, lastname, repeat);
                            }

                            repeat = 1;
                            lastname = fname;
                        }
                    }
                }

                // Should any of the methods not have been added yet they need to be added now
                if (repeat > 0)
                {
                    AddProcedureToStackTrace(sb, lastname, repeat);
                }
            }
            catch (Exception)
            {
                // We don't want this routine to crash, so we'll swallow any exception.
            }
            return sb.ToString();
        }

        /// <summary>
        /// Internal routine to write the callstack to the output. Only the method name is added, not the
        /// module name.
        /// </summary>
        /// <param name="stackTrace">Writer used to output the stacktrace.</param>
        /// <param name="procedure">Name of the procedure to write to output.</param>
        /// <param name="count">Number of times the procedure was invoked.</param>
        private static void AddProcedureToStackTrace(StringBuilder stackTrace, string procedure, int count)
        {
            try
            {
                if (string.IsNullOrEmpty(procedure))
                {
                    return;
                }

                if (stackTrace.Length > 0)
                {
                    // Continuation entries are indented onto new lines, and the first entry gets
                    // no separator.
                    stackTrace.Append("\r\n       ");
                }

                stackTrace.Append(string.Format("{0}", procedure));

                if (count > 1)
                {
                    stackTrace.Append(String.Format(" (repeated {0} times)", count.ToString()));
                }
            }
            catch (Exception)
            {
                // We don't want this routine to crash, so we'll swallow any exception.
            }
        }

        private class SinkDisableHelper : IDisposable
        {
            private bool _acquired;

            public SinkDisableHelper()
            {
                // This warning is written before the wait, on every construction, whether or not
                // the wait later succeeds.
                Tracer.TraceWarning("Failed to acquire exception sink re-entrancy lock, thread {0}", Thread.CurrentThread.ManagedThreadId);
                // Waits up to one minute. Sinks are turned off only if the semaphore was acquired.
                // On timeout the sinks stay on, and Dispose neither releases nor changes
                // _sinksEnabled.
                bool got = _semaphore.Wait(TimeSpan.FromMinutes(1));
                if (got)
                {
                    _acquired = true;
                    _sinksEnabled = false;
                }
            }

            public void Dispose()
            {
                Tracer.TraceWarning("Releasing exception sink re-entrancy lock, thread {0}", Thread.CurrentThread.ManagedThreadId);
                // Release runs only when the constructor's wait succeeded. The semaphore has a
                // maximum count of 1, so releasing while it is free throws SemaphoreFullException.
                if (_acquired)
                {
                    _acquired = false;
                    _sinksEnabled = true;
                    _semaphore.Release(1);
                }
            }
        }
    }
}
