namespace FenvaRen
{
  partial class ScheduleJobForm
  {
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScheduleJobForm));
      this.Cancel_button = new System.Windows.Forms.Button();
      this.OK_button = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPageJobSettings = new System.Windows.Forms.TabPage();
      this.comboBoxGroup = new System.Windows.Forms.ComboBox();
      this.labelGroup = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.Remove_button = new System.Windows.Forms.Button();
      this.label5 = new System.Windows.Forms.Label();
      this.dataGridArguments = new System.Windows.Forms.DataGridView();
      this.colVariable = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.colValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.NewArgument_textBox = new System.Windows.Forms.TextBox();
      this.AddArgument_button = new System.Windows.Forms.Button();
      this.ScriptFile_button = new System.Windows.Forms.Button();
      this.label3 = new System.Windows.Forms.Label();
      this.ScriptFile_textBox = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.JobDescription_textBox = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.JobName_textBox = new System.Windows.Forms.TextBox();
      this.tabPageSchedule = new System.Windows.Forms.TabPage();
      this.checkBoxExcludeHolidays = new System.Windows.Forms.CheckBox();
      this.OnDemand_radioButton = new System.Windows.Forms.RadioButton();
      this.Cron_radioButton = new System.Windows.Forms.RadioButton();
      this.Continuously_radioButton = new System.Windows.Forms.RadioButton();
      this.Time_Panel = new System.Windows.Forms.Panel();
      this.label19 = new System.Windows.Forms.Label();
      this.label18 = new System.Windows.Forms.Label();
      this.PMStart_RadioButton = new System.Windows.Forms.RadioButton();
      this.AMStart_RadioButton = new System.Windows.Forms.RadioButton();
      this.StartMinute_TextBox = new System.Windows.Forms.TextBox();
      this.StartHour_TextBox = new System.Windows.Forms.TextBox();
      this.label11 = new System.Windows.Forms.Label();
      this.Monthly_radioButton = new System.Windows.Forms.RadioButton();
      this.Weekly_radioButton = new System.Windows.Forms.RadioButton();
      this.Interval_radioButton = new System.Windows.Forms.RadioButton();
      this.Once_radioButton = new System.Windows.Forms.RadioButton();
      this.Schedule_tabControl = new System.Windows.Forms.WizardTabControl();
      this.ScheduleType_tabPage = new System.Windows.Forms.TabPage();
      this.label20 = new System.Windows.Forms.Label();
      this.Once_monthCalendar = new System.Windows.Forms.MonthCalendar();
      this.RunOnce_tabPage = new System.Windows.Forms.TabPage();
      this.IntervalMonth_RadioButton = new System.Windows.Forms.RadioButton();
      this.IntervalWeek_RadioButton = new System.Windows.Forms.RadioButton();
      this.IntervalDay_RadioButton = new System.Windows.Forms.RadioButton();
      this.IntervalHour_RadioButton = new System.Windows.Forms.RadioButton();
      this.IntervalMinute_RadioButton = new System.Windows.Forms.RadioButton();
      this.label24 = new System.Windows.Forms.Label();
      this.IntervalCount_TextBox = new System.Windows.Forms.TextBox();
      this.label26 = new System.Windows.Forms.Label();
      this.Interval_monthCalendar = new System.Windows.Forms.MonthCalendar();
      this.Interval_tabPage = new System.Windows.Forms.TabPage();
      this.Friday_CheckBox = new System.Windows.Forms.CheckBox();
      this.Thursday_CheckBox = new System.Windows.Forms.CheckBox();
      this.Wednesday_CheckBox = new System.Windows.Forms.CheckBox();
      this.Saturday_CheckBox = new System.Windows.Forms.CheckBox();
      this.Tuesday_CheckBox = new System.Windows.Forms.CheckBox();
      this.Monday_CheckBox = new System.Windows.Forms.CheckBox();
      this.Sunday_CheckBox = new System.Windows.Forms.CheckBox();
      this.label8 = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.label27 = new System.Windows.Forms.Label();
      this.WeekCount_TextBox = new System.Windows.Forms.TextBox();
      this.label28 = new System.Windows.Forms.Label();
      this.Weekly_monthCalendar = new System.Windows.Forms.MonthCalendar();
      this.Monthly_tabPage = new System.Windows.Forms.TabPage();
      this.February_CheckBox = new System.Windows.Forms.CheckBox();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.All_Button = new System.Windows.Forms.Button();
      this.December_CheckBox = new System.Windows.Forms.CheckBox();
      this.November_CheckBox = new System.Windows.Forms.CheckBox();
      this.October_CheckBox = new System.Windows.Forms.CheckBox();
      this.September_CheckBox = new System.Windows.Forms.CheckBox();
      this.August_CheckBox = new System.Windows.Forms.CheckBox();
      this.July_CheckBox = new System.Windows.Forms.CheckBox();
      this.June_CheckBox = new System.Windows.Forms.CheckBox();
      this.May_CheckBox = new System.Windows.Forms.CheckBox();
      this.April_CheckBox = new System.Windows.Forms.CheckBox();
      this.March_CheckBox = new System.Windows.Forms.CheckBox();
      this.January_CheckBox = new System.Windows.Forms.CheckBox();
      this.DatesLast_checkBox = new System.Windows.Forms.CheckBox();
      this.Date31_checkBox = new System.Windows.Forms.CheckBox();
      this.Date30_checkBox = new System.Windows.Forms.CheckBox();
      this.Date29_checkBox = new System.Windows.Forms.CheckBox();
      this.Date28_checkBox = new System.Windows.Forms.CheckBox();
      this.Date27_checkBox = new System.Windows.Forms.CheckBox();
      this.Date26_checkBox = new System.Windows.Forms.CheckBox();
      this.Date25_checkBox = new System.Windows.Forms.CheckBox();
      this.Date24_checkBox = new System.Windows.Forms.CheckBox();
      this.Date23_checkBox = new System.Windows.Forms.CheckBox();
      this.Date22_checkBox = new System.Windows.Forms.CheckBox();
      this.Date21_checkBox = new System.Windows.Forms.CheckBox();
      this.Date20_checkBox = new System.Windows.Forms.CheckBox();
      this.Date19_checkBox = new System.Windows.Forms.CheckBox();
      this.Date18_checkBox = new System.Windows.Forms.CheckBox();
      this.Date17_checkBox = new System.Windows.Forms.CheckBox();
      this.Date16_checkBox = new System.Windows.Forms.CheckBox();
      this.Date15_checkBox = new System.Windows.Forms.CheckBox();
      this.Date14_checkBox = new System.Windows.Forms.CheckBox();
      this.Date13_checkBox = new System.Windows.Forms.CheckBox();
      this.Date12_checkBox = new System.Windows.Forms.CheckBox();
      this.Date11_checkBox = new System.Windows.Forms.CheckBox();
      this.Date10_checkBox = new System.Windows.Forms.CheckBox();
      this.Date9_checkBox = new System.Windows.Forms.CheckBox();
      this.Date8_checkBox = new System.Windows.Forms.CheckBox();
      this.Date7_checkBox = new System.Windows.Forms.CheckBox();
      this.Date6_checkBox = new System.Windows.Forms.CheckBox();
      this.Date5_checkBox = new System.Windows.Forms.CheckBox();
      this.Date4_checkBox = new System.Windows.Forms.CheckBox();
      this.Date3_checkBox = new System.Windows.Forms.CheckBox();
      this.Date2_checkBox = new System.Windows.Forms.CheckBox();
      this.Date1_checkBox = new System.Windows.Forms.CheckBox();
      this.DatesLastWeekday_checkBox = new System.Windows.Forms.CheckBox();
      this.DatesNearestWeekday_checkBox = new System.Windows.Forms.CheckBox();
      this.Dates_radioButton = new System.Windows.Forms.RadioButton();
      this.label16 = new System.Windows.Forms.Label();
      this.label14 = new System.Windows.Forms.Label();
      this.Weeks_radioButton = new System.Windows.Forms.RadioButton();
      this.Weekdays_combobox = new System.Windows.Forms.ComboBox();
      this.Weeks_comboBox = new System.Windows.Forms.ComboBox();
      this.Cron_tabPage = new System.Windows.Forms.TabPage();
      this.Advanced_label = new System.Windows.Forms.Label();
      this.Validated_label = new System.Windows.Forms.Label();
      this.NextRun_label = new System.Windows.Forms.Label();
      this.ValidateCron_button = new System.Windows.Forms.Button();
      this.label7 = new System.Windows.Forms.Label();
      this.CronLine_textBox = new System.Windows.Forms.TextBox();
      this.OnDemand_tabPage = new System.Windows.Forms.TabPage();
      this.label10 = new System.Windows.Forms.Label();
      this.Continuously_tabPage = new System.Windows.Forms.TabPage();
      this.ContinuouslyDescLabel = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.tabControl1.SuspendLayout();
      this.tabPageJobSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridArguments)).BeginInit();
      this.tabPageSchedule.SuspendLayout();
      this.Time_Panel.SuspendLayout();
      this.Schedule_tabControl.SuspendLayout();
      this.ScheduleType_tabPage.SuspendLayout();
      this.RunOnce_tabPage.SuspendLayout();
      this.Interval_tabPage.SuspendLayout();
      this.Monthly_tabPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.Cron_tabPage.SuspendLayout();
      this.OnDemand_tabPage.SuspendLayout();
      this.Continuously_tabPage.SuspendLayout();
      this.SuspendLayout();
      // 
      // Cancel_button
      // 
      this.Cancel_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.Cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Cancel_button.Location = new System.Drawing.Point(407, 454);
      this.Cancel_button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Cancel_button.Name = "Cancel_button";
      this.Cancel_button.Size = new System.Drawing.Size(90, 38);
      this.Cancel_button.TabIndex = 9;
      this.Cancel_button.Text = "Cancel";
      this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
      // 
      // OK_button
      // 
      this.OK_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.OK_button.Location = new System.Drawing.Point(6, 454);
      this.OK_button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.OK_button.Name = "OK_button";
      this.OK_button.Size = new System.Drawing.Size(90, 38);
      this.OK_button.TabIndex = 8;
      this.OK_button.Text = "OK";
      this.OK_button.Click += new System.EventHandler(this.OK_button_Click);
      // 
      // tabControl1
      // 
      this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.tabControl1.Controls.Add(this.tabPageJobSettings);
      this.tabControl1.Controls.Add(this.tabPageSchedule);
      this.tabControl1.Location = new System.Drawing.Point(2, 1);
      this.tabControl1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(504, 449);
      this.tabControl1.TabIndex = 0;
      // 
      // tabPageJobSettings
      // 
      this.tabPageJobSettings.Controls.Add(this.comboBoxGroup);
      this.tabPageJobSettings.Controls.Add(this.labelGroup);
      this.tabPageJobSettings.Controls.Add(this.label4);
      this.tabPageJobSettings.Controls.Add(this.Remove_button);
      this.tabPageJobSettings.Controls.Add(this.label5);
      this.tabPageJobSettings.Controls.Add(this.dataGridArguments);
      this.tabPageJobSettings.Controls.Add(this.NewArgument_textBox);
      this.tabPageJobSettings.Controls.Add(this.AddArgument_button);
      this.tabPageJobSettings.Controls.Add(this.ScriptFile_button);
      this.tabPageJobSettings.Controls.Add(this.label3);
      this.tabPageJobSettings.Controls.Add(this.ScriptFile_textBox);
      this.tabPageJobSettings.Controls.Add(this.label2);
      this.tabPageJobSettings.Controls.Add(this.JobDescription_textBox);
      this.tabPageJobSettings.Controls.Add(this.label1);
      this.tabPageJobSettings.Controls.Add(this.JobName_textBox);
      this.tabPageJobSettings.Location = new System.Drawing.Point(4, 22);
      this.tabPageJobSettings.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.tabPageJobSettings.Name = "tabPageJobSettings";
      this.tabPageJobSettings.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.tabPageJobSettings.Size = new System.Drawing.Size(496, 423);
      this.tabPageJobSettings.TabIndex = 0;
      this.tabPageJobSettings.Text = "Job Settings";
      this.tabPageJobSettings.UseVisualStyleBackColor = true;
      // 
      // comboBoxGroup
      // 
      this.comboBoxGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.comboBoxGroup.FormattingEnabled = true;
      this.comboBoxGroup.Location = new System.Drawing.Point(341, 6);
      this.comboBoxGroup.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.comboBoxGroup.Name = "comboBoxGroup";
      this.comboBoxGroup.Size = new System.Drawing.Size(150, 21);
      this.comboBoxGroup.TabIndex = 79;
      // 
      // labelGroup
      // 
      this.labelGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.labelGroup.AutoSize = true;
      this.labelGroup.Location = new System.Drawing.Point(281, 9);
      this.labelGroup.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.labelGroup.Name = "labelGroup";
      this.labelGroup.Size = new System.Drawing.Size(56, 13);
      this.labelGroup.TabIndex = 78;
      this.labelGroup.Text = "Job Group";
      // 
      // label4
      // 
      this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(74, 389);
      this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(62, 13);
      this.label4.TabIndex = 73;
      this.label4.Text = "New Value:";
      // 
      // Remove_button
      // 
      this.Remove_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.Remove_button.Location = new System.Drawing.Point(430, 380);
      this.Remove_button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Remove_button.Name = "Remove_button";
      this.Remove_button.Size = new System.Drawing.Size(61, 30);
      this.Remove_button.TabIndex = 76;
      this.Remove_button.Text = "Remove";
      this.Remove_button.UseVisualStyleBackColor = true;
      this.Remove_button.Click += new System.EventHandler(this.Remove_button_Click);
      // 
      // label5
      // 
      this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.label5.Location = new System.Drawing.Point(6, 86);
      this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(485, 42);
      this.label5.TabIndex = 71;
      this.label5.Text = "The values in the list below will be assigned to script variables named %1, %2, %3 etc. These may be used in the same manner as other script variables.\r\n";
      // 
      // dataGridArguments
      // 
      this.dataGridArguments.AllowUserToAddRows = false;
      this.dataGridArguments.AllowUserToResizeColumns = false;
      this.dataGridArguments.AllowUserToResizeRows = false;
      this.dataGridArguments.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridArguments.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridArguments.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridArguments.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colVariable,
            this.colValue});
      this.dataGridArguments.Location = new System.Drawing.Point(9, 131);
      this.dataGridArguments.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.dataGridArguments.MultiSelect = false;
      this.dataGridArguments.Name = "dataGridArguments";
      this.dataGridArguments.RowHeadersVisible = false;
      this.dataGridArguments.RowTemplate.Height = 24;
      this.dataGridArguments.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridArguments.Size = new System.Drawing.Size(482, 243);
      this.dataGridArguments.TabIndex = 74;
      // 
      // colVariable
      // 
      this.colVariable.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
      this.colVariable.Frozen = true;
      this.colVariable.HeaderText = "Variable   ";
      this.colVariable.Name = "colVariable";
      this.colVariable.ReadOnly = true;
      this.colVariable.Width = 79;
      // 
      // colValue
      // 
      this.colValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.colValue.HeaderText = "Value";
      this.colValue.Name = "colValue";
      // 
      // NewArgument_textBox
      // 
      this.NewArgument_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.NewArgument_textBox.Location = new System.Drawing.Point(140, 386);
      this.NewArgument_textBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.NewArgument_textBox.Name = "NewArgument_textBox";
      this.NewArgument_textBox.Size = new System.Drawing.Size(286, 20);
      this.NewArgument_textBox.TabIndex = 77;
      // 
      // AddArgument_button
      // 
      this.AddArgument_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.AddArgument_button.Location = new System.Drawing.Point(9, 380);
      this.AddArgument_button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.AddArgument_button.Name = "AddArgument_button";
      this.AddArgument_button.Size = new System.Drawing.Size(61, 30);
      this.AddArgument_button.TabIndex = 75;
      this.AddArgument_button.Text = "Add";
      this.AddArgument_button.UseVisualStyleBackColor = true;
      this.AddArgument_button.Click += new System.EventHandler(this.AddArgument_button_Click);
      // 
      // ScriptFile_button
      // 
      this.ScriptFile_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.ScriptFile_button.Image = ((System.Drawing.Image)(resources.GetObject("ScriptFile_button.Image")));
      this.ScriptFile_button.Location = new System.Drawing.Point(462, 53);
      this.ScriptFile_button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.ScriptFile_button.Name = "ScriptFile_button";
      this.ScriptFile_button.Size = new System.Drawing.Size(29, 30);
      this.ScriptFile_button.TabIndex = 4;
      this.ScriptFile_button.Click += new System.EventHandler(this.ScriptFile_button_Click);
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(6, 62);
      this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(99, 13);
      this.label3.TabIndex = 70;
      this.label3.Text = "Run This Script File";
      // 
      // ScriptFile_textBox
      // 
      this.ScriptFile_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.ScriptFile_textBox.Location = new System.Drawing.Point(106, 59);
      this.ScriptFile_textBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.ScriptFile_textBox.Name = "ScriptFile_textBox";
      this.ScriptFile_textBox.Size = new System.Drawing.Size(352, 20);
      this.ScriptFile_textBox.TabIndex = 3;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(45, 38);
      this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(60, 13);
      this.label2.TabIndex = 68;
      this.label2.Text = "Description";
      // 
      // JobDescription_textBox
      // 
      this.JobDescription_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.JobDescription_textBox.Location = new System.Drawing.Point(106, 33);
      this.JobDescription_textBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.JobDescription_textBox.Name = "JobDescription_textBox";
      this.JobDescription_textBox.Size = new System.Drawing.Size(352, 20);
      this.JobDescription_textBox.TabIndex = 2;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(50, 9);
      this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(55, 13);
      this.label1.TabIndex = 66;
      this.label1.Text = "Job Name";
      // 
      // JobName_textBox
      // 
      this.JobName_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.JobName_textBox.Location = new System.Drawing.Point(106, 6);
      this.JobName_textBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.JobName_textBox.Name = "JobName_textBox";
      this.JobName_textBox.Size = new System.Drawing.Size(171, 20);
      this.JobName_textBox.TabIndex = 1;
      // 
      // tabPageSchedule
      // 
      this.tabPageSchedule.Controls.Add(this.checkBoxExcludeHolidays);
      this.tabPageSchedule.Controls.Add(this.OnDemand_radioButton);
      this.tabPageSchedule.Controls.Add(this.Cron_radioButton);
      this.tabPageSchedule.Controls.Add(this.Continuously_radioButton);
      this.tabPageSchedule.Controls.Add(this.Time_Panel);
      this.tabPageSchedule.Controls.Add(this.label11);
      this.tabPageSchedule.Controls.Add(this.Monthly_radioButton);
      this.tabPageSchedule.Controls.Add(this.Weekly_radioButton);
      this.tabPageSchedule.Controls.Add(this.Interval_radioButton);
      this.tabPageSchedule.Controls.Add(this.Once_radioButton);
      this.tabPageSchedule.Controls.Add(this.Schedule_tabControl);
      this.tabPageSchedule.Location = new System.Drawing.Point(4, 22);
      this.tabPageSchedule.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.tabPageSchedule.Name = "tabPageSchedule";
      this.tabPageSchedule.Size = new System.Drawing.Size(496, 423);
      this.tabPageSchedule.TabIndex = 3;
      this.tabPageSchedule.Text = "Schedule";
      this.tabPageSchedule.UseVisualStyleBackColor = true;
      // 
      // checkBoxExcludeHolidays
      // 
      this.checkBoxExcludeHolidays.AutoCheck = false;
      this.checkBoxExcludeHolidays.AutoSize = true;
      this.checkBoxExcludeHolidays.Location = new System.Drawing.Point(12, 270);
      this.checkBoxExcludeHolidays.Name = "checkBoxExcludeHolidays";
      this.checkBoxExcludeHolidays.Size = new System.Drawing.Size(115, 17);
      this.checkBoxExcludeHolidays.TabIndex = 30;
      this.checkBoxExcludeHolidays.Text = "Excluding Holidays";
      this.checkBoxExcludeHolidays.UseVisualStyleBackColor = true;
      this.checkBoxExcludeHolidays.Click += new System.EventHandler(this.checkBoxExcludeHolidays_Click);
      // 
      // OnDemand_radioButton
      // 
      this.OnDemand_radioButton.AutoSize = true;
      this.OnDemand_radioButton.Checked = true;
      this.OnDemand_radioButton.Location = new System.Drawing.Point(12, 233);
      this.OnDemand_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.OnDemand_radioButton.Name = "OnDemand_radioButton";
      this.OnDemand_radioButton.Size = new System.Drawing.Size(105, 17);
      this.OnDemand_radioButton.TabIndex = 28;
      this.OnDemand_radioButton.TabStop = true;
      this.OnDemand_radioButton.Text = "Only on demand.";
      this.OnDemand_radioButton.UseVisualStyleBackColor = true;
      this.OnDemand_radioButton.CheckedChanged += new System.EventHandler(this.OnDemand_radioButton_CheckedChanged);
      // 
      // Cron_radioButton
      // 
      this.Cron_radioButton.AutoSize = true;
      this.Cron_radioButton.Location = new System.Drawing.Point(12, 171);
      this.Cron_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Cron_radioButton.Name = "Cron_radioButton";
      this.Cron_radioButton.Size = new System.Drawing.Size(203, 17);
      this.Cron_radioButton.TabIndex = 27;
      this.Cron_radioButton.Text = "Use a custom Cron string. (advanced)";
      this.Cron_radioButton.UseVisualStyleBackColor = true;
      this.Cron_radioButton.CheckedChanged += new System.EventHandler(this.Cron_radioButton_CheckedChanged);
      // 
      // Continuously_radioButton
      // 
      this.Continuously_radioButton.AutoSize = true;
      this.Continuously_radioButton.Location = new System.Drawing.Point(12, 202);
      this.Continuously_radioButton.Name = "Continuously_radioButton";
      this.Continuously_radioButton.Size = new System.Drawing.Size(85, 17);
      this.Continuously_radioButton.TabIndex = 29;
      this.Continuously_radioButton.TabStop = true;
      this.Continuously_radioButton.Text = "Continuously";
      this.Continuously_radioButton.UseVisualStyleBackColor = true;
      // 
      // Time_Panel
      // 
      this.Time_Panel.Controls.Add(this.label19);
      this.Time_Panel.Controls.Add(this.label18);
      this.Time_Panel.Controls.Add(this.PMStart_RadioButton);
      this.Time_Panel.Controls.Add(this.AMStart_RadioButton);
      this.Time_Panel.Controls.Add(this.StartMinute_TextBox);
      this.Time_Panel.Controls.Add(this.StartHour_TextBox);
      this.Time_Panel.Location = new System.Drawing.Point(232, 6);
      this.Time_Panel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.Time_Panel.Name = "Time_Panel";
      this.Time_Panel.Size = new System.Drawing.Size(265, 34);
      this.Time_Panel.TabIndex = 26;
      // 
      // label19
      // 
      this.label19.AutoSize = true;
      this.label19.Location = new System.Drawing.Point(3, 8);
      this.label19.Name = "label19";
      this.label19.Size = new System.Drawing.Size(58, 13);
      this.label19.TabIndex = 5;
      this.label19.Text = "Start Time:";
      // 
      // label18
      // 
      this.label18.AutoSize = true;
      this.label18.Location = new System.Drawing.Point(97, 8);
      this.label18.Name = "label18";
      this.label18.Size = new System.Drawing.Size(10, 13);
      this.label18.TabIndex = 4;
      this.label18.Text = ":";
      // 
      // PMStart_RadioButton
      // 
      this.PMStart_RadioButton.AutoSize = true;
      this.PMStart_RadioButton.Location = new System.Drawing.Point(191, 4);
      this.PMStart_RadioButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.PMStart_RadioButton.Name = "PMStart_RadioButton";
      this.PMStart_RadioButton.Size = new System.Drawing.Size(47, 17);
      this.PMStart_RadioButton.TabIndex = 3;
      this.PMStart_RadioButton.Text = "P.M.";
      this.PMStart_RadioButton.UseVisualStyleBackColor = true;
      // 
      // AMStart_RadioButton
      // 
      this.AMStart_RadioButton.AutoSize = true;
      this.AMStart_RadioButton.Checked = true;
      this.AMStart_RadioButton.Location = new System.Drawing.Point(144, 4);
      this.AMStart_RadioButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.AMStart_RadioButton.Name = "AMStart_RadioButton";
      this.AMStart_RadioButton.Size = new System.Drawing.Size(47, 17);
      this.AMStart_RadioButton.TabIndex = 2;
      this.AMStart_RadioButton.TabStop = true;
      this.AMStart_RadioButton.Text = "A.M.";
      this.AMStart_RadioButton.UseVisualStyleBackColor = true;
      // 
      // StartMinute_TextBox
      // 
      this.StartMinute_TextBox.Location = new System.Drawing.Point(110, 4);
      this.StartMinute_TextBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.StartMinute_TextBox.MaxLength = 2;
      this.StartMinute_TextBox.Name = "StartMinute_TextBox";
      this.StartMinute_TextBox.Size = new System.Drawing.Size(28, 20);
      this.StartMinute_TextBox.TabIndex = 1;
      this.StartMinute_TextBox.Text = "00";
      this.StartMinute_TextBox.Validating += new System.ComponentModel.CancelEventHandler(this.StartMinute_TextBox_Validating);
      // 
      // StartHour_TextBox
      // 
      this.StartHour_TextBox.Location = new System.Drawing.Point(63, 4);
      this.StartHour_TextBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.StartHour_TextBox.MaxLength = 2;
      this.StartHour_TextBox.Name = "StartHour_TextBox";
      this.StartHour_TextBox.Size = new System.Drawing.Size(28, 20);
      this.StartHour_TextBox.TabIndex = 0;
      this.StartHour_TextBox.Text = "02";
      this.StartHour_TextBox.Validating += new System.ComponentModel.CancelEventHandler(this.StartHour_TextBox_Validating);
      // 
      // label11
      // 
      this.label11.Location = new System.Drawing.Point(8, 12);
      this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(175, 30);
      this.label11.TabIndex = 21;
      this.label11.Text = "How often should this job run?";
      // 
      // Monthly_radioButton
      // 
      this.Monthly_radioButton.AutoSize = true;
      this.Monthly_radioButton.Location = new System.Drawing.Point(12, 140);
      this.Monthly_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Monthly_radioButton.Name = "Monthly_radioButton";
      this.Monthly_radioButton.Size = new System.Drawing.Size(193, 17);
      this.Monthly_radioButton.TabIndex = 25;
      this.Monthly_radioButton.Text = "Monthly on a specific date or week.";
      this.Monthly_radioButton.UseVisualStyleBackColor = true;
      this.Monthly_radioButton.CheckedChanged += new System.EventHandler(this.Monthly_radioButton_CheckedChanged);
      // 
      // Weekly_radioButton
      // 
      this.Weekly_radioButton.AutoSize = true;
      this.Weekly_radioButton.Location = new System.Drawing.Point(12, 106);
      this.Weekly_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Weekly_radioButton.Name = "Weekly_radioButton";
      this.Weekly_radioButton.Size = new System.Drawing.Size(217, 17);
      this.Weekly_radioButton.TabIndex = 24;
      this.Weekly_radioButton.Text = "Weekly, bi-weekly, etc. on specific days.";
      this.Weekly_radioButton.UseVisualStyleBackColor = true;
      this.Weekly_radioButton.CheckedChanged += new System.EventHandler(this.Weekly_radioButton_CheckedChanged);
      // 
      // Interval_radioButton
      // 
      this.Interval_radioButton.AutoSize = true;
      this.Interval_radioButton.Location = new System.Drawing.Point(12, 75);
      this.Interval_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Interval_radioButton.Name = "Interval_radioButton";
      this.Interval_radioButton.Size = new System.Drawing.Size(171, 17);
      this.Interval_radioButton.TabIndex = 23;
      this.Interval_radioButton.Text = "Repeatedly, on a fixed interval.";
      this.Interval_radioButton.UseVisualStyleBackColor = true;
      this.Interval_radioButton.CheckedChanged += new System.EventHandler(this.Interval_radioButton_CheckedChanged);
      // 
      // Once_radioButton
      // 
      this.Once_radioButton.AutoSize = true;
      this.Once_radioButton.Location = new System.Drawing.Point(12, 42);
      this.Once_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Once_radioButton.Name = "Once_radioButton";
      this.Once_radioButton.Size = new System.Drawing.Size(206, 17);
      this.Once_radioButton.TabIndex = 22;
      this.Once_radioButton.Text = "Only once, at a specific date and time.";
      this.Once_radioButton.UseVisualStyleBackColor = true;
      this.Once_radioButton.CheckedChanged += new System.EventHandler(this.Once_radioButton_CheckedChanged);
      // 
      // Schedule_tabControl
      // 
      this.Schedule_tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
      this.Schedule_tabControl.Controls.Add(this.ScheduleType_tabPage);
      this.Schedule_tabControl.Controls.Add(this.RunOnce_tabPage);
      this.Schedule_tabControl.Controls.Add(this.Interval_tabPage);
      this.Schedule_tabControl.Controls.Add(this.Monthly_tabPage);
      this.Schedule_tabControl.Controls.Add(this.Cron_tabPage);
      this.Schedule_tabControl.Controls.Add(this.OnDemand_tabPage);
      this.Schedule_tabControl.Controls.Add(this.Continuously_tabPage);
      this.Schedule_tabControl.Location = new System.Drawing.Point(229, 44);
      this.Schedule_tabControl.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Schedule_tabControl.Name = "Schedule_tabControl";
      this.Schedule_tabControl.SelectedIndex = 0;
      this.Schedule_tabControl.Size = new System.Drawing.Size(269, 381);
      this.Schedule_tabControl.TabIndex = 20;
      this.Schedule_tabControl.TabStop = false;
      // 
      // ScheduleType_tabPage
      // 
      this.ScheduleType_tabPage.Controls.Add(this.label20);
      this.ScheduleType_tabPage.Controls.Add(this.Once_monthCalendar);
      this.ScheduleType_tabPage.Location = new System.Drawing.Point(4, 4);
      this.ScheduleType_tabPage.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.ScheduleType_tabPage.Name = "ScheduleType_tabPage";
      this.ScheduleType_tabPage.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.ScheduleType_tabPage.Size = new System.Drawing.Size(261, 355);
      this.ScheduleType_tabPage.TabIndex = 0;
      this.ScheduleType_tabPage.Text = "0";
      this.ScheduleType_tabPage.UseVisualStyleBackColor = true;
      // 
      // label20
      // 
      this.label20.AutoSize = true;
      this.label20.Location = new System.Drawing.Point(6, 0);
      this.label20.Name = "label20";
      this.label20.Size = new System.Drawing.Size(58, 13);
      this.label20.TabIndex = 96;
      this.label20.Text = "Start Date:";
      // 
      // Once_monthCalendar
      // 
      this.Once_monthCalendar.Location = new System.Drawing.Point(13, 21);
      this.Once_monthCalendar.Margin = new System.Windows.Forms.Padding(9, 14, 9, 14);
      this.Once_monthCalendar.MaxSelectionCount = 1;
      this.Once_monthCalendar.Name = "Once_monthCalendar";
      this.Once_monthCalendar.TabIndex = 95;
      // 
      // RunOnce_tabPage
      // 
      this.RunOnce_tabPage.Controls.Add(this.IntervalMonth_RadioButton);
      this.RunOnce_tabPage.Controls.Add(this.IntervalWeek_RadioButton);
      this.RunOnce_tabPage.Controls.Add(this.IntervalDay_RadioButton);
      this.RunOnce_tabPage.Controls.Add(this.IntervalHour_RadioButton);
      this.RunOnce_tabPage.Controls.Add(this.IntervalMinute_RadioButton);
      this.RunOnce_tabPage.Controls.Add(this.label24);
      this.RunOnce_tabPage.Controls.Add(this.IntervalCount_TextBox);
      this.RunOnce_tabPage.Controls.Add(this.label26);
      this.RunOnce_tabPage.Controls.Add(this.Interval_monthCalendar);
      this.RunOnce_tabPage.Location = new System.Drawing.Point(4, 4);
      this.RunOnce_tabPage.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.RunOnce_tabPage.Name = "RunOnce_tabPage";
      this.RunOnce_tabPage.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.RunOnce_tabPage.Size = new System.Drawing.Size(261, 355);
      this.RunOnce_tabPage.TabIndex = 1;
      this.RunOnce_tabPage.Text = "1";
      this.RunOnce_tabPage.UseVisualStyleBackColor = true;
      // 
      // IntervalMonth_RadioButton
      // 
      this.IntervalMonth_RadioButton.AutoSize = true;
      this.IntervalMonth_RadioButton.Location = new System.Drawing.Point(170, 294);
      this.IntervalMonth_RadioButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.IntervalMonth_RadioButton.Name = "IntervalMonth_RadioButton";
      this.IntervalMonth_RadioButton.Size = new System.Drawing.Size(65, 17);
      this.IntervalMonth_RadioButton.TabIndex = 118;
      this.IntervalMonth_RadioButton.Text = "month(s)";
      this.IntervalMonth_RadioButton.UseVisualStyleBackColor = true;
      // 
      // IntervalWeek_RadioButton
      // 
      this.IntervalWeek_RadioButton.AutoSize = true;
      this.IntervalWeek_RadioButton.Checked = true;
      this.IntervalWeek_RadioButton.Location = new System.Drawing.Point(170, 269);
      this.IntervalWeek_RadioButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.IntervalWeek_RadioButton.Name = "IntervalWeek_RadioButton";
      this.IntervalWeek_RadioButton.Size = new System.Drawing.Size(62, 17);
      this.IntervalWeek_RadioButton.TabIndex = 117;
      this.IntervalWeek_RadioButton.TabStop = true;
      this.IntervalWeek_RadioButton.Text = "week(s)";
      this.IntervalWeek_RadioButton.UseVisualStyleBackColor = true;
      // 
      // IntervalDay_RadioButton
      // 
      this.IntervalDay_RadioButton.AutoSize = true;
      this.IntervalDay_RadioButton.Location = new System.Drawing.Point(170, 244);
      this.IntervalDay_RadioButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.IntervalDay_RadioButton.Name = "IntervalDay_RadioButton";
      this.IntervalDay_RadioButton.Size = new System.Drawing.Size(53, 17);
      this.IntervalDay_RadioButton.TabIndex = 116;
      this.IntervalDay_RadioButton.Text = "day(s)";
      this.IntervalDay_RadioButton.UseVisualStyleBackColor = true;
      // 
      // IntervalHour_RadioButton
      // 
      this.IntervalHour_RadioButton.AutoSize = true;
      this.IntervalHour_RadioButton.Location = new System.Drawing.Point(170, 219);
      this.IntervalHour_RadioButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.IntervalHour_RadioButton.Name = "IntervalHour_RadioButton";
      this.IntervalHour_RadioButton.Size = new System.Drawing.Size(57, 17);
      this.IntervalHour_RadioButton.TabIndex = 115;
      this.IntervalHour_RadioButton.Text = "hour(s)";
      this.IntervalHour_RadioButton.UseVisualStyleBackColor = true;
      // 
      // IntervalMinute_RadioButton
      // 
      this.IntervalMinute_RadioButton.AutoSize = true;
      this.IntervalMinute_RadioButton.Location = new System.Drawing.Point(170, 194);
      this.IntervalMinute_RadioButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.IntervalMinute_RadioButton.Name = "IntervalMinute_RadioButton";
      this.IntervalMinute_RadioButton.Size = new System.Drawing.Size(67, 17);
      this.IntervalMinute_RadioButton.TabIndex = 114;
      this.IntervalMinute_RadioButton.Text = "minute(s)";
      this.IntervalMinute_RadioButton.UseVisualStyleBackColor = true;
      // 
      // label24
      // 
      this.label24.AutoSize = true;
      this.label24.Location = new System.Drawing.Point(71, 196);
      this.label24.Name = "label24";
      this.label24.Size = new System.Drawing.Size(59, 13);
      this.label24.TabIndex = 113;
      this.label24.Text = "Run every:";
      // 
      // IntervalCount_TextBox
      // 
      this.IntervalCount_TextBox.Location = new System.Drawing.Point(136, 193);
      this.IntervalCount_TextBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.IntervalCount_TextBox.MaxLength = 3;
      this.IntervalCount_TextBox.Name = "IntervalCount_TextBox";
      this.IntervalCount_TextBox.Size = new System.Drawing.Size(28, 20);
      this.IntervalCount_TextBox.TabIndex = 111;
      this.IntervalCount_TextBox.Text = "1";
      this.IntervalCount_TextBox.Validating += new System.ComponentModel.CancelEventHandler(this.IntervalCount_TextBox_Validating);
      // 
      // label26
      // 
      this.label26.AutoSize = true;
      this.label26.Location = new System.Drawing.Point(6, 0);
      this.label26.Name = "label26";
      this.label26.Size = new System.Drawing.Size(58, 13);
      this.label26.TabIndex = 110;
      this.label26.Text = "Start Date:";
      // 
      // Interval_monthCalendar
      // 
      this.Interval_monthCalendar.Location = new System.Drawing.Point(13, 21);
      this.Interval_monthCalendar.Margin = new System.Windows.Forms.Padding(9, 14, 9, 14);
      this.Interval_monthCalendar.MaxSelectionCount = 1;
      this.Interval_monthCalendar.Name = "Interval_monthCalendar";
      this.Interval_monthCalendar.TabIndex = 109;
      // 
      // Interval_tabPage
      // 
      this.Interval_tabPage.Controls.Add(this.Friday_CheckBox);
      this.Interval_tabPage.Controls.Add(this.Thursday_CheckBox);
      this.Interval_tabPage.Controls.Add(this.Wednesday_CheckBox);
      this.Interval_tabPage.Controls.Add(this.Saturday_CheckBox);
      this.Interval_tabPage.Controls.Add(this.Tuesday_CheckBox);
      this.Interval_tabPage.Controls.Add(this.Monday_CheckBox);
      this.Interval_tabPage.Controls.Add(this.Sunday_CheckBox);
      this.Interval_tabPage.Controls.Add(this.label8);
      this.Interval_tabPage.Controls.Add(this.label9);
      this.Interval_tabPage.Controls.Add(this.label27);
      this.Interval_tabPage.Controls.Add(this.WeekCount_TextBox);
      this.Interval_tabPage.Controls.Add(this.label28);
      this.Interval_tabPage.Controls.Add(this.Weekly_monthCalendar);
      this.Interval_tabPage.Location = new System.Drawing.Point(4, 4);
      this.Interval_tabPage.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Interval_tabPage.Name = "Interval_tabPage";
      this.Interval_tabPage.Size = new System.Drawing.Size(261, 355);
      this.Interval_tabPage.TabIndex = 2;
      this.Interval_tabPage.Text = "2";
      this.Interval_tabPage.UseVisualStyleBackColor = true;
      // 
      // Friday_CheckBox
      // 
      this.Friday_CheckBox.AutoSize = true;
      this.Friday_CheckBox.Location = new System.Drawing.Point(12, 256);
      this.Friday_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Friday_CheckBox.Name = "Friday_CheckBox";
      this.Friday_CheckBox.Size = new System.Drawing.Size(37, 17);
      this.Friday_CheckBox.TabIndex = 119;
      this.Friday_CheckBox.Text = "Fri";
      this.Friday_CheckBox.UseVisualStyleBackColor = true;
      // 
      // Thursday_CheckBox
      // 
      this.Thursday_CheckBox.AutoSize = true;
      this.Thursday_CheckBox.Location = new System.Drawing.Point(165, 233);
      this.Thursday_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Thursday_CheckBox.Name = "Thursday_CheckBox";
      this.Thursday_CheckBox.Size = new System.Drawing.Size(45, 17);
      this.Thursday_CheckBox.TabIndex = 118;
      this.Thursday_CheckBox.Text = "Thu";
      this.Thursday_CheckBox.UseVisualStyleBackColor = true;
      // 
      // Wednesday_CheckBox
      // 
      this.Wednesday_CheckBox.AutoSize = true;
      this.Wednesday_CheckBox.Location = new System.Drawing.Point(112, 233);
      this.Wednesday_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Wednesday_CheckBox.Name = "Wednesday_CheckBox";
      this.Wednesday_CheckBox.Size = new System.Drawing.Size(49, 17);
      this.Wednesday_CheckBox.TabIndex = 117;
      this.Wednesday_CheckBox.Text = "Wed";
      this.Wednesday_CheckBox.UseVisualStyleBackColor = true;
      // 
      // Saturday_CheckBox
      // 
      this.Saturday_CheckBox.AutoSize = true;
      this.Saturday_CheckBox.Location = new System.Drawing.Point(53, 256);
      this.Saturday_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Saturday_CheckBox.Name = "Saturday_CheckBox";
      this.Saturday_CheckBox.Size = new System.Drawing.Size(42, 17);
      this.Saturday_CheckBox.TabIndex = 120;
      this.Saturday_CheckBox.Text = "Sat";
      this.Saturday_CheckBox.UseVisualStyleBackColor = true;
      // 
      // Tuesday_CheckBox
      // 
      this.Tuesday_CheckBox.AutoSize = true;
      this.Tuesday_CheckBox.Location = new System.Drawing.Point(63, 233);
      this.Tuesday_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Tuesday_CheckBox.Name = "Tuesday_CheckBox";
      this.Tuesday_CheckBox.Size = new System.Drawing.Size(45, 17);
      this.Tuesday_CheckBox.TabIndex = 116;
      this.Tuesday_CheckBox.Text = "Tue";
      this.Tuesday_CheckBox.UseVisualStyleBackColor = true;
      // 
      // Monday_CheckBox
      // 
      this.Monday_CheckBox.AutoSize = true;
      this.Monday_CheckBox.Location = new System.Drawing.Point(12, 233);
      this.Monday_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Monday_CheckBox.Name = "Monday_CheckBox";
      this.Monday_CheckBox.Size = new System.Drawing.Size(47, 17);
      this.Monday_CheckBox.TabIndex = 115;
      this.Monday_CheckBox.Text = "Mon";
      this.Monday_CheckBox.UseVisualStyleBackColor = true;
      // 
      // Sunday_CheckBox
      // 
      this.Sunday_CheckBox.AutoSize = true;
      this.Sunday_CheckBox.Location = new System.Drawing.Point(99, 256);
      this.Sunday_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Sunday_CheckBox.Name = "Sunday_CheckBox";
      this.Sunday_CheckBox.Size = new System.Drawing.Size(45, 17);
      this.Sunday_CheckBox.TabIndex = 121;
      this.Sunday_CheckBox.Text = "Sun";
      this.Sunday_CheckBox.UseVisualStyleBackColor = true;
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(9, 217);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(78, 13);
      this.label8.TabIndex = 114;
      this.label8.Text = "On these days:";
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(9, 196);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(59, 13);
      this.label9.TabIndex = 113;
      this.label9.Text = "Run every:";
      // 
      // label27
      // 
      this.label27.AutoSize = true;
      this.label27.Location = new System.Drawing.Point(109, 196);
      this.label27.Name = "label27";
      this.label27.Size = new System.Drawing.Size(44, 13);
      this.label27.TabIndex = 112;
      this.label27.Text = "week(s)";
      // 
      // WeekCount_TextBox
      // 
      this.WeekCount_TextBox.Location = new System.Drawing.Point(74, 193);
      this.WeekCount_TextBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.WeekCount_TextBox.Name = "WeekCount_TextBox";
      this.WeekCount_TextBox.Size = new System.Drawing.Size(28, 20);
      this.WeekCount_TextBox.TabIndex = 111;
      this.WeekCount_TextBox.Text = "1";
      this.WeekCount_TextBox.Validating += new System.ComponentModel.CancelEventHandler(this.WeekCount_TextBox_Validating);
      // 
      // label28
      // 
      this.label28.AutoSize = true;
      this.label28.Location = new System.Drawing.Point(6, 0);
      this.label28.Name = "label28";
      this.label28.Size = new System.Drawing.Size(58, 13);
      this.label28.TabIndex = 110;
      this.label28.Text = "Start Date:";
      // 
      // Weekly_monthCalendar
      // 
      this.Weekly_monthCalendar.Location = new System.Drawing.Point(12, 20);
      this.Weekly_monthCalendar.Margin = new System.Windows.Forms.Padding(9, 14, 9, 14);
      this.Weekly_monthCalendar.MaxSelectionCount = 1;
      this.Weekly_monthCalendar.Name = "Weekly_monthCalendar";
      this.Weekly_monthCalendar.TabIndex = 109;
      // 
      // Monthly_tabPage
      // 
      this.Monthly_tabPage.Controls.Add(this.February_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.pictureBox1);
      this.Monthly_tabPage.Controls.Add(this.All_Button);
      this.Monthly_tabPage.Controls.Add(this.December_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.November_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.October_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.September_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.August_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.July_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.June_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.May_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.April_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.March_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.January_CheckBox);
      this.Monthly_tabPage.Controls.Add(this.DatesLast_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date31_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date30_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date29_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date28_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date27_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date26_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date25_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date24_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date23_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date22_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date21_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date20_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date19_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date18_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date17_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date16_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date15_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date14_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date13_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date12_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date11_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date10_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date9_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date8_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date7_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date6_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date5_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date4_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date3_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date2_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Date1_checkBox);
      this.Monthly_tabPage.Controls.Add(this.DatesLastWeekday_checkBox);
      this.Monthly_tabPage.Controls.Add(this.DatesNearestWeekday_checkBox);
      this.Monthly_tabPage.Controls.Add(this.Dates_radioButton);
      this.Monthly_tabPage.Controls.Add(this.label16);
      this.Monthly_tabPage.Controls.Add(this.label14);
      this.Monthly_tabPage.Controls.Add(this.Weeks_radioButton);
      this.Monthly_tabPage.Controls.Add(this.Weekdays_combobox);
      this.Monthly_tabPage.Controls.Add(this.Weeks_comboBox);
      this.Monthly_tabPage.Location = new System.Drawing.Point(4, 4);
      this.Monthly_tabPage.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Monthly_tabPage.Name = "Monthly_tabPage";
      this.Monthly_tabPage.Size = new System.Drawing.Size(261, 355);
      this.Monthly_tabPage.TabIndex = 4;
      this.Monthly_tabPage.Text = "3";
      this.Monthly_tabPage.UseVisualStyleBackColor = true;
      // 
      // February_CheckBox
      // 
      this.February_CheckBox.AutoSize = true;
      this.February_CheckBox.Location = new System.Drawing.Point(101, 262);
      this.February_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.February_CheckBox.Name = "February_CheckBox";
      this.February_CheckBox.Size = new System.Drawing.Size(67, 17);
      this.February_CheckBox.TabIndex = 152;
      this.February_CheckBox.Text = "February";
      this.February_CheckBox.UseVisualStyleBackColor = true;
      // 
      // pictureBox1
      // 
      this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
      this.pictureBox1.Location = new System.Drawing.Point(172, 212);
      this.pictureBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(12, 18);
      this.pictureBox1.TabIndex = 151;
      this.pictureBox1.TabStop = false;
      this.toolTip1.SetToolTip(this.pictureBox1, "Run on Friday if the selected date falls on a Saturday and run on Monday if the selected date falls on a Sunday.");
      // 
      // All_Button
      // 
      this.All_Button.Location = new System.Drawing.Point(145, 234);
      this.All_Button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.All_Button.Name = "All_Button";
      this.All_Button.Size = new System.Drawing.Size(80, 22);
      this.All_Button.TabIndex = 150;
      this.All_Button.Text = "Select All";
      this.All_Button.Click += new System.EventHandler(this.All_Button_Click);
      // 
      // December_CheckBox
      // 
      this.December_CheckBox.AutoSize = true;
      this.December_CheckBox.Location = new System.Drawing.Point(181, 331);
      this.December_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.December_CheckBox.Name = "December_CheckBox";
      this.December_CheckBox.Size = new System.Drawing.Size(75, 17);
      this.December_CheckBox.TabIndex = 149;
      this.December_CheckBox.Text = "December";
      this.December_CheckBox.UseVisualStyleBackColor = true;
      // 
      // November_CheckBox
      // 
      this.November_CheckBox.AutoSize = true;
      this.November_CheckBox.Location = new System.Drawing.Point(101, 331);
      this.November_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.November_CheckBox.Name = "November_CheckBox";
      this.November_CheckBox.Size = new System.Drawing.Size(75, 17);
      this.November_CheckBox.TabIndex = 148;
      this.November_CheckBox.Text = "November";
      this.November_CheckBox.UseVisualStyleBackColor = true;
      // 
      // October_CheckBox
      // 
      this.October_CheckBox.AutoSize = true;
      this.October_CheckBox.Location = new System.Drawing.Point(21, 331);
      this.October_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.October_CheckBox.Name = "October_CheckBox";
      this.October_CheckBox.Size = new System.Drawing.Size(64, 17);
      this.October_CheckBox.TabIndex = 147;
      this.October_CheckBox.Text = "October";
      this.October_CheckBox.UseVisualStyleBackColor = true;
      // 
      // September_CheckBox
      // 
      this.September_CheckBox.AutoSize = true;
      this.September_CheckBox.Location = new System.Drawing.Point(181, 308);
      this.September_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.September_CheckBox.Name = "September_CheckBox";
      this.September_CheckBox.Size = new System.Drawing.Size(77, 17);
      this.September_CheckBox.TabIndex = 146;
      this.September_CheckBox.Text = "September";
      this.September_CheckBox.UseVisualStyleBackColor = true;
      // 
      // August_CheckBox
      // 
      this.August_CheckBox.AutoSize = true;
      this.August_CheckBox.Location = new System.Drawing.Point(101, 308);
      this.August_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.August_CheckBox.Name = "August_CheckBox";
      this.August_CheckBox.Size = new System.Drawing.Size(59, 17);
      this.August_CheckBox.TabIndex = 145;
      this.August_CheckBox.Text = "August";
      this.August_CheckBox.UseVisualStyleBackColor = true;
      // 
      // July_CheckBox
      // 
      this.July_CheckBox.AutoSize = true;
      this.July_CheckBox.Location = new System.Drawing.Point(21, 308);
      this.July_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.July_CheckBox.Name = "July_CheckBox";
      this.July_CheckBox.Size = new System.Drawing.Size(44, 17);
      this.July_CheckBox.TabIndex = 144;
      this.July_CheckBox.Text = "July";
      this.July_CheckBox.UseVisualStyleBackColor = true;
      // 
      // June_CheckBox
      // 
      this.June_CheckBox.AutoSize = true;
      this.June_CheckBox.Location = new System.Drawing.Point(181, 285);
      this.June_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.June_CheckBox.Name = "June_CheckBox";
      this.June_CheckBox.Size = new System.Drawing.Size(49, 17);
      this.June_CheckBox.TabIndex = 143;
      this.June_CheckBox.Text = "June";
      this.June_CheckBox.UseVisualStyleBackColor = true;
      // 
      // May_CheckBox
      // 
      this.May_CheckBox.AutoSize = true;
      this.May_CheckBox.Location = new System.Drawing.Point(101, 285);
      this.May_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.May_CheckBox.Name = "May_CheckBox";
      this.May_CheckBox.Size = new System.Drawing.Size(46, 17);
      this.May_CheckBox.TabIndex = 142;
      this.May_CheckBox.Text = "May";
      this.May_CheckBox.UseVisualStyleBackColor = true;
      // 
      // April_CheckBox
      // 
      this.April_CheckBox.AutoSize = true;
      this.April_CheckBox.Location = new System.Drawing.Point(21, 285);
      this.April_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.April_CheckBox.Name = "April_CheckBox";
      this.April_CheckBox.Size = new System.Drawing.Size(46, 17);
      this.April_CheckBox.TabIndex = 141;
      this.April_CheckBox.Text = "April";
      this.April_CheckBox.UseVisualStyleBackColor = true;
      // 
      // March_CheckBox
      // 
      this.March_CheckBox.AutoSize = true;
      this.March_CheckBox.Location = new System.Drawing.Point(181, 262);
      this.March_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.March_CheckBox.Name = "March_CheckBox";
      this.March_CheckBox.Size = new System.Drawing.Size(56, 17);
      this.March_CheckBox.TabIndex = 140;
      this.March_CheckBox.Text = "March";
      this.March_CheckBox.UseVisualStyleBackColor = true;
      // 
      // January_CheckBox
      // 
      this.January_CheckBox.AutoSize = true;
      this.January_CheckBox.Location = new System.Drawing.Point(21, 262);
      this.January_CheckBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.January_CheckBox.Name = "January_CheckBox";
      this.January_CheckBox.Size = new System.Drawing.Size(63, 17);
      this.January_CheckBox.TabIndex = 138;
      this.January_CheckBox.Text = "January";
      this.January_CheckBox.UseVisualStyleBackColor = true;
      // 
      // DatesLast_checkBox
      // 
      this.DatesLast_checkBox.AutoSize = true;
      this.DatesLast_checkBox.Location = new System.Drawing.Point(116, 188);
      this.DatesLast_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.DatesLast_checkBox.Name = "DatesLast_checkBox";
      this.DatesLast_checkBox.Size = new System.Drawing.Size(46, 17);
      this.DatesLast_checkBox.TabIndex = 137;
      this.DatesLast_checkBox.Text = "Last";
      this.toolTip1.SetToolTip(this.DatesLast_checkBox, "Nearest wekday within the same month");
      this.DatesLast_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date31_checkBox
      // 
      this.Date31_checkBox.AutoSize = true;
      this.Date31_checkBox.Location = new System.Drawing.Point(80, 188);
      this.Date31_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date31_checkBox.Name = "Date31_checkBox";
      this.Date31_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date31_checkBox.TabIndex = 136;
      this.Date31_checkBox.Text = "31";
      this.toolTip1.SetToolTip(this.Date31_checkBox, "Nearest wekday within the same month");
      this.Date31_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date30_checkBox
      // 
      this.Date30_checkBox.AutoSize = true;
      this.Date30_checkBox.Location = new System.Drawing.Point(44, 188);
      this.Date30_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date30_checkBox.Name = "Date30_checkBox";
      this.Date30_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date30_checkBox.TabIndex = 135;
      this.Date30_checkBox.Text = "30";
      this.toolTip1.SetToolTip(this.Date30_checkBox, "Nearest wekday within the same month");
      this.Date30_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date29_checkBox
      // 
      this.Date29_checkBox.AutoSize = true;
      this.Date29_checkBox.Location = new System.Drawing.Point(8, 188);
      this.Date29_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date29_checkBox.Name = "Date29_checkBox";
      this.Date29_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date29_checkBox.TabIndex = 134;
      this.Date29_checkBox.Text = "29";
      this.toolTip1.SetToolTip(this.Date29_checkBox, "Nearest wekday within the same month");
      this.Date29_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date28_checkBox
      // 
      this.Date28_checkBox.AutoSize = true;
      this.Date28_checkBox.Location = new System.Drawing.Point(224, 157);
      this.Date28_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date28_checkBox.Name = "Date28_checkBox";
      this.Date28_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date28_checkBox.TabIndex = 133;
      this.Date28_checkBox.Text = "28";
      this.toolTip1.SetToolTip(this.Date28_checkBox, "Nearest wekday within the same month");
      this.Date28_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date27_checkBox
      // 
      this.Date27_checkBox.AutoSize = true;
      this.Date27_checkBox.Location = new System.Drawing.Point(188, 157);
      this.Date27_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date27_checkBox.Name = "Date27_checkBox";
      this.Date27_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date27_checkBox.TabIndex = 132;
      this.Date27_checkBox.Text = "27";
      this.toolTip1.SetToolTip(this.Date27_checkBox, "Nearest wekday within the same month");
      this.Date27_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date26_checkBox
      // 
      this.Date26_checkBox.AutoSize = true;
      this.Date26_checkBox.Location = new System.Drawing.Point(152, 157);
      this.Date26_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date26_checkBox.Name = "Date26_checkBox";
      this.Date26_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date26_checkBox.TabIndex = 131;
      this.Date26_checkBox.Text = "26";
      this.toolTip1.SetToolTip(this.Date26_checkBox, "Nearest wekday within the same month");
      this.Date26_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date25_checkBox
      // 
      this.Date25_checkBox.AutoSize = true;
      this.Date25_checkBox.Location = new System.Drawing.Point(116, 157);
      this.Date25_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date25_checkBox.Name = "Date25_checkBox";
      this.Date25_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date25_checkBox.TabIndex = 130;
      this.Date25_checkBox.Text = "25";
      this.toolTip1.SetToolTip(this.Date25_checkBox, "Nearest wekday within the same month");
      this.Date25_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date24_checkBox
      // 
      this.Date24_checkBox.AutoSize = true;
      this.Date24_checkBox.Location = new System.Drawing.Point(80, 157);
      this.Date24_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date24_checkBox.Name = "Date24_checkBox";
      this.Date24_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date24_checkBox.TabIndex = 129;
      this.Date24_checkBox.Text = "24";
      this.toolTip1.SetToolTip(this.Date24_checkBox, "Nearest wekday within the same month");
      this.Date24_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date23_checkBox
      // 
      this.Date23_checkBox.AutoSize = true;
      this.Date23_checkBox.Location = new System.Drawing.Point(44, 157);
      this.Date23_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date23_checkBox.Name = "Date23_checkBox";
      this.Date23_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date23_checkBox.TabIndex = 128;
      this.Date23_checkBox.Text = "23";
      this.toolTip1.SetToolTip(this.Date23_checkBox, "Nearest wekday within the same month");
      this.Date23_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date22_checkBox
      // 
      this.Date22_checkBox.AutoSize = true;
      this.Date22_checkBox.Location = new System.Drawing.Point(8, 157);
      this.Date22_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date22_checkBox.Name = "Date22_checkBox";
      this.Date22_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date22_checkBox.TabIndex = 127;
      this.Date22_checkBox.Text = "22";
      this.toolTip1.SetToolTip(this.Date22_checkBox, "Nearest wekday within the same month");
      this.Date22_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date21_checkBox
      // 
      this.Date21_checkBox.AutoSize = true;
      this.Date21_checkBox.Location = new System.Drawing.Point(224, 125);
      this.Date21_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date21_checkBox.Name = "Date21_checkBox";
      this.Date21_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date21_checkBox.TabIndex = 126;
      this.Date21_checkBox.Text = "21";
      this.toolTip1.SetToolTip(this.Date21_checkBox, "Nearest wekday within the same month");
      this.Date21_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date20_checkBox
      // 
      this.Date20_checkBox.AutoSize = true;
      this.Date20_checkBox.Location = new System.Drawing.Point(188, 125);
      this.Date20_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date20_checkBox.Name = "Date20_checkBox";
      this.Date20_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date20_checkBox.TabIndex = 125;
      this.Date20_checkBox.Text = "20";
      this.toolTip1.SetToolTip(this.Date20_checkBox, "Nearest wekday within the same month");
      this.Date20_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date19_checkBox
      // 
      this.Date19_checkBox.AutoSize = true;
      this.Date19_checkBox.Location = new System.Drawing.Point(152, 125);
      this.Date19_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date19_checkBox.Name = "Date19_checkBox";
      this.Date19_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date19_checkBox.TabIndex = 124;
      this.Date19_checkBox.Text = "19";
      this.toolTip1.SetToolTip(this.Date19_checkBox, "Nearest wekday within the same month");
      this.Date19_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date18_checkBox
      // 
      this.Date18_checkBox.AutoSize = true;
      this.Date18_checkBox.Location = new System.Drawing.Point(116, 125);
      this.Date18_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date18_checkBox.Name = "Date18_checkBox";
      this.Date18_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date18_checkBox.TabIndex = 123;
      this.Date18_checkBox.Text = "18";
      this.toolTip1.SetToolTip(this.Date18_checkBox, "Nearest wekday within the same month");
      this.Date18_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date17_checkBox
      // 
      this.Date17_checkBox.AutoSize = true;
      this.Date17_checkBox.Location = new System.Drawing.Point(80, 125);
      this.Date17_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date17_checkBox.Name = "Date17_checkBox";
      this.Date17_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date17_checkBox.TabIndex = 122;
      this.Date17_checkBox.Text = "17";
      this.toolTip1.SetToolTip(this.Date17_checkBox, "Nearest wekday within the same month");
      this.Date17_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date16_checkBox
      // 
      this.Date16_checkBox.AutoSize = true;
      this.Date16_checkBox.Location = new System.Drawing.Point(44, 125);
      this.Date16_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date16_checkBox.Name = "Date16_checkBox";
      this.Date16_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date16_checkBox.TabIndex = 121;
      this.Date16_checkBox.Text = "16";
      this.toolTip1.SetToolTip(this.Date16_checkBox, "Nearest wekday within the same month");
      this.Date16_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date15_checkBox
      // 
      this.Date15_checkBox.AutoSize = true;
      this.Date15_checkBox.Location = new System.Drawing.Point(8, 125);
      this.Date15_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date15_checkBox.Name = "Date15_checkBox";
      this.Date15_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date15_checkBox.TabIndex = 120;
      this.Date15_checkBox.Text = "15";
      this.toolTip1.SetToolTip(this.Date15_checkBox, "Nearest wekday within the same month");
      this.Date15_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date14_checkBox
      // 
      this.Date14_checkBox.AutoSize = true;
      this.Date14_checkBox.Location = new System.Drawing.Point(224, 93);
      this.Date14_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date14_checkBox.Name = "Date14_checkBox";
      this.Date14_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date14_checkBox.TabIndex = 119;
      this.Date14_checkBox.Text = "14";
      this.toolTip1.SetToolTip(this.Date14_checkBox, "Nearest wekday within the same month");
      this.Date14_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date13_checkBox
      // 
      this.Date13_checkBox.AutoSize = true;
      this.Date13_checkBox.Location = new System.Drawing.Point(188, 93);
      this.Date13_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date13_checkBox.Name = "Date13_checkBox";
      this.Date13_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date13_checkBox.TabIndex = 118;
      this.Date13_checkBox.Text = "13";
      this.toolTip1.SetToolTip(this.Date13_checkBox, "Nearest wekday within the same month");
      this.Date13_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date12_checkBox
      // 
      this.Date12_checkBox.AutoSize = true;
      this.Date12_checkBox.Location = new System.Drawing.Point(152, 93);
      this.Date12_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date12_checkBox.Name = "Date12_checkBox";
      this.Date12_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date12_checkBox.TabIndex = 117;
      this.Date12_checkBox.Text = "12";
      this.toolTip1.SetToolTip(this.Date12_checkBox, "Nearest wekday within the same month");
      this.Date12_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date11_checkBox
      // 
      this.Date11_checkBox.AutoSize = true;
      this.Date11_checkBox.Location = new System.Drawing.Point(116, 93);
      this.Date11_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date11_checkBox.Name = "Date11_checkBox";
      this.Date11_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date11_checkBox.TabIndex = 116;
      this.Date11_checkBox.Text = "11";
      this.toolTip1.SetToolTip(this.Date11_checkBox, "Nearest wekday within the same month");
      this.Date11_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date10_checkBox
      // 
      this.Date10_checkBox.AutoSize = true;
      this.Date10_checkBox.Location = new System.Drawing.Point(80, 93);
      this.Date10_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date10_checkBox.Name = "Date10_checkBox";
      this.Date10_checkBox.Size = new System.Drawing.Size(38, 17);
      this.Date10_checkBox.TabIndex = 115;
      this.Date10_checkBox.Text = "10";
      this.toolTip1.SetToolTip(this.Date10_checkBox, "Nearest wekday within the same month");
      this.Date10_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date9_checkBox
      // 
      this.Date9_checkBox.AutoSize = true;
      this.Date9_checkBox.Location = new System.Drawing.Point(44, 93);
      this.Date9_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date9_checkBox.Name = "Date9_checkBox";
      this.Date9_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date9_checkBox.TabIndex = 114;
      this.Date9_checkBox.Text = "9";
      this.toolTip1.SetToolTip(this.Date9_checkBox, "Nearest wekday within the same month");
      this.Date9_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date8_checkBox
      // 
      this.Date8_checkBox.AutoSize = true;
      this.Date8_checkBox.Location = new System.Drawing.Point(8, 93);
      this.Date8_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date8_checkBox.Name = "Date8_checkBox";
      this.Date8_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date8_checkBox.TabIndex = 113;
      this.Date8_checkBox.Text = "8";
      this.toolTip1.SetToolTip(this.Date8_checkBox, "Nearest wekday within the same month");
      this.Date8_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date7_checkBox
      // 
      this.Date7_checkBox.AutoSize = true;
      this.Date7_checkBox.Location = new System.Drawing.Point(224, 62);
      this.Date7_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date7_checkBox.Name = "Date7_checkBox";
      this.Date7_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date7_checkBox.TabIndex = 112;
      this.Date7_checkBox.Text = "7";
      this.toolTip1.SetToolTip(this.Date7_checkBox, "Nearest wekday within the same month");
      this.Date7_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date6_checkBox
      // 
      this.Date6_checkBox.AutoSize = true;
      this.Date6_checkBox.Location = new System.Drawing.Point(188, 62);
      this.Date6_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date6_checkBox.Name = "Date6_checkBox";
      this.Date6_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date6_checkBox.TabIndex = 111;
      this.Date6_checkBox.Text = "6";
      this.toolTip1.SetToolTip(this.Date6_checkBox, "Nearest wekday within the same month");
      this.Date6_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date5_checkBox
      // 
      this.Date5_checkBox.AutoSize = true;
      this.Date5_checkBox.Location = new System.Drawing.Point(152, 62);
      this.Date5_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date5_checkBox.Name = "Date5_checkBox";
      this.Date5_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date5_checkBox.TabIndex = 110;
      this.Date5_checkBox.Text = "5";
      this.toolTip1.SetToolTip(this.Date5_checkBox, "Nearest wekday within the same month");
      this.Date5_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date4_checkBox
      // 
      this.Date4_checkBox.AutoSize = true;
      this.Date4_checkBox.Location = new System.Drawing.Point(116, 62);
      this.Date4_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date4_checkBox.Name = "Date4_checkBox";
      this.Date4_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date4_checkBox.TabIndex = 109;
      this.Date4_checkBox.Text = "4";
      this.toolTip1.SetToolTip(this.Date4_checkBox, "Nearest wekday within the same month");
      this.Date4_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date3_checkBox
      // 
      this.Date3_checkBox.AutoSize = true;
      this.Date3_checkBox.Location = new System.Drawing.Point(80, 62);
      this.Date3_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date3_checkBox.Name = "Date3_checkBox";
      this.Date3_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date3_checkBox.TabIndex = 108;
      this.Date3_checkBox.Text = "3";
      this.toolTip1.SetToolTip(this.Date3_checkBox, "Nearest wekday within the same month");
      this.Date3_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date2_checkBox
      // 
      this.Date2_checkBox.AutoSize = true;
      this.Date2_checkBox.Location = new System.Drawing.Point(44, 62);
      this.Date2_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date2_checkBox.Name = "Date2_checkBox";
      this.Date2_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date2_checkBox.TabIndex = 107;
      this.Date2_checkBox.Text = "2";
      this.toolTip1.SetToolTip(this.Date2_checkBox, "Nearest wekday within the same month");
      this.Date2_checkBox.UseVisualStyleBackColor = true;
      // 
      // Date1_checkBox
      // 
      this.Date1_checkBox.AutoSize = true;
      this.Date1_checkBox.Location = new System.Drawing.Point(8, 62);
      this.Date1_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Date1_checkBox.Name = "Date1_checkBox";
      this.Date1_checkBox.Size = new System.Drawing.Size(32, 17);
      this.Date1_checkBox.TabIndex = 106;
      this.Date1_checkBox.Text = "1";
      this.toolTip1.SetToolTip(this.Date1_checkBox, "Nearest wekday within the same month");
      this.Date1_checkBox.UseVisualStyleBackColor = true;
      // 
      // DatesLastWeekday_checkBox
      // 
      this.DatesLastWeekday_checkBox.AutoSize = true;
      this.DatesLastWeekday_checkBox.Location = new System.Drawing.Point(165, 188);
      this.DatesLastWeekday_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.DatesLastWeekday_checkBox.Name = "DatesLastWeekday_checkBox";
      this.DatesLastWeekday_checkBox.Size = new System.Drawing.Size(95, 17);
      this.DatesLastWeekday_checkBox.TabIndex = 34;
      this.DatesLastWeekday_checkBox.Text = "Last Weekday";
      this.toolTip1.SetToolTip(this.DatesLastWeekday_checkBox, "Last weekday in the month");
      this.DatesLastWeekday_checkBox.UseVisualStyleBackColor = true;
      // 
      // DatesNearestWeekday_checkBox
      // 
      this.DatesNearestWeekday_checkBox.AutoSize = true;
      this.DatesNearestWeekday_checkBox.Location = new System.Drawing.Point(64, 219);
      this.DatesNearestWeekday_checkBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.DatesNearestWeekday_checkBox.Name = "DatesNearestWeekday_checkBox";
      this.DatesNearestWeekday_checkBox.Size = new System.Drawing.Size(112, 17);
      this.DatesNearestWeekday_checkBox.TabIndex = 33;
      this.DatesNearestWeekday_checkBox.Text = "Nearest Weekday";
      this.toolTip1.SetToolTip(this.DatesNearestWeekday_checkBox, "Run on Friday if the selected date falls on a Saturday and run on Monday if the selected date falls on a Sunday.");
      this.DatesNearestWeekday_checkBox.UseVisualStyleBackColor = true;
      // 
      // Dates_radioButton
      // 
      this.Dates_radioButton.AutoSize = true;
      this.Dates_radioButton.Location = new System.Drawing.Point(8, 39);
      this.Dates_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Dates_radioButton.Name = "Dates_radioButton";
      this.Dates_radioButton.Size = new System.Drawing.Size(56, 17);
      this.Dates_radioButton.TabIndex = 28;
      this.Dates_radioButton.Text = "Dates:";
      this.Dates_radioButton.UseVisualStyleBackColor = true;
      this.Dates_radioButton.CheckedChanged += new System.EventHandler(this.Dates_radioButton_CheckedChanged);
      // 
      // label16
      // 
      this.label16.AutoSize = true;
      this.label16.Location = new System.Drawing.Point(2, 0);
      this.label16.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label16.Name = "label16";
      this.label16.Size = new System.Drawing.Size(172, 13);
      this.label16.TabIndex = 105;
      this.label16.Text = "Run on a specific week or date(s): ";
      // 
      // label14
      // 
      this.label14.AutoSize = true;
      this.label14.Location = new System.Drawing.Point(5, 239);
      this.label14.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label14.Name = "label14";
      this.label14.Size = new System.Drawing.Size(136, 13);
      this.label14.TabIndex = 94;
      this.label14.Text = "... but only in these months:";
      // 
      // Weeks_radioButton
      // 
      this.Weeks_radioButton.AutoSize = true;
      this.Weeks_radioButton.Checked = true;
      this.Weeks_radioButton.Location = new System.Drawing.Point(8, 16);
      this.Weeks_radioButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Weeks_radioButton.Name = "Weeks_radioButton";
      this.Weeks_radioButton.Size = new System.Drawing.Size(57, 17);
      this.Weeks_radioButton.TabIndex = 27;
      this.Weeks_radioButton.TabStop = true;
      this.Weeks_radioButton.Text = "Week:";
      this.Weeks_radioButton.UseVisualStyleBackColor = true;
      this.Weeks_radioButton.CheckedChanged += new System.EventHandler(this.Weeks_radioButton_CheckedChanged);
      // 
      // Weekdays_combobox
      // 
      this.Weekdays_combobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.Weekdays_combobox.Items.AddRange(new object[] {
            "Sunday",
            "Monday",
            "Tuesday",
            "Wednesday",
            "Thursday",
            "Friday",
            "Saturday"});
      this.Weekdays_combobox.Location = new System.Drawing.Point(143, 15);
      this.Weekdays_combobox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Weekdays_combobox.Name = "Weekdays_combobox";
      this.Weekdays_combobox.Size = new System.Drawing.Size(98, 21);
      this.Weekdays_combobox.TabIndex = 31;
      // 
      // Weeks_comboBox
      // 
      this.Weeks_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.Weeks_comboBox.Items.AddRange(new object[] {
            "Every",
            "First",
            "Second",
            "Third",
            "Fourth",
            "Last"});
      this.Weeks_comboBox.Location = new System.Drawing.Point(69, 15);
      this.Weeks_comboBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Weeks_comboBox.Name = "Weeks_comboBox";
      this.Weeks_comboBox.Size = new System.Drawing.Size(70, 21);
      this.Weeks_comboBox.TabIndex = 30;
      // 
      // Cron_tabPage
      // 
      this.Cron_tabPage.Controls.Add(this.Advanced_label);
      this.Cron_tabPage.Controls.Add(this.Validated_label);
      this.Cron_tabPage.Controls.Add(this.NextRun_label);
      this.Cron_tabPage.Controls.Add(this.ValidateCron_button);
      this.Cron_tabPage.Controls.Add(this.label7);
      this.Cron_tabPage.Controls.Add(this.CronLine_textBox);
      this.Cron_tabPage.Location = new System.Drawing.Point(4, 4);
      this.Cron_tabPage.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.Cron_tabPage.Name = "Cron_tabPage";
      this.Cron_tabPage.Size = new System.Drawing.Size(261, 355);
      this.Cron_tabPage.TabIndex = 5;
      this.Cron_tabPage.Text = "4";
      this.Cron_tabPage.UseVisualStyleBackColor = true;
      // 
      // Advanced_label
      // 
      this.Advanced_label.Location = new System.Drawing.Point(37, 180);
      this.Advanced_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.Advanced_label.Name = "Advanced_label";
      this.Advanced_label.Size = new System.Drawing.Size(180, 72);
      this.Advanced_label.TabIndex = 47;
      this.Advanced_label.Text = "Note: This schedule uses a different Cron line format than Robo-FTP's CRON script command.";
      // 
      // Validated_label
      // 
      this.Validated_label.AutoSize = true;
      this.Validated_label.Location = new System.Drawing.Point(35, 158);
      this.Validated_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.Validated_label.Name = "Validated_label";
      this.Validated_label.Size = new System.Drawing.Size(57, 13);
      this.Validated_label.TabIndex = 46;
      this.Validated_label.Text = "Validated: ";
      this.Validated_label.Visible = false;
      // 
      // NextRun_label
      // 
      this.NextRun_label.AutoSize = true;
      this.NextRun_label.Location = new System.Drawing.Point(35, 137);
      this.NextRun_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.NextRun_label.Name = "NextRun_label";
      this.NextRun_label.Size = new System.Drawing.Size(55, 13);
      this.NextRun_label.TabIndex = 45;
      this.NextRun_label.Text = "Next Run:";
      this.NextRun_label.Visible = false;
      // 
      // ValidateCron_button
      // 
      this.ValidateCron_button.Enabled = false;
      this.ValidateCron_button.Location = new System.Drawing.Point(99, 92);
      this.ValidateCron_button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.ValidateCron_button.Name = "ValidateCron_button";
      this.ValidateCron_button.Size = new System.Drawing.Size(56, 30);
      this.ValidateCron_button.TabIndex = 49;
      this.ValidateCron_button.Text = "Validate";
      this.ValidateCron_button.UseVisualStyleBackColor = true;
      this.ValidateCron_button.Click += new System.EventHandler(this.ValidateCron_button_Click);
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(36, 30);
      this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(115, 13);
      this.label7.TabIndex = 44;
      this.label7.Text = "Manual Cron line entry:";
      // 
      // CronLine_textBox
      // 
      this.CronLine_textBox.Location = new System.Drawing.Point(38, 54);
      this.CronLine_textBox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.CronLine_textBox.Name = "CronLine_textBox";
      this.CronLine_textBox.Size = new System.Drawing.Size(179, 20);
      this.CronLine_textBox.TabIndex = 48;
      this.CronLine_textBox.TextChanged += new System.EventHandler(this.CronLine_textBox_TextChanged);
      // 
      // OnDemand_tabPage
      // 
      this.OnDemand_tabPage.Controls.Add(this.label10);
      this.OnDemand_tabPage.Location = new System.Drawing.Point(4, 4);
      this.OnDemand_tabPage.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.OnDemand_tabPage.Name = "OnDemand_tabPage";
      this.OnDemand_tabPage.Size = new System.Drawing.Size(261, 355);
      this.OnDemand_tabPage.TabIndex = 6;
      this.OnDemand_tabPage.Text = "5";
      this.OnDemand_tabPage.UseVisualStyleBackColor = true;
      // 
      // label10
      // 
      this.label10.Location = new System.Drawing.Point(14, 30);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(244, 52);
      this.label10.TabIndex = 0;
      this.label10.Text = "This job has no schedule but may be launched by clicking the \"Run\" button.";
      // 
      // Continuously_tabPage
      // 
      this.Continuously_tabPage.Controls.Add(this.ContinuouslyDescLabel);
      this.Continuously_tabPage.Location = new System.Drawing.Point(4, 4);
      this.Continuously_tabPage.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.Continuously_tabPage.Name = "Continuously_tabPage";
      this.Continuously_tabPage.Size = new System.Drawing.Size(261, 355);
      this.Continuously_tabPage.TabIndex = 7;
      this.Continuously_tabPage.Text = "5";
      this.Continuously_tabPage.UseVisualStyleBackColor = true;
      // 
      // ContinuouslyDescLabel
      // 
      this.ContinuouslyDescLabel.Location = new System.Drawing.Point(14, 30);
      this.ContinuouslyDescLabel.Name = "ContinuouslyDescLabel";
      this.ContinuouslyDescLabel.Size = new System.Drawing.Size(244, 52);
      this.ContinuouslyDescLabel.TabIndex = 0;
      this.ContinuouslyDescLabel.Text = "This job is configured to run continuously.";
      // 
      // ScheduleJobForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.Cancel_button;
      this.ClientSize = new System.Drawing.Size(505, 504);
      this.ControlBox = false;
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this.Cancel_button);
      this.Controls.Add(this.OK_button);
      this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ScheduleJobForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Schedule Job";
      this.Load += new System.EventHandler(this.ScheduleJobForm_Load);
      this.tabControl1.ResumeLayout(false);
      this.tabPageJobSettings.ResumeLayout(false);
      this.tabPageJobSettings.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridArguments)).EndInit();
      this.tabPageSchedule.ResumeLayout(false);
      this.tabPageSchedule.PerformLayout();
      this.Time_Panel.ResumeLayout(false);
      this.Time_Panel.PerformLayout();
      this.Schedule_tabControl.ResumeLayout(false);
      this.ScheduleType_tabPage.ResumeLayout(false);
      this.ScheduleType_tabPage.PerformLayout();
      this.RunOnce_tabPage.ResumeLayout(false);
      this.RunOnce_tabPage.PerformLayout();
      this.Interval_tabPage.ResumeLayout(false);
      this.Interval_tabPage.PerformLayout();
      this.Monthly_tabPage.ResumeLayout(false);
      this.Monthly_tabPage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.Cron_tabPage.ResumeLayout(false);
      this.Cron_tabPage.PerformLayout();
      this.OnDemand_tabPage.ResumeLayout(false);
      this.Continuously_tabPage.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Button Cancel_button;
    private System.Windows.Forms.Button OK_button;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPageJobSettings;
    private System.Windows.Forms.Button ScriptFile_button;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox ScriptFile_textBox;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox JobDescription_textBox;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox JobName_textBox;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Button Remove_button;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.DataGridView dataGridArguments;
    private System.Windows.Forms.TextBox NewArgument_textBox;
    private System.Windows.Forms.Button AddArgument_button;
    private System.Windows.Forms.TabPage tabPageSchedule;
    private System.Windows.Forms.Panel Time_Panel;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.RadioButton PMStart_RadioButton;
    private System.Windows.Forms.RadioButton AMStart_RadioButton;
    private System.Windows.Forms.TextBox StartMinute_TextBox;
    private System.Windows.Forms.TextBox StartHour_TextBox;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.RadioButton Monthly_radioButton;
    private System.Windows.Forms.RadioButton Weekly_radioButton;
    private System.Windows.Forms.RadioButton Interval_radioButton;
    private System.Windows.Forms.RadioButton Once_radioButton;
    private System.Windows.Forms.WizardTabControl Schedule_tabControl;
    private System.Windows.Forms.TabPage ScheduleType_tabPage;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.MonthCalendar Once_monthCalendar;
    private System.Windows.Forms.TabPage RunOnce_tabPage;
    private System.Windows.Forms.TabPage Interval_tabPage;
    private System.Windows.Forms.TabPage Monthly_tabPage;
    private System.Windows.Forms.CheckBox DatesLastWeekday_checkBox;
    private System.Windows.Forms.CheckBox DatesNearestWeekday_checkBox;
    private System.Windows.Forms.RadioButton Dates_radioButton;
    private System.Windows.Forms.Label label16;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.RadioButton Weeks_radioButton;
    private System.Windows.Forms.ComboBox Weekdays_combobox;
    private System.Windows.Forms.ComboBox Weeks_comboBox;
    private System.Windows.Forms.TabPage Cron_tabPage;
    private System.Windows.Forms.Label label24;
    private System.Windows.Forms.TextBox IntervalCount_TextBox;
    private System.Windows.Forms.Label label26;
    private System.Windows.Forms.MonthCalendar Interval_monthCalendar;
    private System.Windows.Forms.CheckBox Friday_CheckBox;
    private System.Windows.Forms.CheckBox Thursday_CheckBox;
    private System.Windows.Forms.CheckBox Wednesday_CheckBox;
    private System.Windows.Forms.CheckBox Saturday_CheckBox;
    private System.Windows.Forms.CheckBox Tuesday_CheckBox;
    private System.Windows.Forms.CheckBox Monday_CheckBox;
    private System.Windows.Forms.CheckBox Sunday_CheckBox;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label27;
    private System.Windows.Forms.TextBox WeekCount_TextBox;
    private System.Windows.Forms.Label label28;
    private System.Windows.Forms.MonthCalendar Weekly_monthCalendar;
    private System.Windows.Forms.RadioButton Cron_radioButton;
    private System.Windows.Forms.RadioButton IntervalMonth_RadioButton;
    private System.Windows.Forms.RadioButton IntervalWeek_RadioButton;
    private System.Windows.Forms.RadioButton IntervalDay_RadioButton;
    private System.Windows.Forms.RadioButton IntervalHour_RadioButton;
    private System.Windows.Forms.RadioButton IntervalMinute_RadioButton;
    private System.Windows.Forms.Label Advanced_label;
    private System.Windows.Forms.Label Validated_label;
    private System.Windows.Forms.Label NextRun_label;
    private System.Windows.Forms.Button ValidateCron_button;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.TextBox CronLine_textBox;
    private System.Windows.Forms.CheckBox Date7_checkBox;
    private System.Windows.Forms.CheckBox Date6_checkBox;
    private System.Windows.Forms.CheckBox Date5_checkBox;
    private System.Windows.Forms.CheckBox Date4_checkBox;
    private System.Windows.Forms.CheckBox Date3_checkBox;
    private System.Windows.Forms.CheckBox Date2_checkBox;
    private System.Windows.Forms.CheckBox Date1_checkBox;
    private System.Windows.Forms.CheckBox March_CheckBox;
    private System.Windows.Forms.CheckBox January_CheckBox;
    private System.Windows.Forms.CheckBox DatesLast_checkBox;
    private System.Windows.Forms.CheckBox Date31_checkBox;
    private System.Windows.Forms.CheckBox Date30_checkBox;
    private System.Windows.Forms.CheckBox Date29_checkBox;
    private System.Windows.Forms.CheckBox Date28_checkBox;
    private System.Windows.Forms.CheckBox Date27_checkBox;
    private System.Windows.Forms.CheckBox Date26_checkBox;
    private System.Windows.Forms.CheckBox Date25_checkBox;
    private System.Windows.Forms.CheckBox Date24_checkBox;
    private System.Windows.Forms.CheckBox Date23_checkBox;
    private System.Windows.Forms.CheckBox Date22_checkBox;
    private System.Windows.Forms.CheckBox Date21_checkBox;
    private System.Windows.Forms.CheckBox Date20_checkBox;
    private System.Windows.Forms.CheckBox Date19_checkBox;
    private System.Windows.Forms.CheckBox Date18_checkBox;
    private System.Windows.Forms.CheckBox Date17_checkBox;
    private System.Windows.Forms.CheckBox Date16_checkBox;
    private System.Windows.Forms.CheckBox Date15_checkBox;
    private System.Windows.Forms.CheckBox Date14_checkBox;
    private System.Windows.Forms.CheckBox Date13_checkBox;
    private System.Windows.Forms.CheckBox Date12_checkBox;
    private System.Windows.Forms.CheckBox Date11_checkBox;
    private System.Windows.Forms.CheckBox Date10_checkBox;
    private System.Windows.Forms.CheckBox Date9_checkBox;
    private System.Windows.Forms.CheckBox Date8_checkBox;
    private System.Windows.Forms.Button All_Button;
    private System.Windows.Forms.CheckBox December_CheckBox;
    private System.Windows.Forms.CheckBox November_CheckBox;
    private System.Windows.Forms.CheckBox October_CheckBox;
    private System.Windows.Forms.CheckBox September_CheckBox;
    private System.Windows.Forms.CheckBox August_CheckBox;
    private System.Windows.Forms.CheckBox July_CheckBox;
    private System.Windows.Forms.CheckBox June_CheckBox;
    private System.Windows.Forms.CheckBox May_CheckBox;
    private System.Windows.Forms.CheckBox April_CheckBox;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.CheckBox February_CheckBox;
    private System.Windows.Forms.RadioButton OnDemand_radioButton;
    private System.Windows.Forms.TabPage OnDemand_tabPage;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.TabPage Continuously_tabPage;
    private System.Windows.Forms.Label ContinuouslyDescLabel;
    private System.Windows.Forms.DataGridViewTextBoxColumn colVariable;
    private System.Windows.Forms.DataGridViewTextBoxColumn colValue;
    private System.Windows.Forms.ComboBox comboBoxGroup;
    private System.Windows.Forms.Label labelGroup;
    private System.Windows.Forms.RadioButton Continuously_radioButton;
    private System.Windows.Forms.CheckBox checkBoxExcludeHolidays;
  }
}
