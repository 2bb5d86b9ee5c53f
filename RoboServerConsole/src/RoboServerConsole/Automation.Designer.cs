namespace RoboServerConsole
{
    partial class Automation
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControlAutomation = new System.Windows.Forms.TabControl();
            this.tabPageServerEventScripts = new System.Windows.Forms.TabPage();
            this.labelFailed = new System.Windows.Forms.Label();
            this.labelProcCount = new System.Windows.Forms.Label();
            this.numUpDownPoolCount = new FenvaRen.NumericUpDnWithUpDnBtnEventHandlers();
            this.panelSES = new System.Windows.Forms.Panel();
            this.buttonConfigureScriptSettings = new System.Windows.Forms.Button();
            this.buttonServerEventScriptsCancel = new System.Windows.Forms.Button();
            this.buttonServerEventScriptsOK = new System.Windows.Forms.Button();
            this.radioButtonSESEnableForAll = new System.Windows.Forms.RadioButton();
            this.radioButtonSESEnableForIndividual = new System.Windows.Forms.RadioButton();
            this.radioButtonSESEnableForNone = new System.Windows.Forms.RadioButton();
            this.labelEventScripts = new System.Windows.Forms.Label();
            this.labelServerEventScripts = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControlAutomation.SuspendLayout();
            this.tabPageServerEventScripts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownPoolCount)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlAutomation
            // 
            this.tabControlAutomation.CausesValidation = false;
            this.tabControlAutomation.Controls.Add(this.tabPageServerEventScripts);
            this.tabControlAutomation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlAutomation.Location = new System.Drawing.Point(0, 0);
            this.tabControlAutomation.Name = "tabControlAutomation";
            this.tabControlAutomation.SelectedIndex = 0;
            this.tabControlAutomation.Size = new System.Drawing.Size(410, 440);
            this.tabControlAutomation.TabIndex = 51;
            this.tabControlAutomation.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tabControlAutomation_PreviewKeyDown);
            // 
            // tabPageServerEventScripts
            // 
            this.tabPageServerEventScripts.Controls.Add(this.labelFailed);
            this.tabPageServerEventScripts.Controls.Add(this.labelProcCount);
            this.tabPageServerEventScripts.Controls.Add(this.numUpDownPoolCount);
            this.tabPageServerEventScripts.Controls.Add(this.panelSES);
            this.tabPageServerEventScripts.Controls.Add(this.buttonConfigureScriptSettings);
            this.tabPageServerEventScripts.Controls.Add(this.buttonServerEventScriptsCancel);
            this.tabPageServerEventScripts.Controls.Add(this.buttonServerEventScriptsOK);
            this.tabPageServerEventScripts.Controls.Add(this.radioButtonSESEnableForAll);
            this.tabPageServerEventScripts.Controls.Add(this.radioButtonSESEnableForIndividual);
            this.tabPageServerEventScripts.Controls.Add(this.radioButtonSESEnableForNone);
            this.tabPageServerEventScripts.Controls.Add(this.labelEventScripts);
            this.tabPageServerEventScripts.Controls.Add(this.labelServerEventScripts);
            this.tabPageServerEventScripts.Location = new System.Drawing.Point(4, 22);
            this.tabPageServerEventScripts.Name = "tabPageServerEventScripts";
            this.tabPageServerEventScripts.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageServerEventScripts.Size = new System.Drawing.Size(402, 414);
            this.tabPageServerEventScripts.TabIndex = 0;
            this.tabPageServerEventScripts.Text = "Server Event Scripts";
            this.tabPageServerEventScripts.UseVisualStyleBackColor = true;
            this.tabPageServerEventScripts.Validating += new System.ComponentModel.CancelEventHandler(this.tabPageServerEventScripts_Validating);
            // 
            // labelFailed
            // 
            this.labelFailed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFailed.AutoSize = true;
            this.labelFailed.Location = new System.Drawing.Point(291, 91);
            this.labelFailed.Name = "labelFailed";
            this.labelFailed.Size = new System.Drawing.Size(88, 13);
            this.labelFailed.TabIndex = 92;
            this.labelFailed.Text = "event processors";
            // 
            // labelProcCount
            // 
            this.labelProcCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelProcCount.AutoSize = true;
            this.labelProcCount.Location = new System.Drawing.Point(289, 52);
            this.labelProcCount.Name = "labelProcCount";
            this.labelProcCount.Size = new System.Drawing.Size(69, 13);
            this.labelProcCount.TabIndex = 91;
            this.labelProcCount.Text = "Allow at most";
            // 
            // numUpDownPoolCount
            // 
            this.numUpDownPoolCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numUpDownPoolCount.Location = new System.Drawing.Point(292, 68);
            this.numUpDownPoolCount.Name = "numUpDownPoolCount";
            this.numUpDownPoolCount.ReadOnly = true;
            this.numUpDownPoolCount.Size = new System.Drawing.Size(86, 20);
            this.numUpDownPoolCount.TabIndex = 90;
            this.numUpDownPoolCount.ValueChanged += new System.EventHandler(this.numUpDownPoolCount_ValueChanged);
            // 
            // panelSES
            // 
            this.panelSES.Location = new System.Drawing.Point(20, 134);
            this.panelSES.Name = "panelSES";
            this.panelSES.Size = new System.Drawing.Size(355, 98);
            this.panelSES.TabIndex = 87;
            // 
            // buttonConfigureScriptSettings
            // 
            this.buttonConfigureScriptSettings.Location = new System.Drawing.Point(20, 247);
            this.buttonConfigureScriptSettings.Name = "buttonConfigureScriptSettings";
            this.buttonConfigureScriptSettings.Size = new System.Drawing.Size(177, 27);
            this.buttonConfigureScriptSettings.TabIndex = 86;
            this.buttonConfigureScriptSettings.Text = "Script Settings";
            this.buttonConfigureScriptSettings.UseVisualStyleBackColor = true;
            this.buttonConfigureScriptSettings.Click += new System.EventHandler(this.buttonConfigureScriptSettings_Click);
            // 
            // buttonServerEventScriptsCancel
            // 
            this.buttonServerEventScriptsCancel.Location = new System.Drawing.Point(236, 380);
            this.buttonServerEventScriptsCancel.Name = "buttonServerEventScriptsCancel";
            this.buttonServerEventScriptsCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonServerEventScriptsCancel.TabIndex = 82;
            this.buttonServerEventScriptsCancel.Text = "Cancel";
            this.toolTip1.SetToolTip(this.buttonServerEventScriptsCancel, "Reload saved settings, new unsaved changes will be lost.");
            this.buttonServerEventScriptsCancel.UseVisualStyleBackColor = true;
            this.buttonServerEventScriptsCancel.Click += new System.EventHandler(this.buttonServerEventScriptsCancel_Click);
            // 
            // buttonServerEventScriptsOK
            // 
            this.buttonServerEventScriptsOK.Location = new System.Drawing.Point(73, 380);
            this.buttonServerEventScriptsOK.Name = "buttonServerEventScriptsOK";
            this.buttonServerEventScriptsOK.Size = new System.Drawing.Size(90, 27);
            this.buttonServerEventScriptsOK.TabIndex = 81;
            this.buttonServerEventScriptsOK.Text = "Apply";
            this.toolTip1.SetToolTip(this.buttonServerEventScriptsOK, "Save settings to server.");
            this.buttonServerEventScriptsOK.UseVisualStyleBackColor = true;
            this.buttonServerEventScriptsOK.Click += new System.EventHandler(this.buttonServerEventScriptsOK_Click);
            // 
            // radioButtonSESEnableForAll
            // 
            this.radioButtonSESEnableForAll.AutoSize = true;
            this.radioButtonSESEnableForAll.Location = new System.Drawing.Point(20, 103);
            this.radioButtonSESEnableForAll.Name = "radioButtonSESEnableForAll";
            this.radioButtonSESEnableForAll.Size = new System.Drawing.Size(86, 17);
            this.radioButtonSESEnableForAll.TabIndex = 47;
            this.radioButtonSESEnableForAll.Text = "Enable for all";
            this.radioButtonSESEnableForAll.UseVisualStyleBackColor = true;
            this.radioButtonSESEnableForAll.CheckedChanged += new System.EventHandler(this.radioButtonSESEnableForAll_CheckedChanged);
            // 
            // radioButtonSESEnableForIndividual
            // 
            this.radioButtonSESEnableForIndividual.AutoSize = true;
            this.radioButtonSESEnableForIndividual.Location = new System.Drawing.Point(20, 80);
            this.radioButtonSESEnableForIndividual.Name = "radioButtonSESEnableForIndividual";
            this.radioButtonSESEnableForIndividual.Size = new System.Drawing.Size(159, 17);
            this.radioButtonSESEnableForIndividual.TabIndex = 46;
            this.radioButtonSESEnableForIndividual.Text = "Enable for individual client(s)";
            this.radioButtonSESEnableForIndividual.UseVisualStyleBackColor = true;
            this.radioButtonSESEnableForIndividual.CheckedChanged += new System.EventHandler(this.radioButtonSESEnableForIndividual_CheckedChanged);
            // 
            // radioButtonSESEnableForNone
            // 
            this.radioButtonSESEnableForNone.AutoSize = true;
            this.radioButtonSESEnableForNone.Location = new System.Drawing.Point(20, 57);
            this.radioButtonSESEnableForNone.Name = "radioButtonSESEnableForNone";
            this.radioButtonSESEnableForNone.Size = new System.Drawing.Size(100, 17);
            this.radioButtonSESEnableForNone.TabIndex = 45;
            this.radioButtonSESEnableForNone.Text = "Enable for none";
            this.radioButtonSESEnableForNone.UseVisualStyleBackColor = true;
            this.radioButtonSESEnableForNone.CheckedChanged += new System.EventHandler(this.radioButtonSESEnableForNone_CheckedChanged);
            // 
            // labelEventScripts
            // 
            this.labelEventScripts.AutoSize = true;
            this.labelEventScripts.Location = new System.Drawing.Point(17, 36);
            this.labelEventScripts.Name = "labelEventScripts";
            this.labelEventScripts.Size = new System.Drawing.Size(107, 13);
            this.labelEventScripts.TabIndex = 44;
            this.labelEventScripts.Text = "Server Event Scripts:";
            // 
            // labelServerEventScripts
            // 
            this.labelServerEventScripts.AutoSize = true;
            this.labelServerEventScripts.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.labelServerEventScripts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelServerEventScripts.Location = new System.Drawing.Point(3, 3);
            this.labelServerEventScripts.MaximumSize = new System.Drawing.Size(398, 13);
            this.labelServerEventScripts.MinimumSize = new System.Drawing.Size(393, 13);
            this.labelServerEventScripts.Name = "labelServerEventScripts";
            this.labelServerEventScripts.Size = new System.Drawing.Size(393, 13);
            this.labelServerEventScripts.TabIndex = 43;
            this.labelServerEventScripts.Text = "Server Event Scripts";
            // 
            // Automation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlAutomation);
            this.Name = "Automation";
            this.Size = new System.Drawing.Size(410, 440);
            this.Load += new System.EventHandler(this.Automation_Load);
            this.tabControlAutomation.ResumeLayout(false);
            this.tabPageServerEventScripts.ResumeLayout(false);
            this.tabPageServerEventScripts.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownPoolCount)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TabControl tabControlAutomation;
        private System.Windows.Forms.TabPage tabPageServerEventScripts;
        private System.Windows.Forms.RadioButton radioButtonSESEnableForAll;
        private System.Windows.Forms.RadioButton radioButtonSESEnableForIndividual;
        private System.Windows.Forms.RadioButton radioButtonSESEnableForNone;
        private System.Windows.Forms.Label labelEventScripts;
        private System.Windows.Forms.Label labelServerEventScripts;
        private System.Windows.Forms.Button buttonServerEventScriptsCancel;
        private System.Windows.Forms.Button buttonServerEventScriptsOK;
        private System.Windows.Forms.Button buttonConfigureScriptSettings;
        private System.Windows.Forms.Panel panelSES;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label labelFailed;
        private System.Windows.Forms.Label labelProcCount;
        private FenvaRen.NumericUpDnWithUpDnBtnEventHandlers numUpDownPoolCount;

    }
}
