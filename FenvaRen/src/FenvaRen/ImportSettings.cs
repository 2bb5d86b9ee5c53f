/*
 * Shows a dialog listing the prior versions passed in by the caller, lets the user pick exactly
 * one, and imports that version's settings through the config manager on a thread-pool thread.
 * Clicking Import locks the list and both buttons. ImportThread stores the result in
 * importSettingsResults, where null means failure, then hands control back to the UI thread
 * through Invoke so ReEnable can unlock the controls and report the outcome. The Finished button
 * acts on m_bImported: after an import it may offer an export, and without one it explains how to
 * import later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;


namespace FenvaRen
{
    public class ImportSettings : Form
    {
        /// <summary>
        /// Supplies the scope, install directory, log path and the import call; it is set once in
        /// the constructor.
        /// </summary>
        private IConfigManager m_Registry;
        /// <summary>
        /// Set as soon as any import starts, whether or not it succeeds, and read only by the
        /// Finished button handler.
        /// </summary>
        private bool m_bImported;
        private string m_strLogFile;
        /// <summary>
        /// Written by the worker through the out parameter and read by ReEnable after the Invoke,
        /// so the two share it without a lock.
        /// </summary>
        private ImportSettingsResults importSettingsResults;

        private IContainer components;
        private ListBox listBoxPriorVersions;
        private Label label1;
        private Button buttonImport;
        private Button buttonCancel;
        private Label label2;
        private Label label3;

        /// <summary>
        /// Lets ImportMessage marshal ImportMessageBox onto the UI thread through Invoke.
        /// </summary>
        private delegate void imb(string s);

        public ImportSettings(IConfigManager registry, string[] versions)
        {
            InitializeComponent();
            m_Registry = registry;
            listBoxPriorVersions.Items.AddRange(versions);
            // Stays disabled until the selection handler sees exactly one selected item.
            buttonImport.Enabled = false;
            // The admin scope adds "(All Users)" to the title, and every other scope adds
            // "(Current User)".
            if (registry.Scope == FenvaRen.ConfigScope.admin)
            {
                Text += " (All Users)";
            }
            else
            {
                Text += " (Current User)";
            }
            m_strLogFile = registry.GetStoreFilePath("Debug", "DebugSettingsImporter.log");
        }

        private void formImportSettings_Load(object sender, EventArgs e)
        {
            if (listBoxPriorVersions.Items.Count == 0)
            {
                label1.Text = "No Prior Versions Found.";
            }
        }

        void ImportMessageBox(string message)
        {
            MessageBox.Show(this, message, "Robo-FTP Settings Importer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Appends a "time: message" line to the log, opening and closing the file on each call so
        /// no handle stays open between messages. Only the exact text "Import settings complete!"
        /// also raises a warning box, marshalled to the UI thread. Any failure in logging or in
        /// Invoke is swallowed.
        /// </summary>
        void ImportMessage(string message)
        {
            try
            {
                using (FileStream fs = new FileStream(m_strLogFile, FileMode.Append))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine("{0}: {1}", DateTime.Now, message);
                    }
                }
                if (message ==  "Import settings complete!") {
                    imb d = new imb(ImportMessageBox);
                    Invoke(d, message);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so every control access has to go through Invoke. A null
        /// result is logged and reported, and the list and the Finished button are enabled again.
        /// </summary>
        void ImportThread(object ov)
        {
            string s = ov as string;
            // This blocking call runs on the pool thread, so the form stays responsive during the
            // import.
            m_Registry.ImportVersion(s, out importSettingsResults);
            if (importSettingsResults == null)
                ImportMessage("Import failed!");

            try
            {
                // Invoke runs ReEnable on the UI thread and waits for it. An exception, such as
                // one from a form that has already been closed, is ignored.
                WaitCallback d = new WaitCallback(ReEnable);
                Invoke(d, s);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The argument is unused and exists only so the method fits WaitCallback. The selection is
        /// cleared, so a new choice is needed before the Import button can be used again.
        /// </summary>
        void ReEnable(object dontcare)
        {
            listBoxPriorVersions.SelectedItems.Clear();
            buttonCancel.Enabled = true;
            listBoxPriorVersions.Enabled = true;
            if (importSettingsResults == null)
            {
                ImportMessageBox("Import failed!");
                return;
            }
            MessageBox.Show("Import settings complete!");
            // The report appears only when the install directory is not under the temp path. For
            // temp-path installs, the Finished button offers an export instead.
            if (!m_Registry.InstallDir.StartsWith(Path.GetTempPath()))
            {
                PostImportReport dlg = new PostImportReport(importSettingsResults, m_Registry);
                dlg.Show();
                dlg.Test();
            }
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            listBoxPriorVersions.Enabled = false;
            m_bImported = true;
            buttonImport.Enabled = false;
            buttonCancel.Enabled = false;
            // SelectedItem is non-null here because the button is enabled only while one item is
            // selected.
            ThreadPool.QueueUserWorkItem(ImportThread, listBoxPriorVersions.SelectedItem.ToString());
        }

        private void listBoxPriorVersions_SelectedValueChanged(object sender, EventArgs e)
        {
            if (listBoxPriorVersions.SelectedItems.Count == 1)
            {
                buttonImport.Enabled = true;
            }
            else
            {
                buttonImport.Enabled = false;
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The cases are: an import was run from a temp-path install, which offers an export;
            // an import was run elsewhere, which just closes; no import was run but versions
            // exist, which shows how to import later; or no versions exist, which closes.
            if (m_bImported)
            {
                if (listBoxPriorVersions.Items.Count > 0)
                {
                    if (m_Registry.InstallDir.StartsWith(Path.GetTempPath()))
                    {
                        MessageBox.Show(this, "Your imported settings will now be exported for import on another system\r\n" +
                            "If you have settings stored in another user account you will need to run this as that user to get those settings.",
                            "Robo-FTP Settings Importer", MessageBoxButtons.OK, MessageBoxIcon.None);
                        using (ExportSettings ex = new ExportSettings(m_Registry, "Robo-FTP Settings Importer"))
                        {
                            ex.ShowDialog(this);
                        }
                    }
                }
            }
            else
            {
                if (listBoxPriorVersions.Items.Count > 0)
                {
                    MessageBox.Show(this, "You have declined to import settings. " +
                        "You may import settings at any time by launching the Settings Importer " +
                        "from the Start Menu program folder or by running the Configurator with the -i " +
                        "command line switch.", "Robo-FTP Settings Importer",
                        MessageBoxButtons.OK, MessageBoxIcon.None);
                }
            }
            // Every branch closes the form.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportSettings));
            listBoxPriorVersions = new ListBox();
            label1 = new Label();
            buttonImport = new Button();
            buttonCancel = new Button();
            label2 = new Label();
            label3 = new Label();
            SuspendLayout();
            // 
            // listBoxPriorVersions
            // 
            listBoxPriorVersions.FormattingEnabled = true;
            listBoxPriorVersions.Location = new Point(12, 25);
            listBoxPriorVersions.Name = "listBoxPriorVersions";
            listBoxPriorVersions.Size = new Size(328, 95);
            listBoxPriorVersions.TabIndex = 0;
            listBoxPriorVersions.SelectedValueChanged += new EventHandler(listBoxPriorVersions_SelectedValueChanged);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(75, 13);
            label1.TabIndex = 1;
            label1.Text = "Select Version";
            // 
            // buttonImport
            // 
            buttonImport.Location = new Point(12, 126);
            buttonImport.Name = "buttonImport";
            buttonImport.Size = new Size(75, 23);
            buttonImport.TabIndex = 2;
            buttonImport.Text = "Import";
            buttonImport.UseVisualStyleBackColor = true;
            buttonImport.Click += new EventHandler(buttonImport_Click);
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(265, 126);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 3;
            buttonCancel.Text = "Finished";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 152);
            label2.Name = "label2";
            label2.Size = new Size(314, 13);
            label2.TabIndex = 4;
            label2.Text = "(You may need to login as another user to get that user's settings)";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(12, 165);
            label3.Name = "label3";
            label3.Size = new Size(198, 13);
            label3.TabIndex = 5;
            label3.Text = "(See the migration guide for more details)";
            // 
            // ImportSettings
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(352, 182);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(buttonCancel);
            Controls.Add(buttonImport);
            Controls.Add(label1);
            Controls.Add(listBoxPriorVersions);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "ImportSettings";
            Text = "Import Settings";
            Load += new EventHandler(formImportSettings_Load);
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
