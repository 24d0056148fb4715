// Stand-in for the DevExpress WinForms controls, which no registry serves: the columns of a grid view.
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
	public class OptionsColumn
	{
		private readonly GridColumn _Column;
		private bool _ReadOnly;

		internal OptionsColumn(GridColumn column)
		{
			_Column = column;
		}

		public bool ReadOnly
		{
			get { return _ReadOnly; }
			set { _ReadOnly = value; _Column.OnChanged(true); }
		}
	}

	public class GridSummaryItem
	{
		public DevExpress.Data.SummaryItemType SummaryType { get; set; }
	}

	/// <summary>A column filter: the rows whose cell value equals Value. An empty filter passes every row.</summary>
	public class ColumnFilterInfo
	{
		/// <summary>
		/// DevExpress's ColumnFilterInfo can also carry a filter string or criteria; this stub
		/// keeps only one value, matched by equality.
		/// </summary>
		private readonly object _Value;
		private readonly string _DisplayText;
		private readonly bool _IsEmpty;

		internal ColumnFilterInfo()
		{
			_IsEmpty = true;
			_DisplayText = string.Empty;
		}

		internal ColumnFilterInfo(object value, string displayText)
		{
			_Value = value;
			_DisplayText = displayText;
		}

		public object Value { get { return _Value; } }
		internal bool IsEmpty { get { return _IsEmpty; } }

		public string GetValueDisplayText()
		{
			return _DisplayText;
		}

		/// <summary>True when a cell value passes the filter; numbers of different types compare by value.</summary>
		internal bool Fits(object cellValue)
		{
			if (_IsEmpty)
				return true;
			if (cellValue is DBNull) cellValue = null;
			object value = _Value is DBNull ? null : _Value;
			if (value == null || cellValue == null)
				return value == null && cellValue == null;
			if (value.Equals(cellValue))
				return true;
			try
			{
				return value is IConvertible && cellValue is IConvertible
					&& Convert.ChangeType(value, cellValue.GetType(), System.Globalization.CultureInfo.InvariantCulture).Equals(cellValue);
			}
			catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
			{
				return false;
			}
		}

		public override bool Equals(object obj)
		{
			ColumnFilterInfo other = obj as ColumnFilterInfo;
			return other != null && other._IsEmpty == _IsEmpty && Equals(other._Value, _Value);
		}

		public override int GetHashCode()
		{
			return _Value == null ? 0 : _Value.GetHashCode();
		}

		public override string ToString()
		{
			return _DisplayText;
		}
	}

	/// <summary>The filters last applied to a column, newest first.</summary>
	public class ColumnFilterInfoCollection : IEnumerable
	{
		internal const int Capacity = 10;
		private readonly ArrayList _List = new ArrayList();

		public int Count { get { return _List.Count; } }

		internal void AddRecent(ColumnFilterInfo info)
		{
			_List.Remove(info);
			_List.Insert(0, info);
			if (_List.Count > Capacity)
				_List.RemoveAt(_List.Count - 1);
		}

		public IEnumerator GetEnumerator()
		{
			return _List.GetEnumerator();
		}
	}

	/// <summary>
	/// A column of a view: FieldName names the property of the list's rows it shows, Caption its
	/// header. It is shown when Visible, in the order of VisibleIndex; ColumnEdit edits its cells.
	/// </summary>
	public class GridColumn : Component
	{
		private string _Caption = string.Empty;
		private string _FieldName = string.Empty;
		private int _VisibleIndex = -1;
		private int _Width = 75;
		private RepositoryItem _ColumnEdit;
		private ColumnFilterInfo _FilterInfo = new ColumnFilterInfo();
		private readonly OptionsColumn _OptionsColumn;
		private readonly FormatInfo _DisplayFormat = new FormatInfo();
		private readonly AppearanceObject _AppearanceCell = new AppearanceObject();
		private readonly GridSummaryItem _SummaryItem = new GridSummaryItem();
		private readonly ColumnFilterInfoCollection _MRUFilters = new ColumnFilterInfoCollection();

		public GridColumn()
		{
			_OptionsColumn = new OptionsColumn(this);
		}

		/// <summary>The view whose Columns hold this column.</summary>
		internal ColumnView View { get; set; }

		public string Name { get; set; }

		public string Caption
		{
			get { return _Caption; }
			set { _Caption = value ?? string.Empty; OnChanged(false); }
		}

		public string FieldName
		{
			get { return _FieldName; }
			set { _FieldName = value ?? string.Empty; OnChanged(true); }
		}

		public bool Visible
		{
			get { return _VisibleIndex >= 0; }
			set
			{
				if (value == Visible)
					return;
				VisibleIndex = value ? (View != null ? View.NextVisibleIndex() : 0) : -1;
			}
		}

		public int VisibleIndex
		{
			get { return _VisibleIndex; }
			set { _VisibleIndex = value < 0 ? -1 : value; OnChanged(true); }
		}

		public int Width
		{
			get { return _Width; }
			set { _Width = Math.Max(value, 5); OnChanged(false); }
		}

		/// <summary>True when the cells cannot be edited: set so, or the row property cannot be written.</summary>
		public bool ReadOnly
		{
			get { return _OptionsColumn.ReadOnly || (View != null && View.IsPropertyReadOnly(this)); }
		}

		public OptionsColumn OptionsColumn { get { return _OptionsColumn; } }
		public FormatInfo DisplayFormat { get { return _DisplayFormat; } }
		public ColumnSortMode SortMode { get; set; }
		public ColumnFilterMode FilterMode { get; set; }
		public AppearanceObject AppearanceCell { get { return _AppearanceCell; } }
		public GridSummaryItem SummaryItem { get { return _SummaryItem; } }
		public ColumnFilterInfoCollection MRUFilters { get { return _MRUFilters; } }

		public RepositoryItem ColumnEdit
		{
			get { return _ColumnEdit; }
			set { _ColumnEdit = value; OnChanged(true); }
		}

		public ColumnFilterInfo FilterInfo
		{
			get { return _FilterInfo; }
			internal set { _FilterInfo = value ?? new ColumnFilterInfo(); }
		}

		internal void OnChanged(bool layout)
		{
			if (View != null)
				View.OnColumnChanged(this, layout);
		}

		public override string ToString()
		{
			return _Caption.Length > 0 ? _Caption : _FieldName;
		}
	}

	public class GridColumnCollection : CollectionBase
	{
		private readonly ColumnView _View;

		internal GridColumnCollection(ColumnView view)
		{
			_View = view;
		}

		public GridColumn this[int index] { get { return (GridColumn)InnerList[index]; } }

		/// <summary>The column showing the field; null when there is none.</summary>
		public GridColumn this[string fieldName]
		{
			get
			{
				foreach (GridColumn column in InnerList)
					if (column.FieldName == fieldName)
						return column;
				return null;
			}
		}

		public void Add(GridColumn column)
		{
			List.Add(column);
		}

		internal void AddInternal(GridColumn column)
		{
			InnerList.Add(column);
		}

		internal bool Contains(GridColumn column)
		{
			return InnerList.Contains(column);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (_View != null)
			{
				((GridColumn)value).View = _View;
				_View.OnColumnsChanged();
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (_View != null)
			{
				((GridColumn)value).View = null;
				_View.OnColumnsChanged();
			}
		}

		protected override void OnClear()
		{
			if (_View != null)
				foreach (GridColumn column in InnerList)
					column.View = null;
		}

		protected override void OnClearComplete()
		{
			if (_View != null)
				_View.OnColumnsChanged();
		}
	}
}
