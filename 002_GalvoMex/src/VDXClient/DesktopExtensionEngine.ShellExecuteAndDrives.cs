/*
 * Starts processes requested by shell-execute messages and reports the outcome, forwards drive and
 * printer mapping requests, closes the window manager on user logoff, and declares native Win32
 * types and a state enum. ProcessShellExecute expands environment variables in the command and
 * working directory and may resolve both through ResolveAppVPackageLocation. It then takes one of
 * three launch paths: the stub helper, a BelreTro IPC request, or Process.Start inside a
 * FileRedirection scope. It returns the stub helper's result, the new process id or 0, and sends a
 * WindowCreateFailedMessage to the server when the start throws.
 */
using IPCMessaging;
using IPCMessaging.Messages;
using Microsoft.Win32;
using GalvoMex;
using ELROVAN.OperatingSystem;
using ELROVAN.OperatingSystem.Printing;
using ELROVAN.WindowManagement;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using TorneLix;
using TorneLix.Messages;

namespace VDXClient
{
    /// <summary>
    /// Manages desktop extension features.
    /// </summary>
    public partial class DesktopExtensionEngine
    {
        #region Start Process

        /// <summary>
        /// Start an application and track it.
        /// </summary>
        /// <param name="sem">Shell Execute Message</param>
        /// <returns>The PID of the started process.</returns>
        int ProcessShellExecute(ShellExecuteMessage sem)
        {
            // Stays 0 on the paths that get no process id: the BelreTro request, a start that
            // reports no new process, and any exception caught by the outer handler.
            var ret = 0;
            try
            {
                string processName = Environment.ExpandEnvironmentVariables(sem.Commandline);
                string workingDir = Environment.ExpandEnvironmentVariables(sem.WorkingDirectory);
                string parentPath = Strings._("40W/a1BkdBaFPkEse3vb2saJhtjHqpshEqR2qrX/i8HJr97hYCWUlQ==");
                int wsPackage;
                
                // wsPackage is 1 when the registry key is absent and 0 when it exists; the 64-bit
                // view is read even from a 32-bit process.
                if (!RegistryOperations.KeyExists(RegistryHive.LocalMachine, RegistryView.Registry64, parentPath))
                    wsPackage = 1;
                else
                    wsPackage = 0;

                // Only when the key exists are the command and working directory passed through
                // ResolveAppVPackageLocation; otherwise the expanded strings are used as they are.
                if (wsPackage == 0)
                {
                    processName = ResolveAppVPackageLocation(processName);
                    workingDir = ResolveAppVPackageLocation(workingDir);
                }

                bool Is64OS = Environment.Is64BitOperatingSystem;
                bool Is64Process = Environment.Is64BitProcess;

                // A 32-bit process on a 64-bit OS starts these files through the stub helper.
                if (Is64OS && !Is64Process && processName.ToLower().EndsWith(Strings._("2RagTuPox9QEVZUtg1DE260chONV")))
                {
                    // The helper's result is returned directly, skipping the priority change, the
                    // idle wait and the failure reporting below.
                    ret = StartWithStubHelper(processName);
                    return ret;
                }

                // Send a BelreTro Process Launch request when a 32-bit process on a 64-bit OS must not use file redirection
                // and a BelreTro is registered for the user.
                if (Is64OS && !Is64Process && sem.Disable64FileRedirection && !RegistryOperations.GetString(
                    RegistryHive.CurrentUser, RegistryView.Registry64, Strings._("ZW0R5hpjiJFVHkyO7jwhLG9qilQN+00IIP9y6sMu2dipLv/8xmEF+Q=="), Strings._("27Eu+uUKSV7rT4ABtokTGbZgll8mhHyXXTcOuB4kJ+s="), "").IsNullOrEmpty())
                {
                    // The request carries the expanded command line but the raw arguments;
                    // Arguments are expanded only on the Process.Start path.
                    var ipcVDXEvent = new IPCShellExecute { Commandline = processName, Arguments = sem.Arguments };
                    // The same registry value is read again and parsed as a Guid; a value that is
                    // not a Guid makes the constructor throw, and the outer catch then leaves the
                    // result at 0.
                    SendBelreTroMessage(new Guid(RegistryOperations.GetString(
                        RegistryHive.CurrentUser, RegistryView.Registry64, Strings._("ZW0R5hpjiJFVHkyO7jwhLG9qilQN+00IIP9y6sMu2dipLv/8xmEF+Q=="), Strings._("27Eu+uUKSV7rT4ABtokTGbZgll8mhHyXXTcOuB4kJ+s="), "")), ipcVDXEvent);
                    // This request yields no process id, so the caller gets 0.
                    ret = 0;
                    return ret;
                }

                // FileName is set later inside the redirection scope, because
                // FileRedirection6432.Redirect may rewrite it there.
                var psi = new ProcessStartInfo
                              {
                                  Arguments = ELROVANEnvironment.ExpandEnvironmentVariables(sem.Arguments),
                                  Verb = sem.Verb,
                                  WorkingDirectory = workingDir,
                                  UseShellExecute = sem.UseShellExecute,                                  
                                  WindowStyle = sem.ProcessWindowStyle
                              };

                Tracer.TraceDebug(string.Format(Strings._("8+jWoOqreb0Ehzlf34eZuA1mL+JT7Ajv4pAuPev941QqKlu7lBdvj9d+oth2j6EXQ2TdpLKq8p9Wm8qfsq8xHA=="), (psi.UseShellExecute ? Strings._("13EKUOTXwhjgMyBHJyecDC81Gjhk") : Strings._("leao40LUzDjmc5znnzYnh2mR")), processName, psi.Arguments));

                var process = new Process { StartInfo = psi };
                bool started = false;

                try
                {
                    // Only Process.Start runs inside this scope; the priority change and the idle
                    // wait happen after it is disposed.
                    using (var fileRedirection = new FileRedirection())
                    {
                        psi.FileName = processName;

                        // Redirection handling applies only on a 64-bit OS when the connection
                        // says the workspace manager is in control server side. A 32-bit process
                        // with Disable64FileRedirection disables redirection, a 64-bit process
                        // without that flag has its file name passed through Redirect, and the
                        // other two combinations leave the name unchanged.
                        if (Is64OS && _connectionInfo.WorkspaceManagerInControlServerSide)
                        {
                            if (!Is64Process && sem.Disable64FileRedirection)
                                fileRedirection.Disable();

                            if (Is64Process && !sem.Disable64FileRedirection)
                                psi.FileName = FileRedirection6432.Redirect(psi.FileName);
                        }

                        started = process.Start();
                    }

                    if (started)
                    {
                        // A failure to set the priority is only traced, so the process id is still
                        // returned.
                        try
                        {
                            if (sem.ProcessPriority != System.Diagnostics.ProcessPriorityClass.Normal) // Don't bother changing priority if it's the normal
                                process.PriorityClass = sem.ProcessPriority;
                        }
                        catch (Exception e)
                        {
                            Tracer.TraceWarning(Strings._("MsKY9XHBSF2hvYxCDVP+mfB+ZBtWRpOrhrl/5OKxPd4b/Ydskz/bHw==") + sem.ProcessPriority.ToString() + Strings._("SmazLpoUWzGLcDdvazZvd7mYJaKIhmMJaYZhzFrYt2eWO/HWX6Vciyr/kFW5RgjSOWCSO91WJG2BJMhhoDCvOg==") + e.ToString());
                        }

                        // WaitForInputIdle throws for a process without a graphical interface,
                        // such as a console program. Because started is already true, the outer
                        // catch then traces the exception and still returns process.Id.
                        process.WaitForInputIdle();
                        // Refresh discards cached process information before the id is read.
                        process.Refresh();
                        ret = process.Id;
                    }

                    // Process.Start returns false when no new process was started
                    if (!started)
                    {
                        // A relative or malformed name makes the Uri constructor throw; the
                        // exception is swallowed here so the check below still runs.
                        try
                        {
                            // If the filename looks like a valid path, then assume success
                            if (File.Exists(psi.FileName))
                            {
                                started = true;
                            }
                            else
                            {
                                var uri = new Uri(psi.FileName);
                                if (uri.Authority.Length != 0)
                                    started = true;
                            }
                        }
                        catch
                        {
                        }

                        if (!started)
                        {
                            try
                            {
                                var uri = new Uri(psi.FileName);
                                if (uri.Authority.Length != 0)
                                    started = true;
                            }
                            catch (Exception)
                            {
                                started = true;
                            }
                        }
                    }

                    // Reaching this trace means the name parsed as a URI with an empty authority,
                    // and ret stays 0.
                    if (!started)
                        Tracer.TraceWarning(Strings._("wqPKrdUYmwXtPwSl4+xigfnBZYmz8ABLpiB3psTJ6ej4VLM4j2GngZeosp+/ne4lXMrHmxfTOvX5AgITqIXheQ==") + processName + Strings._("vNkSW2uvMkHOkalrwLcAVUzG0mM="));
                }
                catch (Exception ex)
                {
                    // started is still false only when the exception came from Start or the
                    // redirection steps before it, so the server is told the window could not be
                    // created and 0 is returned.
                    if (!started)
                    {
                        Tracer.TraceWarning(Strings._("dTNLF31h8D8KYv5MKKBLOoSwPkjXfSanxOb3yN+25ARQAdEDWXAg+RB5yIu4M2pc1eixRU7/EUW3b8K0r2hbxg==") + psi.FileName + Strings._("zmJXpLGaIWnS/kv9bTOGCQW3EggQ") + psi.Arguments + Strings._("4MOfEX7aW6wV5uNbiYwoGpQ="));
                        var warn = new WindowCreateFailedMessage { ProcessName = processName, ErrorMessage = ex.Message };
                        SendMessageToServer(warn);
                        ret = 0;
                        return ret;
                    }

                    // Otherwise the process did start and the exception came from a later step, so
                    // its id is still returned.
                    Tracer.TraceDebug(Strings._("YJYzeeYNhd5KLN27a73LZeGMXJmwtCdPmirv5zFg7SY=") + ex.ToString());
                    ret = process.Id;
                }
            }
            catch (Exception ex)
            {
                // Errors outside the inner try, such as an unparsable Guid or a failure in the
                // stub helper, go to the shared handler, and the method returns 0.
                ExceptionHandler.HandleException(ex);
            }

            return ret;
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Maps a drive on the client
        /// </summary>
        /// <param name="d">Drive Info</param>
        void ConnectDrive(ConnectDrivesMessage.DriveInfo d)
        {
            // Mapping is delegated entirely to MapDrive.
            MapDrive(d);
        }

        /// <summary>
        /// Maps a printer on the client
        /// </summary>
        /// <param name="p">Message Printer Info</param>
        void ConnectPrinter(ConnectPrintersMessage.PrinterInfo p)
        {
            // Mapping is delegated entirely to MapPrinter.
            MapPrinter(p);
        }

        #endregion

        /// <summary>
        /// Tell the client to logoff and shutdown.
        /// </summary>
        void OnUserLogoff(object asender, EventArgs ae)
        {
            // We're done
            WindowManager.Close();
        }

        #region Native types

        /// <summary>
        /// Matches the Win32 window enumeration callback shape, where returning false stops the
        /// enumeration.
        /// </summary>
        delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// Values follow the Win32 GetWindow command numbers, so renumbering them would change
        /// which window is returned.
        /// </summary>
        enum GetWindow_Cmd : uint
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
            GW_ENABLEDPOPUP = 6
        }

