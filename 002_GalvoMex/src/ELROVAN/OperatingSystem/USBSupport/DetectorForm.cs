/*
 * Hidden helper window created for a USBDriveDetector, whose reference it keeps. It has no border,
 * taskbar entry, icon or minimize/maximize boxes, builds its label only when it loads, and hides
 * itself on activation.
 */
using System;
using System.Windows.Forms;

namespace ELROVAN.OperatingSystem.USBSupport
{
	internal class DetectorForm : Form
	{
        private Label label1;
        USBDriveDetector mDetector;

		public DetectorForm (USBDriveDetector detector)
		{
            mDetector = detector;

            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Load += new EventHandler(Load_Form);
            this.Activated += new EventHandler(Form_Activated);
		}

        private void Load_Form(object sender, EventArgs e)
        {
            InitializeComponent();
        }

        private void Form_Activated(object sender, EventArgs e)
        {
            // Hides the form each time it gains activation, so the window exists but stays out of
            // sight.
            Visible = false;
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Windows is checking if you have any removable storage devices connected.";
            // 
            // DetectorForm
            // 
            this.Controls.Add(this.label1);
            this.Name = "DetectorForm";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
