using System.Diagnostics;

namespace ELROVAN
{
    public static class ELROVANHelper
    {
        /// <summary>
        /// Process name of the ELROVAN shell, which takes Explorer's place as the Windows shell and
        /// shows or hides its taskbar on the TaskbarCreated broadcast.
        /// </summary>
        public const string ELROVAN_SHELL_PROCESS_NAME = "ELROVANShell";

        /// <summary>
        /// True when an ELROVAN shell process runs; with currentSessionOnly only one in the session
        /// of this process counts.
        /// </summary>
        public static bool IsELROVANShellRunning(bool currentSessionOnly)
        {
            bool running = false;
            int ourSessionId = Process.GetCurrentProcess().SessionId;
            Process[] shells = Process.GetProcessesByName(ELROVAN_SHELL_PROCESS_NAME);
            foreach (Process shell in shells)
            {
                if (!currentSessionOnly || shell.SessionId == ourSessionId)
                {
                    running = true;
                }
                shell.Dispose();
            }
            return running;
        }
    }
}
