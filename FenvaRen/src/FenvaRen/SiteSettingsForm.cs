/*
 * Edits one managed site's connection settings in a Windows Forms dialog, reading and writing them
 * through an IConfigManager tree, with each site under FTPServers\<site name> and shared defaults
 * under FTP. The constructor either loads an existing site into the controls or fills defaults for
 * a new one. SetServerType decides which controls apply to the chosen protocol and fills the SSH
 * key or TLS certificate list. SaveManagedSite validates the form and writes every value back: OK
 * saves under the real name, while Test saves under a temporary GUID-suffixed name, logs on and
 * lists files through an IAutomateSessionManager session, then deletes that key. The SSL method,
 * versions and option flags live on a second tab whose grid rows are converted to and from a
 * stored bitmask; proxy values are held in members between the proxy dialog and the save.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using Common.Logging;
using SBX509;

namespace FenvaRen
{
    /// <summary>
    /// Summary description for SiteSettingsForm.
    /// </summary>
    public class SiteSettingsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox SiteName_textBox;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button OK_button;
        private System.Windows.Forms.Button Cancel_button;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label serverUrlLabel;
        private System.Windows.Forms.Label userIdLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Label verificationLabel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox DefaultSite_checkBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox AnonLogin_checkBox;
        private System.Windows.Forms.TextBox UserID_textBox;
        private System.Windows.Forms.TextBox Password_textBox;
        private System.Windows.Forms.TextBox Verification_textBox;
        private System.Windows.Forms.TextBox Account_textBox;
        private System.Windows.Forms.TextBox IPAddress_textBox;
        private System.Windows.Forms.TextBox InitialServerDir_textBox;
        private System.Windows.Forms.Button InitialLocalDir_button;
        private System.Windows.Forms.TextBox InitialLocalDir_textBox;
        private System.Windows.Forms.Label KBperSec_label;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox MaxTransferRate_textBox;
        private System.Windows.Forms.GroupBox Settings_groupBox;
        private System.Windows.Forms.CheckBox IBMHostFeat_checkBox;
        private System.Windows.Forms.CheckBox CtrlForData_checkBox;
        private System.Windows.Forms.CheckBox PassiveMode_checkBox;
        private System.Windows.Forms.TextBox FTPPort_textBox;
        private System.Windows.Forms.TextBox Timeout_textBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.GroupBox TransferMode_groupBox;
        private System.Windows.Forms.RadioButton ASCII_radioButton;
        private System.Windows.Forms.RadioButton Binary_radioButton;
        private System.Windows.Forms.RadioButton EBCDIC_radioButton;
        private System.Windows.Forms.Button ProxySettings_button;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// Set by ReadPassword when an existing site is loaded and set to true for a new site;
        /// while it is false the Show Password checkbox refuses to unmask the password boxes and
        /// shows a permission message instead.
        /// </summary>
        private bool bAllowShowPassword;
        /// <summary>
        /// True only when the constructor was given an empty site name. SaveManagedSite uses it to
        /// reject a new name that matches an existing site, a check that edits and test saves skip.
        /// </summary>
        private bool bNewSite;
        /// <summary>
        /// Filled from the selected server type just before the proxy dialog opens and passed to
        /// it; the constructor uses a local variable of the same name while loading rather than
        /// this field.
        /// </summary>
        private string strServerType;
        /// <summary>
        /// The proxy type, name, user, password and port are held in these members from load or
        /// from the proxy dialog until SaveManagedSite writes them. A type of 0 or 6 makes the save
        /// store empty or zero values instead of the held ones.
        /// </summary>
        private int nProxyServerType;
        private System.Windows.Forms.ComboBox ServerType_comboBox;
        private string strProxyServerName = "";
        private string strProxyServerPassword = "";
        private string strProxyServerUserID = "";
        /// <summary>
        /// strCertFile and strKeyFile hold the certificate or key name found while loading a site,
        /// including names returned when older PrivateKeyFile or CertificateFile entries are
        /// imported into the key stores.
        /// </summary>
        private string strCertFile = "";
        private string strKeyFile = "";
        private int nProxyServerPort;
        // Lorbetor objects
        private IConfigManager m_Registry;
        /// <summary>
        /// The FTP subtree of the configuration, used to read the name of the default site and the
        /// default SSH key name.
        /// </summary>
        private IConfigManager m_FTPRegistry;
        // Other globals
        private string strProgramTitle;
        /// <summary>
        /// Its HelpNamespace is set in the constructor to the help file in the install directory;
        /// the designer code attaches help keywords and strings for each control through it.
        /// </summary>
        public System.Windows.Forms.HelpProvider LorbetorHelp;

        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxCompression;

        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox textBoxMinDataPort;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox textBoxBindAddress;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox textBoxPasvPort;
        private System.Windows.Forms.TextBox textBoxMaxDataPort;
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// Raised only after the anonymous handler has written "anonymous" into the user ID, so the
        /// TextChanged event caused by that write does not immediately untick Anonymous Login
        /// again.
        /// </summary>
        private bool AnonymousSelected;
        private System.Windows.Forms.CheckBox checkBoxKeyAuth;
        private System.Windows.Forms.ComboBox comboBoxPPK;
        private string strSiteName;
        /// <summary>
        /// Global default key or certificate name read in SetServerType; the list entry with this
        /// name is starred and preselected.
        /// </summary>
        private string strDefaultKey;
        private System.Windows.Forms.Button Test_button;
        /// <summary>
        /// Created once per form, so every Test click in the same dialog saves to, and later
        /// deletes, the same temporary site key.
        /// </summary>
        private System.Guid m_guidTest = Guid.NewGuid();

        /// <summary>
        /// Session object used only on the Test path, where a session is created, sent script
        /// commands and ended in a finally block.
        /// </summary>
        private IAutomateSessionManager wLorbetor = new IAutomateSessionManager();
        /// <summary>
        /// Password for the older private-key entries, read from the site and passed to the key or
        /// certificate import while loading.
        /// </summary>
        private string strKeyPassword;
        private ILog logger = LogManager.GetLogger<SiteSettingsForm>();

        private System.Windows.Forms.CheckBox MaxXferRate_checkbox;
        private System.Windows.Forms.CheckBox checkBoxAllowCWDErrors;
        private System.Windows.Forms.CheckBox ShowPassword_Checkbox;

        private const int LORBETOR_ERROR_FROM_ROBOFTP = 0;
        private const int LORBETOR_ERROR_SUCCESS = -1;
        private const int LORBETOR_ERROR_NO_SESSION = -2;
        private const int LORBETOR_ERROR_NO_RESPONSE = -3;
        private const int LORBETOR_ERROR_SESSION_EXISTS = -4;
        private const int LORBETOR_ERROR_TIMED_OUT = -5;
        private const int LORBETOR_ERROR_NO_CMD_PENDING = -6;
        private const int LORBETOR_ERROR_CMD_IN_PROGRESS = -7;
        private const int LORBETOR_ERROR_VAR_NOT_FOUND = -8;
        private const int LORBETOR_ERROR_CANNOT_CREATE = -9;
        private const int LORBETOR_ERROR_INTERNAL_FAILURE = -10;
        private const int LORBETOR_ERROR_LICENSE_FAILURE = -11;
        private const int LORBETOR_ERROR_MAX_INSTANCES = -12;

        private const string DEFAULT_SSL_METHOD = "sslv23";
        private const string DEFAULT_SSL_MIN_VERS = "sslv3";
        private const string DEFAULT_SSL_MAX_VERS = "NO_MAX";
        private const string DEFAULT_SSL_CIPHERS = "ALL:@STRENGTH";
        private const UInt32 DEFAULT_SSL_OPTIONS = 0x80000BFF;

        private System.Windows.Forms.NumericUpDown numericRetryDelay;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown numericRetryCount;
        private System.Windows.Forms.Label listTypeLabel;
        private System.Windows.Forms.ComboBox comboBoxListType;
        /// <summary>
        /// Key name used for test saves: the typed site name, a space and the form's GUID, so a
        /// test never writes over the real site's key.
        /// </summary>
        private string TestSiteName { get { return SiteName + " " + m_guidTest; } }

        public string SiteName { get { return SiteName_textBox.Text; } }

        private System.Windows.Forms.TabControl EditSiteTabCtrl;
        private System.Windows.Forms.TabPage editSiteGeneral;
        private System.Windows.Forms.TabPage editSiteSSL;
        private System.Windows.Forms.ComboBox sslMaxVersComboBox;
        private System.Windows.Forms.ComboBox sslMinVersComboBox;
        private System.Windows.Forms.Label labelSslMaxVers;
        private System.Windows.Forms.Label labelSslMinVers;
        private System.Windows.Forms.Label labelSslOptions;
        private System.Windows.Forms.ComboBox SslMethodComboBox;
        private System.Windows.Forms.Label labelSslMethod;
        private System.Windows.Forms.TextBox sslCiphersTextBox;
        private System.Windows.Forms.Label labelSslCiphers;
        private System.Windows.Forms.DataGridView dataGridViewSslOptions;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewSslOptionsName;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewSslOptionsValue;
        private System.Windows.Forms.DataGridViewCheckBoxColumn isEnabledCol;
        private System.Windows.Forms.Button resetSslToDefaults;
        private System.ComponentModel.BackgroundWorker testSiteBGWorker;
        private System.Windows.Forms.CheckBox sslReuseSessionCheckbox;


        /// <summary>
        /// This object is used to populate the site_settings_for combo box.  It is used to track the default, selected key
        /// </summary>
        private class PPKComboBoxItem
        {
            /// <summary>
            /// Marks the entry matching the global default key or certificate. It changes only how
            /// the item is shown and whether SaveManagedSite stores a site-specific name.
            /// </summary>
            private bool m_bDefault;
            private string m_strKey;

            /// <summary>
            /// Basic constructor to initialize the object
            /// </summary>
            /// <param name="key">Keyname of the object.</param>
            /// <param name="bDefault">TRUE if this is the default object.</param>
            public PPKComboBoxItem(string key, bool bDefault)
            {
                m_strKey = key;
                m_bDefault = bDefault;
            }

            /// <summary>
            /// Override of the ToString function to insert an asterisk in front of the default key.
            /// </summary>
            /// <returns>Default object's name with an * character ahead of it.</returns>
            public override string ToString()
            {
                // Example: key "deploy" marked as default displays as "*deploy", while KeyName
                // still returns "deploy", the name that gets saved and compared.
                if (m_bDefault)
                    return "*" + m_strKey;
                else
                    return m_strKey;
            }

            /// <summary>
            /// Object name accessor.
            /// </summary>
            public string KeyName
            {
                get { return m_strKey; }
            }

            /// <summary>
            /// Accessor to determine if this object is the default object.
            /// </summary>
            public bool Default
            {
                get { return m_bDefault; }
            }

            public override bool Equals(object obj)
            {
                // Compares by key name, case-sensitively, against another item or a plain string.
                // This lets SetServerType skip duplicate names through Items.Contains and lets the
                // constructor select an item by assigning a bare key name to SelectedItem.
                if (obj.GetType() == typeof(PPKComboBoxItem))
                    return m_strKey == ((PPKComboBoxItem)obj).KeyName;
                else if (obj.GetType() == typeof(String))
                    return m_strKey == ((String)obj).ToString();
                else
                    return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                // Hashes the key name so that items Equals treats as the same also hash the same.
                return m_strKey.GetHashCode();
            }

        }

        /// <summary>
        /// This is the main form for editing site settings.
        /// </summary>
        /// <param name="registry">Registry access object.</param>
        /// <param name="ProgramTitle">Program's title.</param>
        /// <param name="strEditName">Site name to edit.</param>
        public SiteSettingsForm(IConfigManager registry, string ProgramTitle, string strEditName)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Amazon S3 is added only under an evaluation or enterprise licence. The drop-down
            // grows by one average item height so the extra entry fits: a height of 104 with 8
            // items grows by 13 to 117.
            if (ProcessUtils.IsLicenseEval() || ProcessUtils.IsLicenseEnterprise())
            {
                this.ServerType_comboBox.DropDownHeight +=  (this.ServerType_comboBox.DropDownHeight / this.ServerType_comboBox.Items.Count);
                this.ServerType_comboBox.Items.Add("Amazon S3");
            }


            //
            // Copy Lorbetor object from parent for local use									
            //

            m_Registry = registry;
            // Shared FTP subtree, read for the default site name and the default SSH key name.
            m_FTPRegistry = registry.DescendPath("FTP", true);

            //
            // Copy other globals from parent
            //

            strProgramTitle = ProgramTitle;
            strSiteName = strEditName;

            //
            // Initialize help namespace
            //
            LorbetorHelp.HelpNamespace = m_Registry.InstallDir + "Lorbetor-FTP.chm";

            // Row order matters: SSL_OP_ALL must be first because the grid click handler unticks
            // it through Rows[0]. Column 0 is the enabled flag, column 1 the name, and column 2
            // the hex text that LoadSSLOptionsVal and GetSSLOptionsVal parse after dropping the 0x
            // prefix.
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_ALL", "0x80000BFF");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_MICROSOFT_SESS_ID_BUG", "0x00000001");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NETSCAPE_CHALLENGE_BUG", "0x00000002");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_LEGACY_SERVER_CONNECT", "0x00000004");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NETSCAPE_REUSE_CIPHER_CHANGE_BUG", "0x00000008");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_TLSEXT_PADDING", "0x00000010");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_MICROSOFT_BIG_SSLV3_BUFFER", "0x00000020");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_SAFARI_ECDHE_ECDSA_BUG", "0x00000040");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_SSLEAY_080_CLIENT_DH_BUG", "0x00000080");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_TLS_D5_BUG", "0x00000100");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_TLS_BLOCK_PADDING_BUG", "0x00000200");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_DONT_INSERT_EMPTY_FRAGMENTS", "0x00000800");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_QUERY_MTU", "0x00001000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_COOKIE_EXCHANGE", "0x00002000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_TICKET", "0x00004000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_CISCO_ANYCONNECT", "0x00008000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_SESSION_RESUMPTION_ON_RENEGOTIATION", "0x00010000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_COMPRESSION", "0x00020000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_ALLOW_UNSAFE_LEGACY_RENEGOTIATION", "0x00040000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_SINGLE_ECDH_USE", "0x00080000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_SINGLE_DH_USE", "0x00100000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_CIPHER_SERVER_PREFERENCE", "0x00400000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_TLS_ROLLBACK_BUG", "0x00800000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_SSLv2", "0x01000000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_SSLv3", "0x02000000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_TLSv1", "0x04000000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_TLSv1_2", "0x08000000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NO_TLSv1_1", "0x10000000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NETSCAPE_CA_DN_BUG", "0x20000000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_NETSCAPE_DEMO_CIPHER_CHANGE_BUG", "0x40000000");
            this.dataGridViewSslOptions.Rows.Add(0, "SSL_OP_CRYPTOPRO_TLSEXT_BUG", "0x80000000");

            // Shows sslv23 before any site values load; LoadSslSettings or ResetSslSettings then
            // set the method again from stored or default values.
            SslMethodComboBox.Text = DEFAULT_SSL_METHOD;

            //
            // If we're editing an existing site, show the Site Name textbox
            //

            if (strEditName.Length > 0)
            {
                // The name is made read-only when editing because it is the key under FTPServers
                // that the save writes to, and because the duplicate-name check in SaveManagedSite
                // runs only for new sites.
                this.Text = "Edit Site Settings";

                SiteName_textBox.Text = strEditName;
                SiteName_textBox.ReadOnly = true;

                // The default site is recognised by an exact, case-sensitive match between
                // FTPCurrentServer and the name being edited.
                if (m_FTPRegistry.Read("FTPCurrentServer", "") == strEditName)
                    DefaultSite_checkBox.Checked = true;
                else
                    DefaultSite_checkBox.Checked = false;

                //
                // Get all of the existing field values from the Registry
                //

                registry = m_Registry.DescendPath(@"FTPServers\" + strEditName, false);
                // The registry parameter is reused from here on to point at FTPServers\<name>, so
                // every following Read comes from this site's own values rather than the root.
                IPAddress_textBox.Text = registry.Read("ServerName", "");

                // Get Server Type string
                string strServerType = fromRegistryServerType(registry.Read("ServerType", "FTP"));
                //
                // Some historical values were written out incorrectly, hack to fix them here [temporary!]
                //
                if (strServerType == "FTP (Alternate Standard FTP)")
                    strServerType = "FTP";
                else if (strServerType == "SFTP (FTP + SSH)")
                    strServerType = "SFTP (SSH File Transfer Protocol)";

                // Here, we pick the correct entry from the list in the combo box and
                // adjust other settings in the UI to match the server type we just selected.

                ServerType_comboBox.Text = strServerType;
                // Called directly so control states and the key or certificate list match the
                // stored type. It resets the port, the passive flag and the list type to type
                // defaults, which is why the stored values for those are read only after this
                // call.
                SetServerType(strServerType);

                // Update UI to match setting, if necessary
                if (strServerType.Length > 3)
                {
                    // For SFTP the checkbox means SSH key authentication. SetServerType has just
                    // filled the list with SSH keys, so the stored name can be selected; the
                    // string is matched to a list item through PPKComboBoxItem.Equals.
                    if (strServerType.StartsWith("SFTP"))
                    {
                        if (registry.Read("UseSSHKeyAuth", false))
                        {
                            checkBoxKeyAuth.Checked = true;
                            strKeyFile = registry.Read("SSHKeyFileName", "");
                            // An empty SSHKeyFileName falls back to the PrivateKeyFile path. When
                            // that file exists it is imported into the SSH Keys store with its
                            // saved password, and the name the import returns is used instead of
                            // the path.
                            if( strKeyFile.Length == 0 )
                            {
                                // We're going to freshen up the import data from the old, clunky PRIVATEKEY
                                strKeyFile = registry.Read("PrivateKeyFile", "");
                                if (File.Exists(strKeyFile))
                                {
                                    strKeyPassword = registry.ReadPassword("", "PrivateKeyPassword");
                                    strKeyFile = SSHKeyManagement.ImportKey(strKeyFile, strKeyPassword, m_Registry.DescendPath("SSH Keys"));
                                }
                            }
                            if (strKeyFile.Length > 0)
                                comboBoxPPK.SelectedItem = strKeyFile;
                        }
                    }
                    else if (strServerType.Contains("SSL") || strServerType.Contains("FTPS") ||
                        strServerType.Contains("HTTPS") || strServerType.Contains("TLS"))
                    {
                        // For TLS types a non-zero ForceSSLClientCert turns client certificate use
                        // on; CertFileName names an entry in the SSL Certificates store that the
                        // list was filled from.
                        if (registry.Read("ForceSSLClientCert",0) != 0)
                        {
                            checkBoxKeyAuth.Checked = true;

                            strCertFile = registry.Read("CertFileName","");

                            // With no CertFileName, the CertificateFile and PrivateKeyFile values
                            // are imported into the SSL Certificates store. A failed import is
                            // ignored, and strCertFile then keeps the path that was read, which
                            // the list selection below will try to match.
                            if (strCertFile.Length == 0)
                            {
                                //[legacy]
                                strCertFile = registry.Read("CertificateFile", "");
                                strKeyPassword = registry.ReadPassword("", "PrivateKeyPassword");
                                strKeyFile = registry.Read("PrivateKeyFile", "");

                                try
                                {
                                    strCertFile = SSLCertManagement.ImportCertificate(strCertFile,
                                        strKeyFile, strKeyPassword, m_Registry.DescendPath("SSL Certificates"), false);
                                }
                                catch
                                {
                                    // Do nothing--can prompt user to upload certificate in Edit Site dialog.
                                }
                            }
                            if (strCertFile.Length > 0)
                                comboBoxPPK.SelectedItem = strCertFile;
                        }
                    }
                }
                // The key list is usable only while the authentication box is ticked, the same
                // rule checkBoxKeyAuth_CheckedChanged keeps afterwards.
                comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;

                InitialServerDir_textBox.Text = registry.Read("InitialDirectory","");
                InitialLocalDir_textBox.Text = registry.ReadPath("LocalDirectory", "");
                int temp;
                // The stored port overrides whatever default SetServerType placed in the box; a
                // missing value reads as 21.
                temp = registry.Read("PortNumber", 21);
                FTPPort_textBox.Text = temp.ToString();
                CtrlForData_checkBox.Checked = registry.Read("SSLRestrictIPAddr", true);
                checkBoxAllowCWDErrors.Checked = registry.Read("AllowCWDError", false);
                Timeout_textBox.Text = registry.Read("Timeout",30).ToString();
                UserID_textBox.Text = registry.Read("UserID","");
                // Ticking Anonymous Login runs its handler, which clears both password boxes. The
                // stored password is loaded further down, after this, so it is not wiped by that
                // handler.
                if (UserID_textBox.Text == "anonymous")
                {
                    AnonLogin_checkBox.Checked = true;
                }
                Account_textBox.Text = registry.Read("Account","");

                // A stored rate of 0 means no limit: the checkbox is cleared, the box disabled and
                // set to Unlimited. Any other value, for example 250, ticks the checkbox and shows
                // 250 in the KB/sec box.
                temp = registry.Read("MaxXferRate", 0);
			    if( temp == 0 )
			    {
				    MaxXferRate_checkbox.Checked = false;
				    MaxTransferRate_textBox.Enabled = false;
				    KBperSec_label.Enabled = false;
				    MaxTransferRate_textBox.Text = "Unlimited";
			    }
			    else
			    {
				    MaxXferRate_checkbox.Checked = true;
				    MaxTransferRate_textBox.Enabled = true;
				    KBperSec_label.Enabled = true;
                    MaxTransferRate_textBox.Text = temp.ToString();
                }

                // Setting Checked raises the passive-mode handler, which enables either the
                // passive port box or the bind address and port range. Only the fields belonging
                // to the stored mode are loaded.
                PassiveMode_checkBox.Checked = registry.Read("PassiveMode", true);
                if (PassiveMode_checkBox.Checked)
                {
                    textBoxPasvPort.Text = registry.Read("PasvPort", 0).ToString();
                }
                else
                {
                    textBoxBindAddress.Text = registry.Read("MyIpAddress", "");
                    textBoxMinDataPort.Text = registry.Read("MinDataPort", 0).ToString();
                    textBoxMaxDataPort.Text = registry.Read("MaxDataPort", 0).ToString();
                }

                // IBM host features apply only to type names beginning with FTP, which includes
                // all FTPS entries. For SFTP, HTTP, HTTPS and Amazon S3 the box is disabled and
                // the stored flag is not read.
                if (!strServerType.StartsWith("FTP"))
                    IBMHostFeat_checkBox.Enabled = false;
                else
                    IBMHostFeat_checkBox.Checked = registry.Read("IBMHostFeatures", false);

                // With IBM host features on, retry count and delay stay at their designer values
                // and are disabled; the save then writes a count of 0 and a delay of 1 for such
                // sites.
                if (IBMHostFeat_checkBox.Checked)
                {
                    numericRetryCount.Enabled = false;
                    numericRetryDelay.Enabled = false;
                }
                else
                {
                    numericRetryCount.Value = (decimal)registry.Read("RetryCount", 2);
                    numericRetryDelay.Value = (decimal)registry.Read("RetryDelay", 1);  // default to 1 second
                }

                // We now have a control that can handle all of the negotiable compression levels offered by
                // QuiteRssh. Some 40+ unformatted numbers might be too many to permit ordinary users to understand these
                // types of informatino by number, so what we do here is detect the value we're loading and assign
                // it to one of six rational presets, instead.

                int nNewLevel = registry.Read("SSLCompressionLevel", 0);
                // Any value loaded from the registry is native to QuiteRssh, and will need to be translated to
                // a zlib-compatible -1 to 9 compression level setting.
                if( nNewLevel > 1 )
                {
                    // <= odd #s map to a qz dcl of 1, same value 0 and 1 map to, so we decrement even > 0 numbers
                    nNewLevel = (nNewLevel / 2) + (nNewLevel % 2);
                }
                // Stored levels map back to the six combo entries: 0 and 1 stay as they are,
                // larger values become n/2 rounded up, so 3 gives 2, 5 gives 3, 7 gives 4 and 9
                // gives 5. This reverses the save, which writes index*2-1 for indexes above 0.
                comboBoxCompression.SelectedIndex = nNewLevel;

                // The stored list type is used directly as the combo index: 0 Default, 1 LIST ., 2
                // NLST, 3 LIST, 4 MLSD.
                int lType = registry.Read("ListType", 0);
                comboBoxListType.SelectedIndex = lType;

                bAllowShowPassword = false;

                //Must pass the userid because underlying logic will
                //not store a password for anonymous users.
                string strPassword = registry.ReadPassword(UserID_textBox.Text, "Password", out bAllowShowPassword);
                Password_textBox.Text = strPassword;
                if (!AnonLogin_checkBox.Checked)
                {
                    Verification_textBox.Text = strPassword;
                }

                // Transfer mode is stored as a character code: 'A' (65) selects ASCII, 45 selects
                // EBCDIC, and 'I' (73), which is also the default, or any other value selects
                // Binary.
                switch (registry.Read("XferMode", (int)'I'))
                {
                    case 45:
                        EBCDIC_radioButton.Checked = true;
                        break;
                    case ((int)'A'):
                        ASCII_radioButton.Checked = true;
                        break;
                    default:
                        Binary_radioButton.Checked = true;
                        break;
                }

                // Load Proxy Settings
                nProxyServerType = registry.Read("ProxyServerType", 0);
                strProxyServerName = registry.Read("ProxyServerName", "");
                strProxyServerUserID = registry.Read("ProxyServerUserID", "");
                strProxyServerPassword = registry.ReadPassword(strProxyServerUserID,
                    "ProxyServerPassword");
                nProxyServerPort = registry.Read("ProxyServerPort", 0);
                if( strServerType == "Amazon S3")
                {
                    this.EnableAmazonS3View(true);
                }
                // SSL tab values come from the same site subtree. Missing entries fall back to the
                // converters' defaults through the -1 and DEFAULT_ arguments used in
                // LoadSslSettings.
                LoadSslSettings(registry);

            }
            else // New site--we're not editing an existing one
            {
                this.Text = "Add New Site";
                // Only this branch sets bNewSite, so only new sites get the duplicate-name check
                // in SaveManagedSite.
                bNewSite = true;
                bAllowShowPassword = true;

                // Populate form with appropriate defaults
                comboBoxCompression.Enabled = true;
                comboBoxListType.Enabled = true;
                PassiveMode_checkBox.Checked = true;
                CtrlForData_checkBox.Enabled = true;
                IBMHostFeat_checkBox.Enabled = true;
                ProxySettings_button.Enabled = false;
                EBCDIC_radioButton.Enabled = false;

                // If this is the first site to be added, mark it as the default
                // site.
                if (m_Registry.GetItems("FTPServers").Length == 0)
                    DefaultSite_checkBox.Checked = true;
                else
                    DefaultSite_checkBox.Checked = false;

                // Defaults for the remaining fields
                FTPPort_textBox.Text = "21";
                Timeout_textBox.Text = "30";
                // Selecting FTP moves the combo off its empty selection, which raises
                // ServerType_SelectedIndexChanged and applies the FTP control states through
                // SetServerType.
                ServerType_comboBox.SelectedItem = "FTP";
                comboBoxCompression.SelectedIndex = 0;
                comboBoxListType.SelectedIndex = 0;
                comboBoxPPK.Enabled = false;
                // Client authentication is unavailable for plain FTP; the checkbox keeps the TLS
                // Client Cert label until an SFTP selection relabels it.
                checkBoxKeyAuth.Enabled = false;
                checkBoxKeyAuth.Text = "TLS Client Cert";

                numericRetryCount.Value = 2;
                numericRetryDelay.Value = 1;

                CtrlForData_checkBox.Checked = true;

                // A new site starts with the default SSL tab values; the reuse-session checkbox
                // keeps its designer value of checked.
                ResetSslSettings();
            }
        }

        /// <summary>
        /// Form dispose function to clean up controls.
        /// </summary>
        /// <param name="disposing">TRUE if the object needs to dispose of itself.</param>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container, which owns components created with it such as the
            // image list, before the base form disposes itself.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Converts the selected method string to its enum coded value.
        /// </summary>
        /// <returns>Enum coded value, or -1 if the method is unknown.</returns>
        private int SslMethodToEnumVal()
        {
            // Matching ignores case, so the lower-case list entries match. Codes step by 3: sslv2
            // 0, sslv3 3, tlsv1 6, sslv23 9, tlsv11 12, tlsv12 15; anything else gives -1, which
            // SaveSslSettings replaces with 9.
            String methodName = (String)SslMethodComboBox.SelectedItem;
            if (methodName.Equals("SSLv2", StringComparison.OrdinalIgnoreCase))
                return 0;
            else if (methodName.Equals("SSLv3", StringComparison.OrdinalIgnoreCase))
                return 3;
            else if (methodName.Equals("TLSv1", StringComparison.OrdinalIgnoreCase))
                return 6;
            else if (methodName.Equals("SSLv23", StringComparison.OrdinalIgnoreCase))
                return 9;
            else if (methodName.Equals("TLSv11", StringComparison.OrdinalIgnoreCase))
                return 12;
            else if (methodName.Equals("TLSv12", StringComparison.OrdinalIgnoreCase))
                return 15;
            else
                return -1;
        }

        /// <summary>
        /// Converts an enum coded value to its string representation.
        /// </summary>
        /// <param name="nMethod">Enum value representation.</param>
        private string SslMethodFromEnumVal(int nMethod)
        {
            // Reverse of SslMethodToEnumVal, returning the lower-case names used in the combo
            // list; 9 and any unknown code, including the -1 read for a missing value, give
            // sslv23.
            switch (nMethod)
            {
                case 0: return "sslv2";
                case 3: return "sslv3";
                case 6: return "tlsv1";
                case 9: return DEFAULT_SSL_METHOD;
                case 12: return "tlsv11";
                case 15: return "tlsv12";
                default: return DEFAULT_SSL_METHOD;
            }
        }

        /// <summary>
        /// Converts a version string to the SQIFORM compatible value.
        /// </summary>
        /// <param name="version">Version string in the form SSLvx or TLSvx</param>
        private int SslVersionToEnumVal(String version)
        {
            // Maps version names to two-byte codes, for example sslv3 0x300 and tlsv12 0x303;
            // NO_MAX gives 0xffff and an unrecognised string -1, which SaveSslSettings replaces
            // with a fallback.
            if (version.Equals("SSLv2", StringComparison.OrdinalIgnoreCase))
                return 0x200;
            else if (version.Equals("SSLv3", StringComparison.OrdinalIgnoreCase))
                return 0x300;
            else if (version.Equals("TLSv1", StringComparison.OrdinalIgnoreCase))
                return 0x301;
            else if (version.Equals("TLSv11", StringComparison.OrdinalIgnoreCase))
                return 0x302;
            else if (version.Equals("TLSv12", StringComparison.OrdinalIgnoreCase))
                return 0x303;
            else if (version.Equals("NO_MAX", StringComparison.OrdinalIgnoreCase))
                return 0xffff;
            else
                return -1;
        }

         /// <summary>
         /// Helper function to extract a version string from an enum value.
        /// </summary>
        /// <param name="nVersion">Enum version in decimal representation.</param>
        /// <returns>NO_MAX for invalid, else SSLvX or TLSv1X</returns>
        private String SslVersionFromEnumVal(Int32 nVersion, bool isMin)
        {
            // Unknown codes, including the -1 read for a missing value, fall back by role: sslv3
            // for the minimum and NO_MAX for the maximum. The code 0xffff gives NO_MAX in both
            // roles.
            switch (nVersion)
            {
                case (0x200):
                    return "sslv2";
                case (0x300):
                    return "sslv3";
                case (0x301):
                    return "tlsv1";
                case (0x302):
                    return "tlsv11";
                case (0x303):
                    return "tlsv12";
                case (0xffff):
                    return DEFAULT_SSL_MAX_VERS;
                default:
                    return isMin ? DEFAULT_SSL_MIN_VERS : DEFAULT_SSL_MAX_VERS;
            }
        }

        /// <summary>
        /// Helper function to load SSL settings into the page controls.
        /// </summary>
        /// <param name="registry">Config registry object.</param>
        private void LoadSslSettings(IConfigManager registry)
        {
            // Each Read default is chosen so a missing setting lands on the matching converter's
            // fallback; for example, an absent SSLMinVersion reads -1 and shows sslv3.
            SslMethodComboBox.Text = SslMethodFromEnumVal(registry.Read("SSLMethod", -1));
            sslMinVersComboBox.Text = SslVersionFromEnumVal(registry.Read("SSLMinVersion", -1), true);
            sslMaxVersComboBox.Text = SslVersionFromEnumVal(registry.Read("SSLMaxVersion", -1), false);
            sslCiphersTextBox.Text = registry.Read("SSLCiphers", DEFAULT_SSL_CIPHERS);
            LoadSSLOptionsVal(registry.Read("SSLOptions", DEFAULT_SSL_OPTIONS));
            sslReuseSessionCheckbox.Checked = registry.Read("SSLReuseSession", true);
        }

        /// <summary>
        /// Save the SSL settings to the registry.
        /// </summary>
        /// <param name="registry">Config registry object.</param>
        private void SaveSslSettings(IConfigManager registry)
        {
            // Decides from the server type text whether the SSL tab is written at all. For FTP,
            // SFTP, HTTP and Amazon S3 nothing is written here and any SSL values already in the
            // key are left as they are.
            bool sslEnabled = ServerType_comboBox.SelectedItem.ToString().Contains("SSL") ||
                ServerType_comboBox.SelectedItem.ToString().Contains("FTPS") ||
                ServerType_comboBox.SelectedItem.ToString().Contains("HTTPS") ||
                ServerType_comboBox.SelectedItem.ToString().Contains("TLS");

            if (sslEnabled)
            {
                int deflt = 9; // SSLvx23
                int temp = SslMethodToEnumVal();
                // An unrecognised method (-1) is stored as 9, the sslv23 code.
                registry.Write<int>("SSLMethod", temp >= 0 ? temp : deflt);

                // The options mask is the OR of every ticked grid row, computed by
                // GetSSLOptionsVal.
                registry.Write<UInt32>("SSLOptions", GetSSLOptionsVal());
                registry.Write<String>("SSLCiphers", sslCiphersTextBox.Text);

                deflt = SslVersionToEnumVal("sslv3");
                // An unmatched minimum is stored as 0x300 (sslv3) and an unmatched maximum as
                // 0xffff (NO_MAX), the same fallbacks the load path uses.
                temp = SslVersionToEnumVal((String)sslMinVersComboBox.SelectedItem);
                registry.Write("SSLMinVersion", temp >= 0 ? temp : deflt);

                deflt = SslVersionToEnumVal("NO_MAX");
                temp = SslVersionToEnumVal((String)sslMaxVersComboBox.SelectedItem);
                registry.Write("SSLMaxVersion", temp >= 0 ? temp : deflt);

                registry.Write("SSLReuseSession", sslReuseSessionCheckbox.Checked);
            }
        }

        /// <summary>
        /// Helper function to load the SSL options values into the table box.
        /// </summary>
        /// <param name="val">Bitfield value of the options.</param>
        private void LoadSSLOptionsVal(UInt32 val)
        {
            // A row is ticked only when all of its bits are present in val, not merely some. With
            // 0x80000BFF the SSL_OP_ALL row and the 0x00000001, 0x00000800 and 0x80000000 rows are
            // ticked, while the 0x00001000 row is not.
            for (int i = 0; i < dataGridViewSslOptions.RowCount; i++)
            {
                UInt32 temp;

                // Column 2 holds text such as "0x00000010"; the first two characters are dropped
                // and the rest parsed as hex. A row that fails to parse is left as it was.
                bool isNumber = UInt32.TryParse(dataGridViewSslOptions.Rows[i].Cells[2].Value.ToString().Substring("0x".Length),
                    System.Globalization.NumberStyles.HexNumber, null, out temp);
                

                if (isNumber)
                {
                    if ((temp & val) == temp)
                    {
                        // The strings "1" and "0" match the check column's TrueValue and
                        // FalseValue, and GetSSLOptionsVal and the click handler compare against
                        // these same strings.
                        dataGridViewSslOptions.Rows[i].Cells[0].Value = "1";
                    }
                    else
                    {
                        dataGridViewSslOptions.Rows[i].Cells[0].Value = "0";
                    }
                }
            }
        }

        /// <summary>
        /// Helper function to return the values of the loaded SSL options.
        /// </summary>
        /// <returns>Bitfield value of the enabled options.</returns>
        private UInt32 GetSSLOptionsVal()
        {
            // Combines ticked rows with bitwise OR, so overlapping rows do not add twice:
            // SSL_OP_ALL together with the 0x00000001 row still gives 0x80000BFF.
            UInt32 val = 0;
            for (int i = 0; i < dataGridViewSslOptions.RowCount; i++)
            {
                UInt32 temp;
                bool isNumber = UInt32.TryParse(dataGridViewSslOptions.Rows[i].Cells[2].Value.ToString().Substring("0x".Length),
                    System.Globalization.NumberStyles.HexNumber, null, out temp);

                // ToString lets the check handle both the integer 0 put in the cells when rows are
                // added and the "0" or "1" strings written later.
                if (isNumber && dataGridViewSslOptions.Rows[i].Cells[0].Value.ToString() == "1")
                {
                    val |= temp;
                }
            }

            return val;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteSettingsForm));
            this.SiteName_textBox = new System.Windows.Forms.TextBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.OK_button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.DefaultSite_checkBox = new System.Windows.Forms.CheckBox();
            this.AnonLogin_checkBox = new System.Windows.Forms.CheckBox();
            this.UserID_textBox = new System.Windows.Forms.TextBox();
            this.Password_textBox = new System.Windows.Forms.TextBox();
            this.Verification_textBox = new System.Windows.Forms.TextBox();
            this.Account_textBox = new System.Windows.Forms.TextBox();
            this.IPAddress_textBox = new System.Windows.Forms.TextBox();
            this.ServerType_comboBox = new System.Windows.Forms.ComboBox();
            this.InitialServerDir_textBox = new System.Windows.Forms.TextBox();
            this.InitialLocalDir_button = new System.Windows.Forms.Button();
            this.InitialLocalDir_textBox = new System.Windows.Forms.TextBox();
            this.MaxTransferRate_textBox = new System.Windows.Forms.TextBox();
            this.Settings_groupBox = new System.Windows.Forms.GroupBox();
            this.listTypeLabel = new System.Windows.Forms.Label();
            this.comboBoxListType = new System.Windows.Forms.ComboBox();
            this.numericRetryDelay = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.numericRetryCount = new System.Windows.Forms.NumericUpDown();
            this.checkBoxAllowCWDErrors = new System.Windows.Forms.CheckBox();
            this.textBoxPasvPort = new System.Windows.Forms.TextBox();
            this.textBoxMaxDataPort = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.textBoxMinDataPort = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.textBoxBindAddress = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.Timeout_textBox = new System.Windows.Forms.TextBox();
            this.FTPPort_textBox = new System.Windows.Forms.TextBox();
            this.IBMHostFeat_checkBox = new System.Windows.Forms.CheckBox();
            this.CtrlForData_checkBox = new System.Windows.Forms.CheckBox();
            this.PassiveMode_checkBox = new System.Windows.Forms.CheckBox();
            this.TransferMode_groupBox = new System.Windows.Forms.GroupBox();
            this.EBCDIC_radioButton = new System.Windows.Forms.RadioButton();
            this.Binary_radioButton = new System.Windows.Forms.RadioButton();
            this.ASCII_radioButton = new System.Windows.Forms.RadioButton();
            this.ProxySettings_button = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.serverUrlLabel = new System.Windows.Forms.Label();
            this.userIdLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.verificationLabel = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.KBperSec_label = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.LorbetorHelp = new System.Windows.Forms.HelpProvider();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxCompression = new System.Windows.Forms.ComboBox();
            this.checkBoxKeyAuth = new System.Windows.Forms.CheckBox();
            this.comboBoxPPK = new System.Windows.Forms.ComboBox();
            this.MaxXferRate_checkbox = new System.Windows.Forms.CheckBox();
            this.ShowPassword_Checkbox = new System.Windows.Forms.CheckBox();
            this.Test_button = new System.Windows.Forms.Button();
            this.EditSiteTabCtrl = new System.Windows.Forms.TabControl();
            this.editSiteGeneral = new System.Windows.Forms.TabPage();
            this.editSiteSSL = new System.Windows.Forms.TabPage();
            this.sslReuseSessionCheckbox = new System.Windows.Forms.CheckBox();
            this.resetSslToDefaults = new System.Windows.Forms.Button();
            this.dataGridViewSslOptions = new System.Windows.Forms.DataGridView();
            this.isEnabledCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewSslOptionsName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewSslOptionsValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sslCiphersTextBox = new System.Windows.Forms.TextBox();
            this.labelSslCiphers = new System.Windows.Forms.Label();
            this.sslMaxVersComboBox = new System.Windows.Forms.ComboBox();
            this.sslMinVersComboBox = new System.Windows.Forms.ComboBox();
            this.labelSslMaxVers = new System.Windows.Forms.Label();
            this.labelSslMinVers = new System.Windows.Forms.Label();
            this.labelSslOptions = new System.Windows.Forms.Label();
            this.SslMethodComboBox = new System.Windows.Forms.ComboBox();
            this.labelSslMethod = new System.Windows.Forms.Label();
            this.testSiteBGWorker = new System.ComponentModel.BackgroundWorker();
            this.Settings_groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericRetryDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRetryCount)).BeginInit();
            this.TransferMode_groupBox.SuspendLayout();
            this.EditSiteTabCtrl.SuspendLayout();
            this.editSiteGeneral.SuspendLayout();
            this.editSiteSSL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSslOptions)).BeginInit();
            this.SuspendLayout();
            // 
            // SiteName_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.SiteName_textBox, "Cfg_Servers_Site_Name.htm");
            this.LorbetorHelp.SetHelpNavigator(this.SiteName_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.SiteName_textBox, resources.GetString("SiteName_textBox.HelpString"));
            this.SiteName_textBox.Location = new System.Drawing.Point(17, 31);
            this.SiteName_textBox.Name = "SiteName_textBox";
            this.LorbetorHelp.SetShowHelp(this.SiteName_textBox, true);
            this.SiteName_textBox.Size = new System.Drawing.Size(266, 20);
            this.SiteName_textBox.TabIndex = 1;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // OK_button
            // 
            this.OK_button.Location = new System.Drawing.Point(65, 631);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(125, 33);
            this.OK_button.TabIndex = 60;
            this.OK_button.Text = "OK";
            this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
            // 
            // Cancel_button
            // 
            this.Cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel_button.Location = new System.Drawing.Point(360, 631);
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.Size = new System.Drawing.Size(125, 33);
            this.Cancel_button.TabIndex = 62;
            this.Cancel_button.Text = "Cancel";
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // DefaultSite_checkBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.DefaultSite_checkBox, "Cfg_Servers_Use_as_Default.htm");
            this.LorbetorHelp.SetHelpNavigator(this.DefaultSite_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.DefaultSite_checkBox, "Manage Sites: Default Site - This control permits you to specify this site to the " +
        "default site used in the FTPLOGON script command.");
            this.DefaultSite_checkBox.Location = new System.Drawing.Point(184, 5);
            this.DefaultSite_checkBox.Name = "DefaultSite_checkBox";
            this.LorbetorHelp.SetShowHelp(this.DefaultSite_checkBox, true);
            this.DefaultSite_checkBox.Size = new System.Drawing.Size(217, 27);
            this.DefaultSite_checkBox.TabIndex = 2;
            this.DefaultSite_checkBox.Text = "Default Site";
            // 
            // AnonLogin_checkBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.AnonLogin_checkBox, "Cfg_Servers_Anonymous_Logon.htm");
            this.LorbetorHelp.SetHelpNavigator(this.AnonLogin_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.AnonLogin_checkBox, resources.GetString("AnonLogin_checkBox.HelpString"));
            this.AnonLogin_checkBox.Location = new System.Drawing.Point(292, 33);
            this.AnonLogin_checkBox.Name = "AnonLogin_checkBox";
            this.LorbetorHelp.SetShowHelp(this.AnonLogin_checkBox, true);
            this.AnonLogin_checkBox.Size = new System.Drawing.Size(217, 27);
            this.AnonLogin_checkBox.TabIndex = 9;
            this.AnonLogin_checkBox.Text = "Anonymous Login";
            this.AnonLogin_checkBox.CheckedChanged += new System.EventHandler(this.AnonLogin_CheckedChanged);
            // 
            // UserID_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.UserID_textBox, "Cfg_Servers_User_ID.htm");
            this.LorbetorHelp.SetHelpNavigator(this.UserID_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.UserID_textBox, "Manage Sites: User ID - This control permits you to specify your user name for th" +
        "is FTP site.");
            this.UserID_textBox.Location = new System.Drawing.Point(292, 91);
            this.UserID_textBox.Name = "UserID_textBox";
            this.LorbetorHelp.SetShowHelp(this.UserID_textBox, true);
            this.UserID_textBox.Size = new System.Drawing.Size(216, 20);
            this.UserID_textBox.TabIndex = 5;
            this.UserID_textBox.TextChanged += new System.EventHandler(this.UserID_textBox_TextChanged);
            // 
            // Password_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.Password_textBox, "Cfg_Servers_Password_Email_Address.htm");
            this.LorbetorHelp.SetHelpNavigator(this.Password_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.Password_textBox, "Manage Sites: Password/E-mail Address - This control permits you to specify your" +
        " password for this FTP site. f you are using an anonymous logon, typically you u" +
        "se your e-mail address as the password.");
            this.Password_textBox.Location = new System.Drawing.Point(292, 151);
            this.Password_textBox.Name = "Password_textBox";
            this.Password_textBox.PasswordChar = '*';
            this.LorbetorHelp.SetShowHelp(this.Password_textBox, true);
            this.Password_textBox.Size = new System.Drawing.Size(216, 20);
            this.Password_textBox.TabIndex = 6;
            // 
            // Verification_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.Verification_textBox, "Cfg_Servers_Verification.htm");
            this.LorbetorHelp.SetHelpNavigator(this.Verification_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.Verification_textBox, "Manage Sites: Verification - This control is used to verify the password that you" +
        " entered. Retype the password exactly as you did in the preceding control.");
            this.Verification_textBox.Location = new System.Drawing.Point(292, 209);
            this.Verification_textBox.Name = "Verification_textBox";
            this.Verification_textBox.PasswordChar = '*';
            this.LorbetorHelp.SetShowHelp(this.Verification_textBox, true);
            this.Verification_textBox.Size = new System.Drawing.Size(216, 20);
            this.Verification_textBox.TabIndex = 7;
            // 
            // Account_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.Account_textBox, "Cfg_Servers_Account.htm");
            this.LorbetorHelp.SetHelpNavigator(this.Account_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.Account_textBox, "Manage Sites: Account - This control permits you to specify an account name assoc" +
        "iated with this FTP site. Not all sites require that an account be specified. ");
            this.Account_textBox.Location = new System.Drawing.Point(292, 267);
            this.Account_textBox.Name = "Account_textBox";
            this.LorbetorHelp.SetShowHelp(this.Account_textBox, true);
            this.Account_textBox.Size = new System.Drawing.Size(216, 20);
            this.Account_textBox.TabIndex = 8;
            // 
            // IPAddress_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.IPAddress_textBox, "Cfg_Servers_Server_Name_IP_Address.htm");
            this.LorbetorHelp.SetHelpNavigator(this.IPAddress_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.IPAddress_textBox, "IP address to use with the PORT command for active mode data transfers.");
            this.IPAddress_textBox.Location = new System.Drawing.Point(17, 91);
            this.IPAddress_textBox.Name = "IPAddress_textBox";
            this.LorbetorHelp.SetShowHelp(this.IPAddress_textBox, true);
            this.IPAddress_textBox.Size = new System.Drawing.Size(266, 20);
            this.IPAddress_textBox.TabIndex = 3;
            // 
            // ServerType_comboBox
            // 
            this.ServerType_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LorbetorHelp.SetHelpKeyword(this.ServerType_comboBox, "Cfg_Servers_Server_Type.htm");
            this.LorbetorHelp.SetHelpNavigator(this.ServerType_comboBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.ServerType_comboBox, "Manage Sites: Server Type - This control permits you to specify type of server u" +
        "sed by this site. The choices are:");
            this.ServerType_comboBox.Items.AddRange(new object[] {
            "FTP",
            "FTPS (FTP + TLS) Control + data",
            "FTPS (FTP + TLS) Control only",
            "FTPS (FTP + TLS) Data only",
            "FTPS (FTP + Implicit TLS)",
            "SFTP (SSH File Transfer Protocol)",
            "HTTP",
            "HTTPS"});
            this.ServerType_comboBox.Location = new System.Drawing.Point(17, 151);
            this.ServerType_comboBox.Name = "ServerType_comboBox";
            this.LorbetorHelp.SetShowHelp(this.ServerType_comboBox, true);
            this.ServerType_comboBox.Size = new System.Drawing.Size(266, 21);
            this.ServerType_comboBox.TabIndex = 4;
            this.ServerType_comboBox.SelectedIndexChanged += new System.EventHandler(this.ServerType_SelectedIndexChanged);
            // 
            // InitialServerDir_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.InitialServerDir_textBox, "Cfg_Servers_Initial_Directory.htm");
            this.LorbetorHelp.SetHelpNavigator(this.InitialServerDir_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.InitialServerDir_textBox, "Manage Sites: Initial Directory - This control permits you to specify an FTP sit" +
        "e directory to set as the default directory (current working directory) upon a s" +
        "uccessful logon. ");
            this.InitialServerDir_textBox.Location = new System.Drawing.Point(17, 268);
            this.InitialServerDir_textBox.Name = "InitialServerDir_textBox";
            this.LorbetorHelp.SetShowHelp(this.InitialServerDir_textBox, true);
            this.InitialServerDir_textBox.Size = new System.Drawing.Size(266, 20);
            this.InitialServerDir_textBox.TabIndex = 11;
            // 
            // InitialLocalDir_button
            // 
            this.LorbetorHelp.SetHelpKeyword(this.InitialLocalDir_button, "Cfg_FTP_Local_Directory.htm");
            this.LorbetorHelp.SetHelpNavigator(this.InitialLocalDir_button, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.InitialLocalDir_button, "Cfg_FTP_Local_Directory.htm");
            this.InitialLocalDir_button.Image = ((System.Drawing.Image)(resources.GetObject("InitialLocalDir_button.Image")));
            this.InitialLocalDir_button.Location = new System.Drawing.Point(259, 328);
            this.InitialLocalDir_button.Name = "InitialLocalDir_button";
            this.LorbetorHelp.SetShowHelp(this.InitialLocalDir_button, true);
            this.InitialLocalDir_button.Size = new System.Drawing.Size(25, 25);
            this.InitialLocalDir_button.TabIndex = 13;
            this.InitialLocalDir_button.Click += new System.EventHandler(this.InitialLocalDir_button_Click);
            // 
            // InitialLocalDir_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.InitialLocalDir_textBox, "Cfg_FTP_Local_Directory.htm");
            this.LorbetorHelp.SetHelpNavigator(this.InitialLocalDir_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.InitialLocalDir_textBox, "Manage Sites: Initial Local Folder - This control permits you to specify the loc" +
        "al folder to set as the active (current) folder upon a successful log on. ");
            this.InitialLocalDir_textBox.Location = new System.Drawing.Point(17, 329);
            this.InitialLocalDir_textBox.Name = "InitialLocalDir_textBox";
            this.LorbetorHelp.SetShowHelp(this.InitialLocalDir_textBox, true);
            this.InitialLocalDir_textBox.Size = new System.Drawing.Size(224, 20);
            this.InitialLocalDir_textBox.TabIndex = 12;
            // 
            // MaxTransferRate_textBox
            // 
            this.MaxTransferRate_textBox.Enabled = false;
            this.LorbetorHelp.SetHelpKeyword(this.MaxTransferRate_textBox, "Cfg_Servers_Maximum_Transfer_Rate.htm");
            this.LorbetorHelp.SetHelpNavigator(this.MaxTransferRate_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.MaxTransferRate_textBox, resources.GetString("MaxTransferRate_textBox.HelpString"));
            this.MaxTransferRate_textBox.Location = new System.Drawing.Point(324, 329);
            this.MaxTransferRate_textBox.Name = "MaxTransferRate_textBox";
            this.LorbetorHelp.SetShowHelp(this.MaxTransferRate_textBox, true);
            this.MaxTransferRate_textBox.Size = new System.Drawing.Size(74, 20);
            this.MaxTransferRate_textBox.TabIndex = 15;
            this.MaxTransferRate_textBox.Text = "Unlimited";
            // 
            // Settings_groupBox
            // 
            this.Settings_groupBox.Controls.Add(this.listTypeLabel);
            this.Settings_groupBox.Controls.Add(this.comboBoxListType);
            this.Settings_groupBox.Controls.Add(this.numericRetryDelay);
            this.Settings_groupBox.Controls.Add(this.label18);
            this.Settings_groupBox.Controls.Add(this.label17);
            this.Settings_groupBox.Controls.Add(this.numericRetryCount);
            this.Settings_groupBox.Controls.Add(this.checkBoxAllowCWDErrors);
            this.Settings_groupBox.Controls.Add(this.textBoxPasvPort);
            this.Settings_groupBox.Controls.Add(this.textBoxMaxDataPort);
            this.Settings_groupBox.Controls.Add(this.label16);
            this.Settings_groupBox.Controls.Add(this.textBoxMinDataPort);
            this.Settings_groupBox.Controls.Add(this.label14);
            this.Settings_groupBox.Controls.Add(this.textBoxBindAddress);
            this.Settings_groupBox.Controls.Add(this.label11);
            this.Settings_groupBox.Controls.Add(this.label15);
            this.Settings_groupBox.Controls.Add(this.label13);
            this.Settings_groupBox.Controls.Add(this.label12);
            this.Settings_groupBox.Controls.Add(this.Timeout_textBox);
            this.Settings_groupBox.Controls.Add(this.FTPPort_textBox);
            this.Settings_groupBox.Controls.Add(this.IBMHostFeat_checkBox);
            this.Settings_groupBox.Controls.Add(this.CtrlForData_checkBox);
            this.Settings_groupBox.Controls.Add(this.PassiveMode_checkBox);
            this.Settings_groupBox.Location = new System.Drawing.Point(17, 363);
            this.Settings_groupBox.Name = "Settings_groupBox";
            this.Settings_groupBox.Size = new System.Drawing.Size(277, 223);
            this.Settings_groupBox.TabIndex = 55;
            this.Settings_groupBox.TabStop = false;
            this.Settings_groupBox.Text = "Settings";
            // 
            // listTypeLabel
            // 
            this.listTypeLabel.AutoSize = true;
            this.listTypeLabel.Location = new System.Drawing.Point(12, 199);
            this.listTypeLabel.Name = "listTypeLabel";
            this.listTypeLabel.Size = new System.Drawing.Size(50, 13);
            this.listTypeLabel.TabIndex = 72;
            this.listTypeLabel.Text = "List Type";
            // 
            // comboBoxListType
            // 
            this.comboBoxListType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxListType.FormattingEnabled = true;
            this.LorbetorHelp.SetHelpString(this.comboBoxListType, "Override default remote directory listing command (FTP and FTPS only). Refer to FT" +
        "PLOGON command documentation for more information.");
            this.comboBoxListType.Items.AddRange(new object[] {
            "Default",
            "LIST .",
            "NLST",
            "LIST",
            "MLSD"});
            this.comboBoxListType.Location = new System.Drawing.Point(79, 196);
            this.comboBoxListType.Name = "comboBoxListType";
            this.LorbetorHelp.SetShowHelp(this.comboBoxListType, true);
            this.comboBoxListType.Size = new System.Drawing.Size(106, 21);
            this.comboBoxListType.TabIndex = 71;
            // 
            // numericRetryDelay
            // 
            this.LorbetorHelp.SetHelpString(this.numericRetryDelay, "How many seconds to wait before retrying.");
            this.numericRetryDelay.Location = new System.Drawing.Point(199, 160);
            this.numericRetryDelay.Name = "numericRetryDelay";
            this.LorbetorHelp.SetShowHelp(this.numericRetryDelay, true);
            this.numericRetryDelay.Size = new System.Drawing.Size(67, 20);
            this.numericRetryDelay.TabIndex = 70;
            this.numericRetryDelay.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(135, 162);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(62, 13);
            this.label18.TabIndex = 69;
            this.label18.Text = "Retry Delay";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(12, 162);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(63, 13);
            this.label17.TabIndex = 68;
            this.label17.Text = "Retry Count";
            // 
            // numericRetryCount
            // 
            this.LorbetorHelp.SetHelpString(this.numericRetryCount, "How many times to retry an action before giving up and returning an error.");
            this.numericRetryCount.Location = new System.Drawing.Point(79, 160);
            this.numericRetryCount.Name = "numericRetryCount";
            this.LorbetorHelp.SetShowHelp(this.numericRetryCount, true);
            this.numericRetryCount.Size = new System.Drawing.Size(55, 20);
            this.numericRetryCount.TabIndex = 67;
            // 
            // checkBoxAllowCWDErrors
            // 
            this.LorbetorHelp.SetHelpKeyword(this.checkBoxAllowCWDErrors, "FTP_Client_IBM_Host_Features.htm");
            this.LorbetorHelp.SetHelpNavigator(this.checkBoxAllowCWDErrors, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.checkBoxAllowCWDErrors, "Manage Sites: Check this to allow changing into directories whose existance canno" +
        "t be verified (SFTP and HTTP only)");
            this.checkBoxAllowCWDErrors.Location = new System.Drawing.Point(189, 131);
            this.checkBoxAllowCWDErrors.Name = "checkBoxAllowCWDErrors";
            this.LorbetorHelp.SetShowHelp(this.checkBoxAllowCWDErrors, true);
            this.checkBoxAllowCWDErrors.Size = new System.Drawing.Size(84, 27);
            this.checkBoxAllowCWDErrors.TabIndex = 66;
            this.checkBoxAllowCWDErrors.Text = "CWD Errors";
            // 
            // textBoxPasvPort
            // 
            this.textBoxPasvPort.Location = new System.Drawing.Point(9, 134);
            this.textBoxPasvPort.Name = "textBoxPasvPort";
            this.textBoxPasvPort.Size = new System.Drawing.Size(77, 20);
            this.textBoxPasvPort.TabIndex = 21;
            // 
            // textBoxMaxDataPort
            // 
            this.LorbetorHelp.SetHelpString(this.textBoxMaxDataPort, "Maximum port numbers to use with the PORT command for active mode data transfers." +
        "");
            this.textBoxMaxDataPort.Location = new System.Drawing.Point(202, 82);
            this.textBoxMaxDataPort.Name = "textBoxMaxDataPort";
            this.LorbetorHelp.SetShowHelp(this.textBoxMaxDataPort, true);
            this.textBoxMaxDataPort.Size = new System.Drawing.Size(66, 20);
            this.textBoxMaxDataPort.TabIndex = 20;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(178, 78);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(15, 20);
            this.label16.TabIndex = 65;
            this.label16.Text = "-";
            // 
            // textBoxMinDataPort
            // 
            this.LorbetorHelp.SetHelpString(this.textBoxMinDataPort, "Minimum port number to use with the PORT command for active mode data transfers." +
        "");
            this.textBoxMinDataPort.Location = new System.Drawing.Point(97, 82);
            this.textBoxMinDataPort.Name = "textBoxMinDataPort";
            this.LorbetorHelp.SetShowHelp(this.textBoxMinDataPort, true);
            this.textBoxMinDataPort.Size = new System.Drawing.Size(72, 20);
            this.textBoxMinDataPort.TabIndex = 19;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(7, 85);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(64, 13);
            this.label14.TabIndex = 63;
            this.label14.Text = "Port Range:";
            // 
            // textBoxBindAddress
            // 
            this.textBoxBindAddress.Location = new System.Drawing.Point(105, 47);
            this.textBoxBindAddress.Name = "textBoxBindAddress";
            this.textBoxBindAddress.Size = new System.Drawing.Size(164, 20);
            this.textBoxBindAddress.TabIndex = 18;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(7, 52);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(78, 13);
            this.label11.TabIndex = 61;
            this.label11.Text = "My IP Address:";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(7, 112);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(79, 13);
            this.label15.TabIndex = 60;
            this.label15.Text = "Pasv Data Port";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(157, 20);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(48, 13);
            this.label13.TabIndex = 57;
            this.label13.Text = "Timeout:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 20);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(72, 13);
            this.label12.TabIndex = 56;
            this.label12.Text = "Connect Port:";
            // 
            // Timeout_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.Timeout_textBox, "Cfg_Servers_Time_out.htm");
            this.LorbetorHelp.SetHelpNavigator(this.Timeout_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.Timeout_textBox, resources.GetString("Timeout_textBox.HelpString"));
            this.Timeout_textBox.Location = new System.Drawing.Point(217, 17);
            this.Timeout_textBox.Name = "Timeout_textBox";
            this.LorbetorHelp.SetShowHelp(this.Timeout_textBox, true);
            this.Timeout_textBox.Size = new System.Drawing.Size(51, 20);
            this.Timeout_textBox.TabIndex = 17;
            // 
            // FTPPort_textBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.FTPPort_textBox, "Cfg_Servers_FTP_Port.htm");
            this.LorbetorHelp.SetHelpNavigator(this.FTPPort_textBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.FTPPort_textBox, resources.GetString("FTPPort_textBox.HelpString"));
            this.FTPPort_textBox.Location = new System.Drawing.Point(105, 17);
            this.FTPPort_textBox.Name = "FTPPort_textBox";
            this.LorbetorHelp.SetShowHelp(this.FTPPort_textBox, true);
            this.FTPPort_textBox.Size = new System.Drawing.Size(51, 20);
            this.FTPPort_textBox.TabIndex = 16;
            // 
            // IBMHostFeat_checkBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.IBMHostFeat_checkBox, "FTP_Client_IBM_Host_Features.htm");
            this.LorbetorHelp.SetHelpNavigator(this.IBMHostFeat_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.IBMHostFeat_checkBox, "Manage Sites: IBM Host Features - Check this control if you wish to enable certai" +
        "n features of Lorbetor-FTP when connecting to FTP sites hosted by IBM host (mainfram" +
        "e) computers (e.g., an MVS system). ");
            this.IBMHostFeat_checkBox.Location = new System.Drawing.Point(191, 106);
            this.IBMHostFeat_checkBox.Name = "IBMHostFeat_checkBox";
            this.LorbetorHelp.SetShowHelp(this.IBMHostFeat_checkBox, true);
            this.IBMHostFeat_checkBox.Size = new System.Drawing.Size(82, 27);
            this.IBMHostFeat_checkBox.TabIndex = 24;
            this.IBMHostFeat_checkBox.Text = "IBM Host";
            this.IBMHostFeat_checkBox.CheckedChanged += new System.EventHandler(this.IBMHostFeat_CheckedChanged);
            // 
            // CtrlForData_checkBox
            // 
            this.CtrlForData_checkBox.Checked = true;
            this.CtrlForData_checkBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.LorbetorHelp.SetHelpKeyword(this.CtrlForData_checkBox, "Server_Use_Ctrl_For_Data.htm");
            this.LorbetorHelp.SetHelpNavigator(this.CtrlForData_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.CtrlForData_checkBox, resources.GetString("CtrlForData_checkBox.HelpString"));
            this.CtrlForData_checkBox.Location = new System.Drawing.Point(92, 131);
            this.CtrlForData_checkBox.Name = "CtrlForData_checkBox";
            this.LorbetorHelp.SetShowHelp(this.CtrlForData_checkBox, true);
            this.CtrlForData_checkBox.Size = new System.Drawing.Size(105, 27);
            this.CtrlForData_checkBox.TabIndex = 23;
            this.CtrlForData_checkBox.Text = "Restrict Data IP";
            // 
            // PassiveMode_checkBox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.PassiveMode_checkBox, "FTP_Client_Passive.htm");
            this.LorbetorHelp.SetHelpNavigator(this.PassiveMode_checkBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.PassiveMode_checkBox, resources.GetString("PassiveMode_checkBox.HelpString"));
            this.PassiveMode_checkBox.Location = new System.Drawing.Point(92, 106);
            this.PassiveMode_checkBox.Name = "PassiveMode_checkBox";
            this.LorbetorHelp.SetShowHelp(this.PassiveMode_checkBox, true);
            this.PassiveMode_checkBox.Size = new System.Drawing.Size(93, 27);
            this.PassiveMode_checkBox.TabIndex = 22;
            this.PassiveMode_checkBox.Text = "Passive Mode";
            this.PassiveMode_checkBox.CheckedChanged += new System.EventHandler(this.PassiveMode_checkBox_CheckedChanged);
            // 
            // TransferMode_groupBox
            // 
            this.TransferMode_groupBox.Controls.Add(this.EBCDIC_radioButton);
            this.TransferMode_groupBox.Controls.Add(this.Binary_radioButton);
            this.TransferMode_groupBox.Controls.Add(this.ASCII_radioButton);
            this.LorbetorHelp.SetHelpKeyword(this.TransferMode_groupBox, "Cfg_Servers_Transfer_Mode.htm");
            this.LorbetorHelp.SetHelpNavigator(this.TransferMode_groupBox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.TransferMode_groupBox, resources.GetString("TransferMode_groupBox.HelpString"));
            this.TransferMode_groupBox.Location = new System.Drawing.Point(324, 391);
            this.TransferMode_groupBox.Name = "TransferMode_groupBox";
            this.LorbetorHelp.SetShowHelp(this.TransferMode_groupBox, true);
            this.TransferMode_groupBox.Size = new System.Drawing.Size(175, 105);
            this.TransferMode_groupBox.TabIndex = 56;
            this.TransferMode_groupBox.TabStop = false;
            this.TransferMode_groupBox.Text = "Default Transfer Mode";
            // 
            // EBCDIC_radioButton
            // 
            this.EBCDIC_radioButton.Location = new System.Drawing.Point(25, 68);
            this.EBCDIC_radioButton.Name = "EBCDIC_radioButton";
            this.EBCDIC_radioButton.Size = new System.Drawing.Size(117, 27);
            this.EBCDIC_radioButton.TabIndex = 27;
            this.EBCDIC_radioButton.TabStop = true;
            this.EBCDIC_radioButton.Text = "EBCDIC";
            // 
            // Binary_radioButton
            // 
            this.Binary_radioButton.Checked = true;
            this.Binary_radioButton.Location = new System.Drawing.Point(25, 43);
            this.Binary_radioButton.Name = "Binary_radioButton";
            this.Binary_radioButton.Size = new System.Drawing.Size(117, 25);
            this.Binary_radioButton.TabIndex = 26;
            this.Binary_radioButton.TabStop = true;
            this.Binary_radioButton.Text = "Binary";
            // 
            // ASCII_radioButton
            // 
            this.ASCII_radioButton.Location = new System.Drawing.Point(25, 17);
            this.ASCII_radioButton.Name = "ASCII_radioButton";
            this.ASCII_radioButton.Size = new System.Drawing.Size(117, 27);
            this.ASCII_radioButton.TabIndex = 25;
            this.ASCII_radioButton.TabStop = true;
            this.ASCII_radioButton.Text = "ASCII";
            // 
            // ProxySettings_button
            // 
            this.ProxySettings_button.Enabled = false;
            this.LorbetorHelp.SetHelpKeyword(this.ProxySettings_button, "Cfg_Servers_Use_Gateway.htm");
            this.LorbetorHelp.SetHelpNavigator(this.ProxySettings_button, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.ProxySettings_button, resources.GetString("ProxySettings_button.HelpString"));
            this.ProxySettings_button.Location = new System.Drawing.Point(422, 503);
            this.ProxySettings_button.Name = "ProxySettings_button";
            this.LorbetorHelp.SetShowHelp(this.ProxySettings_button, true);
            this.ProxySettings_button.Size = new System.Drawing.Size(85, 47);
            this.ProxySettings_button.TabIndex = 29;
            this.ProxySettings_button.Text = "Proxy\r\nSettings";
            this.ProxySettings_button.Click += new System.EventHandler(this.ProxySettings_button_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 13);
            this.label1.TabIndex = 59;
            this.label1.Text = "Site Name:";
            // 
            // serverUrlLabel
            // 
            this.serverUrlLabel.AutoSize = true;
            this.serverUrlLabel.Location = new System.Drawing.Point(14, 68);
            this.serverUrlLabel.Name = "serverUrlLabel";
            this.serverUrlLabel.Size = new System.Drawing.Size(128, 13);
            this.serverUrlLabel.TabIndex = 60;
            this.serverUrlLabel.Text = "Server URL / IP Address:";
            // 
            // userIdLabel
            // 
            this.userIdLabel.AutoSize = true;
            this.userIdLabel.Location = new System.Drawing.Point(289, 68);
            this.userIdLabel.Name = "userIdLabel";
            this.userIdLabel.Size = new System.Drawing.Size(46, 13);
            this.userIdLabel.TabIndex = 61;
            this.userIdLabel.Text = "User ID:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 128);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 13);
            this.label4.TabIndex = 62;
            this.label4.Text = "Server Type:";
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new System.Drawing.Point(289, 129);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(133, 13);
            this.passwordLabel.TabIndex = 63;
            this.passwordLabel.Text = "Password / Email Address:";
            // 
            // verificationLabel
            // 
            this.verificationLabel.AutoSize = true;
            this.verificationLabel.Location = new System.Drawing.Point(289, 189);
            this.verificationLabel.Name = "verificationLabel";
            this.verificationLabel.Size = new System.Drawing.Size(62, 13);
            this.verificationLabel.TabIndex = 64;
            this.verificationLabel.Text = "Verification:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(289, 248);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(50, 13);
            this.label7.TabIndex = 65;
            this.label7.Text = "Account:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(14, 244);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(113, 13);
            this.label8.TabIndex = 66;
            this.label8.Text = "Initial Server Directory:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(14, 306);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(108, 13);
            this.label9.TabIndex = 67;
            this.label9.Text = "Initial Local Directory:";
            // 
            // KBperSec_label
            // 
            this.KBperSec_label.AutoSize = true;
            this.KBperSec_label.Enabled = false;
            this.KBperSec_label.Location = new System.Drawing.Point(400, 333);
            this.KBperSec_label.Name = "KBperSec_label";
            this.KBperSec_label.Size = new System.Drawing.Size(43, 13);
            this.KBperSec_label.TabIndex = 69;
            this.KBperSec_label.Text = "KB/sec";
            // 
            // LorbetorHelp
            // 
            this.LorbetorHelp.HelpNamespace = "";
            // 
            // checkBoxKeyAuth
            // 
            this.checkBoxKeyAuth.AutoSize = true;
            this.LorbetorHelp.SetHelpKeyword(this.checkBoxKeyAuth, "");
            this.LorbetorHelp.SetHelpString(this.checkBoxKeyAuth, "Managed Sites: Enable SSH key or SSL certificate authentication. ");
            this.checkBoxKeyAuth.Location = new System.Drawing.Point(300, 535);
            this.checkBoxKeyAuth.Name = "checkBoxKeyAuth";
            this.LorbetorHelp.SetShowHelp(this.checkBoxKeyAuth, true);
            this.checkBoxKeyAuth.Size = new System.Drawing.Size(15, 14);
            this.checkBoxKeyAuth.TabIndex = 28;
            this.checkBoxKeyAuth.UseVisualStyleBackColor = true;
            this.checkBoxKeyAuth.CheckedChanged += new System.EventHandler(this.checkBoxKeyAuth_CheckedChanged);
            // 
            // comboBoxPPK
            // 
            this.comboBoxPPK.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPPK.FormattingEnabled = true;
            this.LorbetorHelp.SetHelpString(this.comboBoxPPK, "Managed Sites: Select SSH key or SSL certificate to use when authenticating. ");
            this.comboBoxPPK.Location = new System.Drawing.Point(300, 558);
            this.comboBoxPPK.Name = "comboBoxPPK";
            this.LorbetorHelp.SetShowHelp(this.comboBoxPPK, true);
            this.comboBoxPPK.Size = new System.Drawing.Size(206, 21);
            this.comboBoxPPK.TabIndex = 30;
            // 
            // MaxXferRate_checkbox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.MaxXferRate_checkbox, "");
            this.LorbetorHelp.SetHelpNavigator(this.MaxXferRate_checkbox, System.Windows.Forms.HelpNavigator.TableOfContents);
            this.LorbetorHelp.SetHelpString(this.MaxXferRate_checkbox, resources.GetString("MaxXferRate_checkbox.HelpString"));
            this.MaxXferRate_checkbox.Location = new System.Drawing.Point(292, 303);
            this.MaxXferRate_checkbox.Name = "MaxXferRate_checkbox";
            this.LorbetorHelp.SetShowHelp(this.MaxXferRate_checkbox, true);
            this.MaxXferRate_checkbox.Size = new System.Drawing.Size(183, 27);
            this.MaxXferRate_checkbox.TabIndex = 14;
            this.MaxXferRate_checkbox.Text = "Limit Transfer Rate";
            this.MaxXferRate_checkbox.CheckedChanged += new System.EventHandler(this.MaxXferRate_checkbox_CheckedChanged);
            // 
            // ShowPassword_Checkbox
            // 
            this.LorbetorHelp.SetHelpKeyword(this.ShowPassword_Checkbox, "Cfg_Servers_Anonymous_Logon.htm");
            this.LorbetorHelp.SetHelpNavigator(this.ShowPassword_Checkbox, System.Windows.Forms.HelpNavigator.Topic);
            this.LorbetorHelp.SetHelpString(this.ShowPassword_Checkbox, "Display the actual password instead of asterisks.");
            this.ShowPassword_Checkbox.Location = new System.Drawing.Point(387, 183);
            this.ShowPassword_Checkbox.Name = "ShowPassword_Checkbox";
            this.LorbetorHelp.SetShowHelp(this.ShowPassword_Checkbox, true);
            this.ShowPassword_Checkbox.Size = new System.Drawing.Size(131, 27);
            this.ShowPassword_Checkbox.TabIndex = 71;
            this.ShowPassword_Checkbox.Text = "Show Password";
            this.ShowPassword_Checkbox.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // comboBoxCompression
            // 
            this.comboBoxCompression.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCompression.FormattingEnabled = true;
            this.LorbetorHelp.SetHelpString(this.comboBoxCompression, "Sets the data compression level.");
            this.comboBoxCompression.Items.AddRange(new object[] {
            "Disabled",
            "Fastest",
            "Faster",
            "Normal",
            "Better",
            "Maximum"});
            this.comboBoxCompression.Location = new System.Drawing.Point(17, 208);
            this.comboBoxCompression.Name = "comboBoxCompression";
            this.LorbetorHelp.SetShowHelp(this.comboBoxCompression, true);
            this.comboBoxCompression.Size = new System.Drawing.Size(266, 21);
            this.comboBoxCompression.TabIndex = 10;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(17, 188);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(70, 13);
            this.label10.TabIndex = 70;
            this.label10.Text = "Compression:";
            // 
            // Test_button
            // 
            this.Test_button.Location = new System.Drawing.Point(214, 631);
            this.Test_button.Name = "Test_button";
            this.Test_button.Size = new System.Drawing.Size(125, 33);
            this.Test_button.TabIndex = 61;
            this.Test_button.Text = "Test";
            this.Test_button.Click += new System.EventHandler(this.Test_button_Click);
            // 
            // EditSiteTabCtrl
            // 
            this.EditSiteTabCtrl.Controls.Add(this.editSiteGeneral);
            this.EditSiteTabCtrl.Controls.Add(this.editSiteSSL);
            this.EditSiteTabCtrl.Location = new System.Drawing.Point(3, 13);
            this.EditSiteTabCtrl.Name = "EditSiteTabCtrl";
            this.EditSiteTabCtrl.SelectedIndex = 0;
            this.EditSiteTabCtrl.Size = new System.Drawing.Size(533, 612);
            this.EditSiteTabCtrl.TabIndex = 72;
            // 
            // editSiteGeneral
            // 
            this.editSiteGeneral.Controls.Add(this.ShowPassword_Checkbox);
            this.editSiteGeneral.Controls.Add(this.MaxXferRate_checkbox);
            this.editSiteGeneral.Controls.Add(this.comboBoxPPK);
            this.editSiteGeneral.Controls.Add(this.checkBoxKeyAuth);
            this.editSiteGeneral.Controls.Add(this.comboBoxCompression);
            this.editSiteGeneral.Controls.Add(this.label10);
            this.editSiteGeneral.Controls.Add(this.KBperSec_label);
            this.editSiteGeneral.Controls.Add(this.label9);
            this.editSiteGeneral.Controls.Add(this.label8);
            this.editSiteGeneral.Controls.Add(this.label7);
            this.editSiteGeneral.Controls.Add(this.verificationLabel);
            this.editSiteGeneral.Controls.Add(this.passwordLabel);
            this.editSiteGeneral.Controls.Add(this.label4);
            this.editSiteGeneral.Controls.Add(this.userIdLabel);
            this.editSiteGeneral.Controls.Add(this.serverUrlLabel);
            this.editSiteGeneral.Controls.Add(this.label1);
            this.editSiteGeneral.Controls.Add(this.ProxySettings_button);
            this.editSiteGeneral.Controls.Add(this.TransferMode_groupBox);
            this.editSiteGeneral.Controls.Add(this.Settings_groupBox);
            this.editSiteGeneral.Controls.Add(this.MaxTransferRate_textBox);
            this.editSiteGeneral.Controls.Add(this.InitialLocalDir_button);
            this.editSiteGeneral.Controls.Add(this.InitialLocalDir_textBox);
            this.editSiteGeneral.Controls.Add(this.InitialServerDir_textBox);
            this.editSiteGeneral.Controls.Add(this.ServerType_comboBox);
            this.editSiteGeneral.Controls.Add(this.IPAddress_textBox);
            this.editSiteGeneral.Controls.Add(this.Account_textBox);
            this.editSiteGeneral.Controls.Add(this.Verification_textBox);
            this.editSiteGeneral.Controls.Add(this.Password_textBox);
            this.editSiteGeneral.Controls.Add(this.UserID_textBox);
            this.editSiteGeneral.Controls.Add(this.AnonLogin_checkBox);
            this.editSiteGeneral.Controls.Add(this.DefaultSite_checkBox);
            this.editSiteGeneral.Controls.Add(this.SiteName_textBox);
            this.editSiteGeneral.Location = new System.Drawing.Point(4, 22);
            this.editSiteGeneral.Name = "editSiteGeneral";
            this.editSiteGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.editSiteGeneral.Size = new System.Drawing.Size(525, 586);
            this.editSiteGeneral.TabIndex = 0;
            this.editSiteGeneral.Text = "General";
            this.editSiteGeneral.UseVisualStyleBackColor = true;
            // 
            // editSiteSSL
            // 
            this.editSiteSSL.Controls.Add(this.sslReuseSessionCheckbox);
            this.editSiteSSL.Controls.Add(this.resetSslToDefaults);
            this.editSiteSSL.Controls.Add(this.dataGridViewSslOptions);
            this.editSiteSSL.Controls.Add(this.sslCiphersTextBox);
            this.editSiteSSL.Controls.Add(this.labelSslCiphers);
            this.editSiteSSL.Controls.Add(this.sslMaxVersComboBox);
            this.editSiteSSL.Controls.Add(this.sslMinVersComboBox);
            this.editSiteSSL.Controls.Add(this.labelSslMaxVers);
            this.editSiteSSL.Controls.Add(this.labelSslMinVers);
            this.editSiteSSL.Controls.Add(this.labelSslOptions);
            this.editSiteSSL.Controls.Add(this.SslMethodComboBox);
            this.editSiteSSL.Controls.Add(this.labelSslMethod);
            this.editSiteSSL.Location = new System.Drawing.Point(4, 22);
            this.editSiteSSL.Name = "editSiteSSL";
            this.editSiteSSL.Padding = new System.Windows.Forms.Padding(3);
            this.editSiteSSL.Size = new System.Drawing.Size(525, 586);
            this.editSiteSSL.TabIndex = 1;
            this.editSiteSSL.Text = "Advanced TLS";
            this.editSiteSSL.UseVisualStyleBackColor = true;
            // 
            // sslReuseSessionCheckbox
            // 
            this.sslReuseSessionCheckbox.AutoSize = true;
            this.sslReuseSessionCheckbox.Checked = true;
            this.sslReuseSessionCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.LorbetorHelp.SetHelpString(this.sslReuseSessionCheckbox, resources.GetString("sslReuseSessionCheckbox.HelpString"));
            this.sslReuseSessionCheckbox.Location = new System.Drawing.Point(17, 430);
            this.sslReuseSessionCheckbox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.sslReuseSessionCheckbox.Name = "sslReuseSessionCheckbox";
            this.LorbetorHelp.SetShowHelp(this.sslReuseSessionCheckbox, true);
            this.sslReuseSessionCheckbox.Size = new System.Drawing.Size(199, 17);
            this.sslReuseSessionCheckbox.TabIndex = 13;
            this.sslReuseSessionCheckbox.Text = "Reuse TLS Session in Data Channel";
            this.sslReuseSessionCheckbox.UseVisualStyleBackColor = true;
            // 
            // resetSslToDefaults
            // 
            this.LorbetorHelp.SetHelpString(this.resetSslToDefaults, "Sets all advanced TLS options on this tab to their initial, default values.");
            this.resetSslToDefaults.Location = new System.Drawing.Point(17, 453);
            this.resetSslToDefaults.Name = "resetSslToDefaults";
            this.LorbetorHelp.SetShowHelp(this.resetSslToDefaults, true);
            this.resetSslToDefaults.Size = new System.Drawing.Size(98, 23);
            this.resetSslToDefaults.TabIndex = 11;
            this.resetSslToDefaults.Text = "Reset to Defaults";
            this.resetSslToDefaults.UseVisualStyleBackColor = true;
            this.resetSslToDefaults.Click += new System.EventHandler(this.resetSslToDefaults_Click);
            // 
            // dataGridViewSslOptions
            // 
            this.dataGridViewSslOptions.AllowUserToAddRows = false;
            this.dataGridViewSslOptions.AllowUserToDeleteRows = false;
            this.dataGridViewSslOptions.AllowUserToResizeColumns = false;
            this.dataGridViewSslOptions.AllowUserToResizeRows = false;
            this.dataGridViewSslOptions.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewSslOptions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSslOptions.ColumnHeadersVisible = false;
            this.dataGridViewSslOptions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.isEnabledCol,
            this.dataGridViewSslOptionsName,
            this.dataGridViewSslOptionsValue});
            this.LorbetorHelp.SetHelpString(this.dataGridViewSslOptions, "Use this to selectively enable or disable advanced SSL/TLS flags. See the \"Advance" +
        "d SSL Options\" article in the Lorbetor-FTP documentation.");
            this.dataGridViewSslOptions.Location = new System.Drawing.Point(17, 30);
            this.dataGridViewSslOptions.Name = "dataGridViewSslOptions";
            this.dataGridViewSslOptions.RowHeadersVisible = false;
            this.dataGridViewSslOptions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.LorbetorHelp.SetShowHelp(this.dataGridViewSslOptions, true);
            this.dataGridViewSslOptions.Size = new System.Drawing.Size(315, 222);
            this.dataGridViewSslOptions.TabIndex = 10;
            this.dataGridViewSslOptions.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewSslOptions_CellContentClick);
            // 
            // isEnabledCol
            // 
            this.isEnabledCol.FalseValue = "0";
            this.isEnabledCol.HeaderText = "Enabled";
            this.isEnabledCol.Name = "isEnabledCol";
            this.isEnabledCol.TrueValue = "1";
            this.isEnabledCol.Width = 5;
            // 
            // dataGridViewSslOptionsName
            // 
            this.dataGridViewSslOptionsName.Name = "dataGridViewSslOptionsName";
            this.dataGridViewSslOptionsName.Width = 5;
            // 
            // dataGridViewSslOptionsValue
            // 
            this.dataGridViewSslOptionsValue.Name = "dataGridViewSslOptionsValue";
            this.dataGridViewSslOptionsValue.Width = 5;
            // 
            // sslCiphersTextBox
            // 
            this.LorbetorHelp.SetHelpString(this.sslCiphersTextBox, "Use this to declare the cipher list supported by the client. Refer to OpenSSL doc" +
        "umentation on cipher strings for more information on this topic.");
            this.sslCiphersTextBox.Location = new System.Drawing.Point(17, 317);
            this.sslCiphersTextBox.Name = "sslCiphersTextBox";
            this.LorbetorHelp.SetShowHelp(this.sslCiphersTextBox, true);
            this.sslCiphersTextBox.Size = new System.Drawing.Size(201, 20);
            this.sslCiphersTextBox.TabIndex = 9;
            this.sslCiphersTextBox.Text = "ALL:@STRENGTH";
            // 
            // labelSslCiphers
            // 
            this.labelSslCiphers.AutoSize = true;
            this.labelSslCiphers.Location = new System.Drawing.Point(17, 300);
            this.labelSslCiphers.Name = "labelSslCiphers";
            this.labelSslCiphers.Size = new System.Drawing.Size(65, 13);
            this.labelSslCiphers.TabIndex = 8;
            this.labelSslCiphers.Text = "TLS Ciphers";
            // 
            // sslMaxVersComboBox
            // 
            this.sslMaxVersComboBox.FormattingEnabled = true;
            this.LorbetorHelp.SetHelpString(this.sslMaxVersComboBox, "Use this to declare the maximum supported SSL/TLS version supported by the clien" +
        "t.");
            this.sslMaxVersComboBox.Items.AddRange(new object[] {
            "sslv2",
            "sslv3",
            "tlsv1",
            "tlsv11",
            "tlsv12",
            "NO_MAX"});
            this.sslMaxVersComboBox.Location = new System.Drawing.Point(17, 404);
            this.sslMaxVersComboBox.Name = "sslMaxVersComboBox";
            this.LorbetorHelp.SetShowHelp(this.sslMaxVersComboBox, true);
            this.sslMaxVersComboBox.Size = new System.Drawing.Size(204, 21);
            this.sslMaxVersComboBox.TabIndex = 7;
            this.sslMaxVersComboBox.SelectedIndexChanged += new System.EventHandler(this.sslMaxVersComboBox_SelectedIndexChanged);
            // 
            // sslMinVersComboBox
            // 
            this.sslMinVersComboBox.FormattingEnabled = true;
            this.LorbetorHelp.SetHelpString(this.sslMinVersComboBox, "Use this to declare the minimum supported SSL/TLS version supported by the client" +
        ".");
            this.sslMinVersComboBox.Items.AddRange(new object[] {
            "sslv2",
            "sslv3",
            "tlsv1",
            "tlsv11",
            "tlsv12"});
            this.sslMinVersComboBox.Location = new System.Drawing.Point(17, 363);
            this.sslMinVersComboBox.Name = "sslMinVersComboBox";
            this.LorbetorHelp.SetShowHelp(this.sslMinVersComboBox, true);
            this.sslMinVersComboBox.Size = new System.Drawing.Size(204, 21);
            this.sslMinVersComboBox.TabIndex = 6;
            this.sslMinVersComboBox.SelectedIndexChanged += new System.EventHandler(this.sslMinVersComboBox_SelectedIndexChanged);
            // 
            // labelSslMaxVers
            // 
            this.labelSslMaxVers.AutoSize = true;
            this.labelSslMaxVers.Location = new System.Drawing.Point(17, 387);
            this.labelSslMaxVers.Name = "labelSslMaxVers";
            this.labelSslMaxVers.Size = new System.Drawing.Size(112, 13);
            this.labelSslMaxVers.TabIndex = 5;
            this.labelSslMaxVers.Text = "TLS Maximum Version";
            // 
            // labelSslMinVers
            // 
            this.labelSslMinVers.AutoSize = true;
            this.labelSslMinVers.Location = new System.Drawing.Point(17, 347);
            this.labelSslMinVers.Name = "labelSslMinVers";
            this.labelSslMinVers.Size = new System.Drawing.Size(109, 13);
            this.labelSslMinVers.TabIndex = 4;
            this.labelSslMinVers.Text = "TLS Minimum Version";
            // 
            // labelSslOptions
            // 
            this.labelSslOptions.AutoSize = true;
            this.labelSslOptions.Location = new System.Drawing.Point(17, 10);
            this.labelSslOptions.Name = "labelSslOptions";
            this.labelSslOptions.Size = new System.Drawing.Size(66, 13);
            this.labelSslOptions.TabIndex = 2;
            this.labelSslOptions.Text = "TLS Options";
            // 
            // SslMethodComboBox
            // 
            this.SslMethodComboBox.FormattingEnabled = true;
            this.LorbetorHelp.SetHelpString(this.SslMethodComboBox, "Use this to select the initial SSL/TLS handshake method. This indicates the versi" +
        "on of the handshake itself, and not necessarily the negotiated SSL or TLS versio" +
        "n.");
            this.SslMethodComboBox.Items.AddRange(new object[] {
            "sslv2",
            "sslv23",
            "sslv3",
            "tlsv1",
            "tlsv11",
            "tlsv12"});
            this.SslMethodComboBox.Location = new System.Drawing.Point(17, 272);
            this.SslMethodComboBox.Name = "SslMethodComboBox";
            this.LorbetorHelp.SetShowHelp(this.SslMethodComboBox, true);
            this.SslMethodComboBox.Size = new System.Drawing.Size(204, 21);
            this.SslMethodComboBox.TabIndex = 1;
            // 
            // labelSslMethod
            // 
            this.labelSslMethod.AutoSize = true;
            this.labelSslMethod.Location = new System.Drawing.Point(17, 255);
            this.labelSslMethod.Name = "labelSslMethod";
            this.labelSslMethod.Size = new System.Drawing.Size(66, 13);
            this.labelSslMethod.TabIndex = 0;
            this.labelSslMethod.Text = "TLS Method";
            // 
            // SiteSettingsForm
            // 
            this.AcceptButton = this.OK_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel_button;
            this.ClientSize = new System.Drawing.Size(540, 669);
            this.Controls.Add(this.EditSiteTabCtrl);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.Test_button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SiteSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Settings_groupBox.ResumeLayout(false);
            this.Settings_groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericRetryDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericRetryCount)).EndInit();
            this.TransferMode_groupBox.ResumeLayout(false);
            this.EditSiteTabCtrl.ResumeLayout(false);
            this.editSiteGeneral.ResumeLayout(false);
            this.editSiteGeneral.PerformLayout();
            this.editSiteSSL.ResumeLayout(false);
            this.editSiteSSL.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSslOptions)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Handlers for the main dialog box
        /// </summary>
        private void Cancel_button_Click(object sender, System.EventArgs e)
        {
            // Only closes the form; its DialogResult is Cancel, and no site values have been
            // stored because all writing happens in SaveManagedSite.
            this.Close();
        }

        /// <summary>
        /// Handlers for the main dialog box
        /// </summary>
        private void OK_button_Click(object sender, System.EventArgs e)
        {
            // The dialog closes with OK only when validation passed and the site was written; on
            // false a message has already been shown and the form stays open for corrections.
            if (SaveManagedSite(false))
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Helper function determine of a site exists in the configuration framework
        /// </summary>
        /// <param name="newSiteName">Site to verify the existance of, by name</param>
        /// <param name="preexistingSiteName">Preexisting site that matches the input name.</param>
        private bool SiteExists(string newSiteName, out string preexistingSiteName)
        {
            // Names are compared trimmed and upper-cased, so "Site A " matches "site a"; null and
            // empty entries are skipped. The stored spelling is returned so the message shows the
            // existing name.
            foreach (string strSite in m_Registry.GetItems("FTPServers"))
            {
                if (strSite != null && strSite != "" &&
                    newSiteName.Trim().ToUpper() == strSite.Trim().ToUpper())
                {
                    preexistingSiteName = strSite;
                    return true;
                }
            }
            preexistingSiteName = "";
            return false;
        }

        /// <summary>
        /// Save managed site to configuration framework
        /// </summary>
        /// <param name="bTestSite">If true, the site will be stored as a test session.  If false, the site will be stored in the config framework.</param>
        private bool SaveManagedSite(bool bTestSite)
        {
            DialogResult result;

            // Trims the name in the box itself, so the trimmed name becomes both the key and what
            // TestSiteName and later messages use.
            SiteName_textBox.Text = SiteName_textBox.Text.Trim();

            // Checks run in this order, and the first one that fails shows a message and returns
            // false before anything is written.
            if (IPAddress_textBox.Text == "")
            {
                MessageBoxEx.Show(this, "You must enter a URL or IP address for the site. ",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // An empty site name can be replaced with the server address when the user answers
            // Yes; otherwise nothing is saved.
            if (SiteName_textBox.Text == "")
            {
                result = MessageBoxEx.Show(this, "Site name is required. Use the server URL for site name?",
                    strProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                if (result.ToString() == "Yes")
                    SiteName_textBox.Text = IPAddress_textBox.Text;
                else
                    return false;
            }
            // Only types whose name starts with H, that is HTTP and HTTPS, may have an empty user
            // ID; Amazon S3 starts with A and so requires one, which is its access key.
            if (ServerType_comboBox.Text[0] != 'H')
            {
                if (UserID_textBox.Text == "")
                {
                    MessageBoxEx.Show(this, "Non HTTP Server Types require a User ID",
                        strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            // The password match is skipped for anonymous logins, whose verification box is
            // disabled and empty.
            if (!(AnonLogin_checkBox.Checked))
            {
                if (Password_textBox.Text != Verification_textBox.Text)
                {
                    MessageBoxEx.Show(this, "Your password and verification do not match. ",
                        strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            //Make sure site does not already exist.

            string preexistingName;

            // New site -- make sure that a site with the selected name doesn't already exist.
            if (!bTestSite && bNewSite && SiteExists(SiteName_textBox.Text, out preexistingName))
            {
                // A preexisting site exists with the proposed site name.

                LogMsg("Managed Site \"" + preexistingName + "\" already exists. Attempt to create new site \"" + SiteName_textBox.Text + "\" aborted.");
                MessageBoxEx.Show(this, "Managed Site \"" + preexistingName + "\" already exists.",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Port and timeout must parse as integers here, so the Convert.ToInt32 calls on the
            // same boxes later in this method receive valid text.
            int nPortCheck, nTimeoutCheck;
            if (!int.TryParse(FTPPort_textBox.Text, out nPortCheck) || !int.TryParse(Timeout_textBox.Text, out nTimeoutCheck))
            {
                MessageBoxEx.Show(this, "Connect port and timeout must be whole numbers. ",
                    strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            /* we're done with site name validation and can now save */

            IConfigManager siteRegistry;

            // A test save goes under the GUID-suffixed name and leaves the default-site setting
            // alone. A real save sets FTPCurrentServer only when Default Site is ticked; leaving
            // it unticked does not change the stored default.
            if (bTestSite)
            {
                siteRegistry = m_Registry.DescendPath(@"FTPServers\" + TestSiteName);
                siteRegistry.Write("SiteName", TestSiteName);
                LogMsg("Inside SaveManagedSite() setting SiteName = " + TestSiteName);
            }
            else
            {
                if (DefaultSite_checkBox.Checked)
                    m_Registry.Write(@"FTP\FTPCurrentServer", SiteName_textBox.Text);
                siteRegistry = m_Registry.DescendPath(@"FTPServers\" + SiteName_textBox.Text);
                siteRegistry.Write("SiteName", SiteName_textBox.Text);
                LogMsg("Inside SaveManagedSite() setting SiteName = " + SiteName_textBox.Text);
            }

            LogMsg("Inside SaveManagedSite() registry.Scope = " + siteRegistry.Scope.ToString());

            LogMsg("Inside SaveManagedSite() setting ServerName = " + IPAddress_textBox.Text);
            siteRegistry.Write("ServerName", IPAddress_textBox.Text);

            string strServerType = ServerType_comboBox.Text;
            // The combo text is converted for storage, for example Amazon S3 becomes AWS_S3 and
            // TLS in a type name becomes SSL; fromRegistryServerType reverses this when the site
            // is loaded.
            siteRegistry.Write("ServerType", toRegistryServerType(strServerType));
            LogMsg("Inside SaveManagedSite() setting ServerType = " + strServerType);

            // SFTP stores whether SSH key authentication is used, TLS types store whether a client
            // certificate is forced, and every other type stores ForceSSLClientCert as 0.
            if (strServerType.Length > 3 && strServerType.StartsWith("SFTP"))
            {
                if (checkBoxKeyAuth.Checked)
                {
                    siteRegistry.Write("UseSSHKeyAuth", true);
                    
                    // Store the current-selected key
                    PPKComboBoxItem selectedItem;
                    selectedItem = comboBoxPPK.SelectedItem as PPKComboBoxItem;
                    // The starred default entry, or no selection, deletes the site's own key name
                    // so no site-specific name is kept; any other entry is stored by its unstarred
                    // key name.
                    if ( (selectedItem == null) || (selectedItem.Default) )
                        siteRegistry.DeleteSetting("SSHKeyFileName");
                    else
                        siteRegistry.Write("SSHKeyFileName", selectedItem.KeyName);
                }
                else
                    siteRegistry.Write("UseSSHKeyAuth", false);
            }
            else if (strServerType.Contains("SSL") ||
                strServerType.Contains("FTPS") ||
                strServerType.Contains("HTTPS") ||
                strServerType.Contains("TLS"))
            {
                if (checkBoxKeyAuth.Checked)
                {
                    siteRegistry.Write("ForceSSLClientCert", 1);

                    // Store teh currently-selected key
                    PPKComboBoxItem selectedItem;
                    selectedItem = comboBoxPPK.SelectedItem as PPKComboBoxItem;
                    // Same rule as the SSH key: the starred default or no selection removes
                    // CertFileName, any other entry stores its name.
                    if ((selectedItem == null) || (selectedItem.Default))
                        siteRegistry.DeleteSetting("CertFileName");
                    else
                        siteRegistry.Write("CertFileName", selectedItem.KeyName);
                }
                else
                    siteRegistry.Write("ForceSSLClientCert", 0);
            }
            else
            {
                siteRegistry.Write("ForceSSLClientCert", 0);
            }

            siteRegistry.Write("InitialDirectory", InitialServerDir_textBox.Text);
            siteRegistry.Write("LocalDirectory", InitialLocalDir_textBox.Text);
            siteRegistry.Write("PortNumber", Convert.ToInt32(FTPPort_textBox.Text));
            LogMsg("Inside SaveManagedSite() setting PortNumber = " + FTPPort_textBox.Text);
            siteRegistry.Write("SSLRestrictIPAddr", CtrlForData_checkBox.Checked);
            siteRegistry.Write("AllowCWDError", checkBoxAllowCWDErrors.Checked);
            siteRegistry.Write("ListType", 0);
            siteRegistry.Write("Retries", 1);
            siteRegistry.Write("Timeout", Convert.ToInt32(Timeout_textBox.Text));
            siteRegistry.Write("UserID", UserID_textBox.Text);
            siteRegistry.Write("Account", Account_textBox.Text);

            // 0 is stored for no limit, as the constructor reads it. Unticked, the literal
            // Unlimited, text that is not an integer, and zero or negative numbers all store 0;
            // "250" stores 250.
            if (!this.MaxXferRate_checkbox.Checked)
            {
                siteRegistry.Write("MaxXferRate", 0);
            }
            else if (MaxTransferRate_textBox.Text.Equals("Unlimited", StringComparison.CurrentCultureIgnoreCase))
            {
                siteRegistry.Write("MaxXferRate", 0);
            }
            else
            {
                int maxRate = 0;
                bool isValidInt = int.TryParse(MaxTransferRate_textBox.Text, out maxRate);

                if (isValidInt && maxRate > 0)
                {
                    siteRegistry.Write("MaxXferRate", maxRate);
                }
                else
                {
                   siteRegistry.Write("MaxXferRate", 0);
                }
            }

		    // Only the fields of the chosen mode are written, and empty boxes are skipped, so a
		    // value stored earlier under such a name stays in the key.
		    siteRegistry.Write("PassiveMode", PassiveMode_checkBox.Checked); 
		    if( PassiveMode_checkBox.Checked )
		    {
			    if( textBoxPasvPort.Text.Length > 0 )
                {
                    siteRegistry.Write("PasvPort", System.Convert.ToInt32(textBoxPasvPort.Text));
                }
            }
		    else
		    {
                if (textBoxBindAddress.Text.Length > 0)
                {
                    siteRegistry.Write("MyIpAddress", textBoxBindAddress.Text);
                }
                if (textBoxMinDataPort.Text.Length > 0)
                {
                    siteRegistry.Write("MinDataPort", Convert.ToInt32(textBoxMinDataPort.Text));
                }
                if (textBoxMaxDataPort.Text.Length > 0)
                {
                    siteRegistry.Write("MaxDataPort", Convert.ToInt32(textBoxMaxDataPort.Text));
                }
		    }

            // The IBM host flag is written only for FTP-prefixed types, matching the condition the
            // constructor uses when reading it.
            if (strServerType.StartsWith("FTP"))
                siteRegistry.Write("IBMHostFeatures", IBMHostFeat_checkBox.Checked);
 
            // Test saves and IBM-host sites store a retry count of 0 and a delay of 1, so each
            // test logon is attempted once.
            if (IBMHostFeat_checkBox.Checked || bTestSite )
            {
                siteRegistry.Write("RetryDelay", 1);
                siteRegistry.Write("RetryCount", 0);
            }
            else
            {
                siteRegistry.Write("RetryDelay", Convert.ToInt32(numericRetryDelay.Value)); 
                siteRegistry.Write("RetryCount", Convert.ToInt32(numericRetryCount.Value));
            }

            // We now store compression levels that are compatible with QuiteRssh. The slider will move in fine
            // rational increments.
            int nCompLevel = comboBoxCompression.SelectedIndex * 2;
            // Combo index i is stored as 2i-1 for i above 0: Disabled 0, Fastest 1, Faster 3,
            // Normal 5, Better 7, Maximum 9. The constructor turns each of these back into the
            // same index.
            if( nCompLevel > 0 )
            {
                // We don't justify an incremental adjustment here, just an intitial one, otherwise saving, loading
                // and saving again would lead to incremental decrements where we actually just want to save the
                // QuiteRssh equivalent of a -1 to 9 input from the user.
                nCompLevel -= 1;
            }
            siteRegistry.Write("SSLCompressionLevel", nCompLevel);    // Disabled, by default

            // The proxy type is always stored. For types 0 and 6 the name, user and port are
            // written empty or zero and the password empty; otherwise the held members are
            // written, with the password paired to the held user ID in both cases.
            siteRegistry.Write("ProxyServerType", nProxyServerType);

            if( nProxyServerType == 0 || 
                6 == nProxyServerType )
            {
                siteRegistry.Write("ProxyServerName", "");
                siteRegistry.WritePassword(strProxyServerUserID, "ProxyServerPassword", "");
                siteRegistry.Write("ProxyServerUserID", "");
                siteRegistry.Write("ProxyServerPort", 0);
            }
            else
            {
                siteRegistry.Write("ProxyServerName", strProxyServerName);
                siteRegistry.WritePassword(strProxyServerUserID, "ProxyServerPassword",
                    strProxyServerPassword);
                siteRegistry.Write("ProxyServerUserID", strProxyServerUserID);
                siteRegistry.Write("ProxyServerPort", Convert.ToInt32(nProxyServerPort));
            }

            // Writes the selected list type index; this is the value ListType holds when the save
            // returns.
            siteRegistry.Write("ListType", comboBoxListType.SelectedIndex);


            // The password is stored paired with the user ID, the same pairing the constructor
            // passes to ReadPassword when loading.
            siteRegistry.WritePassword(UserID_textBox.Text, "Password", Password_textBox.Text);
            // Uses the same codes the constructor reads: 45 for EBCDIC, 'A' for ASCII and 'I' for
            // binary.
            if (EBCDIC_radioButton.Checked)
            {
                siteRegistry.Write("XferMode", 45);
            }
            else if (ASCII_radioButton.Checked)
            {
                siteRegistry.Write("XferMode", (int)'A');
            }
            else
            {
                siteRegistry.Write("XferMode", (int)'I');
            }

            // SSL tab values are written last and only for TLS-type servers; true is returned once
            // every write has been issued.
            SaveSslSettings(siteRegistry);
            LogMsg("SaveManagedSite Returning true");

            return true;    // done
        }

        /// <summary>
        /// Method to set the proper server type by string.
        /// </summary>
        /// <param name="strServerType">String value of serer type.</param>
        private void SetServerType(string strServerType)
        {
            // disable additional fields if an Amazon S# is bing altered
            if (strServerType != "Amazon S3")
            {
                // Any type other than Amazon S3 restores the standard field labels; the S3 branch
                // below switches to its own labels.
                this.EnableAmazonS3View(false);
            }
            // ASCII and Binary are re-enabled first because the HTTP, HTTPS and Amazon S3 branches
            // disable them and the other branches do not touch them.
            ASCII_radioButton.Enabled = true;
            Binary_radioButton.Enabled = true;
            //
            // Set boolean flags according to the chosen server type.
            //

            if (strServerType == "FTP")  // Plain old FTP
            {
                // Plain FTP: no client authentication, passive mode on, IBM features available,
                // EBCDIC left for the IBM checkbox to enable, list type reset to Default and port
                // 21.
                comboBoxCompression.Enabled = true;
                comboBoxListType.SelectedIndex = 0;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = false;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = false;
                PassiveMode_checkBox.Enabled = true;
                PassiveMode_checkBox.Checked = true;
                CtrlForData_checkBox.Enabled = true;
                IBMHostFeat_checkBox.Enabled = true;
                EBCDIC_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = false;
                FTPPort_textBox.Text = "21";
                comboBoxListType.Enabled = true;

            }
            else if (strServerType == "SFTP (SSH File Transfer Protocol)")
            {
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = true;
                checkBoxKeyAuth.Text = "SSH Key Auth";
                comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;
                // Unticking passive mode runs its handler, which enables the active-mode fields;
                // the lines that follow disable them again, so this order must be kept. SFTP uses
                // port 22 and relabels authentication as SSH keys.
                PassiveMode_checkBox.Checked = false;
                PassiveMode_checkBox.Enabled = false;
                CtrlForData_checkBox.Enabled = false;
                textBoxMinDataPort.Enabled = false;
                textBoxMaxDataPort.Enabled = false;
                textBoxBindAddress.Enabled = false;
                textBoxPasvPort.Enabled = false;
                IBMHostFeat_checkBox.Enabled = false;
                EBCDIC_radioButton.Enabled = true;
                checkBoxAllowCWDErrors.Enabled = true;
                FTPPort_textBox.Text = "22";
                comboBoxListType.Enabled = false;
            }
            else if (strServerType == "HTTP")
            {
                // HTTP and HTTPS disable the transfer-mode buttons, passive mode, data-IP
                // restriction and IBM features; HTTP uses port 80, HTTPS 443 and allows a client
                // certificate.
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = false;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = false;
                PassiveMode_checkBox.Enabled = false;
                CtrlForData_checkBox.Enabled = false;
                IBMHostFeat_checkBox.Enabled = false;
                EBCDIC_radioButton.Enabled = false;
                ASCII_radioButton.Enabled = false;
                Binary_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = true;
                FTPPort_textBox.Text = "80";
                comboBoxListType.Enabled = false;
            }
            else if (strServerType == "HTTPS")
            {
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = true;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;
                PassiveMode_checkBox.Enabled = false;
                CtrlForData_checkBox.Enabled = false;
                IBMHostFeat_checkBox.Enabled = false;
                EBCDIC_radioButton.Enabled = false;
                ASCII_radioButton.Enabled = false;
                Binary_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = true;
                FTPPort_textBox.Text = "443";
                comboBoxListType.Enabled = false;
            }
            else if (strServerType == "Amazon S3")
            {
                // Amazon S3 uses port 443 with the port box disabled, and turns off proxy,
                // authentication, account, transfer-mode and data-port controls.
                this.EnableAmazonS3View(true);
                // Hard coded port number for Amazon S3 (assuming it is what they use)
                FTPPort_textBox.Text = "443";
                FTPPort_textBox.Enabled = false;
                // Enable/Disable other options
                PassiveMode_checkBox.Checked = false;
                checkBoxAllowCWDErrors.Enabled = true;
                checkBoxAllowCWDErrors.Enabled = true;
                ProxySettings_button.Enabled = false;
                checkBoxKeyAuth.Enabled = false;
                PassiveMode_checkBox.Enabled = false;
                CtrlForData_checkBox.Enabled = false;
                IBMHostFeat_checkBox.Enabled = false;
                EBCDIC_radioButton.Enabled = false;
                ASCII_radioButton.Enabled = false;
                Binary_radioButton.Enabled = false;
                Account_textBox.Enabled = false;
                textBoxMinDataPort.Enabled = false;
                textBoxMaxDataPort.Enabled = false;
                textBoxBindAddress.Enabled = false;
                textBoxPasvPort.Enabled = false;
                comboBoxListType.Enabled = false;
            }
            else // FTPS
            {
                // All FTPS entries share this branch. Restricting the data IP is offered only for
                // Control + data and Implicit TLS, and Implicit TLS uses port 990 while the other
                // entries use 21.
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = true;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;
                PassiveMode_checkBox.Enabled = true;
                PassiveMode_checkBox.Checked = true;
                if (strServerType == "FTPS (FTP + TLS) Control + data" ||
                    strServerType == "FTPS (FTP + Implicit TLS)")
                {
                    CtrlForData_checkBox.Enabled = true;
                }
                else
                {
                    CtrlForData_checkBox.Enabled = false;
                }
                IBMHostFeat_checkBox.Enabled = true;
                EBCDIC_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = false;
                if (strServerType == "FTPS (FTP + Implicit TLS)")
                    FTPPort_textBox.Text = "990";
                else
                    FTPPort_textBox.Text = "21";
                if (strServerType.Contains("FTPS"))
                {
                    comboBoxListType.Enabled = true;
                    comboBoxListType.SelectedIndex = 0;
                }
            }

            // After the controls, the authentication list is rebuilt: SSH keys for SFTP and
            // certificates for TLS types. Plain FTP, HTTP and Amazon S3 leave the list as it was.
            if (strServerType.Length > 3)
            {
                if (strServerType.StartsWith("SFTP"))
                {
                    // The default key name comes from the shared FTP subtree; the matching entry
                    // is starred and selected as it is added.
                    strDefaultKey = m_FTPRegistry.Read("SSHKeyFileName", "");
                    Dictionary<String, String>  d = SSHKeyManagement.GetKeys(m_Registry.DescendPath("SSH Keys"));
                    comboBoxPPK.Items.Clear();
                    foreach (string key in d.Keys)
                    {
                        PPKComboBoxItem newItem = new PPKComboBoxItem(key, key == strDefaultKey);
                        // Contains uses PPKComboBoxItem.Equals, so a key name already in the list
                        // is not added a second time.
                        if (!comboBoxPPK.Items.Contains(newItem))
                        {
                            int nIndex;
                            nIndex = comboBoxPPK.Items.Add(newItem);
                            if (newItem.Default)
                                comboBoxPPK.SelectedIndex = nIndex;
                        }
                    }
                }
                else if (strServerType.Contains("SSL") ||
                    strServerType.Contains("FTPS") ||
                    strServerType.Contains("HTTPS") ||
                    strServerType.Contains("TLS"))
                {
                    // Same as the SSH case, but with entries from the SSL Certificates store and
                    // the default name read from FTP\CertFileName.
                    strDefaultKey = m_Registry.DescendPath("FTP").Read("CertFileName", "");
                    Dictionary<String, TElX509Certificate> d = SSLCertManagement.GetCertificates(m_Registry.DescendPath("SSL Certificates"), true);
                    comboBoxPPK.Items.Clear();
                    foreach (String key in d.Keys)
                    {
                        PPKComboBoxItem newItem = new PPKComboBoxItem(key, key == strDefaultKey);
                        if (!comboBoxPPK.Items.Contains(newItem))
                        {
                            int nIndex;
                            nIndex = comboBoxPPK.Items.Add(newItem);
                            if (newItem.Default)
                                comboBoxPPK.SelectedIndex = nIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for the change of seelcted server item
        /// </summary>
        private void ServerType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // SetServerType applies the type's control states and key list; the branches below
            // then reapply control states for the selected entry and, for Amazon S3, show the
            // evaluation notice.
            SetServerType(ServerType_comboBox.SelectedItem.ToString());

            if (ServerType_comboBox.SelectedItem.ToString() == "FTP")  // Plain old FTP
            {
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = false;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = false;
                PassiveMode_checkBox.Enabled = true;
                PassiveMode_checkBox.Checked = true;
                CtrlForData_checkBox.Enabled = true;
                IBMHostFeat_checkBox.Enabled = true;
                EBCDIC_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = false;
                FTPPort_textBox.Text = "21";
                comboBoxListType.Enabled = true;
                comboBoxListType.SelectedIndex = 0;
            }
            else if (ServerType_comboBox.SelectedItem.ToString() == "SFTP (SSH File Transfer Protocol)")
            {
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = true;
                checkBoxKeyAuth.Text = "SSH Key Auth";
                comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;
                PassiveMode_checkBox.Checked = false;
                PassiveMode_checkBox.Enabled = false;
                CtrlForData_checkBox.Enabled = false;
                textBoxMinDataPort.Enabled = false;
                textBoxMaxDataPort.Enabled = false;
                textBoxBindAddress.Enabled = false;
                textBoxPasvPort.Enabled = false;
                IBMHostFeat_checkBox.Enabled = false;
                EBCDIC_radioButton.Enabled = true;
                checkBoxAllowCWDErrors.Enabled = true;
                FTPPort_textBox.Text = "22";
                comboBoxListType.Enabled = false; 
            }
            else if (ServerType_comboBox.SelectedItem.ToString() == "HTTP")
            {
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = false;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = false;
                PassiveMode_checkBox.Enabled = false;
                CtrlForData_checkBox.Enabled = false;
                IBMHostFeat_checkBox.Enabled = false;
                EBCDIC_radioButton.Enabled = false;
                ASCII_radioButton.Enabled = false;
                Binary_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = true;
                FTPPort_textBox.Text = "80";
                comboBoxListType.Enabled = false;
            }
            else if (ServerType_comboBox.SelectedItem.ToString() == "HTTPS")
            {
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = true;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;
                PassiveMode_checkBox.Enabled = false;
                CtrlForData_checkBox.Enabled = false;
                IBMHostFeat_checkBox.Enabled = false;
                EBCDIC_radioButton.Enabled = false;
                ASCII_radioButton.Enabled = false;
                Binary_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = true;
                FTPPort_textBox.Text = "443";
                comboBoxListType.Enabled = false;
            }
            else if (ServerType_comboBox.SelectedItem.ToString() == "Amazon S3")
            {
                // Under an evaluation licence this warning appears whenever Amazon S3 is selected,
                // including when automatic configuration selects it while cycling through types.
                if (ProcessUtils.IsLicenseEval())
                {
                    MessageBox.Show(this, "AWS_S3 support is enabled during the evaluation period. Once this period\r\nhas expired, this feature will require the Enterprise edition of Lorbetor-FTP.", 
                        strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                comboBoxListType.Enabled = false;
            }
            else // FTPS
            {
                comboBoxCompression.Enabled = true;
                ProxySettings_button.Enabled = true;
                checkBoxKeyAuth.Enabled = true;
                checkBoxKeyAuth.Text = "TLS Client Cert";
                comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;
                PassiveMode_checkBox.Enabled = true;
                PassiveMode_checkBox.Checked = true;
                if (ServerType_comboBox.SelectedItem.ToString() == "FTPS (FTP + TLS) Control + data" ||
                    ServerType_comboBox.SelectedItem.ToString() == "FTPS (FTP + Implicit TLS)")
                {
                    CtrlForData_checkBox.Enabled = true;
                }
                else
                {
                    CtrlForData_checkBox.Enabled = false;
                }
                IBMHostFeat_checkBox.Enabled = true;
                EBCDIC_radioButton.Enabled = false;
                checkBoxAllowCWDErrors.Enabled = false;
                if (ServerType_comboBox.SelectedItem.ToString() == "FTPS (FTP + Implicit TLS)")
                    FTPPort_textBox.Text = "990";
                else
                    FTPPort_textBox.Text = "21";
                if (ServerType_comboBox.SelectedItem.ToString().Contains("FTPS"))
                {
                    comboBoxListType.Enabled = true;
                    comboBoxListType.SelectedIndex = 0;
                }
            }

            // The Advanced TLS tab is shown only when the type text contains SSL, FTPS or HTTPS,
            // and removed otherwise.
            EnableSSLSettings(
                (ServerType_comboBox.SelectedItem.ToString().Contains("SSL") ||
                ServerType_comboBox.SelectedItem.ToString().Contains("FTPS") ||
                ServerType_comboBox.SelectedItem.ToString().Contains("HTTPS")));


        }

        /// <summary>
        /// Enables or disables the SSL settings tab based on some requirements.
        /// </summary>
        /// <param name="enable">True to enable the controls, false to disable them.</param>
        private void EnableSSLSettings(bool enable)
        {
            // The SSL tab is found by its name, editSiteSSL, which contains SSL; the tab is added
            // or removed at most once, so repeated calls with the same value change nothing.
            bool hasSSLPage = false;
            for (int i = 0; i < EditSiteTabCtrl.TabPages.Count; i++)
            {
                if (EditSiteTabCtrl.TabPages[i].Name.Contains("SSL"))
                {
                    hasSSLPage = true;
                }
            }


            if (enable)
            {
               if (!hasSSLPage)
               {
                   EditSiteTabCtrl.Controls.Add(editSiteSSL);
               }
            }
            else
            {
                if (hasSSLPage)
                {
                    EditSiteTabCtrl.Controls.Remove(editSiteSSL);
                }
            }
        }

        /// <summary>
        /// Event handler for the change of the ibm host features checkbox
        /// </summary>
        private void IBMHostFeat_CheckedChanged(object sender, System.EventArgs e)
        {
            // EBCDIC follows the IBM host checkbox only for FTP-prefixed types; for other types it
            // keeps the state SetServerType gave it.
            if( ServerType_comboBox.Text.StartsWith( "FTP" ) )
            {
                 if (IBMHostFeat_checkBox.Checked)
                 {
                     EBCDIC_radioButton.Enabled = true;
                 }
                 else
                 {
                     EBCDIC_radioButton.Enabled = false;
                 }
            }
        }

        /// <summary>
        /// Event handler for the change of the anonymous login checkbox
        /// </summary>
        private void AnonLogin_CheckedChanged(object sender, System.EventArgs e)
        {
            // Anonymous login fills the user ID, clears both passwords, disables verification and
            // shows the password unmasked, since anonymous sites often take an e-mail address
            // there.
            if (AnonLogin_checkBox.Checked)
            {
                UserID_textBox.Text = "anonymous";
                Password_textBox.Text = "";
                Verification_textBox.Text = "";
                Verification_textBox.Enabled = false;
                Password_textBox.PasswordChar = '\0';
                // Raised after the user ID is written: that write raises
                // UserID_textBox_TextChanged, which would untick this box if the flag were already
                // true.
                AnonymousSelected = true;
            }
            else
            {
                // Unticking clears the user ID and both password boxes, re-enables verification
                // and masks the password again.
                UserID_textBox.Text = "";
                Verification_textBox.Enabled = true;
                Password_textBox.Text = "";
                Verification_textBox.Text = "";
                Password_textBox.PasswordChar = '*';
                AnonymousSelected = false;
            }
        }

        /// <summary>
        /// Event handler for the change of the clicking on the folderBrowser button
        /// </summary>
        private void InitialLocalDir_button_Click(object sender, System.EventArgs e)
        {
            // Shows the folder browser, then copies its selected path into the local directory
            // box.
            folderBrowserDialog1.ShowDialog();
            InitialLocalDir_textBox.Text = folderBrowserDialog1.SelectedPath;
        }

        /// <summary>
        /// Internal event handler for the change of the proxy settings button
        /// </summary>
        private void ProxySettings_button_Click(object sender, System.EventArgs e)
        {
            // Launch the proxy server settings dialog and copy the settings
            // into the object. We don't save them here -- they get saved when
            // the OK button is clicked.

            strServerType = ServerType_comboBox.SelectedItem.ToString();
            // The dialog starts from the held proxy values, which are replaced only when it
            // returns OK; on Cancel the previous values stay.
            ProxyServerSettings sDlg = new ProxyServerSettings(m_Registry, strProgramTitle, strServerType, SiteName_textBox.Text);

            sDlg.nProxyServerType = nProxyServerType;
            sDlg.ProxyServerName = strProxyServerName;
            sDlg.ProxyServerUserID = strProxyServerUserID;
            sDlg.ProxyServerPassword = strProxyServerPassword;
            sDlg.nProxyServerPort = nProxyServerPort;

            sDlg.StartPosition = FormStartPosition.CenterParent;
            DialogResult result = sDlg.ShowDialog();

            if (result == DialogResult.OK)
            {
                nProxyServerType = sDlg.nProxyServerType;
                strProxyServerName = sDlg.ProxyServerName;
                strProxyServerUserID = sDlg.ProxyServerUserID;
                strProxyServerPassword = sDlg.ProxyServerPassword;
                nProxyServerPort = sDlg.nProxyServerPort;
            }
        }

        /// <summary>
        /// Event handler for the user name text change
        /// </summary>
        private void UserID_textBox_TextChanged(object sender, System.EventArgs e)
        {
            // Editing the user ID after anonymous login was chosen unticks Anonymous Login, whose
            // handler then clears the user ID and both passwords.
            if (AnonLogin_checkBox.Checked && this.AnonymousSelected)
            {
                AnonLogin_checkBox.Checked = false;
            }
        }

        private void PassiveMode_checkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Passive mode uses only the passive data port box; active mode uses the bind address
            // and the minimum-maximum port range.
            if (PassiveMode_checkBox.Checked)
            {
                textBoxMinDataPort.Enabled = false;
                textBoxMaxDataPort.Enabled = false;
                textBoxBindAddress.Enabled = false;
                textBoxPasvPort.Enabled = true;
            }
            else
            {
                textBoxMinDataPort.Enabled = true;
                textBoxMaxDataPort.Enabled = true;
                textBoxBindAddress.Enabled = true;
                textBoxPasvPort.Enabled = false;
            }   
        }

        private void checkBoxKeyAuth_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the key or certificate list usable only while authentication is ticked.
            comboBoxPPK.Enabled = checkBoxKeyAuth.Checked;
        }
    
        /// <summary>
        /// Progress callback for the test window: advances the bar once per second over the timeout
        /// plus one second.
        /// </summary>
        private void UpdateStatusBar(object status)
        {
            ProgressBarForm f = status as ProgressBarForm;                        
            int nTimeout = 30;
            // TryParse writes 0 on failure, replacing the 30 above; nTimeout then becomes 1 and
            // the loop runs once.
            Int32.TryParse(Timeout_textBox.Text, out nTimeout);
            
            nTimeout++;
            
            int nLoop=0;
            while( nLoop < nTimeout )
            {
                nLoop++;                
                Thread.Sleep(1000);
                // Stops when the window is hidden, or returns once TestSiteOK sets Percent to 100.
                // Example: timeout 30 gives 31 steps, and after 10 seconds the bar shows 1000/31,
                // that is 32 percent.
                if( !f.Visible ) break;
                if( f.Percent == 100) return;
                f.Percent = (nLoop * 100) / nTimeout;
            }
        }

        private void Test_button_Click(object sender, EventArgs e)
        {
            // Test the current settings. In order to test the settings,
            // we create a new test site in the Registry with a random name. 
            // We then use the LorbetorFTP engine to log on and offload that random
            // site, then test the development or transfer to see if it
            // succeeded. 

            try
            {
                // Sent after the log message and before the logon test; every command here uses
                // the timeout field plus one as its time limit.
                string strXferTest = "WORKINGDIR %programdatadir";

                this.LogMsg("Test_button_Click()");

                // We do a temporary save of the site under a known name and store its
                // name in the m_Registry.
                if (SaveManagedSite(true))
                {
                    // The test, including automatic configuration, runs only if a session could be
                    // created; the temporary site key is removed afterwards whether or not that
                    // happened.
                    if (wLorbetor.LorbetorCreateSession())
                    {
                        int nRetCode;

                        this.LogMsg("Sending commands to Lorbetor-FTP via COM.");

                        string strCommand;

                        strCommand =
                            "LOGMSG '***** Configurator -> Managed Sites -> Test Button *****'";
                        nRetCode = wLorbetor.LorbetorRunCommand(strCommand, false, Convert.ToInt32(Timeout_textBox.Text) + 1);

                        strCommand = strXferTest;
                        nRetCode = wLorbetor.LorbetorRunCommand(strCommand, false, Convert.ToInt32(Timeout_textBox.Text) + 1);

                        Cursor = Cursors.WaitCursor;
                        int res = TestSiteOK();
                        Cursor = Cursors.Default;
                        // 1130 and 1167 are the two logon results with their own messages; any
                        // other non-zero result offers automatic configuration.
                        if (res == 1130) // Failure - Local Directory invalid
                        {
                            MessageBox.Show(this,
                                "Initial Local Directory setting is invalid. Please specify a valid locally accessible directory.",
                                strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (res == 1167) // Failure - Remote Directory invalid
                        {
                            MessageBox.Show(this,
                                "Initial Site Directory setting is invalid. Please specify a valid remote directory.\r\nPlease note, remote directory names may be case sensitive.",
                                strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (res != 0)
                        {
                            this.LogMsg("Test connection failed.");
                            DialogResult dlgRes = MessageBoxEx.Show(this,
                                "Unable to connect and/or transfer data.\n\nWould you like to attempt automatic configuration?", 
                                strProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dlgRes == DialogResult.Yes)
                            {
                                this.LogMsg("Attempting automatic configuration.");
                                dlgRes = MessageBoxEx.Show(this,
                                        "The automatic configuration routine attempts to connect and retrieve a directory listing using multiple variations of the settings you selected.\n\nThis may take a while and you will not be able to stop the process once it begins.\n\n Is it OK to run automatic configuration now?", 
                                        "Automatic Site Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                                if (dlgRes == DialogResult.OK)
                                {
                                    // Try all versions of the available settings
                                    // We use the main server type as a template and only populate variations
                                    // from the protocol that was already selected.

                                    bool b = PassiveMode_checkBox.Checked;
                                    // The user's type, passive flag and port are kept so they can
                                    // be restored if every variant fails.
                                    string s = ServerType_comboBox.SelectedItem.ToString();
                                    string port = FTPPort_textBox.Text.Trim();
                                    bool u = false;
                                    // u is true when the user's port differs from the default for
                                    // their type, for example FTP on 2121; then, after a type
                                    // change has set that type's default port, the user's own port
                                    // is tried as well.
                                    if( s == "SFTP (SSH File Transfer Protocol)" )
                                    {
                                        if( port != "22" )
                                            u = true;
                                    }
                                    else if( s == "HTTP" )
                                    {
                                        if( port != "80" )
                                            u = true;
                                    }
                                    else if( s == "HTTPS" )
                                    {
                                        if( port != "443" )
                                            u = true;
                                    }
                                    else if (s == "Amazon S3")
                                    {
                                        if (port != "443")
                                            u = true;
                                    }
                                    else if( s == "FTPS (FTP + Implicit TLS)" )
                                    {
                                        if( port != "990" )
                                            u = true;
                                    }
                                    else
                                    {
                                        if( port != "21" )
                                            u = true;
                                    }
                                    try
                                    {
                                        Cursor = Cursors.WaitCursor;
                                        for (int i = 0; i < ServerType_comboBox.Items.Count; i++)
                                        {
                                            // Only types in the user's family are tried: HTTP and
                                            // HTTPS together, and every other entry together,
                                            // which covers FTP, the FTPS variants, SFTP and Amazon
                                            // S3 when listed.
                                            if ((!s.StartsWith("HTTP") && 
                                                !ServerType_comboBox.Items[i].ToString().StartsWith("HTTP")) ||
                                                (s.StartsWith("HTTP") && 
                                                ServerType_comboBox.Items[i].ToString().StartsWith("HTTP")))
                                            {
                                                // if this is a protocol (FTP, FTPS, SFTP) then
                                                // do the switch.

                                                ServerType_comboBox.SelectedItem = ServerType_comboBox.Items[i].ToString();
                                                // Selecting the entry raises the type handler, which
                                                // sets that type's default port and passive setting
                                                // before the temporary save; selecting the entry
                                                // already shown changes nothing.
                                                FTPPort_textBox.Refresh();
                                                this.SaveManagedSite(true);
                                                res = TestSiteOK();
                                                if (res == 0) break;

                                                // FTP-prefixed types also try the opposite passive
                                                // setting. Trace for a user on FTP port 2121
                                                // reaching Implicit TLS: 990 passive on, 990 passive
                                                // off, 2121 passive off, then 2121 passive on.
                                                if( ServerType_comboBox.Items[i].ToString().StartsWith("FTP") )
                                                {
                                                    PassiveMode_checkBox.Checked = !PassiveMode_checkBox.Checked;
                                                    this.SaveManagedSite(true);
                                                    res = TestSiteOK();
                                                    if( res == 0 ) break;
                                                }
                                                if( u && FTPPort_textBox.Text != port )
                                                {
                                                    FTPPort_textBox.Text = port;
                                                    FTPPort_textBox.Refresh();
                                                    this.SaveManagedSite(true);
                                                    res = TestSiteOK();
                                                    if( res == 0 ) break;

                                                    if (ServerType_comboBox.Items[i].ToString().StartsWith("FTP"))
                                                    {
                                                        PassiveMode_checkBox.Checked = !PassiveMode_checkBox.Checked;
                                                        this.SaveManagedSite(true);
                                                        res = TestSiteOK();
                                                        if( res == 0 ) break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        Cursor = Cursors.Default;
                                    }
                                    // On failure the user's choices are put back. The type is set
                                    // first because its handler resets port and passive mode,
                                    // which are then restored afterwards.
                                    if (res != 0)
                                    {
                                        MessageBoxEx.Show(this,
                                            "Automatic configuration failed.",
                                            strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.None);

                                        // restore to user settings, which also allows them to save the settings
                                        ServerType_comboBox.SelectedItem = s;
                                        PassiveMode_checkBox.Checked = b;
                                        FTPPort_textBox.Text = port;
                                    }
                                }
                            }
                        }
                    }
                    // We always destroy the temporary site
                    this.LogMsg("Removing test site: " + TestSiteName);
                    // Deletes the whole temporary key, including any values written by the
                    // repeated test saves.
                    m_Registry.DeleteKey(@"FTPServers\" + TestSiteName);
                }
            }
            catch (Exception err)
            {
                // Any exception ends the test with a message; the finally block still resets the
                // cursor and ends the session, ignoring errors from ending it.
                MessageBox.Show("Testing settings failed:\r\n" + err.Message, 
                    strProgramTitle);
            }
            finally
            {
                try
                {
                    this.Cursor = Cursors.Default;
                    wLorbetor.LorbetorEndSession();
                }
                catch (Exception)
                {
                    // nothing to do
                }
            }
        }

        /// <summary>
        /// Tests the site configuration
        /// </summary>
        /// <returns>0 if success</returns>
        private int TestSiteOK()
        {
            int nNumTimeouts;
            try
            {
                nNumTimeouts = Convert.ToInt32(Timeout_textBox.Text);
                nNumTimeouts = nNumTimeouts * 10;
            }
            catch (Exception)
            {
                nNumTimeouts = 300;
            }

            // Show an indeterminate processing message
            ProgressBarForm frmProgress = new ProgressBarForm("Testing Site",
                new WaitCallback(UpdateStatusBar));
            
            frmProgress.Status = "Testing site \"" + this.SiteName_textBox.Text +
                "\"";

            // The progress window is shown over this form and centred on it; UpdateStatusBar,
            // passed as its callback, moves the bar while the logon command runs.
            frmProgress.Show(this);
            frmProgress.Location = new Point(Location.X + this.Width / 2 - frmProgress.Width / 2,
                Location.Y + this.Height / 2 - frmProgress.Height / 2); 

            // Try to open the site
            string strCommand;
            // Logs on to the temporary site by its GUID-suffixed name, which SaveManagedSite(true)
            // has just written.
            strCommand = "FTPLOGON '" + TestSiteName + "' /trust=prompt";
            int res = this.wLorbetor.LorbetorRunCommand(strCommand, false, 
                Convert.ToInt32(Timeout_textBox.Text) + 1);
            // Percent 100 tells UpdateStatusBar to stop before the window closes.
            frmProgress.Percent = 100;
            frmProgress.Close();


            // A failed logon result is returned unchanged, which is how the caller sees codes such
            // as 1130 and 1167. After logon, a listing returning 0 or 1164 counts as success and
            // becomes 0; any other listing result becomes 100.
            if (res == 0)
            {
                // Try to get a directory listing
                strCommand = "GETSITEFILE '*'";
                res = this.wLorbetor.LorbetorRunCommand(strCommand, false, 
                    Convert.ToInt32(Timeout_textBox.Text) + 1);
                if (res == 0 || res == 1164)  // Success!
                {
                    res = 0;
                    DialogResult dlgRes = MessageBoxEx.Show(this,
                        "Lorbetor-FTP successfully connected to the site and retrieved a directory listing.\n\nWould you like to save these settings now?",
                        strProgramTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    // Accepting saves under the real site name and sets DialogResult to OK;
                    // Test_button_Click still continues afterwards, deleting the temporary key and
                    // ending the session.
                    if (dlgRes == DialogResult.Yes)
                    {
                        if (this.SaveManagedSite(false))
                        {
                            this.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            MessageBoxEx.Show(this,
                                "Unexpected error saving automatic configuration settings!",
                                strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else
                {
                    res = 100;
                }
            }

            // Try to log off.
            wLorbetor.LorbetorRunCommand("FTPLOGOFF", false, Convert.ToInt32(Timeout_textBox.Text) + 1);

            // return the result
            return res;
        }

        private void MaxXferRate_checkbox_CheckedChanged(object sender, EventArgs e)
        {
            // Only enables or disables the rate box and label; its text, which may still read
            // Unlimited, is interpreted when saving.
            if (this.MaxXferRate_checkbox.Checked)
            {
                this.MaxTransferRate_textBox.Enabled = true;
                this.KBperSec_label.Enabled = true;
            }
            else
            {
                this.MaxTransferRate_textBox.Enabled = false;
                this.KBperSec_label.Enabled = false;
            }
        }

        private void LogMsg(string Message)
        {
            // Every log line from this form goes to the Common.Logging logger at Info level.
            logger.Info(Message);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Unmasking is refused when ReadPassword did not grant it for the stored password. The
            // undo buffers are cleared before the text becomes visible.
            if (ShowPassword_Checkbox.Checked)
            {
                if (!this.bAllowShowPassword)
                {
                    MessageBox.Show("You do not have permission to view password", "Permission Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                this.Password_textBox.ClearUndo();
                this.Verification_textBox.ClearUndo();
                this.Password_textBox.PasswordChar = '\0';
                this.Verification_textBox.PasswordChar = '\0';
            }
            else
            {
                this.Password_textBox.PasswordChar = '*';
                this.Verification_textBox.PasswordChar = '*';
            }
        }

        /// <summary>
        /// Method to enable the site settings view to use Amazon S3
        /// </summary>
        /// <param name="enable">True to show the Amazon S3 labels, false to show the standard ones.</param>
        private void EnableAmazonS3View(bool enable)
        {
            // Relabels the address, user and password fields as bucket, access key and secret key
            // for Amazon S3, and back to standard wording otherwise.
            if (enable)
            {
                // change labels
                this.serverUrlLabel.Text = "Bucket:";
                this.userIdLabel.Text = "Access Key";
                this.passwordLabel.Text = "Secret Key";
            }
            else
            {
                this.serverUrlLabel.Text = "Server URL / IP Address:";
                this.userIdLabel.Text = "User ID:";
                this.passwordLabel.Text = "Password:";
            }
        }

        private String fromRegistryServerType(String serverType)
        {
            // Example: "FTPS (FTP + SSL) Control only" loads as "FTPS (FTP + TLS) Control only";
            // HTTPS contains no SSL substring and passes through unchanged.
            if (serverType == "AWS_S3")
            {
                return "Amazon S3";
            }
            else if (serverType.Contains("SSL"))
            {
                return serverType.Replace("SSL", "TLS");
            }
            else
            {
                return serverType;
            }
        }

        private String toRegistryServerType(String serverType)
        {
            // Inverse of fromRegistryServerType, so the TLS-named combo entries are stored with
            // SSL in their names and Amazon S3 as AWS_S3.
            if (serverType == "Amazon S3")
            {
                return "AWS_S3";
            }
            else if (serverType.Contains("TLS"))
            {
                return serverType.Replace("TLS", "SSL");
            }
            else
            {
                return serverType;
            }
        }

        private void resetSslToDefaults_Click(object sender, EventArgs e)
        {
            ResetSslSettings();

        }

        private void ResetSslSettings()
        {
            // Passing -1 picks each converter's fallback: the sslv23 method, an sslv3 minimum and
            // a NO_MAX maximum.
            this.SslMethodComboBox.Text = SslMethodFromEnumVal(-1); // sslv23
            this.sslMinVersComboBox.Text = SslVersionFromEnumVal(-1, true);
            this.sslMaxVersComboBox.Text = SslVersionFromEnumVal(-1, false);

            this.sslCiphersTextBox.Text = DEFAULT_SSL_CIPHERS;

            LoadSSLOptionsVal(DEFAULT_SSL_OPTIONS);
        }

        private void sslMaxVersComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both lists use indexes 0 to 4 for the same versions and the maximum list adds NO_MAX
            // at 5, so comparing indexes compares versions. Lowering the maximum to sslv3 (1)
            // while the minimum is tlsv1 (2) drops the minimum to sslv3.
            if (sslMinVersComboBox.SelectedIndex > sslMaxVersComboBox.SelectedIndex)
            {
                sslMinVersComboBox.SelectedIndex = sslMaxVersComboBox.SelectedIndex;
            }
        }

        private void sslMinVersComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Raising the minimum above the maximum lifts the maximum to match, for example
            // minimum tlsv12 (4) with maximum tlsv1 (2) sets the maximum to tlsv12; the handler
            // this triggers finds the pair in order and stops.
            if (sslMinVersComboBox.SelectedIndex > sslMaxVersComboBox.SelectedIndex)
            {
                sslMaxVersComboBox.SelectedIndex = sslMinVersComboBox.SelectedIndex;
            }
        }

        /// <summary>
        /// Event fired when the Enabled check box is changed so we can update either the value of the methods value of flag
        /// </summary>
        private void dataGridViewSslOptions_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Works from the clicked row's flag value and the state of its enabled cell as read
            // when the event fires, keeping the SSL_OP_ALL row consistent with the rows whose bits
            // it covers.
            int columnIndex = e.ColumnIndex;
            int rowIndex = e.RowIndex;

            UInt32 val = 0;
            bool isNumber = UInt32.TryParse(dataGridViewSslOptions.Rows[rowIndex].Cells[2].Value.ToString().Substring("0x".Length),
                System.Globalization.NumberStyles.HexNumber, null, out val);
            
            // The ALL row is recognised by value because it equals DEFAULT_SSL_OPTIONS, and
            // Rows[0] is that row because it is added first in the constructor.
            UInt32 Ssl_op_all = DEFAULT_SSL_OPTIONS;
            if (!isNumber) return;

            // ALL row reading 0: every ALL bit is added to the current mask and the grid reloaded,
            // ticking ALL and each row inside it. Reading 1: those bits are removed. Another row
            // inside ALL reading 1: only the ALL row is unticked. Anything else reloads the grid
            // from the current mask.
            if (val == Ssl_op_all && (String)dataGridViewSslOptions.Rows[rowIndex].Cells[0].Value == "0")
            {
                LoadSSLOptionsVal(GetSSLOptionsVal() | Ssl_op_all);
            }
            else if (val == Ssl_op_all && (String)dataGridViewSslOptions.Rows[rowIndex].Cells[0].Value == "1")
            {
                LoadSSLOptionsVal(GetSSLOptionsVal() & ~Ssl_op_all);
            }
            else if ((val & Ssl_op_all) != 0 && (String)dataGridViewSslOptions.Rows[rowIndex].Cells[0].Value == "1")
            {
                dataGridViewSslOptions.Rows[0].Cells[0].Value = "0";
            }
            else
            {
                LoadSSLOptionsVal(GetSSLOptionsVal());
            }
        }

    }
}
