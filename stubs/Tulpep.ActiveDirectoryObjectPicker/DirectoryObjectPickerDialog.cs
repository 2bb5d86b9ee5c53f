// Stand-in for the AD object picker library (Tulpep.ActiveDirectoryObjectPicker). The real dialog
// is Windows' object picker (objsel COM); this one asks for the object name the way that dialog's
// "Enter the object name" box does: "name" (this computer), "DOMAIN\name" or "name@domain".
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    public class DirectoryObjectPickerDialog : CommonDialog
    {
        public ObjectTypes AllowedObjectTypes { get; set; }
        public ObjectTypes DefaultObjectTypes { get; set; }
        public Locations AllowedLocations { get; set; }
        public Locations DefaultLocations { get; set; }
        public bool MultiSelect { get; set; }
        public bool ShowAdvancedView { get; set; }

        /// <summary>
        /// The object chosen by the last ShowDialog that returned OK, otherwise null.
        /// </summary>
        public DirectoryObject SelectedObject { get; private set; }

        public DirectoryObjectPickerDialog()
        {
            Reset();
        }

        public override void Reset()
        {
            AllowedObjectTypes = DefaultObjectTypes = ObjectTypes.All;
            AllowedLocations = DefaultLocations = Locations.All;
            MultiSelect = ShowAdvancedView = false;
            SelectedObject = null;
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using (Form form = new Form())
            {
                Label label = new Label { Text = "Enter the object name to select (name, DOMAIN\\name or name@domain):", Location = new Point(12, 12), AutoSize = true };
                TextBox text = new TextBox { Location = new Point(12, 36), Width = 360 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(216, 70) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(297, 70) };
                form.Text = (DefaultObjectTypes == ObjectTypes.Groups) ? "Select Group" : "Select User";
                form.ClientSize = new Size(384, 106);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = form.MaximizeBox = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Controls.AddRange(new Control[] { label, text, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                if (form.ShowDialog(Control.FromHandle(hwndOwner)) != DialogResult.OK || text.Text.Trim().Length == 0)
                {
                    return false;
                }
                SelectedObject = Parse(text.Text.Trim());
                return true;
            }
        }

        private DirectoryObject Parse(string entered)
        {
            string schema = (DefaultObjectTypes == ObjectTypes.Groups) ? "Group" : "User";
            int at = entered.IndexOf('@');
            if (at > 0)
            {
                return new DirectoryObject(entered.Substring(0, at), "WinNT://" + entered.Substring(at + 1) + "/" + entered.Substring(0, at), schema, entered);
            }
            int slash = entered.IndexOf('\\');
            string domain = (slash > 0) ? entered.Substring(0, slash) : Environment.MachineName;
            string name = entered.Substring(slash + 1);
            return new DirectoryObject(name, "WinNT://" + domain + "/" + name, schema, "");
        }
    }
}
