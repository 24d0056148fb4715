// Stand-in for the DevExpress WinForms controls, which no registry serves: the list of values that filters a grid column.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>
	/// Drops down below a column header: "(All)", the column's recent filters, a separator, then
	/// the column's values. InitData receives the values as FilterItems; Item's Items is the list
	/// shown. Picking an entry filters the view on it.
	/// </summary>
	public class ColumnFilterPopup
	{
		private const string SeparatorItem = "-";
		private readonly ColumnView _View;
		private readonly GridColumn _Column;
		private readonly RepositoryItemComboBox _Item = new RepositoryItemComboBox();
		private object[] _Values = new object[0];

		public ColumnFilterPopup(ColumnView view, GridColumn column, Control ownerControl, object creator)
		{
			_View = view;
			_Column = column;
		}

		public ColumnView View { get { return _View; } }
		public GridColumn Column { get { return _Column; } }
		public RepositoryItem Item { get { return _Item; } }

		/// <summary>Takes the column's values, each a FilterItem with its text and value.</summary>
		public virtual void InitData(object[] values)
		{
			_Values = values ?? new object[0];
		}

		/// <summary>Adds the column's recent filters other than the applied one, then a separator.</summary>
		protected virtual void InitMRUItems()
		{
			if (!View.OptionsFilter.AllowColumnMRUFilterList)
				return;
			int count = 0;
			foreach (ColumnFilterInfo info in Column.MRUFilters)
			{
				if (info.Equals(Column.FilterInfo))
					continue;
				_Item.Items.Add(new FilterItem(info.GetValueDisplayText(), info));
				if (++count >= View.OptionsFilter.MRUColumnFilterListCount)
					break;
			}
			if (count > 0)
				_Item.Items.Add(SeparatorItem);
		}

		internal void Show(Control owner, Point location)
		{
			ComboBoxItemCollection items = _Item.Items;
			items.Clear();
			items.Add(new FilterItem("(All)", new ColumnFilterInfo()));
			InitMRUItems();
			foreach (object value in _Values)
				items.Add(value);

			ListBox list = new ListBox();
			list.BorderStyle = BorderStyle.None;
			list.IntegralHeight = false;
			list.DrawMode = DrawMode.OwnerDrawFixed;
			list.DrawItem += new DrawItemEventHandler(List_DrawItem);
			foreach (object item in items)
			{
				list.Items.Add(item);
				FilterItem filterItem = item as FilterItem;
				if (filterItem != null && !Column.FilterInfo.IsEmpty && !(filterItem.Value is ColumnFilterInfo) && Column.FilterInfo.Fits(filterItem.Value))
					list.SelectedIndex = list.Items.Count - 1;
			}
			list.Size = new Size(200, Math.Min(300, Math.Max(1, list.Items.Count) * list.ItemHeight + 4));

			ToolStripControlHost host = new ToolStripControlHost(list);
			host.AutoSize = false;
			host.Margin = Padding.Empty;
			host.Padding = Padding.Empty;
			host.Size = list.Size;
			ToolStripDropDown dropDown = new ToolStripDropDown();
			dropDown.Padding = Padding.Empty;
			dropDown.Items.Add(host);
			dropDown.Closed += delegate { owner.BeginInvoke((MethodInvoker)delegate { dropDown.Dispose(); }); };
			list.MouseClick += delegate { Pick(list, dropDown); };
			list.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Enter)
					Pick(list, dropDown);
				else if (e.KeyCode == Keys.Escape)
					dropDown.Close();
			};
			dropDown.Show(owner, location);
			list.Focus();
		}

		private void Pick(ListBox list, ToolStripDropDown dropDown)
		{
			FilterItem item = list.SelectedItem as FilterItem;
			if (item == null)
				return;
			dropDown.Close();
			_View.ApplyFilter(_Column, item);
		}

		private static void List_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
				return;
			ListBox list = (ListBox)sender;
			object item = list.Items[e.Index];
			if (SeparatorItem.Equals(item))
			{
				e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
				int y = e.Bounds.Top + e.Bounds.Height / 2;
				e.Graphics.DrawLine(SystemPens.ControlDark, e.Bounds.Left + 2, y, e.Bounds.Right - 2, y);
				return;
			}
			e.DrawBackground();
			TextRenderer.DrawText(e.Graphics, Convert.ToString(item), e.Font, e.Bounds, e.ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
		}
	}
}
