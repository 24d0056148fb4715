// Stand-in for the DevExpress WinForms controls, which no registry serves: the date, spin, number and memo edits a grid cell is edited with.
using System;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>A date and time picker; unticking its check box clears the value.</summary>
	internal class DateEdit : BaseEdit
	{
		private readonly DateTimePicker _Picker = new DateTimePicker();
		private bool _Showing;

		public DateEdit() : base(new RepositoryItemDateEdit())
		{
			_Picker.Dock = DockStyle.Fill;
			_Picker.Format = DateTimePickerFormat.Custom;
			_Picker.ShowCheckBox = true;
			_Picker.ValueChanged += new EventHandler(Picker_ValueChanged);
			HostControl(_Picker);
			ApplyProperties();
			ShowValue();
		}

		internal override void ApplyProperties()
		{
			RepositoryItemDateEdit dateItem = Item as RepositoryItemDateEdit;
			_Picker.CustomFormat = dateItem != null ? dateItem.DateFormat : CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
		}

		internal override void ShowValue()
		{
			_Showing = true;
			try
			{
				if (EditValue is DateTime)
				{
					DateTime value = (DateTime)EditValue;
					if (value < _Picker.MinDate) value = _Picker.MinDate;
					if (value > _Picker.MaxDate) value = _Picker.MaxDate;
					_Picker.Value = value;
					_Picker.Checked = true;
				}
				else
					_Picker.Checked = false;
			}
			finally
			{
				_Showing = false;
			}
		}

		private void Picker_ValueChanged(object sender, EventArgs e)
		{
			if (!_Showing)
				EditValue = _Picker.Checked ? (object)_Picker.Value : null;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_Picker.Focus();
		}

		internal override bool WantsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Space:
					return true;
			}
			return false;
		}
	}

	/// <summary>A whole number edit with up and down buttons; an empty text is no value.</summary>
	internal class SpinEdit : BaseEdit
	{
		private readonly NumericUpDown _Spin = new NumericUpDown();
		private bool _Showing;

		public SpinEdit() : base(new RepositoryItemSpinEdit())
		{
			_Spin.Dock = DockStyle.Fill;
			// Values are clamped to the int range here; a DevExpress SpinEdit has no limit while
			// MinValue and MaxValue are both zero.
			_Spin.Minimum = int.MinValue;
			_Spin.Maximum = int.MaxValue;
			_Spin.TextAlign = HorizontalAlignment.Right;
			_Spin.ValueChanged += new EventHandler(Spin_Changed);
			_Spin.TextChanged += new EventHandler(Spin_Changed);
			HostControl(_Spin);
			ShowValue();
		}

		internal override void ShowValue()
		{
			_Showing = true;
			try
			{
				decimal value;
				if (EditValue != null && decimal.TryParse(Convert.ToString(EditValue, CultureInfo.CurrentCulture), NumberStyles.Number, CultureInfo.CurrentCulture, out value))
				{
					_Spin.Value = Math.Max(_Spin.Minimum, Math.Min(_Spin.Maximum, value));
					_Spin.Text = _Spin.Value.ToString(CultureInfo.CurrentCulture);
				}
				else
					_Spin.Text = string.Empty;
			}
			finally
			{
				_Showing = false;
			}
		}

		private void Spin_Changed(object sender, EventArgs e)
		{
			if (_Showing)
				return;
			decimal value;
			if (_Spin.Text.Trim().Length == 0)
				EditValue = null;
			else if (decimal.TryParse(_Spin.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
				EditValue = value;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_Spin.Focus();
		}

		internal override bool WantsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Home:
				case Keys.End:
				case Keys.Delete:
				case Keys.Back:
					return true;
			}
			return false;
		}

		internal override void PrepareForEdit(bool selectAll)
		{
			if (selectAll)
				_Spin.Select(0, _Spin.Text.Length);
		}
	}

	/// <summary>A right-aligned text edit that takes only the characters of a number.</summary>
	internal class CalcEdit : TextEdit
	{
		public CalcEdit() : base(new RepositoryItemCalcEdit())
		{
			TextBox.TextAlign = HorizontalAlignment.Right;
			TextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
		}

		private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
			string c = e.KeyChar.ToString();
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && c != info.NumberDecimalSeparator
				&& c != info.NumberGroupSeparator && c != info.NegativeSign && c != info.PositiveSign && c != "e" && c != "E")
				e.Handled = true;
		}
	}

	/// <summary>A multi-line text edit; Ctrl+Enter starts a new line.</summary>
	internal class MemoEdit : TextEdit
	{
		public MemoEdit() : base(new RepositoryItemMemoEdit())
		{
			TextBox.Multiline = true;
			TextBox.AcceptsReturn = true;
			TextBox.WordWrap = true;
			TextBox.ScrollBars = ScrollBars.Vertical;
		}

		internal override bool WantsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
				case Keys.Enter:
					return (keyData & Keys.Control) != 0;
			}
			return base.WantsInputKey(keyData);
		}
	}
}
