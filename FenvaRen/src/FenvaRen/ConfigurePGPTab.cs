/*
 * A user control for setting up PGP keys, with buttons to create or import a key above an embedded
 * key list. The constructor reads the help file location and the public and secret key ring paths
 * from the config manager, then hands the same manager and title to the embedded list. Both
 * buttons open a modal dialog and then reload the embedded list. On import, the chosen file is
 * passed to PGPKeyManagement.ImportKeyRing together with the two ring paths, and the returned text
 * is shown to the user.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace FenvaRen
{
    public class ConfigurePGPTab : UserControl
    {
        #region UI Elements
        private System.Windows.Forms.Button CreateKey_button;
        private System.Windows.Forms.Button buttonKeyImport;
        System.Windows.Forms.GroupBox groupBoxManage;
        ManagePGPKeys managePGPKeys1;

        public HelpProvider RoboHelp;

        #endregion

        #region Private Member Variables

        IConfigManager m_Registry;
        /// <summary>
        /// Path of the public key ring file, set once in the constructor and used as an import
        /// target.
        /// </summary>
        string PublicKeyFile;
        string SecretKeyFile;
        string strProgramTitle;

        #endregion

        #region Constructors

        public ConfigurePGPTab(IConfigManager registry, string ProgramTitle)

        {
            // Must run first, since it creates RoboHelp and managePGPKeys1, which the following
            // lines use.
            InitializeComponent();

            //set the private member
            m_Registry = registry;
            strProgramTitle = ProgramTitle;

            // set the help namespace
            this.RoboHelp.HelpNamespace = m_Registry.InstallDir + @"Robo-FTP.chm";

            // get public and secret key file names
            PublicKeyFile = m_Registry.GetStoreFilePath("PGP Keys", "Robo-FTP.pkr");
            // Both ring files are looked up in the same "PGP Keys" store location.
            SecretKeyFile = m_Registry.GetStoreFilePath("PGP Keys", "Robo-FTP.skr");
            // initialize the management controls
            managePGPKeys1.InitManagePGPKeys(registry, ProgramTitle);
        }



        #endregion

        #region Overrides

        /// <summary>
        /// Overridden Dispose method calls the base class and disposes our component container.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Implementation

        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            this.CreateKey_button = new System.Windows.Forms.Button();
            this.buttonKeyImport = new System.Windows.Forms.Button();
            this.RoboHelp = new System.Windows.Forms.HelpProvider();
            this.groupBoxManage = new System.Windows.Forms.GroupBox();
            this.managePGPKeys1 = new FenvaRen.ManagePGPKeys();
            this.groupBoxManage.SuspendLayout();
            this.SuspendLayout();
            // 
            // CreateKey_button
            // 
            this.RoboHelp.SetHelpKeyword(this.CreateKey_button, "Cfg_Configure_PGP_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.CreateKey_button, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.CreateKey_button, "Configure PGP: Create Key - Click this button to open a new screen where you can cre" +
        "ate a new key.");
            this.CreateKey_button.Location = new System.Drawing.Point(5, 5);
            this.CreateKey_button.Margin = new System.Windows.Forms.Padding(5);
            this.CreateKey_button.Name = "CreateKey_button";
            this.RoboHelp.SetShowHelp(this.CreateKey_button, true);
            this.CreateKey_button.Size = new System.Drawing.Size(156, 37);
            this.CreateKey_button.TabIndex = 0;
            this.CreateKey_button.Text = "Create Key";
            this.CreateKey_button.Click += new System.EventHandler(this.CreateKey_button_Click);
            // 
            // buttonKeyImport
            // 
            this.buttonKeyImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RoboHelp.SetHelpKeyword(this.buttonKeyImport, "Cfg_Configure_PGP_Configuration_.htm");
            this.RoboHelp.SetHelpNavigator(this.buttonKeyImport, System.Windows.Forms.HelpNavigator.Topic);
            this.RoboHelp.SetHelpString(this.buttonKeyImport, "Configure PGP: Import - Click this button to import an existing key into your Rob" +
        "o-FTP keyring. ");
            this.buttonKeyImport.Location = new System.Drawing.Point(237, 6);
            this.buttonKeyImport.Margin = new System.Windows.Forms.Padding(5);
            this.buttonKeyImport.Name = "buttonKeyImport";
            this.RoboHelp.SetShowHelp(this.buttonKeyImport, true);
            this.buttonKeyImport.Size = new System.Drawing.Size(156, 36);
            this.buttonKeyImport.TabIndex = 1;
            this.buttonKeyImport.Text = "Import Key";
            this.buttonKeyImport.Click += new System.EventHandler(this.buttonKeyImport_Click);
            // 
            // RoboHelp
            // 
            this.RoboHelp.HelpNamespace = "";
            // 
            // groupBoxManage
            // 
            this.groupBoxManage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxManage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxManage.Controls.Add(this.managePGPKeys1);
            this.groupBoxManage.Location = new System.Drawing.Point(0, 49);
            this.groupBoxManage.Margin = new System.Windows.Forms.Padding(2);
            this.groupBoxManage.Name = "groupBoxManage";
            this.groupBoxManage.Padding = new System.Windows.Forms.Padding(2);
            this.groupBoxManage.Size = new System.Drawing.Size(396, 357);
            this.groupBoxManage.TabIndex = 2;
            this.groupBoxManage.TabStop = false;
            this.groupBoxManage.Text = "PGP Key Managment";
            // 
            // managePGPKeys1
            // 
            this.managePGPKeys1.AutoSize = true;
            this.managePGPKeys1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.managePGPKeys1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.managePGPKeys1.Location = new System.Drawing.Point(2, 15);
            this.managePGPKeys1.Margin = new System.Windows.Forms.Padding(5);
            this.managePGPKeys1.Name = "managePGPKeys1";
            this.managePGPKeys1.Size = new System.Drawing.Size(392, 340);
            this.managePGPKeys1.TabIndex = 0;
            // 
            // ConfigurePGPTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxManage);
            this.Controls.Add(this.buttonKeyImport);
            this.Controls.Add(this.CreateKey_button);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "ConfigurePGPTab";
            this.Size = new System.Drawing.Size(398, 406);
            this.groupBoxManage.ResumeLayout(false);
            this.groupBoxManage.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private void CreateKey_button_Click(object sender, System.EventArgs e)
        {
            CreatePGPKey CreateForm = new CreatePGPKey(m_Registry, strProgramTitle);
            CreateForm.StartPosition = FormStartPosition.CenterParent;
            CreateForm.ShowDialog();
            // The dialog result is not checked, so the list is reloaded even when the create
            // dialog is cancelled.
            managePGPKeys1.ReloadKeys();
        }

        // process the import for creating a new key ring
        private void buttonKeyImport_Click(object sender, System.EventArgs e)
        {
            ImportPGPKey ImportForm = new ImportPGPKey(m_Registry, strProgramTitle);
            ImportForm.StartPosition = FormStartPosition.CenterParent;
            // Only an OK result leads to an import. Any other result does nothing.
            if (ImportForm.ShowDialog() == DialogResult.OK)
            {
                string importFile = ImportForm.ImportFileName;
                // The file is opened read-only and closed by the using block. A failure to open it
                // is not caught here.
                using (FileStream fileIn = new FileStream(importFile, FileMode.Open, FileAccess.Read))
                {
                    string result = PGPKeyManagement.ImportKeyRing(
                        fileIn, PublicKeyFile, SecretKeyFile, null);

                    // The string returned by the import is shown as an information message
                    // whatever it says.
                    MessageBoxEx.Show(this, result, strProgramTitle,
                                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Runs after the using block, so the import file is already closed when the key
                // list is reloaded.
                managePGPKeys1.ReloadKeys();
            }
        }
    }   
}
