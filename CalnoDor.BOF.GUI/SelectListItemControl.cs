/*
 * A WinForms control that shows a business-object field as text beside a "…" button and lets the
 * user pick the field's value from a list. Setting Field decides whether the text may be typed
 * directly and fills the box through UpdateValue, which loads and caches the linked object to show
 * its display field. The button, or a printable key in a non-editable box, opens a selection
 * dialog: a SelectListItem handler may supply one, otherwise a SelectListItemForm is used. After a
 * choice ValidateControl reports any error to the inspector, and ReadOnly lives in the button's
 * Enabled state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using System.ComponentModel;
using System.Data.SqlClient;

namespace CalnoDor.BOF.GUI
{
	public class SelectListItemControl : UserControl, IBOInspectorControl
	{
		internal Button SelectButton;
		internal TextBox FieldTextBox;
			#region Private members
			private BusinessObjectInspector _BOInspector;
			#endregion
		/// <summary>
		/// Handlers return the dialog to show; no handler, or a null return, falls back to the
		/// built-in SelectListItemForm.
		/// </summary>
		internal event SelectListItemEventHandler SelectListItem;
		private System.ComponentModel.Container components = null;
		
	
		public SelectListItemControl()
		{
			InitializeComponent();
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SelectButton = new System.Windows.Forms.Button();
			this.FieldTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// SelectButton
			// 
			this.SelectButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.SelectButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SelectButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.SelectButton.Location = new System.Drawing.Point(211, 0);
			this.SelectButton.Name = "SelectButton";
			this.SelectButton.Size = new System.Drawing.Size(20, 20);
			this.SelectButton.TabIndex = 1;
			this.SelectButton.Text = "…";
			this.SelectButton.Click += new System.EventHandler(this.SelectButton_Click);
			// 
			// FieldTextBox
			// 
			this.FieldTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.FieldTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.FieldTextBox.Location = new System.Drawing.Point(0, 0);
			this.FieldTextBox.Name = "FieldTextBox";
			this.FieldTextBox.ReadOnly = true;
			this.FieldTextBox.Size = new System.Drawing.Size(211, 20);
			this.FieldTextBox.TabIndex = 0;
			this.FieldTextBox.Text = "";
			this.FieldTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FieldTextBox_KeyDown);
			this.FieldTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FieldTextBox_KeyPress);
			this.FieldTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.FieldTextBox_Validating);
			// 
			// SelectListItemControl
			// 
			this.Controls.Add(this.FieldTextBox);
			this.Controls.Add(this.SelectButton);
			this.Name = "SelectListItemControl";
			this.Size = new System.Drawing.Size(232, 21);
			this.Validating += new System.ComponentModel.CancelEventHandler(this.SelectListItemControl_Validating);
			this.ResumeLayout(false);
		}
		#endregion
		private BusinessObjectField _Field = null;

        public BusinessObjectField Field
		{
			get { return _Field; }
			set 
			{ 
				_Field = value;
				// Typing is allowed only for an editable list value of string type with no link
				// table, so an editable string field that links to a table still gets false.
				_EditableListValue = ( _Field.FieldMaster.EditableListValue &&
					( _Field.FieldMaster.GetValueType() == typeof( string ) ) && 
					( _Field.FieldMaster.LinkTable == null ) );
				// Reads ReadOnly, so setting ReadOnly before Field keeps the box consistent with
				// the button.
				FieldTextBox.ReadOnly = ( ReadOnly || ( !_EditableListValue ) );
				UpdateValue();
			}
		}
		private FieldMaster _FieldMaster = null;

		public FieldMaster FieldMaster
		{
			get { return _FieldMaster; }
			set { _FieldMaster = value; }
		}

		/// <summary>
		/// Uses the inspector's service when attached, else the default service of TableMaster.
		/// </summary>
		public IBOFService Service
		{
			get 
			{ 
				if ( BusinessObjectInspector != null )
				{
					return BusinessObjectInspector.Service;
				}
				else
				{
					return TableMaster.DefaultService;
				}
			}
		}
		/// <summary>
		/// Display text is empty with no field or a null value; a single-select link field shows
		/// the display field of its linked object, any other field shows the raw value when
		/// editable or the field's own text otherwise.
		/// </summary>
		public void UpdateValue()
		{
		
			string DisplayValue = "";
			if ( _Field != null )
			{
				if ( _Field.Value != null )
				{
					if ( ( _Field.FieldMaster.LinkTable != null ) && ( ! _Field.FieldMaster.MultiSelect ) )
					{
						// The linked object is loaded once, using the field value as its key, and
						// cached in LinkObject for later calls.
						if ( _Field.LinkObject == null )
						{
							//Now load the link object
							IBusinessObjectBLL LinkObjectBLL = Service.BLLayers[ _Field.FieldMaster.LinkTable.TableName ];
                            BusinessObject LinkObject = LinkObjectBLL.Load( _Field.FieldMaster.LinkTable, new object[]{ _Field.Value } );
							_Field.LinkObject = LinkObject;
						}

						// The load may find nothing, which leaves the box empty.
						if ( _Field.LinkObject == null )
						{
							DisplayValue = String.Empty;
						}
						else if ( _Field.LinkObject[ _Field.LinkObject.TableMaster.DisplayField ].Value == null )
						{
							DisplayValue = "";
						}
						else
						{
							DisplayValue = _Field.LinkObject[ _Field.LinkObject.TableMaster.DisplayField ].Value.ToString();
						}
					}
					else
					{
						if ( _EditableListValue )
						{
							DisplayValue = Convert.ToString( _Field.Value );
						}
						else
						{
							DisplayValue = _Field.ToString();
						}
					}
				}
			}
			
			UpdateValue( DisplayValue );
		}

		public void UpdateValue( string DisplayValue )
		{
			// ReadOnly is lifted only around the assignment and then restored, so refreshing the
			// text never changes editability.
			bool bReadOnly = FieldTextBox.ReadOnly;
			FieldTextBox.ReadOnly = false;
			FieldTextBox.Text = DisplayValue;
			FieldTextBox.ReadOnly = bReadOnly ;
		}
		void ExecuteListItemDialog( string InitialText )
		{
			// Does nothing when read-only or when no field is set.
			if ( ReadOnly ) 
			{
				return;
			}

			if ( Field != null )
			{
				// True means the built-in form handles the selection.
				bool ProcessedWithDialog = ( SelectListItem == null );
				ISelectListItemDialog DialogToShow = null;
				if ( ! ProcessedWithDialog )
				{
					DialogToShow = SelectListItem( this, Field );
					ProcessedWithDialog = ( DialogToShow == null );
				}

				if ( ProcessedWithDialog )
				{
					string DialogCaption;
					object StandardItem = null;
					
					SelectListItemForm frmSelectListItem = new SelectListItemForm();

                    StandardItem = Field.GetStandardValues();

					// Standard values take priority; the link table is the list source only when
					// the field has none.
					if (  (Field.FieldMaster.LinkTable != null) && (StandardItem == null) )
					{
						StandardItem = Field.FieldMaster.LinkTable;
						DialogCaption = Service.NLSManager["SelectListItemForm.Text"];
					}
					else
						DialogCaption = Service.NLSManager["SelectListItemForm.Text"];
					frmSelectListItem.MultiSelect = Field.FieldMaster.MultiSelect;
					// True when the user confirms a choice; InitialText carries a typed character
					// into the form.
					if ( frmSelectListItem.Execute( StandardItem, Field.Value, DialogCaption, InitialText ) )
					{
                        Field.Owner.BeginEdit();
						// A chosen object sets the field to its first key value and becomes the
						// cached link; if that throws, the link is cleared but the script still
						// runs.
						if ( frmSelectListItem.Value is BusinessObject ) // Link to the business objet
						{
							try
							{
								if (((BusinessObject)frmSelectListItem.Value).KeyFieldValues != null)
									Field.Value = ((BusinessObject)frmSelectListItem.Value).KeyFieldValues[0];
								Field.LinkObject = frmSelectListItem.Value as BusinessObject;
								UpdateValue();
							}
							catch
							{
								Field.LinkObject = null;
							}
							Field.RunEventScript( "OnSetStandardValue", false, new Object[]{frmSelectListItem.Value as BusinessObject});
						}
						else
						{
							// Both branches clear the link and store the value; they differ only
							// in the script argument, the whole value for multi-select and the
							// selected row otherwise.
							if ( frmSelectListItem.MultiSelect ) // MultiSelect
							{
								Field.LinkObject = null;
								Field.Value = frmSelectListItem.Value;
								Field.RunEventScript( "OnSetStandardValue", false, new Object[]{frmSelectListItem.Value});
							}
							else		// Select from standard list
							{
								Field.LinkObject = null;
								Field.Value = frmSelectListItem.Value;
								Field.RunEventScript( "OnSetStandardValue", false, new Object[]{frmSelectListItem.SelectedRow});
							}
						}
						ValidateControl();
					}
				}
				else if ( DialogToShow.Execute( Field, "" ) )
				{
					UpdateValue();
					ValidateControl();
				}

			}
		}

		#region IBOInspectorControl Members

		public BusinessObjectInspector BusinessObjectInspector
		{
			get { return _BOInspector; }
			set { _BOInspector = value; }
		}

		/// <summary>
		/// Without an inspector this always succeeds; a validation error or exception is shown
		/// through SetError and returns false, while an empty message clears it.
		/// </summary>
		public bool ValidateControl( )
		{
			if ( BusinessObjectInspector == null )
				return true;
			try
			{
				BusinessObjectInspector BOInsp = BusinessObjectInspector;
				if ( this.Field != null )
				{
					// Typed text is pushed into the field first so Validate sees it.
					if ( _EditableListValue )
					{
						BOInsp.SetFieldValue( _Field, FieldTextBox.Text );
					}

					Exception E = this.Field.Validate();
					if ( E != null )
					{
						BOInsp.SetError( this, E.Message );
						return false;
					}
					else
					{
						BOInsp.SetError( this, "" );
					}
				}
				else
				{
					BOInsp.SetError( this, "" );
				}
			}
			catch( Exception E )
			{
				BusinessObjectInspector.SetError( this, E.Message );
				return false;
			}
			return true;
		}

		public void EndEdit()
		{
		}
		#endregion

		private void SelectButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				ExecuteListItemDialog("");
			}
			catch( Exception Ex )
			{
				// Keeps dialog errors from escaping the click handler by showing them in a form.
				ExceptionForm.ShowException( Ex, Service.NLSManager["nls_Error"] );
			}
		}

		private void FieldTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if ( ReadOnly ) 
			{
				return;
			}

			if ( ! _EditableListValue )
			{
				// Backspace or Delete without modifiers clears both value and link; Handled stops
				// further processing.
				if ( ( e.KeyData == Keys.Back ) || ( e.KeyData == Keys.Delete ) )
				{
					Field.Owner.BeginEdit();
					Field.LinkObject = null;
					Field.Value = null;
					ValidateControl();
					e.Handled = true;
				}
			}
		}

		private void FieldTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( ReadOnly ) 
			{
				return ;
			}
			if ( ! _EditableListValue )
			{
				// Letters, digits, the listed punctuation and the two numeric character ranges
				// open the dialog with that character as its initial text.
				if ( ( ( e.KeyChar >= 'a' ) && ( e.KeyChar <= 'z' ) ) ||
					(  ( e.KeyChar >= 'A' ) && ( e.KeyChar <= 'Z' ) ) ||
					(  ( e.KeyChar >= (char)1072 ) && ( e.KeyChar <= (char)1103 ) ) ||
					(  ( e.KeyChar >= (char)1040 ) && ( e.KeyChar <= (char)1071 ) ) ||
					(  ( e.KeyChar >= '0' ) && ( e.KeyChar <= '9' ) ) ||
					( " _~!@#$%^&*()-+=\\|{}[]:;':\",./?><".IndexOf( e.KeyChar ) != -1 ) )
				{
					ExecuteListItemDialog( e.KeyChar.ToString() );
				}
			}
		}

		private void FieldTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Focus is never held back; errors are only displayed.
			e.Cancel = false;
			ValidateControl();
		}

		private void SelectListItemControl_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			FieldTextBox_Validating( sender, e );
		}

		// To handle the key down in the textbox
		private bool _EditableListValue = false;

		#region IBOInspectorControl Members

		public bool ReadOnly
		{
			get
			{
				// ReadOnly has no field of its own; only the button's Enabled state holds it.
				return ! SelectButton.Enabled;
			}
			set
			{
				SelectButton.Enabled = ! value;
			}
		}

		/// <summary>
		/// Only the text box colour changes.
		/// </summary>
		public Color ControlBackColor
		{
			get
			{
				return FieldTextBox.BackColor;
			}
			set
			{
				FieldTextBox.BackColor = value;
			}
		}


		#endregion
	}
}
