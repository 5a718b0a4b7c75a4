/*
 * Finds the parent of a process by walking a Toolhelp snapshot of processes until the given id
 * appears, returning -1 when it is absent or the snapshot is empty, and throwing Win32Exception on
 * other failures.
 */
using Native.Structs;
using System.ComponentModel;
using System.Diagnostics;
using Native;
using Enums = Native.Enums;
using System;

namespace VDXClient
{
    static class ProcessHelper
    {
        internal static int ParentProcessId(int Id)
        {
            PROCESSENTRY32 info = new PROCESSENTRY32();
            // Process32First fails unless dwSize holds the structure size.
            info.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(PROCESSENTRY32));
            using (var snapshot = Kernel32.CreateToolhelp32Snapshot(Enums.SNAPSHOTFLAGS.Process, (UInt32)Id))
            {
                if (snapshot.IsInvalid)
                    throw new Win32Exception();

                if (Kernel32.Process32First(snapshot, ref info) == false)
                {
                    var error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    // 18 is ERROR_NO_MORE_FILES: the snapshot held no processes.
                    if (error == 18)
                        return -1;

                    throw new Win32Exception(error);
                }
                do if ((int)info.th32ProcessID == Id)
                        return (int)info.th32ParentProcessID;
                while (Kernel32.Process32Next(snapshot, ref info));
            }
            return -1;
        }
    }
}
