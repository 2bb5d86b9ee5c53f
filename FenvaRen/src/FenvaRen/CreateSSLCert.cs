using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SBAlgorithmIdentifier;
using SBPKCS10;
using SBRDN;
using SBX509;
using SBX509Ex;

namespace FenvaRen
{
    /// <summary>
    /// Creates an RSA key with either a self-signed certificate, stored as "&lt;name&gt;.pfx", or
    /// a certificate signing request, stored as "&lt;name&gt;.csr" beside its private key
    /// "&lt;name&gt;.key". SSLCertificates lists a request as an incomplete CSR until the signed
    /// certificate is imported against that key. It opens this dialog from its Create button and
    /// reloads its list when it returns OK.
    /// </summary>
    public partial class CreateSSLCert : Form
    {
        string strProgramTitle;
        IConfigManager m_SSLRegistry;

        public CreateSSLCert(IConfigManager registry, string ProgramTitle)
        {
            InitializeComponent();

            // The branch SSLCertificates reads the stored files' passwords from.
            m_SSLRegistry = registry.DescendPath("SSL Certificates", true);

            strProgramTitle = ProgramTitle;
            RoboHelp.HelpNamespace = m_SSLRegistry.InstallDir + "Robo-FTP.chm";

            Country_textBox.Text = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            KeySize_comboBox.SelectedItem = "2048";

            // Default to Cancel so that Close or the title-bar button reports cancel. Only a
            // successful creation changes the result.
            DialogResult = DialogResult.Cancel;
        }

