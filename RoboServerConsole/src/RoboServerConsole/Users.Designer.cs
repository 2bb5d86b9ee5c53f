namespace RoboServerConsole
{
	partial class Users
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
			this.tabControlUsers = new System.Windows.Forms.TabControl();
			this.tabPageUserAdministration = new System.Windows.Forms.TabPage();
			this.groupBoxUsers = new System.Windows.Forms.GroupBox();
			this.dataGridViewUsers = new System.Windows.Forms.DataGridView();
			this.ColumnUserName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnFTP = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.ColumnSFTP = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonNew = new System.Windows.Forms.Button();
			this.labelUserAdministration = new System.Windows.Forms.Label();
			this.tabControlUsers.SuspendLayout();
			this.tabPageUserAdministration.SuspendLayout();
			this.groupBoxUsers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUsers)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControlUsers
			// 
			this.tabControlUsers.Controls.Add(this.tabPageUserAdministration);
			this.tabControlUsers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlUsers.Location = new System.Drawing.Point(0, 0);
			this.tabControlUsers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabControlUsers.Name = "tabControlUsers";
			this.tabControlUsers.SelectedIndex = 0;
			this.tabControlUsers.Size = new System.Drawing.Size(615, 677);
			this.tabControlUsers.TabIndex = 31;
			this.tabControlUsers.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tabControlUsers_PreviewKeyDown);
			// 
			// tabPageUserAdministration
			// 
			this.tabPageUserAdministration.Controls.Add(this.groupBoxUsers);
			this.tabPageUserAdministration.Controls.Add(this.buttonRemove);
			this.tabPageUserAdministration.Controls.Add(this.buttonEdit);
			this.tabPageUserAdministration.Controls.Add(this.buttonNew);
			this.tabPageUserAdministration.Controls.Add(this.labelUserAdministration);
			this.tabPageUserAdministration.Location = new System.Drawing.Point(4, 29);
			this.tabPageUserAdministration.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabPageUserAdministration.Name = "tabPageUserAdministration";
			this.tabPageUserAdministration.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabPageUserAdministration.Size = new System.Drawing.Size(607, 644);
			this.tabPageUserAdministration.TabIndex = 0;
			this.tabPageUserAdministration.Text = "User Administration";
			this.tabPageUserAdministration.UseVisualStyleBackColor = true;
			// 
			// groupBoxUsers
			// 
			this.groupBoxUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxUsers.Controls.Add(this.dataGridViewUsers);
			this.groupBoxUsers.Location = new System.Drawing.Point(26, 55);
			this.groupBoxUsers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.groupBoxUsers.Name = "groupBoxUsers";
			this.groupBoxUsers.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.groupBoxUsers.Size = new System.Drawing.Size(548, 497);
			this.groupBoxUsers.TabIndex = 35;
			this.groupBoxUsers.TabStop = false;
			this.groupBoxUsers.Text = "Users";
			// 
			// dataGridViewUsers
			// 
			this.dataGridViewUsers.AllowUserToAddRows = false;
			this.dataGridViewUsers.AllowUserToDeleteRows = false;
			this.dataGridViewUsers.AllowUserToResizeRows = false;
			this.dataGridViewUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridViewUsers.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridViewUsers.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewUsers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnUserName,
            this.ColumnFTP,
            this.ColumnSFTP});
			this.dataGridViewUsers.Location = new System.Drawing.Point(4, 43);
			this.dataGridViewUsers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.dataGridViewUsers.MultiSelect = false;
			this.dataGridViewUsers.Name = "dataGridViewUsers";
			this.dataGridViewUsers.ReadOnly = true;
			this.dataGridViewUsers.RowHeadersVisible = false;
			this.dataGridViewUsers.RowTemplate.Height = 28;
			this.dataGridViewUsers.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.dataGridViewUsers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewUsers.ShowCellErrors = false;
			this.dataGridViewUsers.ShowRowErrors = false;
			this.dataGridViewUsers.Size = new System.Drawing.Size(540, 447);
			this.dataGridViewUsers.TabIndex = 1;
			this.dataGridViewUsers.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewUsers_CellClick);
			this.dataGridViewUsers.DoubleClick += new System.EventHandler(this.buttonEdit_Click);
			// 
			// ColumnUserName
			// 
			this.ColumnUserName.FillWeight = 60F;
			this.ColumnUserName.HeaderText = "User or Group Name";
			this.ColumnUserName.Name = "ColumnUserName";
			this.ColumnUserName.ReadOnly = true;
			this.ColumnUserName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnFTP
			// 
			this.ColumnFTP.FillWeight = 20F;
			this.ColumnFTP.HeaderText = "FTP";
			this.ColumnFTP.Name = "ColumnFTP";
			this.ColumnFTP.ReadOnly = true;
			// 
			// ColumnSFTP
			// 
			this.ColumnSFTP.FillWeight = 20F;
			this.ColumnSFTP.HeaderText = "SFTP";
			this.ColumnSFTP.Name = "ColumnSFTP";
			this.ColumnSFTP.ReadOnly = true;
			// 
			// buttonRemove
			// 
			this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRemove.Location = new System.Drawing.Point(424, 562);
			this.buttonRemove.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(135, 42);
			this.buttonRemove.TabIndex = 33;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.UseVisualStyleBackColor = true;
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonEdit
			// 
			this.buttonEdit.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonEdit.Location = new System.Drawing.Point(228, 562);
			this.buttonEdit.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(135, 42);
			this.buttonEdit.TabIndex = 32;
			this.buttonEdit.Text = "Edit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonNew
			// 
			this.buttonNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonNew.Location = new System.Drawing.Point(34, 562);
			this.buttonNew.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(135, 42);
			this.buttonNew.TabIndex = 31;
			this.buttonNew.Text = "New";
			this.buttonNew.UseVisualStyleBackColor = true;
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// labelUserAdministration
			// 
			this.labelUserAdministration.AutoSize = true;
			this.labelUserAdministration.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.labelUserAdministration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelUserAdministration.Location = new System.Drawing.Point(4, 5);
			this.labelUserAdministration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelUserAdministration.MaximumSize = new System.Drawing.Size(597, 20);
			this.labelUserAdministration.MinimumSize = new System.Drawing.Size(590, 20);
			this.labelUserAdministration.Name = "labelUserAdministration";
			this.labelUserAdministration.Size = new System.Drawing.Size(590, 20);
			this.labelUserAdministration.TabIndex = 34;
			this.labelUserAdministration.Text = "User Administration";
			// 
			// Users
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControlUsers);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "Users";
			this.Size = new System.Drawing.Size(615, 677);
			this.Load += new System.EventHandler(this.Users_Load);
			this.tabControlUsers.ResumeLayout(false);
			this.tabPageUserAdministration.ResumeLayout(false);
			this.tabPageUserAdministration.PerformLayout();
			this.groupBoxUsers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUsers)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TabControl tabControlUsers;
		private System.Windows.Forms.TabPage tabPageUserAdministration;
		private System.Windows.Forms.GroupBox groupBoxUsers;
		private System.Windows.Forms.DataGridView dataGridViewUsers;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.Label labelUserAdministration;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnUserName;
		private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnFTP;
		private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnSFTP;
	}
}
