/*
 * A dialog for entering a shared subdirectory, choosing its permission flags and setting an
 * optional expiration date. The caller passes a subdirectory and expiry, may assign Permissions,
 * and shows the dialog; on OK it reads Path, Permissions and Expires back. Submit stays disabled
 * while the path box is empty. Expires returns the same OLE Automation zero value that the
 * constructor treats as "no expiry", so a value passed in reads back unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RoboServerConsole
{
    public partial class CreateFolderShare : Form
    {
        public CreateFolderShare(string subdir, DateTime expires, int permissions)
        {
            InitializeComponent();
            // Assigning the text runs textBoxSharedFolderPath_TextChanged, so a non-empty subdir
            // enables Submit at once and also makes the path read-only. An empty one leaves Submit
            // disabled until the user types. subdir must not be null, since its Length is read.
            textBoxSharedFolderPath.Text = subdir;
            textBoxSharedFolderPath.ReadOnly = (subdir.Length != 0);
            // Any value other than the zero OA date ticks Expires and shows and enables the picker
            // with that date.
            if (expires != DateTime.FromOADate(0))
            {
                dateTimePickerExpiration.Value = expires;
                dateTimePickerExpiration.Visible = dateTimePickerExpiration.Enabled = checkBoxExpires.Checked = true;
            }
        }

        /// <summary>
        /// Packs one bit per check box: List 1, Download 2, Upload 4, Rename 8, Delete File 16,
        /// Delete Dir 32, Make Dir 64, Post 128. For example, a value of 3 ticks only List and
        /// Download, and all boxes ticked read back as 255.
        /// </summary>
        public int Permissions
        {
            get
            {
                int Perms = 0;
                if (checkBoxDelDir.Checked)
                    Perms |= 32;
                if (checkBoxDelFile.Checked)
                    Perms |= 16;
                if (checkBoxDownload.Checked)
                    Perms |= 2;
                if (checkBoxList.Checked)
                    Perms |= 1;
                if (checkBoxMakeDir.Checked)
                    Perms |= 64;
                if (checkBoxRename.Checked)
                    Perms |= 8;
                if (checkBoxUpload.Checked)
                    Perms |= 4;
                if (checkBoxPost.Checked)
                    Perms |= 128;
                return Perms;               
            }
            set
            {
                checkBoxDelDir.Checked = (32 == (value & 32));
                checkBoxDelFile.Checked = (16 == (value & 16));
                checkBoxDownload.Checked = (2 == (value & 2));
                checkBoxList.Checked = (1 == (value & 1));
                checkBoxMakeDir.Checked = (64 == (value & 64));
                checkBoxRename.Checked = (8 == (value & 8));
                checkBoxUpload.Checked = (4 == (value & 4));
                checkBoxPost.Checked = (128 == (value & 128));
            }
        }

        public string Path
        {
            get
            {
                return textBoxSharedFolderPath.Text;
            }
        }

        public DateTime Expires
        {
            get
            {
                // When unchecked, returns the zero OA date, the same sentinel the constructor
                // tests for.
                if (checkBoxExpires.Checked)
                    return dateTimePickerExpiration.Value;
                return DateTime.FromOADate(0);
            }
        }
        
        private void buttonCreate_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void checkBoxExpires_CheckedChanged(object sender, EventArgs e)
        {
            dateTimePickerExpiration.Enabled = dateTimePickerExpiration.Visible = checkBoxExpires.Checked;
        }

        private void textBoxSharedFolderPath_TextChanged(object sender, EventArgs e)
        {
            buttonCreate.Enabled = (textBoxSharedFolderPath.Text.Length > 0);
        }
    }
}
