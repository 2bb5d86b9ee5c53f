// @cond DOXYGEN_SKIP_FILE

namespace RoboServerConsole
    {

    partial class Status
        {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelFTPserverStatus;
        private System.Windows.Forms.Label labelSFTPserverStatus;
        private System.Windows.Forms.Label labelLicStatus;
        private System.Windows.Forms.Button buttonLicensing;
        private System.Windows.Forms.Button buttonAbout;
        private System.Windows.Forms.Label labelLicenseStatus;
        private System.Windows.Forms.Label labelRoboServerVersion;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.Button buttonFTPServerStatus;
        private System.Windows.Forms.ImageList imageListStatus;
        private System.Windows.Forms.Button buttonSFTPServerStatus;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
            {
            if ( disposing && ( components != null ) )
                {
                components.Dispose();
                }

            base.Dispose( disposing );
            }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Status));
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelFTPserverStatus = new System.Windows.Forms.Label();
            this.labelSFTPserverStatus = new System.Windows.Forms.Label();
            this.labelLicStatus = new System.Windows.Forms.Label();
            this.buttonLicensing = new System.Windows.Forms.Button();
            this.buttonAbout = new System.Windows.Forms.Button();
            this.labelLicenseStatus = new System.Windows.Forms.Label();
            this.labelRoboServerVersion = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.imageListStatus = new System.Windows.Forms.ImageList(this.components);
            this.buttonSFTPServerStatus = new System.Windows.Forms.Button();
            this.buttonFTPServerStatus = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatus.Location = new System.Drawing.Point(4, 10);
            this.labelStatus.MaximumSize = new System.Drawing.Size(398, 13);
            this.labelStatus.MinimumSize = new System.Drawing.Size(393, 13);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(393, 13);
            this.labelStatus.TabIndex = 0;
            this.labelStatus.Text = "Status";
            // 
            // labelFTPserverStatus
            // 
            this.labelFTPserverStatus.AutoSize = true;
            this.labelFTPserverStatus.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelFTPserverStatus.Location = new System.Drawing.Point(151, 98);
            this.labelFTPserverStatus.Name = "labelFTPserverStatus";
            this.labelFTPserverStatus.Size = new System.Drawing.Size(113, 13);
            this.labelFTPserverStatus.TabIndex = 1;
            this.labelFTPserverStatus.Text = "FTP server STOPPED";
            // 
            // labelSFTPserverStatus
            // 
            this.labelSFTPserverStatus.AutoSize = true;
            this.labelSFTPserverStatus.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelSFTPserverStatus.Location = new System.Drawing.Point(151, 127);
            this.labelSFTPserverStatus.Name = "labelSFTPserverStatus";
            this.labelSFTPserverStatus.Size = new System.Drawing.Size(120, 13);
            this.labelSFTPserverStatus.TabIndex = 2;
            this.labelSFTPserverStatus.Text = "SFTP server STOPPED";
            // 
            // labelLicStatus
            // 
            this.labelLicStatus.AutoSize = true;
            this.labelLicStatus.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelLicStatus.Location = new System.Drawing.Point(228, 245);
            this.labelLicStatus.Name = "labelLicStatus";
            this.labelLicStatus.Size = new System.Drawing.Size(77, 13);
            this.labelLicStatus.TabIndex = 3;
            this.labelLicStatus.Text = "License Status";
            // 
            // buttonLicensing
            // 
            this.buttonLicensing.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonLicensing.Location = new System.Drawing.Point(222, 280);
            this.buttonLicensing.Name = "buttonLicensing";
            this.buttonLicensing.Size = new System.Drawing.Size(90, 27);
            this.buttonLicensing.TabIndex = 4;
            this.buttonLicensing.Text = "Licensing...";
            this.buttonLicensing.UseVisualStyleBackColor = true;
            // 
            // buttonAbout
            // 
            this.buttonAbout.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonAbout.Location = new System.Drawing.Point(222, 313);
            this.buttonAbout.Name = "buttonAbout";
            this.buttonAbout.Size = new System.Drawing.Size(90, 27);
            this.buttonAbout.TabIndex = 5;
            this.buttonAbout.Text = "About...";
            this.buttonAbout.UseVisualStyleBackColor = true;
            this.buttonAbout.Click += new System.EventHandler(this.buttonAbout_Click);
            // 
            // labelLicenseStatus
            // 
            this.labelLicenseStatus.AutoSize = true;
            this.labelLicenseStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLicenseStatus.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelLicenseStatus.Location = new System.Drawing.Point(222, 262);
            this.labelLicenseStatus.MaximumSize = new System.Drawing.Size(88, 26);
            this.labelLicenseStatus.MinimumSize = new System.Drawing.Size(90, 13);
            this.labelLicenseStatus.Name = "labelLicenseStatus";
            this.labelLicenseStatus.Size = new System.Drawing.Size(90, 15);
            this.labelLicenseStatus.TabIndex = 6;
            this.labelLicenseStatus.Text = "Removed";
            this.labelLicenseStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelRoboServerVersion
            // 
            this.labelRoboServerVersion.AutoSize = true;
            this.labelRoboServerVersion.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelRoboServerVersion.Location = new System.Drawing.Point(86, 349);
            this.labelRoboServerVersion.Name = "labelRoboServerVersion";
            this.labelRoboServerVersion.Size = new System.Drawing.Size(99, 13);
            this.labelRoboServerVersion.TabIndex = 7;
            this.labelRoboServerVersion.Text = "Robo-FTP Server v";
            // 
            // labelCopyright
            // 
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelCopyright.Location = new System.Drawing.Point(86, 376);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(246, 13);
            this.labelCopyright.TabIndex = 8;
            this.labelCopyright.Text = "Copyright ©  2008 Lordenix Systems Incorporated";
            // 
            // imageListStatus
            // 
            this.imageListStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStatus.ImageStream")));
            this.imageListStatus.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListStatus.Images.SetKeyName(0, "bad.ico");
            this.imageListStatus.Images.SetKeyName(1, "ok.ico");
            this.imageListStatus.Images.SetKeyName(2, "Control_ErrorProvider.bmp");
            this.imageListStatus.Images.SetKeyName(3, "none.bmp");
            this.imageListStatus.Images.SetKeyName(4, "OK.bmp");
            // 
            // buttonSFTPServerStatus
            // 
            this.buttonSFTPServerStatus.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonSFTPServerStatus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSFTPServerStatus.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonSFTPServerStatus.ImageKey = "bad.ico";
            this.buttonSFTPServerStatus.ImageList = this.imageListStatus;
            this.buttonSFTPServerStatus.Location = new System.Drawing.Point(113, 118);
            this.buttonSFTPServerStatus.Name = "buttonSFTPServerStatus";
            this.buttonSFTPServerStatus.Size = new System.Drawing.Size(30, 30);
            this.buttonSFTPServerStatus.TabIndex = 10;
            this.buttonSFTPServerStatus.UseVisualStyleBackColor = true;
            // 
            // buttonFTPServerStatus
            // 
            this.buttonFTPServerStatus.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonFTPServerStatus.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonFTPServerStatus.ForeColor = System.Drawing.SystemColors.Control;
            this.buttonFTPServerStatus.ImageKey = "bad.ico";
            this.buttonFTPServerStatus.ImageList = this.imageListStatus;
            this.buttonFTPServerStatus.Location = new System.Drawing.Point(113, 89);
            this.buttonFTPServerStatus.Name = "buttonFTPServerStatus";
            this.buttonFTPServerStatus.Size = new System.Drawing.Size(30, 30);
            this.buttonFTPServerStatus.TabIndex = 9;
            this.buttonFTPServerStatus.UseVisualStyleBackColor = true;
            // 
            // Status
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonSFTPServerStatus);
            this.Controls.Add(this.buttonFTPServerStatus);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.labelRoboServerVersion);
            this.Controls.Add(this.labelLicenseStatus);
            this.Controls.Add(this.buttonAbout);
            this.Controls.Add(this.buttonLicensing);
            this.Controls.Add(this.labelLicStatus);
            this.Controls.Add(this.labelSFTPserverStatus);
            this.Controls.Add(this.labelFTPserverStatus);
            this.Controls.Add(this.labelStatus);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Name = "Status";
            this.Size = new System.Drawing.Size(400, 440);
            this.ResumeLayout(false);
            this.PerformLayout();
            }

        #endregion
        }
    }
// @endcond
