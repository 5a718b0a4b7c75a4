/*
 * Collects error reports and passes them to a list of registered sinks and to the tracer.
 * HandleException turns an exception into a text report: its message, optional extra info,
 * inner-exception messages, version, stack trace and an optional call stack. It hands that report
 * to Exception and then applies the rethrow policy. The sink list is guarded by a lock and copied
 * before each dispatch. A one-slot semaphore lets a SinkDisabler scope switch sink output off
 * while it is held. Output options are static properties, and some can also be turned on by an
 * attached debugger or by machine registry values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using GalvoMex.Diagnostics;
using GalvoMex.ExceptionHandling;

namespace GalvoMex
{
    public static class ExceptionHandler
    {
        /// <summary>
        /// Cleared only by a SinkDisableHelper that acquired the semaphore, and set back in that
        /// helper's Dispose; while false, Exception skips the sinks but still writes to the tracer.
        /// </summary>
        private static bool _sinksEnabled = true;
        /// <summary>
        /// Guards every read and write of _exceptionSinks; Exception copies the list under this
        /// lock so the sinks themselves run outside it.
        /// </summary>
        private static readonly object _lockMe;
        private static readonly List<ExceptionSink> _exceptionSinks;
        /// <summary>
        /// Company read from the executing assembly in the static constructor; GetStackTrace
        /// compares each module's company name against it.
        /// </summary>
        private static readonly string _companyName;
        /// <summary>
        /// Single-slot gate, so at most one SinkDisableHelper holds sinks disabled at a time.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore;
        private static string _source;

        /// <summary>
        /// HandleException passes this as the source argument of Exception; it is null until set.
        /// </summary>
        public static string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        /// <summary>
        /// Read in HandleException's finally block; the static constructor sets it to Swallows,
        /// which falls to the default case and returns without rethrowing.
        /// </summary>
        public static ExceptionRethrowPolicy ExceptionRethrowPolicy { get; set; }

        /// <summary>
        /// When true, the report's first line is prefixed with the local time in sortable "s"
        /// format and a tab.
        /// </summary>
        public static bool IncludeTimestamp { get; set; }

        /// <summary>
        /// Puts the whole mapped stack trace into reports instead of its first line; GetStackTrace
        /// also treats every module as trusted while it is set.
        /// </summary>
        public static bool IncludeFullStacktrace { get; set; }

        /// <summary>
        /// Adds the current call stack to reports; an attached debugger or the AlwaysShowCallStack
        /// registry value also turns this on.
        /// </summary>
        public static bool IncludeCallStack
        {
            get; set;
        }

        /// <summary>
        /// Every read creates a new helper that waits up to one minute for the semaphore, so read
        /// it once in a using block; disposing restores the sinks only if that instance acquired
        /// the semaphore.
        /// </summary>
        public static IDisposable SinkDisabler => new SinkDisableHelper();

        /// <summary>
        /// Runs once before first use: builds the list and the gate, reads the company name, sets
        /// the default rethrow policy and registers a message-box sink, so reports reach a sink
        /// without any setup.
        /// </summary>
        static ExceptionHandler()
        {
            _exceptionSinks = new List<ExceptionSink>();
            _semaphore = new SemaphoreSlim(1,1);
            _source = null;

            object[] att = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
            // If the attribute is absent, the name falls back to empty and a warning is traced.
            if (att != null && att.Length > 0 && att[0] != null && att[0] is System.Reflection.AssemblyCompanyAttribute)
            {
                _companyName = ((System.Reflection.AssemblyCompanyAttribute)att[0]).Company.ToString();
            }
            else
            {
                Tracer.TraceWarning("AssemblyCompanyAttribute is missing in VERSIONINFO resource.");
                _companyName = "";
            }
            _lockMe = new object();

            ExceptionRethrowPolicy = ExceptionRethrowPolicy.Swallows;

            AddExceptionSink<MessageBoxExceptionSink>();
        }

        /// <summary>
        /// Deduplicates with Contains, which compares instances by equality, so two distinct
        /// instances of one sink type can both be registered.
        /// </summary>
        [Obsolete("Please use the generic AddExceptionSink method instead.")]
        public static void AddExceptionSink(ExceptionSink sink)
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            lock (_lockMe)
            {
                if (!_exceptionSinks.Contains(sink))
                {
                    _exceptionSinks.Add(sink);
                }
            }
        }

        public static void AddExceptionSink<T>() where T : ExceptionSink, new()
        {
            lock (_lockMe)
            {
                // Matches the exact runtime type, so an existing subclass of T does not block
                // adding T; T is created with its parameterless constructor.
                if (!_exceptionSinks.Exists(match => match.GetType() == typeof(T)))
                {
                    _exceptionSinks.Add(new T());
                }
            }
        }

        public static void RemoveExceptionSink<T>() where T : ExceptionSink
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            lock (_lockMe)
            {
                // Removes only the first sink whose runtime type is exactly T; nothing happens if
                // none matches.
                var exceptionSink = _exceptionSinks.Find(match => match.GetType() == typeof (T));
                if (exceptionSink != null)
                {
                    _exceptionSinks.Remove(exceptionSink);
                }
            }
        }

        public static void ClearExceptionSinks()
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            lock (_lockMe)
            {
                // Also removes the default message-box sink that the static constructor added.
                _exceptionSinks.Clear();
            }
        }

        // ReSharper disable once TooManyDeclarations
        public static void Exception(string message, string source)
        {
            // ReSharper disable once PossibleNullReferenceException

            if (_sinksEnabled)
            {
                List<ExceptionSink> sinks;
                lock (_lockMe)
                {
                    // Sinks are called from a snapshot, so a sink or another thread that adds or
                    // removes sinks cannot change the list being walked, and no sink runs while
                    // the lock is held.
                    sinks = _exceptionSinks.ToList();
                }

                using (var enumerator = sinks.GetEnumerator())
                {
                    bool loop;
                    do
                    {
                        // The assignment inside the condition ends the do-while once MoveNext
                        // reports no more items, so an empty snapshot logs nothing.
                        if (loop = enumerator.MoveNext())
                        {
                            var item = enumerator.Current;

                            // ReSharper disable once PossibleNullReferenceException
                            item.LogException(message, source);
                        }
                    } while (loop);
                }
            }

            // Reached whether or not sinks are enabled, so disabling sinks never silences the
            // tracer.
            Tracer.TraceErrorWithCategory(source, message);
        }

        public static void HandleException(Exception ex)
        {
            // Passing empty extra info means no extra-info block is added.
            HandleException(ex, string.Empty);
        }

        public static void HandleException(Exception ex, string extraInfo, params object[] args)
        {
            // All report building and dispatch sits in one try whose catch discards any failure,
            // including a null ex failing at the first StackTrace read. The finally block still
            // applies the rethrow policy afterwards.
            try
            {
                var exceptionString = string.Empty;
                // StackTrace is null for an exception that was never thrown; exceptionString then
                // stays empty, and the short form later writes an empty line.
                if (ex.StackTrace != null)
                {
                    exceptionString = DeobfuscationSupport.Map(ex.StackTrace);
                }

                var invariantCulture = CultureInfo.InvariantCulture;
                var exceptionBuilder = new StringBuilder();
                if (IncludeTimestamp)
                {
                    exceptionBuilder.AppendLine(string.Format(invariantCulture, "{0}\t{1}", DateTime.Now.ToString("s"),
                        ex.Message));
                }
                else
                {
                    exceptionBuilder.AppendLine(string.Format(invariantCulture, "{0}", ex.Message));
                }

                // extraInfo is treated as a composite format only when args are supplied. If
                // formatting throws, for example "{1}" with one argument, the raw text is kept,
                // and the finally appends it either way.
                if (!string.IsNullOrWhiteSpace(extraInfo))
                {
                    try
                    {
                        if (args != null && args.Length > 0)
                        {
                            extraInfo = string.Format(invariantCulture, extraInfo,
                                args);
                        }
                    }
                    catch (
                        // ReSharper disable once EmptyGeneralCatchClause
                        Exception)
                    {
                    }
                    finally
                    {
                        exceptionBuilder.AppendLine();
                        exceptionBuilder.AppendLine(extraInfo);
                    }
                }

                // fetch inner exceptions recursively
                var innerException = ex.InnerException;
                // Only messages are added, one per nesting level with an arrow prefix; for
                // example, ex wrapping A wrapping B yields "---> A" and then "---> B".
                while (innerException != null)
                {
                    exceptionBuilder.AppendLine();
                    exceptionBuilder.AppendLine(string.Format(invariantCulture, "---> {0}", innerException.Message));
                    innerException = innerException.InnerException;
                }

                // The full trace is chosen by the property, by an attached debugger, or by the
                // registry value read below.
                var fullStacktrace = IncludeFullStacktrace || Debugger.IsAttached;
                if (!fullStacktrace)
                {
                    try
                    {
                        // might return null on X64 systems managing 32 bit processes
                        using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\CrashControl"))
                        {
                            if (key != null)
                            {
                                // AlwaysShowStackTrace must equal 1. A missing value defaults to
                                // 0, and a value that is not an int throws on the cast and is
                                // ignored by the catch, which leaves the short form.
                                fullStacktrace = (int)key.GetValue("AlwaysShowStackTrace", 0) == 1;
                            }
                        }
                    }
                    catch (
                        // ReSharper disable once EmptyGeneralCatchClause
                        Exception)
                    {
                    }
                }

                // Same decision for the live call stack, using AlwaysShowCallStack from the same
                // key.
                var includeCallStack = IncludeCallStack || Debugger.IsAttached;
                if (!includeCallStack)
                {
                    try
                    {
                        // might return null on X64 systems managing 32 bit processes
                        using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\CrashControl"))
                        {
                            if (key != null)
                            {
                                includeCallStack = (int)key.GetValue("AlwaysShowCallStack", 0) == 1;
                            }
                        }
                    }
                    catch (
                        // ReSharper disable once EmptyGeneralCatchClause
                        Exception)
                    {
                    }
                }

                // The version comes from the entry assembly, and the line is left out when it is
                // blank.
                var version = AssemblyInfoFactory.ForEntryAssembly().InformationalVersion;

                if (!string.IsNullOrWhiteSpace(version))
                {
                    exceptionBuilder.AppendLine();
                    exceptionBuilder.AppendLine(string.Format(invariantCulture, "Version: {0}", version));
                }

                if (fullStacktrace)
                {
                    exceptionBuilder.AppendLine();
                    exceptionBuilder.AppendLine("Stacktrace:");
                    exceptionBuilder.AppendLine(exceptionString);
                }
                else
                {
                    exceptionBuilder.AppendLine();
                    // The short form keeps only the text up to the first newline, which is the top
                    // frame of the mapped trace.
                    exceptionBuilder.AppendLine(exceptionString.Split('\n')[0]);
                }

                if (includeCallStack)
                {
                    exceptionBuilder.AppendLine();
                    exceptionBuilder.AppendLine("Call Stack:");

                    // ReSharper disable once LoopCanBeConvertedToQuery
                    var stackTrace = new StackTrace(true);
                    // Captures the stack of the calling thread at this point, with file info, not
                    // the exception's own stack. Frames whose method is declared in
                    // ExceptionHandler are dropped so the listing starts at the caller, and each
                    // frame is formatted and mapped on its own.
                    foreach (var k in 
                        from f in stackTrace.GetFrames()
                        select new {f, method = f.GetMethod()}
                        into a
                        where a.method.DeclaringType != typeof (ExceptionHandler)
                        select new {a.method, a.f})
                    {
                        var t = new StackTrace(k.f);
                        exceptionBuilder.Append(DeobfuscationSupport.Map(t.ToString()));
                    }
                }

                // Sends the finished report to the sinks and the tracer, tagged with the current
                // Source.
                Exception(exceptionBuilder.ToString(), Source);
            }
            catch (
                // ReSharper disable once EmptyGeneralCatchClause
                Exception)
            {
                // guard clause when algo itself breaks - don't throw further exceptions here!
            }
            finally
            {
                // Runs even when building the report failed. Spitz wraps ex in RethrownException
                // and throws it to the caller; None, Swallows and any other value return normally.
                switch (ExceptionRethrowPolicy)
                {
                    case ExceptionRethrowPolicy.None:
                        // just return, don't rethrow 
                        break;
                    case ExceptionRethrowPolicy.Spitz:
                        throw new RethrownException(ex);
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a compact caller chain from the current thread's stack. It skips the leading
        /// ExceptionHandler frames, keeps only frames from trusted modules, joins
        /// "Type.Method(line: n)" entries with " &lt;- " and folds consecutive repeats. With
        /// firstOnly it returns just "Type.Method" of the first trusted frame. Any failure returns
        /// whatever was built so far.
        /// </summary>
        private static string GetStackTrace(Exception ex, bool firstOnly)
        {
            var result = new StringBuilder();
            try
            {
                // Use the stack trace to get the methods and stack levels.
                var t = new StackTrace(true);
                var essembliesTrusted = new Dictionary<string, bool>();
                var count = 0;
                var procedure = string.Empty;
                var lastProcedure = string.Empty;
                var frameIndex = 0;

                // skip the frames of this class
                StackFrame frame;
                // Moves frameIndex past the run of ExceptionHandler frames at the top. After the
                // loop it points one past the first outside frame, which is why the for loop
                // starts at frameIndex - 1.
                do
                {
                    frame = t.GetFrame(frameIndex);
                    frameIndex++;
                } while (frame.GetMethod().DeclaringType == typeof(ExceptionHandler));

                var lastFrame = t.FrameCount - 1;
                for (var i = frameIndex - 1; i <= lastFrame; i++)
                {
                    var sf = t.GetFrame(i);

                    // Trust is cached per module path, so each module's file version info is read
                    // at most once per call.
                    var alreadyCached = essembliesTrusted.TryGetValue(sf.GetMethod().Module.FullyQualifiedName, out var trusted);
                    // ReSharper disable once InvertIf
                    if (!alreadyCached)
                    {
                        trusted = false;
                        // this is used to determine whether by company or by custom behavior
                        FileVersionInfo versionInfo;
                        try
                        {
                            versionInfo =
                                FileVersionInfo.GetVersionInfo(
                                    sf.GetMethod().Module.FullyQualifiedName);
                        }
                        catch (Exception)
                        {
                            versionInfo = null;
                        }

                        if (versionInfo != null)
                        {
                            // A module is trusted when its file's company name equals the company
                            // read at startup, or when IncludeFullStacktrace is set; unreadable
                            // version info leaves it untrusted.
                            trusted = IncludeFullStacktrace || (versionInfo.CompanyName == _companyName);
                        }

                        essembliesTrusted.Add(sf.GetMethod().Module.FullyQualifiedName, trusted);
                    }
                    // Untrusted frames are skipped without touching the counter, so repeats
                    // separated only by untrusted frames still fold together.
                    if (!trusted)
                    {
                        continue;
                    }

                    procedure = sf.GetMethod().DeclaringType.Name + @"." + sf.GetMethod().Name;

                    if (firstOnly)
                    {
                        return procedure;
                    }

                    // extract line number
                    var lineNumber = sf.GetFileLineNumber();
                    if (lineNumber > 0)
                    {
                        procedure += string.Format("(line: {0})", lineNumber.ToString());
                    }

                    // Worked example: trusted frames A, A, B give count 1 and then 2 at A. At B
                    // the name differs, so "A(repeated 2 times)" is flushed and count resets to 1;
                    // the final flush adds B, giving "A(repeated 2 times) <- B". Different line
                    // numbers make entries differ.
                    if (procedure != lastProcedure && lastProcedure != string.Empty)
                    {
                        AddProcedureToStackTrace(result, lastProcedure, count);
                        count = 1;
                    }
                    else
                    {
                        count++;
                    }

                    lastProcedure = procedure;
                }

                if (count > 0)
                {
                    AddProcedureToStackTrace(result, lastProcedure, count);
                }
            }
            catch (Exception)
            {
            }
            return result.ToString();
        }

        /// <summary>
        /// Appends one entry, preceded by " &lt;- " unless the builder is still empty; empty names
        /// are ignored, and the repeat suffix is added only for counts above one.
        /// </summary>
        private static void AddProcedureToStackTrace(StringBuilder stackTrace, string procedure, int count)
        {
            try
            {
                if (string.IsNullOrEmpty(procedure))
                    return;

                if (stackTrace.Length > 0)
                {
                    stackTrace.Append(" <- ");
                }

                stackTrace.Append(string.Format(CultureInfo.InvariantCulture, "{0}", procedure));

                if (count > 1)
                {
                    stackTrace.Append(string.Format(CultureInfo.InvariantCulture, "(repeated {0} times)", count.ToString()));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Scoped switch that turns sink output off. The constructor waits up to one minute for the
        /// shared semaphore and clears _sinksEnabled only if it got it; Dispose releases and
        /// re-enables only in that case, so a timed-out helper changes nothing. A second helper
        /// blocks until the first is disposed.
        /// </summary>
        private class SinkDisableHelper : IDisposable
        {
            private readonly bool _acquired;
            public SinkDisableHelper()
            {
                Tracer.TraceWarning(@"Couldn't get a lock within timeout for thread {0}.", Thread.CurrentThread.ManagedThreadId);
                var success = _semaphore.Wait(TimeSpan.FromMinutes(1));
                _acquired = success;
                if (success)
                {
                    _sinksEnabled = false;
                }
            }

            public void Dispose()
            {
                if (!_acquired)
                {
                    return;
                }

                Tracer.TraceWarning(@"Released lock for thread {0}.", Thread.CurrentThread.ManagedThreadId);
                _semaphore.Release();
                _sinksEnabled = true;
            }
        }
    }
}
