/*
 * Shows the focused BusinessObjectField's standard values in a grid inside a popup editor for
 * BOFGridView or BusinessObjectTreeList cells. QueryPopUp fetches the values once per field name
 * into _StandardValues and binds them as a DataTable or a BusinessObjectList. It then focuses the
 * row that matches the current edit value. A double click in a row, a click on a cell or Enter
 * closes the popup with _ValueChanged set, and CloseUp keeps that choice only on a normal close.
 * QueryResultValue turns the focused row into the edit value and a pending _LinkObject, which the
 * host's HiddenEditor event applies to the field. BOFColumnFilterPopup relabels column filter
 * entries with the matching rows' display text.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid;
using DevExpress.Utils;
using NineRays.Basics;

namespace CalnoDor.BOF.GUI
{
	public class BOFRepositoryItemPopupContainerEdit : DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit
	{
        private DevExpress.XtraGrid.GridControl gridPopup;
        private DevExpress.XtraGrid.Views.Grid.GridView _DataTableViewPopup;
        /// <summary>
        /// Both popup views are created on first need and reused, and gridPopup.MainView switches
        /// between them according to the field's value type.
        /// </summary>
        private BOFGridView _BOFGridViewPopup;
        private DevExpress.XtraEditors.PopupContainerControl popupContainerControl;
	    private string _FieldName;
		/// <summary>
		/// Non-null only while the popup shows a BusinessObjectList; QueryResultValue uses it to
		/// choose between the key-field path and the DataTable path.
		/// </summary>
		private BusinessObjectList _BOList;
        private BusinessObject _LinkObject;
		/// <summary>
		/// GetStandardValues results keyed by field name and kept until Dispose, so opening the
		/// popup twice on the same column fetches the values once.
		/// </summary>
		private Hashtable _StandardValues;
		private System.EventHandler _HiddenEditorHandler;
		private BOFGridView _View = null;
		private BusinessObjectTreeList _TreeList = null;
		private bool _ValueChanged = false;

		private bool _Disposed = false;
		/// <summary>
		/// Lets a BindingContext change on gridPopup rebuild the popup. QueryPopUp sets it false
		/// whenever it gets past the OwnerEdit check, finally block included, so the forwarding
		/// works only until that first run.
		/// </summary>
		private bool _EnableBindingEvent = true;

        /// <summary>
        /// Initialize creates _HiddenEditorHandler, so it must run before the subscription.
        /// </summary>
        public BOFRepositoryItemPopupContainerEdit(BusinessObjectTreeList treeList)
		{
			Initialize();
			_TreeList = treeList;
			_TreeList.HiddenEditor += _HiddenEditorHandler;
		}

		public BOFRepositoryItemPopupContainerEdit(BOFGridView view)
		{
			Initialize();
			_View = view;
			_View.HiddenEditor += _HiddenEditorHandler;
		}

	    /// <summary>
	    /// Builds the popup container with gridPopup filling it and wires the editor's popup
	    /// events. CloseOnOuterMouseClick false keeps the popup open on clicks outside it.
	    /// </summary>
	    protected void Initialize()
	    {
			this.AllowNullInput = DefaultBoolean.True;
		    popupContainerControl = new DevExpress.XtraEditors.PopupContainerControl();
            gridPopup = new DevExpress.XtraGrid.GridControl();
            _StandardValues = new Hashtable();

	        this.AutoHeight = false;
            this.BorderStyle = BorderStyles.NoBorder;
            this.CloseOnOuterMouseClick = false;
            this.Name = "BOFRepositoryItemPopupContainerEdit";
            this.PopupControl = this.popupContainerControl;
	        this.QueryPopUp += this.repositoryItemPopupContainerEdit_QueryPopUp;
            this.QueryResultValue += this.repositoryItemPopupContainerEdit_QueryResultValue;
            this.QueryDisplayText += this.repositoryItemPopupContainerEdit_QueryDisplayText;
            // popupContainerControl
            this.popupContainerControl.Controls.Add(this.gridPopup);
            this.popupContainerControl.Location = new System.Drawing.Point(48, 24);
            this.popupContainerControl.Name = "popupContainerControl";
            this.popupContainerControl.Size = new System.Drawing.Size(344, 256);
            this.popupContainerControl.TabIndex = 4;

            // gridPopup
            this.gridPopup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPopup.EmbeddedNavigator.Name = "";
            this.gridPopup.Location = new System.Drawing.Point(0, 0);
            this.gridPopup.Name = "gridPopup";
            this.gridPopup.Size = new System.Drawing.Size(344, 256);
            this.gridPopup.TabIndex = 1;

            this.gridPopup.BindingContextChanged += new EventHandler(gridPopup_BindingContextChanged);
			_HiddenEditorHandler = new EventHandler(_View_HiddenEditor);
			this.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.BOFRepositoryItemPopupContainerEdit_CloseUp);
	    }

		/// <summary>
		/// Besides the host subscription, this removes the selection handlers from the current
		/// popup view. A new delegate for the same method and target matches the one that was
		/// added.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
				if (disposing)
				{
					_StandardValues.Clear();
					if (_View != null)
						_View.HiddenEditor -= _HiddenEditorHandler;
					else
						_TreeList.HiddenEditor -= _HiddenEditorHandler;

					if (gridPopup.MainView != null)
					{
						gridPopup.MainView.DoubleClick -= new EventHandler(_BOFGridViewPopup_DoubleClick);
						gridPopup.MainView.KeyDown -= new KeyEventHandler(_BOFGridViewPopup_KeyDown);
						gridPopup.MainView.Click -= new EventHandler(_BOFGridViewPopup_Click);
					}
				}
			}
			_Disposed = true;
			base.Dispose (disposing);
		}
		private void gridPopup_BindingContextChanged(object sender, EventArgs e)
		{
			if (_EnableBindingEvent)
				this.repositoryItemPopupContainerEdit_QueryPopUp(this, new CancelEventArgs());
		}

		/// <summary>
		/// Runs before the popup opens, and also from gridPopup_BindingContextChanged with a fresh
		/// CancelEventArgs. A read-only column, a grid without a data source or an unresolved field
		/// cancels opening. Handlers are removed from the old MainView first, so the later += does
		/// not stack a duplicate on each opening.
		/// </summary>
		private void repositoryItemPopupContainerEdit_QueryPopUp(object sender, CancelEventArgs e)
		{
            if (popupContainerControl.OwnerEdit == null)
                return;

			try
			{
                int bindingPosition = -1;
                if (_View != null)
                {
                    if (_View.DataSource == null || _View.FocusedColumn.ReadOnly)
                    {
                        //Значення поля не змінюється - закриваємо 
                        e.Cancel = true;
                        return;
                    }
                    bindingPosition = _View.GridControl.BindingContext[_View.DataSource].Position;
                }
                else
                {
                    if (_TreeList.FocusedColumn.ReadOnly)
                    {
                        //Значення поля не змінюється - закриваємо 
                        e.Cancel = true;
                        return;
                    }
                }
                _EnableBindingEvent = false;
                _ValueChanged = false;

                if (gridPopup.MainView != null)
                {
                    gridPopup.MainView.DoubleClick -= new EventHandler(_BOFGridViewPopup_DoubleClick);
                    gridPopup.MainView.KeyDown -= new KeyEventHandler(_BOFGridViewPopup_KeyDown);
                    gridPopup.MainView.Click -= new EventHandler(_BOFGridViewPopup_Click);
                }
                _BOList = null;
                _LinkObject = null;

                BusinessObjectField field;
                if (_View != null)
                    field = bindingPosition != -1 ? (_View.DataSource as BusinessObjectDisplayList)[bindingPosition][_View.FocusedColumn.FieldName] : null;
                else
                    field = _TreeList.SelectedObject == null || _TreeList.FocusedColumn == null ? null : _TreeList.SelectedObject[_TreeList.FocusedColumn.FieldName];

                if (field != null)
                {
                    _FieldName = field.FieldName;

                    object value;
                    if (_StandardValues.ContainsKey(_FieldName))
                        value = _StandardValues[_FieldName];
                    else
                    {
                        value = field.GetStandardValues();
                        _StandardValues.Add(_FieldName, value);
                    }
                    // GetStandardValues yields either a DataTable, shown in a plain GridView, or a
                    // BusinessObjectList, shown in a BOFGridView.
                    if (value is DataTable)
                    {
                        if (_DataTableViewPopup == null)
                        {
                            _DataTableViewPopup = new DevExpress.XtraGrid.Views.Grid.GridView();
                            _DataTableViewPopup.OptionsBehavior.Editable = false;
                            _DataTableViewPopup.OptionsSelection.InvertSelection = true;
                            _DataTableViewPopup.OptionsBehavior.AllowIncrementalSearch = true;
                        }
                        gridPopup.MainView = _DataTableViewPopup;
                        // Columns are cleared only when a different table is bound. The grid then
                        // builds columns for the new source and keeps them when the same cached
                        // table reopens.
                        if (gridPopup.DataSource == null || gridPopup.DataSource != value)
                        {
                            _DataTableViewPopup.Columns.Clear();
                            gridPopup.DataSource = value;
                        }
                        _DataTableViewPopup.DoubleClick += new EventHandler(_BOFGridViewPopup_DoubleClick);
                        _DataTableViewPopup.KeyDown += new KeyEventHandler(_BOFGridViewPopup_KeyDown);
                        _DataTableViewPopup.Click += new EventHandler(_BOFGridViewPopup_Click);
                        // Finds the view row whose first column equals the edit value, or where
                        // both are null. With three rows and a match in the second, rowindex is 1
                        // and that row gets focus. With no match, rowindex ends at Rows.Count and
                        // focus is left as it was.
                        int rowindex = 0;
                        foreach (DataRowView row in ((DataTable) value).DefaultView)
                        {
                            if ((row[0] != null && (row[0].Equals(popupContainerControl.OwnerEdit.EditValue)))
                                || (row[0] == null && popupContainerControl.OwnerEdit.EditValue == null))
                                break;
                            rowindex++;
                        }
                        if (rowindex != ((DataTable) value).Rows.Count)
                            _DataTableViewPopup.FocusedRowHandle = _DataTableViewPopup.GetRowHandle(rowindex);
                    }
                    else
                    {
                        _BOList = (BusinessObjectList) value;
                        if (_BOFGridViewPopup == null)
                        {
                            _BOFGridViewPopup = new BOFGridView(gridPopup);
                            _BOFGridViewPopup.OptionsBehavior.Editable = false;
                            _BOFGridViewPopup.OptionsSelection.InvertSelection = true;
                            _BOFGridViewPopup.OptionsBehavior.AllowIncrementalSearch = true;
                        }
                        gridPopup.MainView = _BOFGridViewPopup;
                        // Rebinds only when the grid does not already show a display list of this
                        // BusinessObjectList.
                        if (!(gridPopup.DataSource is BusinessObjectDisplayList) || (gridPopup.DataSource as BusinessObjectDisplayList).MasterList != _BOList)
                        {
                            _BOFGridViewPopup.Columns.Clear();
                            gridPopup.DataSource = _BOList.GetList();
                        }
                        _BOFGridViewPopup.DoubleClick += new EventHandler(_BOFGridViewPopup_DoubleClick);
                        _BOFGridViewPopup.KeyDown += new KeyEventHandler(_BOFGridViewPopup_KeyDown);
                        _BOFGridViewPopup.Click += new EventHandler(_BOFGridViewPopup_Click);
                        int rowindex =
                            _BOList.Find(_BOList.TableMaster.ParseKeyFields()[0], popupContainerControl.OwnerEdit.EditValue);
                        _BOFGridViewPopup.FocusedRowHandle = _BOFGridViewPopup.GetRowHandle(rowindex);
                    }
                }
                else
                {
                    //Значення поля не змінюється - закриваємо 
                    e.Cancel = true;
                }
			}
			catch(Exception exception)
			{
				ExceptionForm.ShowException(exception, TableMaster.DefaultService.NLSManager["nls_Error"]);
			}
			finally
			{
				_EnableBindingEvent = false;
			}
		}

		/// <summary>
		/// For a BusinessObjectList, reads the first key field of the row at the popup's binding
		/// position. The key becomes the value and its owner becomes the pending _LinkObject. For a
		/// DataTable, the first column of the DefaultView row becomes the value and the DataRow
		/// goes to the script, with no link kept. GetEditorField is null when the focused column is
		/// not _FieldName, and the OnSetStandardValue script is then skipped.
		/// </summary>
		private void repositoryItemPopupContainerEdit_QueryResultValue(object sender, DevExpress.XtraEditors.Controls.QueryResultValueEventArgs e)
		{
			BusinessObjectField field = GetEditorField();
            object linkedObject = null;
			if (_BOList != null)
			{
				int bindingPosition = gridPopup.BindingContext[gridPopup.DataSource].Position;
				BusinessObjectField keyField = bindingPosition != -1 ? (gridPopup.DataSource as BusinessObjectDisplayList)[bindingPosition][_BOList.TableMaster.ParseKeyFields()[0]] : null;

				if (keyField != null)
				{
					e.Value = keyField.Value;
                    _LinkObject = keyField.Owner;
				}
				else
				{
					e.Value = null;
                    _LinkObject = null;
				}
                linkedObject = _LinkObject;
			}
			else
			{
                _LinkObject = null;
			    int bindingPosition = gridPopup.BindingContext[gridPopup.DataSource].Position;
				// A negative position or one at or past Rows.Count yields null instead of indexing out of range.
				if (bindingPosition >= 0 && bindingPosition < (gridPopup.DataSource as DataTable).Rows.Count)
				{
                    e.Value = (gridPopup.DataSource as DataTable).DefaultView[bindingPosition][0];
                    linkedObject = (gridPopup.DataSource as DataTable).DefaultView[bindingPosition].Row;
				}
				else
				{
					e.Value = null;
                    linkedObject = null;
				}
			}

            if (field != null)
                field.RunEventScript("OnSetStandardValue", false, linkedObject);
		}

		/// <summary>
		/// When the field's Value equals the edit value, or both are null, the field's own text is
		/// shown. Otherwise a pending _LinkObject supplies the text, e.g. after a popup choice
		/// whose key the field does not hold yet. In any other case the default text stays.
		/// </summary>
		private void repositoryItemPopupContainerEdit_QueryDisplayText(object sender, DevExpress.XtraEditors.Controls.QueryDisplayTextEventArgs e)
		{
			try
			{
				if (_FieldName != null && _FieldName != string.Empty)
				{
                    BusinessObjectField field;
                    if (_View != null)
                    {
                        if (_View.DataSource == null)
                            return;

                        int bindingPosition = _View.GridControl.BindingContext[_View.DataSource].Position;
                        field = bindingPosition != -1 ? (_View.DataSource as BusinessObjectDisplayList)[bindingPosition][_FieldName] : null;
                    }
                    else
                        field = _TreeList.SelectedObject == null || _TreeList.FocusedColumn == null ? null : _TreeList.SelectedObject[_TreeList.FocusedColumn.FieldName];


					if ((field != null && field.Value != null && field.Value.Equals(e.EditValue))
						|| (field != null && field.Value == null && e.EditValue == null))
					{
                        e.DisplayText = field.ToString();
					}
					else if(_LinkObject != null)
					{
						string displayText = _LinkObject.ToString();
						e.DisplayText = displayText;
					}
				}
			}
			catch(Exception exception)
			{
				ExceptionForm.ShowException(exception, TableMaster.DefaultService.NLSManager["nls_Error"]);
			}
		}

	    /// <summary>
	    /// Marks the change before closing so that the HiddenEditor handler applies the link;
	    /// CloseUp clears it again if the close is not accepted.
	    /// </summary>
	    private void PopupContainerClosePopup()
		{
			_ValueChanged = true;
	        if (popupContainerControl.OwnerEdit != null)
	            popupContainerControl.OwnerEdit.ClosePopup();
		}

		/// <summary>
		/// A double click anywhere in a row selects, while a single click must hit a cell.
		/// MousePosition is in screen coordinates, so it is converted to gridPopup's client space
		/// for the hit test.
		/// </summary>
		private void _BOFGridViewPopup_DoubleClick(object sender, System.EventArgs e)
		{
			GridHitInfo hi = (GridHitInfo)gridPopup.MainView.CalcHitInfo(gridPopup.PointToClient(MousePosition));
			if (hi.InRow)
			{
				this.PopupContainerClosePopup();
			}
		}

		private void _BOFGridViewPopup_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				this.PopupContainerClosePopup();
			}
		}

		private void _BOFGridViewPopup_Click(object sender, System.EventArgs e)
		{
			GridHitInfo hi = (GridHitInfo)gridPopup.MainView.CalcHitInfo(gridPopup.PointToClient(MousePosition));
			if (hi.InRowCell)
			{
				this.PopupContainerClosePopup();
			}
		}

		/// <summary>
		/// Applies the pending link when the host hides the editor for the same field. It does so
		/// only when no object is pending or the field's Value is the same object (==) as the
		/// object's first key value. The state is reset after either outcome, but kept when no
		/// field resolves.
		/// </summary>
		private void _View_HiddenEditor(object sender, EventArgs e)
		{
			try 
			{
				BusinessObjectField field = this.GetEditorField();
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
		/// Returns null while the focused column is not the field that opened the popup, so events
		/// from other columns leave the pending state alone.
		/// </summary>
		private BusinessObjectField GetEditorField()
		{
			BusinessObjectField field = null;
			if (_View != null)
			{
				if (_View.DataSource == null || _View.FocusedColumn.FieldName != _FieldName)
					return null;

				int bindingPosition = _View.GridControl.BindingContext[_View.DataSource].Position;
				field = bindingPosition != -1 ? (_View.DataSource as BusinessObjectDisplayList)[bindingPosition][_View.FocusedColumn.FieldName] : null;
			}
			else
			{
				if (_TreeList.FocusedColumn.FieldName != _FieldName)
					return null;

				field = _TreeList.SelectedObject == null || _TreeList.FocusedColumn == null ? null : _TreeList.SelectedObject[_TreeList.FocusedColumn.FieldName];
			}
			return field;
		}

		/// <summary>
		/// Only PopupCloseMode.Normal keeps the selection. Any other close mode drops the pending
		/// change and link, so the HiddenEditor handler does nothing.
		/// </summary>
		private void BOFRepositoryItemPopupContainerEdit_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
		{
			e.AcceptValue = e.CloseMode == DevExpress.XtraEditors.PopupCloseMode.Normal;
			if (!e.AcceptValue)
			{
				_ValueChanged = false;
				_LinkObject = null;
			}
		}
    }

	public class BOFColumnFilterPopup : DevExpress.XtraGrid.Views.Base.ColumnFilterPopup
	{
		public BOFColumnFilterPopup(DevExpress.XtraGrid.Views.Base.ColumnView view, GridColumn column, Control owner, object creator) : base(view, column, owner, creator)
		{
		}

		/// <summary>
		/// After the base fills the values, each FilterItem's Value is converted to the field type,
		/// taken from the first row, and looked up in the list. A found row supplies the item text.
		/// An exception ends the relabeling silently and leaves the remaining items with their base
		/// text. An empty list leaves all items unchanged.
		/// </summary>
		public override void InitData(object[] values)
		{
			base.InitData (values);
			try
			{
				if (View.DataSource == null)
					return;

				BusinessObjectDisplayList list = View.DataSource as BusinessObjectDisplayList;

				string fieldName = this.Column.FieldName;
				if (list.Count >0)
				for (int i = 0; i < values.Length; i++)
				{
					Type fieldType = list[0][fieldName].FieldMaster.GetValueType();
					DevExpress.XtraGrid.Views.Grid.FilterItem item = (DevExpress.XtraGrid.Views.Grid.FilterItem) values[i];
					object convertedValue = Convert.ChangeType(item.Value, fieldType);
					int position = list.Find(fieldName, convertedValue);
					if (position != -1)
						item.Text = list[position][fieldName].ToString();
				}
			}
			catch 
			{
            }
		}

		/// <summary>
		/// Adds the column's recent filters except the current one. Each is labeled with the
		/// matching row's text, or with the filter's own display text when the value is not found.
		/// With MRUColumnFilterListCount 3 and five other entries, only the first three are added.
		/// A "-" separator follows when any were added.
		/// </summary>
		protected override void InitMRUItems()
		{

			if(View.OptionsFilter.AllowColumnMRUFilterList) 
			{
				BusinessObjectDisplayList list = View.DataSource as BusinessObjectDisplayList;

				string fieldName = this.Column.FieldName;
				DevExpress.XtraGrid.Columns.ColumnFilterInfo fi = this.Column.FilterInfo;
				int visibleItemsCount = 0;
				foreach(DevExpress.XtraGrid.Columns.ColumnFilterInfo info in this.Column.MRUFilters) 
				{
					int position;

					if (!info.Equals(fi)) 
					{
						if (list != null && list.Count > 0)
						{
							//Âû÷èñëÿþ òèï ñòîëáöà äëÿ îïðåäåëåíèÿ ïðàâèëüíîãî ïðåîáðàçîâàíèÿ, ó÷èòûâàÿ, ÷òî ýëåìåíòû ñïèñêà ìîãóò ðèñîâàòü â ïàìÿòè ðàçëè÷íûå òèïû äàííûõ
							Type fieldType = list[0][fieldName].FieldMaster.GetValueType();
							try
							{
								// A value that cannot be converted to the field type counts as not
								// found.
								object convertedValue = Convert.ChangeType(info.Value, fieldType);
								position = list.Find(fieldName, convertedValue);
							}
							catch (Exception)
							{
								position = -1;
							}
						}
						else
						position = -1;
                        
						((DevExpress.XtraEditors.Repository.RepositoryItemComboBox)this.Item).Items.Add(new FilterItem( position != -1 ? list[position][fieldName].ToString() : info.GetValueDisplayText(), info));
						if (++visibleItemsCount >= View.OptionsFilter.MRUColumnFilterListCount) 
							break;
					}
				}
				if (visibleItemsCount > 0) 
					((DevExpress.XtraEditors.Repository.RepositoryItemComboBox)this.Item).Items.Add("-");
			}
		}
	}
}
