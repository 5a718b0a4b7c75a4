/*
 * Finds a process's parent by asking NtQueryInformationProcess in ntdll for the basic information
 * block, then opening the process whose id that block records. GetParent wraps the native lookup
 * so that any failure becomes a traced warning and a null result.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GalvoMex
{
    public static class ProcessExtensionMethods
    {
        public static Process GetParent(this Process process)
        {
            Process parentProcess = null;
            try
            {
                parentProcess = NativeMethods.GetParentProcess(process);
            }
            catch (Exception ex)
            {
                // Any failure ends here and is only traced, so callers must expect null. Failures
                // include a nonzero status or a parent id that GetProcessById cannot open, for
                // example because that process has exited.
                Tracer.TraceWarning(ey.acf(64127), new object[] { ex });

            }
            return parentProcess;
        }
        
        private static class NativeMethods
        {
            [DllImport("ntdll.dll", SetLastError = true)]
            private static extern int NtQueryInformationProcess(IntPtr processHandle, ProcessInformationClass processInformationClass,
               ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);
            
            public static Process GetParentProcess(Process process)
            {
                ProcessBasicInformation pbi = new ProcessBasicInformation();
                // The struct's marshalled size is passed as the buffer length. A nonzero NTSTATUS
                // is then raised as a Win32Exception, which GetParent catches.
                int status = NtQueryInformationProcess(process.Handle, ProcessInformationClass.ProcessBasicInformation, ref pbi, Marshal.SizeOf(pbi), out int returnLength);
                if (status != 0)
                    throw new Win32Exception(status);

                // The parent id is pointer-sized in the native struct, so it is narrowed to int
                // before GetProcessById.
                return Process.GetProcessById(pbi.InheritedFromUniqueProcessId.ToInt32());
            }

            private enum ProcessInformationClass
            {
                ProcessBasicInformation = 0,
                ProcessDebugPort = 7,
                ProcessWow64Information = 26,
                ProcessImageFileName = 27
            }
            
            /// <summary>
            /// Sequential layout with six pointer-sized fields matches the native basic information
            /// block, so the field order and count must stay as they are for the returned ids to
            /// land in the right fields.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            private struct ProcessBasicInformation
            {
                public IntPtr Reserved1;
                public IntPtr PebBaseAddress;
                public IntPtr Reserved2_0;
                public IntPtr Reserved2_1;
                public IntPtr UniqueProcessId;
                public IntPtr InheritedFromUniqueProcessId;
            }


        }
    }
}
