/*
 * A folder node in the object-explorer tree whose label is the NLS translation of a key. It keeps
 * that key so ParentPath can rebuild a backslash path of keys up to the nearest TMTreeNode. It can
 * also be filled from a BusinessObjectList: each object becomes a BOTreeNode child, and the
 * hosting TableMasterTreeView gets to initialise that child before it is added.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace CalnoDor.BOF.GUI
{
	public class MenuTreeNode : TreeNode
	{
        /// <summary>
        /// Sets Text and NLSKey only; with this overload _BOList stays null, unlike the
        /// three-argument one.
        /// </summary>
        public MenuTreeNode(string text) 
        {
            Text = TableMaster.DefaultService.NLSManager[text];    
            NLSKey = text;
        }

		private BusinessObjectList _BOList;	

		private string _NLSKey;

		/// <summary>
		/// Base receives the raw key as text, which is then overwritten by its translation while
		/// the key itself goes to _NLSKey. BOList starts empty, bound to the BOF__OBJECT_EXPLORER
		/// table of the default service.
		/// </summary>
		public MenuTreeNode(string text, int imageIndex, int selectedImageIndex) : base(text, imageIndex, selectedImageIndex) 
		{			
            _BOList = new BusinessObjectList(TableMaster.DefaultService.Tables["BOF__OBJECT_EXPLORER"]);
            _NLSKey = text;
            Text = TableMaster.DefaultService.NLSManager[text];
		}
	
		public BusinessObjectList BOList 
		{  
			get 
			{
				return _BOList;
			}
			set
			{
				SetBOList(value);
			}
		}

		public string NLSKey 
		{  
			get 
			{
				return _NLSKey;
			}
			set
			{
				_NLSKey = value;
			}
		}

        /// <summary>
        /// Example: under TMTreeNode &gt; File &gt; New, the New node gives GetParentPath(File) +
        /// "\New", which is "File\New".
        /// </summary>
        public string ParentPath
        {
            get 
            {
                return GetParentPath(this);            
            }
        }

        /// <summary>
        /// Recurses up through Parent. A MenuTreeNode adds its NLSKey, any other node type adds
        /// nothing, and the walk ends with an empty string at a TMTreeNode or at the root.
        /// Backslashes are trimmed at each level, so the top folder yields "File" rather than
        /// "\File".
        /// </summary>
        private string GetParentPath(TreeNode node) 
        {
            string parentPath = string.Empty;
            
            if (node == null)
                return string.Empty;

            if (node is TMTreeNode)
                return string.Empty;            
            else if (node is MenuTreeNode)
            {
                parentPath = GetParentPath(node.Parent) + "\\" + ((MenuTreeNode)node).NLSKey;
            }
            else
            {
                parentPath = GetParentPath(node.Parent);
            }

            return parentPath.TrimStart(new char[] { '\\' }).TrimEnd(new char[] { '\\' });
        }

		/// <summary>
		/// Rebuilds the children between BeginUpdate and EndUpdate, using the Service of the
		/// TableMasterTreeView parent control for the error caption. A failing AddBO is shown to
		/// the user and ends the loop, keeping the nodes added so far; the list is stored either
		/// way.
		/// </summary>
		internal void SetBOList(BusinessObjectList bol)
		{
            TreeView.BeginUpdate();
			this.Nodes.Clear();

            TableMasterTreeView tmTreeView = TreeView.Parent as TableMasterTreeView;
            IBOFService service = tmTreeView.Service;
            try
            {
                foreach(BusinessObject documentItem in bol)
                {
                    AddBO(documentItem);
                }
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, service.NLSManager["nls_Error"]);
            }
			
			_BOList = bol;
            TreeView.EndUpdate();
		}

        public BOTreeNode AddBO(BusinessObject bo) 
        {
            // A null display value becomes an empty label instead of failing on ToString.
            string nodeText = (bo[bo.TableMaster.DisplayField].Value == null) ? "" : bo[bo.TableMaster.DisplayField].Value.ToString();
            BOTreeNode item = new BOTreeNode(nodeText, 1, 1);
            item.BusinessObject = bo;
            // The init hook runs only when this node already sits in a tree that has a parent
            // control.
            if (TreeView != null && TreeView.Parent != null)
            {
                (TreeView.Parent as TableMasterTreeView).CallOnInitTreeNode(this, item);
            }
            Nodes.Add(item);
            return item;
        }
	}
}
