// Stand-in for the DevExpress WinForms controls, which no registry serves: the links that place bar items in bars and menus.
using System;
using System.Collections;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>A bar, submenu or popup menu that holds links and shows them.</summary>
	internal interface ILinkOwner
	{
		void OnLinksChanged();
	}

	public class LinkPersistInfo
	{
		private readonly BarItem _Item;
		internal readonly bool BeginGroup;

		public LinkPersistInfo(BarItem item) : this(item, false)
		{
		}

		public LinkPersistInfo(BarItem item, bool beginGroup)
		{
			_Item = item;
			BeginGroup = beginGroup;
		}

		public BarItem Item { get { return _Item; } }
	}

	/// <summary>One place where an item is shown; BeginGroup puts a separator before it.</summary>
	public class BarItemLink
	{
		private readonly BarItem _Item;
		private readonly LinkList _Owner;
		private bool _BeginGroup;

		internal BarItemLink(LinkList owner, BarItem item, bool beginGroup)
		{
			_Owner = owner;
			_Item = item;
			_BeginGroup = beginGroup;
		}

		public BarItem Item { get { return _Item; } }

		public bool BeginGroup
		{
			get { return _BeginGroup; }
			set
			{
				_BeginGroup = value;
				_Owner.Owner.OnLinksChanged();
			}
		}
	}

	/// <summary>
	/// The persisted form of an owner's links. It is kept in step with ItemLinks: adding here adds
	/// live links at once, and every change of ItemLinks shows here too.
	/// </summary>
	public class LinksInfo : CollectionBase
	{
		private readonly LinkList _Links;

		internal LinksInfo(LinkList links)
		{
			_Links = links;
		}

		public LinkPersistInfo this[int index] { get { return (LinkPersistInfo)InnerList[index]; } }

		public void AddRange(LinkPersistInfo[] links)
		{
			foreach (LinkPersistInfo info in links)
				_Links.Add(info);
			_Links.Owner.OnLinksChanged();
		}

		internal new ArrayList InnerList { get { return base.InnerList; } }

		protected override void OnClearComplete()
		{
			_Links.ItemLinks.InnerList.Clear();
			_Links.Owner.OnLinksChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			_Links.ItemLinks.InnerList.RemoveAt(index);
			_Links.Owner.OnLinksChanged();
		}
	}

	/// <summary>The live links of a bar, submenu or popup menu, in display order.</summary>
	public class BarItemLinkCollection : ReadOnlyCollectionBase
	{
		private readonly LinkList _Links;

		internal BarItemLinkCollection(LinkList links)
		{
			_Links = links;
		}

		internal new ArrayList InnerList { get { return base.InnerList; } }

		public BarItemLink this[int index] { get { return (BarItemLink)InnerList[index]; } }

		public BarItemLink Add(BarItem item)
		{
			BarItemLink link = _Links.Add(new LinkPersistInfo(item));
			_Links.Owner.OnLinksChanged();
			return link;
		}

		public void Clear()
		{
			InnerList.Clear();
			_Links.PersistInfo.InnerList.Clear();
			_Links.Owner.OnLinksChanged();
		}

		public int IndexOf(BarItemLink link)
		{
			return InnerList.IndexOf(link);
		}

		public void RemoveAt(int index)
		{
			InnerList.RemoveAt(index);
			_Links.PersistInfo.InnerList.RemoveAt(index);
			_Links.Owner.OnLinksChanged();
		}
	}

	/// <summary>The two link lists of one owner, and the building of its tool strip items.</summary>
	internal class LinkList
	{
		internal readonly ILinkOwner Owner;
		internal readonly LinksInfo PersistInfo;
		internal readonly BarItemLinkCollection ItemLinks;

		internal LinkList(ILinkOwner owner)
		{
			Owner = owner;
			PersistInfo = new LinksInfo(this);
			ItemLinks = new BarItemLinkCollection(this);
		}

		internal BarItemLink Add(LinkPersistInfo info)
		{
			BarItemLink link = new BarItemLink(this, info.Item, info.BeginGroup);
			PersistInfo.InnerList.Add(info);
			ItemLinks.InnerList.Add(link);
			return link;
		}

		/// <summary>Replaces the strip items with one view per link, separators before groups.</summary>
		internal void Fill(ToolStripItemCollection items, ToolStrip owner, bool menuStyle, bool inBar, BarManager manager, Bar rootBar)
		{
			Release(items);
			items.Clear();
			for (int i = 0; i < ItemLinks.Count; i++)
			{
				BarItemLink link = ItemLinks[i];
				if (link.BeginGroup && i > 0)
					items.Add(new ToolStripSeparator());
				ToolStripItem view = link.Item.CreateView(link, menuStyle, inBar, manager, rootBar);
				items.Add(view);
				if (link.Item is BarMdiChildrenListItem)
					((BarMdiChildrenListItem)link.Item).Attach(owner, view, manager);
			}
		}

		internal static void Release(ToolStripItemCollection items)
		{
			foreach (ToolStripItem view in items)
			{
				BarItemView info = view.Tag as BarItemView;
				if (info != null)
					info.Link.Item.ReleaseView(view);
			}
		}
	}
}
