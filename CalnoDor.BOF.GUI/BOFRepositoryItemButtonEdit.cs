/*
 * Turns a button editor in a BOFGridView or BusinessObjectTreeList cell into a picker for the
 * focused BusinessObjectField's list values. The button or a printable key opens
 * SelectListItemForm, and Back/Delete clears the value. Each change records the field name, a
 * changed flag and any chosen BusinessObject in shared fields. The host's HiddenEditor event later
 * applies that object as the field's LinkObject and resets the state. String fields that take free
 * text skip the picker and mark the change with no link on validation.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using NineRays.Basics;

namespace CalnoDor.BOF.GUI
{
    public partial class BOFRepositoryItemButtonEdit : DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit
	{
	    /// <summary>
	    /// One delegate instance is kept so that Dispose removes exactly the handler the
	    /// constructor added.
	    /// </summary>
	    private System.EventHandler _HiddenEditorHandler;
        /// <summary>
        /// Field that the pending change belongs to; the HiddenEditor handler ignores events while
        /// the focused column has another name.
        /// </summary>
        private string _FieldName;
		private BOFGridView _View = null;
		private BusinessObjectTreeList _TreeList = null;
		/// <summary>
		/// Pending selection, set together with _ValueChanged when a value is picked or cleared,
		/// and consumed and reset by the HiddenEditor handler.
		/// </summary>
		private BusinessObject _LinkObject = null;
		private bool _ValueChanged = false;
		private bool _Disposed = false;
		private bool _EditableListValue = false;

		/// <summary>
		/// Each instance sets either _View or _TreeList, and every lookup branches on _View !=
		/// null. Initialize must run first because it creates _HiddenEditorHandler, and subscribing
		/// a null delegate would add nothing.
		/// </summary>
		public BOFRepositoryItemButtonEdit(BOFGridView view)
		{
			Initialize();
			_View = view;
			_View.HiddenEditor += _HiddenEditorHandler;
		}

		public BOFRepositoryItemButtonEdit(BusinessObjectTreeList treeList)
		{
			Initialize();
			_TreeList = treeList;
			_TreeList.HiddenEditor += _HiddenEditorHandler;
		}

		private void Initialize()
		{
			this.AllowNullInput = DefaultBoolean.True;

			this.ButtonClick += new ButtonPressedEventHandler(BOFRepositoryItemButtonEdit_ButtonClick);
			this.KeyPress += new KeyPressEventHandler(BOFRepositoryItemButtonEdit_KeyPress);
			this.KeyDown += new KeyEventHandler(BOFRepositoryItemButtonEdit_KeyDown);
			this.Validating += new CancelEventHandler(BOFRepositoryItemButtonEdit_Validating);
			_HiddenEditorHandler = new EventHandler(_View_HiddenEditor);
		}

		/// <summary>
		/// _Disposed makes the unsubscription happen once even if Dispose is called again, while
		/// the base call still runs each time.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
				if (disposing)
				{
					if (_View != null)
						_View.HiddenEditor -= _HiddenEditorHandler;
					else
						_TreeList.HiddenEditor -= _HiddenEditorHandler;
				}
			}
			_Disposed = true;
			base.Dispose (disposing);
		}
        
		/// <summary>
		/// Resolves the field from the grid row at the current binding position, or from the tree
		/// list's selected object, and does nothing when there is none. A script mentioning
		/// GetStandardValues in any letter case supplies the list; otherwise the field's LinkTable
		/// does. InitialText seeds the dialog when a key press started it.
		/// </summary>
		private void ExecuteListItemDialog(string InitialText, BaseEdit editor)
		{
			try 
			{
				BusinessObjectField field = null;
				if (_View != null)
				{
					int bindingPosition = _View.GridControl.BindingContext[_View.DataSource].Position;
					field = bindingPosition != -1 ? (_View.DataSource as BusinessObjectDisplayList)[bindingPosition][_View.FocusedColumn.FieldName] : null;
				}
				else
					field = _TreeList.SelectedObject == null || _TreeList.FocusedColumn == null ? null : _TreeList.SelectedObject[_TreeList.FocusedColumn.FieldName];

                if (field != null)
				{
					string text;

					object list = null;

					SelectListItemForm selectForm = new SelectListItemForm();

					if (field.FieldMaster.Script != null && field.FieldMaster.Script.ToUpper().IndexOf("GETSTANDARDVALUES") != -1)
						list = field.FieldMaster.RunEventScript("GetStandardValues", field);

					if (field.FieldMaster.LinkTable != null && list == null)
					{
						list = field.FieldMaster.LinkTable;
						text = TableMaster.DefaultService.NLSManager["SelectListItemForm.Text"];
					}
					else
						text = TableMaster.DefaultService.NLSManager["SelectListItemForm.Text"];

					if (selectForm.Execute(list, field.Value, text, InitialText))
					{
                        _FieldName = field.FieldName;
						_ValueChanged = true;
						// A picked BusinessObject becomes the pending link, and the cell gets its
						// first key value, e.g. keys {17, "A"} put 17 in the editor. Other results
						// are written as they are and clear the link.
						if (selectForm.Value is BusinessObject)
						{
							_LinkObject = selectForm.Value as BusinessObject;
							editor.EditValue = ((object[])_LinkObject.KeyFieldValues)[0];
							field.RunEventScript("OnSetStandardValue", false, selectForm.Value as BusinessObject);
						}
						else
						{
							_LinkObject = null;
							editor.EditValue = selectForm.Value;
							field.RunEventScript("OnSetStandardValue", false, selectForm.SelectedRow);
						}
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionForm.ShowException(exception, TableMaster.DefaultService.NLSManager["nls_Error"]);
			}
		}

		private void BOFRepositoryItemButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			ExecuteListItemDialog(string.Empty, sender as BaseEdit);
		}

		private BusinessObjectField GetField()
		{
			BusinessObjectField field = null;
			if (_View != null)
			{
				int bindingPosition = _View.GridControl.BindingContext[_View.DataSource].Position;
				field = bindingPosition != -1 ? (_View.DataSource as BusinessObjectDisplayList)[bindingPosition][_View.FocusedColumn.FieldName] : null;
			}
			else
				field = _TreeList.SelectedObject == null || _TreeList.FocusedColumn == null ? null : _TreeList.SelectedObject[_TreeList.FocusedColumn.FieldName];

			return field;
		}

		/// <summary>
		/// For fields without free text, a Latin or basic Cyrillic letter, digit or listed symbol
		/// opens the dialog with that character as start text. Handled keeps the character out of
		/// the editor, and other keys pass through.
		/// </summary>
		private void BOFRepositoryItemButtonEdit_KeyPress(object sender, KeyPressEventArgs e)
		{
			BusinessObjectField field = this.GetField();
			bool fieldEditableListValue = field != null && (field.FieldMaster.EditableListValue && field.FieldMaster.GetValueType() == typeof(string) && field.FieldMaster.LinkTable == null);
			if (!fieldEditableListValue)
			{
				if ( (e.KeyChar >= 'a' && e.KeyChar <= 'z') || (e.KeyChar >= 'A' && e.KeyChar <= 'Z') ||
					(e.KeyChar >= '\u0430' && e.KeyChar <= '\u044F') || (e.KeyChar >= '\u0410' && e.KeyChar <= '\u042F') ||
					(e.KeyChar >= '0' && e.KeyChar <= '9') || (" _~!@#$%^&*()-+=\\|{}[]:;':\",./?><".IndexOf(e.KeyChar) != -1) )
				{
					this.ExecuteListItemDialog(e.KeyChar.ToString(), sender as BaseEdit);
					e.Handled = true;
				}
			}
		}

		private void BOFRepositoryItemButtonEdit_KeyDown(object sender, KeyEventArgs e)
		{
			BusinessObjectField field = this.GetField();
			bool fieldEditableListValue = field != null && (field.FieldMaster.EditableListValue && field.FieldMaster.GetValueType() == typeof(string) && field.FieldMaster.LinkTable == null);
			// Back and Delete clear the value and its link in one step when the text cannot be
			// typed; hiding the editor then clears the field's link.
			if (field != null && !fieldEditableListValue && (e.KeyData == Keys.Back || e.KeyData == Keys.Delete))
			{
				_FieldName = field.FieldName;
				_ValueChanged = true;
				_LinkObject = null;
				(sender as BaseEdit).EditValue = null;
				e.Handled = true;
			}
		}

		/// <summary>
		/// A change recorded for another column is ignored and kept pending. The link is assigned
		/// only when no object is pending or the field's Value is the same object (==) as the
		/// pending object's first key field value. Either way, the pending state is then cleared.
		/// </summary>
		private void _View_HiddenEditor(object sender, EventArgs e)
		{
			try 
			{
				BusinessObjectField field;
				if (_View != null)
				{
					if (_View.DataSource == null || _View.FocusedColumn.FieldName != _FieldName)
						return;

					int bindingPosition = _View.GridControl.BindingContext[_View.DataSource].Position;
					field =bindingPosition != -1 ? (_View.DataSource as BusinessObjectDisplayList)[bindingPosition][_View.FocusedColumn.FieldName] : null;
				}
				else
				{
					if (_TreeList.FocusedColumn.FieldName != _FieldName)
						return;

					field = _TreeList.SelectedObject == null || _TreeList.FocusedColumn == null ? null : _TreeList.SelectedObject[_TreeList.FocusedColumn.FieldName];
				}

				if (field != null && _ValueChanged)
				{
					if (_LinkObject == null || (field.Value == _LinkObject[_LinkObject.TableMaster.ParseKeyFields()[0]].Value))
						field.LinkObject = _LinkObject;

					_ValueChanged = false;
					_LinkObject = null;
				}
			}
			catch (Exception exception)
			{
				ExceptionForm.ShowException(exception, TableMaster.DefaultService.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// Typed free text carries no link, so validation records a change with no object, and the
		/// HiddenEditor handler then sets the field's LinkObject to null.
		/// </summary>
		private void BOFRepositoryItemButtonEdit_Validating(object sender, CancelEventArgs e)
		{
			BusinessObjectField field = this.GetField();
			bool fieldEditableListValue = field != null && (field.FieldMaster.EditableListValue && field.FieldMaster.GetValueType() == typeof(string) && field.FieldMaster.LinkTable == null);
			if (fieldEditableListValue)
			{
				_FieldName = field.FieldName;
				_ValueChanged = true;
				_LinkObject = null;
			}
		}
	}
}
