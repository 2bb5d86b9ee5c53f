/*
 * Shows the product's license status and launches license actions. Init stores the config manager
 * and title, then UpdateLicenseTabEnabled reads a fresh RoboLicenseInternals and fills the labels
 * and buttons, or hides the panel when the config scope is not admin. The Manage, Extension and
 * reset actions share one sequence: raise the cancelable BeginManageLicense, relaunch elevated
 * with "-lw" arguments where admin config cannot be written, run LicenseWizard, refresh the tab,
 * then raise EndManageLicense. Each public entry point catches exceptions and reports them in a
 * message box instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace FenvaRen
{
    public partial class LicenseTab : UserControl
    {
        IConfigManager m_Registry;
        string m_strProgramTitle;

        /// <summary>
        /// Leaves m_Registry null, so Init must run before UpdateLicenseTabEnabled or any button
        /// handler, or the first m_Registry.Scope read throws.
        /// </summary>
        public LicenseTab()
        {
            InitializeComponent();
        }

        public LicenseTab(IConfigManager registry, string ProgramTitle)
        {
            InitializeComponent();
            Init(registry, ProgramTitle);
        }


        string m_strProduct;

        public void Init(IConfigManager registry, string ProgramTitle)
        {
            m_Registry = registry;
            m_strProgramTitle = ProgramTitle;

            try
            {

                m_strProduct = "Robo-FTP Server";

                // Any exception from reading the license lands in the catch below and is shown to
                // the user, so a failed read leaves the tab in its designer state rather than
                // stopping the caller.
                UpdateLicenseTabEnabled();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem initializing License menu: " + Environment.NewLine + ex.ToString(), m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Set on each refresh: Unknown when the scope is not admin, otherwise the type read from
        /// the license.
        /// </summary>
        public RoboLicenseInternals.RoboActivationType ActivationType { get; private set; }

        /// <summary>
        /// Returns whether License_panel ended up visible, so a caller can tell whether the license
        /// controls are usable.
        /// </summary>
        public bool UpdateLicenseTabEnabled()
        {
            RoboLicenseInternals license = new RoboLicenseInternals();

            /// Admin?
            if (m_Registry.Scope != ConfigScope.admin)
            {
                this.ActivationType = RoboLicenseInternals.RoboActivationType.Unknown;

                License_panel.Visible = false;
                // Replaces the designer's wording; the label sits behind the panel and is seen
                // only while the panel is hidden.
                Unavilable_label.Text = "This menu is only available to administrators.";
            }
            else
            {
                // populate license 
                    this.ActivationType = license.ActivationType;

                    SoftwareVersion_label.Text = RoboLicenseInternals.CurrentVersion;

                    SerialNumber_textBox.Text = license.SerialNumber;
                    LicenseType_label.Text = license.ActivationType.ToString();

                    // Evaluation states and Unknown offer an extension and make the Manage button
                    // activate; any other type disables the extension and turns the Manage button
                    // into removal. Manage_button_Click_Defn later picks its path from this text.
                    if (ActivationType == RoboLicenseInternals.RoboActivationType.Eval ||
                        license.ActivationType == RoboLicenseInternals.RoboActivationType.EvalExtension ||
                        license.ActivationType == RoboLicenseInternals.RoboActivationType.Unknown)
                    {
                        Extension_button.Enabled = true;

                        Manage_button.Text = "Activate Software License";
                    }
                    else
                    {
                        Extension_button.Enabled = false;

                        Manage_button.Text = "Remove Software License";
                    }

                    License_panel.Visible = true;

                    if (ActivationType == RoboLicenseInternals.RoboActivationType.Eval ||
                       ActivationType == RoboLicenseInternals.RoboActivationType.EvalExtension)
                    {
                        string strText;
                        // Example: 1 day left gives "The trial period will expire in 1 day.", 5
                        // gives "... 5 days.", and 0 or less gives the expired message.
                        if ((int)license.DaysLeft > 0)
                        {
                            strText = "The trial period will expire in ";

                            strText += license.DaysLeft.ToString();
                            if (license.DaysLeft == 1)
                                strText += " day.";
                            else
                                strText += " days.";
                        }
                        else
                        {
                            strText = "The trial license has expired.";
                        }

                        ExpireDays_label.Text = strText;

                    }
                    else if (ActivationType == RoboLicenseInternals.RoboActivationType.Unknown &&
                        license.SerialNumber == "*EVAL*")
                    {
                        ExpireDays_label.Text = "The software evaluation license is expired.";
                    }
                    else
                    {
                        ExpireDays_label.Text = "";
                    }

                /// not admin? see if we can extract an existing removal code to display to the user...
                if (m_Registry.Scope != ConfigScope.admin)
                {
                    IConfigManager registryadmin = new RoboConfigManager<RoboXMLConfig>(ConfigScope.admin).DescendPath("License", true);

                    // The removal code is shown only when the admin-scope config really reports
                    // admin scope; the text box, label and copy button share one visibility, true
                    // only when the trimmed code is non-empty.
                    if (registryadmin.Scope == ConfigScope.admin)
                    {
                        // display the existing removal code if we can...
                        RemovalCode_textBox.Text = registryadmin.Read<string>("RemovalCode", "").Trim();
                        RemovalCode_textBox.Visible = RemovalCode_textBox.Text.Length > 0;
                        RemovalCode_label.Visible = RemovalCode_textBox.Text.Length > 0;
                        RemovalCode_button.Visible = RemovalCode_textBox.Text.Length > 0;

                        /// fix up label with product
                        string s = RemovalCode_label.Text.Replace("<product>", m_strProduct);
                        RemovalCode_label.Text = s;
                    }
                    else
                    {
                        if (License_panel.Visible)
                        {
                            License_panel.Visible = false;
                            Unavilable_label.Text = "This menu requires write access to the system registry to operate. Please run the configurator as administrator to access it.";
                        }
                    }
                }
            }

            return License_panel.Visible;
        }
   
        #region Controller procs
        // Make license BeginManageLicense override-able...
        public event CancelEventHandler BeginManageLicense;
        public event EventHandler EndManageLicense;

        /// <summary>
        /// Returns true when any subscriber set Cancel, and each caller then skips its whole
        /// action. Copying the delegate to a local before the null check keeps an unsubscribe
        /// between check and call from causing a null invocation.
        /// </summary>
        protected virtual bool OnBeginManageLicense()
        {
            CancelEventArgs cea = new CancelEventArgs();
            CancelEventHandler net = BeginManageLicense;
            if (net != null)
                net(this, cea);
            return cea.Cancel;
        }

        protected virtual void OnEndManageLicense()
        {
            EventArgs cea = new EventArgs();
            EventHandler net = EndManageLicense;
            if (net != null)
                net(this, cea);
        }
        #endregion

        private void Manage_button_Click(object sender, EventArgs e)
        {
            Manage_button_Click_Defn("");
        }

        /// <summary>
        /// An empty resumeLicenseWizardAction means a click in this process. A non-empty one is the
        /// action text handed to an elevated relaunch, which skips the permission check and
        /// restores the button text.
        /// </summary>
        public void Manage_button_Click_Defn(string resumeLicenseWizardAction)
        {
            try
            {

                if (!OnBeginManageLicense())
                {
                    // The "-lw" arguments carry the current button text, so the elevated instance
                    // can resume the same activate or remove choice. When the restart is declined
                    // this call returns without touching the license.
                    if (resumeLicenseWizardAction == "" && !ProcessUtils.canWriteToAdminConfig())
                    {
                        // relaunch if needed
                        string[] startargs =
                            {
                                "-lw",      // license wizard
                                Manage_button.Text,
                            };

                        if (ProcessUtils.RestartAsAdministrator(startargs, "You must be administrator before configuring the license activation status.", m_strProgramTitle, false))
                        {
                            Application.Exit();
                        }
                        else
                            return;
                    }
                    else
                    {   // can already write to admin config, so this is a continuation of the license wizard after elevation

                        // Only texts containing "Remove" or "Activate" replace the button text;
                        // anything else keeps the text set by the last refresh.
                        if (resumeLicenseWizardAction.Contains("Remove") || resumeLicenseWizardAction.Contains("Activate"))
                        {
                            Manage_button.Text = resumeLicenseWizardAction;
                        }
                    }

                    LicenseWizard license = new LicenseWizard(m_Registry, m_strProgramTitle);

                    // The remove path reads existing removal codes before removing the activation
                    // for the current version, then passes 2 to ResetWizardStatus, as
                    // ResetLocalLicense does. The activate path shows the wizard only when
                    // DoStartWizard(false) returns true.
                    if (Manage_button.Text.Contains("Remove"))
                    {
                        RoboLicenseInternals licenseInternal = new RoboLicenseInternals();
                        license.ProcessExistingRemovalCodes();
                        license.RemoveLicenseActivation(licenseInternal.Version);
                        license.ResetWizardStatus(2);
                    }
                    else
                        if (license.DoStartWizard(false))
                            license.ShowDialog(this);

                    // Refreshing before EndManageLicense lets subscribers see the updated
                    // activation state and button text.
                    UpdateLicenseTabEnabled();
                    OnEndManageLicense();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem launching software license wizard: " + Environment.NewLine + ex.ToString(), m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Unlike the Manage path there is no resume argument, so admin-config writability is
        /// checked on every call, and the relaunch passes "Extend" as its action.
        /// </summary>
        public void Extension_button_Click_Defn()
        {
            try
            {
                if (!OnBeginManageLicense())
                {
                    if (!ProcessUtils.canWriteToAdminConfig())
                    {
                        string[] startargs = {
                            "-lw",      // license wizard
                            "Extend"
                        };

                        if (ProcessUtils.RestartAsAdministrator(startargs,
                                "You must be administrator before configuring the license activation status.", m_strProgramTitle, false))
                                Application.Exit();
                        else
                            return;
                    }
                    LicenseWizard license = new LicenseWizard(m_Registry, m_strProgramTitle);
                    // Passes true where the Manage path passes false, and shows the dialog
                    // whatever DoStartWizard returns.
                    license.DoStartWizard(true);
                    license.ShowDialog(this);

                    UpdateLicenseTabEnabled();
                    OnEndManageLicense();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem launching software license wizard: " + Environment.NewLine + ex.ToString(), m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void Extension_button_Click(object sender, EventArgs e)
        {
            Extension_button_Click_Defn();
        }


        private void RemovalCode_button_Click(object sender, EventArgs e)
        {
            // Copy only takes the current selection, so the whole read-only code is selected first
            // and deselected afterwards.
            RemovalCode_textBox.SelectAll();
            RemovalCode_textBox.Copy();
            RemovalCode_textBox.DeselectAll();
        }




        /// <summary>
        /// Asks for confirmation before raising BeginManageLicense, so a declined prompt raises no
        /// events. It neither checks admin writability nor reads existing removal codes first,
        /// unlike the remove path of Manage_button_Click_Defn.
        /// </summary>
        public void ResetLocalLicense()
        {
            try
            {
                if (MessageBox.Show("Are you sure you want to reset the software license activation?", "Reset License Activation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    if (!OnBeginManageLicense())
                    {
                        LicenseWizard license = new LicenseWizard(m_Registry, m_strProgramTitle);
                        RoboLicenseInternals licenseInternal = new RoboLicenseInternals();
                        license.RemoveLicenseActivation(licenseInternal.Version);
                        license.ResetWizardStatus(2);

                        UpdateLicenseTabEnabled();
                        OnEndManageLicense();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Problem resetting local license activation state: " + Environment.NewLine + ex.ToString(), m_strProgramTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
