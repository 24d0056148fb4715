// Stand-in for the DevExpress WinForms controls, which no registry serves: the tree list, shown in a TreeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
	public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

	/// <summary>Raised before a node opens; a handler may add its children first (HasChildren shows the sign).</summary>
	public class BeforeExpandEventArgs : EventArgs
	{
		private readonly TreeListNode _Node;

		internal BeforeExpandEventArgs(TreeListNode node)
		{
			_Node = node;
			CanExpand = true;
		}

		public TreeListNode Node { get { return _Node; } }
		public bool CanExpand { get; set; }
	}

	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class CellValueChangedEventArgs : EventArgs
	{
		private readonly TreeListNode _Node;
		private readonly TreeListColumn _Column;
		private readonly object _Value;

		internal CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value)
		{
			_Node = node;
			_Column = column;
			_Value = value;
		}

		public TreeListNode Node { get { return _Node; } }
		public TreeListColumn Column { get { return _Column; } }
		public object Value { get { return _Value; } }
	}

	public class TreeListOptionsBehavior
	{
		public bool Editable { get; set; } = true;
	}

	/// <summary>
	/// A tree of nodes, each with a value per column, shown in a TreeView: a node's text is the
	/// values of the visible columns. FocusedNode is the selected node. When editable, the value of
	/// FocusedColumn is edited in the node's label: CellValueChanged gives the new value, then
	/// HiddenEditor is raised.
	/// </summary>
	public class TreeList : UserControl
	{
		internal const string Separator = "  |  ";
		private readonly TreeView _Tree = new TreeView();
		private readonly TreeListNodes _Nodes;
		private readonly TreeListColumnCollection _Columns = new TreeListColumnCollection();
		private readonly TreeListOptionsBehavior _OptionsBehavior = new TreeListOptionsBehavior();
		private TreeListColumn _FocusedColumn;

		public TreeList()
		{
			_Nodes = new TreeListNodes(_Tree.Nodes);
			_Tree.Dock = DockStyle.Fill;
			_Tree.HideSelection = false;
			_Tree.LabelEdit = true;
			_Tree.BeforeExpand += new TreeViewCancelEventHandler(Tree_BeforeExpand);
			_Tree.BeforeLabelEdit += new NodeLabelEditEventHandler(Tree_BeforeLabelEdit);
			_Tree.AfterLabelEdit += new NodeLabelEditEventHandler(Tree_AfterLabelEdit);
			_Tree.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
			{
				if (e.Button == MouseButtons.Right)
					_Tree.SelectedNode = e.Node;
			};
			_Tree.DoubleClick += delegate(object sender, EventArgs e) { OnDoubleClick(e); };
			_Tree.Click += delegate(object sender, EventArgs e) { OnClick(e); };
			_Tree.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
			_Tree.KeyPress += delegate(object sender, KeyPressEventArgs e) { OnKeyPress(e); };
			_Tree.MouseDown += delegate(object sender, MouseEventArgs e) { OnMouseDown(e); };
			_Tree.MouseUp += delegate(object sender, MouseEventArgs e) { OnMouseUp(e); };
			Controls.Add(_Tree);
		}

		public TreeListNodes Nodes { get { return _Nodes; } }
		public TreeListColumnCollection Columns { get { return _Columns; } }
		public TreeListOptionsBehavior OptionsBehavior { get { return _OptionsBehavior; } }

		/// <summary>The column whose value is edited; the first column unless set.</summary>
		public TreeListColumn FocusedColumn
		{
			get { return _FocusedColumn ?? (_Columns.Count > 0 ? _Columns[0] : null); }
			set { _FocusedColumn = value; }
		}

		public TreeListNode FocusedNode
		{
			get { return _Tree.SelectedNode != null ? _Tree.SelectedNode.Tag as TreeListNode : null; }
			set { _Tree.SelectedNode = value != null ? value.TreeNode : null; }
		}

		public event EventHandler HiddenEditor;
		public event BeforeExpandEventHandler BeforeExpand;
		public event CellValueChangedEventHandler CellValueChanged;

		public override ContextMenu ContextMenu
		{
			get { return _Tree.ContextMenu; }
			set { _Tree.ContextMenu = value; }
		}

		/// <summary>Adds a node under parentNode (at the top when null); nodeData holds its values in column order.</summary>
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
		{
			object[] values = nodeData as object[] ?? (nodeData != null ? new object[] { nodeData } : new object[0]);
			TreeListNode node = new TreeListNode(this, values);
			(parentNode != null ? parentNode.Nodes : _Nodes).Add(node);
			return node;
		}

		public void ClearNodes()
		{
			_Nodes.Clear();
		}

		public void BeginUpdate()
		{
			_Tree.BeginUpdate();
		}

		public void EndUpdate()
		{
			_Tree.EndUpdate();
		}

		/// <summary>A tree shows each node's whole text, so there are no column widths to fit.</summary>
		public void BestFitColumns(bool applyAutoWidth)
		{
		}

		/// <summary>Stores the columns' order, visibility and width under a registry path; never throws.</summary>
		public void SaveLayoutToRegistry(string path)
		{
			try
			{
				using (RegistryKey key = DevExpress.XtraGrid.Views.Base.BaseView.OpenRegistryKey(path, true))
					foreach (TreeListColumn column in _Columns)
						key.SetValue(column.FieldName, column.VisibleIndex.ToString(CultureInfo.InvariantCulture) + ";" + column.Width.ToString(CultureInfo.InvariantCulture));
			}
			catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is System.IO.IOException || ex is ArgumentException)
			{
			}
		}

		public void RestoreLayoutFromRegistry(string path)
		{
			try
			{
				using (RegistryKey key = DevExpress.XtraGrid.Views.Base.BaseView.OpenRegistryKey(path, false))
				{
					if (key == null)
						return;
					foreach (TreeListColumn column in _Columns)
					{
						string[] parts = Convert.ToString(key.GetValue(column.FieldName, string.Empty)).Split(';');
						if (parts.Length < 2)
							continue;
						column.VisibleIndex = int.Parse(parts[0], CultureInfo.InvariantCulture);
						column.Width = int.Parse(parts[1], CultureInfo.InvariantCulture);
					}
				}
				_Nodes.RefreshTexts();
			}
			catch (Exception ex) when (ex is System.Security.SecurityException || ex is UnauthorizedAccessException || ex is System.IO.IOException || ex is ArgumentException || ex is FormatException)
			{
			}
		}

		/// <summary>The text of a node: the values of the visible columns, or its first value when there are no columns.</summary>
		internal string GetNodeText(TreeListNode node)
		{
			if (_Columns.Count == 0)
				return Convert.ToString(node.GetValue(0));
			List<TreeListColumn> visible = new List<TreeListColumn>();
			foreach (TreeListColumn column in _Columns)
				if (column.Visible)
					visible.Add(column);
			visible.Sort(delegate(TreeListColumn a, TreeListColumn b) { return a.VisibleIndex.CompareTo(b.VisibleIndex); });
			List<string> parts = new List<string>();
			foreach (TreeListColumn column in visible)
				parts.Add(Convert.ToString(node.GetValue(column)));
			return string.Join(Separator, parts.ToArray());
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_Tree.Focus();
		}

		private void Tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			TreeListNode node = e.Node.Tag as TreeListNode;
			if (node == null)
				return;
			node.RemovePlaceholder();
			BeforeExpandEventArgs args = new BeforeExpandEventArgs(node);
			if (BeforeExpand != null)
				BeforeExpand(this, args);
			e.Cancel = !args.CanExpand;
		}

		private void Tree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			TreeListNode node = e.Node.Tag as TreeListNode;
			TreeListColumn column = FocusedColumn;
			if (node == null || !_OptionsBehavior.Editable || (column != null && column.ReadOnly))
			{
				e.CancelEdit = true;
				return;
			}
			e.Node.Text = Convert.ToString(node.GetValue(column != null ? (object)column : 0));
		}

		private void Tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			TreeListNode node = e.Node.Tag as TreeListNode;
			if (node == null)
				return;
			TreeListColumn column = FocusedColumn;
			if (e.Label != null)
			{
				node.SetValue(column != null ? (object)column : 0, e.Label);
				if (CellValueChanged != null)
					CellValueChanged(this, new CellValueChangedEventArgs(node, column, e.Label));
			}
			// The tree puts the edited label in place after this event; the node text is rebuilt from
			// all its columns once that is done.
			if (_Tree.IsHandleCreated)
				_Tree.BeginInvoke((MethodInvoker)delegate { node.RefreshText(); });
			if (HiddenEditor != null)
				HiddenEditor(this, EventArgs.Empty);
		}
	}
}

