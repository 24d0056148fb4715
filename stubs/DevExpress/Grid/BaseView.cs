// Stand-in for the DevExpress WinForms controls, which no registry serves: the base of the grid views and their event arguments.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
	public enum ScrollVisibility { Auto, Always, Never }

	public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

	/// <summary>Compares two rows of the list on Column: Result below, at or above zero, and Handled.</summary>
	public class CustomColumnSortEventArgs : EventArgs
	{
		private readonly GridColumn _Column;
		private readonly int _ListSourceRowIndex1;
		private readonly int _ListSourceRowIndex2;
		private readonly object _Value1;
		private readonly object _Value2;

		internal CustomColumnSortEventArgs(GridColumn column, int listSourceRowIndex1, int listSourceRowIndex2, object value1, object value2)
		{
			_Column = column;
			_ListSourceRowIndex1 = listSourceRowIndex1;
			_ListSourceRowIndex2 = listSourceRowIndex2;
			_Value1 = value1;
			_Value2 = value2;
		}

		public GridColumn Column { get { return _Column; } }
		public int ListSourceRowIndex1 { get { return _ListSourceRowIndex1; } }
		public int ListSourceRowIndex2 { get { return _ListSourceRowIndex2; } }
		public object Value1 { get { return _Value1; } }
		public object Value2 { get { return _Value2; } }
		public int Result { get; set; }
		public bool Handled { get; set; }
	}

	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

	public class CustomColumnDisplayTextEventArgs : EventArgs
	{
		private readonly GridColumn _Column;
		private readonly int _RowHandle;
		private readonly object _Value;

		internal CustomColumnDisplayTextEventArgs(GridColumn column, int rowHandle, object value, string displayText)
		{
			_Column = column;
			_RowHandle = rowHandle;
			_Value = value;
			DisplayText = displayText;
		}

		public GridColumn Column { get { return _Column; } }
		public int RowHandle { get { return _RowHandle; } }
		public object Value { get { return _Value; } }
		public string DisplayText { get; set; }
	}

	public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

	public class ValidateRowEventArgs : EventArgs
	{
		private readonly int _RowHandle;
		private readonly object _Row;

		internal ValidateRowEventArgs(int rowHandle, object row)
		{
			_RowHandle = rowHandle;
			_Row = row;
			Valid = true;
		}

		public int RowHandle { get { return _RowHandle; } }
		public object Row { get { return _Row; } }
		public bool Valid { get; set; }
		public string ErrorText { get; set; }
	}

	public class ColumnViewOptionsBehavior
	{
		private readonly ColumnView _View;
		private bool _Editable = true;

		internal ColumnViewOptionsBehavior(ColumnView view)
		{
			_View = view;
		}

		public bool Editable
		{
			get { return _Editable; }
			set { _Editable = value; _View.OnOptionsChanged(); }
		}

		public bool AllowIncrementalSearch { get; set; }
	}

	public class ColumnViewOptionsSelection
	{
		private readonly ColumnView _View;
		private bool _MultiSelect;

		internal ColumnViewOptionsSelection(ColumnView view)
		{
			_View = view;
		}

		public bool MultiSelect
		{
			get { return _MultiSelect; }
			set { _MultiSelect = value; _View.OnOptionsChanged(); }
		}

		public bool InvertSelection { get; set; }
	}

	public class ColumnViewOptionsFilter
	{
		public bool AllowColumnMRUFilterList { get; set; } = true;
		public int MRUColumnFilterListCount { get; set; } = 5;
	}

	public class BaseHitInfo
	{
	}

	/// <summary>
	/// A view of a GridControl's data. Its layout can be stored in and read back from the registry.
	/// </summary>
	public class BaseView : Component, ISupportInitialize
	{
		private int _InitCount;

		public GridControl GridControl { get; set; }
		public string Name { get; set; }

		public event EventHandler DoubleClick;
		public event EventHandler Click;
		public event KeyEventHandler KeyDown;

		internal void RaiseClick(EventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}

		internal void RaiseDoubleClick(EventArgs e)
		{
			if (DoubleClick != null)
				DoubleClick(this, e);
		}

		internal void RaiseKeyDown(KeyEventArgs e)
		{
			if (KeyDown != null)
				KeyDown(this, e);
		}

		/// <summary>What lies under a point given in the grid control's client coordinates.</summary>
		public BaseHitInfo CalcHitInfo(Point pt)
		{
			return CalcHitInfoCore(pt);
		}

		internal virtual BaseHitInfo CalcHitInfoCore(Point pt)
		{
			return new BaseHitInfo();
		}

		internal bool IsInitializing { get { return _InitCount > 0; } }

		/// <summary>Holds back the layout and the rows until the matching EndInit.</summary>
		public void BeginInit()
		{
			_InitCount++;
		}

		public void EndInit()
		{
			if (_InitCount > 0 && --_InitCount == 0)
				OnEndInit();
		}

		internal virtual void OnEndInit()
		{
		}

		/// <summary>Writes the value of the open cell editor to the row.</summary>
		public void PostEditor()
		{
			PostEditorCore(false);
		}

		/// <summary>Writes the value of the open cell editor to the row and closes the editor.</summary>
		public void CloseEditor()
		{
			PostEditorCore(true);
		}

		/// <summary>Validates the focused row and ends its edit.</summary>
		public void UpdateCurrentRow()
		{
			UpdateCurrentRowCore();
		}

		internal virtual void PostEditorCore(bool close)
		{
		}

		internal virtual void UpdateCurrentRowCore()
		{
		}

		/// <summary>Stores the layout under a registry key such as HKEY_CURRENT_USER\Software\...; never throws.</summary>
		public void SaveLayoutToRegistry(string path, OptionsLayoutGrid options)
		{
			try
			{
				using (RegistryKey key = OpenRegistryKey(path, true))
					if (key != null)
						SaveLayout(key, options ?? new OptionsLayoutGrid());
			}
			catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is System.IO.IOException || ex is ArgumentException)
			{
			}
		}

		/// <summary>Applies a layout stored by SaveLayoutToRegistry; a missing or damaged one changes nothing.</summary>
		public void RestoreLayoutFromRegistry(string path)
		{
			try
			{
				using (RegistryKey key = OpenRegistryKey(path, false))
					if (key != null)
						RestoreLayout(key);
			}
			catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is System.IO.IOException || ex is ArgumentException || ex is FormatException)
			{
			}
		}

		internal virtual void SaveLayout(RegistryKey key, OptionsLayoutGrid options)
		{
		}

		internal virtual void RestoreLayout(RegistryKey key)
		{
		}

		/// <summary>The key of a full registry path; a path without a hive name is taken under HKEY_CURRENT_USER.</summary>
		internal static RegistryKey OpenRegistryKey(string path, bool create)
		{
			RegistryKey root = Registry.CurrentUser;
			int separator = path.IndexOf('\\');
			string hive = separator > 0 ? path.Substring(0, separator).ToUpperInvariant() : string.Empty;
			if (hive == "HKEY_CURRENT_USER" || hive == "HKEY_LOCAL_MACHINE")
			{
				root = hive == "HKEY_LOCAL_MACHINE" ? Registry.LocalMachine : Registry.CurrentUser;
				path = path.Substring(separator + 1);
			}
			return create ? root.CreateSubKey(path) : root.OpenSubKey(path);
		}
	}
}
