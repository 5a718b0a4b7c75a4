namespace ELROVAN.WindowManagement
{
    partial class WindowClone
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblOriginalHandle = new System.Windows.Forms.Label();
            this.btnSnap = new System.Windows.Forms.Button();
            this.lblLocSize = new System.Windows.Forms.Label();
            this.lblParentWindow = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new System.Drawing.Point(3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(52, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Title!";
            // 
            // lblOriginalHandle
            // 
            this.lblOriginalHandle.AutoSize = true;
            this.lblOriginalHandle.Location = new System.Drawing.Point(3, 26);
            this.lblOriginalHandle.Name = "lblOriginalHandle";
            this.lblOriginalHandle.Size = new System.Drawing.Size(52, 13);
            this.lblOriginalHandle.TabIndex = 1;
            this.lblOriginalHandle.Text = "Orig. handle";
            // 
            // btnSnap
            // 
            this.btnSnap.Location = new System.Drawing.Point(221, 16);
            this.btnSnap.Name = "btnSnap";
            this.btnSnap.Size = new System.Drawing.Size(47, 23);
            this.btnSnap.TabIndex = 2;
            this.btnSnap.Text = "Snap";
            this.btnSnap.UseVisualStyleBackColor = true;
            this.btnSnap.Visible = false;
            this.btnSnap.Click += new System.EventHandler(this.btnSnap_Click);
            // 
            // lblLocSize
            // 
            this.lblLocSize.AutoSize = true;
            this.lblLocSize.Location = new System.Drawing.Point(3, 13);
            this.lblLocSize.Name = "lblLocSize";
            this.lblLocSize.Size = new System.Drawing.Size(52, 13);
            this.lblLocSize.TabIndex = 3;
            this.lblLocSize.Text = "Loc. / Size";
            // 
            // lblParentWindow
            // 
            this.lblParentWindow.AutoSize = true;
            this.lblParentWindow.Location = new System.Drawing.Point(3, 39);
            this.lblParentWindow.Name = "lblParentWindow";
            this.lblParentWindow.Size = new System.Drawing.Size(52, 13);
            this.lblParentWindow.TabIndex = 4;
            this.lblParentWindow.Text = "Parent window";
            // 
            // WindowClone
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lblParentWindow);
            this.Controls.Add(this.lblLocSize);
            this.Controls.Add(this.btnSnap);
            this.Controls.Add(this.lblOriginalHandle);
            this.Controls.Add(this.lblTitle);
            this.Name = "WindowClone";
            this.Size = new System.Drawing.Size(271, 56);
            this.DoubleClick += new System.EventHandler(this.WindowClone_DoubleClick);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblOriginalHandle;
        private System.Windows.Forms.Button btnSnap;
        private System.Windows.Forms.Label lblLocSize;
        private System.Windows.Forms.Label lblParentWindow;
    }
}
