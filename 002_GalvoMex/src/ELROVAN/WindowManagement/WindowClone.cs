/*
 * Shows one window as a small panel. Setting Title, LocSize, OriginalWindowHandle and
 * OwnerWindowHandle writes straight into the labels. The stored original handle is what the
 * double-click and Snap actions act on, so it should be set before either is used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ELROVAN.WindowManagement
{
    public partial class WindowClone : UserControl
    {
        private IntPtr _originalWindowHandle = IntPtr.Zero;
        private IntPtr _ownerWindowHandle = IntPtr.Zero;

        public WindowClone()
        {
            // This call is required by the designer.
            InitializeComponent();

            // Add any initialization after the InitializeComponent() call.
            this.BackupColor = this.BackColor;
        }

        /// <summary>
        /// Set in the constructor to the BackColor the control had once InitializeComponent ran;
        /// this class never changes it afterwards.
        /// </summary>
        public Color BackupColor { get; set; }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        public string LocSize
        {
            get { return this.lblLocSize.Text; }
            set { this.lblLocSize.Text = value; }
        }

        public IntPtr OriginalWindowHandle
        {
            get { return _originalWindowHandle; }
            set
            {
                _originalWindowHandle = value;
                // The label shows the handle as a 64-bit decimal with a hash prefix and a trailing
                // space, e.g. handle 0x4D2 becomes "#1234 ".
                lblOriginalHandle.Text = string.Format("#{0} ", _originalWindowHandle.ToInt64());
            }
        }

        public IntPtr OwnerWindowHandle
        {
            get { return _ownerWindowHandle; }
            set
            {
                _ownerWindowHandle = value;
                lblParentWindow.Text = string.Format("#{0} ", _ownerWindowHandle.ToInt64());
            }
        }

        private void WindowClone_DoubleClick(object sender, EventArgs e)
        {
            // Only a double-click on the panel body raises this, not one on a label or the button,
            // and it brings the original window to the front through the helper.
            Win32WindowHelper.BringFormToTop(_originalWindowHandle);
        }

        private void btnSnap_Click(object sender, EventArgs e)
        {
            // The designer leaves btnSnap hidden, so this handler runs only once the button is
            // made visible.
            Win32WindowHelper.CaptureBitmap(_originalWindowHandle, false);
        }
    }
}
