using System.Windows.Forms;

namespace SystemTray
{
    partial class VDXSystemTray
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private NotifyIconBar notifyIconBar;
        private Timer timer1;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.notifyIconBar = new NotifyIconBar();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // notifyIconBar
            // 
            this.notifyIconBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.notifyIconBar.HorizontalSpacing = 0;
            this.notifyIconBar.Location = new System.Drawing.Point(0, 0);
            this.notifyIconBar.Name = "notifyIconBar";
            this.notifyIconBar.Size = new System.Drawing.Size(62, 29);
            this.notifyIconBar.TabIndex = 0;
            this.notifyIconBar.Text = "notifyIconBar";
            this.notifyIconBar.VerticalSpacing = 0;
            this.notifyIconBar.MouseLeave += new System.EventHandler(this.notifyIconBar_MouseLeave);
            this.notifyIconBar.MouseEnter += new System.EventHandler(this.notifyIconBar_MouseEnter);
            this.notifyIconBar.Resize += new System.EventHandler(this.notifyIconBar1_Resize);
            // 
            // VDXSystemTray
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(78, 46);
            this.ControlBox = false;
            this.Controls.Add(this.notifyIconBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VDXSystemTray";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.Deactivate += new System.EventHandler(this.frmVDXSystemTray_Deactivate);
            this.Load += new System.EventHandler(this.VDXSystemTray_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