namespace DevExpress.XtraTreeList.Columns
{
	public class TreeListOptionsColumn
	{
		public bool ReadOnly { get; set; }
	}

	/// <summary>
	/// A column of a tree list: FieldName names the value; a column with a VisibleIndex of 0 or more
	/// is part of the node text, in that order.
	/// </summary>
	public class TreeListColumn
	{
		private readonly TreeListOptionsColumn _OptionsColumn = new TreeListOptionsColumn();

		public string FieldName { get; set; }
		public string Caption { get; set; }
		public int VisibleIndex { get; set; } = -1;
		public bool Visible { get { return VisibleIndex >= 0; } }
		public int Width { get; set; } = 100;
		public TreeListOptionsColumn OptionsColumn { get { return _OptionsColumn; } }
		public bool ReadOnly { get { return _OptionsColumn.ReadOnly; } }
	}

	public class TreeListColumnCollection : CollectionBase
	{
		public TreeListColumn this[int index] { get { return (TreeListColumn)InnerList[index]; } }

		public TreeListColumn this[string fieldName]
		{
			get
			{
				foreach (TreeListColumn column in InnerList)
					if (column.FieldName == fieldName)
						return column;
				return null;
			}
		}

		/// <summary>Adds a column, hidden until it gets a VisibleIndex, and returns it.</summary>
		public TreeListColumn Add()
		{
			TreeListColumn column = new TreeListColumn();
			InnerList.Add(column);
			return column;
		}

