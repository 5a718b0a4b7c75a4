using System;
using System.Drawing;
using System.Windows.Forms;
using ELROVAN.WindowManagement;

namespace VDXClient
{
    /// <summary>
    /// A borderless backdrop that is never activated. It is made a child of the desktop's list
    /// view, so it lies over the desktop icons and under every top-level window.
    /// </summary>
    public partial class frmBackground : Form
    {
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_NOACTIVATE = 0x08000000;

        private readonly IntPtr _sysListView;

        public frmBackground(IntPtr sysListView)
        {
            _sysListView = sysListView;

            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            BackColor = Color.Black;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Kept out of the task switcher and never given the focus
                cp.ExStyle |= WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE;
                return cp;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Without a desktop list view the form stays a top-level window
            if (_sysListView != IntPtr.Zero)
            {
                Native.User32.SetParent(Handle, _sysListView);
            }
        }

        /// <summary>
        /// Places the form over the given screen rectangle. As a child of the list view its
        /// position counts from the list view's top-left corner.
        /// </summary>
        public void SetScreenBounds(Rectangle screenBounds)
        {
            Rectangle bounds = screenBounds;

            if (_sysListView != IntPtr.Zero)
            {
                Point origin = Win32WindowHelper.GetBounds(_sysListView).Location;
                bounds.Offset(-origin.X, -origin.Y);
            }

            Bounds = bounds;
        }
    }
}
