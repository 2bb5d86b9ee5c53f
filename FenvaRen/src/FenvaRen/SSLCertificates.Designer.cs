namespace FenvaRen
{
    partial class SSLCertificates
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

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.dataGridViewCertificates = new System.Windows.Forms.DataGridView();
            this.columnCommonName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnExpiration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnDefault = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.label3 = new System.Windows.Forms.Label();
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.contextMenuStripCSR = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pasteSignedCertificateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCompleteCSR = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDeleteCSR = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExportCSR = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripPFX = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemDeletePFX = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExportPFX = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemViewPFX = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddCertPFX = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.contextMenuStripCER = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemDeleteCER = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExportCER = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemViewCER = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCertificates)).BeginInit();
            this.contextMenuStripCSR.SuspendLayout();
            this.contextMenuStripPFX.SuspendLayout();
            this.contextMenuStripCER.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCreate
            // 
            this.buttonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCreate.Location = new System.Drawing.Point(16, 172);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(83, 24);
            this.buttonCreate.TabIndex = 3;
            this.buttonCreate.Text = "Create";
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // buttonImport
            // 
            this.buttonImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonImport.Location = new System.Drawing.Point(248, 172);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(83, 24);
            this.buttonImport.TabIndex = 2;
            this.buttonImport.Text = "Import";
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.Location = new System.Drawing.Point(101, 174);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(146, 16);
            this.label4.TabIndex = 13;
            this.label4.Text = "Right-Click a Row for Options";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dataGridViewCertificates
            // 
            this.dataGridViewCertificates.AllowUserToAddRows = false;
            this.dataGridViewCertificates.AllowUserToDeleteRows = false;
            this.dataGridViewCertificates.AllowUserToResizeColumns = false;
            this.dataGridViewCertificates.AllowUserToResizeRows = false;
            this.dataGridViewCertificates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewCertificates.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewCertificates.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewCertificates.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnCommonName,
            this.columnExpiration,
            this.columnDefault});
            this.dataGridViewCertificates.Location = new System.Drawing.Point(16, 21);
            this.dataGridViewCertificates.MultiSelect = false;
            this.dataGridViewCertificates.Name = "dataGridViewCertificates";
            this.dataGridViewCertificates.ReadOnly = true;
            this.dataGridViewCertificates.RowHeadersVisible = false;
            this.dataGridViewCertificates.RowTemplate.Height = 28;
            this.dataGridViewCertificates.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCertificates.Size = new System.Drawing.Size(316, 145);
            this.dataGridViewCertificates.TabIndex = 12;
            this.dataGridViewCertificates.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCertificates_CellContentClick);
            this.dataGridViewCertificates.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewCertificates_CellMouseClick);
            this.dataGridViewCertificates.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewCertificates_CellMouseDown);
            this.dataGridViewCertificates.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCertificates_CellMouseEnter);
            this.dataGridViewCertificates.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewCertificates_RowsAdded);
            this.dataGridViewCertificates.EnabledChanged += new System.EventHandler(this.dataGridViewCertificates_EnabledChanged);
            // 
            // columnCommonName
            // 
            this.columnCommonName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnCommonName.FillWeight = 50F;
            this.columnCommonName.HeaderText = "Subject / Common Name";
            this.columnCommonName.Name = "columnCommonName";
            this.columnCommonName.ReadOnly = true;
            this.columnCommonName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnExpiration
            // 
            this.columnExpiration.FillWeight = 30F;
            this.columnExpiration.HeaderText = "Expires";
            this.columnExpiration.Name = "columnExpiration";
            this.columnExpiration.ReadOnly = true;
            this.columnExpiration.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnDefault
            // 
            this.columnDefault.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.columnDefault.FillWeight = 10F;
            this.columnDefault.HeaderText = "Default";
            this.columnDefault.MinimumWidth = 50;
            this.columnDefault.Name = "columnDefault";
            this.columnDefault.ReadOnly = true;
            this.columnDefault.Width = 50;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(189, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "TLS Certificates and Signing Requests";
            // 
            // RoboHelp
            // 
            this.RoboHelp.HelpNamespace = "";
            // 
            // contextMenuStripCSR
            // 
            this.contextMenuStripCSR.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pasteSignedCertificateToolStripMenuItem,
            this.toolStripMenuItemCompleteCSR,
            this.toolStripMenuItemDeleteCSR,
            this.toolStripMenuItemExportCSR});
            this.contextMenuStripCSR.Name = "contextMenuStripCSR";
            this.contextMenuStripCSR.Size = new System.Drawing.Size(207, 92);
            // 
            // pasteSignedCertificateToolStripMenuItem
            // 
            this.pasteSignedCertificateToolStripMenuItem.Name = "pasteSignedCertificateToolStripMenuItem";
            this.pasteSignedCertificateToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.pasteSignedCertificateToolStripMenuItem.Text = "Paste Signed Certificate";
            this.pasteSignedCertificateToolStripMenuItem.Click += new System.EventHandler(this.pasteSignedCertificateToolStripMenuItem_Click);
            // 
            // toolStripMenuItemCompleteCSR
            // 
            this.toolStripMenuItemCompleteCSR.Name = "toolStripMenuItemCompleteCSR";
            this.toolStripMenuItemCompleteCSR.Size = new System.Drawing.Size(206, 22);
            this.toolStripMenuItemCompleteCSR.Text = "Import Signed Certificate";
            this.toolStripMenuItemCompleteCSR.Click += new System.EventHandler(this.toolStripMenuItemCompleteCSR_Click);
            // 
            // toolStripMenuItemDeleteCSR
            // 
            this.toolStripMenuItemDeleteCSR.Name = "toolStripMenuItemDeleteCSR";
            this.toolStripMenuItemDeleteCSR.Size = new System.Drawing.Size(206, 22);
            this.toolStripMenuItemDeleteCSR.Text = "Delete Signing Request";
            this.toolStripMenuItemDeleteCSR.Click += new System.EventHandler(this.toolStripMenuItemDeleteCSR_Click);
            // 
            // toolStripMenuItemExportCSR
            // 
            this.toolStripMenuItemExportCSR.Name = "toolStripMenuItemExportCSR";
            this.toolStripMenuItemExportCSR.Size = new System.Drawing.Size(206, 22);
            this.toolStripMenuItemExportCSR.Text = "Export Signing Request";
            this.toolStripMenuItemExportCSR.Click += new System.EventHandler(this.toolStripMenuItemExportCSR_Click);
            // 
            // contextMenuStripPFX
            // 
            this.contextMenuStripPFX.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDeletePFX,
            this.toolStripMenuItemExportPFX,
            this.toolStripMenuItemViewPFX,
            this.toolStripMenuItemAddCertPFX});
            this.contextMenuStripPFX.Name = "contextMenuStripCSR";
            this.contextMenuStripPFX.Size = new System.Drawing.Size(224, 92);
            // 
            // toolStripMenuItemDeletePFX
            // 
            this.toolStripMenuItemDeletePFX.Name = "toolStripMenuItemDeletePFX";
            this.toolStripMenuItemDeletePFX.Size = new System.Drawing.Size(223, 22);
            this.toolStripMenuItemDeletePFX.Text = "Delete Certificate";
            this.toolStripMenuItemDeletePFX.Click += new System.EventHandler(this.toolStripMenuItemDeletePFX_Click);
            // 
            // toolStripMenuItemExportPFX
            // 
            this.toolStripMenuItemExportPFX.Name = "toolStripMenuItemExportPFX";
            this.toolStripMenuItemExportPFX.Size = new System.Drawing.Size(223, 22);
            this.toolStripMenuItemExportPFX.Text = "Export Certificate";
            this.toolStripMenuItemExportPFX.Click += new System.EventHandler(this.toolStripMenuItemExportPFX_Click);
            // 
            // toolStripMenuItemViewPFX
            // 
            this.toolStripMenuItemViewPFX.Name = "toolStripMenuItemViewPFX";
            this.toolStripMenuItemViewPFX.Size = new System.Drawing.Size(223, 22);
            this.toolStripMenuItemViewPFX.Text = "View Certificate Details";
            this.toolStripMenuItemViewPFX.Click += new System.EventHandler(this.toolStripMenuItemViewPFX_Click);
            // 
            // toolStripMenuItemAddCertPFX
            // 
            this.toolStripMenuItemAddCertPFX.Name = "toolStripMenuItemAddCertPFX";
            this.toolStripMenuItemAddCertPFX.Size = new System.Drawing.Size(223, 22);
            this.toolStripMenuItemAddCertPFX.Text = "Add Intermediate Certificate";
            this.toolStripMenuItemAddCertPFX.Click += new System.EventHandler(this.toolStripMenuItemAddCertPFX_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Certificate Files (*.cer; *.crt; *.pem; *.p12;*.pfx)|*.cer; *.crt; *.pem; *.p12;*" +
    ".pfx|All files (*.*)|*.*";
            this.openFileDialog1.Title = "Locate Certificate File";
            // 
            // contextMenuStripCER
            // 
            this.contextMenuStripCER.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDeleteCER,
            this.toolStripMenuItemExportCER,
            this.toolStripMenuItemViewCER});
            this.contextMenuStripCER.Name = "contextMenuStripCSR";
            this.contextMenuStripCER.Size = new System.Drawing.Size(195, 70);
            this.contextMenuStripCER.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripCER_Opening);
            // 
            // toolStripMenuItemDeleteCER
            // 
            this.toolStripMenuItemDeleteCER.Name = "toolStripMenuItemDeleteCER";
            this.toolStripMenuItemDeleteCER.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItemDeleteCER.Text = "Delete Certificate";
            this.toolStripMenuItemDeleteCER.Click += new System.EventHandler(this.toolStripMenuItemDeleteCER_Click);
            // 
            // toolStripMenuItemExportCER
            // 
            this.toolStripMenuItemExportCER.Name = "toolStripMenuItemExportCER";
            this.toolStripMenuItemExportCER.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItemExportCER.Text = "Export Certificate";
            // 
            // toolStripMenuItemViewCER
            // 
            this.toolStripMenuItemViewCER.Name = "toolStripMenuItemViewCER";
            this.toolStripMenuItemViewCER.Size = new System.Drawing.Size(194, 22);
            this.toolStripMenuItemViewCER.Text = "View Certificate Details";
            this.toolStripMenuItemViewCER.Click += new System.EventHandler(this.toolStripMenuItemViewCER_Click);
            // 
            // SSLCertificates
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.dataGridViewCertificates);
            this.Controls.Add(this.label3);
            this.Name = "SSLCertificates";
            this.Size = new System.Drawing.Size(350, 199);
            this.SizeChanged += new System.EventHandler(this.SSLCertificates_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCertificates)).EndInit();
            this.contextMenuStripCSR.ResumeLayout(false);
            this.contextMenuStripPFX.ResumeLayout(false);
            this.contextMenuStripCER.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Label label4;
		private System.Windows.Forms.DataGridView dataGridViewCertificates;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.HelpProvider RoboHelp;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripCSR;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCompleteCSR;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeleteCSR;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExportCSR;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripPFX;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeletePFX;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExportPFX;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemViewPFX;
        private System.Windows.Forms.ToolStripMenuItem pasteSignedCertificateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAddCertPFX;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.DataGridViewTextBoxColumn columnCommonName;
		private System.Windows.Forms.DataGridViewTextBoxColumn columnExpiration;
		private System.Windows.Forms.DataGridViewCheckBoxColumn columnDefault;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripCER;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDeleteCER;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExportCER;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemViewCER;


    }
}
