// Stand-in for the DevExpress WinForms controls, which no registry serves: the bar manager that puts the bars on its form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DevExpress.XtraBars
{
	public class BarManagerCategory
	{
		private readonly string _Name;

		public BarManagerCategory(string name, Guid guid)
		{
			_Name = name;
		}

		internal string Name { get { return _Name; } }
	}

	public class BarManagerCategoryCollection : CollectionBase
	{
		public BarManagerCategory this[string name]
		{
			get
			{
				foreach (BarManagerCategory category in InnerList)
					if (category.Name == name)
						return category;
				return null;
			}
		}

		public void AddRange(BarManagerCategory[] categories)
		{
			InnerList.AddRange(categories);
		}
	}

	public class Bars : CollectionBase
	{
		private readonly BarManager _Manager;

		internal Bars(BarManager manager)
		{
			_Manager = manager;
		}

		public Bar this[int index] { get { return (Bar)InnerList[index]; } }

		public void AddRange(Bar[] bars)
		{
			foreach (Bar bar in bars)
				Add(bar);
		}

		internal void Add(Bar bar)
		{
			if (!InnerList.Contains(bar))
				List.Add(bar);
		}

		internal void Remove(Bar bar)
		{
			List.Remove(bar);
		}

		public int IndexOf(Bar bar)
		{
			return InnerList.IndexOf(bar);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((Bar)value).SetManager(_Manager);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((Bar)value).SetManager(null);
		}

		protected override void OnClear()
		{
			foreach (Bar bar in InnerList)
				bar.SetManager(null);
		}
	}

	/// <summary>The manager's items; an item added without an Id gets the next free one.</summary>
	public class BarItems : CollectionBase
	{
		private readonly BarManager _Manager;

		internal BarItems(BarManager manager)
		{
			_Manager = manager;
		}

		public void AddRange(BarItem[] items)
		{
			foreach (BarItem item in items)
				Add(item);
		}

		public void Add(BarItem item)
		{
			if (item.Id < 0)
				item.Id = _Manager.MaxItemId++;
			InnerList.Add(item);
		}
	}

	/// <summary>
	/// The band along one edge of the form that holds the bars docked there, row under row, each
	/// row ordered by DockCol and Offset. Its height follows its rows.
	/// </summary>
	public class BarDockControl : Control
	{
		private bool _Arranging;

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			Arrange();
		}

		private void Arrange()
		{
			if (_Arranging)
				return;
			_Arranging = true;
			try
			{
				List<Bar> bars = new List<Bar>();
				foreach (Control control in Controls)
				{
					Bar bar = control.Tag as Bar;
					if (bar != null && bar.Visible && bar.Strip == control)
						bars.Add(bar);
				}
				bars.Sort(CompareBars);
				int x = 0, y = 0, rowHeight = 0;
				Bar previous = null;
				foreach (Bar bar in bars)
				{
					ToolStrip strip = bar.Strip;
					bool wholeRow = IsWholeRow(bar);
					if (previous != null && (RowKey(previous) != RowKey(bar) || wholeRow || IsWholeRow(previous)))
					{
						y += rowHeight;
						x = rowHeight = 0;
					}
					if (wholeRow)
					{
						strip.AutoSize = false;
						strip.SetBounds(0, y, Width, StripHeight(strip));
					}
					else
					{
						strip.AutoSize = true;
						x = Math.Max(x, bar.Offset);
						strip.Location = new Point(x, y);
						x += strip.Width;
					}
					rowHeight = Math.Max(rowHeight, strip.Height);
					previous = bar;
				}
				if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
					Height = y + rowHeight;
			}
			finally
			{
				_Arranging = false;
			}
		}

		/// <summary>The height of a strip stretched over the row: that of its tallest item.</summary>
		private static int StripHeight(ToolStrip strip)
		{
			// Not the strip's preferred size, which on Mono grows with the items it has stretched.
			int height = 22;
			foreach (ToolStripItem item in strip.Items)
				if (item.Available)
					height = Math.Max(height, item.GetPreferredSize(Size.Empty).Height + item.Margin.Vertical);
			return height + strip.Padding.Vertical;
		}

		private static bool IsWholeRow(Bar bar)
		{
			return bar.OptionsBar.UseWholeRow || bar.Strip is MenuStrip || bar.Strip is StatusStrip;
		}

		/// <summary>The main menu is the first row of its band and the status bar the last.</summary>
		private static int RowKey(Bar bar)
		{
			if (bar.Strip is MenuStrip)
				return int.MinValue;
			if (bar.Strip is StatusStrip)
				return int.MaxValue;
			return bar.DockRow;
		}

		private static int CompareBars(Bar a, Bar b)
		{
			int result = RowKey(a).CompareTo(RowKey(b));
			if (result == 0)
				result = a.DockCol.CompareTo(b.DockCol);
			if (result == 0)
				result = a.Offset.CompareTo(b.Offset);
			return result;
		}
	}

	/// <summary>The manager's dock controls; one added without a Dock takes Top, Bottom, Left, Right in the order added.</summary>
	public class BarDockControls
	{
		private static readonly DockStyle[] _Sides = { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };
		private readonly List<BarDockControl> _Controls = new List<BarDockControl>();

		public void Add(BarDockControl control)
		{
			if (control.Dock == DockStyle.None && _Controls.Count < _Sides.Length)
				control.Dock = _Sides[_Controls.Count];
			_Controls.Add(control);
		}

		internal BarDockControl Find(BarDockStyle style)
		{
			DockStyle dock = style == BarDockStyle.Bottom ? DockStyle.Bottom : DockStyle.Top;
			foreach (BarDockControl control in _Controls)
				if (control.Dock == dock)
					return control;
			return null;
		}
	}

	/// <summary>
	/// Owns the bars, items and categories of one form. At EndInit (and at once for later changes)
	/// it realises its bars as strips in its dock controls. It fires item shortcuts for the focused
	/// form, and saves the bars' placement to the registry.
	/// </summary>
	public class BarManager : Component, ISupportInitialize
	{
		private static readonly List<BarManager> _Live = new List<BarManager>();
		private static ShortcutFilter _Filter;
		private readonly Bars _Bars;
		private readonly BarItems _Items;
		private readonly BarManagerCategoryCollection _Categories = new BarManagerCategoryCollection();
		private readonly BarDockControls _DockControls = new BarDockControls();
		private int _InitCount;
		private Control _Form;

		public BarManager()
		{
			_Bars = new Bars(this);
			_Items = new BarItems(this);
		}

		public BarManager(IContainer container) : this()
		{
			container.Add(this);
		}

		public Bars Bars { get { return _Bars; } }
		public BarItems Items { get { return _Items; } }
		public BarManagerCategoryCollection Categories { get { return _Categories; } }
		public BarDockControls DockControls { get { return _DockControls; } }
		public ImageList Images { get; set; }
		public ImageList LargeImages { get; set; }
		public Bar MainMenu { get; set; }
		public Bar StatusBar { get; set; }
		public int MaxItemId { get; set; }
		public bool AllowCustomization { get; set; }
		public bool AllowQuickCustomization { get; set; }
		public bool AllowMoveBarOnToolbar { get; set; }
		public bool AllowShowToolbarsPopup { get; set; }

		public Control Form
		{
			get { return _Form; }
			set
			{
				_Form = value;
				lock (_Live)
				{
					if (!_Live.Contains(this))
						_Live.Add(this);
					if (_Filter == null)
					{
						_Filter = new ShortcutFilter();
						Application.AddMessageFilter(_Filter);
					}
				}
				Realize();
			}
		}

		/// <summary>The managers whose form is still open.</summary>
		internal static BarManager[] Live
		{
			get
			{
				lock (_Live)
				{
					_Live.RemoveAll(delegate(BarManager manager) { return manager._Form == null || manager._Form.IsDisposed; });
					return _Live.ToArray();
				}
			}
		}

		internal bool IsRealized { get { return _InitCount == 0 && _Form != null; } }

		public void BeginInit()
		{
			_InitCount++;
		}

		public void EndInit()
		{
			if (_InitCount > 0)
				_InitCount--;
			Realize();
		}

		private void Realize()
		{
			if (!IsRealized)
				return;
			foreach (Bar bar in _Bars)
				bar.Realize();
		}

		protected override void Dispose(bool disposing)
		{
			lock (_Live)
				_Live.Remove(this);
			base.Dispose(disposing);
		}

		/// <summary>Fires the enabled, shown item whose shortcut is the key; true when one fired.</summary>
		internal bool ProcessShortcut(Keys key)
		{
			foreach (BarItem item in _Items)
			{
				if (item.ItemShortcut == null || item.ItemShortcut.Key != key)
					continue;
				BarItemLink link = item.GetShortcutLink(this);
				if (link != null)
				{
					item.Press(link);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stores each bar's visibility and placement under HKEY_CURRENT_USER\keyPath\BarName.
		/// Any registry failure leaves the stored layout as it was.
		/// </summary>
		public void SaveToRegistry(string keyPath)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(NormalizeKeyPath(keyPath)))
					foreach (Bar bar in _Bars)
						using (RegistryKey barKey = key.CreateSubKey(BarKeyName(bar)))
						{
							barKey.SetValue("Visible", bar.Visible ? 1 : 0);
							barKey.SetValue("DockStyle", (int)bar.DockStyle);
							barKey.SetValue("DockRow", bar.DockRow);
							barKey.SetValue("DockCol", bar.DockCol);
							barKey.SetValue("Offset", bar.Offset);
						}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Gives the bars stored by SaveToRegistry their placement again; a bar not stored keeps its own.</summary>
		public void RestoreFromRegistry(string keyPath)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(NormalizeKeyPath(keyPath)))
				{
					if (key == null)
						return;
					foreach (Bar bar in _Bars)
						using (RegistryKey barKey = key.OpenSubKey(BarKeyName(bar)))
						{
							if (barKey == null)
								continue;
							bar.DockStyle = (BarDockStyle)Convert.ToInt32(barKey.GetValue("DockStyle", (int)bar.DockStyle));
							bar.DockRow = Convert.ToInt32(barKey.GetValue("DockRow", bar.DockRow));
							bar.DockCol = Convert.ToInt32(barKey.GetValue("DockCol", bar.DockCol));
							bar.Offset = Convert.ToInt32(barKey.GetValue("Offset", bar.Offset));
							bar.Visible = Convert.ToInt32(barKey.GetValue("Visible", bar.Visible ? 1 : 0)) != 0;
						}
				}
			}
			catch (Exception)
			{
			}
		}

		private static string NormalizeKeyPath(string keyPath)
		{
			List<string> parts = new List<string>(keyPath.Split('\\'));
			parts.RemoveAll(delegate(string part) { return part.Length == 0; });
			if (parts.Count > 0 && string.Equals(parts[0], "HKEY_CURRENT_USER", StringComparison.OrdinalIgnoreCase))
				parts.RemoveAt(0);
			return string.Join("\\", parts.ToArray());
		}

		private static string BarKeyName(Bar bar)
		{
			return string.IsNullOrEmpty(bar.BarName) ? "Bar" : bar.BarName.Replace('\\', '_');
		}

		/// <summary>
		/// Takes key presses before the focused control: from the focused control outwards, the
		/// first form with a bar manager that knows the shortcut fires it and swallows the key.
		/// </summary>
		private class ShortcutFilter : IMessageFilter
		{
			private const int WM_KEYDOWN = 0x100;
			private const int WM_SYSKEYDOWN = 0x104;

			public bool PreFilterMessage(ref Message m)
			{
				if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN)
					return false;
				Keys key = ((Keys)(int)(long)m.WParam & Keys.KeyCode) | Control.ModifierKeys;
				BarManager[] managers = Live;
				for (Control control = Control.FromChildHandle(m.HWnd); control != null; control = control.Parent)
					foreach (BarManager manager in managers)
						if (manager._Form == control && manager.ProcessShortcut(key))
							return true;
				return false;
			}
		}
	}

	/// <summary>The paint style of bars and docking windows, kept as set at start.</summary>
	public class BarAndDockingController
	{
		private static readonly BarAndDockingController _Default = new BarAndDockingController();

		public static BarAndDockingController Default { get { return _Default; } }

		public string PaintStyleName { get; set; }
	}
}
