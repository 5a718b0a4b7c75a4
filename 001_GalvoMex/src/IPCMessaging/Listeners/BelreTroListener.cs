/*
 * Receives byte messages from other processes through a small WinForms window, using a named
 * window message as the signal and shared memory for the data. The constructor registers the
 * message, lets it through the window message filter and creates the window handle. Start sets
 * IsRunning and publishes that handle in the current user's registry under a per-session value
 * name, where senders look it up; Stop clears both. A sender writes header plus body into shared
 * memory named after its process id, then sends the registered message with the byte count and its
 * id. WndProc passes matching messages to ReadMessage, which copies the bytes out and raises
 * BelreTroMessageReceived.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GalvoMex;
using ELROVAN.IPCMessaging.Messages;
using ELROVAN.MemoryMappedFile;


namespace IPCMessaging.Listeners
{
    /// <summary>
    /// Carries the raw header-plus-body bytes; nothing here parses them.
    /// </summary>
    public class BelreTroMessageReceivedEventArgs : EventArgs
    {
        public byte[] Message { get; set; }
    }

    public class BelreTroListener : Form
    {
        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32", SetLastError = true)]
        private static extern IntPtr ChangeWindowMessageFilter(uint message, uint dwFlag);
        /// <summary>
        /// Set by Start and cleared by Stop.
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Zero if registration failed; WndProc tests for zero so an unrelated message with value 0
        /// is never treated as a request.
        /// </summary>
        private uint _elrovanVDXMessageType;
        /// <summary>
        /// Cached once in the constructor and published by Start, so senders get the same handle
        /// that WndProc serves.
        /// </summary>
        private IntPtr _handle;
        private EventHandler<BelreTroMessageReceivedEventArgs> _messageReceived;
        private IContainer components;

        /// <summary>
        /// Flag passed to ChangeWindowMessageFilter to add the message to the allowed list.
        /// </summary>
        private const uint MSGFLT_ADD = 1;
        private const uint MSGFLT_REMOVE = 2;

        /// <summary>
        /// Raised while running for each message a sender announces with the registered window
        /// message; the bytes are header plus body.
        /// </summary>
        public event EventHandler<BelreTroMessageReceivedEventArgs> BelreTroMessageReceived
        {
            add { _messageReceived += value; }
            remove { _messageReceived -= value; }
        }

        public BelreTroListener()
        {
            InitializeComponent();

            // RegisterWindowMessage returns the same id for the same string in every process,
            // which is how ApplicationLauncher.Launch and this window agree on the message.
            _elrovanVDXMessageType = RegisterWindowMessage(IPCMessageConst.ELROVAN_VDX_MESSAGEEXCHANGE);
            // Lets the registered message through user interface privilege isolation, so senders
            // at a lower integrity level can still reach this window.
            ChangeWindowMessageFilter(_elrovanVDXMessageType, MSGFLT_ADD);

            // Reading Handle creates the window handle, so it exists even if the form is never
            // shown.
            _handle = Handle;
        }

        /// <summary>
        /// wParam is the byte count and lParam the sender's process id, which names the shared
        /// memory holding the bytes.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // All three checks must pass; messages arriving before Start or after Stop fall
            // through to the base handler unread.
            if (IsRunning && _elrovanVDXMessageType != 0 && m.Msg == (int)_elrovanVDXMessageType)
            {
                // WParam holds the byte count and LParam the sender's process id, matching the
                // SendMessage call in ApplicationLauncher.Launch.
                ReadMessage((uint)m.WParam.ToInt64(), m.LParam.ToInt32());
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Opens the sender's shared memory, reads count bytes and raises the event; if the memory
        /// cannot be opened, no event is raised.
        /// </summary>
        private void ReadMessage(uint count, int senderProcessId)
        {
            SharedMemory sharedMemory = new SharedMemory();

            try
            {
                // The name is the request format filled with the sender's process id, the same
                // name the launcher built with its own id.
                if (sharedMemory.OpenMemoryFile(String.Format(MemoryMappedFileConst.BelreTro_REQUEST, senderProcessId), count, true))
                {
                    byte[] message = sharedMemory.Read();

                    // Copies the delegate so an unsubscribe on another thread cannot null it
                    // between the check and the call.
                    EventHandler<BelreTroMessageReceivedEventArgs> handler = _messageReceived;
                    if (handler != null)
                    {
                        handler(this, new BelreTroMessageReceivedEventArgs { Message = message });
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, including ones thrown by event handlers, are reported here and not
                // rethrown, so message processing continues.
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                // Closes the view on every path, including when opening failed or a handler threw.
                sharedMemory.CloseMemoryFile();
            }
        }

        /// <summary>
        /// Registers the window handle under this session's value, where the Launcher looks for it.
        /// </summary>
        public void Start()
        {
            // The flag is set before the handle is published, so a message sent right after a
            // launcher reads the registry is accepted.
            IsRunning = true;
            RegistryOperations.SetString(Microsoft.Win32.RegistryHive.CurrentUser, DelegatorConst.mainRegistryPath, SessionValueName, _handle.ToString());
        }
        public void Stop()
        {
            IsRunning = false;
            // Removing the value stops launchers from finding this window's handle.
            RegistryOperations.DeleteValue(Microsoft.Win32.RegistryHive.CurrentUser, DelegatorConst.mainRegistryPath, SessionValueName);
        }

        private static string SessionValueName
        {
            // For example, session 1 gives SessionPath followed by "1"; ApplicationLauncher builds
            // the same name.
            get { return DelegatorConst.SessionPath + Process.GetCurrentProcess().SessionId.ToString(); }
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
