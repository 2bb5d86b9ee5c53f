/*
 * Shows a read-only key fingerprint and, when the text contains "Sub key:", shows the text after
 * that marker in a second box. The constructor grows the form and moves the OK button to fit
 * multi-line sub key text. Without sub keys, it hides that box and shrinks the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaRen
{
    public class KeyFingerprint : Form
    {
        private IContainer components;
        private Button buttonKeyFingerprintOK;
        private Label label1;
        private TextBox textBoxKeyFingerprint;
        private TextBox textBoxSubkey;
        private Label labelSubKey;

        public KeyFingerprint(string SelectedKeyFingerprint)
        {
            InitializeComponent();
            if (SelectedKeyFingerprint.Contains("Sub key:"))
            {
                // Substring(0, keyLength - 1) also drops the single character just before the
                // marker. A marker at position 0 leaves the fingerprint box empty.
                int keyLength = SelectedKeyFingerprint.IndexOf("Sub key:");
                if (keyLength > 0)
                    textBoxKeyFingerprint.Text = SelectedKeyFingerprint.Substring(0, keyLength - 1);
                string subKey = SelectedKeyFingerprint.Substring(keyLength).Replace("Sub key:", "");
                // Counts NewLine occurrences from the length lost by removing them. For example,
                // "\r\nA\r\nB" loses 4 characters, and 4 / 2 gives 2 lines, so the form, the box
                // and the button each shift by 30 pixels.
                int numberOfLines = (subKey.Length - subKey.Replace(System.Environment.NewLine, "").Length) / System.Environment.NewLine.Length;
                if (numberOfLines > 1)
                {
                    this.Height += (numberOfLines * 15);
                    this.textBoxSubkey.Height += (numberOfLines * 15);
                    this.buttonKeyFingerprintOK.Top += (numberOfLines * 15);
                }
                textBoxSubkey.Text = subKey;
                labelSubKey.Visible = true;
                textBoxSubkey.Visible = true;
            }
            else
            {
                textBoxKeyFingerprint.Text = SelectedKeyFingerprint;
                labelSubKey.Visible = false;
                textBoxSubkey.Visible = false;
                // Moves the button and the form's bottom up by twice the fingerprint box height,
                // which is 40 pixels at its initial height of 20, to close the gap left by the
                // hidden box.
                buttonKeyFingerprintOK.Top -= textBoxKeyFingerprint.Height * 2;
                this.Height -= (textBoxKeyFingerprint.Height * 2);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            buttonKeyFingerprintOK = new Button();
            label1 = new Label();
            textBoxKeyFingerprint = new TextBox();
            textBoxSubkey = new TextBox();
            labelSubKey = new Label();
            SuspendLayout();
            // 
            // buttonKeyFingerprintOK
            // 
            buttonKeyFingerprintOK.DialogResult = DialogResult.Cancel;
            buttonKeyFingerprintOK.Location = new Point(120, 102);
            buttonKeyFingerprintOK.Name = "buttonKeyFingerprintOK";
            buttonKeyFingerprintOK.Size = new Size(100, 27);
            buttonKeyFingerprintOK.TabIndex = 57;
            buttonKeyFingerprintOK.Text = "OK";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(9, 9);
            label1.Name = "label1";
            label1.Size = new Size(80, 13);
            label1.TabIndex = 58;
            label1.Text = "Key Fingerprint:";
            // 
            // textBoxKeyFingerprint
            // 
            textBoxKeyFingerprint.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            textBoxKeyFingerprint.Location = new Point(12, 25);
            textBoxKeyFingerprint.Multiline = true;
            textBoxKeyFingerprint.Name = "textBoxKeyFingerprint";
            textBoxKeyFingerprint.ReadOnly = true;
            textBoxKeyFingerprint.Size = new Size(336, 20);
            textBoxKeyFingerprint.TabIndex = 59;
            // 
            // textBoxSubkey
            // 
            textBoxSubkey.Font = new Font("Courier New", 8.25F);
            textBoxSubkey.Location = new Point(12, 70);
            textBoxSubkey.Multiline = true;
            textBoxSubkey.Name = "textBoxSubkey";
            textBoxSubkey.ReadOnly = true;
            textBoxSubkey.Size = new Size(336, 20);
            textBoxSubkey.TabIndex = 61;
            // 
            // labelSubKey
            // 
            labelSubKey.AutoSize = true;
            labelSubKey.Location = new Point(9, 54);
            labelSubKey.Name = "labelSubKey";
            labelSubKey.Size = new Size(60, 13);
            labelSubKey.TabIndex = 60;
            labelSubKey.Text = "Sub key(s):";
            // 
            // KeyFingerprint
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(360, 138);
            Controls.Add(textBoxSubkey);
            Controls.Add(labelSubKey);
            Controls.Add(textBoxKeyFingerprint);
            Controls.Add(label1);
            Controls.Add(buttonKeyFingerprintOK);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "KeyFingerprint";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Manage Keys";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
