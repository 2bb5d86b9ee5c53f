namespace FenvaRen
{
    partial class ConfigureSSHTab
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dataGridViewKeys = new System.Windows.Forms.DataGridView();
            this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnPublicKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonProperties = new System.Windows.Forms.Button();
            this.buttonCopyPublicKey = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKeys)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.dataGridViewKeys);
            this.groupBox1.Controls.Add(this.buttonImport);
            this.groupBox1.Controls.Add(this.buttonProperties);
            this.groupBox1.Controls.Add(this.buttonCopyPublicKey);
            this.groupBox1.Controls.Add(this.buttonDelete);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(454, 354);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SSH Private Keys";
            // 
            // dataGridViewKeys
            // 
            this.dataGridViewKeys.AllowUserToAddRows = false;
            this.dataGridViewKeys.AllowUserToDeleteRows = false;
            this.dataGridViewKeys.AllowUserToResizeRows = false;
            this.dataGridViewKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewKeys.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewKeys.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnName,
            this.columnPublicKey});
            this.dataGridViewKeys.Location = new System.Drawing.Point(6, 19);
            this.dataGridViewKeys.MultiSelect = false;
            this.dataGridViewKeys.Name = "dataGridViewKeys";
            this.dataGridViewKeys.ReadOnly = true;
            this.dataGridViewKeys.RowHeadersVisible = false;
            this.dataGridViewKeys.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewKeys.Size = new System.Drawing.Size(442, 290);
            this.dataGridViewKeys.TabIndex = 0;
            this.dataGridViewKeys.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewKeys_CellDoubleClick);
            this.dataGridViewKeys.SelectionChanged += new System.EventHandler(this.dataGridViewKeys_SelectionChanged);
            // 
            // columnName
            // 
            this.columnName.HeaderText = "Key";
            this.columnName.Name = "columnName";
            this.columnName.ReadOnly = true;
            this.columnName.Width = 140;
            // 
            // columnPublicKey
            // 
            this.columnPublicKey.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnPublicKey.HeaderText = "Public Key";
            this.columnPublicKey.Name = "columnPublicKey";
            this.columnPublicKey.ReadOnly = true;
            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonImport.Location = new System.Drawing.Point(6, 318);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(100, 25);
            this.buttonImport.TabIndex = 1;
            this.buttonImport.Text = "Import Key...";
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // buttonProperties
            // 
            this.buttonProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonProperties.Location = new System.Drawing.Point(112, 318);
            this.buttonProperties.Name = "buttonProperties";
            this.buttonProperties.Size = new System.Drawing.Size(100, 25);
            this.buttonProperties.TabIndex = 2;
            this.buttonProperties.Text = "Properties...";
            this.buttonProperties.Click += new System.EventHandler(this.buttonProperties_Click);
            // 
            // buttonCopyPublicKey
            // 
            this.buttonCopyPublicKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCopyPublicKey.Location = new System.Drawing.Point(218, 318);
            this.buttonCopyPublicKey.Name = "buttonCopyPublicKey";
            this.buttonCopyPublicKey.Size = new System.Drawing.Size(118, 25);
            this.buttonCopyPublicKey.TabIndex = 3;
            this.buttonCopyPublicKey.Text = "Copy Public Key";
            this.buttonCopyPublicKey.Click += new System.EventHandler(this.buttonCopyPublicKey_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.Location = new System.Drawing.Point(342, 318);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(100, 25);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // ConfigureSSHTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ConfigureSSHTab";
            this.Size = new System.Drawing.Size(460, 360);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewKeys)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView dataGridViewKeys;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnPublicKey;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonProperties;
        private System.Windows.Forms.Button buttonCopyPublicKey;
        private System.Windows.Forms.Button buttonDelete;
    }
}
