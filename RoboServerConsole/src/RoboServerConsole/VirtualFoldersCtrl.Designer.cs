namespace RoboServerConsole
{
    partial class VirtualFoldersCtrl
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
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.dataGridViewVirtualFolders = new System.Windows.Forms.DataGridView();
            this.ColumnVirtualPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnFolderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnPhysicalPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnPermissions = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVirtualFolders)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonEdit
            // 
            this.buttonEdit.Enabled = false;
            this.buttonEdit.Location = new System.Drawing.Point(99, 4);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(90, 27);
            this.buttonEdit.TabIndex = 82;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonNew
            // 
            this.buttonNew.Location = new System.Drawing.Point(3, 4);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(90, 27);
            this.buttonNew.TabIndex = 79;
            this.buttonNew.Text = "New";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRemove.Enabled = false;
            this.buttonRemove.Location = new System.Drawing.Point(269, 2);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(90, 27);
            this.buttonRemove.TabIndex = 81;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // dataGridViewVirtualFolders
            // 
            this.dataGridViewVirtualFolders.AllowUserToAddRows = false;
            this.dataGridViewVirtualFolders.AllowUserToDeleteRows = false;
            this.dataGridViewVirtualFolders.AllowUserToResizeRows = false;
            this.dataGridViewVirtualFolders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewVirtualFolders.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewVirtualFolders.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewVirtualFolders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewVirtualFolders.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnVirtualPath,
            this.ColumnFolderName,
            this.ColumnPhysicalPath,
            this.ColumnPermissions});
            this.dataGridViewVirtualFolders.Location = new System.Drawing.Point(3, 35);
            this.dataGridViewVirtualFolders.MultiSelect = false;
            this.dataGridViewVirtualFolders.Name = "dataGridViewVirtualFolders";
            this.dataGridViewVirtualFolders.ReadOnly = true;
            this.dataGridViewVirtualFolders.RowHeadersVisible = false;
            this.dataGridViewVirtualFolders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridViewVirtualFolders.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewVirtualFolders.ShowCellErrors = false;
            this.dataGridViewVirtualFolders.ShowRowErrors = false;
            this.dataGridViewVirtualFolders.Size = new System.Drawing.Size(356, 236);
            this.dataGridViewVirtualFolders.TabIndex = 80;
            this.dataGridViewVirtualFolders.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewVirtualFolders_CellClick);
            // 
            // ColumnVirtualPath
            // 
            this.ColumnVirtualPath.DataPropertyName = "Relative";
            this.ColumnVirtualPath.HeaderText = "Virtual Path";
            this.ColumnVirtualPath.Name = "ColumnVirtualPath";
            this.ColumnVirtualPath.ReadOnly = true;
            this.ColumnVirtualPath.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnFolderName
            // 
            this.ColumnFolderName.DataPropertyName = "Name";
            this.ColumnFolderName.HeaderText = "Folder Name";
            this.ColumnFolderName.Name = "ColumnFolderName";
            this.ColumnFolderName.ReadOnly = true;
            this.ColumnFolderName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnPhysicalPath
            // 
            this.ColumnPhysicalPath.DataPropertyName = "Resolved";
            this.ColumnPhysicalPath.HeaderText = "Physical Path";
            this.ColumnPhysicalPath.Name = "ColumnPhysicalPath";
            this.ColumnPhysicalPath.ReadOnly = true;
            this.ColumnPhysicalPath.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnPermissions
            // 
            this.ColumnPermissions.DataPropertyName = "Permissions";
            this.ColumnPermissions.HeaderText = "Permissions";
            this.ColumnPermissions.Name = "ColumnPermissions";
            this.ColumnPermissions.ReadOnly = true;
            this.ColumnPermissions.Visible = false;
            // 
            // VirtualFoldersCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.dataGridViewVirtualFolders);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "VirtualFoldersCtrl";
            this.Size = new System.Drawing.Size(362, 274);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVirtualFolders)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.DataGridView dataGridViewVirtualFolders;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnVirtualPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnFolderName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPhysicalPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPermissions;
    }
}
