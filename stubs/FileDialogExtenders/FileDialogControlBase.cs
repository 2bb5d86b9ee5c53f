// Stand-in for FileDialogExtenders (a control added to the Windows file dialog), which cannot be had.
// Here the file dialog is shown first, then the control in a window of its own with OK and Cancel.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FileDialogExtenders
{
    /// <summary>
    /// ShowDialog picks a save or an open dialog by FileDlgType, and ShowDialogExt fills it from
    /// the settings that are not null, shows it and keeps the chosen name. It then shows this
    /// control in a fixed window whose OK raises EventClosingDialog. host is set only while that
    /// window is open, so EnableWindow and Close do nothing at other times.
    /// </summary>
    public enum AddonWindowLocation
    {
        Bottom,
        Right,
        BottomRight
    }

    public class FileDialogControlBase : UserControl
    {
        Form host;

        public Win32Types.FileDialogType FileDlgType { get; set; }
        public string FileDlgInitialDirectory { get; set; }
        public string FileDlgFilter { get; set; }
        public string FileDlgDefaultExt { get; set; }
        public string FileDlgCaption { get; set; }
        public string FileDlgFileName { get; set; }
        public AddonWindowLocation FileDlgStartLocation { get; set; }

        /// <summary>
        /// Raised by OK; setting Cancel keeps the window open.
        /// </summary>
        public event CancelEventHandler EventClosingDialog;

        /// <summary>
        /// The window that shows the control.
        /// </summary>
        public IWin32Window Window { get { return host; } }

        public void EnableWindow(bool enable)
        {
            if (host != null)
            {
                foreach (Control c in host.Controls)
                {
                    if (c is Button) c.Enabled = enable;
                }
            }
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            FileDialog dlg = FileDlgType == Win32Types.FileDialogType.SaveFileDlg ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
            using (dlg)
            {
                return ShowDialogExt(dlg, owner);
            }
        }

        public DialogResult ShowDialogExt(FileDialog dialog, IWin32Window owner)
        {
            if (FileDlgFilter != null) dialog.Filter = FileDlgFilter;
            if (FileDlgDefaultExt != null) dialog.DefaultExt = FileDlgDefaultExt;
            if (FileDlgInitialDirectory != null) dialog.InitialDirectory = FileDlgInitialDirectory;
            if (FileDlgCaption != null) dialog.Title = FileDlgCaption;
            if (dialog.ShowDialog(owner) != DialogResult.OK)
            {
                return DialogResult.Cancel;
            }
            FileDlgFileName = dialog.FileName;

            using (host = new Form())
            {
                Button ok = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
                host.Text = FileDlgCaption;
                host.FormBorderStyle = FormBorderStyle.FixedDialog;
                host.StartPosition = FormStartPosition.CenterParent;
                host.ClientSize = new System.Drawing.Size(Width, Height + ok.Height + 12);
                Location = new System.Drawing.Point(0, 0);
                ok.Location = new System.Drawing.Point(Width - 2 * ok.Width - 12, Height + 6);
                cancel.Location = new System.Drawing.Point(Width - cancel.Width - 6, Height + 6);
                ok.Click += (s, e) =>
                {
                    CancelEventArgs args = new CancelEventArgs();
                    if (EventClosingDialog != null) EventClosingDialog(this, args);
                    if (!args.Cancel) host.DialogResult = DialogResult.OK;
                };
                host.Controls.Add(this);
                host.Controls.Add(ok);
                host.Controls.Add(cancel);
                host.AcceptButton = ok;
                host.CancelButton = cancel;
                DialogResult result = host.ShowDialog(owner);
                host.Controls.Remove(this);
                host = null;
                return result;
            }
        }

        /// <summary>
        /// Closes the window that shows the control.
        /// </summary>
        public void Close()
        {
            if (host != null) host.DialogResult = DialogResult.OK;
        }
    }
}
