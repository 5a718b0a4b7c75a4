/*
 * Decides whether the taskbar should be visible for the client desktop, and applies that choice.
 * ShowOrHideTaskbar reads the HideClientTaskbar option. In autodetect mode it hides the taskbar
 * only when running full screen; otherwise, while connected, it follows the explicit setting.
 * ShowTaskbar and HideTaskbar broadcast a message when the ELROVAN shell is running, and otherwise
 * set the visibility through TaskbarHelper2.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using ELROVAN;
using ELROVAN.WindowManagement;
using SELLEVEL.Configuration;
using DesktopExtender.Configuration;
using GalvoMex;
using System.Collections.Generic;

#endregion

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        private frmSystemTrayIcon _systemTrayForm;

        private const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Message id broadcast by ShowTaskbar and HideTaskbar to tell the ELROVAN shell to change
        /// the taskbar.
        /// </summary>
        static int ELROVAN_WM_TASKBAR = 0;

        public bool ElrovanShellIsRunning
        {
            get { return ELROVANHelper.IsELROVANShellRunning(true); }
        }

        /// <summary>
        /// With simulate true, the decision is worked out and traced, but the taskbar is left
        /// unchanged. Because show starts true, a disconnected client with an explicit setting
        /// always gets the taskbar shown.
        /// </summary>
        private void ShowOrHideTaskbar(bool simulate = false)
        {
            bool show = true;
            AutodetectYesNo hideTaskbarValue = ConfigurationHelper.Instance.CurrentConfiguration.ClientConfiguration.ClientOptions.HideClientTaskbar;

            if (hideTaskbarValue == AutodetectYesNo.autodetect)
            {
                Tracer.TraceDebug("Detecting taskbar visibility");

                try
                {
                    List<IntPtr> taskbars = TaskbarHelper2.GetTaskbars(RealEstateManager.GetClientDesktopArea(), true);

                    // Without a DesktopExtenderTray window, the method returns here and neither
                    // shows nor hides anything.
                    if (Win32WindowHelper.FindWindow("DesktopExtenderTray", "") == IntPtr.Zero)
                        return;

                    if (!RunningFullScreen)
                    {
                        Tracer.TraceDebug("Not running in full screen mode");
                    }
                    else
                    {
                        Tracer.TraceDebug("Running in full screen mode");
                        show = false;
                    }
                }
                catch (Exception e)
                {
                    // Show is only set to false at the end of the try block, so any exception
                    // leaves it true and the taskbar is shown.
                    Tracer.TraceDebug("Running into problems while detecting taskbar visibility. {0}", e.Message);
                }
            }
            else if (_connectionInfo.IsConnected)
            {
                // For example, "no" (do not hide) gives show true, and "yes" gives false.
                show = hideTaskbarValue == AutodetectYesNo.no;

                Tracer.TraceDebug("taskbarVisibility: " + hideTaskbarValue + " ,visibility: " + show.ToString());
            }

            if (!simulate)
                if (show)
                    ShowTaskbar(hideTaskbarValue);
                else
                    HideTaskbar(hideTaskbarValue);
        }

        private void ShowTaskbar(AutodetectYesNo autoDetect)
        {
            Tracer.TraceDebug("Connected : show taskbar");

            // wParam carries our process id and lParam is 1 to show, 0 to hide. AbortIfHung with a
            // 200 ms timeout keeps a hung window from blocking this call.
            if (ElrovanShellIsRunning)
                Win32WindowHelper.SendMessageTimeout(new IntPtr(HWND_BROADCAST), ELROVAN_WM_TASKBAR, new IntPtr(WindowManager.OurProcessID), new IntPtr(1),
                    Win32WindowHelper.SendMessageTimeoutFlags.AbortIfHung, 200);
            else
                TaskbarHelper2.SetTaskbarVisibility(true, autoDetect);

            try
            {
                if (_systemTrayForm != null)
                {
                    // Any failure while reapplying the tray icon option is swallowed, so the
                    // taskbar change still stands.
                    _systemTrayForm.ShowTrayIcon = ConfigurationHelper.Instance.CurrentConfiguration.ServerConfiguration.ServerOptions.ShowTrayIcon;
                }
            }
            catch { }
        }

        private void HideTaskbar(AutodetectYesNo autoDetect)
        {
            Tracer.TraceDebug("Not Connected : hide taskbar");

            if (ElrovanShellIsRunning)
                Win32WindowHelper.SendMessageTimeout(new IntPtr(HWND_BROADCAST), ELROVAN_WM_TASKBAR, new IntPtr(WindowManager.OurProcessID), IntPtr.Zero, Win32WindowHelper.SendMessageTimeoutFlags.AbortIfHung, 200);
            else
                TaskbarHelper2.SetTaskbarVisibility(false, autoDetect);
        }
    }
}
