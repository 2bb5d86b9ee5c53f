/*
 * Shows a read-only grid of past runs for one Quartz job, with one row per record that the
 * scheduler extensions return for that job key. The constructor stores the key and calls
 * ResetList, which rebuilds the grid from scratch. Any exception during that load is shown in a
 * message box, so construction still completes. Each row's Result text, tooltip and background
 * colour come from the run's end time and result code. The OK button, and a click on the form
 * itself, close the dialog with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quartz;
using FenvaRen.Schedule;

namespace FenvaRen
{
    public class ScheduleJobHistory : Form
    {
        public ScheduleJobHistory(JobKey myJobKey)
        {
            // InitializeComponent must run first because it creates dataGridJobHistory, which
            // ResetList writes into.
            InitializeComponent();

            try
            {
                // A null key skips loading, which leaves the grid empty and m_JobKey null.
                if (myJobKey != null)
                {
                    m_JobKey = myJobKey;
                    ResetList();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Job History", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        private void ResetList()
        {
            // Clearing first keeps a repeated call from appending duplicate rows.
            dataGridJobHistory.Rows.Clear();

            var Shed = RoboSchedulerProxyFactory.SchedulerExtensions;
            // When no scheduler extensions are available, the grid is left empty.
            if (Shed != null)
            {
                var RunHist = Shed.JobHistory(m_JobKey);
                foreach (var jr in RunHist)
                {
                   
                    // An end time of DateTime.MinValue marks a run with no recorded end, so it is
                    // shown as running now, with no colour or tooltip.
                    if (jr.ended == DateTime.MinValue)
                    {
                        dataGridJobHistory.Rows.Add(new object[] {jr.started.ToString(), "Running Now", ""});
                    }
                    else if (jr.result == 0)
                    {
                        var R = dataGridJobHistory.Rows.Add(new object[] {jr.started.ToString(), jr.ended.ToString(), "Succeeded"});
                        // Rows.Add returns the new row's index R, and the chained assignment gives
                        // all three cells the same tooltip.
                        dataGridJobHistory.Rows[R].Cells[0].ToolTipText = dataGridJobHistory.Rows[R].Cells[1].ToolTipText = dataGridJobHistory.Rows[R].Cells[2].ToolTipText = @"The script completed successfully";
                        dataGridJobHistory.Rows[R].Cells[0].Style.BackColor = dataGridJobHistory.Rows[R].Cells[1].Style.BackColor = dataGridJobHistory.Rows[R].Cells[2].Style.BackColor = Color.LightGreen;
                    }
                    else if (jr.result == 94)
                    {
                        var R = dataGridJobHistory.Rows.Add(new object[] {jr.started.ToString(), jr.ended.ToString(), "Shutdown"});
                        // The verbatim string spans a line break, so this tooltip shows on two
                        // lines.
                        dataGridJobHistory.Rows[R].Cells[0].ToolTipText = dataGridJobHistory.Rows[R].Cells[1].ToolTipText = dataGridJobHistory.Rows[R].Cells[2].ToolTipText = @"The scheduler service was stopped
during this run so it did not complete";
                        dataGridJobHistory.Rows[R].Cells[0].Style.BackColor = dataGridJobHistory.Rows[R].Cells[1].Style.BackColor = dataGridJobHistory.Rows[R].Cells[2].Style.BackColor = Color.LightYellow;
                    }
                    else if (jr.result == 41)
                    {
                        var R = dataGridJobHistory.Rows.Add(new object[] { jr.started.ToString(), jr.ended.ToString(), "Cancelled" });
                        dataGridJobHistory.Rows[R].Cells[0].ToolTipText = dataGridJobHistory.Rows[R].Cells[1].ToolTipText = dataGridJobHistory.Rows[R].Cells[2].ToolTipText = @"The run was cancelled by user intervention";
                        dataGridJobHistory.Rows[R].Cells[0].Style.BackColor = dataGridJobHistory.Rows[R].Cells[1].Style.BackColor = dataGridJobHistory.Rows[R].Cells[2].Style.BackColor = Color.LightYellow;
                    }
                    else
                    {
                        // Any other code is shown as its number: a result of 7 gives "7" on a pink
                        // row.
                        var R = dataGridJobHistory.Rows.Add(new object[] {jr.started.ToString(), jr.ended.ToString(), jr.result.ToString()});
                        dataGridJobHistory.Rows[R].Cells[0].ToolTipText = dataGridJobHistory.Rows[R].Cells[1].ToolTipText = dataGridJobHistory.Rows[R].Cells[2].ToolTipText = @"The run returned an error code";
                        dataGridJobHistory.Rows[R].Cells[0].Style.BackColor = dataGridJobHistory.Rows[R].Cells[1].Style.BackColor = dataGridJobHistory.Rows[R].Cells[2].Style.BackColor = Color.LightPink;
                    }
                }
            }
        }

        /// <summary>
        /// This handler is also wired to the form's own Click event, so clicking the form
        /// background closes the dialog too.
        /// </summary>
        private void OK_button_Click(object sender, EventArgs e)
        {
            // Close the form, which closes the dialog.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only when called through Dispose() rather than a
            // finalizer, and only if one was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridJobHistory = new System.Windows.Forms.DataGridView();
            this.Started = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Ended = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Result = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OK_button = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridJobHistory)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridJobHistory
            // 
            this.dataGridJobHistory.AllowUserToAddRows = false;
            this.dataGridJobHistory.AllowUserToDeleteRows = false;
            this.dataGridJobHistory.AllowUserToResizeColumns = false;
            this.dataGridJobHistory.AllowUserToResizeRows = false;
            this.dataGridJobHistory.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridJobHistory.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridJobHistory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridJobHistory.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Started,
            this.Ended,
            this.Result});
            this.dataGridJobHistory.Location = new System.Drawing.Point(12, 12);
            this.dataGridJobHistory.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dataGridJobHistory.MultiSelect = false;
            this.dataGridJobHistory.Name = "dataGridJobHistory";
            this.dataGridJobHistory.ReadOnly = true;
            this.dataGridJobHistory.RowHeadersVisible = false;
            this.dataGridJobHistory.RowTemplate.Height = 24;
            this.dataGridJobHistory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridJobHistory.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridJobHistory.ShowCellErrors = false;
            this.dataGridJobHistory.ShowRowErrors = false;
            this.dataGridJobHistory.Size = new System.Drawing.Size(516, 359);
            this.dataGridJobHistory.TabIndex = 63;
            this.dataGridJobHistory.TabStop = false;
            // 
            // Started
            // 
            this.Started.FillWeight = 40F;
            this.Started.HeaderText = "Started";
            this.Started.Name = "Started";
            this.Started.ReadOnly = true;
            // 
            // Ended
            // 
            this.Ended.FillWeight = 40F;
            this.Ended.HeaderText = "Ended";
            this.Ended.Name = "Ended";
            this.Ended.ReadOnly = true;
            // 
            // Result
            // 
            this.Result.FillWeight = 20F;
            this.Result.HeaderText = "Result";
            this.Result.Name = "Result";
            this.Result.ReadOnly = true;
            // 
            // OK_button
            // 
            this.OK_button.Location = new System.Drawing.Point(219, 377);
            this.OK_button.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(120, 31);
            this.OK_button.TabIndex = 0;
            this.OK_button.Text = "OK";
            this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
            // 
            // ScheduleJobHistory
            // 
            this.AcceptButton = this.OK_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(540, 415);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.dataGridJobHistory);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScheduleJobHistory";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Job History";
            this.Click += new System.EventHandler(this.OK_button_Click);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridJobHistory)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dataGridJobHistory;
        private System.Windows.Forms.Button OK_button;
        private System.Windows.Forms.DataGridViewTextBoxColumn Started;
        private System.Windows.Forms.DataGridViewTextBoxColumn Ended;
        private System.Windows.Forms.DataGridViewTextBoxColumn Result;
        /// <summary>
        /// This is set only when the constructor receives a non-null key, and ResetList passes it
        /// to JobHistory.
        /// </summary>
        private JobKey m_JobKey;
    }
}
