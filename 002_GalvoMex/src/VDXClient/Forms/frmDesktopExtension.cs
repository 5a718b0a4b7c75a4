using System;
using System.Windows.Forms;

namespace VDXClient
{
    /// <summary>
    /// Debug form: the engine's IDs, the session window handle and the connection.
    /// </summary>
    public partial class frmDesktopExtension : Form
    {
        private IntPtr _sessionHandle;

        public Label lblHelperListenerID;
        public Label lblClientID;
        private Label lblSessionHandle;
        private Label lblServer;
        private Label lblConnected;
        private Label lblSessionID;
        private Label lblServerVersion;
        private Label lblProtocol;

        public frmDesktopExtension(DesktopExtensionEngine engine)
        {
            Text = "VDX Desktop Extension";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var table = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(8)
            };
            lblHelperListenerID = AddRow(table, "Helper listener ID:");
            lblClientID = AddRow(table, "Client ID:");
            lblSessionHandle = AddRow(table, "Session window:");
            lblServer = AddRow(table, "Server:");
            lblConnected = AddRow(table, "Connected:");
            lblSessionID = AddRow(table, "Session ID:");
            lblServerVersion = AddRow(table, "Server version:");
            lblProtocol = AddRow(table, "Protocol:");
            Controls.Add(table);
        }

        private static Label AddRow(TableLayoutPanel table, string caption)
        {
            var value = new Label { AutoSize = true };
            table.Controls.Add(new Label { Text = caption, AutoSize = true });
            table.Controls.Add(value);
            return value;
        }

        /// <summary>
        /// Handle of the session window, shown on the form.
        /// </summary>
        public IntPtr SessionHandle
        {
            get { return _sessionHandle; }
            set
            {
                _sessionHandle = value;
                lblSessionHandle.Text = value.ToInt64().ToString();
            }
        }

        public void SetConnectionInfo(ConnectionInfo connectionInfo)
        {
            if (InvokeRequired)
            {
                this.InvokeEx(f => f.SetConnectionInfo(connectionInfo));
                return;
            }

            lblServer.Text = connectionInfo.Servername;
            lblConnected.Text = connectionInfo.IsConnected.ToString();
            lblSessionID.Text = connectionInfo.ServerSessionID.ToString();
            lblServerVersion.Text = string.Format("{0} (interface {1})", connectionInfo.ServerFileVersion, connectionInfo.ServerInterfaceVersion);
            lblProtocol.Text = connectionInfo.Protocol.ToString();
        }

        /// <summary>
        /// Shows the form and brings it to the front.
        /// </summary>
        public void ShowMe(object sender, EventArgs e)
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }
    }
}
