using System.Windows.Forms;

namespace RoboServerConsole
{
    /// <summary>
    /// The About box: product name, version and copyright.
    /// </summary>
    public partial class AboutRoboFTPServer : Form
    {
        public AboutRoboFTPServer()
        {
            InitializeComponent();
            labelVersion.Text = "Version " + Application.ProductVersion;
        }
    }
}
