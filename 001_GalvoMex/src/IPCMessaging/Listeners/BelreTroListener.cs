using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GalvoMex;


namespace IPCMessaging.Listeners
{
    public class BelreTroMessageReceivedEventArgs : EventArgs
    {
        public byte[] Message { get; set; }
    }

    public class BelreTroListener : Form
    {
        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// ChangeWindowMessageFilter lets registered messages from lower-integrity processes reach
        /// this window; MSGFLT_ADD allows one and MSGFLT_REMOVE blocks it again.
        /// </summary>
        [DllImport("user32", SetLastError = true)]
        private static extern IntPtr ChangeWindowMessageFilter(uint message, uint dwFlag);
        /// <summary>
        /// Start and Stop only set this flag.
        /// </summary>
        public bool IsRunning { get; private set; }

        private uint _elrovanVDXMessageType;
        private IntPtr _handle;
        private EventHandler<BelreTroMessageReceivedEventArgs> _messageReceived;
        private IContainer components;

        private const uint MSGFLT_ADD = 1;
        private const uint MSGFLT_REMOVE = 2;

        public void Start()
        {
            IsRunning = true;
        }
        public void Stop()
        {
            IsRunning = false;
        }

        public IntPtr GetHandle()
        {
            return _handle;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 29);
            this.Name = "BelreTroListener";
            this.Text = "BelreTroListener";

            this.ResumeLayout(false);

        }
    }
}
