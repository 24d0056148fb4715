// Stand-in for the DevExpress WinForms controls, which no registry serves: a view of rows and columns, shown in the grid's DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>
	/// Shows the rows of the grid's data source in Columns. A row handle is the position of a data
	/// row in the view's order (after filtering, grouping and sorting); group rows have negative
	/// handles. DataController maps handles to list indexes, and the focused row is kept equal to
	/// the Position of the grid's CurrencyManager for the data source. Cells are edited with the
	/// column's repository item: ValidatingEditor checks the new value, it is written to the row,
	/// then HiddenEditor is raised. Leaving a changed row raises ValidateRow.
	/// </summary>
	public class ColumnView : BaseView
	{
		internal const int InvalidRowHandle = int.MinValue;
		private const string CorrectValueQuestion = "Do you want to correct the value?";

		private readonly GridColumnCollection _Columns;
		private readonly ColumnViewOptionsBehavior _OptionsBehavior;
		private readonly ColumnViewOptionsSelection _OptionsSelection;
		private readonly ColumnViewOptionsFilter _OptionsFilter = new ColumnViewOptionsFilter();
		private readonly DataController _DataController = new DataController();
		internal readonly GridSortInfo SortData = new GridSortInfo();
		internal readonly GridGroupSummaryItemCollection GroupSummaryData = new GridGroupSummaryItemCollection();
		private readonly RepositoryItemTextEdit _DefaultItem = new RepositoryItemTextEdit();
		private readonly List<int> _DisplayRows = new List<int>();
		private readonly List<GroupRow> _Groups = new List<GroupRow>();
		private readonly List<int> _RootGroups = new List<int>();
		private readonly HashSet<string> _ExpandedGroups = new HashSet<string>();
		private readonly Dictionary<GridColumn, string> _ColumnErrors = new Dictionary<GridColumn, string>();

		private CurrencyManager _Manager;
		private IList _List;
		private IBindingList _BindingList;
		private PropertyDescriptorCollection _Properties;
		private GridHost _Host;
		private int _FocusedRowHandle = InvalidRowHandle;
		private GridColumn _FocusedColumn;
		private bool _AutoColumns;
		private bool _LayoutDirty = true;
		private bool _DataDirty;
		private bool _Syncing;
		private bool _MovingCell;
		private bool _PushingPosition;
		private bool _RowModified;
		private int _ModifiedRowHandle = InvalidRowHandle;
		private bool _Editing;
		private bool _DiscardEdit;
		private bool _PostPending;
		private GridColumn _EditColumn;
		private object _EditStartValue;
		private object _PendingValue;
		private bool _ClickOnCurrentCell;
		private bool _EditorOpenedByClick;
		private string _SearchText = string.Empty;
		private DateTime _SearchTime;

		/// <summary>A group row: the data rows First..First+Count-1 share the value of the level's group column.</summary>
		private class GroupRow
		{
			public int Level;
			public int First;
			public int Count;
			public string Key;
			public bool Expanded;
			public readonly List<int> Children = new List<int>();
		}

		public ColumnView()
		{
			_Columns = CreateColumnCollection();
			_OptionsBehavior = new ColumnViewOptionsBehavior(this);
			_OptionsSelection = new ColumnViewOptionsSelection(this);
		}

		internal virtual GridColumnCollection CreateColumnCollection()
		{
			return new GridColumnCollection(this);
		}

		internal virtual GridColumn CreateColumn()
		{
			return new GridColumn();
		}

		#region Public members

		/// <summary>The data source of the grid this view shows, the very object the grid was given.</summary>
		public object DataSource
		{
			get { return GridControl != null && GridControl.MainView == this ? GridControl.DataSource : null; }
		}

		public GridColumnCollection Columns { get { return _Columns; } }
		public ColumnViewOptionsBehavior OptionsBehavior { get { return _OptionsBehavior; } }
		public ColumnViewOptionsSelection OptionsSelection { get { return _OptionsSelection; } }
		public ColumnViewOptionsFilter OptionsFilter { get { return _OptionsFilter; } }
		public DataController DataController { get { return _DataController; } }

		public int FocusedRowHandle
		{
			get { return _FocusedRowHandle; }
			set { SetFocusedRow(value, true); }
		}

		public GridColumn FocusedColumn
		{
			get { return _FocusedColumn; }
			set
			{
				_FocusedColumn = value;
				MoveHostCell();
			}
		}

		public event CustomColumnSortEventHandler CustomColumnSort;
		public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
		public event ValidateRowEventHandler ValidateRow;
		public event BaseContainerValidateEditorEventHandler ValidatingEditor;
		public event EventHandler HiddenEditor;

		/// <summary>The handle of the row at a list index; an invalid handle when the row is filtered out.</summary>
		public int GetRowHandle(int listSourceRowIndex)
		{
			int handle = _DataController.GetRowHandle(listSourceRowIndex);
			return handle < 0 ? InvalidRowHandle : handle;
		}

		public object GetRow(int rowHandle)
		{
			int index = _DataController.GetListSourceRowIndex(rowHandle);
			return index >= 0 && _List != null && index < _List.Count ? _List[index] : null;
		}

		public DataRow GetDataRow(int rowHandle)
		{
			DataRowView rowView = GetRow(rowHandle) as DataRowView;
			return rowView != null ? rowView.Row : null;
		}

		public object GetRowCellValue(int rowHandle, GridColumn column)
		{
			return GetListValue(_DataController.GetListSourceRowIndex(rowHandle), column);
		}

		public void SetRowCellValue(int rowHandle, GridColumn column, object value)
		{
			object row = GetRow(rowHandle);
			PropertyDescriptor property = GetProperty(column);
			if (row == null || property == null)
				return;
			property.SetValue(row, value);
			_RowModified = true;
			_ModifiedRowHandle = rowHandle;
			InvalidateRow(rowHandle);
		}

		/// <summary>Marks a cell of the focused row as invalid; the cell shows the text as its error.</summary>
		public void SetColumnError(GridColumn column, string errorText)
		{
			// A null column sets nothing in this stub; DevExpress takes a null column as the whole
			// focused row and shows the text as that row's error.
			if (column == null)
				return;
			if (string.IsNullOrEmpty(errorText))
				_ColumnErrors.Remove(column);
			else
				_ColumnErrors[column] = errorText;
			InvalidateRow(_FocusedRowHandle);
		}

		/// <summary>
		/// The text a cell shows: the value formatted by the column's DisplayFormat or editor, then
		/// passed through CustomColumnDisplayText.
		/// </summary>
		public virtual string GetRowCellDisplayText(int rowHandle, GridColumn column)
		{
			object value = GetRowCellValue(rowHandle, column);
			CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(column, rowHandle, value, FormatValue(column, value));
			if (CustomColumnDisplayText != null)
				CustomColumnDisplayText(this, e);
			return e.DisplayText ?? string.Empty;
		}

		/// <summary>Creates a visible column for every browsable property of the rows of the data source.</summary>
		public virtual void PopulateColumns()
		{
			if (_Properties == null)
				return;
			BeginInit();
			try
			{
				Columns.Clear();
				foreach (PropertyDescriptor property in _Properties)
				{
					if (!property.IsBrowsable || (typeof(IList).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(byte[])))
						continue;
					GridColumn column = CreateColumn();
					column.FieldName = property.Name;
					column.Caption = property.DisplayName;
					column.Name = "col" + property.Name;
					Columns.Add(column);
					column.Visible = true;
				}
				_AutoColumns = true;
				OnPopulateColumns();
			}
			finally
			{
				EndInit();
			}
		}

		/// <summary>Called once the columns have been created: the grid shows them.</summary>
		protected void OnPopulateColumns()
		{
			_LayoutDirty = true;
			if (!IsInitializing)
				SyncHost();
		}

		/// <summary>The popup that lists a column's values for filtering.</summary>
		protected virtual ColumnFilterPopup CreateFilterPopup(GridColumn column, Control ownerControl, object creator)
		{
			return new ColumnFilterPopup(this, column, ownerControl, creator);
		}

		#endregion

		#region Data

		/// <summary>Binds the view to the data source of its grid and shows the rows.</summary>
		internal void Bind()
		{
			UnhookData();
			CancelEditor();
			object source = DataSource;
			if (source != null)
			{
				string member = GridControl.DataMember ?? string.Empty;
				DataSet dataSet = source as DataSet;
				if (member.Length == 0 && dataSet != null && dataSet.Tables.Count > 0)
					member = dataSet.Tables[0].TableName;
				_Manager = GridControl.BindingContext[source, member] as CurrencyManager;
				if (_Manager != null)
				{
					_List = _Manager.List;
					_Properties = _Manager.GetItemProperties();
					_Manager.PositionChanged += new EventHandler(Manager_PositionChanged);
					_BindingList = _List as IBindingList;
					if (_BindingList != null)
						_BindingList.ListChanged += new ListChangedEventHandler(List_ListChanged);
				}
			}
			_RowModified = false;
			_ColumnErrors.Clear();
			if (_AutoColumns && !ColumnsFitProperties())
			{
				_AutoColumns = false;
				Columns.Clear();
			}
			BuildRows();
			if (Columns.Count == 0 && source != null)
				PopulateColumns();
			RefreshRows();
			FocusFromManager();
		}

		private void UnhookData()
		{
			if (_Manager != null)
				_Manager.PositionChanged -= new EventHandler(Manager_PositionChanged);
			if (_BindingList != null)
				_BindingList.ListChanged -= new ListChangedEventHandler(List_ListChanged);
			_Manager = null;
			_BindingList = null;
			_List = null;
			_Properties = null;
		}

		private bool ColumnsFitProperties()
		{
			if (_Properties == null)
				return false;
			foreach (GridColumn column in Columns)
				if (_Properties.Find(column.FieldName, false) == null)
					return false;
			return true;
		}

		private void List_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				InvalidateRow(GetRowHandle(e.NewIndex));
				return;
			}
			if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted
				|| e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
				_Properties = _Manager.GetItemProperties();
			_RowModified = false;
			RefreshRows();
		}

		private void Manager_PositionChanged(object sender, EventArgs e)
		{
			if (_PushingPosition || _Syncing)
				return;
			_RowModified = false;
			_ColumnErrors.Clear();
			FocusFromManager();
		}

		/// <summary>Focuses the row at the CurrencyManager's position.</summary>
		private void FocusFromManager()
		{
			if (_Manager == null || _Manager.Position < 0)
				return;
			int handle = _DataController.GetRowHandle(_Manager.Position);
			if (handle >= 0)
				SetFocusedRow(handle, false);
		}

		private void PushPosition()
		{
			int index = _DataController.GetListSourceRowIndex(_FocusedRowHandle);
			if (index < 0 || _Manager == null || _Manager.Position == index || index >= _Manager.Count)
				return;
			_PushingPosition = true;
			try
			{
				_Manager.Position = index;
			}
			finally
			{
				_PushingPosition = false;
			}
		}

		internal PropertyDescriptor GetProperty(GridColumn column)
		{
			return _Properties != null && column != null ? _Properties.Find(column.FieldName, false) : null;
		}

		internal Type GetColumnType(GridColumn column)
		{
			PropertyDescriptor property = GetProperty(column);
			return property != null ? property.PropertyType : null;
		}

		internal bool IsPropertyReadOnly(GridColumn column)
		{
			PropertyDescriptor property = GetProperty(column);
			return property != null && property.IsReadOnly;
		}

		private object GetListValue(int listIndex, GridColumn column)
		{
			PropertyDescriptor property = GetProperty(column);
			if (property == null || _List == null || listIndex < 0 || listIndex >= _List.Count)
				return null;
			return property.GetValue(_List[listIndex]);
		}

		/// <summary>A value as the column shows it, without the row's CustomColumnDisplayText.</summary>
		internal string FormatValue(GridColumn column, object value)
		{
			if (value == null || value is DBNull)
				return string.Empty;
			string format = column.DisplayFormat.FormatString;
			if (column.DisplayFormat.FormatType != FormatType.None && !string.IsNullOrEmpty(format))
			{
				try
				{
					if (format.IndexOf("{0") >= 0)
						return string.Format(CultureInfo.CurrentCulture, format, value);
					IFormattable formattable = value as IFormattable;
					if (formattable != null)
						return formattable.ToString(format, CultureInfo.CurrentCulture);
				}
				catch (FormatException)
				{
				}
			}
			if (column.ColumnEdit == null && value is DateTime)
				return ((DateTime)value).ToString("d", CultureInfo.CurrentCulture);
			return GetColumnItem(column).GetDisplayText(value);
		}

		internal RepositoryItem GetColumnItem(GridColumn column)
		{
			return column != null && column.ColumnEdit != null ? column.ColumnEdit : _DefaultItem;
		}

		internal bool CanEditColumn(GridColumn column)
		{
			return column != null && _OptionsBehavior.Editable && !column.ReadOnly && GetProperty(column) != null;
		}

		/// <summary>Rebuilds the row map (filter, sort, groups) and shows it.</summary>
		internal void RefreshRows()
		{
			if (IsInitializing)
			{
				_DataDirty = true;
				return;
			}
			BuildRows();
			SyncHost();
		}

		private void BuildRows()
		{
			_DataDirty = false;
			List<int> rows = _DataController.Rows;
			rows.Clear();
			_Groups.Clear();
			_RootGroups.Clear();
			_DataController.GroupInfo.Clear();
			int count = _List != null ? _List.Count : 0;
			List<GridColumn> filtered = new List<GridColumn>();
			foreach (GridColumn column in Columns)
				if (!column.FilterInfo.IsEmpty)
					filtered.Add(column);
			for (int i = 0; i < count; i++)
				if (Fits(i, filtered, null))
					rows.Add(i);
			if (SortData.Items.Count > 0)
			{
				try
				{
					rows.Sort(CompareRows);
				}
				catch (InvalidOperationException)
				{
				}
			}
			if (SortData.GroupCount > 0 && rows.Count > 0)
				BuildGroups(0, 0, rows.Count, -1, string.Empty);
			BuildDisplay();
		}

		private bool Fits(int listIndex, List<GridColumn> filtered, GridColumn except)
		{
			foreach (GridColumn column in filtered)
				if (column != except && !column.FilterInfo.Fits(GetListValue(listIndex, column)))
					return false;
			return true;
		}

		private int CompareRows(int index1, int index2)
		{
			foreach (GridColumnSortInfo sort in SortData.Items)
			{
				int result = CompareColumn(sort.Column, index1, index2);
				if (result != 0)
					return sort.SortOrder == ListSortDirection.Descending ? -result : result;
			}
			return index1.CompareTo(index2);
		}

		/// <summary>Compares two list rows on a column; a Custom sort column asks CustomColumnSort.</summary>
		private int CompareColumn(GridColumn column, int index1, int index2)
		{
			object value1 = GetListValue(index1, column), value2 = GetListValue(index2, column);
			if (column.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
			{
				CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(column, index1, index2, value1, value2);
				CustomColumnSort(this, e);
				if (e.Handled)
					return e.Result;
			}
			return CompareValues(value1, value2);
		}

		internal static int CompareValues(object value1, object value2)
		{
			if (value1 is DBNull) value1 = null;
			if (value2 is DBNull) value2 = null;
			if (value1 == null || value2 == null)
				return value1 == null ? (value2 == null ? 0 : -1) : 1;
			if (value1.GetType() == value2.GetType() && value1 is IComparable)
				return ((IComparable)value1).CompareTo(value2);
			return string.Compare(value1.ToString(), value2.ToString(), StringComparison.CurrentCulture);
		}

		/// <summary>Whether two list rows fall into one group of a column; a Custom sort column asks CustomColumnGroup.</summary>
		private bool SameGroup(int index1, int index2, GridColumn column)
		{
			object value1 = GetListValue(index1, column), value2 = GetListValue(index2, column);
			if (column.SortMode == ColumnSortMode.Custom)
			{
				CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(column, index1, index2, value1, value2);
				if (RaiseCustomColumnGroup(e) && e.Handled)
					return e.Result == 0;
			}
			return CompareValues(value1, value2) == 0;
		}

		internal virtual bool RaiseCustomColumnGroup(CustomColumnSortEventArgs e)
		{
			return false;
		}

		private void BuildGroups(int level, int first, int end, int parent, string parentKey)
		{
			List<int> rows = _DataController.Rows;
			GridColumn column = SortData.Items[level].Column;
			int i = first;
			while (i < end)
			{
				int j = i + 1;
				while (j < end && SameGroup(rows[i], rows[j], column))
					j++;
				GroupRow group = new GroupRow();
				group.Level = level;
				group.First = i;
				group.Count = j - i;
				group.Key = parentKey + "\u0001" + Convert.ToString(GetListValue(rows[i], column), CultureInfo.InvariantCulture);
				group.Expanded = _ExpandedGroups.Contains(group.Key);
				int index = _Groups.Count;
				_Groups.Add(group);
				(parent < 0 ? _RootGroups : _Groups[parent].Children).Add(index);
				_DataController.GroupInfo.Add(new GroupRowInfo(GroupHandle(index), i));
				if (level + 1 < SortData.GroupCount)
					BuildGroups(level + 1, i, j, index, group.Key);
				i = j;
			}
		}

		private static int GroupHandle(int groupIndex)
		{
			return -(groupIndex + 1);
		}

		private GroupRow GetGroup(int rowHandle)
		{
			int index = -rowHandle - 1;
			return rowHandle < 0 && rowHandle != InvalidRowHandle && index < _Groups.Count ? _Groups[index] : null;
		}

		private void BuildDisplay()
		{
			_DisplayRows.Clear();
			if (_Groups.Count == 0)
			{
				for (int handle = 0; handle < _DataController.Rows.Count; handle++)
					_DisplayRows.Add(handle);
				return;
			}
			foreach (int group in _RootGroups)
				AddGroupToDisplay(group);
		}

		private void AddGroupToDisplay(int groupIndex)
		{
			GroupRow group = _Groups[groupIndex];
			_DisplayRows.Add(GroupHandle(groupIndex));
			if (!group.Expanded)
				return;
			if (group.Children.Count > 0)
				foreach (int child in group.Children)
					AddGroupToDisplay(child);
			else
				for (int handle = group.First; handle < group.First + group.Count; handle++)
					_DisplayRows.Add(handle);
		}

		/// <summary>Expands or collapses a group row.</summary>
		internal void SetGroupExpanded(int rowHandle, bool expanded)
		{
			GroupRow group = GetGroup(rowHandle);
			if (group == null || group.Expanded == expanded)
				return;
			group.Expanded = expanded;
			if (expanded)
				_ExpandedGroups.Add(group.Key);
			else
			{
				_ExpandedGroups.Remove(group.Key);
				if (_FocusedRowHandle >= group.First && _FocusedRowHandle < group.First + group.Count)
					_FocusedRowHandle = rowHandle;
			}
			BuildDisplay();
			SyncHost();
		}

		/// <summary>Expands the groups holding a data row; true when one was collapsed.</summary>
		private bool ExpandGroupsOf(int rowHandle)
		{
			bool changed = false;
			foreach (GroupRow group in _Groups)
				if (!group.Expanded && rowHandle >= group.First && rowHandle < group.First + group.Count)
				{
					group.Expanded = true;
					_ExpandedGroups.Add(group.Key);
					changed = true;
				}
			if (changed)
				BuildDisplay();
			return changed;
		}

		/// <summary>The level of a group row (0 for the outermost), or GroupCount for a data row.</summary>
		internal int GetRowLevelCore(int rowHandle)
		{
			GroupRow group = GetGroup(rowHandle);
			return group != null ? group.Level : SortData.GroupCount;
		}

		internal int GetGroupRowCount(int rowHandle)
		{
			GroupRow group = GetGroup(rowHandle);
			return group != null ? group.Count : 0;
		}

		internal virtual string GetGroupText(int rowHandle)
		{
			return string.Empty;
		}

		#endregion

		#region Columns and sorting

		internal int NextVisibleIndex()
		{
			int next = 0;
			foreach (GridColumn column in Columns)
				if (column.VisibleIndex >= next)
					next = column.VisibleIndex + 1;
			return next;
		}

		/// <summary>The visible columns in their shown order.</summary>
		internal List<GridColumn> GetVisibleColumnList()
		{
			List<GridColumn> visible = new List<GridColumn>();
			foreach (GridColumn column in Columns)
				if (column.Visible)
					visible.Add(column);
			List<GridColumn> order = new List<GridColumn>(visible);
			visible.Sort(delegate(GridColumn a, GridColumn b)
			{
				int result = a.VisibleIndex.CompareTo(b.VisibleIndex);
				return result != 0 ? result : order.IndexOf(a).CompareTo(order.IndexOf(b));
			});
			return visible;
		}

		internal void OnColumnChanged(GridColumn column, bool layout)
		{
			if (layout)
				_LayoutDirty = true;
			if (IsInitializing || _Host == null || _Syncing)
				return;
			if (layout)
				SyncHost();
			else
			{
				DataGridViewColumn hostColumn = GetHostColumn(column);
				if (hostColumn != null)
				{
					hostColumn.HeaderText = column.Caption;
					hostColumn.Width = column.Width;
				}
			}
		}

		internal void OnColumnsChanged()
		{
			SortData.Remove(delegate(GridColumnSortInfo sort) { return !Columns.Contains(sort.Column); });
			if (_FocusedColumn != null && !Columns.Contains(_FocusedColumn))
				_FocusedColumn = null;
			_ColumnErrors.Clear();
			_LayoutDirty = true;
			if (!IsInitializing)
				SyncHost();
		}

		internal void OnOptionsChanged()
		{
			_LayoutDirty = true;
			if (!IsInitializing)
				SyncHost();
		}

		internal override void OnEndInit()
		{
			if (_DataDirty)
				BuildRows();
			SyncHost();
		}

		/// <summary>Sorts by a column; unless adding, the other sort columns are dropped (group columns stay).</summary>
		internal void SortBy(GridColumn column, ListSortDirection direction, bool add)
		{
			int groupCount = SortData.GroupCount;
			for (int i = SortData.Items.Count - 1; i >= groupCount; i--)
				if (!add || SortData.Items[i].Column == column)
					SortData.Items.RemoveAt(i);
			GridColumnSortInfo grouped = SortData.Find(column);
			if (grouped != null)
				grouped.SortOrder = direction;
			else
				SortData.Items.Add(new GridColumnSortInfo(column, direction));
			RefreshRows();
		}

		internal void ClearSorting(GridColumn column)
		{
			int groupCount = SortData.GroupCount;
			for (int i = SortData.Items.Count - 1; i >= groupCount; i--)
				if (column == null || SortData.Items[i].Column == column)
					SortData.Items.RemoveAt(i);
			RefreshRows();
		}

		internal void GroupBy(GridColumn column, bool group)
		{
			GridColumnSortInfo sort = SortData.Find(column);
			int index = sort != null ? SortData.Items.IndexOf(sort) : -1;
			if (group == (index >= 0 && index < SortData.GroupCount))
				return;
			if (sort != null)
				SortData.Items.Remove(sort);
			else
				sort = new GridColumnSortInfo(column, ListSortDirection.Ascending);
			if (group)
			{
				SortData.Items.Insert(SortData.GroupCount, sort);
				SortData.GroupCount++;
			}
			else
				SortData.GroupCount--;
			RefreshRows();
		}

		internal void ClearGrouping()
		{
			SortData.Items.RemoveRange(0, SortData.GroupCount);
			SortData.GroupCount = 0;
			RefreshRows();
		}

		/// <summary>Sets a column's filter from a pick in its filter popup.</summary>
		internal void ApplyFilter(GridColumn column, FilterItem item)
		{
			ColumnFilterInfo info = item.Value as ColumnFilterInfo ?? new ColumnFilterInfo(item.Value, item.Text);
			column.FilterInfo = info;
			if (!info.IsEmpty)
				column.MRUFilters.AddRecent(info);
			RefreshRows();
		}

		/// <summary>The distinct values of a column in the rows the other column filters pass.</summary>
		internal object[] GetFilterItems(GridColumn column)
		{
			List<GridColumn> filtered = new List<GridColumn>();
			foreach (GridColumn other in Columns)
				if (!other.FilterInfo.IsEmpty)
					filtered.Add(other);
			List<object> values = new List<object>();
			int count = _List != null ? _List.Count : 0;
			for (int i = 0; i < count; i++)
			{
				if (!Fits(i, filtered, column))
					continue;
				object value = GetListValue(i, column);
				if (value is DBNull) value = null;
				if (value != null && !values.Exists(delegate(object v) { return CompareValues(v, value) == 0; }))
					values.Add(value);
			}
			values.Sort(CompareValues);
			object[] items = new object[values.Count];
			for (int i = 0; i < values.Count; i++)
				items[i] = new FilterItem(FormatValue(column, values[i]), values[i]);
			return items;
		}

		internal int MeasureBestWidth(GridColumn column)
		{
			Font font = _Host != null ? _Host.Font : Control.DefaultFont;
			int width = TextRenderer.MeasureText(column.Caption, font).Width + 30;
			int rows = Math.Min(_DataController.Rows.Count, 200);
			for (int handle = 0; handle < rows; handle++)
				width = Math.Max(width, TextRenderer.MeasureText(GetRowCellDisplayText(handle, column), font).Width + 12);
			return Math.Min(width, 600);
		}

		#endregion

		#region Layout in the registry

		/// <summary>
		/// Only column positions and widths, sorting and grouping are written here, and of the
		/// options only RemoveOldColumns is read; column filters are not stored. DevExpress stores
		/// a column's filter with the layout by default.
		/// </summary>
		internal override void SaveLayout(RegistryKey key, OptionsLayoutGrid options)
		{
			using (RegistryKey columns = key.CreateSubKey("Columns"))
			{
				if (options.Columns.RemoveOldColumns)
					foreach (string name in columns.GetValueNames())
						columns.DeleteValue(name, false);
				foreach (GridColumn column in Columns)
					columns.SetValue(column.FieldName, column.VisibleIndex.ToString(CultureInfo.InvariantCulture) + ";" + column.Width.ToString(CultureInfo.InvariantCulture));
			}
			List<string> sort = new List<string>();
			foreach (GridColumnSortInfo info in SortData.Items)
				sort.Add(info.Column.FieldName + ";" + (info.SortOrder == ListSortDirection.Descending ? "D" : "A"));
			key.SetValue("Sort", string.Join("\n", sort.ToArray()));
			key.SetValue("GroupCount", SortData.GroupCount.ToString(CultureInfo.InvariantCulture));
		}

		internal override void RestoreLayout(RegistryKey key)
		{
			BeginInit();
			try
			{
				using (RegistryKey columns = key.OpenSubKey("Columns"))
					if (columns != null)
						foreach (string name in columns.GetValueNames())
						{
							GridColumn column = Columns[name];
							string[] parts = Convert.ToString(columns.GetValue(name)).Split(';');
							if (column == null || parts.Length < 2)
								continue;
							column.VisibleIndex = int.Parse(parts[0], CultureInfo.InvariantCulture);
							column.Width = int.Parse(parts[1], CultureInfo.InvariantCulture);
						}
				string sortText = key.GetValue("Sort") as string;
				if (sortText != null)
				{
					SortData.Items.Clear();
					foreach (string entry in sortText.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] parts = entry.Split(';');
						GridColumn column = Columns[parts[0]];
						if (column != null && SortData.Find(column) == null)
							SortData.Items.Add(new GridColumnSortInfo(column, parts.Length > 1 && parts[1] == "D" ? ListSortDirection.Descending : ListSortDirection.Ascending));
					}
					SortData.GroupCount = Math.Min(SortData.Items.Count, int.Parse(Convert.ToString(key.GetValue("GroupCount", "0")), CultureInfo.InvariantCulture));
				}
				_LayoutDirty = true;
				_DataDirty = true;
			}
			finally
			{
				EndInit();
			}
		}

		#endregion

		#region The grid's DataGridView

		internal void Attach(GridHost host)
		{
			_Host = host;
			_LayoutDirty = true;
		}

		internal void Detach()
		{
			CancelEditor();
			UnhookData();
			if (_Host != null)
			{
				_Syncing = true;
				try
				{
					_Host.Columns.Clear();
				}
				finally
				{
					_Syncing = false;
				}
			}
			_Host = null;
		}

		internal bool IsAttached { get { return _Host != null; } }

		/// <summary>Runs a step of the DataGridView that resets its current cell, then puts the focused cell back.</summary>
		internal void KeepFocus(MethodInvoker action)
		{
			bool syncing = _Syncing;
			_Syncing = true;
			try
			{
				action();
			}
			finally
			{
				_Syncing = syncing;
			}
			MoveHostCell();
		}

		/// <summary>The handle of the row shown at a DataGridView row index.</summary>
		internal int DisplayHandle(int rowIndex)
		{
			return rowIndex >= 0 && rowIndex < _DisplayRows.Count ? _DisplayRows[rowIndex] : InvalidRowHandle;
		}

		internal int DisplayIndex(int rowHandle)
		{
			return _DisplayRows.IndexOf(rowHandle);
		}

		internal GridColumn HostColumnAt(int columnIndex)
		{
			return _Host != null && columnIndex >= 0 && columnIndex < _Host.Columns.Count ? _Host.Columns[columnIndex].Tag as GridColumn : null;
		}

		private DataGridViewColumn GetHostColumn(GridColumn column)
		{
			if (_Host != null && column != null)
				foreach (DataGridViewColumn hostColumn in _Host.Columns)
					if (hostColumn.Tag == column)
						return hostColumn;
			return null;
		}

		/// <summary>Brings the DataGridView's columns, rows and options in line with the view.</summary>
		internal void SyncHost()
		{
			if (_Host == null || IsInitializing)
				return;
			CancelEditor();
			_Syncing = true;
			try
			{
				ApplyHostOptions(_Host);
				if (_LayoutDirty)
				{
					_LayoutDirty = false;
					_Host.Columns.Clear();
					foreach (GridColumn column in GetVisibleColumnList())
						_Host.Columns.Add(CreateHostColumn(column));
				}
				int rowCount = _Host.Columns.Count > 0 ? _DisplayRows.Count : 0;
				if (_Host.RowCount != rowCount)
					_Host.RowCount = rowCount;
				_Host.Invalidate();
			}
			finally
			{
				_Syncing = false;
			}
			// A focused data row follows the CurrencyManager; a focused group row stays while it is shown.
			int managerHandle = _Manager != null && _Manager.Position >= 0 ? _DataController.GetRowHandle(_Manager.Position) : -1;
			bool focusedShown = DisplayIndex(_FocusedRowHandle) >= 0;
			if (managerHandle >= 0 && DisplayIndex(managerHandle) >= 0 && (!focusedShown || _FocusedRowHandle >= 0))
				_FocusedRowHandle = managerHandle;
			else if (!focusedShown)
				_FocusedRowHandle = _DisplayRows.Count > 0 ? _DisplayRows[0] : InvalidRowHandle;
			MoveHostCell();
			PushPosition();
		}

		internal virtual void ApplyHostOptions(DataGridView host)
		{
			host.MultiSelect = _OptionsSelection.MultiSelect;
			host.ReadOnly = !_OptionsBehavior.Editable;
		}

		private DataGridViewColumn CreateHostColumn(GridColumn column)
		{
			Type type = GetColumnType(column);
			DataGridViewColumn hostColumn = column.ColumnEdit == null && (type == typeof(bool) || type == typeof(bool?))
				? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewColumn(new GridCell());
			hostColumn.Tag = column;
			hostColumn.Name = column.FieldName;
			hostColumn.HeaderText = column.Caption;
			hostColumn.Width = column.Width;
			hostColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
			hostColumn.ReadOnly = !CanEditColumn(column);
			hostColumn.ToolTipText = GetColumnToolTip(column);
			hostColumn.HeaderCell.Style.Padding = new Padding(0, 0, GridHost.FilterSignWidth + 11, 0);
			if (type != null && type != typeof(string) && (type.IsPrimitive || type == typeof(decimal)) && type != typeof(bool))
				hostColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			ApplyAppearance(hostColumn.DefaultCellStyle, column.AppearanceCell);
			return hostColumn;
		}

		internal virtual string GetColumnToolTip(GridColumn column)
		{
			return column.Caption;
		}

		/// <summary>Applies the colours, font and text options an appearance says to use.</summary>
		private static void ApplyAppearance(DataGridViewCellStyle style, AppearanceObject appearance)
		{
			if (appearance.Options.UseBackColor && !appearance.BackColor.IsEmpty)
				style.BackColor = appearance.BackColor;
			if (appearance.Options.UseForeColor && !appearance.ForeColor.IsEmpty)
				style.ForeColor = appearance.ForeColor;
			if (appearance.Options.UseFont && appearance.Font != null)
				style.Font = appearance.Font;
			if (!appearance.Options.UseTextOptions)
				return;
			TextOptions options = appearance.TextOptions;
			if (options.WordWrap != WordWrap.Default)
				style.WrapMode = options.WordWrap == WordWrap.Wrap ? DataGridViewTriState.True : DataGridViewTriState.False;
			if (options.HAlignment == HorzAlignment.Default && options.VAlignment == VertAlignment.Default)
				return;
			int column = options.HAlignment == HorzAlignment.Center ? 1 : options.HAlignment == HorzAlignment.Far ? 2
				: options.HAlignment == HorzAlignment.Near ? 0 : AlignmentColumn(style.Alignment);
			int row = options.VAlignment == VertAlignment.Top ? 0 : options.VAlignment == VertAlignment.Bottom ? 2 : 1;
			DataGridViewContentAlignment[] alignments = {
				DataGridViewContentAlignment.TopLeft, DataGridViewContentAlignment.TopCenter, DataGridViewContentAlignment.TopRight,
				DataGridViewContentAlignment.MiddleLeft, DataGridViewContentAlignment.MiddleCenter, DataGridViewContentAlignment.MiddleRight,
				DataGridViewContentAlignment.BottomLeft, DataGridViewContentAlignment.BottomCenter, DataGridViewContentAlignment.BottomRight };
			style.Alignment = alignments[row * 3 + column];
		}

		private static int AlignmentColumn(DataGridViewContentAlignment alignment)
		{
			switch (alignment)
			{
				case DataGridViewContentAlignment.TopCenter:
				case DataGridViewContentAlignment.MiddleCenter:
				case DataGridViewContentAlignment.BottomCenter:
					return 1;
				case DataGridViewContentAlignment.TopRight:
				case DataGridViewContentAlignment.MiddleRight:
				case DataGridViewContentAlignment.BottomRight:
					return 2;
			}
			return 0;
		}

		internal void InvalidateRow(int rowHandle)
		{
			int index = DisplayIndex(rowHandle);
			if (_Host != null && index >= 0 && index < _Host.RowCount)
				_Host.InvalidateRow(index);
		}

		internal void SetFocusedRow(int rowHandle, bool pushPosition)
		{
			if (rowHandle == InvalidRowHandle)
				return;
			if (rowHandle >= 0)
			{
				if (rowHandle >= _DataController.Rows.Count)
					return;
				if (ExpandGroupsOf(rowHandle))
					SyncHost();
			}
			else if (GetGroup(rowHandle) == null)
				return;
			_FocusedRowHandle = rowHandle;
			MoveHostCell();
			if (pushPosition)
				PushPosition();
		}

		/// <summary>Moves the DataGridView's current cell to the focused row and column.</summary>
		private void MoveHostCell()
		{
			if (_Host == null || _Syncing || _Host.Columns.Count == 0)
				return;
			int rowIndex = DisplayIndex(_FocusedRowHandle);
			if (rowIndex < 0 || rowIndex >= _Host.RowCount)
				return;
			DataGridViewColumn hostColumn = GetHostColumn(_FocusedColumn);
			int columnIndex = hostColumn != null ? hostColumn.Index : Math.Max(_Host.CurrentCellAddress.X, 0);
			if (_Host.CurrentCellAddress.X == columnIndex && _Host.CurrentCellAddress.Y == rowIndex)
				return;
			List<int> selected = _OptionsSelection.MultiSelect ? GetSelectedDisplayRows() : null;
			_MovingCell = true;
			try
			{
				_Host.CurrentCell = _Host[columnIndex, rowIndex];
			}
			catch (InvalidOperationException)
			{
			}
			finally
			{
				_MovingCell = false;
			}
			if (selected != null)
				foreach (int index in selected)
					_Host.Rows[index].Selected = true;
		}

		private List<int> GetSelectedDisplayRows()
		{
			List<int> rows = new List<int>();
			if (_Host != null)
				foreach (DataGridViewRow row in _Host.SelectedRows)
					rows.Add(row.Index);
			rows.Sort();
			return rows;
		}

		/// <summary>The handles of the selected data rows in shown order, or the focused row in single selection.</summary>
		internal int[] GetSelectedHandles()
		{
			List<int> handles = new List<int>();
			if (_Host != null && _OptionsSelection.MultiSelect)
			{
				foreach (int index in GetSelectedDisplayRows())
					if (DisplayHandle(index) >= 0)
						handles.Add(DisplayHandle(index));
			}
			else if (_FocusedRowHandle >= 0)
				handles.Add(_FocusedRowHandle);
			return handles.ToArray();
		}

		internal void SelectHandle(int rowHandle, bool selected)
		{
			int index = DisplayIndex(rowHandle);
			if (_Host != null && index >= 0 && index < _Host.RowCount)
				_Host.Rows[index].Selected = selected;
		}

		internal void ClearHostSelection()
		{
			if (_Host != null)
				_Host.ClearSelection();
		}

		internal void MakeVisible(int rowHandle)
		{
			if (rowHandle >= 0 && ExpandGroupsOf(rowHandle))
				SyncHost();
			int index = DisplayIndex(rowHandle);
			if (_Host == null || index < 0 || index >= _Host.RowCount)
				return;
			int first = _Host.FirstDisplayedScrollingRowIndex;
			if (first < 0 || index < first || index >= first + _Host.DisplayedRowCount(false))
			{
				try
				{
					_Host.FirstDisplayedScrollingRowIndex = index;
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		internal override BaseHitInfo CalcHitInfoCore(Point pt)
		{
			GridHitInfo info = new GridHitInfo();
			if (_Host == null || GridControl == null)
				return info;
			Point point = _Host.PointToClient(GridControl.PointToScreen(pt));
			DataGridView.HitTestInfo hit = _Host.HitTest(point.X, point.Y);
			info.Column = HostColumnAt(hit.ColumnIndex);
			info.RowHandle = DisplayHandle(hit.RowIndex);
			bool inRow = hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader;
			info.InRow = inRow && info.RowHandle != InvalidRowHandle;
			info.InRowCell = hit.Type == DataGridViewHitTestType.Cell && info.RowHandle >= 0;
			info.InColumn = hit.Type == DataGridViewHitTestType.ColumnHeader;
			return info;
		}

		internal void HostCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			int handle = DisplayHandle(e.RowIndex);
			if (handle >= 0)
				e.Value = GetRowCellValue(handle, HostColumnAt(e.ColumnIndex));
		}

		internal void HostCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			GridColumn column = HostColumnAt(e.ColumnIndex);
			int handle = DisplayHandle(e.RowIndex);
			if (column == null || e.RowIndex < 0)
				return;
			e.FormattingApplied = true;
			if (handle < 0)
			{
				e.Value = _Host.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn ? (object)false : string.Empty;
				return;
			}
			if (_Host.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
				e.Value = e.Value is bool ? e.Value : false;
			else
			{
				string text = GetRowCellDisplayText(handle, column);
				RepositoryItemTextEdit textItem = column.ColumnEdit as RepositoryItemTextEdit;
				if (textItem != null && textItem.PasswordChar != '\0')
					text = new string(textItem.PasswordChar, text.Length);
				e.Value = text;
			}
			AppearanceObject appearance = new AppearanceObject();
			RaiseRowCellStyle(handle, column, appearance);
			ApplyAppearance(e.CellStyle, appearance);
		}

		internal virtual void RaiseRowCellStyle(int rowHandle, GridColumn column, AppearanceObject appearance)
		{
		}

		internal void HostCellErrorTextNeeded(DataGridViewCellErrorTextNeededEventArgs e)
		{
			string text;
			GridColumn column = HostColumnAt(e.ColumnIndex);
			if (column != null && DisplayHandle(e.RowIndex) == _FocusedRowHandle && _ColumnErrors.TryGetValue(column, out text))
				e.ErrorText = text;
		}

		/// <summary>Group rows are painted across the whole row: an expand sign, then the group text.</summary>
		internal void HostCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex < 0 || DisplayHandle(e.RowIndex) >= 0)
				return;
			bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
			using (Brush brush = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : SystemColors.Control))
				e.Graphics.FillRectangle(brush, e.CellBounds);
			e.Handled = true;
		}

		internal void HostRowPostPaint(DataGridViewRowPostPaintEventArgs e)
		{
			int handle = DisplayHandle(e.RowIndex);
			GroupRow group = GetGroup(handle);
			if (group == null)
				return;
			bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
			int left = e.RowBounds.Left + (_Host.RowHeadersVisible ? _Host.RowHeadersWidth : 0) - _Host.HorizontalScrollingOffset + 4 + group.Level * 16;
			Rectangle sign = new Rectangle(left, e.RowBounds.Top + (e.RowBounds.Height - 9) / 2, 9, 9);
			Color color = selected ? _Host.DefaultCellStyle.SelectionForeColor : SystemColors.ControlText;
			using (Pen pen = new Pen(color))
			{
				e.Graphics.DrawRectangle(pen, sign);
				e.Graphics.DrawLine(pen, sign.Left + 2, sign.Top + 4, sign.Right - 2, sign.Top + 4);
				if (!group.Expanded)
					e.Graphics.DrawLine(pen, sign.Left + 4, sign.Top + 2, sign.Left + 4, sign.Bottom - 2);
			}
			Rectangle text = new Rectangle(sign.Right + 6, e.RowBounds.Top, Math.Max(0, e.RowBounds.Right - sign.Right - 6), e.RowBounds.Height);
			using (Font bold = new Font(_Host.Font, FontStyle.Bold))
				TextRenderer.DrawText(e.Graphics, GetGroupText(handle), bold, text, color,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
		}

		internal void HostCurrentCellChanged()
		{
			if (_Syncing || _MovingCell || _Host == null)
				return;
			Point address = _Host.CurrentCellAddress;
			if (address.Y < 0)
				return;
			int handle = DisplayHandle(address.Y);
			GridColumn column = HostColumnAt(address.X);
			if (column != null)
				_FocusedColumn = column;
			if (handle == _FocusedRowHandle)
				return;
			if (_RowModified && handle != _ModifiedRowHandle && !ValidateModifiedRow())
			{
				int back = _ModifiedRowHandle;
				if (_Host.IsHandleCreated)
					_Host.BeginInvoke((MethodInvoker)delegate { SetFocusedRow(back, true); });
				return;
			}
			_FocusedRowHandle = handle;
			_ColumnErrors.Clear();
			PushPosition();
		}

		/// <summary>Raises ValidateRow for the changed row; false when the user keeps correcting it.</summary>
		private bool ValidateModifiedRow()
		{
			ValidateRowEventArgs e = new ValidateRowEventArgs(_ModifiedRowHandle, GetRow(_ModifiedRowHandle));
			_ColumnErrors.Clear();
			if (ValidateRow != null)
				ValidateRow(this, e);
			if (e.Valid)
			{
				_RowModified = false;
				return true;
			}
			InvalidateRow(_ModifiedRowHandle);
			string text = e.ErrorText;
			if (string.IsNullOrEmpty(text))
				text = string.Join(Environment.NewLine, new List<string>(_ColumnErrors.Values).ToArray());
			if (AskToCorrect(text))
				return false;
			if (_Manager != null)
				_Manager.CancelCurrentEdit();
			_RowModified = false;
			_ColumnErrors.Clear();
			InvalidateRow(_ModifiedRowHandle);
			return true;
		}

		private bool AskToCorrect(string errorText)
		{
			string text = string.IsNullOrEmpty(errorText) ? CorrectValueQuestion : errorText + Environment.NewLine + Environment.NewLine + CorrectValueQuestion;
			return MessageBox.Show(_Host != null ? _Host.FindForm() : null, text, "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes;
		}

		internal void HostCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			int handle = DisplayHandle(e.RowIndex);
			GridColumn column = HostColumnAt(e.ColumnIndex);
			if (handle < 0 || !CanEditColumn(column))
			{
				e.Cancel = true;
				return;
			}
			_Editing = true;
			_DiscardEdit = false;
			_PostPending = false;
			_EditColumn = column;
			_EditStartValue = NullOf(GetRowCellValue(handle, column));
		}

		/// <summary>Gives the DataGridView's editing control the column's repository item and the cell's value.</summary>
		internal void HostInitEditor(Control editingControl)
		{
			BaseEdit edit = editingControl as BaseEdit;
			if (edit == null || !_Editing)
				return;
			RepositoryItem item = GetColumnItem(_EditColumn);
			edit.Item = item;
			((IDataGridViewEditingControl)edit).EditingControlFormattedValue = item.ToEditValue(_EditStartValue);
		}

		internal void HostCellValidating(DataGridViewCellValidatingEventArgs e)
		{
			if (!_Editing || _DiscardEdit)
				return;
			BaseEdit edit = _Host.EditingControl as BaseEdit;
			if (edit != null && !edit.DoValidate())
			{
				e.Cancel = true;
				return;
			}
			object value;
			try
			{
				value = GetColumnItem(_EditColumn).FromEditValue(e.FormattedValue, GetColumnType(_EditColumn));
			}
			catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is InvalidCastException
				|| ex is OverflowException || ex is ArgumentException)
			{
				e.Cancel = AskToCorrect("Invalid value");
				_PostPending = false;
				return;
			}
			_PostPending = !Equals(NullOf(value), _EditStartValue);
			if (!_PostPending)
				return;
			BaseContainerValidateEditorEventArgs validate = new BaseContainerValidateEditorEventArgs(value);
			if (ValidatingEditor != null)
				ValidatingEditor(this, validate);
			if (!validate.Valid)
			{
				_PostPending = false;
				e.Cancel = AskToCorrect(validate.ErrorText);
				return;
			}
			_PendingValue = validate.Value;
		}

		internal void HostCellValuePushed(DataGridViewCellValueEventArgs e)
		{
			if (!_PostPending)
				return;
			_PostPending = false;
			SetRowCellValue(DisplayHandle(e.RowIndex), HostColumnAt(e.ColumnIndex), _PendingValue);
			_EditStartValue = NullOf(_PendingValue);
		}

		internal void HostCellEndEdit()
		{
			if (!_Editing)
				return;
			_Editing = false;
			bool discarded = _DiscardEdit;
			_DiscardEdit = false;
			if (!discarded && HiddenEditor != null)
				HiddenEditor(this, EventArgs.Empty);
		}

		/// <summary>A check box cell posts its value as soon as it is clicked.</summary>
		internal void HostCheckBoxChanged()
		{
			if (_Editing && _Host.CurrentCell is DataGridViewCheckBoxCell)
				_Host.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		private static object NullOf(object value)
		{
			return value is DBNull ? null : value;
		}

		/// <summary>Closes an open editor without writing its value, as when the rows are rebuilt.</summary>
		private void CancelEditor()
		{
			if (_Host == null || !_Host.IsCurrentCellInEditMode)
				return;
			_DiscardEdit = true;
			_PostPending = false;
			_Host.CancelEdit();
			_Host.EndEdit();
			_Editing = false;
			_DiscardEdit = false;
		}

		internal override void PostEditorCore(bool close)
		{
			if (_Host == null || !_Host.IsCurrentCellInEditMode)
				return;
			if (close)
				_Host.EndEdit();
			else
				_Host.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		internal override void UpdateCurrentRowCore()
		{
			PostEditorCore(true);
			if (_RowModified && !ValidateModifiedRow())
				return;
			if (_Manager != null)
				_Manager.EndCurrentEdit();
		}

		internal void HostCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			_EditorOpenedByClick = false;
			_ClickOnCurrentCell = e.Button == MouseButtons.Left && e.RowIndex >= 0 && e.RowIndex == _Host.CurrentCellAddress.Y && e.ColumnIndex == _Host.CurrentCellAddress.X;
			if (e.RowIndex < 0 || e.ColumnIndex < 0)
				return;
			int handle = DisplayHandle(e.RowIndex);
			GroupRow group = GetGroup(handle);
			if (e.Button == MouseButtons.Left && group != null)
				SetGroupExpanded(handle, !group.Expanded);
			else if (e.Button == MouseButtons.Right && handle != InvalidRowHandle && !_Host.Rows[e.RowIndex].Selected)
			{
				_FocusedColumn = HostColumnAt(e.ColumnIndex) ?? _FocusedColumn;
				SetFocusedRow(handle, true);
			}
		}

		/// <summary>A click on the focused cell opens its editor; a click on its button edge also presses the button.</summary>
		internal void HostCellClick(DataGridViewCellEventArgs e)
		{
			if (!_ClickOnCurrentCell || _Host.IsCurrentCellInEditMode || !CanEditColumn(HostColumnAt(e.ColumnIndex)) || DisplayHandle(e.RowIndex) < 0)
				return;
			Point mouse = _Host.PointToClient(Control.MousePosition);
			Rectangle cell = _Host.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
			if (!_Host.BeginEdit(false))
				return;
			_EditorOpenedByClick = true;
			ButtonEdit buttonEdit = _Host.EditingControl as ButtonEdit;
			if (buttonEdit != null && mouse.X >= cell.Right - 18 && _Host.IsHandleCreated)
				_Host.BeginInvoke((MethodInvoker)delegate
				{
					if (_Host != null && _Host.EditingControl == buttonEdit)
						buttonEdit.OnButtonClick(new EditorButton(ButtonPredefines.Ellipsis));
				});
		}

		internal void HostClick(EventArgs e)
		{
			RaiseClick(e);
		}

		internal void HostDoubleClick(EventArgs e)
		{
			if (_EditorOpenedByClick || _Host.IsCurrentCellInEditMode)
				return;
			RaiseDoubleClick(e);
		}

		internal void HostMouseUp(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right || GridControl == null)
				return;
			Point point = GridControl.PointToClient(_Host.PointToScreen(e.Location));
			GridHitInfo hit = (GridHitInfo)CalcHitInfoCore(point);
			if (OnShowGridMenu(hit, point) && hit.InColumn && hit.Column != null)
				ShowColumnMenu(hit.Column, e.Location);
		}

		/// <summary>Raises the view's menu event; true when the grid's own menu may show.</summary>
		internal virtual bool OnShowGridMenu(GridHitInfo hit, Point point)
		{
			return true;
		}

		private void ShowColumnMenu(GridColumn column, Point location)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.Items.Add("Sort Ascending", null, delegate { SortBy(column, ListSortDirection.Ascending, false); });
			menu.Items.Add("Sort Descending", null, delegate { SortBy(column, ListSortDirection.Descending, false); });
			if (SortData.Find(column) != null)
				menu.Items.Add("Clear Sorting", null, delegate { ClearSorting(column); });
			menu.Items.Add(new ToolStripSeparator());
			bool grouped = SortData.IndexOf(column) >= 0 && SortData.IndexOf(column) < SortData.GroupCount;
			menu.Items.Add(grouped ? "UnGroup" : "Group By This Column", null, delegate { GroupBy(column, !grouped); });
			if (SortData.GroupCount > 0)
				menu.Items.Add("Clear Grouping", null, delegate { ClearGrouping(); });
			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add("Best Fit", null, delegate { column.Width = MeasureBestWidth(column); });
			menu.Closed += delegate { _Host.BeginInvoke((MethodInvoker)delegate { menu.Dispose(); }); };
			menu.Show(_Host, location);
		}

		/// <summary>A click on a header sorts by its column (Ctrl clears it); a click on its filter sign opens the filter popup.</summary>
		internal void HostColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			GridColumn column = HostColumnAt(e.ColumnIndex);
			if (e.Button != MouseButtons.Left || column == null)
				return;
			if (e.X >= _Host.Columns[e.ColumnIndex].Width - GridHost.FilterSignWidth)
			{
				ShowFilterPopup(column, e.ColumnIndex);
				return;
			}
			if ((Control.ModifierKeys & Keys.Control) != 0)
			{
				ClearSorting(column);
				return;
			}
			GridColumnSortInfo sort = SortData.Find(column);
			SortBy(column, sort != null && sort.SortOrder == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending,
				(Control.ModifierKeys & Keys.Shift) != 0);
		}

		private void ShowFilterPopup(GridColumn column, int hostColumnIndex)
		{
			ColumnFilterPopup popup = CreateFilterPopup(column, _Host, this);
			if (popup == null)
				return;
			popup.InitData(GetFilterItems(column));
			Rectangle header = _Host.GetCellDisplayRectangle(hostColumnIndex, -1, false);
			popup.Show(_Host, new Point(header.Left, header.Bottom));
		}

		internal bool IsColumnFiltered(int hostColumnIndex)
		{
			GridColumn column = HostColumnAt(hostColumnIndex);
			return column != null && !column.FilterInfo.IsEmpty;
		}

		/// <summary>How a column is sorted: None, Ascending or Descending.</summary>
		internal SortOrder GetColumnSortOrder(int hostColumnIndex)
		{
			GridColumnSortInfo sort = SortData.Find(HostColumnAt(hostColumnIndex));
			return sort == null ? SortOrder.None : sort.SortOrder == ListSortDirection.Descending ? SortOrder.Descending : SortOrder.Ascending;
		}

		/// <summary>The view's keys: KeyDown first goes to the handlers; true when the DataGridView must not act on the key.</summary>
		internal bool HostKeyDown(KeyEventArgs e)
		{
			RaiseKeyDown(e);
			if (!e.Handled && GridControl != null)
				GridControl.RaiseKeyDown(e);
			if (e.Handled)
				return true;
			GroupRow group = GetGroup(_FocusedRowHandle);
			if (group != null && (e.KeyCode == Keys.Right || e.KeyCode == Keys.Add || e.KeyCode == Keys.Left || e.KeyCode == Keys.Subtract))
			{
				SetGroupExpanded(_FocusedRowHandle, e.KeyCode == Keys.Right || e.KeyCode == Keys.Add);
				return true;
			}
			if (e.KeyCode == Keys.Enter && e.Modifiers == Keys.None)
			{
				if (_FocusedRowHandle >= 0 && CanEditColumn(_FocusedColumn))
					_Host.BeginEdit(true);
				return true;
			}
			return false;
		}

		/// <summary>Typing in a view that is not edited moves to the first row whose focused cell starts with the typed text.</summary>
		internal void HostKeyPress(KeyPressEventArgs e)
		{
			if (!_OptionsBehavior.AllowIncrementalSearch || char.IsControl(e.KeyChar) || _FocusedColumn == null
				|| _Host.IsCurrentCellInEditMode || CanEditColumn(_FocusedColumn))
				return;
			if ((DateTime.Now - _SearchTime).TotalSeconds > 1.5)
				_SearchText = string.Empty;
			_SearchTime = DateTime.Now;
			_SearchText += e.KeyChar;
			for (int handle = 0; handle < _DataController.Rows.Count; handle++)
				if (GetRowCellDisplayText(handle, _FocusedColumn).StartsWith(_SearchText, StringComparison.CurrentCultureIgnoreCase))
				{
					SetFocusedRow(handle, true);
					MakeVisible(handle);
					break;
				}
			e.Handled = true;
		}

		internal void HostColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			GridColumn column = e.Column.Tag as GridColumn;
			if (!_Syncing && column != null && column.Width != e.Column.Width)
			{
				_Syncing = true;
				try
				{
					column.Width = e.Column.Width;
				}
				finally
				{
					_Syncing = false;
				}
			}
		}

		internal void HostColumnDisplayIndexChanged()
		{
			if (_Syncing || _Host == null)
				return;
			_Syncing = true;
			try
			{
				foreach (DataGridViewColumn hostColumn in _Host.Columns)
					((GridColumn)hostColumn.Tag).VisibleIndex = hostColumn.DisplayIndex;
			}
			finally
			{
				_Syncing = false;
			}
		}

		#endregion
	}
}
