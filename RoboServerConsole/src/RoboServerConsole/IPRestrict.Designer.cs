namespace RoboServerConsole
{
    partial class IPRestrict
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
            this.groupBoxBehavior = new System.Windows.Forms.GroupBox();
            this.radioButtonRestrictNone = new System.Windows.Forms.RadioButton();
            this.radioButtonRestrictExcept = new System.Windows.Forms.RadioButton();
            this.radioButtonRestrictOnly = new System.Windows.Forms.RadioButton();
            this.labelAddress = new System.Windows.Forms.Label();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.listBoxAddresses = new System.Windows.Forms.ListBox();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.labelMaxFailedLogins = new System.Windows.Forms.Label();
            this.numericUpDownMaxFailedLogins = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxFailedLogins)).BeginInit();
            this.groupBoxBehavior.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxBehavior
            // 
            this.groupBoxBehavior.Controls.Add(this.radioButtonRestrictNone);
            this.groupBoxBehavior.Controls.Add(this.radioButtonRestrictExcept);
            this.groupBoxBehavior.Controls.Add(this.radioButtonRestrictOnly);
            this.groupBoxBehavior.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxBehavior.Location = new System.Drawing.Point(3, 3);
            this.groupBoxBehavior.Name = "groupBoxBehavior";
            this.groupBoxBehavior.Size = new System.Drawing.Size(377, 92);
            this.groupBoxBehavior.TabIndex = 0;
            this.groupBoxBehavior.Text = "Host Access";
            // 
            // radioButtonRestrictNone
            // 
            this.radioButtonRestrictNone.AutoSize = true;
            this.radioButtonRestrictNone.Location = new System.Drawing.Point(10, 20);
            this.radioButtonRestrictNone.Name = "radioButtonRestrictNone";
            this.radioButtonRestrictNone.TabIndex = 0;
            this.radioButtonRestrictNone.Text = "Allow access from all hosts";
            this.radioButtonRestrictNone.UseVisualStyleBackColor = true;
            this.radioButtonRestrictNone.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonRestrictExcept
            // 
            this.radioButtonRestrictExcept.AutoSize = true;
            this.radioButtonRestrictExcept.Location = new System.Drawing.Point(10, 43);
            this.radioButtonRestrictExcept.Name = "radioButtonRestrictExcept";
            this.radioButtonRestrictExcept.TabIndex = 1;
            this.radioButtonRestrictExcept.Text = "Deny access from the hosts listed below";
            this.radioButtonRestrictExcept.UseVisualStyleBackColor = true;
            this.radioButtonRestrictExcept.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonRestrictOnly
            // 
            this.radioButtonRestrictOnly.AutoSize = true;
            this.radioButtonRestrictOnly.Location = new System.Drawing.Point(10, 66);
            this.radioButtonRestrictOnly.Name = "radioButtonRestrictOnly";
            this.radioButtonRestrictOnly.TabIndex = 2;
            this.radioButtonRestrictOnly.Text = "Allow access only from the hosts listed below";
            this.radioButtonRestrictOnly.UseVisualStyleBackColor = true;
            this.radioButtonRestrictOnly.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // labelAddress
            // 
            this.labelAddress.AutoSize = true;
            this.labelAddress.Location = new System.Drawing.Point(3, 102);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.TabIndex = 1;
            this.labelAddress.Text = "Host IP Address:";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAddress.Location = new System.Drawing.Point(3, 118);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new System.Drawing.Size(281, 20);
            this.textBoxAddress.TabIndex = 2;
            this.textBoxAddress.TextChanged += new System.EventHandler(this.textBoxAddress_TextChanged);
            this.textBoxAddress.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxAddress_KeyDown);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdd.Enabled = false;
            this.buttonAdd.Location = new System.Drawing.Point(290, 114);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(90, 27);
            this.buttonAdd.TabIndex = 3;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // listBoxAddresses
            // 
            this.listBoxAddresses.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxAddresses.FormattingEnabled = true;
            this.listBoxAddresses.IntegralHeight = false;
            this.listBoxAddresses.Location = new System.Drawing.Point(3, 147);
            this.listBoxAddresses.Name = "listBoxAddresses";
            this.listBoxAddresses.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxAddresses.Size = new System.Drawing.Size(377, 147);
            this.listBoxAddresses.TabIndex = 4;
            this.listBoxAddresses.SelectedIndexChanged += new System.EventHandler(this.listBoxAddresses_SelectedIndexChanged);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRemove.Enabled = false;
            this.buttonRemove.Location = new System.Drawing.Point(290, 300);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(90, 27);
            this.buttonRemove.TabIndex = 5;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // labelMaxFailedLogins
            // 
            this.labelMaxFailedLogins.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMaxFailedLogins.AutoSize = true;
            this.labelMaxFailedLogins.Location = new System.Drawing.Point(3, 337);
            this.labelMaxFailedLogins.Name = "labelMaxFailedLogins";
            this.labelMaxFailedLogins.TabIndex = 6;
            this.labelMaxFailedLogins.Text = "Maximum failed logins (0 = no limit):";
            // 
            // numericUpDownMaxFailedLogins
            // 
            this.numericUpDownMaxFailedLogins.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownMaxFailedLogins.Location = new System.Drawing.Point(290, 335);
            this.numericUpDownMaxFailedLogins.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.numericUpDownMaxFailedLogins.Name = "numericUpDownMaxFailedLogins";
            this.numericUpDownMaxFailedLogins.Size = new System.Drawing.Size(90, 20);
            this.numericUpDownMaxFailedLogins.TabIndex = 7;
            this.numericUpDownMaxFailedLogins.ValueChanged += new System.EventHandler(this.numericUpDownMaxFailedLogins_ValueChanged);
            // 
            // IPRestrict
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "IPRestrict";
            this.Size = new System.Drawing.Size(383, 358);
            this.Controls.Add(this.groupBoxBehavior);
            this.Controls.Add(this.labelAddress);
            this.Controls.Add(this.textBoxAddress);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.listBoxAddresses);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.labelMaxFailedLogins);
            this.Controls.Add(this.numericUpDownMaxFailedLogins);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxFailedLogins)).EndInit();
            this.groupBoxBehavior.ResumeLayout(false);
            this.groupBoxBehavior.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxBehavior;
        private System.Windows.Forms.RadioButton radioButtonRestrictNone;
        private System.Windows.Forms.RadioButton radioButtonRestrictExcept;
        private System.Windows.Forms.RadioButton radioButtonRestrictOnly;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.TextBox textBoxAddress;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.ListBox listBoxAddresses;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Label labelMaxFailedLogins;
        private System.Windows.Forms.NumericUpDown numericUpDownMaxFailedLogins;
    }
}
