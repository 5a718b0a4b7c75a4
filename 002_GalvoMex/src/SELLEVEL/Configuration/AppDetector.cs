/*
 * Finds the process that owns a window and classifies it by process name. Detect goes from the
 * handle to a process ID through GetWindowThreadProcessId, then to the process name, then to a
 * case-insensitive match against Application. GetProcessFileNameForWindow uses the same ID lookup
 * to get the executable's full path. Each path catches lookup exceptions, traces a warning and
 * falls back to unknown or an empty string.
 */
using GalvoMex;
using System;
using System.Runtime.InteropServices;

namespace SELLEVEL.Configuration
{
    public static class AppDetector
    {
        public enum Application
        {
            cdviewer,
            dorveliohelper,
            wfcrun32,
            sidebar,
            pn,
            dwm,
            wswc,
            csrss,
            u4personeelsalaris,
            acad,
            acadlt,
            dwgviewr,
            pseudocontainer2,
            unknown
        }

        /// <summary>
        /// The returned thread ID is ignored; only the process ID written through procId is used.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, ExactSpelling = true)]
        private static extern int GetWindowThreadProcessId(System.IntPtr hwnd, ref int procId);

        public static AppDetector.Application Detect(System.IntPtr windowHandle)
        {
            AppDetector.Application result = AppDetector.Application.unknown;
            try
            {
                string processNameForWindow = AppDetector.GetProcessNameForWindow(windowHandle);
                // If parsing fails, TryParse leaves result at the default, which is the first
                // member rather than unknown, so it is reset here. An empty name from a failed
                // lookup also ends up here. For example, "ACAD" parses to acad.
                if (!Enum.TryParse<AppDetector.Application>(processNameForWindow, true, out result))
                {
                    result = AppDetector.Application.unknown;
                }
            }
            catch (System.Exception ex)
            {
                Tracer.TraceWarning(2106, new object[]
                {
                    ex.Message
                });
            }
            return result;
        }

        private static int GetProcessIDForWindow(System.IntPtr windowHandle)
        {
            int result = 0;
            // procId starts at 0, so if the call writes no ID, 0 is passed on to GetProcessById.
            AppDetector.GetWindowThreadProcessId(windowHandle, ref result);
            return result;
        }

        private static string GetProcessNameForWindow(System.IntPtr windowHandle)
        {
            string result = string.Empty;
            try
            {
                // GetProcessById throws if no process has that ID, for instance because the
                // process has exited. The catch turns this into an empty name.
                System.Diagnostics.Process processById = System.Diagnostics.Process.GetProcessById(AppDetector.GetProcessIDForWindow(windowHandle));
                if (processById != null)
                {
                    result = processById.ProcessName;
                }
            }
            catch (System.Exception ex)
            {
                Tracer.TraceWarning(2109, new object[]
                {
                    ex.Message
                });
            }
            return result;
        }

        public static string GetProcessFileNameForWindow(System.IntPtr windowHandle)
        {
            string result = string.Empty;
            try
            {
                System.Diagnostics.Process processById = System.Diagnostics.Process.GetProcessById(AppDetector.GetProcessIDForWindow(windowHandle));
                if (processById != null)
                {
                    // Reading MainModule can throw if the process's modules cannot be read; that
                    // failure also yields an empty string.
                    result = processById.MainModule.FileName;
                }
            }
            catch (System.Exception ex)
            {
                Tracer.TraceWarning(2105, new object[]
                {
                    ex.Message
                });
            }
            return result;
        }
    }
}
