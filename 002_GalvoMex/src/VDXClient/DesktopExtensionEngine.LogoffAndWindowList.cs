/*
 * Polls a per-user registry value on a timer and acts on the request it holds (restart, logoff,
 * credential request or authentication), then tells a Windows service over a named pipe whether
 * shutdown should stay blocked. The timer handler stops the timer, reads and decrypts the value,
 * clears or deletes it, and starts the timer again at the end, so passes never overlap.
 * SendBlockShutdownMessage builds a header-plus-body buffer and sends it through a short-lived
 * pipe client. The window code walks the z-order bottom to top to record topmost flags, while an
 * enumeration callback picks shell windows by class and process name and passes them to
 * CreateOrDestroyWindow, which tracks them in shared collections under a lock.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Threading;
using GalvoMex;
using ELROVAN.WindowManagement;
using TorneLix;
using TorneLix.Messages;
using SELLEVEL.Configuration;
using ELROVAN.IO.Pipes;
using System.ServiceProcess;
using System.Timers;
using ELROVAN.IPCMessaging.Messages;
using ELROVAN.IPCMessaging;
using Message = ELROVAN.IPCMessaging.Messages.IPCBaseMessage;

namespace VDXClient
{
    /// <summary>
    /// Class to manage diagnostics messages and for processing instructions.
    /// </summary>
    public partial class DesktopExtensionEngine
    {
        private void subscriberTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a slow pass (pipe sends, the polling loop, credential checks)
            // from being re-entered by the next Elapsed event; the Start after the try/catch
            // resumes polling even when the pass threw.
            _subscriberTimer.Stop();

            try
            {
                // The flag is set when a validation request goes out; while it stays set, each
                // tick checks whether the named process has exited.
                if (_passwordValidationInProgress)
                {
                    #region Make sure we don't block logoff when VDX process is no longer running

                    // GetProcessesByName matches the name without the ".exe" extension and counts
                    // matching processes in every session on the machine.
                    if (Process.GetProcessesByName("VDX").Length == 0)
                    {
                        Tracer.TraceDebug("We got here because the VDX process is no longer running, so we need to remove the block shutdown flag.");

                        // The value is deleted and the block released before Kill, because Kill
                        // ends this process at once and nothing after it runs.
                        RegistryOperations.DeleteValue(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff");

                        SendBlockShutdownMessage(false);

                        Process.GetCurrentProcess().Kill();
                    }

                    #endregion
                }

                // An absent value reads as an empty string, which the last branch's IsNullOrEmpty
                // test excludes.
                string encryptedStringValue = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff", "");

                #region Restart is in progress

                // The value is decrypted again for each branch it is tested against; a restart
                // request empties the value so the same request is not handled twice.
                if (Encryption.Decrypt(encryptedStringValue, "myKey", false).EqualTo("LogoffNoDialogFlagRequestRestart", false))
                {
                    Tracer.TraceInfo("\t Restart in progress, resetting BlockLogoff.");

                    RegistryOperations.SetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff", "", false);
                    // Restart sends Lock = true, keeping shutdown blocked, unlike the logoff
                    // branch below.
                    SendBlockShutdownMessage(true);
                }
                    
                #endregion
                #region Logoff is in progress

                else if (Encryption.Decrypt(encryptedStringValue, "myKey", false).EqualTo("LogoffNoDialogFlagRequestLogoff", false))
                {
                    // Logoff empties the value the same way but sends Lock = false, so the service
                    // stops blocking shutdown.
                    Tracer.TraceInfo("\t Logoff in progress, resetting BlockLogoff.");

                    RegistryOperations.SetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff", "", false);
                    SendBlockShutdownMessage(false);
                }
                #endregion
                else if (!String.IsNullOrEmpty(encryptedStringValue))
                {
                    #region Credentials request
                    // Any other non-empty value is either a credentials request, handled here, or
                    // an encrypted credential payload, handled in the else branch.
                    if (Encryption.Decrypt(encryptedStringValue, "myKey", false).ToLower().EqualTo("CredentialsRequest", false))
                    {

                        // A fresh encrypted marker is written, then read back every 100 ms until
                        // the stored ciphertext equals it, so the write is confirmed before the
                        // value is deleted; the loop has no exit other than a match.
                        string secretValue = Encryption.Encrypt("NoRequestInProgress", "myKey", false);

                        RegistryOperations.SetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff", secretValue, false);
                        while (!RegistryOperations.GetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff", "").EqualTo(secretValue, false))
                        {
                            Thread.Sleep(100);
                        }

                        // Deleting the value and releasing the block before the kill leaves no
                        // pending request and no shutdown hold behind.
                        RegistryOperations.DeleteValue(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff");

                        #region Remove the block shutdown message

                        SendBlockShutdownMessage(false);

                        #endregion

                        // Kill the process.
                        Process.GetCurrentProcess().Kill();
                    }
                    else
                    {
                        // The value is emptied first so the same payload is not processed again on
                        // the next tick.
                        RegistryOperations.SetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "BlockLogoff", "", false);

                        // The install directory comes from the service's registry key; an empty
                        // result skips all remaining processing.
                        string installDir = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64, @"SYSTEM\CurrentControlSet\Services\belretro\", "Install_Dir", "") + $@"";

                        if (!installDir.Equals($@""))
                        {
                            IniFile configFile = new IniFile(installDir + $@"VDX.config.xml");

                            // The stored username selects the mode and is compared after ToLower;
                            // a name matching neither case sends nothing in this pass.
                            string username = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.CurrentUser, $@"SOFTWARE\ELROVAN\VDX\TempLogin", "VDXUsername", "");

                            // Setting the flag here makes later ticks run the process-exit check
                            // at the top of the handler.
                            _passwordValidationInProgress = true;

                            switch (username.ToLower())
                            {
                                case "userkerberosauthentication":

                                    #region Send the request to validate (encrypted) present user's credentials
                                    // The registry value is sent still encrypted, without
                                    // decrypting it in this process.
                                    ValidatePasswordRequestMesssage mesage = new ValidatePasswordRequestMesssage() { EncryptedCredentials = encryptedStringValue };
                                    Tracer.TraceInfo("\t Asking VDX to validate current user credentials.");
                                    SendMessageToServer(mesage);
                                    Tracer.TraceInfo("\t Asking VDX to validate user and service credential.");

                                    #endregion

                                    break;

                                case "userauthentication":

                                    #region Process authentication request

                                    /*
                                    * Authentication is about establishing a new user context.
                                    */
                                    string credentialsFromRegistry = Encryption.Decrypt(encryptedStringValue, "myKey", false);

                                    // The payload is tab-separated with the user name first and
                                    // the password second; for example "user\tpass" splits into
                                    // ["user", "pass"]. A payload with no tab yields one element,
                                    // so the index [1] below throws and the outer catch handles
                                    // it.
                                    string[] credentialsArray = credentialsFromRegistry.Split('\t');


                                    UserManager userManager = new UserManager();

                                    #region Credentials Valid, session will restart with new user context.

                                    // Both branches store the same encrypted record in
                                    // _LastCredentials_; only a valid result also sends Lock =
                                    // false to release the shutdown block.
                                    if (userManager.VerifyCredentials(credentialsArray[0], credentialsArray[1]))
                                    {
                                        // For example, "user\tpass" is stored encrypted as
                                        // "user\tpass-1".
                                        RegistryOperations.SetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "_LastCredentials_", Encryption.Encrypt(credentialsFromRegistry + "-1", "myKey", false), false);
                                        SendBlockShutdownMessage(false);
                                    }

                                    #endregion

                                    #region Credentials NOT Valid

                                    else
                                    {
                                        RegistryOperations.SetString(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64, @"SOFTWARE\ELROVAN\VDX", "_LastCredentials_", Encryption.Encrypt(credentialsFromRegistry + "-1", "myKey", false), false);
                                    }

                                    #endregion

                                    #endregion

                                    // Reset here because this branch finishes within the pass,
                                    // unlike the Kerberos branch, which leaves the flag set.
                                    _passwordValidationInProgress = false;

                                    break;
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are handled here so the timer restart below still runs.
                ExceptionHandler.HandleException(ex);
            }
            _subscriberTimer.Start();
        }

        private void SendBlockShutdownMessage(bool locking)
        {
            try
            {
                // The service is looked up by exact name; a pipe connection is attempted only when
                // it exists and is Running.
                ServiceController serviceController = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "VCSensor");

                if (serviceController != null && serviceController.Status == ServiceControllerStatus.Running)
                {
                    // A new client is created for every call and stopped at the end, so no
                    // connection outlives one message.
                    PipeClient pipeClient = new PipeClient(1000, 5, true);
                    // Start's result is overwritten by SendMessage; whether to send is decided by
                    // IsConnected instead.
                    Result result = pipeClient.Start(_belreTroServiceIdentifier);

                    if (pipeClient.IsConnected)
                    {
                        // Lock carries the requested state and Sid is the current user's security
                        // identifier as a string.
                        Message message = new IPCBlockShutdownMessage() { Lock = locking, Sid = UserPrincipal.Current.Sid.ToString() };

                        MemoryStream memoryStream = new MemoryStream();

                        message.Serialize(memoryStream);

                        IPCMessageHeader messageHeader = message.Header;

                        byte[] headerBytes = messageHeader.CreateHeader();

                        // The wire format is the header bytes followed by the serialized body; for
                        // example a 16-byte header and a 40-byte body give a 56-byte buffer with
                        // the body starting at offset 16.
                        byte[] messageHeaderbuffer = new byte[headerBytes.Length + memoryStream.Length];

                        headerBytes.CopyTo(messageHeaderbuffer, 0);

                        // Serializing leaves the stream positioned at its end, so it is rewound
                        // before the body is copied out.
                        memoryStream.Position = 0;

                        // A MemoryStream read returns all requested bytes still available, so one
                        // call fills the rest of the buffer.
                        memoryStream.Read(messageHeaderbuffer, headerBytes.Length, (int)memoryStream.Length);

                        result = pipeClient.SendMessage(messageHeaderbuffer);

                        // A failed send is only logged; the method returns nothing, so callers
                        // cannot tell whether the lock state reached the service.
                        if (result.IsFailed)
                        {
                            Tracer.TraceWarning($@"\t Failed to set {messageHeader.MessageType} message to belretro service because service pipe has been closed by the service.");
                        }
                    }

                    // Pipe connection should pretty much always be closed when we get here, but stop the pipe connection if needed.
                    pipeClient.Stop();
                }
                else
                {
                    Tracer.TraceError($@"\SendMessageToBelreTro() => The belretro service is running but the client can't connect to it.");
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, so the timer handler continues after a
                // failed send.
                Tracer.TraceError($@"\t SendBlockShutdownMessage() => unexpected exception: {e.Message}.");

            }
        }

        /// <summary>
        /// Refreshes window list.
        /// </summary>
        /// <returns>True if a window that is not top most lies above a top most window, false otherwise.</returns>
        private bool RefreshWindowList()
        {
            IntPtr hWnd;

            bool isTopMost;

            bool previousIsTopMost = false;

            bool containsTopMostWindow = false;

            // The dictionary is rebuilt on every call and maps each visible window to its topmost
            // flag.
            _topRepairDict.Clear();

            // The walk starts from the cached _progmanWnd; when none is cached, the loop below
            // finds the bottom window instead.
            hWnd = _progmanWnd;

            if (_progmanWnd == IntPtr.Zero)
            {
                hWnd = Win32WindowHelper.GetTopWindow(IntPtr.Zero);
                IntPtr newHWND = IntPtr.Zero;
                // Follows GetWindowNext down the z-order and keeps the last non-zero handle; for
                // top-down windows A, B, C it ends with hWnd zero and newHWND holding C.
                do
                {
                    newHWND = hWnd;
                    hWnd = Win32WindowHelper.GetWindowNext(newHWND);

                } while (hWnd != IntPtr.Zero);

                hWnd = newHWND;
            }

            // GetWindowPrev moves up the z-order, so windows are visited bottom to top.
            while (hWnd != IntPtr.Zero)
            {
                #region Get zOrder, bounds and style information of windows.

                if (Win32WindowHelper.IsVisible(hWnd))
                {
                    isTopMost = ((WindowExStyles)Win32WindowHelper.GetWindowExStyle(hWnd)).HasFlag(WindowExStyles.WS_EX_TOPMOST);

                    Win32WindowHelper.GetBounds(hWnd);

                    // A non-topmost window directly above a visible topmost one sets the result;
                    // for example bottom-up flags false, true, false return true at the third
                    // window. Hidden windows do not change previousIsTopMost.
                    if (!isTopMost && previousIsTopMost)
                    {
                        containsTopMostWindow = true;
                    }

                    previousIsTopMost = isTopMost;

                    _topRepairDict.Add(hWnd, isTopMost);
                }

                #endregion

                hWnd = Win32WindowHelper.GetWindowPrev(hWnd);
            }

            return containsTopMostWindow;
        }

        /// <summary>
        /// The method to iterate through windows and sending messages to VDX Helper.
        /// </summary>
        /// <param name="hWnd">Window handle.</param>
        /// <param name="lPamam">Generic callback parameter.</param>
        /// <returns>Always true.</returns>
        private bool EnumerateWindowsWithoutCreateEvent(IntPtr hWnd, IntPtr lPamam)
        {
            // A window owned by an Explorer folder window (cabinetwclass or cifframe) is processed
            // here, and classification below still continues, so the same window can be passed to
            // CreateOrDestroyWindow a second time.
            IntPtr handle = Win32WindowHelper.GetOwner(hWnd);

            if (!handle.Equals(IntPtr.Zero))
            {
                // Class names are lowercased so every comparison below ignores case.
                string className = GetClassName(handle).ToLower();

                if (className.Equals("cabinetwclass")
                    || className.Equals("cifframe"))
                {
                    CreateOrDestroyWindow(hWnd);
                }
            }

            string windowClassName = GetClassName(hWnd).ToLower();

            // Windows with no class name are skipped; every path returns true so enumeration
            // continues.
            if (string.IsNullOrEmpty(windowClassName))
            {
                return true;
            }

            if (windowClassName.Equals("progman"))
            {
                CreateOrDestroyWindow(hWnd);

                return true;
            }

            // The process name is fetched only after the desktop check, because each remaining
            // case matches class and owning process together.
            string sProcessName = Win32WindowHelper.GetProcessNameForWindow(hWnd);

            // Each class and process pair below is tested on its own, and the first match
            // processes the window and returns.
            if (windowClassName.Equals("explorerpanedll"))
            {
                if (sProcessName.ToLower().Equals("dopus"))
                {
                    CreateOrDestroyWindow(hWnd);

                    return true;
                }
            }

            if (windowClassName.Equals("skinwin"))
            {
                if (sProcessName.ToLower().Equals("explorer"))
                {
                    CreateOrDestroyWindow(hWnd);

                    return true;
                }
            }

            if (windowClassName.Equals("directuihwnd"))
            {
                if (sProcessName.ToLower().Equals("explorer"))
                {
                    CreateOrDestroyWindow(hWnd);

                    return true;
                }
            }

            if (windowClassName.Equals("shelldll_defview"))
            {
                if (sProcessName.ToLower().Equals("explorer"))
                {
                    CreateOrDestroyWindow(hWnd);
                    return true;
                }
            }

            return true;
        }

        private void CreateOrDestroyWindow(IntPtr hWnd)
        {
            // Locking _windows makes the contains-check and the registration below one step
            // against other code that locks the same dictionary.
            lock (_windows)
            {
                // A known window that is now hidden is reported as destroyed; a known window that
                // is still visible is left as it is.
                if (_windows.ContainsKey(hWnd))
                {
                    if (!Win32WindowHelper.IsVisible(hWnd))
                    {
                        WindowDestroyedEventArgs windowDestroyedEventArgs = new WindowDestroyedEventArgs()
                        {
                            WindowHandle = hWnd
                        };

                        ProcessWindowDestroyedEvent(windowDestroyedEventArgs);
                    }

                    return;
                }

                // An unknown window is registered only while visible, passing an empty string and
                // false to OnWindowCreated, and is also added to _windowsWithoutCreateEvent,
                // marking it as found by this enumeration.
                if (Win32WindowHelper.IsVisible(hWnd))
                {
                    OnWindowCreated(hWnd, "", false);

                    _windowsWithoutCreateEvent.Add(hWnd);
                }
            }
        }
    }
}
