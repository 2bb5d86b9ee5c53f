/*
 * Shows the TLS certificates and pending signing requests kept in a configuration-managed store
 * folder as rows of one grid, and runs create, import, complete, delete, export, view and
 * set-default actions on them. Initialize must run first: it picks the config nodes and calls
 * LoadSettings, which rebuilds every row (signing requests first, then certificates) and tags each
 * row with the context menu for its kind. The default certificate lives either in memory or in the
 * FTP node's "CertFileName" value, chosen by UseDefault. Menu handlers find their row through
 * mouseLocation, which is set on cell entry or by the mouse-up replay used while the grid is
 * disabled. Setting Default goes through OnDefaultChanged, which raises DefaultChanged and
 * rebuilds the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.ServiceProcess;
using SBCustomCertStorage;
using SBX509;
using SBUtils;
using SBWinCertStorage;
using SBPEM;
using SBX509Ex;

namespace FenvaRen
{
	[
	global::System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner,System.Design", typeof(global::System.ComponentModel.Design.IDesigner)), 
	]
	public partial class SSLCertificates : UserControl
    {
		/// <summary>
		/// Text placed before a signing request's base name in column 0. Handlers strip it with
		/// Substring(CSR_PREFIX.Length) to rebuild file names, and DefaultCertFileName uses it to
		/// skip request rows; for example "Incomplete CSR: web" gives "web", then "web.csr" and
		/// "web.key".
		/// </summary>
		private const string CSR_PREFIX = "Incomplete CSR: ";

        /// <summary>
        /// When true the grid is disabled and clicks are replayed through SSLCertificates_MouseUp.
        /// It also blocks deleting or extending the default certificate and, with UseDefault,
        /// blocks changing the default.
        /// </summary>
        bool readOnly=false;
        string strProgramTitle;
		/// <summary>
		/// m_Registry is the node given to Initialize, m_SSLRegistry its "SSL Certificates" child
		/// that holds the files and passwords, and m_FTPRegistry its "FTP" child that holds
		/// "CertFileName". All three stay null until Initialize runs.
		/// </summary>
		private IConfigManager m_Registry, m_FTPRegistry, m_SSLRegistry;

        /// <summary>
        /// The default certificate's file name with its extension, for example "srv.pfx". It is
        /// read and written only when UseDefault is true.
        /// </summary>
        string m_strDefaultCert = "";

        /// <summary>
        /// Raised by OnDefaultChanged before the grid is rebuilt.
        /// </summary>
        public event EventHandler DefaultChanged;

        public SSLCertificates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Toggles the read-only mode for the checkboxes, the title label and the grid together.
        /// </summary>
        public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
                // The guard keeps the MouseUp handler from being attached twice, which would make
                // one click run the replay twice.
                if(readOnly != value)
                {
				    readOnly = value;
				    foreach (DataGridViewRow dgvr in dataGridViewCertificates.Rows)
				    {
					    // The "as" cast skips request rows, whose column 2 holds an "N/A" text
					    // cell and not a checkbox.
					    DataGridViewCheckBoxCell cbcTemp = dgvr.Cells[2] as DataGridViewCheckBoxCell;
					    if ( cbcTemp != null )
					    {
						    cbcTemp.ReadOnly = readOnly;
					    }
				    }
				    label3.Enabled = !readOnly;
				    dataGridViewCertificates.Enabled = !readOnly;

                    // The handler is attached only while the grid is disabled, so the control
                    // handles mouse-ups over the grid itself.
                    if (dataGridViewCertificates.Enabled)
                        this.MouseUp -= new MouseEventHandler(SSLCertificates_MouseUp);
                    else
                        this.MouseUp += new MouseEventHandler(SSLCertificates_MouseUp);
                }
			}
		}

        /// <summary>
        /// Replays a mouse-up on this control onto the disabled grid. A left click on column 2 goes
        /// to the default-checkbox handler and a left click on column 1 goes to the signing-request
        /// import handler. A right click records the row in mouseLocation and opens that row's
        /// context menu.
        /// </summary>
        void SSLCertificates_MouseUp(object sender, MouseEventArgs e)
        {
            // Detached for the rest of this click so a nested mouse-up cannot enter the handler
            // again; it is attached again once the click has been handled (Invoke runs the
            // delegate at once, on this thread).
            this.MouseUp -= new MouseEventHandler(SSLCertificates_MouseUp);

            // Returns the grid only when the point falls inside the grid's bounds, so clicks on
            // the labels or buttons are ignored.
            Control child = GetChildAtPoint(e.Location);
            if (child == dataGridViewCertificates)
            {
                this.MouseUp -= new MouseEventHandler(SSLCertificates_MouseUp);

                dataGridViewCertificates.Invoke((MethodInvoker)(() =>
                {
                    // Moves the point into grid coordinates. For example, a click at (40, 60) on a
                    // grid placed at (16, 21) is hit-tested at (24, 39).
                    DataGridView.HitTestInfo hittest = dataGridViewCertificates.HitTest(e.Location.X - dataGridViewCertificates.Location.X, e.Location.Y - dataGridViewCertificates.Location.Y);
                    // Hits on headers or empty space fall through, so RowIndex is a real row
                    // inside this branch.
                    if (hittest.Type == DataGridViewHitTestType.Cell)
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            if (hittest.ColumnIndex == 2)
                            {
                                // The original MouseEventArgs is passed on so that CellMouseClick
                                // sees the left button in its own check.
                                DataGridViewCellMouseEventArgs newEvent = new DataGridViewCellMouseEventArgs(hittest.ColumnIndex, hittest.RowIndex, hittest.ColumnX, hittest.RowY, e);
                                this.dataGridViewCertificates_CellMouseClick(this, newEvent);
                            }
                            else if (hittest.ColumnIndex == 1)
                            {
                                DataGridViewCellEventArgs newEvent = new DataGridViewCellEventArgs(hittest.ColumnIndex, hittest.RowIndex);
                                this.dataGridViewCertificates_CellContentClick(this, newEvent);
                            }
                        }
                        else if (e.Button == MouseButtons.Right)
                        {
                            // Each row's menu was assigned by LoadSettings according to its kind.
                            // mouseLocation is set before the menu opens because every menu
                            // handler reads its RowIndex.
                            DataGridViewRow gridrow = dataGridViewCertificates.Rows[hittest.RowIndex];
                            mouseLocation = new DataGridViewCellEventArgs(hittest.ColumnIndex, hittest.RowIndex);
                            // Cursor.Position is in screen coordinates, which is what
                            // ContextMenuStrip.Show expects here.
                            gridrow.ContextMenuStrip.Show(Cursor.Position);
						}
                    }
                }));
            }
            // Reattached on every path, including clicks that missed the grid.
            this.MouseUp += new MouseEventHandler(SSLCertificates_MouseUp);
        }


        /// <summary>
        /// True when Initialize set the column header to any text other than "Default". The default
        /// is then kept in m_strDefaultCert; otherwise it is kept in the FTP node. If the column
        /// lookup throws, the getter reports true.
        /// </summary>
        public bool UseDefault
        {
            get
            {
                try {
                    return dataGridViewCertificates.Columns["columnDefault"].HeaderText != "Default";
                }
                catch
                {
                    return true;
                }
            }
        }

		/// <summary>
		/// Uses the header "Default", so UseDefault is false and the default is stored in the FTP
		/// node.
		/// </summary>
		public void Initialize ( IConfigManager registry, string ProgramTitle )
        {
            Initialize(registry, ProgramTitle, "Default");
		}

		/// <summary>
		/// The header is set before LoadSettings runs because LoadSettings reads Default and
		/// UseDefault, and both depend on the header text.
		/// </summary>
		public void Initialize ( IConfigManager registry, string ProgramTitle, string strDefaultName )
        {
            strProgramTitle = ProgramTitle;
            dataGridViewCertificates.Columns["columnDefault"].HeaderText = strDefaultName;

			m_SSLRegistry = registry.DescendPath ("SSL Certificates", true);
			m_FTPRegistry = registry.DescendPath ("FTP", true);
			m_Registry = registry;

			// The file name is appended straight to InstallDir, so no separator is added between
			// them.
			RoboHelp.HelpNamespace = m_Registry.InstallDir + @"Robo-FTP.chm";

            LoadSettings();
        }

        /// <summary>
        /// Every path that changes the default ends here, so listeners are told first and then the
        /// grid is rebuilt with the new checkbox state.
        /// </summary>
        protected void OnDefaultChanged(EventArgs e)
        {
            if(DefaultChanged != null)
                DefaultChanged(this, e);
            LoadSettings();
        }

        /// <summary>
        /// Gives the default certificate's file name with its extension. It returns "" when the FTP
        /// node is absent, which is the case before Initialize.
        /// </summary>
        public string Default
        {
            get
            {
                if(UseDefault)
                    return m_strDefaultCert;

                if (m_FTPRegistry != null)
                    return m_FTPRegistry.Read<string>("CertFileName", "");

                return "";
            }
            // In memory mode, null picks the first certificate row as a ".pfx" name, or "" for an
            // empty grid, and the event fires only if the name changed. In FTP mode the value is
            // written and the event fires every time.
            set
            {
                if(UseDefault)
                {
                    string old = m_strDefaultCert;
                    if (value == null)
                    {
                        // DefaultCertFileName returns "" when every row is a signing request, so a
                        // grid of only requests also ends with "".
                        if (dataGridViewCertificates.Rows.Count > 0)
                        {
                            m_strDefaultCert = DefaultCertFileName();
                        }
                        else
                        {
                            m_strDefaultCert = "";
                        }
                    }
                    else
                    {
                        m_strDefaultCert = value;
                    }
                    if (old != m_strDefaultCert)
                        OnDefaultChanged(new System.EventArgs());
                }
                else if (m_FTPRegistry != null)
                {
                    m_FTPRegistry.Write<string>("CertFileName", value);
                    OnDefaultChanged(new System.EventArgs());
                }
            }
        }

        /// <summary>
        /// Reads the password stored for a certificate file name, such as "srv.pfx", from the SSL
        /// node. Initialize has to have run first.
        /// </summary>
        public string GetPassword(string CertFileName)
        {
            return m_SSLRegistry.ReadPassword ("", CertFileName); 
        }

        /// <summary>
        /// Clears and rebuilds the grid from the store, then selects the first row whose default
        /// box is checked. Errors are swallowed while m_SSLRegistry is null, such as before
        /// Initialize, and rethrown after it.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                // An empty file name yields the store folder itself, which is searched for "*.csr"
                // files.
                string strCertPath = m_SSLRegistry.GetStoreFilePath("SSL Certificates", "");

                // RowsAdded fires for every Rows.Add below, with the row's values already in
                // place.
                dataGridViewCertificates.Rows.Clear();

                string[] files = Directory.GetFiles(strCertPath, "*.csr");

                foreach (string file in files)
                {
                    string tmpName = Path.GetFileName(file);
                    // Remove(Length - 4) drops ".csr"; for example "web.csr" becomes "Incomplete
                    // CSR: web".
                    string certName = CSR_PREFIX + tmpName.Remove(tmpName.Length - 4);
                    // The "Import" value in column 1 lets RowsAdded, which fires during Add,
                    // recognize a request row before its cells are replaced.
                    int index = this.dataGridViewCertificates.Rows.Add(certName, "Import", false);

                    // Column 1 becomes a button so that CellContentClick can start the
                    // signed-certificate import for this row.
                    DataGridViewButtonCell completebutton = new DataGridViewButtonCell();
                    completebutton.Value = "Import Signed Cert";
                    completebutton.ToolTipText = "This certificate signing request has not been finalized by importing the signed certificate";

                    this.dataGridViewCertificates.Rows[index].Cells[1] = completebutton;

                    // Column 2 becomes plain "N/A" text, so the checkbox code, which uses "as"
                    // casts and GetType checks, passes over request rows.
                    DataGridViewTextBoxCell na = new DataGridViewTextBoxCell();
                    na.Value = "N/A";
                    this.dataGridViewCertificates.Rows[index].Cells[2] = na;
                    na.ReadOnly = true;

                    dataGridViewCertificates.Rows[index].ContextMenuStrip = contextMenuStripCSR;
                }
                // Keys are file names with their extensions, which is why ".cer" is tested below
                // and why Default is compared against the full name.
                Dictionary<string, SBX509.TElX509Certificate> certificates = SSLCertManagement.GetCertificates(m_SSLRegistry, false);
                foreach (string name in certificates.Keys)
                {
                    SBX509.TElX509Certificate oCert = certificates[name];
                    // In FTP mode with no default yet, the first certificate enumerated is written
                    // as the default. This happens before its row is added, so the Default == name
                    // test below checks its box.
                    if ((Default.Length == 0) && !UseDefault && m_FTPRegistry != null)
                    {
                        m_FTPRegistry.Write<string>("CertFileName", name);
                    }
                    // Column 1 holds the expiry time. The box is checked only when the name
                    // matches Default exactly, extension included.
                    int index = this.dataGridViewCertificates.Rows.Add(SSLCertManagement.GetCertString(oCert), oCert.ValidTo, (Default == name));
                    DataGridViewCheckBoxCell cell = this.dataGridViewCertificates.Rows[index].Cells[2] as DataGridViewCheckBoxCell;
                    cell.ToolTipText = "Check this box to set this as your default ssl certificate";
                    cell.ReadOnly = readOnly;
                    // Certificate-only rows get the CER menu and a locked checkbox. Other rows get
                    // the PFX menu and an editable checkbox, replacing the readOnly value set just
                    // above.
                    if (name.EndsWith(".cer"))
                    {
                        dataGridViewCertificates.Rows[index].ContextMenuStrip = contextMenuStripCER;
                        cell.ReadOnly = true;
                    }
                    else
                    {
                        dataGridViewCertificates.Rows[index].ContextMenuStrip = contextMenuStripPFX;
                        cell.ReadOnly = false;
                    }
                }
                // The GetType check excludes the "N/A" cells of request rows before their Value is
                // cast to bool.
                foreach (DataGridViewRow row in dataGridViewCertificates.Rows)
                    if (row.Cells[2].GetType() == typeof(DataGridViewCheckBoxCell) && (bool)row.Cells[2].Value == true)
                    {
                        row.Selected = true;
                        break;
                    }
            }
            catch (Exception e)
            {
                // A rethrow happens only once Initialize has run; before that the failure is
                // ignored.
                if (m_SSLRegistry != null)
                    throw (e);
            }
            try
            {
                // Repaints the grid; any error from this call is ignored.
                dataGridViewCertificates.Update();
            }
            catch { }
        }

		/// <summary>
		/// Opens the create dialog and rebuilds the list when it returns OK. If the list then holds
		/// exactly one row, that row's ".pfx" name becomes the default, or "" when the row is a
		/// signing request.
		/// </summary>
		private void buttonCreate_Click(object sender, System.EventArgs e)
		{
			CreateSSLCert frm = new CreateSSLCert(m_Registry, strProgramTitle);
            frm.StartPosition = FormStartPosition.CenterParent;
            if (frm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                LoadSettings();

                if (dataGridViewCertificates.Rows.Count == 1)
                    Default = DefaultCertFileName();
            }
		}

		/// <summary>
		/// Same flow as Create, but through the choose-certificate dialog.
		/// </summary>
		private void buttonImport_Click(object sender, System.EventArgs e)
		{
            ChooseSSLCert frm = new ChooseSSLCert(m_Registry, strProgramTitle);
            frm.StartPosition = FormStartPosition.CenterParent;
            if (frm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                LoadSettings();

                if (dataGridViewCertificates.Rows.Count == 1)
                    Default = DefaultCertFileName();
            }
		}

        /// <summary>
        /// Completes a signing request. It loads the signed PEM certificate from certStream and the
        /// private key from "&lt;certName&gt;.key", both with the password stored under the key's
        /// name, and saves them together as "&lt;cert string&gt;.pfx". On success it stores the
        /// password under the new name, removes the key file, the request file and the key's
        /// setting, then makes the new file the default. When no key file exists, nothing happens
        /// and no message is shown.
        /// </summary>
        void ImportSignedCertificate(System.IO.Stream certStream, string certName)
        {
            try
            {
                string keyName = string.Format("{0}.key", certName);
                string keyFullName = m_SSLRegistry.GetStoreFilePath("SSL Certificates", keyName);
                if (File.Exists(keyFullName))
                {
                    TElX509Certificate newCert = new TElX509Certificate();
                    string password = m_SSLRegistry.ReadPassword("", keyName);
                    // A return of 0 means success for these loaders. The whole stream, from its
                    // current position, is read as PEM text.
                    if (0 == newCert.LoadFromStreamPEM(certStream, password, (int)certStream.Length))
                    {
                        using (FileStream fs = new FileStream(keyFullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            if (0 == newCert.LoadKeyFromStreamPEM(fs, password, (int)fs.Length))
                            {
                                fs.Close();
                                string reqName = string.Format("{0}.csr", certName);
                                string reqFullName = m_SSLRegistry.GetStoreFilePath("SSL Certificates", reqName);
                                string pfxName = SSLCertManagement.GetCertString(newCert) + ".pfx";
                                string pfxFullName = m_SSLRegistry.GetStoreFilePath("SSL Certificates", pfxName);
                                // FileMode.Create replaces any existing file that has the same
                                // name.
                                using (FileStream existingFile = new FileStream(pfxFullName, FileMode.Create))
                                {
                                    if (newCert.PrivateKeyExists
                                        && newCert.PrivateKeyExtractable
                                        && 0 == newCert.SaveToStreamPFX(existingFile, password))
                                    {
                                        existingFile.Close();
                                        // A password is recorded only when it is non-empty.
                                        if (password.Length > 0)
                                            m_SSLRegistry.WritePassword("", pfxName, password);
                                        File.Delete(keyFullName);
                                        File.Delete(reqFullName);
                                        m_SSLRegistry.DeleteSetting(keyName);
                                        // Setting Default may itself rebuild the grid through
                                        // OnDefaultChanged, so the grid can be rebuilt twice here.
                                        Default = pfxName;
                                        LoadSettings();
                                    }
                                    else
                                    {
                                        existingFile.Close();

                                        MessageBox.Show(this, "Could not save signed certificate", strProgramTitle);
                                    }
                                }
                            }
                            else
                            {
                                fs.Close();
                                MessageBox.Show(this, "Could not load private key", strProgramTitle);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, "Could not load signed certificate", strProgramTitle);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Could not import CSR\r\n" + e.Message, strProgramTitle);
            }
        }

		/// <summary>
		/// Lets the user pick a signed certificate file and imports it into the request row in
		/// mouseLocation. The local dialog hides the designer's openFileDialog1 field.
		/// CellContentClick also calls this handler, and there mouseLocation is the button cell
		/// that the pointer entered.
		/// </summary>
		private void toolStripMenuItemCompleteCSR_Click(object sender, EventArgs e)
		{
			try
			{
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.Filter = "Certificate Store(*.cert;*.cer;*.crt;*.pem;*.pfx;*.p12)|*.cert;*.cer;*.crt;*.pem;*.pfx;*.p12|All files (*.*)|*.*";
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.Title = "Select signed certificate to import...";
                if (DialogResult.OK == openFileDialog1.ShowDialog())
                {
                    DataGridViewRow rowTemp = dataGridViewCertificates.Rows[mouseLocation.RowIndex];
                    string strCertName = ((string)rowTemp.Cells[0].Value).Substring(CSR_PREFIX.Length);
                    using (FileStream certStream = new FileStream(openFileDialog1.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        ImportSignedCertificate(certStream, strCertName);
                        certStream.Close();
                    }
                }
			}
			catch ( Exception ex )
			{
				MessageBox.Show ( "Could not import CSR\r\n" + ex.Message, strProgramTitle );
			}
		}

		/// <summary>
		/// Deletes a signing request's ".csr" and ".key" files after the user confirms. It then
		/// asks the store whether either name can still be loaded: empty paths for both remove the
		/// row, and any other result means a copy still exists in the system-wide scope.
		/// </summary>
		private void toolStripMenuItemDeleteCSR_Click(object sender, EventArgs e)
		{
			try
			{
				DataGridViewRow rowTemp = dataGridViewCertificates.Rows[mouseLocation.RowIndex];
                string strCertName = ((string)rowTemp.Cells[0].Value).Substring(CSR_PREFIX.Length);
                string reqName = String.Format ("{0}.csr", strCertName);
                string keyName = String.Format ("{0}.key", strCertName);
                if (DialogResult.OK == MessageBox.Show(this, "Are you sure you want to delete this CSR: " + strCertName, strProgramTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                {
                    m_SSLRegistry.DeleteStoredFiles("SSL Certificates", reqName);
                    m_SSLRegistry.DeleteStoredFiles("SSL Certificates", keyName);
                    string strCert = m_SSLRegistry.GetLoadFilePath("SSL Certificates", reqName);
                    string strKey  = m_SSLRegistry.GetLoadFilePath("SSL Certificates", keyName);
                    // Both lookups return empty strings only when neither file remains in any
                    // scope the store checks.
                    if (strCert.Length == 0 && strKey.Length == 0)
                    {
                        dataGridViewCertificates.Rows.Remove(rowTemp);
                        MessageBox.Show("Certificate signing request deleted.", strProgramTitle);
                    }
                    else
                    {
                        MessageBox.Show("Certificate signing request deleted from current user,\r\nCertificate with same name exists in system wide configuration.\r\nPlease run configurator as administrator to remove it from that scope", strProgramTitle);
                    }
                }
            }
            catch ( DirectoryNotFoundException )
            {
                // A missing directory is reported as a request that exists only system-wide.
                MessageBox.Show("Certificate signing request is in system wide configuration.\r\nPlease run configurator as administrator to remove it from that scope", strProgramTitle);
            }
			catch ( Exception ex )
			{
				MessageBox.Show ( "Could not remove certificate signing request\r\n" + ex.Message, strProgramTitle );
			}
		}

		/// <summary>
		/// Copies the stored ".csr" file to a path the user picks, overwriting any file already
		/// there.
		/// </summary>
		private void toolStripMenuItemExportCSR_Click(object sender, EventArgs e)
		{
			DataGridViewRow rowTemp = dataGridViewCertificates.Rows[mouseLocation.RowIndex];
            string strCertName = ((string)rowTemp.Cells[0].Value).Substring(CSR_PREFIX.Length);
            string reqName = String.Format ("{0}.csr", strCertName);

            // Retrieve the cert
            string temppath = m_SSLRegistry.GetLoadFilePath ("SSL Certificates", reqName);

            // Show the export dialog
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.OverwritePrompt = true;
            saveDlg.RestoreDirectory = true;
            saveDlg.DefaultExt = "csr";
            saveDlg.Filter = "Signing Request(*.csr)|*.csr|Text Files(*.txt)|*.txt|All files (*.*)|*.*";
            saveDlg.Title = "Export certificate signing request...";
            if(DialogResult.OK == saveDlg.ShowDialog())
            {
                File.Copy(temppath, saveDlg.FileName, true);
            }
		}

        /// <summary>
        /// Shared delete handler; ext is "pfx" or "cer". For example, row "srv" with "cer" targets
        /// "srv.cer". In read-only mode the default certificate is refused. In FTP mode, deleting
        /// the default clears "CertFileName". The row is removed only when no copy of the file can
        /// still be loaded.
        /// </summary>
        private void toolStripMenuItemDeleteCER_or_PFX_Click(object sender, EventArgs e, string ext)
		{
			try
			{
				DataGridViewRow rowTemp = dataGridViewCertificates.Rows[mouseLocation.RowIndex];
                if (DialogResult.OK == MessageBox.Show(this, "Are you sure you want to delete this certificate: " + rowTemp.Cells[0].Value, strProgramTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                {
                    string strCertName = string.Format("{0}.{1}", rowTemp.Cells[0].Value, ext);
                    // The certificate in use is refused before anything is removed.
                    if (readOnly && Default == strCertName)
                    {
                        MessageBox.Show("Cannot delete certificate that is in use", strProgramTitle);
                        return;
                    }
                    m_SSLRegistry.DeleteStoredFiles("SSL Certificates", strCertName);
                    // Only the FTP-node default is cleared here; m_strDefaultCert is left as it
                    // is.
                    if (Default == strCertName)
                    {
                        if (!UseDefault && m_FTPRegistry != null)
                            m_FTPRegistry.Write("CertFileName", "");
                    }
                    // The variable is reused to hold the load path; an empty result means no copy
                    // remains in any scope.
                    strCertName = m_SSLRegistry.GetLoadFilePath("SSL Certificates", strCertName);
                    if (strCertName.Length == 0)
                    {
                        dataGridViewCertificates.Rows.Remove(rowTemp);
                        MessageBox.Show("Certificate deleted.", strProgramTitle);
                        // Raising the event also rebuilds the grid from the store.
                        OnDefaultChanged(new EventArgs());
                    }
                    else
                    {
                        MessageBox.Show("Certificate deleted from current user,\r\nCertificate with same name exists in system wide configuration.\r\nPlease run configurator as administrator to remove it from that scope", strProgramTitle);
                    }
                }
            }
            catch ( DirectoryNotFoundException )
            {
                MessageBox.Show("Certificate is in system wide configuration.\r\nPlease run configurator as administrator to remove it from that scope", strProgramTitle);
            }
			catch ( Exception ex )
			{
                MessageBox.Show("Could not remove Certificate\r\n" + ex.Message, strProgramTitle);
			}
		}

		/// <summary>
		/// Deletes the ".pfx" file for the row in mouseLocation.
		/// </summary>
		private void toolStripMenuItemDeletePFX_Click(object sender, EventArgs e)
        {
			toolStripMenuItemDeleteCER_or_PFX_Click (sender, e, "pfx");
        }

		/// <summary>
		/// Exports the row's ".pfx" file. Yes copies the stored file as it is, private key
		/// included. No writes a new PFX holding the certificate without its key, with an empty
		/// password. Cancel, or closing the question, writes nothing; the question's default button
		/// is No.
		/// </summary>
		private void toolStripMenuItemExportPFX_Click(object sender, EventArgs e)
		{
			DataGridViewRow rowTemp = dataGridViewCertificates.Rows[mouseLocation.RowIndex];
            string strPFXName = String.Format ("{0}.pfx", rowTemp.Cells[0].Value);

            // Retrieve the cert
            string temppath = m_SSLRegistry.GetLoadFilePath ("SSL Certificates", strPFXName);

            // Show the export dialog
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.OverwritePrompt = true;
            saveDlg.RestoreDirectory = true;
            saveDlg.DefaultExt = "pfx";
            saveDlg.Filter = "Certificate Store(*.pfx;*.p12)|*.pfx;*.p12|All files (*.*)|*.*";
            saveDlg.Title = "Export certificate...";
            if(DialogResult.OK == saveDlg.ShowDialog())
            {
                switch ( MessageBox.Show ( this, "Export private key as well?\r\n(The private key should not be shared with other parties)", strProgramTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) )
		        {
			        case DialogResult.Yes:
                        File.Copy(temppath, saveDlg.FileName, true);
				        break;
		        
			        case DialogResult.No:
				        // Strip the key and export just the cert
                        string strPFXPassword = m_SSLRegistry.ReadPassword ("", strPFXName);
				        TElX509Certificate oInCert, oOutCert;
				        oInCert = new TElX509Certificate();
				        oOutCert = new TElX509Certificate();
				        using (FileStream fsIn = new FileStream(temppath, FileMode.Open, FileAccess.Read, FileShare.Read))
				        {
					        // The password stored under the PFX name opens the file; a result
					        // other than 0 means the load failed.
					        int loadResult = oInCert.LoadFromStreamPFX(fsIn, strPFXPassword, 0);
					        fsIn.Close();
					        if ( loadResult == 0 )
					        {
						        oInCert.Clone(oOutCert, false);
						        FileStream fsOut = new FileStream(saveDlg.FileName, FileMode.Create, FileAccess.Write, FileShare.None);
						        // The stripped copy is written with an empty password.
						        oOutCert.SaveToStreamPFX(fsOut, "");
						        fsOut.Close();
					        }
					        else
					        {
                                MessageBox.Show ( this, "Could not load certitificate from " + temppath, strProgramTitle );
					        }
				        }
				        break;
		        } 
            }
		}

		/// <summary>
		/// Opens the stored PFX with its saved password and shows its subject and issuer fields in
		/// SSLCertProperties. The out flag from ReadPassword is passed through to the dialog, along
		/// with false as the last argument where the CER view passes true. A nonzero load code is
		/// shown in an error box.
		/// </summary>
		private void toolStripMenuItemViewPFX_Click(object sender, EventArgs e)
		{
			try
			{
                bool readOnlyTemp = false;
				DataGridViewRow rowTemp = dataGridViewCertificates.Rows[mouseLocation.RowIndex];
                string strCertName = String.Format ("{0}.pfx", rowTemp.Cells[0].Value);
                string strCertPassword = m_SSLRegistry.ReadPassword ("", strCertName, out readOnlyTemp);
                string strCertPath = m_SSLRegistry.GetLoadFilePath ("SSL Certificates", strCertName);
                TElX509CertificateEx oCert = new TElX509CertificateEx ();
                using (FileStream fsCert = new FileStream(strCertPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    int loadResult = oCert.LoadFromStreamPFX(fsCert, strCertPassword, 0);
			        fsCert.Close();
                    if ( loadResult == 0 )
                    {
                        // Combines the name for the signature algorithm OID with the key size, for
                        // example "Key type: <name>:2048 bits".
                        string strKeyType = string.Format("Key type: {0}:{1} bits \r\n", SBConstants.__Global.GetAlgorithmNameByOID(oCert.SignatureAlgorithmIdentifier.AlgorithmOID), oCert.KeyMaterial.Bits);
                        string strTemp = strKeyType;
                        strTemp = string.Format("CommonName:\t{0}\r\n", oCert.SubjectName.CommonName);
                        strTemp += string.Format("Email:\t\t{0}\r\n", oCert.SubjectName.EMailAddress);
                        strTemp += string.Format("City:\t\t{0}\r\n", oCert.SubjectName.Locality);
                        strTemp += string.Format("State:\t\t{0}\r\n", oCert.SubjectName.StateOrProvince);
                        strTemp += string.Format("Country:\t\t{0}\r\n", oCert.SubjectName.Country);
                        strTemp += string.Format("Organization:\t{0}\r\n", oCert.SubjectName.Organization);
                        strTemp += string.Format("Unit:\t\t{0}\r\n", oCert.SubjectName.OrganizationUnit);
                        string strSubjectInfo = strTemp;
                        strTemp = string.Format("CommonName:\t{0}\r\n", oCert.IssuerName.CommonName);
                        strTemp += string.Format("Email:\t\t{0}\r\n", oCert.IssuerName.EMailAddress);
                        strTemp += string.Format("City:\t\t{0}\r\n", oCert.IssuerName.Locality);
                        strTemp += string.Format("State:\t\t{0}\r\n", oCert.IssuerName.StateOrProvince);
                        strTemp += string.Format("Country:\t\t{0}\r\n", oCert.IssuerName.Country);
                        strTemp += string.Format("Organization:\t{0}\r\n", oCert.IssuerName.Organization);
                        strTemp += string.Format("Unit:\t\t{0}\r\n", oCert.IssuerName.OrganizationUnit);
                        string strIssueInfo = strTemp;
                        SSLCertProperties oDlg = new SSLCertProperties(strSubjectInfo, strIssueInfo, strCertPassword, strKeyType, readOnlyTemp, false);
                        oDlg.ShowDialog();
                    }
                    else
                    {
                        MessageBox.Show( $"Certificate load failed: {loadResult}", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
			}
			catch ( Exception ex )
			{
                MessageBox.Show( $"Certificate load failed:\r\n{ex.Message}", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

        /// <summary>
        /// Makes the clicked certificate row the default. It refuses in read-only memory mode, and
        /// it refuses when the store holds a ".cer" of the same base name, because such a
        /// certificate has no private key. Otherwise it unchecks every row, checks the clicked one
        /// and sets Default to the row's name plus ".pfx".
        /// </summary>
        private void dataGridViewCertificates_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Make sure we are handling an automatically enforced check box 
			if ( e.Button == MouseButtons.Left && e.ColumnIndex == 2 && e.RowIndex >= 0 &&
				dataGridViewCertificates[2, e.RowIndex] is DataGridViewCheckBoxCell )
			{
                // In FTP mode the disabled grid only reaches this handler through the mouse-up
                // replay, and the change is allowed.
                if(readOnly && UseDefault)
                {
					MessageBox.Show ( "The selected certificate cannot be set as a default\r\nbecause the default certificate is currently in use.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string strCertName = dataGridViewCertificates[0, e.RowIndex].Value.ToString();
                // Lists the whole store only to look for "<name>.cer"; for example, row "srv" is
                // refused if "srv.cer" exists.
                Dictionary<string, TElX509Certificate> hashCert = SSLCertManagement.GetCertificates(m_SSLRegistry, false);
                foreach(string file in hashCert.Keys)
                {
                    if (file.Equals(strCertName + ".cer"))
                    {
						MessageBox.Show ( "The selected certificate cannot be set as a default because it does not contain an associated private key.", strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
				foreach ( DataGridViewRow drowTemp in dataGridViewCertificates.Rows )
				{
					DataGridViewCell dcellChkBoxInColumn = drowTemp.Cells[2];
					dcellChkBoxInColumn.Value = false;
				}
				DataGridViewCell dcellChkBoxFound = dataGridViewCertificates[2, e.RowIndex];
				dcellChkBoxFound.Value = true;
                dcellChkBoxFound = dataGridViewCertificates[0, e.RowIndex];
                // Setting Default in FTP mode always rebuilds the grid; in memory mode it does so
                // only when the name changes.
                Default = dcellChkBoxFound.Value.ToString() + ".pfx";
			}
		}

		/// <summary>
		/// Runs for each row added by LoadSettings. A certificate row has its checkbox locked when
		/// a ".cer" of the same name exists in the user store folder or the system folder. Request
		/// rows are recognized by the "Import" value that LoadSettings adds before swapping in the
		/// button cell.
		/// </summary>
		private void dataGridViewCertificates_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
            if(dataGridViewCertificates.Rows[e.RowIndex].Cells[1].Value.ToString() != "Import")
            {
                // Disable selecting the checkbox if the cert is in the system directory
                string strFilePath = m_SSLRegistry.GetStoreFilePath ("SSL Certificates", "");
                // File names are appended straight to these folder paths, so no separator is added
                // between them.
                string sysPath = m_SSLRegistry.GetSystemFilePath ("SSL Certificates", "");
                string strFileName = (string)dataGridViewCertificates.Rows[e.RowIndex].Cells[0].Value;

                string file = strFileName + ".cer";
                string fileName = strFilePath + file;
                string sysPathfile = sysPath + file;
                FileInfo fi = new FileInfo(fileName);
                FileInfo sysfi = new FileInfo(sysPathfile);
                if (fi.Exists || sysfi.Exists)
                    dataGridViewCertificates.Rows[e.RowIndex].Cells[2].ReadOnly = true;
            }
		}

		/// <summary>
		/// The last cell the pointer entered, or the cell set by the mouse-up replay. Every
		/// context-menu handler indexes Rows with its RowIndex, and it stays null until the pointer
		/// first enters a cell.
		/// </summary>
		DataGridViewCellEventArgs mouseLocation;

		private void dataGridViewCertificates_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
		{
			// Keeps the menu handlers pointed at the row under the pointer when the menu opened.
			mouseLocation = e;
		}

		/// <summary>
		/// Selects only the pressed row, for any mouse button, so the highlighted row matches the
		/// row a context menu will act on. Header presses, with RowIndex -1, are ignored.
		/// </summary>
		private void dataGridViewCertificates_CellMouseDown ( object sender, DataGridViewCellMouseEventArgs e )
		{
			if (e.RowIndex >= 0)
			{
				foreach ( DataGridViewRow drowTemp in dataGridViewCertificates.Rows )
				{
					drowTemp.Selected = false;
				}
				dataGridViewCertificates.Rows[e.RowIndex].Selected = true;
			}
		}

        private void SSLCertificates_SizeChanged(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Imports a signed certificate pasted from the clipboard into the request row in
		/// mouseLocation. The clipboard text is written as ASCII, with a line ending added, into a
		/// memory stream that is then passed to ImportSignedCertificate.
		/// </summary>
		private void pasteSignedCertificateToolStripMenuItem_Click ( object sender, EventArgs e )
		{
			try
			{
				MemoryStream msSignedCsr = new MemoryStream ();
				StreamWriter swTemp = new StreamWriter ( msSignedCsr, System.Text.Encoding.ASCII );
				swTemp.WriteLine ( Clipboard.GetText () );
				swTemp.Flush ();
				// The writer leaves the position at the end, and the PEM loader reads from the
				// current position, so the stream is rewound first.
				msSignedCsr.Seek ( 0, System.IO.SeekOrigin.Begin );
				DataGridViewRow rowTemp = dataGridViewCertificates.Rows [ mouseLocation.RowIndex ];
				string strCertName = ( ( string ) rowTemp.Cells [ 0 ].Value ).Substring ( CSR_PREFIX.Length );
				ImportSignedCertificate ( msSignedCsr, strCertName );
				swTemp.Close ();
			}
			catch ( Exception ex )
			{
				MessageBox.Show ( "Could not import pasted CSR\r\n" + ex.Message, strProgramTitle );
			}
		}

		/// <summary>
		/// Extends an incomplete chain in an existing PFX. It builds the chain from the file's
		/// first certificate, checks that the new file's certificate validates the last link as its
		/// issuer, adds it and saves the PFX back with the same password. For example, a chain
		/// holding only a leaf plus its issuing CA becomes [leaf, CA]. Every failure is raised as
		/// an exception for the caller to show.
		/// </summary>
		private void AddIntermediateCertificate ( string existingFilePath, string existingPassword, string newFilePath )
		{
			if ( File.Exists ( existingFilePath ) && File.Exists ( newFilePath ) )
			{
				TElMemoryCertStorage certMemStorage = new TElMemoryCertStorage ();
				// ReadWrite sharing lets the file be opened again for writing later in this
				// method.
				using ( FileStream fsInDerCert = new FileStream ( existingFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
				{
					int retcode = certMemStorage.LoadFromStreamPFX ( fsInDerCert, existingPassword, 0 );
					fsInDerCert.Close ();
					if ( retcode == 0 )
					{
						TElX509CertificateChain certChain = certMemStorage.BuildChain ( 0 );
						if ( !certChain.Complete )
						{
							// The last certificate in the built chain is the one whose issuer is
							// missing.
							TElX509Certificate holdingCert = certChain [ certChain.Count - 1 ];
							TElX509Certificate newCert = SSLCertManagement.LoadCertFromFile ( newFilePath );
							if ( holdingCert.ValidateWithCA ( newCert ) )
							{
								certMemStorage.Add ( newCert, false );
								// FileMode.Open requires the file to exist already and starts
								// writing at its beginning.
								using ( FileStream fsOutDerCert = new FileStream ( existingFilePath, FileMode.Open, FileAccess.Write, FileShare.Read ) )
								{
									certMemStorage.SaveToStreamPFX ( fsOutDerCert, existingPassword );
									fsOutDerCert.Close ();
								}
							}
							else
							{
								throw new Exception ( "New certificate does not validate the last certificate in this chain." );
							}
						}
						else
						{
							throw new Exception ( "New certificate not added because this certificate chain is already complete." );
						}
					}
					else
					{
						throw new Exception ( "Unable to load existing certificate." );
					}
				}
			}
			else
			{
				throw new Exception ( "File not found." );
			}

		}

		/// <summary>
		/// Adds an intermediate certificate to the row's PFX after the user picks a file with the
		/// designer's certificate file dialog. In read-only mode the default certificate is left
		/// untouched.
		/// </summary>
		private void toolStripMenuItemAddCertPFX_Click ( object sender, EventArgs e )
		{
			try
			{
				DataGridViewRow rowTemp = dataGridViewCertificates.Rows [ mouseLocation.RowIndex ];
				string existingCertName = string.Format ( "{0}.pfx", rowTemp.Cells [ 0 ].Value );
				if ( readOnly && Default == existingCertName )
				{
					MessageBox.Show ( "Cannot alter certificate that is currently in use", strProgramTitle );
					return;
				}
				DialogResult dlgResult = openFileDialog1.ShowDialog ();
				if ( dlgResult == System.Windows.Forms.DialogResult.OK )
				{
					string filePath = m_SSLRegistry.GetLoadFilePath ( "SSL Certificates", existingCertName );
					string password = m_SSLRegistry.ReadPassword ( "", existingCertName );
					AddIntermediateCertificate ( filePath, password, openFileDialog1.FileName );
					MessageBox.Show ( this, "Certificated added to chain.", strProgramTitle );
				}
			}
			catch ( Exception ex )
			{
				MessageBox.Show ( this, ex.Message, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Forwards a click on a request row's button in column 1 to the completion handler. The
		/// bounds check covers events built by the mouse-up replay, and the type check skips
		/// certificate rows, whose column 1 holds a date as text.
		/// </summary>
		private void dataGridViewCertificates_CellContentClick ( object sender, DataGridViewCellEventArgs e )
		{
			if ( e.ColumnIndex == 1 &&
				e.RowIndex >= 0 && e.RowIndex < this.dataGridViewCertificates.Rows.Count &&
				this.dataGridViewCertificates [ e.ColumnIndex, e.RowIndex ].GetType () == typeof ( DataGridViewButtonCell ) )
			{
				this.toolStripMenuItemCompleteCSR_Click ( sender, e );
			}
		}

		/// <summary>
		/// Returns the first certificate row's name plus ".pfx", for example "srv.pfx", or "" when
		/// there are no certificate rows. Request rows always come first, so this is the first
		/// certificate listed.
		/// </summary>
		string DefaultCertFileName ()
		{
			string strResult = "";
            foreach (DataGridViewRow row in dataGridViewCertificates.Rows)
            {
                if (!row.Cells[0].Value.ToString().StartsWith(CSR_PREFIX))
                {
                    strResult = string.Format("{0}.pfx", row.Cells[0].Value);
                    break;
                }
            }
            return strResult;
		}

		private void contextMenuStripCER_Opening ( object sender, System.ComponentModel.CancelEventArgs e )
		{

		}

		/// <summary>
		/// Loads the stored ".cer" without a password and shows its subject and issuer fields in
		/// SSLCertProperties with the certificate-only flag set to true. The inner catch covers
		/// load and parse errors; the outer one covers path, password or file-open errors.
		/// </summary>
		private void toolStripMenuItemViewCER_Click ( object sender, EventArgs e )
		{
			try
			{
				bool readOnlyTemp = false;
				DataGridViewRow rowTemp = this.dataGridViewCertificates.Rows [ mouseLocation.RowIndex ];
				string strCertName = String.Format ( "{0}.cer", rowTemp.Cells [ 0 ].Value );
				string strCertPassword = m_SSLRegistry.ReadPassword ( "", strCertName, out readOnlyTemp );
				string strCertPath = m_SSLRegistry.GetLoadFilePath ( "SSL Certificates", strCertName );
				TElX509CertificateEx oCert = new TElX509CertificateEx ();
				using ( FileStream fsCert = new FileStream(strCertPath, FileMode.Open, FileAccess.Read, FileShare.Read) )
				{
					try
					{
						oCert.LoadFromStream ( fsCert, 0 );
						fsCert.Close ();
						string strKeyType = string.Format ( "Key type: {0}:{1} bits \r\n", SBConstants.__Global.GetAlgorithmNameByOID ( oCert.SignatureAlgorithmIdentifier.AlgorithmOID ), oCert.KeyMaterial.Bits );
						string strTemp = strKeyType;
						strTemp = String.Format ( "CommonName:\t{0}\r\n", oCert.SubjectName.CommonName );
						strTemp += String.Format ( "Email:\t\t{0}\r\n", oCert.SubjectName.EMailAddress );
						strTemp += String.Format ( "City:\t\t{0}\r\n", oCert.SubjectName.Locality );
						strTemp += String.Format ( "State:\t\t{0}\r\n", oCert.SubjectName.StateOrProvince );
						strTemp += String.Format ( "Country:\t\t{0}\r\n", oCert.SubjectName.Country );
						strTemp += String.Format ( "Organization:\t{0}\r\n", oCert.SubjectName.Organization );
						strTemp += String.Format ( "Unit:\t\t{0}\r\n", oCert.SubjectName.OrganizationUnit );
						string strSubjectInfo = strTemp;
						strTemp = String.Format ( "CommonName:\t{0}\r\n", oCert.IssuerName.CommonName );
						strTemp += String.Format ( "Email:\t\t{0}\r\n", oCert.IssuerName.EMailAddress );
						strTemp += String.Format ( "City:\t\t{0}\r\n", oCert.IssuerName.Locality );
						strTemp += String.Format ( "State:\t\t{0}\r\n", oCert.IssuerName.StateOrProvince );
						strTemp += String.Format ( "Country:\t\t{0}\r\n", oCert.IssuerName.Country );
						strTemp += String.Format ( "Organization:\t{0}\r\n", oCert.IssuerName.Organization );
						strTemp += String.Format ( "Unit:\t\t{0}\r\n", oCert.IssuerName.OrganizationUnit );
						string strIssueInfo = strTemp;
						SSLCertProperties oDlg = new SSLCertProperties ( strSubjectInfo, strIssueInfo, strCertPassword, strKeyType, readOnlyTemp, true );
						oDlg.ShowDialog ();
					}
					catch ( Exception )
					{
						MessageBox.Show ( string.Format ( "Certificate load failed" ), strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
					}
				}
			}
			catch ( Exception ex )
			{
				MessageBox.Show ( string.Format ( "Certificate load failed:\r\n{0}", ex.Message ), strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}

		}

        /// <summary>
        /// Deletes the ".cer" file for the row in mouseLocation.
        /// </summary>
        private void toolStripMenuItemDeleteCER_Click(object sender, EventArgs e)
        {
			toolStripMenuItemDeleteCER_or_PFX_Click (sender, e, "cer");
        }

        /// <summary>
        /// Greys the grid and clears its current cell while it is disabled, and restores the window
        /// colours when it is enabled again.
        /// </summary>
        private void dataGridViewCertificates_EnabledChanged(object sender, EventArgs e)
        {
		    if(!dataGridViewCertificates.Enabled)
		    {
			    dataGridViewCertificates.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			    dataGridViewCertificates.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
			    dataGridViewCertificates.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
			    dataGridViewCertificates.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.GrayText;
                dataGridViewCertificates.CurrentCell = null;
			    dataGridViewCertificates.ReadOnly = true;
			    // Header visual styles are turned off so that the grey header colours set above
			    // take effect.
			    dataGridViewCertificates.EnableHeadersVisualStyles = false;
		    }
		    else
		    {
			    dataGridViewCertificates.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
			    dataGridViewCertificates.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			    dataGridViewCertificates.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.SystemColors.Window;
			    dataGridViewCertificates.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			    dataGridViewCertificates.ReadOnly = false;
			    dataGridViewCertificates.EnableHeadersVisualStyles = true;
		    }

        }
	}
}
