using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenvaRen;
using RoboServerConsole;

namespace Tests
{
    /// <summary>
    /// The console as Program.Main starts it, over the test install folder (tests/ConfigTests.cs), with
    /// a watcher of the modal windows it shows. The first one made is the console's first start.
    /// </summary>
    internal sealed class ConsoleUi : IDisposable
    {
        /// <summary>The texts of the windows the console showed on its first start.</summary>
        public static List<string> FirstStart;

        public readonly Modals Modals;
        public readonly MainForm Form;

        public ConsoleUi()
        {
            if (FirstStart == null)
            {
                // The console runs the server stand-in from the install folder.
                string install = Path.Combine(TestInstall.Root, "install");
                foreach (string file in new[] { "RoboFTPServer.exe", "ServiceManager.dll" })
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(install, file), true);
                using (ConsoleUi first = new ConsoleUi(true))
                    FirstStart = first.Modals.Texts;
            }
            // Made after the first start, so that only its watcher answers the first start's windows.
            Modals = new Modals();
            Form = Open();
        }

        private ConsoleUi(bool first)
        {
            Modals = new Modals();
            Form = Open();
        }

        private static MainForm Open()
        {
            // As Program.Main: the crypto library's key, the import of prior settings, then the main
            // window, which owns dialogs and messages.
            SBUtils.__Global.SetLicenseKey("YOUR-SECUREBLACKBOX-LICENSE-KEY");
            IConfigManager config = new RoboConfigManager<RoboXMLConfig>("Robo-FTP_Server 3.5", ConfigScope.Machine, true);
            ConfigHelpers.ImportSettings(config, false, false, "", "RoboFTPServer");
            MainForm form = new MainForm(config, new string[0]);
            Type program = typeof(MainForm).Assembly.GetType("RoboServerConsole.Program");
            program.GetProperty("MainForm").SetValue(null, form);
            program.GetProperty("ActiveWindow").SetValue(null, form);
            form.Show();
            return form;
        }

        /// <summary>Closes the window; its config-sync timer, which nothing else stops, ends with it.</summary>
        public void Dispose()
        {
            ((Timer)typeof(MainForm).GetField("serviceRestartMonTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form))?.Dispose();
            Form.Dispose();
            Modals.Dispose();
        }

        /// <summary>Selects the page's node in the tree, as a click on it does, and returns the page.</summary>
        public T Page<T>(string node) where T : Control
        {
            TreeView tree = Find<TreeView>(Form, "treeViewMainForm");
            if (tree.SelectedNode == tree.Nodes[node])
                tree.SelectedNode = tree.Nodes[node == "NodeLicense" ? "NodeFTPServer" : "NodeLicense"];
            tree.SelectedNode = tree.Nodes[node];
            return (T)Find<Panel>(Form, "panelMainForm").Controls[0];
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Shows the tab page (and the pages it is on) as a click on its tab does.</summary>
        public static void Tab(Control parent, string name)
        {
            for (Control c = Find<Control>(parent, name); c != null; c = c.Parent)
                if (c is TabPage && ((TabControl)c.Parent).SelectedTab != c)
                    ((TabControl)c.Parent).SelectedTab = (TabPage)c;
        }

        /// <summary>Shows the tab the button is on and clicks it as a user does.</summary>
        public static void Press(Control parent, string name)
        {
            Tab(parent, name);
            Find<Button>(parent, name).PerformClick();
        }

        /// <summary>A menu item or other component of the window.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>A click on a row of the grid.</summary>
        public static void ClickRow(DataGridView grid, string firstCell)
        {
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == firstCell);
            grid.CurrentCell = row.Cells[0];
            row.Selected = true;
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, row.Index) });
        }
    }

    /// <summary>
    /// While it lives, a WinForms timer finds each modal window that opens (progress windows close
    /// themselves and are left alone) and records its text (a message box's message, else the title).
    /// A message box gets Yes or OK; another window is handed to
    /// OnForm, and cancelled if still open after it. The answer is posted to the window, so the timer keeps running while it works.
    /// </summary>
    internal sealed class Modals : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        public Action<Form> OnForm;
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly Timer timer = new Timer { Interval = 100 };

        public Modals()
        {
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!form.Visible || !form.Modal || form is ProgressBarForm || !seen.Add(form))
                        continue;
                    FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    Texts.Add(message != null ? (string)message.GetValue(form) : form.Text);
                    form.BeginInvoke(new Action(() =>
                    {
                        if (message == null && OnForm != null)
                            OnForm(form);
                        bool yesNo = form.GetType().GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic) is FieldInfo buttons
                            && ((MessageBoxButtons)buttons.GetValue(form)).ToString().StartsWith("YesNo");
                        if (!form.Visible)
                            return;
                        form.DialogResult = message == null ? DialogResult.Cancel
                            : yesNo ? DialogResult.Yes : DialogResult.OK;
                        form.Close();
                    }));
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
