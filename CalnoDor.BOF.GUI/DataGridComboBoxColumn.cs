using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Grid column for a field with standard values: the cell is edited in a drop-down list of
	/// those values. A DataTable offers its first column as the value and its second as the text;
	/// a BusinessObjectList offers the first key field and the display field.
	/// </summary>
	public class DataGridComboBoxColumn : System.Windows.Forms.DataGridTextBoxColumn
	{
		private ComboBox _ComboBox;

		public DataGridComboBoxColumn(FieldMaster fieldMaster, object standardValues) : base()
		{
			MappingName = fieldMaster.FieldName;
			_ComboBox = new ComboBox();
			_ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			_ComboBox.Visible = false;
			if (standardValues is DataTable)
			{
				DataTable table = (DataTable)standardValues;
				_ComboBox.ValueMember = table.Columns[0].ColumnName;
				_ComboBox.DisplayMember = table.Columns[table.Columns.Count > 1 ? 1 : 0].ColumnName;
				_ComboBox.DataSource = table;
			}
			else if (standardValues is BusinessObjectList)
			{
				BusinessObjectList list = (BusinessObjectList)standardValues;
				_ComboBox.ValueMember = list.TableMaster.ParseKeyFields()[0];
				_ComboBox.DisplayMember = list.TableMaster.DisplayField;
				_ComboBox.DataSource = list.GetList();
			}
			else
			{
				_ComboBox.DataSource = standardValues as IList;
			}
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn(value);
			if (_ComboBox.Parent != null)
				_ComboBox.Parent.Controls.Remove(_ComboBox);
			if (value != null)
				value.Controls.Add(_ComboBox);
		}

		/// <summary>
		/// The drop-down list takes the place of the text box over the cell.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			TextBox.Visible = false;
			_ComboBox.Bounds = bounds;
			object value = GetColumnValueAtRow(source, rowNum);
			if (value != null && value != DBNull.Value)
				_ComboBox.SelectedValue = value;
			else
				_ComboBox.SelectedIndex = -1;
			_ComboBox.Visible = cellIsVisible && !readOnly;
			if (_ComboBox.Visible)
				_ComboBox.Focus();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (_ComboBox.Visible)
			{
				_ComboBox.Visible = false;
				if (_ComboBox.SelectedIndex >= 0)
					SetColumnValueAtRow(dataSource, rowNum, _ComboBox.SelectedValue);
			}
			return base.Commit(dataSource, rowNum);
		}

		/// <summary>
		/// The cell shows the field's text (the linked object or list entry), not the stored key.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			BusinessObject bo = (BusinessObject)source.List[rowNum];
			PaintText(g, bounds, bo[MappingName].ToString(), backBrush, foreBrush, alignToRight);
		}

		protected override void Abort(int rowNum)
		{
			_ComboBox.Visible = false;
			base.Abort(rowNum);
		}
	}
}
