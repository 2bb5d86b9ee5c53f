/*
 * A dialog that generates an RSA, DSA or ECDSA server key and saves its private key to a file. The
 * constructor fixes the algorithm. Load reads the install directory from the global configuration,
 * then sets the title, file filter and a default key path in the server keys data directory.
 * Create turns the checked size button into a key size and starts a background worker that
 * generates and saves the key. The worker's completion handler closes the dialog with OK or
 * Cancel, after which the caller reads CertificateFile.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FenvaRen;
using SBSSHKeyStorage;

namespace RoboServerConsole
{
    public partial class CreateServerKey : Form
    {
        /// <summary>
        /// These are algorithm codes; bAlgorithm holds one and passes it unchanged as the first
        /// argument of TElSSHKey.Generate.
        /// </summary>
        private const int AlgorithmRSA = 0;
        private const int AlgorithmDSA = 1;
        private const int AlgorithmECDSA = 2;

        private int bAlgorithm;
        /// <summary>
        /// Set by buttonCreate_Click before the worker starts and read by the worker.
        /// </summary>
        private int keySize = 2048;

        private string strInstallDir = @"C:\Program Files\Robo-FTP Server";
        public string CertificateFile
        {
            get
            {
                return textBoxKeyFileName.Text;
            }
        }

        /// <summary>
        /// IsRSA wins when both flags are true, and DSA is chosen when neither is. For ECDSA the
        /// three size buttons are relabelled, so the same controls serve both families.
        /// </summary>
        public CreateServerKey(bool IsRSA, bool IsECDSA)
        {
            InitializeComponent();
            if (IsRSA)
                bAlgorithm = AlgorithmRSA;
            else if (IsECDSA)
            {
                bAlgorithm = AlgorithmECDSA;
                radioButton1024Bits.Text = "256"; radioButton2048Bits.Text = "384"; radioButton4096bits.Text = "521";
            }
            else
                bAlgorithm = AlgorithmDSA;
        }

        private void CreateServerKey_Load(object sender, EventArgs e)
        {
            try
            {
                RoboFTPServer.RSGlobalConfig config = (RoboFTPServer.RSGlobalConfig)Activator.CreateInstance(typeof(RoboFTPServer.RSGlobalConfig));
                strInstallDir = config.InstallDir;
            }
            catch(Exception ex)
            {
                // On failure the rest of Load is skipped. The file box stays empty, so Create
                // stops at the name check until the user picks a file. No size button is checked,
                // so Create would fall through to the largest size.
                Program.HandleException(ex, "Unable to open global configuration.");
                return;
            }
            if (bAlgorithm == AlgorithmRSA)
            {
                labelKeyFileName.Text = @"RSA Key File Name";
                Text = "Create RSA Key";
                this.openFileDialogKeyFileName.Filter = "RSA Key Files (*.rsa)|*.rsa|All files (*.*)|*.*";
            }
            else if (bAlgorithm == AlgorithmECDSA)
            {
                labelKeyFileName.Text = @"ECSA Key File Name";
                Text = "Create ECDSA Key";
                this.openFileDialogKeyFileName.Filter = "ECDSA Key Files (*.ecdsa)|*.ecdsa|All files (*.*)|*.*";
            }
            else
            {
                labelKeyFileName.Text = @"DSA Key File Name";
                Text = "Create DSA Key";
                this.openFileDialogKeyFileName.Filter = "DSA Key Files (*.dsa)|*.dsa|All files (*.*)|*.*";
            }            
            // The dialog's initial directory is also the folder for the default key file built
            // below, named by algorithm with the matching extension.
            openFileDialogKeyFileName.InitialDirectory = ConfigHelpers.GetWriteDataDir("Server Keys", "");
            if (bAlgorithm == AlgorithmRSA)
            {
                System.IO.FileInfo rsa = new System.IO.FileInfo(System.IO.Path.Combine(openFileDialogKeyFileName.InitialDirectory, @"Robo-FTP Server.rsa"));
                textBoxKeyFileName.Text = rsa.FullName;
            }
            else if (bAlgorithm == AlgorithmECDSA)
            {
                System.IO.FileInfo dec = new System.IO.FileInfo(System.IO.Path.Combine(openFileDialogKeyFileName.InitialDirectory, @"Robo-FTP Server.ecdsa"));
                textBoxKeyFileName.Text = dec.FullName;
            }
            else
            {
                System.IO.FileInfo dsa = new System.IO.FileInfo(System.IO.Path.Combine(openFileDialogKeyFileName.InitialDirectory, @"Robo-FTP Server.dsa"));
                textBoxKeyFileName.Text = dsa.FullName;
            }
            // Preselects the middle size: 2048 for RSA and DSA, or the middle ECDSA choice.
            radioButton2048Bits.Checked = true;
        }

        private void buttonKeyFile_Click(object sender, EventArgs e)
        {
            DialogResult dr = Program.CommonDialog(openFileDialogKeyFileName);
            dr = openFileDialogKeyFileName.ShowDialog();
            // Only an OK result replaces the file name; cancelling keeps the previous text.
            if (dr == DialogResult.OK)
                textBoxKeyFileName.Text = openFileDialogKeyFileName.FileName;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        
        private void buttonCreate_Click(object sender, EventArgs e)
        {
            // An empty name shows an algorithm-specific error and leaves the dialog open without
            // starting the worker.
            if (textBoxKeyFileName.Text == "")
            {                
                if (bAlgorithm == AlgorithmRSA)
                    MessageBoxEx.Show(this, @"Key file name required to create RSA key.", @"Create RSA Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else if (bAlgorithm == AlgorithmECDSA)
                    MessageBoxEx.Show(this, @"Key file name required to create ECDSA key.", @"Create ECDSA Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBoxEx.Show(this, @"Key file name required to create DSA key.", @"Create DSA Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Each button maps to a size per family. For RSA and DSA the sizes are 1024, 2048 and
            // 4096; for ECDSA they are 248, 380 and 512. The final else also covers the case where
            // no button is checked.
            if (radioButton1024Bits.Checked)
            {
                keySize = bAlgorithm == AlgorithmECDSA ? 248 : 1024;
            }
            else if (radioButton2048Bits.Checked)
            {
                keySize = bAlgorithm == AlgorithmECDSA ? 380 : 2048;
            }
            else
            {
                keySize = bAlgorithm == AlgorithmECDSA ? 512 : 4096;
            }
            // Both buttons are disabled while the worker runs, so no second run can start. The
            // marquee bar shows activity without a percentage because the worker never reports
            // progress.
            buttonCancel.Enabled = buttonCreate.Enabled = false;
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.Enabled = progressBar1.Visible = true;
            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Runs off the UI thread. An exception from Generate or SavePrivateKey is reported through
        /// e.Error in the completion handler instead of reaching the form directly.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            TElSSHKey key = new TElSSHKey();
            key.Generate(bAlgorithm, keySize);
            key.SavePrivateKey(textBoxKeyFileName.Text, "");
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failure is reported and the dialog returns Cancel; success returns OK. Either way
            // the form closes, so the buttons disabled in buttonCreate_Click are never re-enabled.
            if (e.Error != null)
            {
                Program.HandleException(e.Error, "Unable to create key.");
                DialogResult = DialogResult.Cancel;
            }
            else
                DialogResult = DialogResult.OK;
            Close();
        }
    }
}
