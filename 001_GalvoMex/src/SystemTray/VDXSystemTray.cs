using Microsoft.Win32;
using GalvoMex;
using ELROVAN.WindowManagement;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SystemTray
{
    public partial class VDXSystemTray : Form
    {
        #region Private Variables
        private SystemTray.Shell.SystemTray systemTray;
        private System.Drawing.Point cursorLocation;
        private enum Quadrant
        {
            NotInWorkArea = -1,
            LeftUpper,
            RightUpper,
            LeftLower,
            RightLower
        }
        private int VDX_WM_STARTMENU;
        #endregion 
        #region Private Const
        private const int WM_PAINT = 0x000F;
        private const int WS_EX_NOACTIVATE = 0x8000000;
        #endregion
        #region Public Const
        #endregion
        #region Constructor
        public VDXSystemTray()
        {
            InitializeComponent();
            // The same name the client registers, so both get the same message id.
            VDX_WM_STARTMENU = Win32HookHelper.RegisterWindowMessage(ey.acf(33453));
            systemTray = new SystemTray.Shell.SystemTray(notifyIconBar);
        }
        #endregion
        #region Override Methods and Functions 
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern int SendMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Clicking the pop-up does not take focus away from the window that sent the
                // point.
                cp.ExStyle |= WS_EX_NOACTIVATE;
                return cp;
            }
        }

        private void notifyIconBar1_Resize(object sender, EventArgs e)
        {
            // The form follows the icon bar's size, but never gets smaller than 21x21, and it is
            // then moved back into the work area.
            this.ClientSize = this.notifyIconBar.Size;
            this.MinimumSize = new Size(21, 21);
            MoveIntoWorkArea(cursorLocation);
        }

        protected override void WndProc(ref Message m)
        {
            // process only our Message - Shift Window Up or Down 
            if (m.Msg == VDX_WM_STARTMENU)
            {
                // The sender packs the screen X into WParam and Y into LParam. The point is kept, so
                // a later resize moves the form beside the same point.
                cursorLocation = new System.Drawing.Point((int)m.WParam, (int)m.LParam);
                MoveIntoWorkArea(cursorLocation);
                return;
            }
            base.WndProc(ref m);
        }
        // Get the work area quadrant that contains the point
        private Quadrant GetQuadrant(Rectangle workArea, System.Drawing.Point point)
        {
            // Points left of the work area go to the right-hand branch. Points above or below it
            // go to a lower quadrant, and points exactly on the midlines count as left or upper.
            // For a work area at 0,0 sized 1920x1040, (960,520) is LeftUpper and (961,521) is
            // RightLower.
            return (point.X < workArea.Left ? false : point.X <= workArea.Left + workArea.Width / 2) ?
                   (point.Y >= workArea.Top && point.Y <= workArea.Top + workArea.Height / 2 ? Quadrant.LeftUpper : Quadrant.LeftLower) :
                   (point.Y >= workArea.Top && point.Y <= workArea.Top + workArea.Height / 2 ? Quadrant.RightUpper : Quadrant.RightLower);
        } 
        // Place the form beside the point, inside the work area of the screen that holds the
        // point: a corner of the form on the point, the form reaching towards the middle of the
        // work area. A point outside every work area hides the form.
        private void MoveIntoWorkArea(System.Drawing.Point point)
        {
            Rectangle workArea = Screen.GetWorkingArea(point);
            Quadrant quadrant = workArea.Contains(point) ? GetQuadrant(workArea, point) : Quadrant.NotInWorkArea;
            if (quadrant == Quadrant.NotInWorkArea)
            {
                this.Hide();
                return;
            }
            int left = quadrant == Quadrant.LeftUpper || quadrant == Quadrant.LeftLower ? point.X : point.X - this.Width;
            int top = quadrant == Quadrant.LeftUpper || quadrant == Quadrant.RightUpper ? point.Y : point.Y - this.Height;
            this.Location = new System.Drawing.Point(
                Math.Max(workArea.Left, Math.Min(left, workArea.Right - this.Width)),
                Math.Max(workArea.Top, Math.Min(top, workArea.Bottom - this.Height)));
            this.Show();
        }
        #endregion
        #region Timer Events

        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            this.Close();
        }

        #endregion

        #region Form Events

        private void notifyIconBar_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the bar or losing focus starts the 3000 ms close timer. Entering the bar
            // again stops it.
            if (!Disposing)
                timer1.Start();
        }

        private void frmVDXSystemTray_Deactivate(object sender, EventArgs e)
        {
            if (!Disposing)
                timer1.Start();
        }
        #endregion

        private void VDXSystemTray_Load(object sender, EventArgs e)
        {
            // The handle is stored as a 32-bit DWORD, so other windows can read it and send
            // VDX_WM_STARTMENU here.
            RegistryOperations.SetDWord(RegistryHive.CurrentUser, @"SOFTWARE\GarriMex\TSVDX\SysTray", "handle", (int)this.Handle, false);
        }

        private void notifyIconBar_MouseEnter(object sender, EventArgs e)
        {
            timer1.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Runs after base.Dispose, so the tray is uninitialised after the window handle has
            // been destroyed.
            if (systemTray != null) systemTray.UnInitSystemTray();
        }
    }
}
