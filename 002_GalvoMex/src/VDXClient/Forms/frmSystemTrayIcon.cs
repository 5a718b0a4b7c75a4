using System;
using System.Drawing;
using System.Windows.Forms;
using GalvoMex;

namespace VDXClient
{
    /// <summary>
    /// Hidden form that owns the tray icon; the icon's text and balloon show the connection.
    /// </summary>
    public partial class frmSystemTrayIcon : Form
    {
        /// <summary>
        /// The shell takes at most 63 characters of tooltip text.
        /// </summary>
        private const int MAX_ICON_TEXT = 63;
        private const int BALLOON_TIMEOUT = 5000;

        private readonly NotifyIcon _notifyIcon;

        public frmSystemTrayIcon(DesktopExtensionEngine engine)
        {
            Text = "VDX";
            ShowInTaskbar = false;
            _notifyIcon = new NotifyIcon
            {
                Icon = SystemIcons.Application,
                Text = Text,
                Visible = true
            };
            // The handle lets calls from other threads be passed to this form's thread.
            CreateHandle();
        }

        public bool ShowTrayIcon
        {
            get { return _notifyIcon.Visible; }
            set { _notifyIcon.Visible = value; }
        }

        /// <summary>
        /// Puts the server, the connected state, the session and the versions into the icon's text,
        /// and shows them in a balloon when showBalloon is set.
        /// </summary>
        public void SetConnectionInfo(ConnectionInfo connectionInfo, bool showBalloon)
        {
            if (InvokeRequired)
            {
                this.InvokeEx(f => f.SetConnectionInfo(connectionInfo, showBalloon));
                return;
            }

            string state = connectionInfo.IsConnected ? "connected" : "not connected";
            string text = string.Format("{0} - {1}{2}Session {3}, server {4}, interface {5}",
                connectionInfo.Servername, state, Environment.NewLine,
                connectionInfo.ServerSessionID, connectionInfo.ServerFileVersion, connectionInfo.ServerInterfaceVersion);

            _notifyIcon.Text = text.Shorten(MAX_ICON_TEXT);

            if (showBalloon)
            {
                _notifyIcon.ShowBalloonTip(BALLOON_TIMEOUT, Text, text, ToolTipIcon.Info);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The icon goes with the form, also when the form was never shown.
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _notifyIcon.Visible = false;
                _notifyIcon.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
