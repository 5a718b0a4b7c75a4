/*
 * Lists processes, picks one, or checks whether one is running, limited to a single Windows
 * session. Current-session variants look up the caller's session once and cache it. Each query
 * fetches processes, either all of them or by name, keeps those whose SessionId matches, and
 * disposes the rest. Callers therefore own, and must dispose, every Process returned to them. The
 * single-process and is-running helpers build on the by-name filter and dispose whatever they do
 * not hand back.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace GalvoMex
{
    public static partial class ProcessOperations
    {
        /// <summary>
        /// Null until the first lookup; after that it holds the current process's session id for
        /// the rest of the program's run.
        /// </summary>
        private static int? _CurrentSessionId;
        private static int GetCurrentSessionId()
        {
            // Only the first call queries the system; later calls read the cached value.
            if (!_CurrentSessionId.TryGetValue(out var currentSessionId))
            {
                Process currentProcess = null;
                try
                {
                    currentProcess = Process.GetCurrentProcess();
                    currentSessionId = currentProcess.SessionId;
                    _CurrentSessionId = currentSessionId;
                }
                finally
                {
                    // The Process object from GetCurrentProcess is disposed right after SessionId
                    // is read, because only the number is kept.
                    currentProcess?.Dispose();
                }
            }

            return currentSessionId;
        }

        public static Process[] GetProcessesInSession(int sessionId)
        {
            Process[] processes = Process.GetProcesses();
            List<Process> sessionProcesses = new List<Process>();

            for (int i = 0; i < processes.Length; i++)
            {
                Process currentProcess = processes[i];
                if (currentProcess.SessionId==sessionId)
                {
                    sessionProcesses.Add(currentProcess);
                }
                else
                {
                    // Non-matching processes are disposed here so their handles are released;
                    // matching ones pass to the caller undisposed.
                    currentProcess.Dispose();
                }
            }

            return sessionProcesses.ToArray();
        }
        public static Process[] GetProcessesInCurrentSession()
        {
            return GetProcessesInSession(GetCurrentSessionId());
        }
        public static Process[] GetProcessesByNameInSession(string processName, int sessionId)
        {

            // GetProcessesByName matches across all sessions, so the session filter below is still
            // needed.
            Process[] processes = Process.GetProcessesByName(processName);
            List<Process> sessionProcesses = new List<Process>();

            for (int i = 0; i < processes.Length; i++)
            {
                Process currentProcess = processes[i];
                if (currentProcess.SessionId == sessionId)
                {
                    sessionProcesses.Add(currentProcess);
                }
                else
                {
                    currentProcess.Dispose();
                }
            }

            return sessionProcesses.ToArray();

        }
        public static Process[] GetProcessesByNameInCurrentSession(string processName)
        {
            return GetProcessesByNameInSession(processName, GetCurrentSessionId());
        }
        public static Process GetProcessByNameInSession(string processName, int sessionId)
        {
            Process process;
            Process[] processes;
            int processesCount;
            bool multiple;
            int processIndex;

            process = null;
            processes = GetProcessesByNameInSession(processName, sessionId);
            processesCount = processes.Length;
            // Despite its name, this flag is true whenever at least one match exists, even a
            // single one.
            multiple = (processesCount > 0);

            if (multiple)
            {
                // The first match is the one returned; with several matches, which one that is
                // depends on the order GetProcessesByName produced.
                process = processes[0];

                for (processIndex = 1;
                    processIndex < processesCount;
                    processIndex++)
                {
                    // The remaining matches, from index 1 onward, are disposed, so only the
                    // returned process stays open.
                    processes[processIndex].Dispose();
                }
            }

            // Null when no process with that name runs in the given session.
            return process;
        }
        public static Process GetProcessByNameInCurrentSession(string processName)
        {
            return GetProcessByNameInSession(processName, GetCurrentSessionId());
        }
        public static bool IsProcessRunningInSession(string processName, int sessionId)
        {
            bool isRunning = false;
            Process[] processes = GetProcessesByNameInSession(processName, sessionId);
            for (int i = 0; i < processes.Length; i++)
            {
                Process currentProcess = processes[i];
                // Every match is disposed at once, so the loop releases all handles while
                // recording that at least one match was found.
                currentProcess.Dispose();
                isRunning = true;
            }

            return isRunning;
        }
        public static bool IsProcessRunningInCurrentSession(string processName)
        {
            return IsProcessRunningInSession(processName, GetCurrentSessionId());
        }
    }
}
