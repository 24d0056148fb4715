// Stand-in for the DevExpress WinForms controls, which no registry serves: a colour picking edit.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// Shows a colour swatch and its name; the button opens a colour dialog. EditValue holds a
	/// Color, or an ARGB int when the edit serves an integer grid column, and ColorChanged follows
	/// every change of it.
	/// </summary>
	public class ColorEdit : ButtonEdit
	{
		private readonly Panel _Swatch = new Panel();

		public ColorEdit() : base(new RepositoryItemColorEdit())
		{
			TextBox.ReadOnly = true;
			TextBox.BackColor = SystemColors.Window;
			_Swatch.Dock = DockStyle.Left;
			_Swatch.Width = 20;
			_Swatch.BorderStyle = BorderStyle.FixedSingle;
			Controls.Add(_Swatch);
			TextBox.BringToFront();
		}

		public event EventHandler ColorChanged;

		public RepositoryItemColorEdit Properties
		{
			get { return (RepositoryItemColorEdit)Item; }
		}

		public Color Color
		{
			get
			{
				if (EditValue is Color)
					return (Color)EditValue;
				if (EditValue is int)
					return Color.FromArgb((int)EditValue);
				return Color.Empty;
			}
			set { EditValue = EditValue is int ? (object)value.ToArgb() : value; }
		}

		internal override ButtonPredefines DefaultButtonKind { get { return ButtonPredefines.Combo; } }

		internal override void OnEditValueChanged()
		{
			base.OnEditValueChanged();
			if (ColorChanged != null)
				ColorChanged(this, EventArgs.Empty);
		}

		internal override void ShowValue()
		{
			Color color = Color;
			_Swatch.BackColor = color.IsEmpty ? SystemColors.Window : Color.FromArgb(255, color);
			TextBox.Text = ColorText(color);
		}

		private static string ColorText(Color color)
		{
			if (color.IsEmpty)
				return string.Empty;
			if (color.IsNamedColor)
				return color.Name;
			if (color.A < 255)
				return string.Format("{0}, {1}, {2}, {3}", color.A, color.R, color.G, color.B);
			return string.Format("{0}, {1}, {2}", color.R, color.G, color.B);
		}

		internal override void OnButtonClick(EditorButton button)
		{
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.FullOpen = true;
				if (!Color.IsEmpty)
					dialog.Color = Color;
				if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
					Color = dialog.Color;
			}
		}
	}
}
