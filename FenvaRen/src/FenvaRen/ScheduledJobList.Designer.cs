using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaRen
{
    partial class ScheduledJobList
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel Schedule_panel;
        private System.Windows.Forms.Button History_button;
        private System.Windows.Forms.Button Run_button;
        private System.Windows.Forms.Button Delete_button;
        private System.Windows.Forms.Button Edit_button;
        private System.Windows.Forms.Button Add_button;
        private System.Windows.Forms.DataGridView dataGridJobs;
        private System.Windows.Forms.Label Unavailable_label;
        private System.Windows.Forms.Button view_button;
        private System.Windows.Forms.DataGridViewTextBoxColumn JobName;
        private System.Windows.Forms.DataGridViewTextBoxColumn JobNext;
        public HelpProvider RoboHelp;
        private BackgroundWorker backgroundWorker1;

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
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.Schedule_panel = new System.Windows.Forms.Panel();
            this.view_button = new System.Windows.Forms.Button();
            this.History_button = new System.Windows.Forms.Button();
            this.Run_button = new System.Windows.Forms.Button();
            this.Delete_button = new System.Windows.Forms.Button();
            this.Edit_button = new System.Windows.Forms.Button();
            this.Add_button = new System.Windows.Forms.Button();
            this.dataGridJobs = new System.Windows.Forms.DataGridView();
            this.Unavailable_label = new System.Windows.Forms.Label();
            this.JobName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.JobNext = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Schedule_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridJobs)).BeginInit();
            this.SuspendLayout();
            // 
            // Schedule_panel
            // 
            this.Schedule_panel.Controls.Add(this.view_button);
            this.Schedule_panel.Controls.Add(this.History_button);
            this.Schedule_panel.Controls.Add(this.Run_button);
            this.Schedule_panel.Controls.Add(this.Delete_button);
            this.Schedule_panel.Controls.Add(this.Edit_button);
            this.Schedule_panel.Controls.Add(this.Add_button);
            this.Schedule_panel.Controls.Add(this.dataGridJobs);
            this.Schedule_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Schedule_panel.Location = new System.Drawing.Point(0, 0);
            this.Schedule_panel.Margin = new System.Windows.Forms.Padding(6);
            this.Schedule_panel.Name = "Schedule_panel";
            this.Schedule_panel.Size = new System.Drawing.Size(696, 775);
            this.Schedule_panel.TabIndex = 6;
            // 
            // view_button
            // 
            this.view_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.view_button.Location = new System.Drawing.Point(594, 710);
            this.view_button.Margin = new System.Windows.Forms.Padding(6);
            this.view_button.Name = "view_button";
            this.view_button.Size = new System.Drawing.Size(96, 56);
            this.view_button.TabIndex = 12;
            this.view_button.Text = "View";
            this.view_button.UseVisualStyleBackColor = true;
            this.view_button.Click += new System.EventHandler(this.view_button_Click);
            // 
            // History_button
            // 
            this.History_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.History_button.Enabled = false;
            this.History_button.Location = new System.Drawing.Point(378, 710);
            this.History_button.Margin = new System.Windows.Forms.Padding(6);
            this.History_button.Name = "History_button";
            this.History_button.Size = new System.Drawing.Size(96, 56);
            this.History_button.TabIndex = 10;
            this.History_button.Text = "History";
            this.History_button.Click += new System.EventHandler(this.History_button_Click);
            // 
            // Run_button
            // 
            this.Run_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Run_button.Enabled = false;
            this.Run_button.Location = new System.Drawing.Point(222, 710);
            this.Run_button.Margin = new System.Windows.Forms.Padding(6);
            this.Run_button.Name = "Run_button";
            this.Run_button.Size = new System.Drawing.Size(96, 56);
            this.Run_button.TabIndex = 9;
            this.Run_button.Text = "Run";
            this.Run_button.Click += new System.EventHandler(this.Run_button_Click);
            // 
            // Delete_button
            // 
            this.Delete_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Delete_button.Enabled = false;
            this.Delete_button.Location = new System.Drawing.Point(486, 710);
            this.Delete_button.Margin = new System.Windows.Forms.Padding(6);
            this.Delete_button.Name = "Delete_button";
            this.Delete_button.Size = new System.Drawing.Size(96, 56);
            this.Delete_button.TabIndex = 11;
            this.Delete_button.Text = "Delete";
            this.Delete_button.Click += new System.EventHandler(this.Delete_button_Click);
            // 
            // Edit_button
            // 
            this.Edit_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Edit_button.Enabled = false;
            this.Edit_button.Location = new System.Drawing.Point(114, 710);
            this.Edit_button.Margin = new System.Windows.Forms.Padding(6);
            this.Edit_button.Name = "Edit_button";
            this.Edit_button.Size = new System.Drawing.Size(96, 56);
            this.Edit_button.TabIndex = 8;
            this.Edit_button.Text = "Edit";
            this.Edit_button.Click += new System.EventHandler(this.Edit_button_Click);
            // 
            // Add_button
            // 
            this.Add_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Add_button.Location = new System.Drawing.Point(6, 710);
            this.Add_button.Margin = new System.Windows.Forms.Padding(6);
            this.Add_button.Name = "Add_button";
            this.Add_button.Size = new System.Drawing.Size(96, 56);
            this.Add_button.TabIndex = 7;
            this.Add_button.Text = "Add";
            this.Add_button.Click += new System.EventHandler(this.Add_button_Click);
            // 
            // dataGridJobs
            // 
            this.dataGridJobs.AllowUserToAddRows = false;
            this.dataGridJobs.AllowUserToDeleteRows = false;
            this.dataGridJobs.AllowUserToResizeRows = false;
            this.dataGridJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridJobs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridJobs.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridJobs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridJobs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.JobName,
            this.JobNext});
            this.dataGridJobs.Location = new System.Drawing.Point(6, 6);
            this.dataGridJobs.Margin = new System.Windows.Forms.Padding(6);
            this.dataGridJobs.MultiSelect = false;
            this.dataGridJobs.Name = "dataGridJobs";
            this.dataGridJobs.ReadOnly = true;
            this.dataGridJobs.RowHeadersVisible = false;
            this.dataGridJobs.RowTemplate.Height = 24;
            this.dataGridJobs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridJobs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridJobs.ShowCellErrors = false;
            this.dataGridJobs.ShowRowErrors = false;
            this.dataGridJobs.Size = new System.Drawing.Size(684, 692);
            this.dataGridJobs.TabIndex = 6;
            this.dataGridJobs.SelectionChanged += new System.EventHandler(this.dataGridJobs_SelectionChanged);
            this.dataGridJobs.DoubleClick += new System.EventHandler(this.dataGridJobs_DoubleClick);
            // 
            // Unavailable_label
            // 
            this.Unavailable_label.Enabled = false;
            this.Unavailable_label.Location = new System.Drawing.Point(24, 177);
            this.Unavailable_label.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.Unavailable_label.Name = "Unavailable_label";
            this.Unavailable_label.Size = new System.Drawing.Size(666, 331);
            this.Unavailable_label.TabIndex = 7;
            this.Unavailable_label.Text = "This menu is only available to administrators when the scheduling service is runn" +
                "ing."
                ;
            // 
            // JobName
            // 
            this.JobName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.JobName.FillWeight = 80F;
            this.JobName.HeaderText = "Name";
            this.JobName.Name = "JobName";
            this.JobName.ReadOnly = true;
            this.JobName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.JobName.ToolTipText = "Job Name";
            // 
            // JobNext
            // 
            this.JobNext.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.JobNext.FillWeight = 318.3234F;
            this.JobNext.HeaderText = "Schedule";
            this.JobNext.Name = "JobNext";
            this.JobNext.ReadOnly = true;
            this.JobNext.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.JobNext.ToolTipText = "Next Planned Run Time";
            // 
            // ScheduledJobList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.Schedule_panel);
            this.Controls.Add(this.Unavailable_label);
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "ScheduledJobList";
            this.Size = new System.Drawing.Size(696, 775);
            this.Schedule_panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridJobs)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