		internal int IndexOf(TreeListColumn column)
		{
			return InnerList.IndexOf(column);
		}
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	using DevExpress.XtraTreeList.Columns;

	/// <summary>A node of a tree list, kept in the Tag of its TreeNode.</summary>
	public class TreeListNode
	{
		private readonly TreeList _TreeList;
		private readonly TreeNode _TreeNode = new TreeNode();
		private readonly TreeListNodes _Nodes;
		private readonly ArrayList _Values;

		internal TreeListNode(TreeList treeList, object[] values)
		{
			_TreeList = treeList;
			_Values = new ArrayList(values);
			_TreeNode.Tag = this;
			_Nodes = new TreeListNodes(_TreeNode.Nodes);
			RefreshText();
		}

		internal TreeNode TreeNode { get { return _TreeNode; } }

		public TreeList TreeList { get { return _TreeList; } }
		public TreeListNodes Nodes { get { return _Nodes; } }
		public TreeListNode ParentNode { get { return _TreeNode.Parent != null ? _TreeNode.Parent.Tag as TreeListNode : null; } }
		public object Tag { get; set; }
		public int Level { get { return _TreeNode.Level; } }

		public bool Expanded
		{
			get { return _TreeNode.IsExpanded; }
			set
			{
				if (value)
					_TreeNode.Expand();
				else
					_TreeNode.Collapse();
			}
		}

		/// <summary>Whether the node shows an expand sign before its children are added (they come in BeforeExpand).</summary>
		public bool HasChildren
		{
			get { return _TreeNode.Nodes.Count > 0; }
			set
			{
				if (value && _TreeNode.Nodes.Count == 0)
					_TreeNode.Nodes.Add(new TreeNode());
				else if (!value)
					RemovePlaceholder();
			}
		}

		internal void RemovePlaceholder()
		{
			if (_TreeNode.Nodes.Count == 1 && _TreeNode.Nodes[0].Tag == null)
				_TreeNode.Nodes.RemoveAt(0);
		}

		/// <summary>The value of a column, given as the column, its index or its field name.</summary>
		public object GetValue(object column)
		{
			int index = ColumnIndex(column);
			return index >= 0 && index < _Values.Count ? _Values[index] : null;
		}

		public void SetValue(object column, object value)
		{
			int index = ColumnIndex(column);
			if (index < 0)
				return;
			while (_Values.Count <= index)
				_Values.Add(null);
			_Values[index] = value;
			RefreshText();
		}

		private int ColumnIndex(object column)
		{
			if (column is int)
				return (int)column;
			TreeListColumn treeListColumn = column as TreeListColumn ?? _TreeList.Columns[Convert.ToString(column)];
			return treeListColumn != null ? _TreeList.Columns.IndexOf(treeListColumn) : -1;
		}

		internal void RefreshText()
		{
			_TreeNode.Text = _TreeList.GetNodeText(this);
		}
	}

	/// <summary>The child nodes of a tree list or of a node.</summary>
	public class TreeListNodes : IEnumerable
	{
		private readonly TreeNodeCollection _TreeNodes;

		internal TreeListNodes(TreeNodeCollection treeNodes)
		{
			_TreeNodes = treeNodes;
		}

		public int Count
		{
			get
			{
				int count = 0;
				foreach (TreeNode treeNode in _TreeNodes)
					if (treeNode.Tag is TreeListNode)
						count++;
				return count;
			}
		}

		public TreeListNode this[int index]
		{
			get
			{
				foreach (TreeNode treeNode in _TreeNodes)
					if (treeNode.Tag is TreeListNode && index-- == 0)
						return (TreeListNode)treeNode.Tag;
				throw new ArgumentOutOfRangeException("index");
			}
		}

		internal void Add(TreeListNode node)
		{
			if (_TreeNodes.Count == 1 && _TreeNodes[0].Tag == null)
				_TreeNodes.RemoveAt(0);
			_TreeNodes.Add(node.TreeNode);
		}

		public void Remove(TreeListNode node)
		{
			_TreeNodes.Remove(node.TreeNode);
		}

		public void Clear()
		{
			_TreeNodes.Clear();
		}

		internal void RefreshTexts()
		{
			foreach (TreeListNode node in this)
			{
				node.RefreshText();
				node.Nodes.RefreshTexts();
			}
		}

		public IEnumerator GetEnumerator()
		{
			List<TreeListNode> nodes = new List<TreeListNode>();
			foreach (TreeNode treeNode in _TreeNodes)
				if (treeNode.Tag is TreeListNode)
					nodes.Add((TreeListNode)treeNode.Tag);
			return nodes.GetEnumerator();
		}
	}
}

namespace DevExpress.XtraTreeList.Nodes.Operations { internal class NamespaceAnchor { } }
