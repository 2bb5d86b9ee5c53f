// Stand-in for the Windows object picker dialog (IDsObjectPicker, COM), which FenvaRen's
// DirectoryObjectPicker interop types describe but which cannot be had here; the console's AD object
// picker is the same dialog. Here it is a small window that asks for the object name the way that dialog's
// "Enter the object name" box does: "name" (this computer), "DOMAIN\name" or "name@domain".
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenvaRen.DirectoryObjectPicker
{
    public class DirectoryObject
    {
        public DirectoryObject(string name, string path, string schemaClassName, string upn, string ntName)
        {
            Name = name;
            Path = path;
            SchemaClassName = schemaClassName;
            Upn = upn;
            NTName = ntName;
        }

        public string Name { get; private set; }
        /// <summary>
        /// ADsPath, e.g. "WinNT://MACHINE/name".
        /// </summary>
        public string Path { get; private set; }
        public string SchemaClassName { get; private set; }
        /// <summary>
        /// User principal name ("name@domain"), "" when the object has none.
        /// </summary>
        public string Upn { get; private set; }
        /// <summary>
        /// "DOMAIN\name".
        /// </summary>
        public string NTName { get; private set; }
    }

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
                string user = entered.Substring(0, at), upnDomain = entered.Substring(at + 1);
                return new DirectoryObject(user, "WinNT://" + upnDomain + "/" + user, schema, entered, upnDomain + "\\" + user);
            }
            int slash = entered.IndexOf('\\');
            string domain = (slash > 0) ? entered.Substring(0, slash) : Environment.MachineName;
            string name = entered.Substring(slash + 1);
            return new DirectoryObject(name, "WinNT://" + domain + "/" + name, schema, "", domain + "\\" + name);
        }
    }
}
