// @cond DOXYGEN_SKIP_FILE
#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace RoboServerConsole
    {
    public partial class Status : UserControl
        {
        #region Constructor

        public Status()
            {
            InitializeComponent();
            // Runs after InitializeComponent, which creates the label, and replaces its designer
            // placeholder text with that placeholder plus the running application's product
            // version.
            labelRoboServerVersion.Text = "Robo-FTP Server v" + Application.ProductVersion;
            }

        #endregion

        #region EventHandler

        /// <summary>
        /// Wired to the About button's Click event in InitializeComponent; opens the About dialog
        /// centered on its parent through Program.ShowDialog.
        /// </summary>
        private void buttonAbout_Click(object sender, EventArgs e)
            {
            var roboServerAbout = new AboutRoboFTPServer {StartPosition = FormStartPosition.CenterParent};
            Program.ShowDialog(roboServerAbout);
            }

        #endregion
        }
    }// @endcond
