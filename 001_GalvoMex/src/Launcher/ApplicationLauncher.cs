/*
 * Base for the launcher modes: a subclass fills a launch request from the command-line arguments,
 * and Launch delivers it to a listener window in another process. Launch stamps the request with
 * this process id, looks up the window handle in the current user's registry, serializes header
 * plus body into shared memory named after this process, and sends the registered window message
 * with the byte count and process id. Because SendMessage returns only after the receiver has
 * handled the message, the shared memory is closed afterwards in finally. Failures are traced or
 * passed to ExceptionHandler and never rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using GalvoMex;
using ELROVAN.IPCMessaging.Messages;
using ELROVAN.MemoryMappedFile;

namespace Launcher  
{
    /// <summary>
    /// Base class for the other ApplicationLauncher modes
    /// </summary>
    abstract class ApplicationLauncher
    {
        /// <summary>
        /// Blocks until the target window's procedure returns, which keeps the shared memory valid
        /// while the listener reads it.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
        
        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)] 
        public static extern int SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, uint fuFlags, uint uTimeout, out IntPtr lpdwResult); 
       
        /// <summary>
        /// Returns the owning process id through dwProcessId; 0 means the handle no longer names a
        /// window.
        /// </summary>
        [DllImport("user32")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint dwProcessId);

        [DllImport("user32", CharSet=CharSet.Auto, SetLastError=true)]
        
        private static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Only a starting capacity; the MemoryStream grows as the request is serialized.
        /// </summary>
        private const int INITIAL_BUFFER_SIZE = 10;
        private const int ERROR_INVALID_WINDOW_HANDLE = 1400;
        /// <summary>
        /// Replaced by Launch before FillLaunchRequest runs; subclasses read their arguments from
        /// it by index.
        /// </summary>
        protected List<string> _args = new List<string>();
        protected Process _ourProcess = Process.GetCurrentProcess();
        /// <summary>
        /// Implements method that fills an IPCLaunchRequestMessage with relevant data.
        /// Called by Launch method, which takes care of filling all the other data in this class.
        /// Only a valid, i.e. non empty, and filled IPCLaunchRequestMessage is sent back to Launcher.
        /// </summary>
        /// <param name="plr">The instance that should be filled</param>
        /// <returns>True, if plr should be sent back to Launcher</returns>
        protected abstract bool FillLaunchRequest(IPCLaunchRequestMessage plr);
        /// <summary>
        /// Runs the whole send; any outcome, including no listener found, ends without an exception
        /// reaching the caller.
        /// </summary>
        public void Launch(List<string> args)
        {
            _args = args;
            // Declared outside the try so finally can close the mapping whatever path is taken.
            var sma = default(SharedMemory);

            string fileName = String.Empty;

            try 
            {
                var plr = new IPCLaunchRequestMessage();
                if (FillLaunchRequest(plr))
                {
                    // Set after FillLaunchRequest, so it overrides any Pid a subclass wrote.
                    plr.Pid = _ourProcess.Id;
                    var iError = 0;

                    try
                    {
                        if (!plr.Verb.Equals(String.Empty))
                        {
                            Uri fixedurl = new Uri(plr.ExecutablePath);

                            if (fixedurl.Scheme == Uri.UriSchemeFile)
                            {
                                FileInfo _Info = new FileInfo(plr.ExecutablePath);
                                fileName = String.Format("{0}-{1}", _Info.Extension, plr.Verb);

                            }
                            else
                            {
                                fileName = String.Format("{0}-{1}", fixedurl.Scheme, plr.Verb);
                            }
                        }
                        else
                        {
                            fileName = plr.ExecutablePath.Replace("https://", "");
                            fileName = fileName.Replace("\\", DelegatorConst.Slash);
                        }

                        string registryPath = Path.Combine(DelegatorConst.mainRegistryPath, fileName);


                        string hwndString = String.Empty;
                        // In a process named BelreTro, each value under the derived key overwrites
                        // hwndString, so the last one enumerated wins, and an empty key leaves it
                        // empty. Other processes read the per-session value that
                        // BelreTroListener.Start writes.
                        if(Process.GetCurrentProcess().ProcessName == "BelreTro")
                        {
                            foreach (string name in RegistryOperations.GetValueNames(Microsoft.Win32.RegistryHive.CurrentUser, registryPath))
                            {
                                hwndString = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.CurrentUser, registryPath, name, String.Empty);
                            }
                        }
                        else
                        {
                            string SessionPath = DelegatorConst.SessionPath + Process.GetCurrentProcess().SessionId.ToString();
                            hwndString = RegistryOperations.GetString(Microsoft.Win32.RegistryHive.CurrentUser, DelegatorConst.mainRegistryPath, SessionPath, String.Empty);

                        }

                        // An empty string means no listener has registered, so nothing is sent.
                        if (!String.IsNullOrEmpty(hwndString))
                        {
                            // Start stores the handle as decimal text; a value outside int range
                            // makes int.Parse throw, and the inner catch handles it.
                            var hWnd = new IntPtr(int.Parse(hwndString));
                            uint dwPId;
                            GetWindowThreadProcessId(hWnd, out dwPId);

                            // A stale registry entry whose window has closed lands here; finally
                            // still runs, with no mapping to close.
                            if (dwPId == 0)
                            {
                                Tracer.TraceError(ElrovanWindow.Trace.Properties.Resources.BelreTro_Win32Process);
                                return;
                            }

                            using (var ms = new MemoryStream(INITIAL_BUFFER_SIZE))
                            {
                                plr.Serialize(ms);
                                var header = plr.Header.CreateHeader();
                                // Layout is header then body: with an 8-byte header and a 20-byte
                                // body the buffer is 28 bytes, and the body starts at offset 8.
                                var buffer = new byte[header.Length + ms.Length];
                                header.CopyTo(buffer, 0);
                                // Serialize leaves the position at the end, so it is rewound
                                // before the body is copied out.
                                ms.Position = 0;
                                ms.Read(buffer, header.Length, (int)ms.Length);

                                sma = new SharedMemory();
                                // Named with this process id, which is also sent as lParam so the
                                // listener can rebuild the same name.
                                sma.OpenMemoryFile(String.Format(MemoryMappedFileConst.BelreTro_REQUEST, _ourProcess.Id), (uint)buffer.Length, false);
                                if (sma.FileExists)
                                {
                                    sma.Write(buffer);
                                    // Must be the same string the listener registered so both
                                    // sides get the same message id.
                                    uint windowMessage = RegisterWindowMessage(IPCMessageConst.ELROVAN_VDX_MESSAGEEXCHANGE);
                                    if (windowMessage == 0)
                                    {
                                        iError = Marshal.GetLastWin32Error();
                                        Tracer.TraceError(String.Format(ElrovanWindow.Trace.Properties.Resources.BelreTro_Win32Error, iError));
                                        throw new Exception(ElrovanWindow.Trace.Properties.Resources.VDX_UnregisteredMessage);
                                    }
                                    // wParam is the total byte count the listener will read and
                                    // lParam this process id.
                                    SendMessage(hWnd, windowMessage, new IntPtr(buffer.Length), new IntPtr(_ourProcess.Id));

                                    // Valid because SendMessage is declared with SetLastError;
                                    // error 1400 means the handle was rejected, which is only
                                    // traced.
                                    iError = Marshal.GetLastWin32Error();
                                    if (iError == ERROR_INVALID_WINDOW_HANDLE)
                                    {
                                        Tracer.TraceError(String.Format(ElrovanWindow.Trace.Properties.Resources.VDX_SendMessageVistaDenied));
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors after the request was filled are reported without the
                        // launch-failed text that the outer catch adds.
                        ExceptionHandler.HandleException(e);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, ElrovanWindow.Trace.Properties.Resources.VDX_LaunchFailed);
            }
            finally
            {
                // Closes only a mapping that was actually created.
                if (sma != null && sma.FileExists)
                    sma.CloseMemoryFile();
            }
        }
    }
}
