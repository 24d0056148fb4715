using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Measures and paints an owner-drawn menu item: a 16x16 command icon in a left column, the
	/// caption, and the shortcut on the right.
	/// </summary>
	public class MenuDrawHelper
	{
		private const int IconColumnWidth = 24;
		private const int IconSize = 16;
		private const int SeparatorHeight = 8;

		private MenuItem _Item;
		private Graphics _Graphics;
		private Image _Icon;
		private Font _Font = SystemInformation.MenuFont;

		public MenuDrawHelper(MenuItem item, Graphics g, Image icon)
		{
			_Item = item;
			_Graphics = g;
			_Icon = icon;
		}

		public bool IsSeperator()
		{
			return _Item.Text == "-";
		}

		public int CalcHeight()
		{
			if(IsSeperator()) return SeparatorHeight;
			// Example: a 13 px menu font gives max(16 + 4, 13 + 6) = 20 px, so the icon always has
			// at least 2 px above and below.
			return Math.Max(IconSize + 4, _Font.Height + 6);
		}

		public int CalcWidth()
		{
			// The width is the 24 px icon column, the caption width and 8 px right padding. A
			// shortcut adds its own width plus a 16 px gap.
			int width = IconColumnWidth + (int)_Graphics.MeasureString(_Item.Text, _Font).Width + 8;
			string shortcut = GetShortcutText();
			if(shortcut.Length > 0)
			{
				width += (int)_Graphics.MeasureString(shortcut, _Font).Width + 16;
			}
			return width;
		}

		public void DrawBackground(Rectangle r, bool selected)
		{
			_Graphics.FillRectangle(selected && _Item.Enabled ? SystemBrushes.Highlight : SystemBrushes.Menu, r);
		}

		public void DrawSeperator(Rectangle r)
		{
			int y = r.Top + r.Height / 2;
			_Graphics.DrawLine(SystemPens.ControlDark, r.Left + IconColumnWidth, y, r.Right - 2, y);
			_Graphics.DrawLine(SystemPens.ControlLightLight, r.Left + IconColumnWidth, y + 1, r.Right - 2, y + 1);
		}

		public void DrawMenu(Rectangle r, bool selected)
		{
			// The icon is centred in its column. (24 − 16) / 2 gives a 4 px left inset.
			Rectangle iconRect = new Rectangle(r.Left + (IconColumnWidth - IconSize) / 2, r.Top + (r.Height - IconSize) / 2, IconSize, IconSize);
			if(_Icon != null)
			{
				_Graphics.DrawImage(_Icon, iconRect);
			}

			Color color = !_Item.Enabled ? SystemColors.GrayText : (selected ? SystemColors.HighlightText : SystemColors.MenuText);
			Rectangle textRect = new Rectangle(r.Left + IconColumnWidth, r.Top, r.Width - IconColumnWidth - 8, r.Height);
			using(StringFormat format = new StringFormat())
			using(Brush brush = new SolidBrush(color))
			{
				format.LineAlignment = StringAlignment.Center;
				// Show draws an '&' in the caption as an underline under the next character
				// instead of as text.
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				_Graphics.DrawString(_Item.Text, _Font, brush, textRect, format);
				format.Alignment = StringAlignment.Far;
				// The same rectangle is reused with right alignment, so the shortcut sits at the
				// right edge. An empty shortcut draws nothing.
				_Graphics.DrawString(GetShortcutText(), _Font, brush, textRect, format);
			}
		}

		private string GetShortcutText()
		{
			// Returns empty when the item hides its shortcut or has none, and CalcWidth then adds
			// no shortcut space.
			if(!_Item.ShowShortcut || _Item.Shortcut == Shortcut.None) return string.Empty;
			return TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)_Item.Shortcut);
		}
	}
}
