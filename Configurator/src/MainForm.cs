/*
 * Hosts the configurator's main window, where a fixed tree of eight root nodes on the left chooses
 * which settings page fills the right-hand panel. The constructor builds every page up front from
 * the shared config manager and then selects the node the caller asked for. The AfterSelect
 * handler swaps pages into the panel and records whether the Logging or Connection page has been
 * shown. OK, Default and Help all act on the current node, and OK writes back only those two
 * pages, and only once they have been shown. The window position is restored from user settings on
 * load and saved on close, and the window is recentred when too little of it is visible after it
 * is shown.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenvaRen;
using Common.Logging;
using log4net;

namespace Configurator
{
    public partial class MainForm : Form
    {
        #region Global variables
        /// <summary>
        /// One instance of each page is kept for the window's whole life, so switching away from a
        /// node and back reuses the same control along with any edits not yet saved.
        /// </summary>
        private ConnectionTab userControlConnectionTab;
        private ManageSitesTab userControlManageSitesTab;
        private LoggingTab userControlLoggingTab;
        private ConfigurePGPTab userControlConfigurePGPTab;
        private ConfigureSSHTab userControlConfigureSSHTab;
        private ConfigureSSLTab userControlConfigureSSLTab;
        private LicenseTab userControlLicenseTab;
        private ManageEmailTab userControlEmailServerTab;

        /// <summary>
        /// These flags are set only when the matching page is put in the panel, and OK and Default
        /// check them so that a page never shown is neither saved nor reset.
        /// </summary>
        private bool bConnectionTab_Loaded;
        private bool bLoggingTab_Loaded;

        private string strProgramTitle;
        #endregion
        
        #region Global objects
        /// <summary>
        /// The same config manager is passed to every page and also supplies the install directory
        /// used for the help file.
        /// </summary>
        private IConfigManager m_Registry;
        #endregion

        #region Constructor
        public MainForm(IConfigManager registry, string ProgramTitle, 
            int SelectedIndex, bool bAdmin)
        {
            // InitializeComponent has to run first because the tree, panel and help provider it
            // creates are used in the steps below.
            InitializeComponent();

            m_Registry = registry;
            strProgramTitle = ProgramTitle;

            // Set HELP Path
            String helpDir = registry.InstallDir;
            // The help path is the install directory plus the file name, so an install directory
            // of "C:\App" gives "C:\App\Robo-FTP.chm".
            RoboHelp.HelpNamespace = helpDir + "\\Robo-FTP.chm";

            // =====================================================================
            // Create the User Controls
            // =====================================================================
            userControlConnectionTab = new ConnectionTab(registry, ProgramTitle);
            userControlManageSitesTab = new ManageSitesTab(registry, ProgramTitle);
            // Unlike the other pages, LoggingTab is built with no arguments and receives the
            // registry and title through a separate Initialize call.
            userControlLoggingTab = new LoggingTab();
            userControlLoggingTab.Initialize(registry, ProgramTitle);
            userControlConfigurePGPTab = new ConfigurePGPTab(registry, ProgramTitle);
            userControlConfigureSSHTab = new ConfigureSSHTab(registry, ProgramTitle);
            userControlConfigureSSLTab = new ConfigureSSLTab(registry, ProgramTitle);
            userControlLicenseTab = new LicenseTab(registry, ProgramTitle);
            userControlEmailServerTab = new ManageEmailTab(registry, ProgramTitle);


            // Select Tab for User
            treeViewMainForm.SelectedNode = treeViewMainForm.Nodes[SelectedIndex];

            // Set title bar
            if (bAdmin)
            {
                // bAdmin only changes the title bar; otherwise the title set in the designer is
                // kept.
                this.Text = "Administrator: " + ProgramTitle + " Configurator";
            }
        }
        #endregion

        #region GUI Actions
        private void treeViewMainForm_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // For a child node this holds the index of its parent, so any node under a root shows
            // that root's page.
            int iSelectedIndex;

            // Get the Index of the First Node of the given Tree Node.
            // Note: - The first node has no Parent.
            //       - All other nodes have a Parent.
            //       - Only one level (Level 2) is acceptible for this application.

            if ((e.Node.Parent != null) && (e.Node.Parent.GetType() == typeof(TreeNode)))
                iSelectedIndex = e.Node.Parent.Index;
            else
                iSelectedIndex = e.Node.Index;

            // Use switch statement to locate the parent tree node.
            switch (iSelectedIndex)
            {
                // The case numbers follow the root node order from the designer, so reordering or
                // inserting nodes there means renumbering these cases.
                case 0:
                    // Clear only detaches the previous page without disposing it, since the page
                    // is still held in its field and is added back on a later selection.
                    panelMainForm.Controls.Clear();
                    bLoggingTab_Loaded = true;
                    userControlLoggingTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlLoggingTab);
                    break;
                case 1:
                    panelMainForm.Controls.Clear();
                    userControlManageSitesTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlManageSitesTab);
                    break;
                case 2:
                    panelMainForm.Controls.Clear();
                    userControlConfigurePGPTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlConfigurePGPTab);
                    break;
                case 3:
                    panelMainForm.Controls.Clear();
                    userControlConfigureSSLTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlConfigureSSLTab);
                    break;
                case 4:
                    panelMainForm.Controls.Clear();
                    userControlConfigureSSHTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlConfigureSSHTab);
                    break;
                case 5:
                    panelMainForm.Controls.Clear();
                    userControlEmailServerTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlEmailServerTab);
                    break;
                case 6:
                    panelMainForm.Controls.Clear();
                    bConnectionTab_Loaded = true;
                    userControlConnectionTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlConnectionTab);
                    break;
                case 7:
                    panelMainForm.Controls.Clear();
                    userControlLicenseTab.Dock = DockStyle.Fill;
                    panelMainForm.Controls.Add(userControlLicenseTab);
                    break;
            }
        }

        /// <summary>
        /// Cancel saves none of the pages, but closing still raises FormClosing, so the window
        /// position is still stored.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Only the Logging and Connection pages are written here, and each only if it was
            // shown at least once during this session.
            if (bLoggingTab_Loaded == true)
                userControlLoggingTab.set_LoggingTab();
            if (bConnectionTab_Loaded == true)
                userControlConnectionTab.set_ConnectionTab();
            
            this.Close();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            string hpFilename = null;
            
            // Get the current selected node.
            string strList;
            // TreeNode.ToString returns "TreeNode: " followed by the node text, which is the form
            // every case label below matches against.
            strList = treeViewMainForm.SelectedNode.ToString();
            // Determine WHICH the selected node and assiciate the appropriate HTM Help file.
            switch (strList)
            {
                case("TreeNode: Files"):
                    hpFilename = "Cfg_File_Configuration.htm";
                    break;
                case("TreeNode: Connection"):
                    hpFilename = "Cfg_Connection_Configuration.htm";
                    break;
                case("TreeNode: Logging"):
                    hpFilename = "Cfg_Logging_Configuration.htm";
                    break;
                case("TreeNode: Manage Sites"):
                    hpFilename = "Cfg_Servers_Configuration.htm";
                    break;
                case("TreeNode: Configure PGP"):
                    hpFilename = "Cfg_Configure_PGP_Configuration_.htm";
                    break;
                case("TreeNode: Configure SSL"):
                    hpFilename = "Cfg_Configure_SSL_Configuration_.htm";
                    break;
                case("TreeNode: Configure SSH"):
                    hpFilename = "Cfg_Configure_SSH_Configuration_.htm";
                    break;
                case ("TreeNode: Outbound Email (SMTP)"):
                    hpFilename = "Cfg_Email_Configuration_.htm";
                    break;
                // License Managment has no case here, so it falls through to the general
                // configurator help page.
                default:
                    hpFilename = "Using_the_Robo_FTP_Configurator_.htm";
                    break;
            }
            // Show Help and associate it with the current node.
            Help.ShowHelp(this, RoboHelp.HelpNamespace, hpFilename);
        }

        private void buttonDefault_Click(object sender, EventArgs e)
        {
            // determine the selected node currently chosen.
            string strList;
            // The node text is matched the same way as in the Help handler; Default resets only
            // the Connection and Logging pages, and only if they have been shown.
            strList = treeViewMainForm.SelectedNode.ToString();

            switch (strList)
            {
                case ("TreeNode: Connection"):
                    if (bConnectionTab_Loaded == true)
                        userControlConnectionTab.reset_ConnectionTab();
                    break;
                case ("TreeNode: Logging"):
                    if (bLoggingTab_Loaded == true)
                        userControlLoggingTab.reset_LoggingTab();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Form location and aspect

        /// <summary>
        /// On first run the stored setting holds its default of 610, 266, and Load runs before
        /// Shown, so the on-screen check sees the restored position.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            Location = Properties.Settings.Default.MainFormLocation;
        }


        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This runs on every way the window closes, including Cancel, OK and the title-bar
            // close button.
            Properties.Settings.Default.MainFormLocation = Location;
            Properties.Settings.Default.Save();
        }

        // Is at least 25% of the form on the display?
        private bool IsOnScreen(double minPercentOnScreen = 0.25)
        {
            // Overlap area is summed over all screens, and Rectangle.Intersect gives an empty
            // rectangle (area 0) for a screen the form does not touch. For example, a 400x300 form
            // with only a 100-pixel-wide strip visible gives 30000 / 120000 = 0.25, which passes
            // the default threshold.
            double totalArea = 0;
            Rectangle formRect = new Rectangle(Left, Top, Width, Height);

            // Iterate through all screens
            foreach (Screen screen in Screen.AllScreens)
            {
                Rectangle overlapRect = Rectangle.Intersect(formRect, screen.WorkingArea);
                totalArea += overlapRect.Width * overlapRect.Height;
            }

            double percentOnScreen = totalArea / (formRect.Width * formRect.Height);
            return percentOnScreen >= minPercentOnScreen;
        }

        // Move whole form to primary screen
        private void MoveToCenter()
        {
            // The first entry of AllScreens is used, and only its working-area width and height
            // enter the formula. For example, a 1920x1040 area and a 584x480 form give Left 668
            // and Top 280.
            Screen screen = Screen.AllScreens[0];   // primary screen
            Left = (screen.WorkingArea.Width - Width) / 2;
            Top = (screen.WorkingArea.Height - Height) / 2;
        }

        private void FormShownHandler(object sender, EventArgs e)
        {
            // Shown is raised after Load has applied the saved location, so a position saved on a
            // display that is no longer attached gets pulled back here.
            if (!IsOnScreen())
                MoveToCenter();
        }
#endregion
    }
}
