/*
 * Shows a trace window for a service, driven by pipe-delimited status lines. PrintLine can be
 * called from any thread: it re-invokes itself on the UI thread, sets two status labels, and
 * appends a detail line to the text box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;

namespace FenvaRen
{
    public class LogView : Form
    {
        // Ensures thread safety
        delegate void AppendTextDelegate(string line);

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox richTextBoxOutput;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelStatus;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelScript;

        public LogView(String ServiceName)
        {
            InitializeComponent();
            this.Text = ServiceName + " Trace Window";
        }

        public bool PrintLine(string line)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // Re-enters on the UI thread and passes its true or false back to the caller.
                    return (bool)this.Invoke(new Func<string, bool>(this.PrintLine), new object[] { line });
                }
                // E.g. "Running|job.s|Copy| done |x" sets status "Running" and script "job.s", and
                // appends "Copy - done - x\n". With only two or three fields nothing is appended,
                // and fields past the fifth are ignored.
                string[] split = line.Split(new Char[] { '|' });
                toolStripStatusLabelStatus.Text = split[0];
                if (split.Length > 1)
                {
                    toolStripStatusLabelScript.Text = split[1];
                    if (split.Length > 3)
                    {
                        string outLine = split[2];
                        string detail = split[3].Trim();
                        // An empty or whitespace-only detail is left out, with no separator added.
                        if (detail.Length > 0) outLine += " - " + detail;
                        if (split.Length > 4) outLine += " - " + split[4];
                        if (!outLine.EndsWith("\n")) outLine += "\n";
                        richTextBoxOutput.Invoke(new AppendTextDelegate(this.richTextBoxOutput.AppendText), new object[] 
                        {
                            outLine
                        });
                    }
                }
                return true;
            }
            catch (InvalidOperationException)
            {
                // Returns false when Invoke throws InvalidOperationException, as it does when the
                // window handle is not yet created or already destroyed.
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.richTextBoxOutput = new System.Windows.Forms.RichTextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelScript = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // richTextBoxOutput
            // 
            this.richTextBoxOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxOutput.Location = new System.Drawing.Point(0, 0);
            this.richTextBoxOutput.Name = "richTextBoxOutput";
            this.richTextBoxOutput.Size = new System.Drawing.Size(472, 331);
            this.richTextBoxOutput.TabIndex = 2;
            this.richTextBoxOutput.Text = "";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelStatus,
            this.toolStripStatusLabelScript});
            this.statusStrip1.Location = new System.Drawing.Point(0, 334);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(472, 22);
            this.statusStrip1.TabIndex = 3;
            // 
            // toolStripStatusLabelStatus
            // 
            this.toolStripStatusLabelStatus.Name = "toolStripStatusLabelStatus";
            this.toolStripStatusLabelStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabelScript
            // 
            this.toolStripStatusLabelScript.Name = "toolStripStatusLabelScript";
            this.toolStripStatusLabelScript.Size = new System.Drawing.Size(0, 17);
            // 
            // LogView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 356);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.richTextBoxOutput);
            this.Name = "LogView";
            this.Text = "Form1";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
