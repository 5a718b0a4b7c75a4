/*
 * Finds another running process that shares this process's name and main-module file path, and
 * returns the first match or null. Processes whose module cannot be read are passed over, so a
 * match is found only among processes this one may inspect.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace GalvoMex
{
    public static partial class SingleInstance
    {
        private static Mutex _singleInstanceMutex = null;
        private static bool _isFirstInstance = false;

        public static Process FindPriorProcess()
        {
            Process result = null;
            Process currentProcess = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                // Reading MainModule can throw for processes this one cannot inspect; such a
                // process is skipped.
                try
                {
                    // Comparing Id excludes this process itself, and comparing the executable path
                    // excludes unrelated programs that share the process name.
                    if (process.Id != currentProcess.Id && process.MainModule.FileName == currentProcess.MainModule.FileName)
                    {
                        result = process;
                        break;
                    }
                }
                catch (Win32Exception)
                {
                }
            }
            return result;
        }
    }
}
