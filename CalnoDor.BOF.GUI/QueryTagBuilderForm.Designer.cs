namespace CalnoDor.BOF.GUI {
	partial class QueryTagBuilderForm {
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.fieldLabel = new System.Windows.Forms.Label();
			this.conditionLabel = new System.Windows.Forms.Label();
			this.valueLabel = new System.Windows.Forms.Label();
			this.fieldCombo = new System.Windows.Forms.ComboBox();
			this.operationCombo = new System.Windows.Forms.ComboBox();
			this.valueTextBox = new System.Windows.Forms.TextBox();
			this.dateValuePicker = new System.Windows.Forms.DateTimePicker();
			this.addButton = new System.Windows.Forms.Button();
			this.PromptCheckBox = new System.Windows.Forms.CheckBox();
			this.MultiselectCheckBox = new System.Windows.Forms.CheckBox();
			this.MandatoryCheckBox = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.criteriaTabPage = new System.Windows.Forms.TabPage();
			this.queryConditionsListBox = new System.Windows.Forms.ListBox();
			this.RemoveConditionButton = new System.Windows.Forms.Button();
			this.SetLabelButton = new System.Windows.Forms.Button();
			this.sqlTabPage = new System.Windows.Forms.TabPage();
			this.queryEditor = new Talvoria.Scintilla.ScintillaEditor();
			this.panel1 = new System.Windows.Forms.Panel();
			this.AdvancedEditButton = new System.Windows.Forms.Button();
			this.clearButton = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.criteriaTabPage.SuspendLayout();
			this.sqlTabPage.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// fieldLabel
			// 
			this.fieldLabel.Location = new System.Drawing.Point(8, 8);
			this.fieldLabel.Name = "fieldLabel";
			this.fieldLabel.Size = new System.Drawing.Size(120, 16);
			this.fieldLabel.TabIndex = 0;
			this.fieldLabel.Text = "Field:";
			// 
			// conditionLabel
			// 
			this.conditionLabel.Location = new System.Drawing.Point(136, 8);
			this.conditionLabel.Name = "conditionLabel";
			this.conditionLabel.Size = new System.Drawing.Size(96, 16);
			this.conditionLabel.TabIndex = 2;
			this.conditionLabel.Text = "Condition:";
			// 
			// valueLabel
			// 
			this.valueLabel.Location = new System.Drawing.Point(240, 8);
			this.valueLabel.Name = "valueLabel";
			this.valueLabel.Size = new System.Drawing.Size(200, 16);
			this.valueLabel.TabIndex = 4;
			this.valueLabel.Text = "Value:";
			// 
			// fieldCombo
			// 
			this.fieldCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fieldCombo.Location = new System.Drawing.Point(8, 32);
			this.fieldCombo.Name = "fieldCombo";
			this.fieldCombo.Size = new System.Drawing.Size(120, 21);
			this.fieldCombo.TabIndex = 1;
			this.fieldCombo.SelectedIndexChanged += new System.EventHandler(this.fieldCombo_SelectedIndexChanged);
			// 
			// operationCombo
			// 
			this.operationCombo.Items.AddRange(new object[] {
				"=",
				"<>",
				"<",
				"<=",
				">",
				">=",
				"like",
				"in"});
			this.operationCombo.Location = new System.Drawing.Point(136, 32);
			this.operationCombo.Name = "operationCombo";
			this.operationCombo.Size = new System.Drawing.Size(96, 21);
			this.operationCombo.TabIndex = 3;
			this.operationCombo.Text = "=";
			// 
			// valueTextBox
			// 
			this.valueTextBox.Location = new System.Drawing.Point(240, 32);
			this.valueTextBox.Name = "valueTextBox";
			this.valueTextBox.Size = new System.Drawing.Size(200, 20);
			this.valueTextBox.TabIndex = 5;
			this.valueTextBox.Text = "";
			this.valueTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.valueTextBox_KeyDown);
			// 
			// dateValuePicker
			// 
			this.dateValuePicker.Location = new System.Drawing.Point(240, 32);
			this.dateValuePicker.Name = "dateValuePicker";
			this.dateValuePicker.Size = new System.Drawing.Size(200, 20);
			this.dateValuePicker.TabIndex = 6;
			this.dateValuePicker.Visible = false;
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(448, 31);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(80, 23);
			this.addButton.TabIndex = 7;
			this.addButton.Text = "Add";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// PromptCheckBox
			// 
			this.PromptCheckBox.Location = new System.Drawing.Point(8, 60);
			this.PromptCheckBox.Name = "PromptCheckBox";
			this.PromptCheckBox.Size = new System.Drawing.Size(120, 20);
			this.PromptCheckBox.TabIndex = 8;
			this.PromptCheckBox.Text = "Prompt";
			// 
			// MultiselectCheckBox
			// 
			this.MultiselectCheckBox.Location = new System.Drawing.Point(136, 60);
			this.MultiselectCheckBox.Name = "MultiselectCheckBox";
			this.MultiselectCheckBox.Size = new System.Drawing.Size(96, 20);
			this.MultiselectCheckBox.TabIndex = 9;
			this.MultiselectCheckBox.Text = "Multiselect";
			this.MultiselectCheckBox.CheckedChanged += new System.EventHandler(this.MultiselectCheckBox_CheckedChanged);
			// 
			// MandatoryCheckBox
			// 
			this.MandatoryCheckBox.Location = new System.Drawing.Point(240, 60);
			this.MandatoryCheckBox.Name = "MandatoryCheckBox";
			this.MandatoryCheckBox.Size = new System.Drawing.Size(120, 20);
			this.MandatoryCheckBox.TabIndex = 10;
			this.MandatoryCheckBox.Text = "Mandatory";
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.criteriaTabPage);
			this.tabControl1.Controls.Add(this.sqlTabPage);
			this.tabControl1.Location = new System.Drawing.Point(8, 88);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(520, 256);
			this.tabControl1.TabIndex = 11;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// criteriaTabPage
			// 
			this.criteriaTabPage.Controls.Add(this.queryConditionsListBox);
			this.criteriaTabPage.Controls.Add(this.RemoveConditionButton);
			this.criteriaTabPage.Controls.Add(this.SetLabelButton);
			this.criteriaTabPage.Location = new System.Drawing.Point(4, 22);
			this.criteriaTabPage.Name = "criteriaTabPage";
			this.criteriaTabPage.Size = new System.Drawing.Size(512, 230);
			this.criteriaTabPage.TabIndex = 0;
			this.criteriaTabPage.Text = "Criteria";
			// 
			// queryConditionsListBox
			// 
			this.queryConditionsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.queryConditionsListBox.Location = new System.Drawing.Point(8, 8);
			this.queryConditionsListBox.Name = "queryConditionsListBox";
			this.queryConditionsListBox.Size = new System.Drawing.Size(408, 212);
			this.queryConditionsListBox.TabIndex = 0;
			this.queryConditionsListBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.queryConditionsListBox_KeyDown);
			// 
			// RemoveConditionButton
			// 
			this.RemoveConditionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.RemoveConditionButton.Location = new System.Drawing.Point(424, 8);
			this.RemoveConditionButton.Name = "RemoveConditionButton";
			this.RemoveConditionButton.Size = new System.Drawing.Size(80, 23);
			this.RemoveConditionButton.TabIndex = 1;
			this.RemoveConditionButton.Text = "Remove";
			this.RemoveConditionButton.Click += new System.EventHandler(this.RemoveConditionButton_Click);
			// 
			// SetLabelButton
			// 
			this.SetLabelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.SetLabelButton.Location = new System.Drawing.Point(424, 40);
			this.SetLabelButton.Name = "SetLabelButton";
			this.SetLabelButton.Size = new System.Drawing.Size(80, 23);
			this.SetLabelButton.TabIndex = 2;
			this.SetLabelButton.Text = "Label...";
			this.SetLabelButton.Click += new System.EventHandler(this.SetLabelButton_Click);
			// 
			// sqlTabPage
			// 
			this.sqlTabPage.Controls.Add(this.queryEditor);
			this.sqlTabPage.Location = new System.Drawing.Point(4, 22);
			this.sqlTabPage.Name = "sqlTabPage";
			this.sqlTabPage.Size = new System.Drawing.Size(512, 230);
			this.sqlTabPage.TabIndex = 1;
			this.sqlTabPage.Text = "SQL";
			// 
			// queryEditor
			// 
			this.queryEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.queryEditor.Name = "queryEditor";
			this.queryEditor.TabIndex = 0;
			this.queryEditor.TextChanged += new System.EventHandler(this.queryEditor_TextChanged);
			this.queryEditor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.queryEditor_KeyPress);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.AdvancedEditButton);
			this.panel1.Controls.Add(this.clearButton);
			this.panel1.Controls.Add(this.OKBtn);
			this.panel1.Controls.Add(this.CancelBtn);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 352);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(536, 40);
			this.panel1.TabIndex = 12;
			// 
			// AdvancedEditButton
			// 
			this.AdvancedEditButton.Location = new System.Drawing.Point(8, 8);
			this.AdvancedEditButton.Name = "AdvancedEditButton";
			this.AdvancedEditButton.Size = new System.Drawing.Size(88, 23);
			this.AdvancedEditButton.TabIndex = 0;
			this.AdvancedEditButton.Text = "Advanced...";
			this.AdvancedEditButton.Click += new System.EventHandler(this.AdvancedEditButton_Click);
			// 
			// clearButton
			// 
			this.clearButton.Location = new System.Drawing.Point(104, 8);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new System.Drawing.Size(80, 23);
			this.clearButton.TabIndex = 1;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.Location = new System.Drawing.Point(360, 8);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(80, 23);
			this.OKBtn.TabIndex = 2;
			this.OKBtn.Text = "OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(448, 8);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(80, 23);
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			// 
			// QueryTagBuilderForm
			// 
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(536, 392);
			this.Controls.Add(this.fieldLabel);
			this.Controls.Add(this.fieldCombo);
			this.Controls.Add(this.conditionLabel);
			this.Controls.Add(this.operationCombo);
			this.Controls.Add(this.valueLabel);
			this.Controls.Add(this.valueTextBox);
			this.Controls.Add(this.dateValuePicker);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.PromptCheckBox);
			this.Controls.Add(this.MultiselectCheckBox);
			this.Controls.Add(this.MandatoryCheckBox);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QueryTagBuilderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Query tag";
			this.tabControl1.ResumeLayout(false);
			this.criteriaTabPage.ResumeLayout(false);
			this.sqlTabPage.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
