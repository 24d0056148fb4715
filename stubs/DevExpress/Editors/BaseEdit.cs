// Stand-in for the DevExpress WinForms controls, which no registry serves: the edit controls, on a form or in a grid cell.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// An edit control that shows and changes EditValue under the settings of its repository item.
	/// It raises the item's KeyDown, KeyPress and Validating with itself as the sender, and serves
	/// as the editing control of a DataGridView cell.
	/// </summary>
	public class BaseEdit : Control, IDataGridViewEditingControl
	{
		private RepositoryItem _Item;
		private object _EditValue;
		private DataGridView _DataGridView;
		private int _RowIndex;
		private bool _ValueChanged;

		internal BaseEdit(RepositoryItem item)
		{
			Item = item;
		}

		internal event EventHandler EditValueChanged;

		/// <summary>The repository item whose settings and events this edit uses.</summary>
		internal RepositoryItem Item
		{
			get { return _Item; }
			set
			{
				if (_Item != null)
					_Item.PropertiesChanged -= new EventHandler(Item_PropertiesChanged);
				_Item = value;
				_Item.PropertiesChanged += new EventHandler(Item_PropertiesChanged);
				ApplyProperties();
				ShowValue();
			}
		}

		public object EditValue
		{
			get { return _EditValue; }
			set
			{
				if (Equals(_EditValue, value))
					return;
				_EditValue = value;
				OnEditValueChanged();
			}
		}

		/// <summary>Shows the value, marks the grid cell dirty and tells the listeners.</summary>
		internal virtual void OnEditValueChanged()
		{
			ShowValue();
			if (_DataGridView != null)
			{
				_ValueChanged = true;
				_DataGridView.NotifyCurrentCellDirty(true);
			}
			if (EditValueChanged != null)
				EditValueChanged(this, EventArgs.Empty);
		}

		internal string DisplayText
		{
			get { return _Item.GetDisplayText(_EditValue); }
		}

		internal bool InGrid { get { return _DataGridView != null; } }

		/// <summary>Applies the item's settings to the controls of the edit.</summary>
		internal virtual void ApplyProperties()
		{
		}

		/// <summary>Brings the shown text or picture in line with EditValue.</summary>
		internal virtual void ShowValue()
		{
			Invalidate();
		}

		private void Item_PropertiesChanged(object sender, EventArgs e)
		{
			ApplyProperties();
			ShowValue();
		}

		/// <summary>Runs the validation of the edit and its item; false when a handler cancels it.</summary>
		internal bool DoValidate()
		{
			CancelEventArgs e = new CancelEventArgs();
			OnValidating(e);
			return !e.Cancel;
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
			if (!e.Cancel)
				_Item.RaiseValidating(this, e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled)
				_Item.RaiseKeyDown(this, e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled)
				_Item.RaiseKeyPress(this, e);
		}

		internal bool _KeyFromInner;

		/// <summary>Places an inner control in the edit and passes its keys and mouse clicks on.</summary>
		internal void HostControl(Control inner)
		{
			inner.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
			inner.KeyUp += delegate(object sender, KeyEventArgs e) { OnKeyUp(e); };
			inner.KeyPress += delegate(object sender, KeyPressEventArgs e) { _KeyFromInner = true; try { OnKeyPress(e); } finally { _KeyFromInner = false; } };
			inner.DoubleClick += delegate(object sender, EventArgs e) { OnDoubleClick(e); };
			Controls.Add(inner);
		}

		/// <summary>The keys the edit handles itself when it sits in a grid cell.</summary>
		internal virtual bool WantsInputKey(Keys keyData)
		{
			return false;
		}

		#region IDataGridViewEditingControl

		DataGridView IDataGridViewEditingControl.EditingControlDataGridView
		{
			get { return _DataGridView; }
			set { _DataGridView = value; }
		}

		/// <summary>The raw value, not a text. Setting it starts an edit and leaves the cell clean.</summary>
		object IDataGridViewEditingControl.EditingControlFormattedValue
		{
			get { return _EditValue; }
			set
			{
				_EditValue = value;
				_ValueChanged = false;
				ShowValue();
			}
		}

		int IDataGridViewEditingControl.EditingControlRowIndex
		{
			get { return _RowIndex; }
			set { _RowIndex = value; }
		}

		bool IDataGridViewEditingControl.EditingControlValueChanged
		{
			get { return _ValueChanged; }
			set { _ValueChanged = value; }
		}

		Cursor IDataGridViewEditingControl.EditingPanelCursor { get { return Cursors.Default; } }

		bool IDataGridViewEditingControl.RepositionEditingControlOnValueChange { get { return false; } }

		void IDataGridViewEditingControl.ApplyCellStyleToEditingControl(DataGridViewCellStyle style)
		{
			Font = style.Font;
		}

		bool IDataGridViewEditingControl.EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
		{
			return WantsInputKey(keyData) || !dataGridViewWantsInputKey;
		}

		object IDataGridViewEditingControl.GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
		{
			return _EditValue;
		}

		void IDataGridViewEditingControl.PrepareEditingControlForEdit(bool selectAll)
		{
			PrepareForEdit(selectAll);
		}

		internal virtual void PrepareForEdit(bool selectAll)
		{
		}

		#endregion
	}

	/// <summary>A text box edit; the typed text becomes EditValue.</summary>
	public class TextEdit : BaseEdit
	{
		private readonly TextBox _TextBox = new TextBox();
		private bool _Showing;

		public TextEdit() : this(new RepositoryItemTextEdit())
		{
		}

		internal TextEdit(RepositoryItem item) : base(item)
		{
			_TextBox.Dock = DockStyle.Fill;
			_TextBox.TextChanged += new EventHandler(TextBox_TextChanged);
			HostControl(_TextBox);
		}

		internal TextBox TextBox { get { return _TextBox; } }

		internal override void ApplyProperties()
		{
			RepositoryItemTextEdit textItem = Item as RepositoryItemTextEdit;
			_TextBox.PasswordChar = textItem != null ? textItem.PasswordChar : '\0';
			_TextBox.BorderStyle = Item.BorderStyle == BorderStyles.NoBorder || InGrid ? BorderStyle.None : BorderStyle.Fixed3D;
		}

		internal override void ShowValue()
		{
			string text = DisplayText;
			// Left alone when equal, so that typing keeps the caret where it is.
			if (_TextBox.Text == text)
				return;
			_Showing = true;
			_TextBox.Text = text;
			_Showing = false;
		}

		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			if (!_Showing && !_TextBox.ReadOnly)
				EditValue = _TextBox.Text;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// A character sent to the edit itself (a grid starting the edit by typing) goes into the text box.
			if (!e.Handled && !_KeyFromInner && !char.IsControl(e.KeyChar) && !_TextBox.ReadOnly)
				_TextBox.SelectedText = e.KeyChar.ToString();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_TextBox.Focus();
		}

		internal override bool WantsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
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
			ApplyProperties();
			if (selectAll)
				_TextBox.SelectAll();
			else
				_TextBox.SelectionStart = _TextBox.TextLength;
		}
	}

	/// <summary>
	/// A text edit with buttons at its right edge: one per entry of the item's Buttons, or a single
	/// default button. A click raises the item's ButtonClick with this edit as the sender.
	/// </summary>
	public class ButtonEdit : TextEdit
	{
		private readonly Panel _ButtonPanel = new Panel();

		public ButtonEdit() : this(new RepositoryItemButtonEdit())
		{
		}

		internal ButtonEdit(RepositoryItemButtonEdit item) : base(item)
		{
			_ButtonPanel.Dock = DockStyle.Right;
			Controls.Add(_ButtonPanel);
			TextBox.BringToFront();
		}

		internal virtual ButtonPredefines DefaultButtonKind { get { return ButtonPredefines.Ellipsis; } }

		internal override void ApplyProperties()
		{
			base.ApplyProperties();
			RepositoryItemButtonEdit buttonItem = (RepositoryItemButtonEdit)Item;
			buttonItem.Buttons.Changed -= new EventHandler(Buttons_Changed);
			buttonItem.Buttons.Changed += new EventHandler(Buttons_Changed);
			CreateButtons();
		}

		private void Buttons_Changed(object sender, EventArgs e)
		{
			CreateButtons();
		}

		private void CreateButtons()
		{
			while (_ButtonPanel.Controls.Count > 0)
				_ButtonPanel.Controls[0].Dispose();
			EditorButtonCollection buttons = ((RepositoryItemButtonEdit)Item).Buttons;
			if (buttons.Count == 0)
				AddButton(new EditorButton(DefaultButtonKind));
			else
				for (int i = buttons.Count - 1; i >= 0; i--)
					AddButton(buttons[i]);
			_ButtonPanel.Width = _ButtonPanel.Controls.Count * EditButtonControl.ButtonWidth;
		}

		private void AddButton(EditorButton button)
		{
			EditButtonControl control = new EditButtonControl(button);
			control.Click += delegate(object sender, EventArgs e) { OnButtonClick(button); };
			_ButtonPanel.Controls.Add(control);
		}

		internal virtual void OnButtonClick(EditorButton button)
		{
			((RepositoryItemButtonEdit)Item).RaiseButtonClick(this, new ButtonPressedEventArgs(button));
		}

		/// <summary>A button that draws its kind and does not take the focus from the text.</summary>
		private class EditButtonControl : Button
		{
			internal const int ButtonWidth = 18;
			private readonly EditorButton _Button;

			public EditButtonControl(EditorButton button)
			{
				_Button = button;
				SetStyle(ControlStyles.Selectable, false);
				TabStop = false;
				Dock = DockStyle.Right;
				Width = ButtonWidth;
				if (button.Kind == ButtonPredefines.Ellipsis)
					Text = "...";
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				if (_Button.Kind != ButtonPredefines.Combo)
					return;
				int x = Width / 2, y = Height / 2 - 1;
				e.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
					new Point[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
			}
		}
	}
}
