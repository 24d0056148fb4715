namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	partial class QueryBuilderForm
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SourceTableLabel = new System.Windows.Forms.Label();
			this.TableText = new System.Windows.Forms.TextBox();
			this.BrowseTableButton = new System.Windows.Forms.Button();
			this.fieldLabel = new System.Windows.Forms.Label();
			this.conditionLabel = new System.Windows.Forms.Label();
			this.valueLabel = new System.Windows.Forms.Label();
			this.fieldCombo = new System.Windows.Forms.ComboBox();
			this.operationCombo = new System.Windows.Forms.ComboBox();
			this.valueTextBox = new System.Windows.Forms.TextBox();
			this.dateValuePicker = new System.Windows.Forms.DateTimePicker();
			this.addButton = new System.Windows.Forms.Button();
			this.andButton = new System.Windows.Forms.RadioButton();
			this.orButton = new System.Windows.Forms.RadioButton();
			this.clearButton = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.criteriaTabPage = new System.Windows.Forms.TabPage();
			this.queryConditionsListBox = new System.Windows.Forms.ListBox();
			this.sqlTabPage = new System.Windows.Forms.TabPage();
			this.queryEditor = new Talvoria.Scintilla.ScintillaEditor();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.criteriaTabPage.SuspendLayout();
			this.sqlTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// SourceTableLabel
			// 
			this.SourceTableLabel.Location = new System.Drawing.Point(8, 11);
			this.SourceTableLabel.Name = "SourceTableLabel";
			this.SourceTableLabel.Size = new System.Drawing.Size(96, 16);
			this.SourceTableLabel.TabIndex = 0;
			this.SourceTableLabel.Text = "Table:";
			// 
			// TableText
			// 
			this.TableText.Location = new System.Drawing.Point(104, 8);
			this.TableText.Name = "TableText";
			this.TableText.ReadOnly = true;
			this.TableText.Size = new System.Drawing.Size(304, 20);
			this.TableText.TabIndex = 1;
			this.TableText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TableText_KeyPress);
			// 
			// BrowseTableButton
			// 
			this.BrowseTableButton.Location = new System.Drawing.Point(416, 7);
			this.BrowseTableButton.Name = "BrowseTableButton";
			this.BrowseTableButton.Size = new System.Drawing.Size(24, 22);
			this.BrowseTableButton.TabIndex = 2;
			this.BrowseTableButton.Text = "...";
			this.BrowseTableButton.Click += new System.EventHandler(this.BrowseTableButton_Click);
			// 
			// fieldLabel
			// 
			this.fieldLabel.Location = new System.Drawing.Point(8, 48);
			this.fieldLabel.Name = "fieldLabel";
			this.fieldLabel.Size = new System.Drawing.Size(120, 16);
			this.fieldLabel.TabIndex = 3;
			this.fieldLabel.Text = "Field:";
			// 
			// conditionLabel
			// 
			this.conditionLabel.Location = new System.Drawing.Point(136, 48);
			this.conditionLabel.Name = "conditionLabel";
			this.conditionLabel.Size = new System.Drawing.Size(96, 16);
			this.conditionLabel.TabIndex = 5;
			this.conditionLabel.Text = "Condition:";
			// 
			// valueLabel
			// 
			this.valueLabel.Location = new System.Drawing.Point(240, 48);
			this.valueLabel.Name = "valueLabel";
			this.valueLabel.Size = new System.Drawing.Size(200, 16);
			this.valueLabel.TabIndex = 7;
			this.valueLabel.Text = "Value:";
			// 
			// fieldCombo
			// 
			this.fieldCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fieldCombo.Location = new System.Drawing.Point(8, 72);
			this.fieldCombo.Name = "fieldCombo";
			this.fieldCombo.Size = new System.Drawing.Size(120, 21);
			this.fieldCombo.TabIndex = 4;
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
				"like"});
			this.operationCombo.Location = new System.Drawing.Point(136, 72);
			this.operationCombo.Name = "operationCombo";
			this.operationCombo.Size = new System.Drawing.Size(96, 21);
			this.operationCombo.TabIndex = 6;
			this.operationCombo.Text = "=";
			// 
			// valueTextBox
			// 
			this.valueTextBox.Location = new System.Drawing.Point(240, 72);
			this.valueTextBox.Name = "valueTextBox";
			this.valueTextBox.Size = new System.Drawing.Size(200, 20);
			this.valueTextBox.TabIndex = 8;
			this.valueTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.valueTextBox_KeyDown);
			// 
			// dateValuePicker
			// 
			this.dateValuePicker.Location = new System.Drawing.Point(240, 72);
			this.dateValuePicker.Name = "dateValuePicker";
			this.dateValuePicker.ShowCheckBox = true;
			this.dateValuePicker.Size = new System.Drawing.Size(200, 20);
			this.dateValuePicker.TabIndex = 9;
			this.dateValuePicker.Visible = false;
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(448, 71);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(80, 23);
			this.addButton.TabIndex = 10;
			this.addButton.Text = "Add";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// andButton
			// 
			this.andButton.Checked = true;
			this.andButton.Location = new System.Drawing.Point(8, 100);
			this.andButton.Name = "andButton";
			this.andButton.Size = new System.Drawing.Size(64, 20);
			this.andButton.TabIndex = 11;
			this.andButton.TabStop = true;
			this.andButton.Text = "And";
			// 
			// orButton
			// 
			this.orButton.Location = new System.Drawing.Point(80, 100);
			this.orButton.Name = "orButton";
			this.orButton.Size = new System.Drawing.Size(64, 20);
			this.orButton.TabIndex = 12;
			this.orButton.Text = "Or";
			// 
			// clearButton
			// 
			this.clearButton.Location = new System.Drawing.Point(448, 99);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new System.Drawing.Size(80, 23);
			this.clearButton.TabIndex = 13;
			this.clearButton.Text = "Clear";
			this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.criteriaTabPage);
			this.tabControl1.Controls.Add(this.sqlTabPage);
			this.tabControl1.Location = new System.Drawing.Point(8, 128);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(520, 216);
			this.tabControl1.TabIndex = 15;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// criteriaTabPage
			// 
			this.criteriaTabPage.Controls.Add(this.queryConditionsListBox);
			this.criteriaTabPage.Location = new System.Drawing.Point(4, 22);
			this.criteriaTabPage.Name = "criteriaTabPage";
			this.criteriaTabPage.Size = new System.Drawing.Size(512, 190);
			this.criteriaTabPage.TabIndex = 0;
			this.criteriaTabPage.Text = "Criteria";
			// 
			// queryConditionsListBox
			// 
			this.queryConditionsListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.queryConditionsListBox.Name = "queryConditionsListBox";
			this.queryConditionsListBox.TabIndex = 0;
			// 
			// sqlTabPage
			// 
			this.sqlTabPage.Controls.Add(this.queryEditor);
			this.sqlTabPage.Location = new System.Drawing.Point(4, 22);
			this.sqlTabPage.Name = "sqlTabPage";
			this.sqlTabPage.Size = new System.Drawing.Size(512, 190);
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
			// OKBtn
			// 
			this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKBtn.Location = new System.Drawing.Point(360, 352);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(80, 23);
			this.OKBtn.TabIndex = 16;
			this.OKBtn.Text = "OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(448, 352);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(80, 23);
			this.CancelBtn.TabIndex = 17;
			this.CancelBtn.Text = "Cancel";
			// 
			// QueryBuilderForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(536, 384);
			this.Controls.Add(this.SourceTableLabel);
			this.Controls.Add(this.TableText);
			this.Controls.Add(this.BrowseTableButton);
			this.Controls.Add(this.fieldLabel);
			this.Controls.Add(this.fieldCombo);
			this.Controls.Add(this.conditionLabel);
			this.Controls.Add(this.operationCombo);
			this.Controls.Add(this.valueLabel);
			this.Controls.Add(this.valueTextBox);
			this.Controls.Add(this.dateValuePicker);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.andButton);
			this.Controls.Add(this.orButton);
			this.Controls.Add(this.clearButton);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.CancelBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QueryBuilderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Query builder";
			this.tabControl1.ResumeLayout(false);
			this.criteriaTabPage.ResumeLayout(false);
			this.sqlTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
