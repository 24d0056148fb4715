// Stand-in for the DevExpress WinForms controls, which no registry serves: a bar, shown as a menu, tool or status strip.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
	public enum BarDockStyle { Top, Bottom }
	public enum BarCanDockStyle { All, Bottom }

	public class BarOptions
	{
		public bool UseWholeRow { get; set; }
		public bool MultiLine { get; set; }
		public bool AllowQuickCustomization { get; set; } = true;
		public bool DrawDragBorder { get; set; } = true;
		public bool DrawSizeGrip { get; set; }
		public bool DisableClose { get; set; }
		public bool DisableCustomization { get; set; }
		public bool RotateWhenVertical { get; set; } = true;
	}

	/// <summary>
	/// A row of links. Once its manager is realised it shows as a strip in the dock control of its
	/// DockStyle: a MenuStrip for the manager's main menu, a StatusStrip for its status bar and a
	/// ToolStrip otherwise, placed by DockRow, DockCol and Offset.
	/// </summary>
	public class Bar : ILinkOwner
	{
		private readonly LinkList _Links;
		private readonly BarOptions _OptionsBar = new BarOptions();
		private readonly AppearanceObject _Appearance = new AppearanceObject();
		private BarManager _Manager;
		private ToolStrip _Strip;
		private string _Text;
		private bool _Visible = true;
		private BarDockStyle _DockStyle;
		private int _DockRow;
		private int _DockCol;
		private int _Offset;

		public Bar()
		{
			_Links = new LinkList(this);
		}

		public string BarName { get; set; }
		public BarCanDockStyle CanDockStyle { get; set; }
		public Point FloatLocation { get; set; }
		public BarOptions OptionsBar { get { return _OptionsBar; } }
		public AppearanceObject Appearance { get { return _Appearance; } }
		public LinksInfo LinksPersistInfo { get { return _Links.PersistInfo; } }
		public BarItemLinkCollection ItemLinks { get { return _Links.ItemLinks; } }

		public string Text
		{
			get { return _Text; }
			set
			{
				_Text = value;
				if (_Strip != null)
					_Strip.Text = value;
			}
		}

		public bool Visible
		{
			get { return _Visible; }
			set
			{
				_Visible = value;
				if (_Strip != null)
					_Strip.Visible = value;
				Relayout();
			}
		}

		public BarDockStyle DockStyle
		{
			get { return _DockStyle; }
			set { _DockStyle = value; Realize(); }
		}

		public int DockRow
		{
			get { return _DockRow; }
			set { _DockRow = value; Relayout(); }
		}

		public int DockCol
		{
			get { return _DockCol; }
			set { _DockCol = value; Relayout(); }
		}

		public int Offset
		{
			get { return _Offset; }
			set { _Offset = value; Relayout(); }
		}

		/// <summary>Setting the manager adds the bar to its Bars.</summary>
		public BarManager Manager
		{
			get { return _Manager; }
			set
			{
				if (_Manager == value)
					return;
				if (_Manager != null)
					_Manager.Bars.Remove(this);
				if (value != null)
					value.Bars.Add(this);
			}
		}

		internal void SetManager(BarManager manager)
		{
			_Manager = manager;
			if (manager == null)
				RemoveStrip();
			else
				Realize();
		}

		internal ToolStrip Strip { get { return _Strip; } }

		public BarItemLink AddItem(BarItem item)
		{
			return ItemLinks.Add(item);
		}

		public void ClearLinks()
		{
			ItemLinks.Clear();
		}

		void ILinkOwner.OnLinksChanged()
		{
			if (_Strip != null)
				Fill();
		}

		private void Fill()
		{
			_Links.Fill(_Strip.Items, _Strip, _Strip is MenuStrip, true, _Manager, this);
		}

		/// <summary>Makes the strip of the right kind, fills it and docks it; waits while the manager initialises.</summary>
		internal void Realize()
		{
			if (_Manager == null || !_Manager.IsRealized)
				return;
			Type stripType = _Manager.MainMenu == this ? typeof(MenuStrip) : _Manager.StatusBar == this ? typeof(StatusStrip) : typeof(ToolStrip);
			if (_Strip == null || _Strip.GetType() != stripType)
			{
				RemoveStrip();
				_Strip = (ToolStrip)Activator.CreateInstance(stripType);
				_Strip.Tag = this;
				_Strip.Dock = System.Windows.Forms.DockStyle.None;
				_Strip.ShowItemToolTips = true;
				_Strip.SizeChanged += delegate { Relayout(); };
				if (_Strip is StatusStrip)
					((StatusStrip)_Strip).SizingGrip = _OptionsBar.DrawSizeGrip;
				else if (!(_Strip is MenuStrip))
					_Strip.GripStyle = _OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
				Form form = _Manager.Form as Form;
				MenuStrip menuStrip = _Strip as MenuStrip;
				// Given to the form only once shown: a hidden one would take the place of the form's MainMenu.
				if (menuStrip != null && form != null)
					menuStrip.VisibleChanged += delegate { if (menuStrip.Visible) form.MainMenuStrip = menuStrip; };
			}
			_Strip.Text = _Text;
			_Strip.Visible = _Visible;
			Fill();
			BarDockControl dockControl = _Manager.DockControls.Find(_DockStyle);
			if (_Strip.Parent != dockControl)
			{
				if (_Strip.Parent != null)
					_Strip.Parent.Controls.Remove(_Strip);
				if (dockControl != null)
					dockControl.Controls.Add(_Strip);
			}
			Relayout();
		}

		private void RemoveStrip()
		{
			if (_Strip == null)
				return;
			LinkList.Release(_Strip.Items);
			// Not disposed: a split button in it may share the drop-down of a popup menu.
			Control parent = _Strip.Parent;
			if (parent != null)
				parent.Controls.Remove(_Strip);
			_Strip = null;
		}

		private void Relayout()
		{
			if (_Strip != null && _Strip.Parent != null)
				_Strip.Parent.PerformLayout();
		}
	}
}
