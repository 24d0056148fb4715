/*
 * Lets the user pick a source table, build a list of field conditions, or type SQL by hand, and
 * then runs the resulting filter to fetch a list of business objects. Choosing a table fills the
 * field list, and the chosen field decides which value editor is shown. Each added condition is
 * stored in `_QueryConditions` and appended as plain SQL to the editor. Once the user edits that
 * SQL directly, `sqlModified` makes `GetQuery` and `ExecuteQuery` use the typed text instead of
 * the stored conditions. On OK the fetched list is kept in `BusinessObjectList`.
 */
namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Talvoria.Scintilla;
	using CalnoDor.BOF;
	using CalnoDor.BOF.GUI;
	using CalnoDor.DMS;

	/// <summary>
	/// Summary description for QueryBuilderForm.
	/// </summary>
	public partial class QueryBuilderForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label SourceTableLabel;
		private System.Windows.Forms.TextBox TableText;
		private System.Windows.Forms.Button BrowseTableButton;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		#region Data Members
		private DMSGUIService _Service;
		private TableMaster _TableMaster;
		/// <summary>
		/// Row chosen in the table-master list. Its first key field value is passed back to the
		/// list dialog so the current table is preselected when browsing again.
		/// </summary>
		private BusinessObject _TableObject;
		#endregion
		private System.Windows.Forms.ComboBox fieldCombo;
		private System.Windows.Forms.ComboBox operationCombo;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.TextBox valueTextBox;
		private System.Windows.Forms.DateTimePicker dateValuePicker;
		private System.Windows.Forms.RadioButton andButton;
		private System.Windows.Forms.RadioButton orButton;
		private System.Windows.Forms.Label fieldLabel;
		private System.Windows.Forms.Label conditionLabel;
		private System.Windows.Forms.Label valueLabel;
		private Talvoria.Scintilla.ScintillaEditor queryEditor;
		private System.Windows.Forms.Button clearButton;
		private CalnoDor.BOF.GUI.SelectListItemControl selectListControl;
		#region Data Members
		/// <summary>
		/// `QueryCondition` items in the order they were added. Position i here matches position i
		/// in the parameter array built from them.
		/// </summary>
		private ArrayList _QueryConditions;
		private BusinessObjectList _BusinessObjectList = null;
		#endregion
		private System.Windows.Forms.ListBox queryConditionsListBox;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage criteriaTabPage;
		private System.Windows.Forms.TabPage sqlTabPage;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The select-list value editor is created here, not by the designer. It starts hidden and
		/// shares its place with the text box and date picker, which are switched by
		/// `fieldCombo_SelectedIndexChanged`.
		/// </summary>
		public QueryBuilderForm()
		{
			InitializeComponent();
			_QueryConditions = new ArrayList();
			queryEditor.Lexer = Talvoria.Scintilla.SciLexer.Sql;
			selectListControl = new CalnoDor.BOF.GUI.SelectListItemControl();
			selectListControl.Visible = false;
			selectListControl.Location = new Point(240, 72);
			selectListControl.Size = new System.Drawing.Size(200, 20);
			selectListControl.TabIndex = 14;
			this.Controls.Add(selectListControl);
		}

		/// <summary>
		/// Reads every caption from `Service.NLSManager`, so `Service` must be assigned before this
		/// runs.
		/// </summary>
		public void Localize()
		{
			SourceTableLabel.Text = Service.NLSManager["QueryBuilderForm.SourceTableLabel.Text"];
			fieldLabel.Text = Service.NLSManager["QueryBuilderForm.fieldLabel.Text"];
			conditionLabel.Text = Service.NLSManager["QueryBuilderForm.conditionLabel.Text"];
			valueLabel.Text = Service.NLSManager["QueryBuilderForm.valueLabel.Text"];
			addButton.Text = Service.NLSManager["QueryBuilderForm.addButton.Text"];
			clearButton.Text = Service.NLSManager["QueryBuilderForm.clearButton.Text"];
			criteriaTabPage.Text = Service.NLSManager["QueryBuilderForm.criteriaTabPage.Text"];
			sqlTabPage.Text = Service.NLSManager["QueryBuilderForm.sqlTabPage.Text"];
			andButton.Text = Service.NLSManager["QueryBuilderForm.andButton.Text"];
			orButton.Text = Service.NLSManager["QueryBuilderForm.orButton.Text"];
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Properties
		/// <summary>
		/// Assigning the service also relabels the form through `Localize`.
		/// </summary>
		public DMSGUIService Service 
		{
			get { return _Service;}
			set 
			{
				_Service = value;
				Localize();
			}
		}

		public FieldMaster SelectedField 
		{
			get { return (FieldMaster)fieldCombo.SelectedItem;}

		}

		public TableMaster TableMaster 
		{
			get { return _TableMaster; }
		}


		public BusinessObjectList BusinessObjectList 
		{
			get {return _BusinessObjectList;}
		}

		/// <summary>
		/// Switches the table text box and browse button together. `BrowseTable` also checks this
		/// value, so key presses cannot open the table list while it is off.
		/// </summary>
		public bool EnableTableSelect
		{
			get {return TableText.Enabled;}
			set
			{
				TableText.Enabled = value;
				BrowseTableButton.Enabled = value;
			}
		}
		

		#endregion

		#region Event Handlers

		private void BrowseTableButton_Click(object sender, System.EventArgs e)
		{
			BrowseTable("");		
		}

		/// <summary>
		/// Opens the table-master list, seeded with `initialText`. On a pick it drops all
		/// conditions, since they name the old table's fields, and loads the new table's non-binary
		/// fields into the field combo.
		/// </summary>
		private void BrowseTable(string initialText)
		{

			try
			{

				if (!this.EnableTableSelect) 
				{
					return;
				}

				SelectListItemForm listForm = new SelectListItemForm();

				TableMaster tblMaster =  _Service.DMSService.BOFService.Tables["BOF__TABLE_MASTER"];
				string displayFieldName = _Service.DMSService.BOFService.Tables["BOF__TABLE_MASTER"].DisplayName;

				// When a table is already chosen, the first key field of its row is passed so the
				// dialog can start on it. Otherwise null is passed.
				if( listForm.Execute( tblMaster, 
					_TableObject == null?null:_TableObject[_TableObject.TableMaster.ParseKeyFields()[0]].Value,
					displayFieldName, initialText ) )
				{
					ClearQuery();
					_TableObject = listForm.Value as BusinessObject;
					
					// The picked row's `TABLE_NAME` value is the key into the service's table
					// collection.
					_TableMaster = _Service.DMSService.BOFService.Tables[_TableObject["TABLE_NAME"].Value.ToString()];

					this.TableText.Text = _TableMaster.DisplayName;

					ArrayList list = _TableMaster.GetFieldList();

					// The index only moves on when nothing is removed, so neighbouring binary
					// fields are all dropped. For example, [bin, bin, text] removes at 0 twice,
					// then keeps text at 0 and stops at 1.
					for (int i = 0; i < list.Count; ) 
					{
						if ((list[i] as FieldMaster).FieldType == FieldType.BinaryData) 
						{
							list.RemoveAt(i);
						}
						else 
						{
							i++;
						}
					}

					fieldCombo.DataSource = list;
					
				}
			}
			catch (Exception ex) 
			{
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);	
			}
		}

		/// <summary>
		/// A letter, a digit, one of two further character-code ranges or a listed symbol opens the
		/// table list with that character as its starting text. Other keys are ignored.
		/// </summary>
		private void TableText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if( (e.KeyChar >= 'a'  && e.KeyChar <= 'z') ||
				(e.KeyChar >= 'A'  && e.KeyChar <= 'Z') ||
				(e.KeyChar >= 1072 && e.KeyChar <= 1103) ||
				(e.KeyChar >= 1040 && e.KeyChar <= 1071) ||
				(e.KeyChar >= '0' && e.KeyChar <= '9') ||
				" _~!@#$%^&*()-+=\\|{}[]:;':\",./?><".IndexOf(e.KeyChar) != -1 )
			{
				BrowseTable(e.KeyChar.ToString());
			}
		}

		private void fieldCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Fields with a link table, or with a script containing " GETSTANDARDVALUES" (matched
			// in upper case), take their value from a list control. It is bound to the matching
			// field of a new, empty business object of the current table.
			if ( SelectedField.LinkTable != null || (SelectedField.Script != null && SelectedField.Script.Trim() != "" && SelectedField.Script.Trim().ToUpper().IndexOf(" GETSTANDARDVALUES") >= 0)) 
			{
				valueTextBox.Visible = false;
				dateValuePicker.Visible = false;

				CalnoDor.BOF.BusinessObject valueHolder = Service.DMSService.BOFService.BusinessObjectFactories[_TableMaster.TableName].CreateBusinessObject(_TableMaster);
				this.selectListControl.FieldMaster = SelectedField;
				this.selectListControl.Field = valueHolder[SelectedField.FieldName];
				this.selectListControl.Visible = true;
			}
			else 
			{
				// Date-time fields use the date picker. Every other field uses the plain text box.
				if( SelectedField.DataType == FieldDataType.DateTime ) 
				{
					valueTextBox.Visible = false;
					dateValuePicker.Visible = true;
					this.selectListControl.Visible = false;
				}
				else 
				{
					valueTextBox.Visible = true;
					dateValuePicker.Visible = false;
					this.selectListControl.Visible = false;
				}
			}
		}

		private void clearButton_Click(object sender, System.EventArgs e)
		{
			ClearQuery();
		}

		/// <summary>
		/// The editor text is reset first, which may mark the SQL as typed through the change
		/// handler. `sqlModified` is cleared after that so the form returns to condition mode.
		/// Rebinding the list box to null and back makes it show the emptied list.
		/// </summary>
		public void ClearQuery()
		{
			_QueryConditions.Clear();
			this.queryEditor.Text = "";
			sqlModified = false;
			this.queryConditionsListBox.DataSource = null;
			this.queryConditionsListBox.DataSource = _QueryConditions;
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			AddCondition();
		}

		/// <summary>
		/// Builds a condition from the selected field, the operation text, the And/Or choice and
		/// the value from whichever editor is visible. It stores the condition and appends its
		/// plain SQL to the editor. It does nothing while no field is selected.
		/// </summary>
		public void AddCondition()
		{
			if (this.SelectedField == null) 
			{
				return;
			}
			QueryCondition condition = new QueryCondition();
			condition.fieldName = this.SelectedField.FieldName;
			condition.fieldDisplayName = this.SelectedField.DisplayName;

			
			condition.operation = operationCombo.Text;
			condition.concatOperation = andButton.Checked?" and ":" or ";
			

			if(dateValuePicker.Visible)
			{
				// An unchecked date picker gives a null value and a null display text.
				condition.value = dateValuePicker.Checked?(object)dateValuePicker.Value:null;
				condition.displayValue = dateValuePicker.Checked?dateValuePicker.Value.ToShortDateString()+" "+dateValuePicker.Value.ToShortTimeString():null;
			}
			else if(selectListControl.Visible)
			{
				condition.value = selectListControl.Field.Value;
				condition.displayValue = selectListControl.Field.ToString();
			}
			else
			{
				condition.value	= valueTextBox.Text;
				condition.displayValue = valueTextBox.Text;
			}

			int index = _QueryConditions.Add(condition);
			// The first condition is written without a connector. Each later condition is joined
			// to the text before it by its own stored connector, so adding A with And and then B
			// with Or gives "A or B".
			string concatStr = index==0?"":condition.concatOperation;
			// Turning the flag off while the editor text is set by code keeps this change from
			// being counted as a hand edit.
			sqlModifiedFlag = false;
			this.queryEditor.Text = this.queryEditor.Text + concatStr + condition.ToPlainSQL();
			sqlModifiedFlag = true;
			// Rebinding to null and back makes the list box show the newly added condition.
			queryConditionsListBox.DataSource = null;
			queryConditionsListBox.DataSource = _QueryConditions;
		}

		/// <summary>
		/// Marks the SQL as typed by hand, except during the update made by `AddCondition`.
		/// </summary>
		private void queryEditor_TextChanged(object sender, System.EventArgs e)
		{
			if (sqlModifiedFlag) 
			{
				sqlModified = true;
			}
		}

		/// <summary>
		/// Set when the user has typed in the SQL editor. From then on, typed SQL replaces the
		/// condition list until `ClearQuery` runs.
		/// </summary>
		private bool sqlModified = false;
		/// <summary>
		/// Cleared only while `AddCondition` sets the editor text, so the editor handlers can tell
		/// code changes from user changes.
		/// </summary>
		private bool sqlModifiedFlag = true;
		

		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			try
			{
				// With no table chosen, nothing runs and the dialog stays open. If the query
				// throws, the error is shown and `DialogResult` is left unset.
				if (this.TableMaster != null) 
				{
					this.ExecuteQuery();
					this.DialogResult = DialogResult.OK;
				}
			}
			catch (Exception ex) 
			{
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);	
			}
		}

		/// <summary>
		/// Gives the same SQL and parameters that `ExecuteQuery` would use, without running them.
		/// Typed SQL comes back trimmed with null parameters. No conditions gives an empty string
		/// and null parameters.
		/// </summary>
		public void GetQuery(out string sql, out object[] queryParameters)
		{
			queryParameters = null;
			if (sqlModified) 
			{
				sql = this.queryEditor.Text.Trim();
				return;
			}

			sql = string.Empty;
			
			if (_QueryConditions.Count > 0) 
			{
				queryParameters = new object[_QueryConditions.Count];
				
				for (int i = 0; i < _QueryConditions.Count; i++) 
				{
					QueryCondition condition = (QueryCondition)_QueryConditions[i];
					if (i != 0) 
					{
						// Each condition's connector joins it to the one before, so the first
						// condition's connector is never used.
						sql = sql + condition.concatOperation;
					}
					sql = sql + condition.ToSQL();
					// Parameter i holds the value of condition i, in the same order the conditions
					// appear in the SQL.
					queryParameters[i] = condition.value;
				}
			}
		}

		/// <summary>
		/// Runs the typed SQL with an empty parameter array, or the SQL built from the conditions.
		/// The result goes into `_BusinessObjectList`.
		/// </summary>
		public void ExecuteQuery()
		{
			BusinessObjectList objectList = null;
			if (sqlModified) 
			{
				string sql = this.queryEditor.Text.Trim();
				IBusinessObjectBLL bll = _Service.DMSService.BOFService.BLLayers[_TableMaster.TableName];
				objectList = bll.GetObjectList(_TableMaster, true, sql, new object[0]);
			}
			else 
			{
				object[] queryParameters = null;
				// With no conditions, an empty filter and null parameters are passed to the
				// table's business logic layer.
				string sql = "";
				if (_QueryConditions.Count > 0) 
				{
					queryParameters = new object[_QueryConditions.Count];
				
					for (int i = 0; i < _QueryConditions.Count; i++) 
					{
						QueryCondition condition = (QueryCondition)_QueryConditions[i];
						if (i != 0) 
						{
							sql = sql + condition.concatOperation;
						}
						sql = sql + condition.ToSQL();
						queryParameters[i] = condition.value;
					}
				}
				IBusinessObjectBLL bll = _Service.DMSService.BOFService.BLLayers[_TableMaster.TableName];
				objectList = bll.GetObjectList(_TableMaster, true, sql, queryParameters);
			}
			_BusinessObjectList = objectList;
		}

		private void queryEditor_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (sqlModifiedFlag) 
			{
				sqlModified = true;
			}
		}

		/// <summary>
		/// Enter adds the current value as a condition and clears the box for the next value.
		/// </summary>
		private void valueTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter) 
			{
				AddCondition();
				valueTextBox.Text = "";
			}
		}

		/// <summary>
		/// After hand edits the criteria tab is locked: choosing it switches straight back to the
		/// SQL tab until the query is cleared.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (sqlModified) 
			{
				if (this.tabControl1.SelectedTab == this.criteriaTabPage) 
				{
					tabControl1.SelectedTab = sqlTabPage;
				}
			}
		}
		#endregion
	}
}
