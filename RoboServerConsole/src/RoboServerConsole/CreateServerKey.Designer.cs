namespace RoboServerConsole
{
    partial class CreateServerKey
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
            this.labelDesc = new System.Windows.Forms.Label();
            this.radioButton1024Bits = new System.Windows.Forms.RadioButton();
            this.radioButton2048Bits = new System.Windows.Forms.RadioButton();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonKeyFile = new System.Windows.Forms.Button();
            this.textBoxKeyFileName = new System.Windows.Forms.TextBox();
            this.labelKeyFileName = new System.Windows.Forms.Label();
            this.openFileDialogKeyFileName = new System.Windows.Forms.OpenFileDialog();
            this.radioButton4096bits = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // labelDesc
            // 
            this.labelDesc.AutoSize = true;
            this.labelDesc.Location = new System.Drawing.Point(12, 61);
            this.labelDesc.Name = "labelDesc";
            this.labelDesc.Size = new System.Drawing.Size(51, 13);
            this.labelDesc.TabIndex = 0;
            this.labelDesc.Text = "Key Size:";
            // 
            // radioButton1024Bits
            // 
            this.radioButton1024Bits.AutoSize = true;
            this.radioButton1024Bits.Location = new System.Drawing.Point(67, 58);
            this.radioButton1024Bits.Name = "radioButton1024Bits";
            this.radioButton1024Bits.Size = new System.Drawing.Size(49, 17);
            this.radioButton1024Bits.TabIndex = 2;
            this.radioButton1024Bits.TabStop = true;
            this.radioButton1024Bits.Text = "1024";
            this.radioButton1024Bits.UseVisualStyleBackColor = true;
            // 
            // radioButton2048Bits
            // 
            this.radioButton2048Bits.AutoSize = true;
            this.radioButton2048Bits.Location = new System.Drawing.Point(119, 58);
            this.radioButton2048Bits.Name = "radioButton2048Bits";
            this.radioButton2048Bits.Size = new System.Drawing.Size(49, 17);
            this.radioButton2048Bits.TabIndex = 3;
            this.radioButton2048Bits.TabStop = true;
            this.radioButton2048Bits.Text = "2048";
            this.radioButton2048Bits.UseVisualStyleBackColor = true;
            // 
            // buttonCreate
            // 
            this.buttonCreate.Location = new System.Drawing.Point(50, 99);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(90, 27);
            this.buttonCreate.TabIndex = 4;
            this.buttonCreate.Text = "Create";
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(184, 99);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonKeyFile
            // 
            this.buttonKeyFile.Image = global::RoboServerConsole.Properties.Resources.openfolderHS;
            this.buttonKeyFile.Location = new System.Drawing.Point(293, 21);
            this.buttonKeyFile.Name = "buttonKeyFile";
            this.buttonKeyFile.Size = new System.Drawing.Size(26, 26);
            this.buttonKeyFile.TabIndex = 75;
            this.buttonKeyFile.UseVisualStyleBackColor = true;
            this.buttonKeyFile.Click += new System.EventHandler(this.buttonKeyFile_Click);
            // 
            // textBoxKeyFileName
            // 
            this.textBoxKeyFileName.Location = new System.Drawing.Point(15, 25);
            this.textBoxKeyFileName.Name = "textBoxKeyFileName";
            this.textBoxKeyFileName.Size = new System.Drawing.Size(272, 20);
            this.textBoxKeyFileName.TabIndex = 74;
            // 
            // labelKeyFileName
            // 
            this.labelKeyFileName.AutoSize = true;
            this.labelKeyFileName.Location = new System.Drawing.Point(12, 9);
            this.labelKeyFileName.Name = "labelKeyFileName";
            this.labelKeyFileName.Size = new System.Drawing.Size(78, 13);
            this.labelKeyFileName.TabIndex = 73;
            this.labelKeyFileName.Text = "Key File Name:";
            // 
            // openFileDialogKeyFileName
            // 
            this.openFileDialogKeyFileName.CheckFileExists = false;
            // 
            // radioButton4096bits
            // 
            this.radioButton4096bits.AutoSize = true;
            this.radioButton4096bits.Location = new System.Drawing.Point(171, 58);
            this.radioButton4096bits.Name = "radioButton4096bits";
            this.radioButton4096bits.Size = new System.Drawing.Size(49, 17);
            this.radioButton4096bits.TabIndex = 77;
            this.radioButton4096bits.TabStop = true;
            this.radioButton4096bits.Text = "4096";
            this.radioButton4096bits.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(15, 78);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(302, 15);
            this.progressBar1.TabIndex = 78;
            this.progressBar1.Visible = false;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // CreateServerKey
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(329, 137);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.radioButton4096bits);
            this.Controls.Add(this.buttonKeyFile);
            this.Controls.Add(this.textBoxKeyFileName);
            this.Controls.Add(this.labelKeyFileName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.radioButton2048Bits);
            this.Controls.Add(this.radioButton1024Bits);
            this.Controls.Add(this.labelDesc);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateServerKey";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateServerKey_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDesc;
        private System.Windows.Forms.RadioButton radioButton1024Bits;
        private System.Windows.Forms.RadioButton radioButton2048Bits;
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonKeyFile;
        private System.Windows.Forms.TextBox textBoxKeyFileName;
        private System.Windows.Forms.Label labelKeyFileName;
        private System.Windows.Forms.OpenFileDialog openFileDialogKeyFileName;
        private System.Windows.Forms.RadioButton radioButton4096bits;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
    }
}
