/*
 * Collects one virtual folder for a user in a dialog: a virtual path, a physical folder and a
 * permission mask. The constructor fills the fields from the given values. The Permissions setter
 * splits the mask into check boxes plus a kept remainder, and its getter joins them back. Item
 * returns the result: the normalised VirtualPath split into a name and a parent, the trimmed
 * physical path and the rejoined mask. UpdateOK keeps OK disabled until both paths hold something
 * usable.
 */
using System;
using System.Windows.Forms;
using RoboFTPServer;

namespace RoboServerConsole
{
    /// <summary>
    /// Asks for one virtual folder of a user: its virtual path (e.g. "\data\in"), the physical
    /// folder it shows and its permissions.
    /// </summary>
    public partial class CreateVirtualFolder : Form
    {
        // Permission bits that have no check box here (PermissionsAll sets all 16), kept as given.
        private int otherPermissions;

        public CreateVirtualFolder(string virtualPath, string resolvedPath, int permissions, bool isEdit)
        {
            InitializeComponent();
            textBoxVirtualPath.Text = virtualPath;
            textBoxPhysicalPath.Text = resolvedPath;
            // Runs after the text boxes are filled, so every starting value is in place before
            // UpdateOK below reads the fields.
            Permissions = permissions;
            if (isEdit)
            {
                Text = "Edit Virtual Path";
                buttonOK.Text = "OK";
            }
            // Sets the OK button's starting state from the prefilled values.
            UpdateOK();
        }

        /// <summary>
        /// The folder as the grid holds it: "\data\in" gives Relative "\data" and Name "in", "\in"
        /// gives Relative "\" and Name "in".
        /// </summary>
        public VirtualFoldersCtrl.VirtualFolderItem Item
        {
            get
            {
                string path = VirtualPath;
                // VirtualPath always starts with '\', so i is never -1. i == 0 needs its own case
                // because Substring(0, 0) would give an empty parent instead of "\".
                int i = path.LastIndexOf('\\');
                string relative = (i == 0) ? @"\" : path.Substring(0, i);
                return new VirtualFoldersCtrl.VirtualFolderItem(path.Substring(i + 1), relative, textBoxPhysicalPath.Text.Trim(), Permissions);
            }
        }

        /// <summary>
        /// The virtual path typed, with '\' separators, a leading '\' and no trailing one.
        /// </summary>
        private string VirtualPath
        {
            get
            {
                // Example: " data/in/ " is trimmed to "data/in/", becomes "data\in\", loses the
                // trailing '\' and gets a leading one, giving "\data\in". Empty text becomes "\".
                string path = textBoxVirtualPath.Text.Trim().Replace('/', '\\').TrimEnd('\\');
                if (!path.StartsWith(@"\"))
                {
                    path = @"\" + path;
                }
                return path;
            }
        }

        private int Permissions
        {
            get
            {
                // Starts from the bits kept aside by the setter, then ORs in the flag of each
                // checked box.
                int perms = otherPermissions;
                if (checkBoxList.Checked)
                    perms |= (int)RoboPermissions.PermissionList;
                if (checkBoxDownload.Checked)
                    perms |= (int)RoboPermissions.PermissionDownload;
                if (checkBoxUpload.Checked)
                    perms |= (int)RoboPermissions.PermissionUpload;
                if (checkBoxRename.Checked)
                    perms |= (int)RoboPermissions.PermissionModify;
                if (checkBoxDelFile.Checked)
                    perms |= (int)RoboPermissions.PermissionDeleteFile;
                if (checkBoxDelDir.Checked)
                    perms |= (int)RoboPermissions.PermissionDeleteDir;
                if (checkBoxMakeDir.Checked)
                    perms |= (int)RoboPermissions.PermissionCreateDir;
                if (checkBoxPost.Checked)
                    perms |= (int)RoboPermissions.PermissionPost;
                if (checkBoxShare.Checked)
                    perms |= (int)RoboPermissions.PermissionShare;
                return perms;
            }
            set
            {
                // Bits outside the low nine (mask 0x1FF) are stored here untouched. Example:
                // 0x1203 keeps 0x1000, and the boxes are set from the flags of the 0x203 part.
                otherPermissions = value & ~0x1FF;
                checkBoxList.Checked = (value & (int)RoboPermissions.PermissionList) != 0;
                checkBoxDownload.Checked = (value & (int)RoboPermissions.PermissionDownload) != 0;
                checkBoxUpload.Checked = (value & (int)RoboPermissions.PermissionUpload) != 0;
                checkBoxRename.Checked = (value & (int)RoboPermissions.PermissionModify) != 0;
                checkBoxDelFile.Checked = (value & (int)RoboPermissions.PermissionDeleteFile) != 0;
                checkBoxDelDir.Checked = (value & (int)RoboPermissions.PermissionDeleteDir) != 0;
                checkBoxMakeDir.Checked = (value & (int)RoboPermissions.PermissionCreateDir) != 0;
                checkBoxPost.Checked = (value & (int)RoboPermissions.PermissionPost) != 0;
                checkBoxShare.Checked = (value & (int)RoboPermissions.PermissionShare) != 0;
            }
        }

        /// <summary>
        /// OK needs a folder name in the virtual path and a physical path.
        /// </summary>
        private void UpdateOK()
        {
            // "\" alone has length 1, so empty text or text of only slashes keeps OK disabled.
            buttonOK.Enabled = VirtualPath.Length > 1 && textBoxPhysicalPath.Text.Trim().Length > 0;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            UpdateOK();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // Opens the browser at the typed folder if there is one. The text is only replaced
            // when the dialog returns OK.
            if (textBoxPhysicalPath.Text.Trim().Length > 0)
            {
                folderBrowserDialogPhysicalPath.SelectedPath = textBoxPhysicalPath.Text.Trim();
            }
            if (Program.CommonDialog(folderBrowserDialogPhysicalPath) == DialogResult.OK)
            {
                textBoxPhysicalPath.Text = folderBrowserDialogPhysicalPath.SelectedPath;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The caller sees OK here and can then read Item.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
