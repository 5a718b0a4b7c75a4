using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;
using System.Management;
using ELROVAN.WindowManagement;
using GalvoMex;
using ELROVAN.MemoryMappedFile;
using System.IO;
using Native;

namespace VDXClient
{
    /// <summary>
    /// Handles and repositions the VDX Start Menu system tray on the desktop
    /// </summary>
    public partial class SystemTrayManager
    {
        #region Methods

        /// <summary>
        /// Returns the hWnd of the VDX Start Menu program
        /// </summary>
        public static IntPtr GetStartMenuHwnd()
        {
            // Disable 64bit redirection because the value is written by a 32bit application
            int vdxHwndInt = RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Registry64, VDXRegistry.REG_VDXSECTION_MACHINE, VDXRegistry.REG_VDXHWND, 0);
            if (vdxHwndInt != 0) 
            {
                IntPtr hWnd = new IntPtr(vdxHwndInt);
                if (Win32WindowHelper.IsWindow(hWnd))
                {
                    // return start menu window handle
                    return hWnd;
                }
            }

            return IntPtr.Zero;
        }

        private static System.Diagnostics.Process _ourProcess;
        private static IntPtr _vdxStartMenuHandle;
        private static Boolean _configurationSend;
        private static Point _trayLocation;
        private static object oneAtATime;

        public static void SetTrayLocation()
        {
            IntPtr vdxhWnd = GetStartMenuHwnd();
            if (!vdxhWnd.Equals(IntPtr.Zero))
            {
                _trayLocation = Win32WindowHelper.GetBounds(vdxhWnd).Location;
            }
        }
        

