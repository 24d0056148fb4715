/*
 * Builds a query tag in a modal dialog. The tag is a parent business object from BOF__QUERY_TAGS,
 * and each of its children, a BOF__QUERY_TAGS_PROPS row, is one condition. The constructor loads
 * the target table's fields into the field combo, then assigns the tag, which binds its children
 * to the list box and fills the SQL editor. Adding a condition creates a child row, copies field
 * metadata into it and appends its SQL fragment to the editor. The sqlModified and sqlModifiedFlag
 * pair tells hand edits apart from text set in code. Execute wraps ShowDialog in an edit scope on
 * the tag, and OKBtn_Click decides what reaches ORDER_BY.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Talvoria.Scintilla;

namespace CalnoDor.BOF.GUI {
	public partial class QueryTagBuilderForm : Form, ISelectListItemDialog {
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		/// <summary>
		/// Set by GetTableFields; the QueryTag setter reads its DisplayName when it creates a new
		/// tag, so the table must be loaded before a tag is assigned.
		/// </summary>
		private TableMaster _TableMaster;
		private System.Windows.Forms.ComboBox fieldCombo;
		private System.Windows.Forms.ComboBox operationCombo;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.TextBox valueTextBox;
		private System.Windows.Forms.DateTimePicker dateValuePicker;
		private System.Windows.Forms.Label fieldLabel;
		private System.Windows.Forms.Label conditionLabel;
		private System.Windows.Forms.Label valueLabel;
		private ScintillaEditor queryEditor;
		private SelectListItemControl selectListControl;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage criteriaTabPage;
		private System.Windows.Forms.TabPage sqlTabPage;
		/// <summary>
		/// Numeric suffix for child FIELD_NAME values; AddCondition advances it until the generated
		/// name is unused.
		/// </summary>
		private int _UniqueCounter = 0;
		/// <summary>
		/// Becomes true once the user edits the SQL editor; it makes OK copy the editor text into
		/// ORDER_BY and keeps the SQL tab selected.
		/// </summary>
		private bool sqlModified = false;
		/// <summary>
		/// Cleared while QueryEditorText writes text from code, so the editor's TextChanged event
		/// does not count that write as a user edit.
		/// </summary>
		private bool sqlModifiedFlag = true;
		private System.Windows.Forms.CheckBox PromptCheckBox;
		private System.Windows.Forms.CheckBox MultiselectCheckBox;
		private IBOFService _Service;
		private BusinessObject _QueryTag;
		private System.Windows.Forms.CheckBox MandatoryCheckBox;
		private System.Windows.Forms.Button AdvancedEditButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button RemoveConditionButton;
		private System.Windows.Forms.ListBox queryConditionsListBox;
		private System.Windows.Forms.Button SetLabelButton;
		private TableMasterType _TableMasterType;
		private System.Windows.Forms.Button clearButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The order of steps matters: Service must be set before GetTableFields, which reads
		/// _Service, and GetTableFields must run before QueryTag, whose setter may read
		/// TableMaster.
		/// </summary>
		public QueryTagBuilderForm( IBOFService service, string tableName, TableMasterType tmType, BusinessObject queryTag ) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Created in code and kept hidden; fieldCombo_SelectedIndexChanged shows it in place
			// of the text box for linked or list-backed fields.
			selectListControl = new SelectListItemControl();
			selectListControl.Visible = false;
			selectListControl.Location = new System.Drawing.Point( 240, 32 );
			selectListControl.Size = new Size( 200, 20 );
			selectListControl.TabIndex = 14;
			this.Controls.Add( selectListControl );

			Service = service;

			GetTableFields( tableName, tmType );
			this.QueryTag = queryTag;

			_TableMasterType = tmType;
			queryEditor.Lexer = SciLexer.Sql;

			// Stored query tags allow no multiselect, no operator and no hand-written SQL, so
			// those controls are disabled or removed.
			if( tmType == TableMasterType.StoredQueryTag ) { // if (this is special table) remove inappropriate controls
				MultiselectCheckBox.Enabled = false;
				operationCombo.Text = string.Empty;
				operationCombo.Enabled = false;
				tabControl1.TabPages.Remove( sqlTabPage );
			}
		}

		/// <summary>
		/// Runs from the Service setter, so captions refresh whenever a service is assigned.
		/// </summary>
		public void Localize() {
			fieldLabel.Text = Service.NLSManager["QueryBuilderForm.fieldLabel.Text"];
			conditionLabel.Text = Service.NLSManager["QueryBuilderForm.conditionLabel.Text"];
			valueLabel.Text = Service.NLSManager["QueryBuilderForm.valueLabel.Text"];
			this.addButton.Text = Service.NLSManager["QueryBuilderForm.addButton.Text"];
			this.clearButton.Text = Service.NLSManager["QueryBuilderForm.clearButton.Text"];
			this.criteriaTabPage.Text = Service.NLSManager["QueryBuilderForm.criteriaTabPage.Text"];
			this.sqlTabPage.Text = Service.NLSManager["QueryBuilderForm.sqlTabPage.Text"];
			this.AdvancedEditButton.Text = Service.NLSManager["QueryTagBuilderForm.AdvancedEditButton.Text"];
			this.MultiselectCheckBox.Text = Service.NLSManager["QueryTagBuilderForm.MultiselectCheckBox.Text"];
			this.PromptCheckBox.Text = Service.NLSManager["QueryTagBuilderForm.PromptCheckBox.Text"];
			this.MandatoryCheckBox.Text = Service.NLSManager["QueryTagBuilderForm.MandatoryCheckBox.Text"];
			this.RemoveConditionButton.Text = Service.NLSManager["QueryTagBuilderForm.RemoveConditionButton.Text"];
			this.SetLabelButton.Text = Service.NLSManager["QueryTagBuilderForm.SetLabelButton.Text"];
			this.Text = Service.NLSManager["QueryTagBuilderForm.Text"];
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Properties
		public IBOFService Service {
			get {
				return _Service;
			}
			set {
				_Service = value;
				Localize();
			}
		}

		public FieldMaster SelectedField {
			get {
				return (FieldMaster)fieldCombo.SelectedItem;
			}
		}

		public TableMaster TableMaster {
			get {
				return _TableMaster;
			}
		}

		/// <summary>
		/// For anything but a Regular table the editor is bypassed: reads return an empty string
		/// and writes are ignored.
		/// </summary>
		public string QueryEditorText {
			get {
				if( _TableMasterType == TableMasterType.Regular ) {
					return queryEditor.Text;
				}
				else {
					return string.Empty;
				}
			}
			set {
				if( _TableMasterType == TableMasterType.Regular ) {
					sqlModifiedFlag = false;
					queryEditor.Text = value;
					sqlModifiedFlag = true;
				}
			}
		}

		public BusinessObject QueryTag {
			get {
				return _QueryTag;
			}
			// A null value creates a new tag with a unique table name of "qt_" plus 32 hex digits.
			// For a table whose display name is "Orders", the display name becomes "Orders
			// filter". An existing tag with no children has them loaded, and the counter starts
			// past their count.
			set {
				_QueryTag = value;
				TableMaster tableMaster = _Service.Tables["BOF__QUERY_TAGS"];

				if( value == null ) {
					_QueryTag = _Service.BusinessObjectFactories["BOF__QUERY_TAGS"].CreateBusinessObject( tableMaster );
					_QueryTag["TABLE_NAME"].Value = "qt_" + Guid.NewGuid().ToString( "N" );
					_QueryTag.Children = new BusinessObjectList( _Service.Tables["BOF__QUERY_TAGS_PROPS"] );
					_QueryTag["DISPLAY_NAME"].Value = this.TableMaster.DisplayName + " filter";
				}	
				else {
					if( _QueryTag.Children == null || _QueryTag.Children.Count == 0 ) {
						IBusinessObjectBLL bll = _Service.BLLayers["BOF__QUERY_TAGS"];
						bll.LoadChildren( _QueryTag );

						_UniqueCounter = _QueryTag.Children.Count + 1;
					}
				}

				// Setting DataSource to null first forces the list box to rebind even when GetList
				// returns the same list object.
				queryConditionsListBox.DataSource = null;
				queryConditionsListBox.DataSource = _QueryTag.Children.GetList();

				// ORDER_BY holds the saved SQL text; when it is empty, the editor shows SQL
				// generated from the conditions instead.
				if( ( _QueryTag["ORDER_BY"].Value != null ) && ( _QueryTag["ORDER_BY"].Value.ToString() != string.Empty ) ) {
					QueryEditorText = _QueryTag["ORDER_BY"].Value.ToString();
				}
				else {
					QueryEditorText = GenerateQueryTagWhereCondition();
				}
			}
		}
		#endregion

		#region ExecuteDialogs
		/// <summary>
		/// BeginEdit runs before the dialog opens, so OK commits every change made while it was
		/// shown and any other result rolls them back. An exception also rolls back before it is
		/// rethrown.
		/// </summary>
		public bool Execute() {
			try {
				_QueryTag.BeginEdit();
				bool ret = this.ShowDialog() == DialogResult.OK;
				if( ret ) {
					_QueryTag.EndEdit();
				}
				else {
					_QueryTag.CancelEdit();
				}
				return ret;
			}
			catch( Exception ex ) {
				_QueryTag.CancelEdit();
				throw ex;
			}
		}
		#endregion
        
		#region BusinessServicesMethods
		/// <summary>
		/// Clears the current query first. An unsupported type throws, and the catch shows the
		/// error, leaving _TableMaster unchanged.
		/// </summary>
		private void GetTableFields( string tableName, TableMasterType tmType ) {
			try {
				ClearQuery();

				if( tmType == TableMasterType.Regular ) {
					_TableMaster = _Service.Tables[tableName];
				}
				else if( tmType == TableMasterType.StoredQueryTag ) {
					_TableMaster = Service.GetStoredQueryTableMaster( tableName );
				}
				else {
					throw new NotSupportedException( "This object type is not supported" );
				}

				ArrayList fields = _TableMaster.GetFieldList();
				int i = 0;
				// The index advances only when nothing is removed, so adjacent autoincrement
				// fields are both dropped. For [A(auto), B(auto), C], A is removed at i=0, B then
				// moves to i=0 and is removed, and C is kept.
				while( i < fields.Count ) { // remove autoincrement fields
					if( ( fields[i] as FieldMaster ).FieldType == FieldType.Autoincrement ) {
						fields.RemoveAt( i );
					}
					else {
						i++;
					}
				}

				fieldCombo.DataSource = fields;
			}
			catch( Exception ex ) {
				ExceptionForm.ShowException( ex, _Service.NLSManager["nls_Error"] );
			}
		}
		#endregion

		#region GUI_Methods
		private void fieldCombo_SelectedIndexChanged( object sender, System.EventArgs e ) {
			// && binds tighter than ||, so a LinkTable alone picks the select-list control;
			// otherwise the script must contain " GETSTANDARDVALUES", compared in upper case.
			if( SelectedField.LinkTable != null || SelectedField.Script != null && 
				SelectedField.Script.Trim() != "" &&
				SelectedField.Script.Trim().ToUpper().IndexOf( " GETSTANDARDVALUES" ) >= 0 )
			{
				valueTextBox.Visible = false;
				dateValuePicker.Visible = false;

				// A blank row of the target table gives the select-list control a field object to
				// hold the chosen value.
				BusinessObject bo = this.Service.BusinessObjectFactories[this._TableMaster.TableName].CreateBusinessObject( this._TableMaster );
				selectListControl.FieldMaster = this.SelectedField;
				selectListControl.Field = bo[SelectedField.FieldName];
				selectListControl.Visible = true;
			}
			else if( SelectedField.DataType == FieldDataType.DateTime ) {
				valueTextBox.Visible = false;
				dateValuePicker.Visible = true;
				selectListControl.Visible = false;
			}
			else {
				valueTextBox.Visible = true;
				dateValuePicker.Visible = false;
				selectListControl.Visible = false;
			}
		}

		/// <summary>
		/// With no conditions, a hand-edited SQL is still saved, and a tag left with an empty
		/// ORDER_BY is marked Deleted. With conditions, the children get their foreign keys and
		/// ORDER_NUMBER values 0 to n-1 in list order.
		/// </summary>
		private void OKBtn_Click( object sender, EventArgs e ) {
			try {
				if( this._QueryTag.Children == null || this._QueryTag.Children.Count == 0 ) {
					if( sqlModified ) {
						this._QueryTag["ORDER_BY"].Value = this.QueryEditorText;
					}
					if( this._QueryTag["ORDER_BY"].Value == null || this._QueryTag["ORDER_BY"].Value.ToString() == string.Empty ) {
						this._QueryTag.State = BusinessObjectState.Deleted; // delete if this is an empty tag
					}
				}
				else {
					QueryTag.UpdateChildrenFK();
					for( int i = 0; i < this._QueryTag.Children.Count; i++ ) {
						this._QueryTag.Children[i]["ORDER_NUMBER"].Value = i;
					}

					if( sqlModified ) {
						this._QueryTag["ORDER_BY"].Value = this.QueryEditorText;
					}
				}
			}
			catch( Exception ex ) {
				ExceptionForm.ShowException( ex, _Service.NLSManager["nls_Error"] );
			}
		}

		private void queryEditor_TextChanged( object sender, System.EventArgs e ) {
			if( sqlModifiedFlag ) {
				sqlModified = true;
			}
		}

		private void queryEditor_KeyPress( object sender, System.Windows.Forms.KeyPressEventArgs e ) {
			if( sqlModifiedFlag ) {
				sqlModified = true;
			}
		}

		/// <summary>
		/// Enter adds the condition and empties the box, ready for the next value.
		/// </summary>
		private void valueTextBox_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e ) {
			if( e.KeyCode == Keys.Enter ) {
				AddCondition();
				this.valueTextBox.Text = "";
			}
		}

		/// <summary>
		/// Once the SQL has been edited by hand, switching back to the criteria tab is undone.
		/// </summary>
		private void tabControl1_SelectedIndexChanged( object sender, System.EventArgs e ) {
			if( sqlModified && tabControl1.SelectedTab == criteriaTabPage ) {
				tabControl1.SelectedTab = sqlTabPage;
			}
		}

		#region InternalMethods
		/// <summary>
		/// Removes the selected item from the list box's bound list and rebinds; the SQL editor
		/// text is not regenerated.
		/// </summary>
		private void DeleteCurrentCondition() {
			try {
				if( queryConditionsListBox.SelectedIndex > -1 ) {
					( queryConditionsListBox.DataSource as IList ).RemoveAt( queryConditionsListBox.SelectedIndex );

					queryConditionsListBox.DataSource = null;
					queryConditionsListBox.DataSource = _QueryTag.Children.GetList();
				}
			}
			catch( Exception ex ) {
				ExceptionForm.ShowException( ex, _Service.NLSManager["nls_Error"] );
			}
		}

		/// <summary>
		/// Joins every child fragment with " AND ", then cuts the last four characters, which
		/// leaves a trailing space. "A = ?" and "B = ?" give "A = ? AND B = ? ". No children give
		/// "". Empty fragments are still joined.
		/// </summary>
		public string GenerateQueryTagWhereCondition() {
			string sqlCondition = "";
			foreach( BusinessObject bo in _QueryTag.Children ) {
				sqlCondition = sqlCondition + this.GenerateConditionSQL( bo ) + " AND ";
			}

			if( sqlCondition.Length > 4 ) {
				sqlCondition = sqlCondition.Substring( 0, sqlCondition.Length - 4 ); // remove last 'AND '
			}

			return sqlCondition;
		}

		/// <summary>
		/// Multiselect or any operator containing "IN" builds a parenthesised list; other operators
		/// build a single comparison. Prompted conditions use ? placeholders, while NoDataEdit
		/// conditions embed DEFAULT_VALUE. A missing field or operator yields an empty string.
		/// </summary>
		public string GenerateConditionSQL( BusinessObject field ) {
			string ret;
			if( ( (bool)field["MULTISELECT"].Value ) || ( Convert.ToString( field["QUERY_OPERATION"].Value ).ToUpper().IndexOf( "IN" ) > -1 ) ) {
				string condition;
				int paramCount;

				// The placeholder count follows the select-list control's current selection when
				// it is visible, otherwise one. Three selected values give "FIELD in (?,?,?)".
				if( (bool)field["MULTISELECT"].Value ) {
					if( ( this.selectListControl != null ) && this.selectListControl.Visible ) {
						object[] val = (object[])selectListControl.Field.Value;
						if( val != null )
							paramCount = val.Length;
						else
							paramCount = 1;
					}
					else {
						paramCount = 1;
					}

					condition = field["QUERY_FIELD"].Value.ToString() + " in (";
					for( int i = 0; i < paramCount; i++ ) {
						condition += "?,";
					}
					// Drops the trailing comma left by the placeholder loop before closing the
					// list.
					condition = condition.Substring( 0, condition.Length - 1 ) + ")";
				}
				else if( (int)field["EDIT_STYLE"].Value == (int)FieldEditStyle.NoDataEdit ) {
					string[] parts = { field["QUERY_FIELD"].Value.ToString(), " ", field["QUERY_OPERATION"].Value.ToString(),
										" (", field["DEFAULT_VALUE"].Value.ToString(), ")" };

					condition = System.String.Concat( parts );
				}
				else {
					condition = field["QUERY_FIELD"].Value.ToString() + " " + field["QUERY_OPERATION"].Value.ToString() + " (?)";
				}

				ret = condition;
			}
			else if( ( field["QUERY_FIELD"].Value != null ) && ( field["QUERY_OPERATION"].Value != null ) &&
					 ( (string)field["QUERY_FIELD"].Value != string.Empty ) && ( (string)field["QUERY_OPERATION"].Value != string.Empty ) )
			{
				if( ( int )field["EDIT_STYLE"].Value != ( int )FieldEditStyle.NoDataEdit ) {
					ret = field["QUERY_FIELD"].Value.ToString() + " " + field["QUERY_OPERATION"].Value.ToString() + " ?";
				}
				else {
					// NoDataEdit embeds the stored value in quotes, for example NAME = 'Smith';
					// prompted conditions use a bare ? instead.
					string[] parts = { field["QUERY_FIELD"].Value.ToString(), " ", field["QUERY_OPERATION"].Value.ToString(),
										" '", field["DEFAULT_VALUE"].Value.ToString(), "'" };

					ret = System.String.Concat( parts );
				}
			}
			else {
				ret = string.Empty;
			}

			return ret;
		}

		/// <summary>
		/// Also resets sqlModified, so the criteria tab is usable again after clearing.
		/// </summary>
		public void ClearQuery() {
			if( _QueryTag != null ) {
				this._QueryTag.Children.Clear();
			}

			QueryEditorText = string.Empty;
			sqlModified = false;

			queryConditionsListBox.DataSource = null;
			if( _QueryTag != null ) {
				queryConditionsListBox.DataSource = _QueryTag.Children.GetList();
			}
		}
		#endregion

		private void addButton_Click( object sender, System.EventArgs e ) {
			AddCondition();
		}

		/// <summary>
		/// Does nothing when no field is selected.
		/// </summary>
		public void AddCondition() {
			if( SelectedField == null ) {
				return;
			}

			BusinessObject newField = _Service.BusinessObjectFactories["BOF__QUERY_TAGS_PROPS"].CreateBusinessObject( _Service.Tables["BOF__QUERY_TAGS_PROPS"] );

			AddCondition( newField );
		}

		public void AddCondition( BusinessObject field ) {
			// validate duplicate names
			do {
				field["FIELD_NAME"].Value = SelectedField.FieldName + _UniqueCounter.ToString();
				_UniqueCounter++;

			} while( this._QueryTag.Children.Find( "FIELD_NAME", ( ( field["FIELD_NAME"].Value ).ToString() ), false ) > -1 );

			field["DISPLAY_NAME"].Value = _TableMaster.Fields[SelectedField.FieldName].DisplayName;
			field["QUERY_FIELD"].Value = SelectedField.FieldName;
			field["QUERY_OPERATION"].Value = operationCombo.Text;
			if( this.dateValuePicker.Visible ) {
				// In a .NET custom format string, '/' is replaced by the current culture's date
				// separator.
				field["DEFAULT_VALUE"].Value = this.dateValuePicker.Value.ToString( "yyyy/MM/dd HH:mm:ss" );
			}
			else if( this.selectListControl.Visible ) {
				// A multi-value selection is stored comma-joined; a null single selection leaves
				// DEFAULT_VALUE unset.
				if( this.selectListControl.Field.Value is object[] ) {
					field["DEFAULT_VALUE"].Value = JoinValues( (object[])this.selectListControl.Field.Value );
				}
				else if( this.selectListControl.Field.Value != null ) {
					field["DEFAULT_VALUE"].Value = ( this.selectListControl.Field.Value ).ToString();
				}
			}
			else {
				field["DEFAULT_VALUE"].Value = this.valueTextBox.Text;
			}

			// Prompt checked means the value is asked for at run time (placeholder); unchecked
			// embeds the stored value in the SQL.
			field["EDIT_STYLE"].Value = PromptCheckBox.Checked ? FieldEditStyle.AllEdit : FieldEditStyle.NoDataEdit;
			field["MULTISELECT"].Value = MultiselectCheckBox.Checked;

			// copy properties from Table_Master
			if( _TableMasterType == TableMasterType.Regular ) {
				IBusinessObjectBLL bll = _Service.BLLayers["BOF__TABLE_MASTER"];
				BusinessObject tableMasterBo = bll.Load( _Service.Tables["BOF__TABLE_MASTER"], _TableMaster.TableName );
				bll.LoadChildren( tableMasterBo );

				BusinessObject foundFieldBo = tableMasterBo.Children[tableMasterBo.Children.Find( "FIELD_NAME", SelectedField.FieldName )];

				field["DATATYPE"].Value = foundFieldBo["DATATYPE"].Value;
				field["LENGTH"].Value = foundFieldBo["LENGTH"].Value;
				field["DECIMAL_PRECISION"].Value = foundFieldBo["DECIMAL_PRECISION"].Value;
				field["EDITOR_TYPE"].Value = foundFieldBo["EDITOR_TYPE"].Value;
				field["MANDATORY"].Value = MandatoryCheckBox.Checked;
				field["LINK_TABLE"].Value = foundFieldBo["LINK_TABLE"].Value;
				field["LIST_NAME"].Value = foundFieldBo["LIST_NAME"].Value;
			}
			else {
				field["DATATYPE"].Value = FieldMaster.GetFieldDataTypeString( SelectedField.DataType );
				field["LENGTH"].Value = SelectedField.Length;
				field["DECIMAL_PRECISION"].Value = SelectedField.Precision;
				field["EDITOR_TYPE"].Value = (int)SelectedField.FieldEditControlType;
				field["MANDATORY"].Value = SelectedField.Mandatory;
				field["LINK_TABLE"].Value = SelectedField.LinkTable;
				field["LIST_NAME"].Value = SelectedField.ListName;
				field["QUERY_OPERATION"].Value = string.Empty;
			}

			_QueryTag.Children.Add( field );

			queryConditionsListBox.DataSource = null;
			queryConditionsListBox.DataSource = _QueryTag.Children.GetList();

			// " AND " is added only when the list holds at least two items, that is, when the new
			// condition is not the first. Writing through the property keeps sqlModified
			// unchanged.
			this.QueryEditorText = this.QueryEditorText + ( ( ( queryConditionsListBox.DataSource as IList ).Count < 2 ) ? "" : " AND " ) + GenerateConditionSQL( field );
		}

		/// <summary>
		/// Convert.ToString turns null items into empty strings; {1, "a"} gives "1,a".
		/// </summary>
		private static string JoinValues( object[] values ) {
			string[] parts = new string[values.Length];
			for( int i = 0; i < values.Length; i++ ) {
				parts[i] = Convert.ToString( values[i] );
			}
			return string.Join( ",", parts );
		}

		private void clearButton_Click( object sender, System.EventArgs e ) {
			ClearQuery();
		}

		/// <summary>
		/// A multiselect condition builds its own "in (...)" operator, so the operator combo is
		/// disabled while it is checked.
		/// </summary>
		private void MultiselectCheckBox_CheckedChanged( object sender, System.EventArgs e ) {
			operationCombo.Enabled = !MultiselectCheckBox.Checked;
		}

		private void queryConditionsListBox_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e ) {
			if( e.KeyCode == Keys.Delete ) {
				DeleteCurrentCondition();
			}
		}

		/// <summary>
		/// Child edits are scoped to the configure dialog. On OK, the list box is rebound and the
		/// editor is regenerated, replacing its text. A cancel rolls back only the children, while
		/// an exception cancels the whole tag edit.
		/// </summary>
		private void AdvancedEditButton_Click( object sender, System.EventArgs e ) {
			try {
				this._QueryTag.BeginChildrenEdit();
				TableMasterConfigureDialog dlg = new TableMasterConfigureDialog();
				dlg.Service = this.Service;
				if( dlg.Execute( _QueryTag ) ) {
					this._QueryTag.EndChildrenEdit();
					queryConditionsListBox.DataSource = null;
					queryConditionsListBox.DataSource = _QueryTag.Children.GetList();

					QueryEditorText = GenerateQueryTagWhereCondition();
				}
				else {
					this._QueryTag.CancelChildrenEdit();
				}
			}
			catch( Exception ex ) {
				this._QueryTag.CancelEdit();
				ExceptionForm.ShowException( ex, _Service.NLSManager["nls_Error"] );
			}
		}

		private void RemoveConditionButton_Click( object sender, System.EventArgs e ) {
			DeleteCurrentCondition();
		}

		/// <summary>
		/// Only DISPLAY_NAME of the selected condition changes; the SQL text is not touched.
		/// </summary>
		private void SetLabelButton_Click( object sender, System.EventArgs e ) {
			try {
				if( queryConditionsListBox.SelectedIndex < 0 ) return;
				BusinessObject bo = ( queryConditionsListBox.DataSource as IList )[queryConditionsListBox.SelectedIndex] as BusinessObject;
				string initValue = ( string )bo["DISPLAY_NAME"].Value;
				string enteredValue;
				if( InputBox.Show( _Service.NLSManager["nls_FieldLabelCaption"], _Service.NLSManager["nls_EnterValue"], initValue, out enteredValue ) ) {
					bo["DISPLAY_NAME"].Value = enteredValue;
				}
			}
			catch( Exception ex ) {
				ExceptionForm.ShowException( ex, _Service.NLSManager["nls_Error"] );
			}
		}

		# region ISelectListItemDialog Members

		/// <summary>
		/// On OK, the calling field receives the tag's TABLE_NAME as its value, links the tag as
		/// its LinkObject and is marked Unmodified, inside an edit begun on its owner.
		/// </summary>
		bool ISelectListItemDialog.Execute( BusinessObjectField Field, string DialogCaption ) {
			if( this.Execute() ) {
				Field.Owner.BeginEdit();
				Field.Value = this.QueryTag[ "TABLE_NAME" ].Value;
				Field.LinkObject = this.QueryTag;
				Field.State = BusinessObjectFieldState.Unmodified;
				return true;
			}
			return false;
		}

		# endregion
		#endregion
	}
}
