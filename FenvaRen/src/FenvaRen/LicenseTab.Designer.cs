namespace FenvaRen
{
    partial class LicenseTab
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.License_panel = new System.Windows.Forms.Panel();
            this.RemovalCode_button = new System.Windows.Forms.Button();
            this.RemovalCode_label = new System.Windows.Forms.Label();
            this.RemovalCode_textBox = new System.Windows.Forms.TextBox();
            this.ExpireDays_label = new System.Windows.Forms.Label();
            this.Manage_button = new System.Windows.Forms.Button();
            this.SoftwareVersion_label = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.LicenseType_label = new System.Windows.Forms.Label();
            this.SerialNumber_textBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.Extension_button = new System.Windows.Forms.Button();
            this.Unavilable_label = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.License_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // License_panel
            // 
            this.License_panel.Controls.Add(this.RemovalCode_button);
            this.License_panel.Controls.Add(this.RemovalCode_label);
            this.License_panel.Controls.Add(this.RemovalCode_textBox);
            this.License_panel.Controls.Add(this.ExpireDays_label);
            this.License_panel.Controls.Add(this.Manage_button);
            this.License_panel.Controls.Add(this.SoftwareVersion_label);
            this.License_panel.Controls.Add(this.label23);
            this.License_panel.Controls.Add(this.LicenseType_label);
            this.License_panel.Controls.Add(this.SerialNumber_textBox);
            this.License_panel.Controls.Add(this.label9);
            this.License_panel.Controls.Add(this.label8);
            this.License_panel.Controls.Add(this.Extension_button);
            this.License_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.License_panel.Location = new System.Drawing.Point(0, 0);
            this.License_panel.Margin = new System.Windows.Forms.Padding(2);
            this.License_panel.Name = "License_panel";
            this.License_panel.Size = new System.Drawing.Size(336, 359);
            this.License_panel.TabIndex = 1;
            // 
            // RemovalCode_button
            // 
            this.RemovalCode_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RemovalCode_button.Location = new System.Drawing.Point(129, 267);
            this.RemovalCode_button.Margin = new System.Windows.Forms.Padding(2);
            this.RemovalCode_button.Name = "RemovalCode_button";
            this.RemovalCode_button.Size = new System.Drawing.Size(89, 24);
            this.RemovalCode_button.TabIndex = 32;
            this.RemovalCode_button.Text = "Copy Code to Clipboard";
            this.toolTip1.SetToolTip(this.RemovalCode_button, "Submit a request for a 30-day Evaluation Extension.");
            this.RemovalCode_button.UseVisualStyleBackColor = true;
            this.RemovalCode_button.Click += new System.EventHandler(this.RemovalCode_button_Click);
            // 
            // RemovalCode_label
            // 
            this.RemovalCode_label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RemovalCode_label.Location = new System.Drawing.Point(41, 218);
            this.RemovalCode_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.RemovalCode_label.Name = "RemovalCode_label";
            this.RemovalCode_label.Size = new System.Drawing.Size(261, 27);
            this.RemovalCode_label.TabIndex = 31;
            this.RemovalCode_label.Text = "The following Removal Code may be required to reactivate this <product> license:";
            this.RemovalCode_label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.RemovalCode_label.Visible = false;
            // 
            // RemovalCode_textBox
            // 
            this.RemovalCode_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RemovalCode_textBox.BackColor = System.Drawing.SystemColors.Control;
            this.RemovalCode_textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.RemovalCode_textBox.Location = new System.Drawing.Point(40, 249);
            this.RemovalCode_textBox.Name = "RemovalCode_textBox";
            this.RemovalCode_textBox.ReadOnly = true;
            this.RemovalCode_textBox.Size = new System.Drawing.Size(262, 13);
            this.RemovalCode_textBox.TabIndex = 30;
            this.RemovalCode_textBox.Text = "MMMM MMMM MMMM MMMM MMMM MMMM";
            this.RemovalCode_textBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.RemovalCode_textBox.Visible = false;
            // 
            // ExpireDays_label
            // 
            this.ExpireDays_label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ExpireDays_label.Location = new System.Drawing.Point(11, 109);
            this.ExpireDays_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ExpireDays_label.Name = "ExpireDays_label";
            this.ExpireDays_label.Size = new System.Drawing.Size(324, 14);
            this.ExpireDays_label.TabIndex = 29;
            this.ExpireDays_label.Text = "The trial period will expire in 30 days.";
            this.ExpireDays_label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Manage_button
            // 
            this.Manage_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Manage_button.Location = new System.Drawing.Point(86, 138);
            this.Manage_button.Margin = new System.Windows.Forms.Padding(2);
            this.Manage_button.Name = "Manage_button";
            this.Manage_button.Size = new System.Drawing.Size(173, 25);
            this.Manage_button.TabIndex = 1;
            this.Manage_button.Text = "Manage Software License";
            this.toolTip1.SetToolTip(this.Manage_button, "Submit a request for a 30-day Evaluation Extension.");
            this.Manage_button.UseVisualStyleBackColor = true;
            this.Manage_button.Click += new System.EventHandler(this.Manage_button_Click);
            // 
            // SoftwareVersion_label
            // 
            this.SoftwareVersion_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SoftwareVersion_label.AutoSize = true;
            this.SoftwareVersion_label.Location = new System.Drawing.Point(172, 13);
            this.SoftwareVersion_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SoftwareVersion_label.Name = "SoftwareVersion_label";
            this.SoftwareVersion_label.Size = new System.Drawing.Size(112, 13);
            this.SoftwareVersion_label.TabIndex = 21;
            this.SoftwareVersion_label.Text = "SoftwareVersion_label";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(76, 13);
            this.label23.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(89, 13);
            this.label23.TabIndex = 20;
            this.label23.Text = "Software version:";
            // 
            // LicenseType_label
            // 
            this.LicenseType_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.LicenseType_label.AutoSize = true;
            this.LicenseType_label.Enabled = false;
            this.LicenseType_label.Location = new System.Drawing.Point(172, 78);
            this.LicenseType_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LicenseType_label.Name = "LicenseType_label";
            this.LicenseType_label.Size = new System.Drawing.Size(96, 13);
            this.LicenseType_label.TabIndex = 19;
            this.LicenseType_label.Text = "LicenseType_label";
            // 
            // SerialNumber_textBox
            // 
            this.SerialNumber_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SerialNumber_textBox.Location = new System.Drawing.Point(172, 46);
            this.SerialNumber_textBox.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SerialNumber_textBox.Name = "SerialNumber_label";
            this.SerialNumber_textBox.ReadOnly = true;
            this.SerialNumber_textBox.Size = new System.Drawing.Size(98, 20);
            this.SerialNumber_textBox.TabIndex = 18;
            this.SerialNumber_textBox.Text = "SerialNumber_label";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(83, 78);
            this.label9.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(80, 13);
            this.label9.TabIndex = 17;
            this.label9.Text = "Activation type:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(89, 46);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(74, 13);
            this.label8.TabIndex = 16;
            this.label8.Text = "Serial number:";
            // 
            // Extension_button
            // 
            this.Extension_button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Extension_button.Location = new System.Drawing.Point(86, 178);
            this.Extension_button.Margin = new System.Windows.Forms.Padding(2);
            this.Extension_button.Name = "Extension_button";
            this.Extension_button.Size = new System.Drawing.Size(173, 25);
            this.Extension_button.TabIndex = 2;
            this.Extension_button.Text = "Request Trial Extension";
            this.toolTip1.SetToolTip(this.Extension_button, "Submit a request for a 30-day Evaluation Extension.");
            this.Extension_button.UseVisualStyleBackColor = true;
            this.Extension_button.Click += new System.EventHandler(this.Extension_button_Click);
            // 
            // Unavilable_label
            // 
            this.Unavilable_label.Enabled = false;
            this.Unavilable_label.Location = new System.Drawing.Point(8, 61);
            this.Unavilable_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.Unavilable_label.Name = "Unavilable_label";
            this.Unavilable_label.Size = new System.Drawing.Size(323, 115);
            this.Unavilable_label.TabIndex = 2;
            this.Unavilable_label.Text = "This menu is only available to administrators configuring shared system settings.";
            // 
            // LicenseTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.License_panel);
            this.Controls.Add(this.Unavilable_label);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "LicenseTab";
            this.Size = new System.Drawing.Size(336, 359);
            this.License_panel.ResumeLayout(false);
            this.License_panel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel License_panel;
        private System.Windows.Forms.Label Unavilable_label;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button Extension_button;
        private System.Windows.Forms.Button Manage_button;
        private System.Windows.Forms.Label SoftwareVersion_label;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label LicenseType_label;
        private System.Windows.Forms.TextBox SerialNumber_textBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label ExpireDays_label;
        private System.Windows.Forms.Label RemovalCode_label;
        private System.Windows.Forms.TextBox RemovalCode_textBox;
        private System.Windows.Forms.Button RemovalCode_button;
    }
}
