using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Native;
using Native.Enums;
using Native.Structs;

namespace ELROVAN.WindowManagement
{
    public static class ProcessInformationHelper
    {
        /// <summary>
        /// True when ancestorProcessId is the parent, grandparent, ... of processId.
        /// </summary>
        public static bool IsChildprocess(int processId, int ancestorProcessId)
        {
            return IsChildprocess(processId, ancestorProcessId, GetParentProcessIds());
        }

        /// <summary>
        /// Walks up the parent chain in the process-to-parent map. Ids get reused, so a chain can
        /// run into a loop; each id is visited once.
        /// </summary>
        public static bool IsChildprocess(int processId, int ancestorProcessId, IDictionary<int, int> parentProcessIds)
        {
            HashSet<int> visited = new HashSet<int>();
            int current = processId;
            int parent;
            while (visited.Add(current) && parentProcessIds.TryGetValue(current, out parent))
            {
                if (parent == ancestorProcessId)
                {
                    return true;
                }
                current = parent;
            }
            return false;
        }

        private static Dictionary<int, int> GetParentProcessIds()
        {
            Dictionary<int, int> parents = new Dictionary<int, int>();
            using (SafeSnapshotHandle snapshot = Kernel32.CreateToolhelp32Snapshot(SNAPSHOTFLAGS.Process, 0))
            {
                if (snapshot.IsInvalid)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                PROCESSENTRY32 entry = new PROCESSENTRY32();
                entry.dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32));
                if (Kernel32.Process32First(snapshot, ref entry))
                {
                    do
                    {
                        parents[(int)entry.th32ProcessID] = (int)entry.th32ParentProcessID;
                    }
                    while (Kernel32.Process32Next(snapshot, ref entry));
                }
            }
            return parents;
        }
    }
}
