using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Read-only Details view of a BusinessObjectList: one column per visible field, captioned
	/// with the field's display name, and row i showing ObjectList[i], the list's display view
	/// (a removal there marks an existing object deleted in the list). Adds, removals and changed
	/// values of the shown fields show at once.
	/// </summary>
	public class DataListView : System.Windows.Forms.ListView
	{
		private BusinessObjectDisplayList _ObjectList = null;
		private ArrayList _Fields = new ArrayList();
		private bool _AllowSort = true;
		private int _SortColumn = -1;
		private ListSortDirection _SortDirection = ListSortDirection.Ascending;

		public DataListView()
		{
			this.View = System.Windows.Forms.View.Details;
			this.FullRowSelect = true;
			this.MultiSelect = false;
			this.HideSelection = false;
		}

		#region Properties
		public BusinessObjectDisplayList ObjectList
		{
			get { return _ObjectList; }
		}

		/// <summary>
		/// When true, a click on a column header sorts the list itself by that field; a second
		/// click on the same column reverses the order.
		/// </summary>
		public bool AllowSort
		{
			get { return _AllowSort; }
			set { _AllowSort = value; }
		}

		/// <summary>
		/// Index of the selected row, which is also the index of its object in ObjectList; -1
		/// when nothing is selected. Setting -1 clears the selection.
		/// </summary>
		public int SelectedIndex
		{
			get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
			set
			{
				SelectedItems.Clear();
				if (value >= 0 && value < Items.Count)
				{
					Items[value].Selected = true;
					Items[value].Focused = true;
				}
			}
		}
		#endregion

		#region public void SetObjectList(BusinessObjectList list)
		/// <summary>
		/// Shows the list, rebuilding the columns from its TableMaster. Hidden and NotVisible
		/// fields get no column.
		/// </summary>
		public void SetObjectList(BusinessObjectList list)
		{
			if (_ObjectList != null)
				_ObjectList.ListChanged -= new ListChangedEventHandler(ObjectList_ListChanged);
			_ObjectList = list == null ? null : (BusinessObjectDisplayList)list.GetList();
			if (_ObjectList != null)
				_ObjectList.ListChanged += new ListChangedEventHandler(ObjectList_ListChanged);
			_SortColumn = -1;
			FillList();
		}

		private void FillList()
		{
			BusinessObjectDisplayList list = _ObjectList;
			BeginUpdate();
			try
			{
				Items.Clear();
				Columns.Clear();
				_Fields.Clear();
				if (list == null)
					return;
				foreach (FieldMaster fm in list.TableMaster.GetFieldList())
				{
					if (!fm.Hidden && fm.EditStyle != FieldEditStyle.NotVisible)
					{
						_Fields.Add(fm);
						Columns.Add(fm.DisplayName, fm.ColumnWidth > 0 ? fm.ColumnWidth : 100, HorizontalAlignment.Left);
					}
				}
				for (int i = 0; i < list.Count; i++)
				{
					Items.Add(CreateItem(list[i]));
				}
			}
			finally
			{
				EndUpdate();
			}
		}
		#endregion

		#region public void RedrawItems(int first, int last)
		/// <summary>
		/// Refills rows first to last (inclusive) from the objects now at those list positions.
		/// </summary>
		public void RedrawItems(int first, int last)
		{
			BeginUpdate();
			try
			{
				for (int i = first; i <= last; i++)
				{
					FillItem(Items[i], _ObjectList[i]);
				}
			}
			finally
			{
				EndUpdate();
			}
		}
		#endregion

		#region Items
		private ListViewItem CreateItem(BusinessObject bo)
		{
			ListViewItem item = new ListViewItem();
			item.UseItemStyleForSubItems = false;
			FillItem(item, bo);
			return item;
		}

		/// <summary>
		/// Cell text is the field's own ToString, so linked objects, lists and formats show as
		/// in the rest of the program; a field with a format style gets its colours and font.
		/// </summary>
		private void FillItem(ListViewItem item, BusinessObject bo)
		{
			item.Tag = bo;
			for (int i = 0; i < _Fields.Count; i++)
			{
				BusinessObjectField field = bo[((FieldMaster)_Fields[i]).FieldName];
				field.ValueChanged -= new EventHandler(Field_ValueChanged);
				field.ValueChanged += new EventHandler(Field_ValueChanged);
				ListViewItem.ListViewSubItem subItem = i < item.SubItems.Count ? item.SubItems[i] : item.SubItems.Add(string.Empty);
				subItem.Text = field.ToString();
				FormatStyle style = field.FormatStyle;
				if (style != null)
				{
					FontStyle fontStyle = FontStyle.Regular;
					if (style.Bold) fontStyle |= FontStyle.Bold;
					if (style.Italic) fontStyle |= FontStyle.Italic;
					if (style.Underline) fontStyle |= FontStyle.Underline;
					if (style.Strikeout) fontStyle |= FontStyle.Strikeout;
					subItem.ForeColor = Color.FromArgb(style.ForeColor);
					subItem.BackColor = Color.FromArgb(style.BackColor);
					subItem.Font = new Font(style.Font, Convert.ToSingle(style.FontSize), fontStyle);
				}
			}
		}

		private void ObjectList_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded)
				Items.Insert(e.NewIndex, CreateItem(_ObjectList[e.NewIndex]));
			else if (e.ListChangedType == ListChangedType.ItemDeleted)
				Items.RemoveAt(e.NewIndex);
			else
				FillList();
		}

		private void Field_ValueChanged(object sender, EventArgs e)
		{
			int index = _ObjectList == null ? -1 : _ObjectList.IndexOf(((BusinessObjectField)sender).Owner);
			if (index >= 0 && index < Items.Count)
				RedrawItems(index, index);
		}
		#endregion

		#region Sorting
		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);
			if (!_AllowSort || _ObjectList == null)
				return;
			_SortDirection = (e.Column == _SortColumn && _SortDirection == ListSortDirection.Ascending)
				? ListSortDirection.Descending : ListSortDirection.Ascending;
			_SortColumn = e.Column;
			// The selected object stays selected at its new position.
			BusinessObject selected = SelectedIndex >= 0 ? _ObjectList[SelectedIndex] : null;
			_ObjectList.Sort(((FieldMaster)_Fields[e.Column]).FieldName, _SortDirection);
			if (_ObjectList.Count > 0)
				RedrawItems(0, _ObjectList.Count - 1);
			if (selected != null)
				SelectedIndex = _ObjectList.IndexOf(selected);
		}
		#endregion
	}
}
