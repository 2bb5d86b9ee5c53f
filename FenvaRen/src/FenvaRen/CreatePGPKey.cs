/*
 * Collects a user ID, algorithm, key size, expiry and passphrase in a dialog, then creates a new
 * PGP key pair and adds it to the public and secret keyring files named by the config store.
 * OK_button_Click validates the input, hands DoSomeWork to a ProgressBarForm as a WaitCallback,
 * and waits on that modal dialog. DoSomeWork builds the key in SecKey, merges it into KeyRing and
 * saves both files. It reports failure only by setting ErrorMessage, which OK_button_Click checks
 * once the dialog returns. SecKey and KeyRing are created in the Load handler, so they exist
 * before OK can be clicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Threading;
using Common.Logging;

namespace FenvaRen
{
   public class CreatePGPKey : System.Windows.Forms.Form
   {
      /// <summary>
      /// Empty means the last DoSomeWork run succeeded. On failure DoSomeWork sets it to a
      /// user-facing message instead of throwing, and OK_button_Click clears it before each run.
      /// </summary>
      private string ErrorMessage;

      /// <summary>
      /// Key generated by DoSomeWork. OK_button_Click later reads its key ID, and those of its
      /// subkeys, to store the passphrase.
      /// </summary>
      private SBPGPKeys.TElPGPSecretKey SecKey;
      /// <summary>
      /// Loaded from the two keyring files, given the new secret key, then saved back to the same
      /// files.
      /// </summary>
      private SBPGPKeys.TElPGPKeyring KeyRing;
      /// <summary>
      /// Both keyring paths are resolved from the config store in the constructor and are used for
      /// loading and for saving.
      /// </summary>
      private string PublicKeyFile;
      private string SecretKeyFile;
      private string strProgramTitle;
      /// <summary>
      /// Config store supplying the install folder, the keyring paths and the password storage.
      /// </summary>
      private IConfigManager m_Registry;   
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.TextBox KeyUserName_textBox;
      private System.Windows.Forms.TextBox KeyComment_textBox;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.TextBox KeyEMailAddress_textBox;
      private System.Windows.Forms.Label label3;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.RadioButton Bits2048_radioButton;
      private System.Windows.Forms.RadioButton Bits1024_radioButton;
      private System.Windows.Forms.RadioButton Bits4096_radioButton;
      private System.Windows.Forms.Panel panel1;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.RadioButton Date_radioButton;
      private System.Windows.Forms.RadioButton Never_radioButton;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.TextBox KeyValidation_textBox;
      private System.Windows.Forms.Label label6;
      private System.Windows.Forms.TextBox KeyPassphrase_textBox;
      private System.Windows.Forms.Label label7;
      private System.Windows.Forms.CheckBox ShowTyping_checkBox;
      private System.Windows.Forms.CheckBox SavePassphrase_checkBox;
      private System.Windows.Forms.Button OK_button;
      private System.Windows.Forms.Button Cancel_button;
      private System.Windows.Forms.DateTimePicker KeyExpires_dateTimePicker;
      public System.Windows.Forms.HelpProvider RoboHelp;
      private Panel panel3;
      private RadioButton radioButtonRSA;
      private RadioButton radioButtonDSA;
      private Label label8;
      private CheckBox checkBoxCompat;
      private ILog logger = LogManager.GetLogger<CreatePGPKey>();
   

      public CreatePGPKey(IConfigManager registry,string ProgramTitle)
      {
         InitializeComponent();

         m_Registry = registry;
         strProgramTitle = ProgramTitle;
         // The designer leaves HelpNamespace empty, so the help file path is only set here, under
         // the install folder.
         RoboHelp.HelpNamespace = m_Registry.InstallDir + "Robo-FTP.chm";

         PublicKeyFile = m_Registry.GetStoreFilePath("PGP Keys", "Robo-FTP.pkr");
         SecretKeyFile = m_Registry.GetStoreFilePath("PGP Keys", "Robo-FTP.skr");
         // Both passphrase boxes start empty, so the checkbox is enabled here; the two TextChanged
         // handlers repeat the same test.
         if(KeyPassphrase_textBox.Text == "" &&
            KeyValidation_textBox.Text == "")
         {
            ShowTyping_checkBox.Enabled = true;
         }

         // The expiry date defaults to one year from now. The picker stays disabled until the date
         // option is chosen, because Never is checked by default.
         KeyExpires_dateTimePicker.Value = System.DateTime.Now.AddYears(1);

      }

      private void Cancel_button_Click(object sender, System.EventArgs e)
      {
         this.Close();
      }

      /// <summary>
      /// A PasswordChar of (char)0 shows the text as typed, and '*' masks each character again.
      /// Both boxes are switched together so they always look alike.
      /// </summary>
      private void ShowTyping_checkBox_CheckedChanged(object sender, System.EventArgs e)
      {
         if(ShowTyping_checkBox.Checked == true)
         {
            KeyPassphrase_textBox.PasswordChar = (char) 0;
            KeyValidation_textBox.PasswordChar = (char) 0;
         }
         else
         {
            KeyPassphrase_textBox.PasswordChar = '*';
            KeyValidation_textBox.PasswordChar = '*';
         }
      }

      private void KeyPassphrase_textBox_TextChanged(object sender, System.EventArgs e)
      {
         if(KeyPassphrase_textBox.Text == "" &&
            KeyValidation_textBox.Text == "")
         {
            ShowTyping_checkBox.Enabled = true;
         }
      }

      private void KeyValidation_textBox_TextChanged(object sender, System.EventArgs e)
      {
         if(KeyPassphrase_textBox.Text == "" &&
            KeyValidation_textBox.Text == "")
         {
            ShowTyping_checkBox.Enabled = true;
         }
      }

      private void OK_button_Click(object sender, System.EventArgs e)
      {
         // The checks run in order and stop at the first failure, so only one error box is shown.
         // Nothing is generated until all three pass.
         if (KeyUserName_textBox.Text.Length < 5)
         {
            MessageBoxEx.Show(this,"A Key User Name of at least five characters is required to create a key. ", 
               strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }

         if (KeyPassphrase_textBox.Text.Length < 8)
         {
            MessageBoxEx.Show(this,"A Key Passphrase of at least eight characters is required to create a key. ", 
               strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }

         if (KeyPassphrase_textBox.Text != KeyValidation_textBox.Text)
         {
            MessageBoxEx.Show(this,"Key passphrase and verification don't match. ", 
               strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }
      
         // Cleared so that a message left from an earlier failed attempt is not shown again after
         // this run.
         ErrorMessage = "";
      
         try
         {
            Application.EnableVisualStyles();
            ProgressBarForm pbForm = new ProgressBarForm("Creating New PGP Key...",
               new WaitCallback(DoSomeWork));
            // ShowDialog blocks until the progress form closes; the outcome of DoSomeWork is then
            // read from ErrorMessage and SecKey.
            pbForm.ShowDialog(this);
         }
         catch (Exception ex)
         {
            // Reached when showing or running the progress form throws. Errors caught inside
            // DoSomeWork come back through ErrorMessage instead.
            MessageBox.Show(ex.Message,strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            logger.Error("Failed Creating New PGP Key...", ex);
            return;
         }
         if (ErrorMessage != "")
         {
            MessageBoxEx.Show(this,ErrorMessage, strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }

         // The same passphrase is written once for the primary key and once per subkey, each under
         // PGPKeys\ plus that key's ID in hex. For example, ID bytes 1A 2B give 1A-2B from
         // BitConverter and 1A2B once the dashes are removed. With no subkeys, the loop writes
         // nothing more.
         if (SavePassphrase_checkBox.Checked)
         {
  
            byte[] id;
            string hexId;
            id = SecKey.KeyID();
            hexId = BitConverter.ToString(id);
            hexId = hexId.Replace("-","");
            m_Registry.WritePassword("", "PGPKeys\\" + hexId, this.KeyPassphrase_textBox.Text);

            for (int i = 0; i < SecKey.SubkeyCount; i++)
            {
               id = SecKey[i].KeyID();
               hexId = BitConverter.ToString(id);
               hexId = hexId.Replace("-", "");
               m_Registry.WritePassword("", "PGPKeys\\" + hexId, this.KeyPassphrase_textBox.Text);
            }
         }

         MessageBoxEx.Show(this,"New PGP keypair successfully created.", 
            strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
         this.Close();
      }

      /// <summary>
      /// The date picker is enabled only while the date option is checked.
      /// </summary>
      private void Date_radioButton_CheckedChanged(object sender, System.EventArgs e)
      {
         if (Date_radioButton.Checked)
            KeyExpires_dateTimePicker.Enabled = true;
         else
            KeyExpires_dateTimePicker.Enabled = false;
       
      }

      /// <summary>
      /// Runs as the progress form's WaitCallback; status is not used. It reads the form's
      /// controls, fills SecKey and stores the key in the keyring files. Each failure sets
      /// ErrorMessage and returns early, so a later step runs only after the earlier ones succeed.
      /// </summary>
      private void DoSomeWork(Object status)
      {
         // Defaults used when no size option is checked: 2048 bits for both keys, with RSA.
         int Bits = 2048;
         int SigningKeyBitLength = Bits;
         int Algorithm = 1; // RSA

         try
         {
            string UserID;
            int Expires;

            // Create user ID
            UserID = KeyUserName_textBox.Text;
            // The user ID takes the form Name (Comment) <e-mail>, and each optional part is added
            // only when its box is non-empty. For example, a name and comment with no e-mail give
            // Name (Comment).
            if (KeyComment_textBox.Text!= "")
               UserID = UserID + " (" + KeyComment_textBox.Text + ")";
            if (KeyEMailAddress_textBox.Text != "")
               UserID = UserID + " <" + KeyEMailAddress_textBox.Text + ">";

            if(radioButtonDSA.Checked)
                Algorithm = 17; // DSA

            // Bits is the encryption subkey size and SigningKeyBitLength is the primary key size.
            // They differ only for DSA at 4096, which gives a 2048-bit DSA primary key with a
            // 4096-bit Elgamal subkey.
            if (Bits2048_radioButton.Checked)
            {
               Bits = 2048;
               SigningKeyBitLength = 2048;
            }
            else if (Bits4096_radioButton.Checked)
            {
               Bits = 4096;
                // DSA signing keys are limited to 2048 bits
               SigningKeyBitLength = (radioButtonDSA.Checked)? 2048: 4096;
            }
            else if (Bits1024_radioButton.Checked)
            {
               Bits = 1024;
               SigningKeyBitLength = 1024;
            }

            //Create expiration date for Key
            if (Never_radioButton.Checked)
            {
               Expires = 0;
            }
            else
            {
               // Expires counts days from now to midnight of the chosen date, plus one. Example:
               // at 10:00, a date 365 days ahead gives 364 days 14 hours, so Days is 364 and
               // Expires is 365. Choosing today gives 1. A past date gives zero or less, which
               // skips the expiration subpackets below.
               DateTime Today = System.DateTime.Now;
               DateTime Year = KeyExpires_dateTimePicker.Value;
               TimeSpan ts;

               ts = Year.Date.Subtract(Today);
               Expires = ts.Days + 1;
            }

            try
            {
                // Compatibility mode sets the built-in extended crypto provider as default, then
                // generates with one bit length for the chosen algorithm. It skips all the
                // re-signing below.
                if (checkBoxCompat.Checked)
                {
                    SBCryptoProvBuiltInEx.TElBuiltInExtendedCryptoProvider.SetAsDefault();
                    SecKey.Generate(KeyPassphrase_textBox.Text, Bits, Algorithm, UserID, false, Expires);
                }
                else
                {
                    // generate primary key and encryption sub-key
                    int PubKeyAlgorithmID;
                    int SubKeyAlgorithmID;
                    // RSA pairs an RSA primary key with an RSA subkey, and DSA pairs a DSA primary
                    // key with an Elgamal subkey (ID 16). SubKeyAlgorithmID later picks which
                    // subkey branch runs.
                    if (!this.radioButtonDSA.Checked)
                    {
                        PubKeyAlgorithmID = 1; // RSA
                        SubKeyAlgorithmID = 1; // RSA
                        SecKey.Generate(this.KeyPassphrase_textBox.Text, SigningKeyBitLength, PubKeyAlgorithmID, Bits, SubKeyAlgorithmID, UserID, Expires);
                    }
                    else
                    {
                        PubKeyAlgorithmID = 17; // DSA
                        SubKeyAlgorithmID = 16; // Elgamal
                        SecKey.Generate(this.KeyPassphrase_textBox.Text, SigningKeyBitLength, PubKeyAlgorithmID, Bits, SubKeyAlgorithmID, UserID, Expires);
                    }
    
                  // re-sign the primary user ID with key flags, features and expiration
                  SBPGPKeys.TElPGPUserID userid = SecKey.PublicKey.get_UserIDs(0);
                  // A new self-signature for the first user ID carries the key flags (certify and
                  // sign), the features subpacket with modification detection, and the expiry when
                  // Expires is positive. Each subpacket is added first and then fetched by type to
                  // set its fields.
                  SBPGPKeys.TElPGPSignature tempSig = new SBPGPKeys.TElPGPSignature();
                  tempSig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, true, false);
                  tempSig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seFeatures, true, false);
                  if (Expires > 0)
                  {
                     tempSig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime, true, false);
                     SBPGPEntities.TElPGPKeyExpirationTimeSignatureSubpacket expSubpacket =
                        (SBPGPEntities.TElPGPKeyExpirationTimeSignatureSubpacket)
                        tempSig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime,0);
                     // Converts days to seconds; for example, 365 days gives 31,536,000.
                     expSubpacket.Expires = Expires * 24 * 60 * 60; // number of seconds
                  }
                  SBPGPEntities.TElPGPFeaturesSignatureSubpacket tempSubpacket =
                     (SBPGPEntities.TElPGPFeaturesSignatureSubpacket)
                     tempSig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seFeatures,0);
                  tempSubpacket.ModificationDetection = true;
                  SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket keyFlags = (SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket)
                     tempSig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, 0);
                  keyFlags.CertifyOtherKeys = true;
                  keyFlags.SignData = true;
                  // Index 0 is taken to be the self-signature made by Generate. It is removed only
                  // after the replacement has been signed, and then the new one is added.
                  SecKey.Sign(SecKey.PublicKey, userid, tempSig, 0);

                  // replace the user ID's self-signature
                  userid.RemoveSignature(0);
                  userid.AddSignature(tempSig);

                  // re-sign the sub-key with encryption flags
                  if (SubKeyAlgorithmID == 1)
                  {
                     // For the RSA subkey, the subkey first signs the primary key into empty. That
                     // signature is passed along when the primary key signs the subkey into fSig,
                     // which then replaces the subkey's first signature.
                     SBPGPKeys.TElPGPSecretSubkey signKey = SecKey[0];
                     SBPGPKeys.TElPGPSignature empty = new SBPGPKeys.TElPGPSignature();
                     SBPGPKeys.TElPGPSignature fSig = new SBPGPKeys.TElPGPSignature();
                     if (Expires > 0)
                     {
                        fSig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime, true, false);
                        SBPGPEntities.TElPGPKeyExpirationTimeSignatureSubpacket expSubpacket =
                                 (SBPGPEntities.TElPGPKeyExpirationTimeSignatureSubpacket)
                                 fSig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime,0);
                              expSubpacket.Expires = Expires * 24 * 60 * 60; // number of seconds
                     }
                     fSig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, true, false);
                     keyFlags = (SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket)
                        fSig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, 0);
                     // The subkey flags mark encryption only, for data and for storage. Expiry is
                     // carried the same way as on the user ID.
                     keyFlags.EncryptData = true;
                     keyFlags.EncryptStorage = true;
                     signKey.Sign(SecKey.PublicKey, empty, null);
                     SecKey.Sign(signKey.PublicKey, fSig, empty);
                     signKey.PublicKey.RemoveSignature(0);
                     signKey.PublicKey.AddSignature(fSig);
                  }
                  else
                  {
                     // The Elgamal subkey is signed by the primary key alone, with no signature
                     // from the subkey. Its first signature is then replaced the same way.
                     SBPGPKeys.TElPGPPublicSubkey encKey = SecKey[0].PublicKey;
                     SBPGPKeys.TElPGPSignature fSig = new SBPGPKeys.TElPGPSignature();
                     if (Expires > 0)
                     {
                        fSig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime, true, false);
                        SBPGPEntities.TElPGPKeyExpirationTimeSignatureSubpacket expSubpacket =
                                 (SBPGPEntities.TElPGPKeyExpirationTimeSignatureSubpacket)
                                 fSig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime,0);
                              expSubpacket.Expires = Expires * 24 * 60 * 60; // number of seconds
                     }
                     fSig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, true, false);
                     keyFlags = (SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket)
                         fSig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, 0);
                     keyFlags.EncryptData = true;
                     keyFlags.EncryptStorage = true;
                     SecKey.Sign(encKey, fSig, null);
                     encKey.RemoveSignature(0);
                     encKey.AddSignature(fSig);
                  }
               }
            }
            catch (Exception e)
            {
               // Any failure in generation or re-signing stops here, before the keyring files are
               // touched.
               ErrorMessage = "Cannot generate key.\r\n" + e.Message;
               return;
            }

            // Try loading the keyring, but if the file is invalid,
            // then tough luck... no sense in combining your keys
            // with those of an invalid keyring.
            try
            {
               // Existing keys are loaded first so that the save below keeps them along with the
               // new key. A missing file means there is no keyring yet and is not an error. Any
               // other load failure returns before saving, which leaves the files as they are.
               KeyRing.Load(PublicKeyFile,SecretKeyFile,true);
            }
            catch (FileNotFoundException)
            {
               // Do nothing. This means there was no keyring here.
            }
            catch (Exception e)
            {
               ErrorMessage = "Keyring file is invalid.\n\n\rError: " + e.Message;
               return;
            }

            try 
            {
               KeyRing.AddSecretKey(SecKey);
            }
            catch (Exception e)
            {
               ErrorMessage = "Unable to add secret key.\n\n\rError: " + e.Message;
               return;
            }

            try
            {
               // Writes both files back to the same paths they were loaded from.
               KeyRing.Save(PublicKeyFile,SecretKeyFile,false);
            }
            catch (Exception e)
            {
               ErrorMessage = "Unable to save keyring.\n\n\rError: " + e.Message;
               return;
            }
         }
         catch (ThreadAbortException)
         {
             // ignore
         }
         catch (ThreadInterruptedException)
         {
             // ignore
         }
      }

      private void CreatePGPKey_Load(object sender, System.EventArgs e)
      {
         // Created once per form load, before OK can be clicked. DoSomeWork fills them, and
         // OK_button_Click reads SecKey afterwards.
         SecKey = new SBPGPKeys.TElPGPSecretKey();
         KeyRing = new SBPGPKeys.TElPGPKeyring();
      }

      /// <summary>
      /// Warns when 4096 is chosen while DSA is selected; DSABitWarning rechecks both settings.
      /// </summary>
      private void Bits4096_radioButton_CheckedChanged(object sender, EventArgs e)
      {
         if(this.Bits4096_radioButton.Checked)
            this.DSABitWarning();
      }

      private void radioButtonDSA_CheckedChanged(object sender, EventArgs e)
      {
          // Runs on both checking and unchecking DSA, because DSABitWarning itself tests that DSA
          // is checked.
          DSABitWarning();
      }

      private void DSABitWarning()
      {
           // The size falls back to 1024 when neither 2048 nor 4096 is checked. The message shows
           // only for DSA above 2048, which here means 4096.
           int Bits = 1024;
           if (Bits2048_radioButton.Checked)
           {
               Bits = 2048;
           }
           else if (Bits4096_radioButton.Checked)
           {
               Bits = 4096;
           }
           if (radioButtonDSA.Checked && Bits > 2048)
            {
               MessageBoxEx.Show(this, "PGP keys consist of an encrypting key and a signing key. DSA signing keys are limited to 2048 bits. "  +
                    "If you require both the encryption key and signing key to be " + 
                     Bits.ToString() + " bits, then you should create an RSA key instead.", 
                   strProgramTitle,
                     MessageBoxButtons.OK,
                     MessageBoxIcon.Information);
            }
        }

      /// <summary>
      /// Frees the designer components when disposing, then lets the base form release the rest.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if (components != null) 
            {
               components.Dispose();
            }
         }
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreatePGPKey));
          this.label1 = new System.Windows.Forms.Label();
          this.KeyUserName_textBox = new System.Windows.Forms.TextBox();
          this.KeyComment_textBox = new System.Windows.Forms.TextBox();
          this.label2 = new System.Windows.Forms.Label();
          this.KeyEMailAddress_textBox = new System.Windows.Forms.TextBox();
          this.label3 = new System.Windows.Forms.Label();
          this.label4 = new System.Windows.Forms.Label();
          this.Bits2048_radioButton = new System.Windows.Forms.RadioButton();
          this.Bits1024_radioButton = new System.Windows.Forms.RadioButton();
          this.Bits4096_radioButton = new System.Windows.Forms.RadioButton();
          this.panel1 = new System.Windows.Forms.Panel();
          this.panel2 = new System.Windows.Forms.Panel();
          this.KeyExpires_dateTimePicker = new System.Windows.Forms.DateTimePicker();
          this.Date_radioButton = new System.Windows.Forms.RadioButton();
          this.Never_radioButton = new System.Windows.Forms.RadioButton();
          this.label5 = new System.Windows.Forms.Label();
          this.KeyValidation_textBox = new System.Windows.Forms.TextBox();
          this.label6 = new System.Windows.Forms.Label();
          this.KeyPassphrase_textBox = new System.Windows.Forms.TextBox();
          this.label7 = new System.Windows.Forms.Label();
          this.ShowTyping_checkBox = new System.Windows.Forms.CheckBox();
          this.SavePassphrase_checkBox = new System.Windows.Forms.CheckBox();
          this.OK_button = new System.Windows.Forms.Button();
          this.Cancel_button = new System.Windows.Forms.Button();
          this.RoboHelp = new System.Windows.Forms.HelpProvider();
          this.panel3 = new System.Windows.Forms.Panel();
          this.radioButtonRSA = new System.Windows.Forms.RadioButton();
          this.radioButtonDSA = new System.Windows.Forms.RadioButton();
          this.label8 = new System.Windows.Forms.Label();
          this.checkBoxCompat = new System.Windows.Forms.CheckBox();
          this.panel1.SuspendLayout();
          this.panel2.SuspendLayout();
          this.panel3.SuspendLayout();
          this.SuspendLayout();
          // 
          // label1
          // 
          this.label1.AutoSize = true;
          this.label1.Location = new System.Drawing.Point(9, 10);
          this.label1.Name = "label1";
          this.label1.Size = new System.Drawing.Size(84, 13);
          this.label1.TabIndex = 1;
          this.label1.Text = "Key User Name:";
          // 
          // KeyUserName_textBox
          // 
          this.RoboHelp.SetHelpKeyword(this.KeyUserName_textBox, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.KeyUserName_textBox, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.KeyUserName_textBox, resources.GetString("KeyUserName_textBox.HelpString"));
          this.KeyUserName_textBox.Location = new System.Drawing.Point(12, 26);
          this.KeyUserName_textBox.Name = "KeyUserName_textBox";
          this.RoboHelp.SetShowHelp(this.KeyUserName_textBox, true);
          this.KeyUserName_textBox.Size = new System.Drawing.Size(236, 20);
          this.KeyUserName_textBox.TabIndex = 2;
          // 
          // KeyComment_textBox
          // 
          this.RoboHelp.SetHelpKeyword(this.KeyComment_textBox, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.KeyComment_textBox, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.KeyComment_textBox, resources.GetString("KeyComment_textBox.HelpString"));
          this.KeyComment_textBox.Location = new System.Drawing.Point(12, 65);
          this.KeyComment_textBox.Name = "KeyComment_textBox";
          this.RoboHelp.SetShowHelp(this.KeyComment_textBox, true);
          this.KeyComment_textBox.Size = new System.Drawing.Size(236, 20);
          this.KeyComment_textBox.TabIndex = 4;
          // 
          // label2
          // 
          this.label2.AutoSize = true;
          this.label2.Location = new System.Drawing.Point(9, 49);
          this.label2.Name = "label2";
          this.label2.Size = new System.Drawing.Size(75, 13);
          this.label2.TabIndex = 3;
          this.label2.Text = "Key Comment:";
          // 
          // KeyEMailAddress_textBox
          // 
          this.RoboHelp.SetHelpKeyword(this.KeyEMailAddress_textBox, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.KeyEMailAddress_textBox, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.KeyEMailAddress_textBox, resources.GetString("KeyEMailAddress_textBox.HelpString"));
          this.KeyEMailAddress_textBox.Location = new System.Drawing.Point(12, 104);
          this.KeyEMailAddress_textBox.Name = "KeyEMailAddress_textBox";
          this.RoboHelp.SetShowHelp(this.KeyEMailAddress_textBox, true);
          this.KeyEMailAddress_textBox.Size = new System.Drawing.Size(236, 20);
          this.KeyEMailAddress_textBox.TabIndex = 6;
          // 
          // label3
          // 
          this.label3.AutoSize = true;
          this.label3.Location = new System.Drawing.Point(9, 88);
          this.label3.Name = "label3";
          this.label3.Size = new System.Drawing.Size(101, 13);
          this.label3.TabIndex = 5;
          this.label3.Text = "Key E-Mail Address:";
          // 
          // label4
          // 
          this.label4.AutoSize = true;
          this.RoboHelp.SetHelpKeyword(this.label4, "");
          this.label4.Location = new System.Drawing.Point(1, 2);
          this.label4.Name = "label4";
          this.RoboHelp.SetShowHelp(this.label4, true);
          this.label4.Size = new System.Drawing.Size(77, 13);
          this.label4.TabIndex = 7;
          this.label4.Text = "Key Size (Bits):";
          // 
          // Bits2048_radioButton
          // 
          this.Bits2048_radioButton.AutoSize = true;
          this.Bits2048_radioButton.Checked = true;
          this.Bits2048_radioButton.Location = new System.Drawing.Point(132, 1);
          this.Bits2048_radioButton.Name = "Bits2048_radioButton";
          this.Bits2048_radioButton.Size = new System.Drawing.Size(49, 17);
          this.Bits2048_radioButton.TabIndex = 8;
          this.Bits2048_radioButton.TabStop = true;
          this.Bits2048_radioButton.Text = "2048";
          this.Bits2048_radioButton.UseVisualStyleBackColor = true;
          // 
          // Bits1024_radioButton
          // 
          this.Bits1024_radioButton.AutoSize = true;
          this.Bits1024_radioButton.Location = new System.Drawing.Point(184, 1);
          this.Bits1024_radioButton.Name = "Bits1024_radioButton";
          this.Bits1024_radioButton.Size = new System.Drawing.Size(49, 17);
          this.Bits1024_radioButton.TabIndex = 9;
          this.Bits1024_radioButton.Text = "1024";
          this.Bits1024_radioButton.UseVisualStyleBackColor = true;
          // 
          // Bits4096_radioButton
          // 
          this.Bits4096_radioButton.AutoSize = true;
          this.Bits4096_radioButton.Location = new System.Drawing.Point(81, 1);
          this.Bits4096_radioButton.Name = "Bits4096_radioButton";
          this.Bits4096_radioButton.Size = new System.Drawing.Size(49, 17);
          this.Bits4096_radioButton.TabIndex = 10;
          this.Bits4096_radioButton.Text = "4096";
          this.Bits4096_radioButton.UseVisualStyleBackColor = true;
          this.Bits4096_radioButton.CheckedChanged += new System.EventHandler(this.Bits4096_radioButton_CheckedChanged);
          // 
          // panel1
          // 
          this.panel1.Controls.Add(this.Bits4096_radioButton);
          this.panel1.Controls.Add(this.Bits1024_radioButton);
          this.panel1.Controls.Add(this.Bits2048_radioButton);
          this.panel1.Controls.Add(this.label4);
          this.RoboHelp.SetHelpKeyword(this.panel1, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.panel1, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.panel1, resources.GetString("panel1.HelpString"));
          this.panel1.Location = new System.Drawing.Point(12, 148);
          this.panel1.Name = "panel1";
          this.RoboHelp.SetShowHelp(this.panel1, true);
          this.panel1.Size = new System.Drawing.Size(236, 21);
          this.panel1.TabIndex = 11;
          // 
          // panel2
          // 
          this.panel2.Controls.Add(this.KeyExpires_dateTimePicker);
          this.panel2.Controls.Add(this.Date_radioButton);
          this.panel2.Controls.Add(this.Never_radioButton);
          this.panel2.Controls.Add(this.label5);
          this.RoboHelp.SetHelpKeyword(this.panel2, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.panel2, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.panel2, resources.GetString("panel2.HelpString"));
          this.panel2.Location = new System.Drawing.Point(11, 171);
          this.panel2.Name = "panel2";
          this.RoboHelp.SetShowHelp(this.panel2, true);
          this.panel2.Size = new System.Drawing.Size(237, 29);
          this.panel2.TabIndex = 12;
          // 
          // KeyExpires_dateTimePicker
          // 
          this.KeyExpires_dateTimePicker.CustomFormat = "M/d/yyyy";
          this.KeyExpires_dateTimePicker.Enabled = false;
          this.KeyExpires_dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
          this.KeyExpires_dateTimePicker.Location = new System.Drawing.Point(148, 6);
          this.KeyExpires_dateTimePicker.Name = "KeyExpires_dateTimePicker";
          this.KeyExpires_dateTimePicker.Size = new System.Drawing.Size(85, 20);
          this.KeyExpires_dateTimePicker.TabIndex = 12;
          // 
          // Date_radioButton
          // 
          this.Date_radioButton.AutoSize = true;
          this.Date_radioButton.Location = new System.Drawing.Point(128, 9);
          this.Date_radioButton.Name = "Date_radioButton";
          this.Date_radioButton.Size = new System.Drawing.Size(14, 13);
          this.Date_radioButton.TabIndex = 12;
          this.Date_radioButton.UseVisualStyleBackColor = true;
          this.Date_radioButton.CheckedChanged += new System.EventHandler(this.Date_radioButton_CheckedChanged);
          // 
          // Never_radioButton
          // 
          this.Never_radioButton.AutoSize = true;
          this.Never_radioButton.Checked = true;
          this.Never_radioButton.Location = new System.Drawing.Point(71, 6);
          this.Never_radioButton.Name = "Never_radioButton";
          this.Never_radioButton.Size = new System.Drawing.Size(54, 17);
          this.Never_radioButton.TabIndex = 11;
          this.Never_radioButton.TabStop = true;
          this.Never_radioButton.Text = "Never";
          this.Never_radioButton.UseVisualStyleBackColor = true;
          // 
          // label5
          // 
          this.label5.AutoSize = true;
          this.label5.Location = new System.Drawing.Point(1, 8);
          this.label5.Name = "label5";
          this.label5.Size = new System.Drawing.Size(65, 13);
          this.label5.TabIndex = 7;
          this.label5.Text = "Key Expires:";
          // 
          // KeyValidation_textBox
          // 
          this.RoboHelp.SetHelpKeyword(this.KeyValidation_textBox, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.KeyValidation_textBox, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.KeyValidation_textBox, "Create Key: Key Passphrase Verification - This control permits you to verify the pa" +
        "ssphrase just entered in the previous control. They must be typed identically.");
          this.KeyValidation_textBox.Location = new System.Drawing.Point(12, 268);
          this.KeyValidation_textBox.Name = "KeyValidation_textBox";
          this.KeyValidation_textBox.PasswordChar = '*';
          this.RoboHelp.SetShowHelp(this.KeyValidation_textBox, true);
          this.KeyValidation_textBox.Size = new System.Drawing.Size(236, 20);
          this.KeyValidation_textBox.TabIndex = 16;
          this.KeyValidation_textBox.TextChanged += new System.EventHandler(this.KeyValidation_textBox_TextChanged);
          // 
          // label6
          // 
          this.label6.AutoSize = true;
          this.label6.Location = new System.Drawing.Point(9, 252);
          this.label6.Name = "label6";
          this.label6.Size = new System.Drawing.Size(141, 13);
          this.label6.TabIndex = 15;
          this.label6.Text = "Key Passphrase Verification:";
          // 
          // KeyPassphrase_textBox
          // 
          this.RoboHelp.SetHelpKeyword(this.KeyPassphrase_textBox, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.KeyPassphrase_textBox, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.KeyPassphrase_textBox, resources.GetString("KeyPassphrase_textBox.HelpString"));
          this.KeyPassphrase_textBox.Location = new System.Drawing.Point(12, 229);
          this.KeyPassphrase_textBox.Name = "KeyPassphrase_textBox";
          this.KeyPassphrase_textBox.PasswordChar = '*';
          this.RoboHelp.SetShowHelp(this.KeyPassphrase_textBox, true);
          this.KeyPassphrase_textBox.Size = new System.Drawing.Size(236, 20);
          this.KeyPassphrase_textBox.TabIndex = 14;
          this.KeyPassphrase_textBox.TextChanged += new System.EventHandler(this.KeyPassphrase_textBox_TextChanged);
          // 
          // label7
          // 
          this.label7.AutoSize = true;
          this.label7.Location = new System.Drawing.Point(9, 213);
          this.label7.Name = "label7";
          this.label7.Size = new System.Drawing.Size(86, 13);
          this.label7.TabIndex = 13;
          this.label7.Text = "Key Passphrase:";
          // 
          // ShowTyping_checkBox
          // 
          this.ShowTyping_checkBox.AutoSize = true;
          this.RoboHelp.SetHelpKeyword(this.ShowTyping_checkBox, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.ShowTyping_checkBox, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.ShowTyping_checkBox, "Create Key: Show Typing - This control permits you to specify if you wish to see t" +
        "he passphrase, and the verification of the passphrase, in clear text as you type" +
        " them in. ");
          this.ShowTyping_checkBox.Location = new System.Drawing.Point(160, 206);
          this.ShowTyping_checkBox.Name = "ShowTyping_checkBox";
          this.RoboHelp.SetShowHelp(this.ShowTyping_checkBox, true);
          this.ShowTyping_checkBox.Size = new System.Drawing.Size(88, 17);
          this.ShowTyping_checkBox.TabIndex = 13;
          this.ShowTyping_checkBox.Text = "Show Typing";
          this.ShowTyping_checkBox.UseVisualStyleBackColor = true;
          this.ShowTyping_checkBox.CheckedChanged += new System.EventHandler(this.ShowTyping_checkBox_CheckedChanged);
          // 
          // SavePassphrase_checkBox
          // 
          this.SavePassphrase_checkBox.AutoSize = true;
          this.SavePassphrase_checkBox.Checked = true;
          this.SavePassphrase_checkBox.CheckState = System.Windows.Forms.CheckState.Checked;
          this.RoboHelp.SetHelpKeyword(this.SavePassphrase_checkBox, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.SavePassphrase_checkBox, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.SavePassphrase_checkBox, resources.GetString("SavePassphrase_checkBox.HelpString"));
          this.SavePassphrase_checkBox.Location = new System.Drawing.Point(12, 294);
          this.SavePassphrase_checkBox.Name = "SavePassphrase_checkBox";
          this.RoboHelp.SetShowHelp(this.SavePassphrase_checkBox, true);
          this.SavePassphrase_checkBox.Size = new System.Drawing.Size(109, 17);
          this.SavePassphrase_checkBox.TabIndex = 18;
          this.SavePassphrase_checkBox.Text = "Save Passphrase";
          this.SavePassphrase_checkBox.UseVisualStyleBackColor = true;
          // 
          // OK_button
          // 
          this.OK_button.Location = new System.Drawing.Point(12, 317);
          this.OK_button.Name = "OK_button";
          this.OK_button.Size = new System.Drawing.Size(100, 27);
          this.OK_button.TabIndex = 60;
          this.OK_button.Text = "OK";
          this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
          // 
          // Cancel_button
          // 
          this.Cancel_button.Location = new System.Drawing.Point(148, 317);
          this.Cancel_button.Name = "Cancel_button";
          this.Cancel_button.Size = new System.Drawing.Size(100, 27);
          this.Cancel_button.TabIndex = 66;
          this.Cancel_button.Text = "Cancel";
          this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
          // 
          // RoboHelp
          // 
          this.RoboHelp.HelpNamespace = "";
          // 
          // panel3
          // 
          this.panel3.Controls.Add(this.radioButtonRSA);
          this.panel3.Controls.Add(this.radioButtonDSA);
          this.panel3.Controls.Add(this.label8);
          this.RoboHelp.SetHelpKeyword(this.panel3, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.panel3, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.panel3, resources.GetString("panel3.HelpString"));
          this.panel3.Location = new System.Drawing.Point(13, 126);
          this.panel3.Name = "panel3";
          this.RoboHelp.SetShowHelp(this.panel3, true);
          this.panel3.Size = new System.Drawing.Size(233, 21);
          this.panel3.TabIndex = 67;
          // 
          // radioButtonRSA
          // 
          this.radioButtonRSA.AutoSize = true;
          this.radioButtonRSA.Checked = true;
          this.radioButtonRSA.Location = new System.Drawing.Point(80, 2);
          this.radioButtonRSA.Name = "radioButtonRSA";
          this.radioButtonRSA.Size = new System.Drawing.Size(47, 17);
          this.radioButtonRSA.TabIndex = 9;
          this.radioButtonRSA.TabStop = true;
          this.radioButtonRSA.Text = "RSA";
          this.radioButtonRSA.UseVisualStyleBackColor = true;
          // 
          // radioButtonDSA
          // 
          this.radioButtonDSA.AutoSize = true;
          this.radioButtonDSA.Location = new System.Drawing.Point(131, 2);
          this.radioButtonDSA.Name = "radioButtonDSA";
          this.radioButtonDSA.Size = new System.Drawing.Size(96, 17);
          this.radioButtonDSA.TabIndex = 8;
          this.radioButtonDSA.Text = "DSA(DH/DSS)";
          this.radioButtonDSA.UseVisualStyleBackColor = true;
          this.radioButtonDSA.CheckedChanged += new System.EventHandler(this.radioButtonDSA_CheckedChanged);
          // 
          // label8
          // 
          this.label8.AutoSize = true;
          this.RoboHelp.SetHelpKeyword(this.label8, "");
          this.label8.Location = new System.Drawing.Point(1, 2);
          this.label8.Name = "label8";
          this.RoboHelp.SetShowHelp(this.label8, true);
          this.label8.Size = new System.Drawing.Size(74, 13);
          this.label8.TabIndex = 7;
          this.label8.Text = "Key Algorithm:";
          // 
          // checkBoxCompat
          // 
          this.checkBoxCompat.AutoSize = true;
          this.RoboHelp.SetHelpKeyword(this.checkBoxCompat, "Cfg_Configure_PGP_Create_Key.htm");
          this.RoboHelp.SetHelpNavigator(this.checkBoxCompat, System.Windows.Forms.HelpNavigator.Topic);
          this.RoboHelp.SetHelpString(this.checkBoxCompat, "Create Key: Show Typing - This control permits you to specify if you wish to see t" +
        "he passphrase, and the verification of the passphrase, in clear text as you type" +
        " them in. ");
          this.checkBoxCompat.Location = new System.Drawing.Point(115, 294);
          this.checkBoxCompat.Name = "checkBoxCompat";
          this.RoboHelp.SetShowHelp(this.checkBoxCompat, true);
          this.checkBoxCompat.Size = new System.Drawing.Size(146, 17);
          this.checkBoxCompat.TabIndex = 68;
          this.checkBoxCompat.Text = "Old PGP 2.6 Compatibility";
          this.checkBoxCompat.UseVisualStyleBackColor = true;
          // 
          // CreatePGPKey
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.AutoSize = true;
          this.ClientSize = new System.Drawing.Size(263, 365);
          this.Controls.Add(this.checkBoxCompat);
          this.Controls.Add(this.panel3);
          this.Controls.Add(this.OK_button);
          this.Controls.Add(this.Cancel_button);
          this.Controls.Add(this.SavePassphrase_checkBox);
          this.Controls.Add(this.ShowTyping_checkBox);
          this.Controls.Add(this.KeyValidation_textBox);
          this.Controls.Add(this.label6);
          this.Controls.Add(this.KeyPassphrase_textBox);
          this.Controls.Add(this.label7);
          this.Controls.Add(this.panel2);
          this.Controls.Add(this.panel1);
          this.Controls.Add(this.KeyEMailAddress_textBox);
          this.Controls.Add(this.label3);
          this.Controls.Add(this.KeyComment_textBox);
          this.Controls.Add(this.label2);
          this.Controls.Add(this.KeyUserName_textBox);
          this.Controls.Add(this.label1);
          this.FormBorderStyle = FormBorderStyle.FixedSingle;
          this.HelpButton = true;
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "CreatePGPKey";
          this.ShowIcon = false;
          this.ShowInTaskbar = false;
          this.Text = "Create Key";
          this.Load += new System.EventHandler(this.CreatePGPKey_Load);
          this.panel1.ResumeLayout(false);
          this.panel1.PerformLayout();
          this.panel2.ResumeLayout(false);
          this.panel2.PerformLayout();
          this.panel3.ResumeLayout(false);
          this.panel3.PerformLayout();
          this.ResumeLayout(false);
          this.PerformLayout();

      }
      #endregion
   }
}