        /// <summary>
        /// Move the VDX Start Menu system tray to the
        /// master processes desktops resolution location
        /// </summary>
        public static void RepositionSystemTray(int vdx_wm_startmenu, Guid starterID, IntPtr masterMainWindowHandle, int trayWindowPersistent)
        {
            IntPtr hWnd = GetStartMenuHwnd();
            
            Tracer.TraceInfo("Reposition");

            if (!hWnd.Equals(_vdxStartMenuHandle))
            {
                // A different start menu window needs the configuration again
                Tracer.TraceInfo("Start menu window changed, configuration will be sent again");
                _configurationSend = false;
            }

            if (!hWnd.Equals(IntPtr.Zero))
            {
                _vdxStartMenuHandle = hWnd;
                Tracer.TraceInfo("Reposition to : {0}", _trayLocation.ToString());

                string temporaryConfigFile = null;
                if (_trayLocation == new Point(-25000, -25000))
                {
                    // Only copy configuration file the first time.
                    temporaryConfigFile = null;

                    if (_configurationSend == false)
                    {
                        Tracer.TraceInfo("Writing VDX Start Menu configuration for starter ID: {0}", starterID.ToString());
                        temporaryConfigFile = SaveVdxStartMenuConfiguration(starterID, masterMainWindowHandle);
                    }

                    SharedMemory sharedMemory = null;
                    byte[] starterIDBytes;
                    uint count;
                    byte[] messageBytes;

                    try
                    {
                        // Initialize our shared memory browser
                        sharedMemory = new SharedMemory();

                        // Get starter ID as bytes
                        starterIDBytes = starterID.ToByteArray();

                        // Length of payload
                        count = (uint)starterIDBytes.Length + 1;

                        // Get buffer
                        messageBytes = new byte[count];

                        // Copy starter ID bytes into buffer
                        starterIDBytes.CopyTo(messageBytes, 0);

                        // Set final byte to the trayWindow
                        messageBytes[starterIDBytes.Length] = (byte)trayWindowPersistent;

                        // Open shared memory
                        if (sharedMemory.OpenMemoryFile(string.Format(@"Global\{0}_VDXStartMenuConfig", _ourProcess.Id), count, false))
                        {
                            sharedMemory.Write(messageBytes);

                            // Send a message to the desktop that a our configuration is ready to be read
                            if (Win32WindowHelper.SendMessageTimeout(hWnd, vdx_wm_startmenu, new IntPtr(_ourProcess.Id), new IntPtr(sharedMemory.Size), Win32WindowHelper.SendMessageTimeoutFlags.AbortIfHung, 4000) != 0)
                            {
                                // Success
                                temporaryConfigFile = null;
                                _configurationSend = true;
                            }
                            else
                            {
                                int lastError = Marshal.GetLastWin32Error();
                                if (lastError == 0)
                                {
                                    // Success
                                    temporaryConfigFile = null;
                                    _configurationSend = true;
                                }
                                else
                                {
                                    Tracer.TraceError("Error sending message to reposition session -> LastError: {0}", lastError.ToString());
                                }
                            }
                            Tracer.TraceInfo("Bring our menu to the front");
                            Native.User32.SetForegroundWindow(hWnd);
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceError("Exception: {0}", e.Message);
                    }
                    finally
                    {
                        if (sharedMemory != null)
                        {
                            sharedMemory.CloseMemoryFile();
                            sharedMemory = null;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(temporaryConfigFile))
                    {
                        if (FileOperations.FileExists(temporaryConfigFile))
                        {
                            FileOperations.DeleteFile(temporaryConfigFile);
                        }
                    }
                }
                else
                {
                    Tracer.TraceInfo("Trying to position our menu, but receiving -25000, -250000");
                    HideSystemTray(vdx_wm_startmenu);
                    Native.User32.SetForegroundWindow(RealEstateManager.MasterMainWindowHandle);
                }
            }
            else
            {
                // The start menu is not running, so try to launch it
                if (LaunchVDXStartMenu(starterID, RealEstateManager.MasterMainWindowHandle))
                {
                    _vdxStartMenuHandle = GetStartMenuHwnd();
                    _configurationSend = true;
                }
                else
                {
                    Tracer.TraceInfo("Launching the VDX Start Menu for Starter ID: {0}", starterID.ToString());
                }
            }
        }

        /// <summary>
        /// Launches the VDX Start Menu
        /// </summary>
        private static bool LaunchVDXStartMenu(Guid starterID, IntPtr masterMainWindowHandle)
        {
            string vdxStartmenuExePath;
            bool processStarted = false;
            try
            {
                string currentExecutionPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                vdxStartmenuExePath = Path.Combine(currentExecutionPath, "VDXStartMenu.exe");
                Tracer.TraceDebug(string.Format(@"EXE Path: {0}", vdxStartmenuExePath));

                if (FileOperations.FileExists(vdxStartmenuExePath))
                {
                    string temporaryConfigFile = SaveVdxStartMenuConfiguration(starterID, masterMainWindowHandle);
                    if (string.IsNullOrWhiteSpace(temporaryConfigFile) == false)
                    {
                        string vdxStartMenuArgs = string.Format("\"{0}\"", starterID);
                        
                        if (FileOperations.Execute(vdxStartmenuExePath, vdxStartMenuArgs, currentExecutionPath, ProcessWindowStyle.Normal, true, false, false))
                        {
                            processStarted = true;
                        }
                        else
                        {
                            Tracer.TraceError(string.Format(@"Failed to START Process {0}", vdxStartmenuExePath));
                            FileOperations.DeleteFile(temporaryConfigFile);
                        }
                    }
                }
                else
                {
                    Tracer.TraceError(string.Format(@"Could not license or launch VDX for process: {0}", vdxStartmenuExePath));
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceError(string.Format("SystemTrayManager::LaunchVDXStartMenu() : {0}", ex.Message));
                ExceptionHandler.HandleException(ex);
            }

            return processStarted;
        }

        #endregion

        static SystemTrayManager()
        {
            _ourProcess = Process.GetCurrentProcess();
            _vdxStartMenuHandle = IntPtr.Zero;
            oneAtATime = new object();
            _configurationSend = false;
        }
    }
}
