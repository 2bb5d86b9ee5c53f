namespace FenvaRen
{
  partial class ImportPGPKey
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox ImportFileName_textBox;
    private System.Windows.Forms.Button Cancel_button;
    private System.Windows.Forms.Button OK_button;
    private System.Windows.Forms.Button SSHKeyFile_button;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private System.Windows.Forms.ToolTip toolTip1;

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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportPGPKey));
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.ImportFileName_textBox = new System.Windows.Forms.TextBox();
      this.Cancel_button = new System.Windows.Forms.Button();
      this.OK_button = new System.Windows.Forms.Button();
      this.SSHKeyFile_button = new System.Windows.Forms.Button();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(35, 18);
      this.label1.MaximumSize = new System.Drawing.Size(390, 400);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(137, 13);
      this.label1.TabIndex = 0;
      this.label1.Text = "Choose a file to import from.";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(65, 55);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(89, 13);
      this.label2.TabIndex = 1;
      this.label2.Text = "Import File Name:";
      // 
      // ImportFileName_textBox
      // 
      this.ImportFileName_textBox.Location = new System.Drawing.Point(68, 71);
      this.ImportFileName_textBox.Name = "ImportFileName_textBox";
      this.ImportFileName_textBox.Size = new System.Drawing.Size(297, 20);
      this.ImportFileName_textBox.TabIndex = 2;
      this.toolTip1.SetToolTip(this.ImportFileName_textBox, "Type the full path of the PGP key file or use the browse button.");
      // 
      // Cancel_button
      // 
      this.Cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel_button.Location = new System.Drawing.Point(261, 117);
      this.Cancel_button.Name = "Cancel_button";
      this.Cancel_button.Size = new System.Drawing.Size(100, 27);
      this.Cancel_button.TabIndex = 65;
      this.Cancel_button.Text = "Cancel";
      this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
      // 
      // OK_button
      // 
      this.OK_button.Location = new System.Drawing.Point(87, 117);
      this.OK_button.Name = "OK_button";
      this.OK_button.Size = new System.Drawing.Size(100, 27);
      this.OK_button.TabIndex = 64;
      this.OK_button.Text = "OK";
      this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
      // 
      // SSHKeyFile_button
      // 
      this.SSHKeyFile_button.Image = ((System.Drawing.Image)(resources.GetObject("SSHKeyFile_button.Image")));
      this.SSHKeyFile_button.Location = new System.Drawing.Point(371, 68);
      this.SSHKeyFile_button.Name = "SSHKeyFile_button";
      this.SSHKeyFile_button.Size = new System.Drawing.Size(24, 24);
      this.SSHKeyFile_button.TabIndex = 68;
      this.toolTip1.SetToolTip(this.SSHKeyFile_button, "Browse for a PGP key file to import.");
      this.SSHKeyFile_button.Click += new System.EventHandler(this.SSHKeyFile_button_Click);
      // 
      // openFileDialog1
      // 
      this.openFileDialog1.Filter = "PGP key files (*.gpg; *.pgp; *.asc)|*.gpg; *.pgp; *.asc|Keyring Files (*.pkr; *." +
          "skr; *.pubkr)|*.pkr; *.skr; *.pubkr|All files (*.*)|*.*";
      this.openFileDialog1.Title = "Locate Key File";
      // 
      // ImportPGPKey
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.Cancel_button;
      this.ClientSize = new System.Drawing.Size(440, 167);
      this.Controls.Add(this.SSHKeyFile_button);
      this.Controls.Add(this.Cancel_button);
      this.Controls.Add(this.OK_button);
      this.Controls.Add(this.ImportFileName_textBox);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ImportPGPKey";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Text = "Import PGP Keys";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

  }
}
