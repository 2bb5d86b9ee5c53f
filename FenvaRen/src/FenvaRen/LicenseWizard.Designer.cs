namespace FenvaRen
{
    partial class LicenseWizard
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Wizard_tabControl = new System.Windows.Forms.WizardTabControl();
            this.Activate_tabPage = new System.Windows.Forms.TabPage();
            this.Activate_label = new System.Windows.Forms.Label();
            this.SerialNumber_label = new System.Windows.Forms.Label();
            this.SerialNumber_textBox = new System.Windows.Forms.TextBox();
            this.Activate_button = new System.Windows.Forms.Button();
            this.Extension_tabPage = new System.Windows.Forms.TabPage();
            this.Extension_label = new System.Windows.Forms.Label();
            this.Name_label = new System.Windows.Forms.Label();
            this.Name_textBox = new System.Windows.Forms.TextBox();
            this.Company_label = new System.Windows.Forms.Label();
            this.Company_textBox = new System.Windows.Forms.TextBox();
            this.Email_label = new System.Windows.Forms.Label();
            this.Email_textBox = new System.Windows.Forms.TextBox();
            this.Phone_label = new System.Windows.Forms.Label();
            this.Phone_textBox = new System.Windows.Forms.TextBox();
            this.Reason_label = new System.Windows.Forms.Label();
            this.Reason_textBox = new System.Windows.Forms.TextBox();
            this.Submit_button = new System.Windows.Forms.Button();
            this.Result_tabPage = new System.Windows.Forms.TabPage();
            this.Result_label = new System.Windows.Forms.Label();
            this.Close_button = new System.Windows.Forms.Button();
            this.Wizard_tabControl.SuspendLayout();
            this.Activate_tabPage.SuspendLayout();
            this.Extension_tabPage.SuspendLayout();
            this.Result_tabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // Wizard_tabControl
            // 
            this.Wizard_tabControl.Controls.Add(this.Activate_tabPage);
            this.Wizard_tabControl.Controls.Add(this.Extension_tabPage);
            this.Wizard_tabControl.Controls.Add(this.Result_tabPage);
            this.Wizard_tabControl.Location = new System.Drawing.Point(12, 12);
            this.Wizard_tabControl.Name = "Wizard_tabControl";
            this.Wizard_tabControl.SelectedIndex = 0;
            this.Wizard_tabControl.Size = new System.Drawing.Size(400, 280);
            this.Wizard_tabControl.TabIndex = 0;
            // 
            // Activate_tabPage
            // 
            this.Activate_tabPage.Controls.Add(this.Activate_label);
            this.Activate_tabPage.Controls.Add(this.SerialNumber_label);
            this.Activate_tabPage.Controls.Add(this.SerialNumber_textBox);
            this.Activate_tabPage.Controls.Add(this.Activate_button);
            this.Activate_tabPage.Location = new System.Drawing.Point(4, 22);
            this.Activate_tabPage.Name = "Activate_tabPage";
            this.Activate_tabPage.Padding = new System.Windows.Forms.Padding(3);
            this.Activate_tabPage.Size = new System.Drawing.Size(392, 254);
            this.Activate_tabPage.TabIndex = 0;
            this.Activate_tabPage.Text = "Activate";
            this.Activate_tabPage.UseVisualStyleBackColor = true;
            // 
            // Activate_label
            // 
            this.Activate_label.Location = new System.Drawing.Point(6, 10);
            this.Activate_label.Name = "Activate_label";
            this.Activate_label.Size = new System.Drawing.Size(380, 40);
            this.Activate_label.TabIndex = 0;
            this.Activate_label.Text = "Enter the serial number of your license. The license server activates it for this computer.";
            // 
            // SerialNumber_label
            // 
            this.SerialNumber_label.Location = new System.Drawing.Point(6, 60);
            this.SerialNumber_label.Name = "SerialNumber_label";
            this.SerialNumber_label.Size = new System.Drawing.Size(90, 13);
            this.SerialNumber_label.TabIndex = 1;
            this.SerialNumber_label.Text = "Serial Number:";
            // 
            // SerialNumber_textBox
            // 
            this.SerialNumber_textBox.Location = new System.Drawing.Point(100, 57);
            this.SerialNumber_textBox.Name = "SerialNumber_textBox";
            this.SerialNumber_textBox.Size = new System.Drawing.Size(200, 20);
            this.SerialNumber_textBox.TabIndex = 2;
            // 
            // Activate_button
            // 
            this.Activate_button.Location = new System.Drawing.Point(100, 90);
            this.Activate_button.Name = "Activate_button";
            this.Activate_button.Size = new System.Drawing.Size(100, 23);
            this.Activate_button.TabIndex = 3;
            this.Activate_button.Text = "Activate";
            this.Activate_button.UseVisualStyleBackColor = true;
            this.Activate_button.Click += new System.EventHandler(this.Activate_button_Click);
            // 
            // Extension_tabPage
            // 
            this.Extension_tabPage.Controls.Add(this.Extension_label);
            this.Extension_tabPage.Controls.Add(this.Name_label);
            this.Extension_tabPage.Controls.Add(this.Name_textBox);
            this.Extension_tabPage.Controls.Add(this.Company_label);
            this.Extension_tabPage.Controls.Add(this.Company_textBox);
            this.Extension_tabPage.Controls.Add(this.Email_label);
            this.Extension_tabPage.Controls.Add(this.Email_textBox);
            this.Extension_tabPage.Controls.Add(this.Phone_label);
            this.Extension_tabPage.Controls.Add(this.Phone_textBox);
            this.Extension_tabPage.Controls.Add(this.Reason_label);
            this.Extension_tabPage.Controls.Add(this.Reason_textBox);
            this.Extension_tabPage.Controls.Add(this.Submit_button);
            this.Extension_tabPage.Location = new System.Drawing.Point(4, 22);
            this.Extension_tabPage.Name = "Extension_tabPage";
            this.Extension_tabPage.Padding = new System.Windows.Forms.Padding(3);
            this.Extension_tabPage.Size = new System.Drawing.Size(392, 254);
            this.Extension_tabPage.TabIndex = 1;
            this.Extension_tabPage.Text = "Trial Extension";
            this.Extension_tabPage.UseVisualStyleBackColor = true;
            // 
            // Extension_label
            // 
            this.Extension_label.Location = new System.Drawing.Point(6, 10);
            this.Extension_label.Name = "Extension_label";
            this.Extension_label.Size = new System.Drawing.Size(380, 30);
            this.Extension_label.TabIndex = 0;
            this.Extension_label.Text = "Request an extension of the trial period. The license server passes the request on.";
            // 
            // Name_label
            // 
            this.Name_label.Location = new System.Drawing.Point(6, 48);
            this.Name_label.Name = "Name_label";
            this.Name_label.Size = new System.Drawing.Size(90, 13);
            this.Name_label.TabIndex = 1;
            this.Name_label.Text = "Name:";
            // 
            // Name_textBox
            // 
            this.Name_textBox.Location = new System.Drawing.Point(100, 45);
            this.Name_textBox.Name = "Name_textBox";
            this.Name_textBox.Size = new System.Drawing.Size(280, 20);
            this.Name_textBox.TabIndex = 2;
            // 
            // Company_label
            // 
            this.Company_label.Location = new System.Drawing.Point(6, 74);
            this.Company_label.Name = "Company_label";
            this.Company_label.Size = new System.Drawing.Size(90, 13);
            this.Company_label.TabIndex = 3;
            this.Company_label.Text = "Company:";
            // 
            // Company_textBox
            // 
            this.Company_textBox.Location = new System.Drawing.Point(100, 71);
            this.Company_textBox.Name = "Company_textBox";
            this.Company_textBox.Size = new System.Drawing.Size(280, 20);
            this.Company_textBox.TabIndex = 4;
            // 
            // Email_label
            // 
            this.Email_label.Location = new System.Drawing.Point(6, 100);
            this.Email_label.Name = "Email_label";
            this.Email_label.Size = new System.Drawing.Size(90, 13);
            this.Email_label.TabIndex = 5;
            this.Email_label.Text = "E-mail:";
            // 
            // Email_textBox
            // 
            this.Email_textBox.Location = new System.Drawing.Point(100, 97);
            this.Email_textBox.Name = "Email_textBox";
            this.Email_textBox.Size = new System.Drawing.Size(280, 20);
            this.Email_textBox.TabIndex = 6;
            // 
            // Phone_label
            // 
            this.Phone_label.Location = new System.Drawing.Point(6, 126);
            this.Phone_label.Name = "Phone_label";
            this.Phone_label.Size = new System.Drawing.Size(90, 13);
            this.Phone_label.TabIndex = 7;
            this.Phone_label.Text = "Telephone:";
            // 
            // Phone_textBox
            // 
            this.Phone_textBox.Location = new System.Drawing.Point(100, 123);
            this.Phone_textBox.Name = "Phone_textBox";
            this.Phone_textBox.Size = new System.Drawing.Size(280, 20);
            this.Phone_textBox.TabIndex = 8;
            // 
            // Reason_label
            // 
            this.Reason_label.Location = new System.Drawing.Point(6, 152);
            this.Reason_label.Name = "Reason_label";
            this.Reason_label.Size = new System.Drawing.Size(90, 13);
            this.Reason_label.TabIndex = 9;
            this.Reason_label.Text = "Reason:";
            // 
            // Reason_textBox
            // 
            this.Reason_textBox.Location = new System.Drawing.Point(100, 149);
            this.Reason_textBox.Multiline = true;
            this.Reason_textBox.Name = "Reason_textBox";
            this.Reason_textBox.Size = new System.Drawing.Size(280, 50);
            this.Reason_textBox.TabIndex = 10;
            // 
            // Submit_button
            // 
            this.Submit_button.Location = new System.Drawing.Point(100, 226);
            this.Submit_button.Name = "Submit_button";
            this.Submit_button.Size = new System.Drawing.Size(100, 23);
            this.Submit_button.TabIndex = 11;
            this.Submit_button.Text = "Submit Request";
            this.Submit_button.UseVisualStyleBackColor = true;
            this.Submit_button.Click += new System.EventHandler(this.Submit_button_Click);
            // 
            // Result_tabPage
            // 
            this.Result_tabPage.Controls.Add(this.Result_label);
            this.Result_tabPage.Location = new System.Drawing.Point(4, 22);
            this.Result_tabPage.Name = "Result_tabPage";
            this.Result_tabPage.Padding = new System.Windows.Forms.Padding(3);
            this.Result_tabPage.Size = new System.Drawing.Size(392, 254);
            this.Result_tabPage.TabIndex = 2;
            this.Result_tabPage.Text = "Result";
            this.Result_tabPage.UseVisualStyleBackColor = true;
            // 
            // Result_label
            // 
            this.Result_label.Location = new System.Drawing.Point(6, 10);
            this.Result_label.Name = "Result_label";
            this.Result_label.Size = new System.Drawing.Size(380, 230);
            this.Result_label.TabIndex = 0;
            this.Result_label.Text = "";
            // 
            // Close_button
            // 
            this.Close_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close_button.Location = new System.Drawing.Point(337, 300);
            this.Close_button.Name = "Close_button";
            this.Close_button.Size = new System.Drawing.Size(75, 23);
            this.Close_button.TabIndex = 1;
            this.Close_button.Text = "Close";
            this.Close_button.UseVisualStyleBackColor = true;
            // 
            // LicenseWizard
            // 
            this.AcceptButton = this.Close_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Close_button;
            this.ClientSize = new System.Drawing.Size(424, 335);
            this.Controls.Add(this.Close_button);
            this.Controls.Add(this.Wizard_tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Software License Wizard";
            this.Wizard_tabControl.ResumeLayout(false);
            this.Activate_tabPage.ResumeLayout(false);
            this.Activate_tabPage.PerformLayout();
            this.Extension_tabPage.ResumeLayout(false);
            this.Extension_tabPage.PerformLayout();
            this.Result_tabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.WizardTabControl Wizard_tabControl;
        private System.Windows.Forms.TabPage Activate_tabPage;
        private System.Windows.Forms.Label Activate_label;
        private System.Windows.Forms.Label SerialNumber_label;
        private System.Windows.Forms.TextBox SerialNumber_textBox;
        private System.Windows.Forms.Button Activate_button;
        private System.Windows.Forms.TabPage Extension_tabPage;
        private System.Windows.Forms.Label Extension_label;
        private System.Windows.Forms.Label Name_label;
        private System.Windows.Forms.TextBox Name_textBox;
        private System.Windows.Forms.Label Company_label;
        private System.Windows.Forms.TextBox Company_textBox;
        private System.Windows.Forms.Label Email_label;
        private System.Windows.Forms.TextBox Email_textBox;
        private System.Windows.Forms.Label Phone_label;
        private System.Windows.Forms.TextBox Phone_textBox;
        private System.Windows.Forms.Label Reason_label;
        private System.Windows.Forms.TextBox Reason_textBox;
        private System.Windows.Forms.Button Submit_button;
        private System.Windows.Forms.TabPage Result_tabPage;
        private System.Windows.Forms.Label Result_label;
        private System.Windows.Forms.Button Close_button;
    }
}
