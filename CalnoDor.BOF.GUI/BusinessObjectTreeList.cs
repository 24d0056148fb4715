using System;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Tree list of a table whose parent key points to the table itself, with a column per
	/// visible field. The roots are the objects with no parent or with themselves as parent;
	/// the children of a node are loaded when it is first expanded. Each node's Tag is its
	/// business object.
	/// </summary>
	public class BusinessObjectTreeList : DevExpress.XtraTreeList.TreeList
	{
		private TableMaster _TableMaster = null;

		public BusinessObjectTreeList()
		{
			this.BeforeExpand += new BeforeExpandEventHandler(this.BusinessObjectTreeList_BeforeExpand);
		}

		/// <summary>
		/// Setting the table rebuilds the columns: one per field that is not Hidden or
		/// NotVisible, captioned with its display name.
		/// </summary>
		public TableMaster TableMaster
		{
			get { return _TableMaster; }
			set
			{
				_TableMaster = value;
				Columns.Clear();
				foreach (FieldMaster fm in value.GetFieldList())
				{
					if (!fm.Hidden && fm.EditStyle != FieldEditStyle.NotVisible)
					{
						TreeListColumn column = Columns.Add();
						column.FieldName = fm.FieldName;
						column.Caption = fm.DisplayName;
						column.VisibleIndex = Columns.Count - 1;
					}
				}
			}
		}

		/// <summary>
		/// The object of the focused node, or null.
		/// </summary>
		public BusinessObject SelectedObject
		{
			get { return FocusedNode == null ? null : FocusedNode.Tag as BusinessObject; }
		}

		public void BuildTreeView()
		{
			BuildTreeView(null);
		}

		/// <summary>
		/// Reloads the roots; a query tag narrows them by its conditions.
		/// </summary>
		public void BuildTreeView(BusinessObject queryTag)
		{
			ClearNodes();
			foreach (BusinessObject bo in BusinessObjectTreeView.LoadLevel(_TableMaster, null, queryTag))
				AddNode(bo, null);
		}

		/// <summary>
		/// Reloads the children of the node from the database.
		/// </summary>
		public void RebuildNode(TreeListNode node)
		{
			node.Nodes.Clear();
			foreach (BusinessObject bo in BusinessObjectTreeView.LoadLevel(_TableMaster, (BusinessObject)node.Tag, null))
				AddNode(bo, node);
			node.HasChildren = node.Nodes.Count > 0;
		}

		/// <summary>
		/// Shows the object in the node: its Tag and the text of each column's field.
		/// </summary>
		public void FillNode(TreeListNode node, BusinessObject bo)
		{
			node.Tag = bo;
			foreach (TreeListColumn column in Columns)
				node.SetValue(column, bo[column.FieldName].ToString());
		}

		/// <summary>
		/// A new node is marked as having children until its first expansion shows otherwise.
		/// </summary>
		private void AddNode(BusinessObject bo, TreeListNode parentNode)
		{
			TreeListNode node = AppendNode(null, parentNode);
			FillNode(node, bo);
			node.HasChildren = true;
		}

		private void BusinessObjectTreeList_BeforeExpand(object sender, BeforeExpandEventArgs e)
		{
			if (e.Node.Nodes.Count == 0)
				RebuildNode(e.Node);
		}
	}
}
