// Stand-in for the Windows object picker dialog (IDsObjectPicker, COM), which FenvaRen's
// DirectoryObjectPicker interop types describe but which cannot be had here. Plain: a small window
// that asks for an account name (DOMAIN\user) and returns it as the selected object.
using System.Drawing;
using System.Windows.Forms;

namespace FenvaRen.DirectoryObjectPicker
{
    public class DirectoryObject
    {
        public DirectoryObject(string ntName) { NTName = ntName; }

        public string NTName { get; private set; }
    }

    public class DirectoryObjectPickerDialog
    {
        public Locations AllowedLocations { get; set; }
        public ObjectTypes AllowedObjectTypes { get; set; }
        public ObjectTypes DefaultObjectTypes { get; set; }
        public bool MultiSelect { get; set; }
        public DirectoryObject SelectedObject { get; private set; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            using (Form form = new Form())
            {
                TextBox name = new TextBox { Location = new Point(12, 32), Width = 260 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 64) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(197, 64) };
                form.Text = "Select User";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(284, 99);
                form.Controls.Add(new Label { Text = "Enter the object name (DOMAIN\\user):", Location = new Point(12, 9), AutoSize = true });
                form.Controls.Add(name);
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                DialogResult result = form.ShowDialog(owner);
                if (result == DialogResult.OK && name.Text.Trim().Length > 0)
                {
                    SelectedObject = new DirectoryObject(name.Text.Trim());
                    return result;
                }
                return DialogResult.Cancel;
            }
        }
    }
}
