// Stand-in for the script editor Robo-EDIT.exe and for Windows' notepad.exe: a window that shows the
// text file named on the command line (the whole command line, as notepad takes it) and saves it with
// Ctrl+S. A file that does not exist yet opens empty; started with no file, Ctrl+S asks where to save.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TextEditor;

internal class EditorForm : Form
{
    private readonly TextBox textBox = new TextBox();
    private string fileName;

    public EditorForm(string fileName)
    {
        this.fileName = fileName;
        textBox.Multiline = true;
        textBox.ScrollBars = ScrollBars.Both;
        textBox.WordWrap = false;
        textBox.Font = new Font(FontFamily.GenericMonospace, 9F);
        textBox.Dock = DockStyle.Fill;
        Controls.Add(textBox);
        ClientSize = new Size(640, 480);
        KeyPreview = true;
        KeyDown += EditorForm_KeyDown;
        if (File.Exists(fileName))
            textBox.Text = File.ReadAllText(fileName);
        Text = (fileName == "" ? "Untitled" : Path.GetFileName(fileName)) + " - " + Path.GetFileNameWithoutExtension(Application.ExecutablePath);
    }

    private void EditorForm_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Control && e.KeyCode == Keys.S)
        {
            if (fileName == "")
            {
                using SaveFileDialog dialog = new SaveFileDialog();
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                fileName = dialog.FileName;
            }
            File.WriteAllText(fileName, textBox.Text);
            Text = Path.GetFileName(fileName) + " - " + Path.GetFileNameWithoutExtension(Application.ExecutablePath);
        }
    }

    [STAThread]
    private static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        Application.Run(new EditorForm(string.Join(" ", args)));
    }
}
