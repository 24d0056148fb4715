// Stand-in for the DevExpress WinForms controls, which no registry serves: a popup menu of bar items.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// A context menu strip built from its links, kept in step with them. It shows at a screen
	/// point or as the drop-down of a button item, and raises BeforePopup each time it opens.
	/// </summary>
	public class PopupMenu : Component, ISupportInitialize, ILinkOwner
	{
		private readonly LinkList _Links;
		private ContextMenuStrip _Strip;

		public PopupMenu()
		{
			_Links = new LinkList(this);
		}

		public string Name { get; set; }
		public BarManager Manager { get; set; }
		public LinksInfo LinksPersistInfo { get { return _Links.PersistInfo; } }
		public BarItemLinkCollection ItemLinks { get { return _Links.ItemLinks; } }

		public event EventHandler BeforePopup;

		internal ContextMenuStrip Strip
		{
			get
			{
				if (_Strip == null)
				{
					_Strip = new ContextMenuStrip();
					_Strip.Opening += delegate
					{
						if (BeforePopup != null)
							BeforePopup(this, EventArgs.Empty);
					};
					Fill(Manager);
				}
				return _Strip;
			}
		}

		public BarItemLink AddItem(BarItem item)
		{
			return ItemLinks.Add(item);
		}

		public void ClearLinks()
		{
			ItemLinks.Clear();
		}

		public void ShowPopup(BarManager manager, Point screenPoint)
		{
			ContextMenuStrip strip = Strip;
			if (Manager == null)
				Fill(manager);
			strip.Show(screenPoint);
		}

		private void Fill(BarManager manager)
		{
			_Links.Fill(_Strip.Items, _Strip, true, false, manager, null);
		}

		void ILinkOwner.OnLinksChanged()
		{
			if (_Strip != null)
				Fill(Manager);
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _Strip != null)
			{
				LinkList.Release(_Strip.Items);
				_Strip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
