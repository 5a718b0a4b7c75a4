/*
 * Builds and tears down the engine's two forms, a tray-icon form and a desktop extension form, and
 * pushes the current connection info into whichever of them is still alive. SetupUI creates the
 * forms lazily and stores the extension form's window handle, and ShutdownUI closes both and
 * clears those fields so a later SetupUI rebuilds them. CheckLoadingFinished acts only once both
 * the desktop and start-menu enumeration flags are set. It then registers a window message,
 * repositions the system tray and reports loading finished to the server. A virtual channel
 * disconnect marks the engine disconnected and stops it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using IPCMessaging.Listeners;
using IPCMessaging.Messages;
using GalvoMex;
using ELROVAN.WindowManagement;
using TorneLix.Algorithms;
using TorneLix.Messages;

namespace VDXClient
{
    public partial class DesktopExtensionEngine
    {
        #region UI related

        /// <summary>
        /// The tray form is created only when null, while the extension form is recreated when null
        /// or disposed. Reading its Handle forces the window handle to exist, so the session
        /// position handle is valid right away.
        /// </summary>
        private void SetupUI()
        {
            if (_systemTrayForm == null)
            {
                _systemTrayForm = new frmSystemTrayIcon(this) { ShowInTaskbar = false };
            }

            if (_desktopExtensionForm != null && !_desktopExtensionForm.IsDisposed)
                return;

            _desktopExtensionForm = new frmDesktopExtension(this);

            _desktopExtensionForm.lblHelperListenerID.Text = _belreTroListener.GetHandle().ToString();
            _desktopExtensionForm.lblClientID.Text = _engineID.ToString();
            _sessionPosWindowHandle = _desktopExtensionForm.Handle;
        }

        private void UpdateConnectionInfoUI()
        {
            // Balloons are shown by default only when Windows10 is false.
            UpdateConnectionInfoUI(!Windows10);
        }

        private void UpdateConnectionInfoUI(bool showBalloon)
        {
            if (_systemTrayForm != null)
                if (!_systemTrayForm.IsDisposed)
                    _systemTrayForm.SetConnectionInfo(_connectionInfo, showBalloon);

            if (_desktopExtensionForm != null)
                if (!_desktopExtensionForm.IsDisposed)
                    _desktopExtensionForm.SetConnectionInfo(_connectionInfo);
        }

        /// <summary>
        /// Each Close has its own catch so a failure closing the tray form still lets the extension
        /// form close. Both fields end up cleared, which is what makes a later SetupUI rebuild the
        /// forms.
        /// </summary>
        private void ShutdownUI()
        {
            try
            {
                if (_systemTrayForm != null && !_systemTrayForm.IsDisposed)
                {
                    try
                    {
                        _systemTrayForm.Close();
                    }
                    catch
                    {
                    }
                }

                _systemTrayForm = null;

                if (_desktopExtensionForm != null && !_desktopExtensionForm.IsDisposed)
                {
                    try
                    {
                        _desktopExtensionForm.Close();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            _desktopExtensionForm = null;
            _sessionPosWindowHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Calls to this method are compiled out of non-DEBUG builds. A live form is just shown;
        /// otherwise the form is built and filled with connection info.
        /// </summary>
        [Conditional("DEBUG")]
        public void ToggleShowDesktopExtensionForm()
        {
            if (_desktopExtensionForm != null)
                if (_desktopExtensionForm.IsDisposed == false)
                {
                    _desktopExtensionForm.ShowMe(null, null);
                    return;
                }

            SetupUI();
            UpdateConnectionInfoUI();
        }

        [Conditional("DEBUG")]
        private void ConditionallyShowDesktopExtensionForm()
        {
            _desktopExtensionForm.Show();
        }

        #endregion

        private void CheckLoadingFinished()
        {
            if (_enumeratedClientDesktop && _enumeratedClientStartMenu)
            {
                try
                {
                    // If registration throws, the exception is handled and the tray is still
                    // repositioned with whatever VDX_WM_STARTMENU already holds.
                    VDX_WM_STARTMENU = Win32HookHelper.RegisterWindowMessage(ey.acf(33453));
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                }

                SystemTrayManager.RepositionSystemTray(VDX_WM_STARTMENU, _engineID, RealEstateManager.MasterMainWindowHandle, 99);
                SendMessageToServer(new LoadingFinishedMessage());
            }
        }

        #region Check/Get messages from ApplicationMessageQueue

        private void VirtualChannel_Disconnected(Object sender, EventArgs e)
        {
            // The shutting-down flag and disconnected state are set before Stop(true), so they are
            // in place while stopping runs.
            ClientShuttingDown = true;
            VDXState = VDXStates.Disconnected;
            _connectionInfo.IsConnected = false;
            Stop(true);
        }

        #endregion
    }
}
