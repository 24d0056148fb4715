// Stand-in for the DevExpress WinForms controls, which no registry serves: bar items, shown as tool strip items.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public enum BarItemVisibility { Always, Never, OnlyInMenus }
	public enum BarItemPaintStyle { Standard, CaptionInMenu, CaptionGlyph }
	public enum BarButtonStyle { Default, Check, DropDown }
	public enum BarStaticItemSize { None, Content, Spring }

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public class ItemClickEventArgs : EventArgs
	{
		private readonly BarItem _Item;
		private readonly BarItemLink _Link;

		public ItemClickEventArgs(BarItem item, BarItemLink link)
		{
			_Item = item;
			_Link = link;
		}

		public BarItem Item { get { return _Item; } }
		public BarItemLink Link { get { return _Link; } }
	}

	public class BarShortcut
	{
		private readonly Keys _Key;

		public BarShortcut(Keys key)
		{
			_Key = key;
		}

		internal Keys Key { get { return _Key; } }
	}

	/// <summary>Where one tool strip item of a bar item sits; kept in the strip item's Tag.</summary>
	internal class BarItemView
	{
		internal readonly BarItemLink Link;
		internal readonly bool MenuStyle;
		internal readonly bool InBar;
		internal readonly BarManager Manager;
		internal readonly Bar RootBar;

		internal BarItemView(BarItemLink link, bool menuStyle, bool inBar, BarManager manager, Bar rootBar)
		{
			Link = link;
			MenuStyle = menuStyle;
			InBar = inBar;
			Manager = manager;
			RootBar = rootBar;
		}
	}

	/// <summary>
	/// A command shown through its links: each link in a bar, menu or popup gets a tool strip item
	/// (a view), and every change of caption, glyph, state or visibility goes to all views at once.
	/// A click on a view raises ItemClick with the item as sender and the view's link.
	/// </summary>
	public class BarItem : Component
	{
		private readonly List<ToolStripItem> _Views = new List<ToolStripItem>();
		private string _Caption = string.Empty;
		private string _Hint;
		private Image _Glyph;
		private int _ImageIndex = -1;
		private bool _Enabled = true;
		private BarItemVisibility _Visibility;
		private BarItemPaintStyle _PaintStyle;
		private BarShortcut _ItemShortcut;
		private Font _OwnFont;
		private bool _UseOwnFont;

		public int Id { get; set; } = -1;
		public string Name { get; set; }
		public object Tag { get; set; }
		public Guid CategoryGuid { get; set; }
		public BarManagerCategory Category { get; set; }

		public event ItemClickEventHandler ItemClick;

		public string Caption
		{
			get { return _Caption; }
			set { _Caption = value == null ? string.Empty : value; UpdateViews(); }
		}

		public string Hint
		{
			get { return _Hint; }
			set { _Hint = value; UpdateViews(); }
		}

		public Image Glyph
		{
			get { return _Glyph; }
			set { _Glyph = value; UpdateViews(); }
		}

		public int ImageIndex
		{
			get { return _ImageIndex; }
			set { _ImageIndex = value; UpdateViews(); }
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; UpdateViews(); }
		}

		public BarItemVisibility Visibility
		{
			get { return _Visibility; }
			set { _Visibility = value; UpdateViews(); }
		}

		public BarItemPaintStyle PaintStyle
		{
			get { return _PaintStyle; }
			set { _PaintStyle = value; UpdateViews(); }
		}

		public BarShortcut ItemShortcut
		{
			get { return _ItemShortcut; }
			set { _ItemShortcut = value; UpdateViews(); }
		}

		public Font OwnFont
		{
			get { return _OwnFont != null ? _OwnFont : Control.DefaultFont; }
			set { _OwnFont = value; UpdateViews(); }
		}

		public bool UseOwnFont
		{
			get { return _UseOwnFont; }
			set { _UseOwnFont = value; UpdateViews(); }
		}

		internal void OnItemClick(BarItemLink link)
		{
			if (ItemClick != null)
				ItemClick(this, new ItemClickEventArgs(this, link));
		}

		/// <summary>What a click on a view, or the shortcut, does.</summary>
		internal virtual void Press(BarItemLink link)
		{
			OnItemClick(link);
		}

		/// <summary>The link of a view through which the shortcut may fire, or null.</summary>
		internal BarItemLink GetShortcutLink(BarManager manager)
		{
			if (!_Enabled || _Visibility == BarItemVisibility.Never)
				return null;
			foreach (ToolStripItem view in _Views)
			{
				BarItemView info = (BarItemView)view.Tag;
				if (info.Manager == manager && (info.RootBar == null || info.RootBar.Visible))
					return info.Link;
			}
			return null;
		}

		internal ToolStripItem CreateView(BarItemLink link, bool menuStyle, bool inBar, BarManager manager, Bar rootBar)
		{
			ToolStripItem view = CreateStripItem(menuStyle);
			view.Tag = new BarItemView(link, menuStyle, inBar, manager, rootBar);
			_Views.Add(view);
			UpdateView(view);
			OnViewCreated(view);
			return view;
		}

		/// <summary>Forgets a view its owner has dropped, with the views inside it.</summary>
		internal virtual void ReleaseView(ToolStripItem view)
		{
			_Views.Remove(view);
		}

		internal List<ToolStripItem> Views { get { return _Views; } }

		internal virtual ToolStripItem CreateStripItem(bool menuStyle)
		{
			ToolStripItem view = menuStyle ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			view.Click += new EventHandler(View_Click);
			return view;
		}

		internal void View_Click(object sender, EventArgs e)
		{
			Press(((BarItemView)((ToolStripItem)sender).Tag).Link);
		}

		internal virtual void OnViewCreated(ToolStripItem view)
		{
		}

		internal void UpdateViews()
		{
			foreach (ToolStripItem view in _Views.ToArray())
				UpdateView(view);
		}

		internal virtual void UpdateView(ToolStripItem view)
		{
			BarItemView info = (BarItemView)view.Tag;
			view.Text = _Caption;
			view.Enabled = _Enabled;
			view.Available = _Visibility == BarItemVisibility.Always || (_Visibility == BarItemVisibility.OnlyInMenus && !info.InBar);
			view.AutoToolTip = false;
			view.ToolTipText = string.IsNullOrEmpty(_Hint) ? _Caption.Replace("&", string.Empty) : _Hint;
			if (_UseOwnFont)
				view.Font = OwnFont;
			Image image = GetImage(info);
			view.Image = image;
			if (info.MenuStyle)
				view.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			else if (image == null)
				view.DisplayStyle = ToolStripItemDisplayStyle.Text;
			else
				view.DisplayStyle = _PaintStyle == BarItemPaintStyle.CaptionGlyph ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
			ToolStripMenuItem menuItem = view as ToolStripMenuItem;
			if (menuItem != null && _ItemShortcut != null)
			{
				// Shown only: the bar manager fires shortcuts itself (see BarManager.ProcessShortcut).
				menuItem.ShortcutKeyDisplayString = new KeysConverter().ConvertToString(_ItemShortcut.Key);
				menuItem.ShowShortcutKeys = true;
			}
		}

		internal virtual Image GetImage(BarItemView info)
		{
			if (_Glyph != null)
				return _Glyph;
			return GetListImage(info.Manager == null ? null : info.Manager.Images, _ImageIndex);
		}

		internal static Image GetListImage(ImageList images, int index)
		{
			return images != null && index >= 0 && index < images.Images.Count ? images.Images[index] : null;
		}
	}

	/// <summary>
	/// A button: a menu item in menus, a tool button in bars. The Check style toggles Down on each
	/// press; the DropDown style with a DropDownControl becomes a split button, or a plain drop-down
	/// button when ActAsDropDown is set.
	/// </summary>
	public class BarBaseButtonItem : BarItem
	{
		private bool _Down;

		public BarButtonStyle ButtonStyle { get; set; }
		public PopupMenu DropDownControl { get; set; }
		public bool ActAsDropDown { get; set; }

		public bool Down
		{
			get { return _Down; }
			set { _Down = value; UpdateViews(); }
		}

		internal override void Press(BarItemLink link)
		{
			if (ButtonStyle == BarButtonStyle.Check)
				Down = !_Down;
			base.Press(link);
		}

		internal override ToolStripItem CreateStripItem(bool menuStyle)
		{
			if (menuStyle || ButtonStyle != BarButtonStyle.DropDown || DropDownControl == null)
				return base.CreateStripItem(menuStyle);
			if (ActAsDropDown)
			{
				ToolStripDropDownButton dropDownButton = new ToolStripDropDownButton();
				dropDownButton.DropDown = DropDownControl.Strip;
				return dropDownButton;
			}
			ToolStripSplitButton splitButton = new ToolStripSplitButton();
			splitButton.DropDown = DropDownControl.Strip;
			splitButton.ButtonClick += new EventHandler(View_Click);
			return splitButton;
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			if (view is ToolStripButton)
				((ToolStripButton)view).Checked = _Down;
			else if (view is ToolStripMenuItem)
				((ToolStripMenuItem)view).Checked = _Down;
		}
	}

	public class BarButtonItem : BarBaseButtonItem
	{
		public BarButtonItem()
		{
		}

		/// <summary>Makes the item and registers it with the manager, which gives it a new Id.</summary>
		public BarButtonItem(BarManager manager, string caption)
		{
			Caption = caption;
			manager.Items.Add(this);
		}
	}

	/// <summary>A button with its large image above the caption in bars.</summary>
	public class BarLargeButtonItem : BarButtonItem
	{
		private int _LargeImageIndex = -1;

		public int LargeImageIndex
		{
			get { return _LargeImageIndex; }
			set { _LargeImageIndex = value; UpdateViews(); }
		}

		internal override Image GetImage(BarItemView info)
		{
			Image large = info.MenuStyle || info.Manager == null ? null : GetListImage(info.Manager.LargeImages, _LargeImageIndex);
			return large != null ? large : base.GetImage(info);
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			if (!((BarItemView)view.Tag).MenuStyle)
			{
				view.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
				view.TextImageRelation = TextImageRelation.ImageAboveText;
			}
		}
	}

	/// <summary>A text label; in the status bar it can take all the room left (Spring).</summary>
	public class BarStaticItem : BarItem
	{
		private BarStaticItemSize _AutoSize = BarStaticItemSize.Content;
		private StringAlignment _TextAlignment;
		private int _Width;

		public BarStaticItemSize AutoSize
		{
			get { return _AutoSize; }
			set { _AutoSize = value; UpdateViews(); }
		}

		public StringAlignment TextAlignment
		{
			get { return _TextAlignment; }
			set { _TextAlignment = value; UpdateViews(); }
		}

		public int Width
		{
			get { return _Width; }
			set { _Width = value; UpdateViews(); }
		}

		internal override ToolStripItem CreateStripItem(bool menuStyle)
		{
			ToolStripStatusLabel label = new ToolStripStatusLabel();
			label.Click += new EventHandler(View_Click);
			return label;
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			ToolStripStatusLabel label = (ToolStripStatusLabel)view;
			label.Spring = _AutoSize == BarStaticItemSize.Spring;
			label.AutoSize = _AutoSize != BarStaticItemSize.None;
			if (_AutoSize == BarStaticItemSize.None)
				label.Width = _Width;
			label.TextAlign = _TextAlignment == StringAlignment.Near ? ContentAlignment.MiddleLeft
				: _TextAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleRight;
		}
	}

	/// <summary>
	/// An item holding links of its own: a submenu in menus, a drop-down button in bars. Its views
	/// are refilled whenever its links change.
	/// </summary>
	public class BarCustomContainerItem : BarItem, ILinkOwner
	{
		private readonly LinkList _Links;

		public BarCustomContainerItem()
		{
			_Links = new LinkList(this);
		}

		public LinksInfo LinksPersistInfo { get { return _Links.PersistInfo; } }
		public BarItemLinkCollection ItemLinks { get { return _Links.ItemLinks; } }

		public void ClearLinks()
		{
			_Links.ItemLinks.Clear();
		}

		internal override ToolStripItem CreateStripItem(bool menuStyle)
		{
			return menuStyle ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
		}

		internal override void OnViewCreated(ToolStripItem view)
		{
			Fill((ToolStripDropDownItem)view);
		}

		internal override void ReleaseView(ToolStripItem view)
		{
			base.ReleaseView(view);
			LinkList.Release(((ToolStripDropDownItem)view).DropDownItems);
		}

		private void Fill(ToolStripDropDownItem view)
		{
			BarItemView info = (BarItemView)view.Tag;
			_Links.Fill(view.DropDownItems, view.DropDown, true, false, info.Manager, info.RootBar);
		}

		void ILinkOwner.OnLinksChanged()
		{
			foreach (ToolStripItem view in new List<ToolStripItem>(Views))
				Fill((ToolStripDropDownItem)view);
		}
	}

	public class BarSubItem : BarCustomContainerItem
	{
	}

	/// <summary>
	/// Lists the MDI children of the manager's form in the menu that holds it, each time that
	/// menu opens; a click activates the child.
	/// </summary>
	public class BarMdiChildrenListItem : BarCustomContainerItem
	{
		internal override ToolStripItem CreateStripItem(bool menuStyle)
		{
			// An invisible marker: the window items are inserted after it.
			ToolStripMenuItem marker = new ToolStripMenuItem();
			marker.Available = false;
			return marker;
		}

		internal override void OnViewCreated(ToolStripItem view)
		{
		}

		internal override void ReleaseView(ToolStripItem view)
		{
			Views.Remove(view);
		}

		internal override void UpdateView(ToolStripItem view)
		{
		}

		internal void Attach(ToolStrip owner, ToolStripItem marker, BarManager manager)
		{
			ToolStripDropDown dropDown = owner as ToolStripDropDown;
			if (dropDown == null)
				return;
			List<ToolStripItem> windowItems = new List<ToolStripItem>();
			dropDown.Opening += delegate
			{
				foreach (ToolStripItem windowItem in windowItems)
					dropDown.Items.Remove(windowItem);
				windowItems.Clear();
				Form form = manager == null ? null : manager.Form as Form;
				if (form == null || marker.Owner != dropDown)
					return;
				int index = dropDown.Items.IndexOf(marker);
				Form[] children = form.MdiChildren;
				for (int i = 0; i < children.Length; i++)
				{
					Form child = children[i];
					ToolStripMenuItem windowItem = new ToolStripMenuItem(string.Format("&{0} {1}", i + 1, child.Text));
					windowItem.Checked = child == form.ActiveMdiChild;
					windowItem.Click += delegate { child.Activate(); };
					dropDown.Items.Insert(++index, windowItem);
					windowItems.Add(windowItem);
				}
			};
		}
	}
}
