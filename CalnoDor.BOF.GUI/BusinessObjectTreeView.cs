using System;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Tree of a table whose parent key points to the table itself. The roots are the objects
	/// with no parent or with themselves as parent; each node is a BOTreeNode holding its object,
	/// and the children of a node are loaded when it is first expanded.
	/// </summary>
	public class BusinessObjectTreeView : System.Windows.Forms.TreeView
	{
		private TableMaster _TableMaster = null;

		public TableMaster TableMaster
		{
			get { return _TableMaster; }
			set { _TableMaster = value; }
		}

		/// <summary>
		/// The object of the selected node, or null.
		/// </summary>
		public BusinessObject SelectedObject
		{
			get { return SelectedNode == null ? null : ((BOTreeNode)SelectedNode).BusinessObject; }
		}

		public void BuildTreeView()
		{
			BeginUpdate();
			try
			{
				Nodes.Clear();
				foreach (BusinessObject bo in LoadLevel(_TableMaster, null, null))
					AddNode(Nodes, bo);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Every node starts with one empty placeholder child so that it can be expanded; the
		/// first expansion replaces it with the real children, if there are any.
		/// </summary>
		private void AddNode(TreeNodeCollection nodes, BusinessObject bo)
		{
			BOTreeNode node = new BOTreeNode(bo.ToString(), -1, -1);
			node.BusinessObject = bo;
			node.Nodes.Add(new BOTreeNode(string.Empty, -1, -1));
			nodes.Add(node);
		}

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			BOTreeNode node = (BOTreeNode)e.Node;
			if (node.Nodes.Count == 1 && ((BOTreeNode)node.Nodes[0]).BusinessObject == null)
			{
				node.Nodes.Clear();
				foreach (BusinessObject bo in LoadLevel(_TableMaster, node.BusinessObject, null))
					AddNode(node.Nodes, bo);
			}
			base.OnBeforeExpand(e);
		}

		/// <summary>
		/// Loads one level of a self-referencing table through its business layer: the children
		/// of parent, or the roots when parent is null, narrowed by the conditions of queryTag
		/// when one is given. A root has a null parent key or its own key as parent key.
		/// </summary>
		internal static BusinessObjectList LoadLevel(TableMaster tableMaster, BusinessObject parent, BusinessObject queryTag)
		{
			string table = ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName) + ".";
			string keyField = tableMaster.ParseKeyFields()[0];
			string parentKey = table + tableMaster.GetSelfReference().FieldName;
			IBusinessObjectBLL bll = tableMaster.Service.BLLayers[tableMaster.TableName];
			if (parent != null)
			{
				object key = parent[keyField].Value;
				return bll.GetObjectList(tableMaster, true, parentKey + " = ? and " + table + keyField + " <> ?", key, key);
			}
			string filter = "(" + parentKey + " is null or " + parentKey + " = " + table + keyField + ")";
			object[] parameters = new object[0];
			if (queryTag != null)
			{
				string where;
				TableMaster.GenerateQueryTagWhereCondition(queryTag, out where, out parameters);
				if (where.Length > 0)
					filter += " and (" + where + ")";
			}
			return bll.GetObjectList(tableMaster, true, filter, parameters);
		}
	}
}