        void OK_button_Click(object sender, EventArgs e)
        {
            if (CommonName_textBox.Text.Trim() == "")
            {
                MessageBoxEx.Show(this, "Common name not specified. ", strProgramTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (Password_textBox.Text != Verification_textBox.Text)
            {
                MessageBoxEx.Show(this, "Password and verification don't match. ", strProgramTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            TName name;
            name.CommonName = CommonName_textBox.Text.Trim();
            name.Organization = Organization_textBox.Text.Trim();
            name.OrganizationUnit = Unit_textBox.Text.Trim();
            name.Locality = City_textBox.Text.Trim();
            name.StateOrProvince = State_textBox.Text.Trim();
            name.Country = Country_textBox.Text.Trim();
            name.EMailAddress = Email_textBox.Text.Trim();
            int bits = int.Parse((string)KeySize_comboBox.SelectedItem);

            Cursor = Cursors.WaitCursor;
            try
            {
                if (SelfSigned_radioButton.Checked)
                {
                    CreateCertificate(name, bits, Password_textBox.Text);
                }
                else
                {
                    CreateRequest(name, bits, Password_textBox.Text);
                    MessageBoxEx.Show(this, "The certificate signing request was created.\r\nExport it from its row's menu and send it to your certificate authority,\r\nthen import the signed certificate they return with \"Import Signed Cert\".",
                        strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                MessageBoxEx.Show(this, "Could not create certificate\r\n" + ex.Message, strProgramTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Cursor = Cursors.Default;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The certificate is its own issuer and is valid from now for the chosen number of years.
        /// It is stored, like an imported one, under the name SSLCertificates shows for it, and
        /// its password is recorded under that file name.
        /// </summary>
        void CreateCertificate(TName name, int bits, string password)
        {
            TElX509CertificateEx cert = new TElX509CertificateEx();
            cert.SetSubject(name);
            cert.SetIssuer(name);
            DateTime d = DateTime.Now;
            cert.ValidFrom = d;
            cert.ValidTo = d.AddYears((int)Years_numericUpDown.Value);
            cert.Generate(TElAlgorithmIdentifier.CreateByAlgorithm(SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION),
                TElAlgorithmIdentifier.CreateByAlgorithm(SBConstants.__Global.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION), bits);

            string pfxName = SSLCertManagement.GetCertString(cert) + ".pfx";
            using (FileStream fs = new FileStream(m_SSLRegistry.GetStoreFilePath("SSL Certificates", pfxName), FileMode.Create))
            {
                if (cert.SaveToStreamPFX(fs, password) != 0)
                {
                    throw new Exception("Could not save certificate to store");
                }
            }
            if (password.Length > 0)
            {
                m_SSLRegistry.WritePassword("", pfxName, password);
            }
        }

        /// <summary>
        /// The request and its key are named after the common name, less a leading wildcard. The
        /// key is written as PEM under the password, which is recorded under the key's file name,
        /// where importing the signed certificate looks for it.
        /// </summary>
        void CreateRequest(TName name, int bits, string password)
        {
            TElCertificateRequest request = new TElCertificateRequest();
            AddName(request.Subject, SBConstants.__Global.SB_CERT_OID_COUNTRY, name.Country, SBASN1.__Global.SB_ASN1_PRINTABLESTRING);
            AddName(request.Subject, SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE, name.StateOrProvince, (byte)SBASN1Tree.__Global.SB_ASN1_UTF8STRING);
            AddName(request.Subject, SBConstants.__Global.SB_CERT_OID_LOCALITY, name.Locality, (byte)SBASN1Tree.__Global.SB_ASN1_UTF8STRING);
            AddName(request.Subject, SBConstants.__Global.SB_CERT_OID_ORGANIZATION, name.Organization, (byte)SBASN1Tree.__Global.SB_ASN1_UTF8STRING);
            AddName(request.Subject, SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT, name.OrganizationUnit, (byte)SBASN1Tree.__Global.SB_ASN1_UTF8STRING);
            AddName(request.Subject, SBConstants.__Global.SB_CERT_OID_COMMON_NAME, name.CommonName, (byte)SBASN1Tree.__Global.SB_ASN1_UTF8STRING);
            AddName(request.Subject, SBConstants.__Global.SB_CERT_OID_EMAIL, name.EMailAddress, SBASN1.__Global.SB_ASN1_IA5STRING);
            request.Generate(TElAlgorithmIdentifier.CreateByAlgorithm(SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION), bits,
                TElAlgorithmIdentifier.CreateByAlgorithm(SBConstants.__Global.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION));

            string strName = name.CommonName.TrimStart('*');
            string reqName = strName + ".csr";
            string keyName = strName + ".key";
            using (FileStream fs = new FileStream(m_SSLRegistry.GetStoreFilePath("SSL Certificates", reqName), FileMode.Create))
            {
                request.SaveToStreamPEM(fs);
            }
            using (FileStream fs = new FileStream(m_SSLRegistry.GetStoreFilePath("SSL Certificates", keyName), FileMode.Create))
            {
                request.SaveKeyToStreamPEM(fs, password);
            }
            if (password.Length > 0)
            {
                m_SSLRegistry.WritePassword("", keyName, password);
            }
        }

        /// <summary>
        /// Empty fields are left out of the subject.
        /// </summary>
        static void AddName(TElRelativeDistinguishedName rdn, byte[] oid, string value, byte tag)
        {
            if (value.Length > 0)
            {
                rdn.Add(oid, Encoding.UTF8.GetBytes(value), tag);
            }
        }

        void Cancel_button_Click(object sender, EventArgs e)
        {
            Close();
        }

        void SelfSigned_radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // A certificate authority sets the validity of the certificate it signs.
            Years_numericUpDown.Enabled = SelfSigned_radioButton.Checked;
        }

        void ShowTyping_checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ShowTyping_checkBox.Checked)
            {
                // Clear the undo buffers before unmasking, so undo cannot bring back earlier text
                // while the boxes are readable.
                Password_textBox.ClearUndo();
                Verification_textBox.ClearUndo();
                Password_textBox.PasswordChar = '\0';
                Verification_textBox.PasswordChar = '\0';
            }
            else
            {
                Password_textBox.PasswordChar = '*';
                Verification_textBox.PasswordChar = '*';
            }
        }
    }
}
