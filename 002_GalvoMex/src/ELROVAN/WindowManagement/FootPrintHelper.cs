using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Native;

namespace ELROVAN.WindowManagement
{
    /// <summary>
    /// Marks our process with an environment variable that every process started from it inherits,
    /// and finds that mark in the environment block of another process.
    /// </summary>
    public static class FootPrintHelper
    {
        private const uint PROCESS_QUERY_INFORMATION = 0x0400;
        private const uint PROCESS_VM_READ = 0x0010;

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_BASIC_INFORMATION
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass, ref PROCESS_BASIC_INFORMATION processInformation, int processInformationLength, out int returnLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, byte[] lpBuffer, IntPtr dwSize, out IntPtr lpNumberOfBytesRead);

        private static string _footprint;

        /// <summary>
        /// Sets the variable in our own environment, so it is passed to the processes we start.
        /// </summary>
        public static void SetupFootprinting(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value);
            _footprint = name + "=" + value;
        }

        public static bool CheckProcessForFootPrint(Process process)
        {
            if (_footprint == null)
            {
                return false;
            }
            string environment = ReadEnvironmentBlock(process.Id);
            return environment != null && HasFootPrint(environment, _footprint);
        }

        /// <summary>
        /// An environment block is a list of "name=value" strings, each ended by a NUL.
        /// </summary>
        private static bool HasFootPrint(string environmentBlock, string footprint)
        {
            foreach (string entry in environmentBlock.Split('\0'))
            {
                if (string.Equals(entry, footprint, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads PEB.ProcessParameters.Environment of a process of our own bitness; null when the
        /// process cannot be read.
        /// </summary>
        private static string ReadEnvironmentBlock(int processId)
        {
            IntPtr hProcess = Kernel32.OpenProcess(PROCESS_QUERY_INFORMATION | PROCESS_VM_READ, false, (uint)processId);
            if (hProcess == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                PROCESS_BASIC_INFORMATION pbi = new PROCESS_BASIC_INFORMATION();
                int returnLength;
                if (NtQueryInformationProcess(hProcess, 0, ref pbi, Marshal.SizeOf(pbi), out returnLength) != 0)
                {
                    return null;
                }
                bool is64 = IntPtr.Size == 8;
                IntPtr parameters = ReadPointer(hProcess, pbi.PebBaseAddress + (is64 ? 0x20 : 0x10));
                if (parameters == IntPtr.Zero)
                {
                    return null;
                }
                IntPtr environment = ReadPointer(hProcess, parameters + (is64 ? 0x80 : 0x48));
                IntPtr environmentSize = ReadPointer(hProcess, parameters + (is64 ? 0x3F0 : 0x290));
                byte[] buffer = Read(hProcess, environment, (int)environmentSize.ToInt64());
                return buffer == null ? null : Encoding.Unicode.GetString(buffer);
            }
            finally
            {
                Kernel32.CloseHandle(hProcess);
            }
        }

        private static IntPtr ReadPointer(IntPtr hProcess, IntPtr address)
        {
            byte[] buffer = Read(hProcess, address, IntPtr.Size);
            if (buffer == null)
            {
                return IntPtr.Zero;
            }
            return IntPtr.Size == 8 ? new IntPtr(BitConverter.ToInt64(buffer, 0)) : new IntPtr(BitConverter.ToInt32(buffer, 0));
        }

        private static byte[] Read(IntPtr hProcess, IntPtr address, int size)
        {
            if (address == IntPtr.Zero || size <= 0)
            {
                return null;
            }
            byte[] buffer = new byte[size];
            IntPtr read;
            if (!ReadProcessMemory(hProcess, address, buffer, new IntPtr(size), out read))
            {
                return null;
            }
            return buffer;
        }
    }
}
