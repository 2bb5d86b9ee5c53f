namespace FenvaRen
{
    partial class SSLCertProperties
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.KeyType_Text = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Subject_textBox = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.Issuer_textBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.Password_textBox = new System.Windows.Forms.TextBox();
            this.ShowTyping_checkBox = new System.Windows.Forms.CheckBox();
            this.OK_button = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // KeyType_Text
            // 
            this.KeyType_Text.AutoSize = true;
            this.KeyType_Text.Location = new System.Drawing.Point(12, 12);
            this.KeyType_Text.Name = "KeyType_Text";
            this.KeyType_Text.Size = new System.Drawing.Size(54, 13);
            this.KeyType_Text.TabIndex = 6;
            this.KeyType_Text.Text = "Key type:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Subject_textBox);
            this.groupBox1.Location = new System.Drawing.Point(12, 35);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(396, 130);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Issued to";
            // 
            // Subject_textBox
            // 
            this.Subject_textBox.Location = new System.Drawing.Point(6, 19);
            this.Subject_textBox.Multiline = true;
            this.Subject_textBox.Name = "Subject_textBox";
            this.Subject_textBox.ReadOnly = true;
            this.Subject_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Subject_textBox.Size = new System.Drawing.Size(384, 105);
            this.Subject_textBox.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.Issuer_textBox);
            this.groupBox2.Location = new System.Drawing.Point(12, 171);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(396, 130);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Issued by";
            // 
            // Issuer_textBox
            // 
            this.Issuer_textBox.Location = new System.Drawing.Point(6, 19);
            this.Issuer_textBox.Multiline = true;
            this.Issuer_textBox.Name = "Issuer_textBox";
            this.Issuer_textBox.ReadOnly = true;
            this.Issuer_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Issuer_textBox.Size = new System.Drawing.Size(384, 105);
            this.Issuer_textBox.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 315);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Password:";
            // 
            // Password_textBox
            // 
            this.Password_textBox.Location = new System.Drawing.Point(80, 312);
            this.Password_textBox.Name = "Password_textBox";
            this.Password_textBox.ReadOnly = true;
            this.Password_textBox.Size = new System.Drawing.Size(200, 20);
            this.Password_textBox.TabIndex = 4;
            // 
            // ShowTyping_checkBox
            // 
            this.ShowTyping_checkBox.AutoSize = true;
            this.ShowTyping_checkBox.Location = new System.Drawing.Point(292, 314);
            this.ShowTyping_checkBox.Name = "ShowTyping_checkBox";
            this.ShowTyping_checkBox.Size = new System.Drawing.Size(102, 17);
            this.ShowTyping_checkBox.TabIndex = 5;
            this.ShowTyping_checkBox.Text = "Show Password";
            this.ShowTyping_checkBox.UseVisualStyleBackColor = true;
            this.ShowTyping_checkBox.CheckedChanged += new System.EventHandler(this.ShowTyping_checkBox_CheckedChanged);
            // 
            // OK_button
            // 
            this.OK_button.Location = new System.Drawing.Point(160, 345);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(100, 27);
            this.OK_button.TabIndex = 0;
            this.OK_button.Text = "OK";
            this.OK_button.UseVisualStyleBackColor = true;
            this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
            // 
            // SSLCertProperties
            // 
            this.AcceptButton = this.OK_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 384);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.ShowTyping_checkBox);
            this.Controls.Add(this.Password_textBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.KeyType_Text);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SSLCertProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Certificate Properties";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label KeyType_Text;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox Subject_textBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox Issuer_textBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox Password_textBox;
        private System.Windows.Forms.CheckBox ShowTyping_checkBox;
        private System.Windows.Forms.Button OK_button;
    }
}
