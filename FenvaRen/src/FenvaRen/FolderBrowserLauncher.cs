using System.Windows.Forms;

namespace FenvaRen
{
    /// <summary>
    /// Shows a folder browser over its owner window, opened at the dialog's SelectedPath.
    /// </summary>
    public static class FolderBrowserLauncher
    {
        public static DialogResult ShowFolderBrowser(FolderBrowserDialog dlg, IWin32Window owner)
        {
            return dlg.ShowDialog(owner);
        }
    }
}