        /// <summary>
        /// Several names share a value, such as EVENT_ALL_ACCESS, SEMAPHORE_ALL_ACCESS and
        /// TIMER_ALL_ACCESS at 0x001F0003, so converting a value back to a name cannot tell them
        /// apart.
        /// </summary>
        [Flags]
        enum SYNCOBJECTACCESS : uint
        {
            DELETE = 0x00010000,
            READ_CONTROL = 0x00020000,
            WRITE_DAC = 0x00040000,
            WRITE_OWNER = 0x00080000,
            SYNCHRONIZE = 0x00100000,
            EVENT_ALL_ACCESS = 0x001F0003,
            EVENT_MODIFY_STATE = 0x0002,
            MUTEX_ALL_ACCESS = 0x001F0001,
            MUTEX_MODIFY_STATE = 0x0001,
            SEMAPHORE_ALL_ACCESS = 0x001F0003,
            SEMAPHORE_MODIFY_STATE = 0x0002,
            TIMER_ALL_ACCESS = 0x001F0003,
            TIMER_MODIFY_STATE = 0x0002,
            TIMER_QUERY_STATE = 0x0001
        }

        #endregion

        /// <summary>
        /// Connection and engine states.
        /// </summary>
        public enum VDXStates
        {
            /// <summary>
            /// Numbers are explicit, so each value keeps its meaning if members are reordered.
            /// </summary>
            ConnectedEngineStopped = 0,
            ConnectedEngineRunning = 1,
            ConnectedEngineStopping = 2,
            Disconnected = 3,
            Background = 4
        }
    }
}
