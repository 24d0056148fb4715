// Stand-in for the DevExpress WinForms controls, which no registry serves: the grid view, the banded view and the card view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
	public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

	public class GridMenuEventArgs : EventArgs
	{
		private readonly GridHitInfo _HitInfo;
		private readonly Point _Point;

		internal GridMenuEventArgs(GridHitInfo hitInfo, Point point)
		{
			_HitInfo = hitInfo;
			_Point = point;
			Allow = true;
		}

		/// <summary>Whether the grid shows its own menu (for a column header) after the handlers.</summary>
		public bool Allow { get; set; }
		public GridHitInfo HitInfo { get { return _HitInfo; } }
		/// <summary>The clicked point in the grid control's client coordinates.</summary>
		public Point Point { get { return _Point; } }
	}

	public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

	public class RowCellStyleEventArgs : EventArgs
	{
		private readonly int _RowHandle;
		private readonly GridColumn _Column;
		private readonly AppearanceObject _Appearance;

		internal RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance)
		{
			_RowHandle = rowHandle;
			_Column = column;
			_Appearance = appearance;
		}

		public int RowHandle { get { return _RowHandle; } }
		public GridColumn Column { get { return _Column; } }
		/// <summary>The cell's appearance; the values whose Options.Use* flag is set are applied.</summary>
		public AppearanceObject Appearance { get { return _Appearance; } }
	}

	/// <summary>An entry of a column filter popup: the text shown and the value or ColumnFilterInfo it stands for.</summary>
	public class FilterItem
	{
		public FilterItem(string text, object value)
		{
			Text = text;
			Value = value;
		}

		public object Value { get; set; }
		public string Text { get; set; }

		public override string ToString()
		{
			return Text;
		}
	}

	public class GridOptionsView
	{
		private readonly GridView _View;
		private bool _ColumnAutoWidth = true;
		private bool _RowAutoHeight;

		internal GridOptionsView(GridView view)
		{
			_View = view;
		}

		public bool ColumnAutoWidth
		{
			get { return _ColumnAutoWidth; }
			set { _ColumnAutoWidth = value; _View.OnOptionsChanged(); }
		}

		public bool RowAutoHeight
		{
			get { return _RowAutoHeight; }
			set { _RowAutoHeight = value; _View.OnOptionsChanged(); }
		}
	}

	public class GridOptionsCustomization
	{
		private readonly GridView _View;
		private bool _AllowRowSizing;

		internal GridOptionsCustomization(GridView view)
		{
			_View = view;
		}

		public bool AllowRowSizing
		{
			get { return _AllowRowSizing; }
			set { _AllowRowSizing = value; _View.OnOptionsChanged(); }
		}
	}

	public class GridOptionsPrint
	{
		private bool _AutoWidth = true;

		/// <summary>Whether printed columns are scaled to the page width.</summary>
		public bool AutoWidth
		{
			get { return _AutoWidth; }
			set { _AutoWidth = value; }
		}
	}

	public class GridOptionsMenu
	{
		public bool EnableGroupPanelMenu { get; set; } = true;
	}

	public class GridColumnSortInfo
	{
		private readonly GridColumn _Column;

		internal GridColumnSortInfo(GridColumn column, ListSortDirection sortOrder)
		{
			_Column = column;
			SortOrder = sortOrder;
		}

		public GridColumn Column { get { return _Column; } }
		internal ListSortDirection SortOrder { get; set; }
	}

	/// <summary>The sort columns of a view; the first GroupCount of them group the rows.</summary>
	public class GridSortInfo
	{
		internal readonly List<GridColumnSortInfo> Items = new List<GridColumnSortInfo>();
		private int _GroupCount;

		public int GroupCount
		{
			get { return _GroupCount; }
			internal set { _GroupCount = Math.Max(0, Math.Min(value, Items.Count)); }
		}

		public int Count { get { return Items.Count; } }

		public GridColumnSortInfo this[int index] { get { return Items[index]; } }

		internal GridColumnSortInfo Find(GridColumn column)
		{
			return Items.Find(delegate(GridColumnSortInfo info) { return info.Column == column; });
		}

		internal int IndexOf(GridColumn column)
		{
			return Items.FindIndex(delegate(GridColumnSortInfo info) { return info.Column == column; });
		}

		internal void Remove(Predicate<GridColumnSortInfo> match)
		{
			for (int i = Items.Count - 1; i >= 0; i--)
				if (match(Items[i]))
				{
					Items.RemoveAt(i);
					if (i < _GroupCount)
						_GroupCount--;
				}
		}
	}

	public class GridGroupSummaryItem
	{
		private readonly SummaryItemType _SummaryType;
		private readonly string _FieldName;
		private readonly string _DisplayFormat;

		internal GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat)
		{
			_SummaryType = summaryType;
			_FieldName = fieldName;
			_DisplayFormat = displayFormat;
		}

		public SummaryItemType SummaryType { get { return _SummaryType; } }
		public string FieldName { get { return _FieldName; } }
		public string DisplayFormat { get { return _DisplayFormat; } }
	}

	/// <summary>The summaries shown in group rows; Count counts the group's data rows.</summary>
	public class GridGroupSummaryItemCollection : CollectionBase
	{
		public GridGroupSummaryItem this[int index] { get { return (GridGroupSummaryItem)InnerList[index]; } }

		public object Add(SummaryItemType summaryType, string fieldName, string displayFormat)
		{
			GridGroupSummaryItem item = new GridGroupSummaryItem(summaryType, fieldName, displayFormat);
			InnerList.Add(item);
			return item;
		}
	}

	/// <summary>
	/// The rows of the data source in a DataGridView: a click on a header sorts, its right-click
	/// menu sorts, groups and fits the column, the sign at its right edge filters.
	/// </summary>
	public class GridView : ColumnView
	{
		private readonly GridOptionsView _OptionsView;
		private readonly GridOptionsCustomization _OptionsCustomization;
		private readonly GridOptionsPrint _OptionsPrint = new GridOptionsPrint();
		private readonly GridOptionsMenu _OptionsMenu = new GridOptionsMenu();
		private readonly GridColumnCollection _VisibleColumns = new GridColumnCollection(null);

		public GridView()
		{
			_OptionsView = new GridOptionsView(this);
			_OptionsCustomization = new GridOptionsCustomization(this);
		}

		public GridView(GridControl ownerGrid) : this()
		{
			GridControl = ownerGrid;
		}

		public GridOptionsView OptionsView { get { return _OptionsView; } }
		public GridOptionsCustomization OptionsCustomization { get { return _OptionsCustomization; } }
		public GridOptionsPrint OptionsPrint { get { return _OptionsPrint; } }
		public GridOptionsMenu OptionsMenu { get { return _OptionsMenu; } }
		public GridSortInfo SortInfo { get { return SortData; } }
		public GridGroupSummaryItemCollection GroupSummary { get { return GroupSummaryData; } }

		public GridColumnCollection VisibleColumns
		{
			get
			{
				RefreshVisibleColumnsList();
				return _VisibleColumns;
			}
		}

		public int SelectedRowsCount { get { return GetSelectedRows().Length; } }

		public event RowCellStyleEventHandler RowCellStyle;
		public event GridMenuEventHandler ShowGridMenu;
		public event CustomColumnSortEventHandler CustomColumnGroup;

		/// <summary>The text of a group row: the column caption and value, then the group summary.</summary>
		public virtual string GetGroupRowDisplayText(int rowHandle, bool fullText)
		{
			GroupRowInfo info = DataController.GroupInfo.GetGroupRowInfoByControllerRowHandle(rowHandle);
			int level = GetRowLevel(rowHandle);
			if (info == null || level >= SortInfo.GroupCount)
				return string.Empty;
			GridColumn column = SortInfo[level].Column;
			string text = column.Caption + ": " + GetRowCellDisplayText(info.ChildControllerRow, column);
			string summary = GetGroupSummaryText(rowHandle);
			return summary.Length > 0 ? text + " " + summary : text;
		}

		public int GetRowLevel(int rowHandle)
		{
			return GetRowLevelCore(rowHandle);
		}

		/// <summary>The group summaries of a group row, as "(Count=5)".</summary>
		public string GetGroupSummaryText(int rowHandle)
		{
			List<string> parts = new List<string>();
			foreach (GridGroupSummaryItem item in GroupSummary)
				if (item.SummaryType == SummaryItemType.Count)
					parts.Add(string.Format(string.IsNullOrEmpty(item.DisplayFormat) ? "Count={0}" : item.DisplayFormat, GetGroupRowCount(rowHandle)));
			return parts.Count > 0 ? "(" + string.Join(", ", parts.ToArray()) + ")" : string.Empty;
		}

		public GridColumn GetVisibleColumn(int index)
		{
			GridColumnCollection visible = VisibleColumns;
			return index >= 0 && index < visible.Count ? visible[index] : null;
		}

		/// <summary>Sizes every visible column to its header and the text of its cells.</summary>
		public void BestFitColumns()
		{
			BeginInit();
			try
			{
				foreach (GridColumn column in GetVisibleColumnList())
					column.Width = MeasureBestWidth(column);
			}
			finally
			{
				EndInit();
			}
		}

		public void ClearSelection()
		{
			ClearHostSelection();
		}

		public void SelectRow(int rowHandle)
		{
			SelectHandle(rowHandle, true);
		}

		public void MakeRowVisible(int rowHandle, bool invalidate)
		{
			MakeVisible(rowHandle);
		}

		public int[] GetSelectedRows()
		{
			return GetSelectedHandles();
		}

		protected void RefreshVisibleColumnsList()
		{
			_VisibleColumns.Clear();
			foreach (GridColumn column in GetVisibleColumnList())
				_VisibleColumns.AddInternal(column);
		}

		/// <summary>The visible column delta places from the given one, or the nearest one inside the range.</summary>
		protected GridColumn GetNearestCanFocusedColumn(GridColumn column, int delta)
		{
			List<GridColumn> visible = GetVisibleColumnList();
			if (visible.Count == 0)
				return null;
			int index = Math.Max(0, Math.Min(visible.Count - 1, visible.IndexOf(column) + delta));
			return visible[index];
		}

		internal override string GetGroupText(int rowHandle)
		{
			return GetGroupRowDisplayText(rowHandle, true);
		}

		internal override bool RaiseCustomColumnGroup(CustomColumnSortEventArgs e)
		{
			if (CustomColumnGroup == null)
				return false;
			CustomColumnGroup(this, e);
			return true;
		}

		internal override void RaiseRowCellStyle(int rowHandle, GridColumn column, AppearanceObject appearance)
		{
			if (RowCellStyle != null)
				RowCellStyle(this, new RowCellStyleEventArgs(rowHandle, column, appearance));
		}

		internal override bool OnShowGridMenu(GridHitInfo hit, Point point)
		{
			GridMenuEventArgs e = new GridMenuEventArgs(hit, point);
			if (ShowGridMenu != null)
				ShowGridMenu(this, e);
			return e.Allow;
		}

		internal override void ApplyHostOptions(DataGridView host)
		{
			base.ApplyHostOptions(host);
			host.AutoSizeColumnsMode = _OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
			host.AutoSizeRowsMode = _OptionsView.RowAutoHeight ? DataGridViewAutoSizeRowsMode.DisplayedCells : DataGridViewAutoSizeRowsMode.None;
			host.AllowUserToResizeRows = _OptionsCustomization.AllowRowSizing;
		}
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	/// <summary>What lies under a point of a grid view.</summary>
	public class GridHitInfo : DevExpress.XtraGrid.Views.Base.BaseHitInfo
	{
		internal GridHitInfo()
		{
			RowHandle = DevExpress.XtraGrid.Views.Base.ColumnView.InvalidRowHandle;
		}

		/// <summary>The point is on a row (a data or group row, its cells or its indicator).</summary>
		public bool InRow { get; internal set; }
		/// <summary>The point is on a cell of a data row.</summary>
		public bool InRowCell { get; internal set; }
		/// <summary>The point is on a column header.</summary>
		public bool InColumn { get; internal set; }
		public int RowHandle { get; internal set; }
		public GridColumn Column { get; internal set; }
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	using DevExpress.XtraGrid.Views.Grid;

	/// <summary>A header over a group of columns; the grid shows it as the tooltip of their headers.</summary>
	public class GridBand
	{
		private readonly AppearanceObject _AppearanceHeader = new AppearanceObject();
		private readonly GridBandColumnCollection _Columns = new GridBandColumnCollection();

		public string Caption { get; set; }
		public AppearanceObject AppearanceHeader { get { return _AppearanceHeader; } }
		public GridBandColumnCollection Columns { get { return _Columns; } }
	}

	public class GridBandColumnCollection : CollectionBase
	{
		public BandedGridColumn this[int index] { get { return (BandedGridColumn)InnerList[index]; } }

		public void Add(BandedGridColumn column)
		{
			InnerList.Add(column);
		}

		internal bool Contains(GridColumn column)
		{
			return InnerList.Contains(column);
		}
	}

	public class GridBandCollection : CollectionBase
	{
		public GridBand this[int index] { get { return (GridBand)InnerList[index]; } }

		public void AddRange(GridBand[] bands)
		{
			InnerList.AddRange(bands);
		}
	}

	public class BandedGridColumn : GridColumn
	{
	}

	public class BandedGridColumnCollection : GridColumnCollection, IEnumerable
	{
		internal BandedGridColumnCollection(ColumnView view) : base(view)
		{
		}

		public new BandedGridColumn this[int index] { get { return (BandedGridColumn)base[index]; } }
		public new BandedGridColumn this[string fieldName] { get { return (BandedGridColumn)base[fieldName]; } }
	}

	/// <summary>A grid view whose columns are arranged under bands.</summary>
	public class BandedGridView : GridView
	{
		private readonly GridBandCollection _Bands = new GridBandCollection();

		public BandedGridView()
		{
		}

		public BandedGridView(GridControl ownerGrid) : base(ownerGrid)
		{
		}

		public GridBandCollection Bands { get { return _Bands; } }
		public new BandedGridColumnCollection Columns { get { return (BandedGridColumnCollection)base.Columns; } }

		internal override GridColumnCollection CreateColumnCollection()
		{
			return new BandedGridColumnCollection(this);
		}

		internal override GridColumn CreateColumn()
		{
			return new BandedGridColumn();
		}

		internal override string GetColumnToolTip(GridColumn column)
		{
			foreach (GridBand band in _Bands)
				if (band.Columns.Contains(column))
					return string.IsNullOrEmpty(band.Caption) ? column.Caption : band.Caption + " - " + column.Caption;
			return column.Caption;
		}
	}
}

namespace DevExpress.XtraGrid.Views.Card
{
	/// <summary>A view of records as cards; here only a level template that is never the main view.</summary>
	public class CardView : DevExpress.XtraGrid.Views.Base.ColumnView
	{
		public int FocusedCardTopFieldIndex { get; set; }
		public DevExpress.XtraGrid.Views.Base.ScrollVisibility VertScrollVisibility { get; set; }
	}
}
