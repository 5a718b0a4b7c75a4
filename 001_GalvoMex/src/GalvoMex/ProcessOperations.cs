/*
 * Finds processes by Windows session id, either a given session or the current process's session.
 * GetProcessesInSession filters a snapshot of all processes by SessionId, and the name lookups
 * reduce the array from GetProcessesByNameInSession to its first entry or a yes/no answer. The
 * current session id is read once and cached in a static field that every CurrentSession method
 * shares. Process objects that are not returned are disposed, so the caller owns only the ones it
 * receives.
 */
using System.Diagnostics;
using System.Collections.Generic;

namespace GalvoMex
{
	public static partial class ProcessOperations
	{
		/// <summary>
		/// This stays null until the first GetCurrentSessionId call and holds the cached id after
		/// that.
		/// </summary>
		private static int? _CurrentSessionId;

		#region Private Methods
		private static int GetCurrentSessionId()
		{
			int sessionId;

			// Later calls return the cached value without opening a new Process.
			if (!_CurrentSessionId.TryGetValue( out sessionId ))
			{
				using (var p = Process.GetCurrentProcess())
				{
					sessionId = p.SessionId;
				}
				_CurrentSessionId = sessionId;
			}
			return sessionId;
		}

		#endregion

		#region Public Methods

		public static Process[] GetProcessesInSession(
			int sessionId )
		{
			List<Process> processes;
			Process[] processArray;
			int elementIndex;
			Process process;
			bool sessionMatch;

			processArray = Process.GetProcesses();
			processes = new List<Process>();

			for (elementIndex = 0;
				elementIndex < processArray.Length;
				elementIndex++)
			{
				process = processArray[elementIndex];

				sessionMatch = (process.SessionId == sessionId);
				if (sessionMatch)
				{
					processes.Add( process );
				}
				else
				{
					// Entries that do not match are disposed here because the caller never
					// receives them.
					process.Dispose();
				}
			}

			return processes.ToArray();
		}

		public static Process[] GetProcessesInCurrentSession()
		{
			Process[] processes;
			processes = GetProcessesInSession( GetCurrentSessionId() );
			return processes;
		}

		public static Process[] GetProcessesByNameInCurrentSession(
			string processName )
		{
			Process[] processes;

			processes = GetProcessesByNameInSession(
				processName, GetCurrentSessionId() );
			return processes;
		}

		public static Process GetProcessByNameInSession(
			string processName,
			int sessionId )
		{
			Process process;
			Process[] processes;
			int processesCount;
			bool multiple;
			int processIndex;

			process = null;
			processes = GetProcessesByNameInSession( processName, sessionId );
			processesCount = processes.Length;
			// This is true when at least one process matched, and with zero matches the method
			// returns null.
			multiple = (processesCount > 0);

			if (multiple)
			{
				process = processes[0];

				// Index 0 is returned, so disposal starts at 1; for example, three matches return
				// the first and dispose the other two.
				for (processIndex = 1;
					processIndex < processesCount;
					processIndex++)
				{
					processes[processIndex].Dispose();
				}
			}

			return process;
		}

		public static Process GetProcessByNameInCurrentSession(
			string processName )
		{
			Process process;

			process = GetProcessByNameInSession(
				processName, GetCurrentSessionId() );
			return process;
		}

		public static bool IsProcessRunningInSession(
			string processName,
			int sessionId )
		{
			Process[] processes;
			int processesCount;
			int processIndex;
			bool match;
			Process process;

			match = false;
			processes = GetProcessesByNameInSession( processName, sessionId );
			processesCount = processes.Length;

			for (processIndex = 0;
				processIndex < processesCount;
				processIndex++)
			{
				process = processes[processIndex];
				// Each element sets the flag and is then disposed, so the result is true when the
				// array is non-empty, and no Process is returned to the caller.
				match = true;
				process.Dispose();
			}

			return match;
		}

		public static bool IsProcessRunningInCurrentSession(
			string processName )
		{
			bool running;
			running = IsProcessRunningInSession(
				processName, GetCurrentSessionId() );
			return running;
		}

		#endregion
	}
}
