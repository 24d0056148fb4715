/*
 * Root node for one table in the explorer tree, filled from a BusinessObjectList in one of two
 * ways. For the BOF__OBJECT_EXPLORER table, SetMenuList builds folders from each row's
 * slash-separated MENU_NLS_KEY, reusing folders whose labels match, and hangs a BOTreeNode for the
 * row under the deepest one. RebindMenus later writes the tree's folder paths and order back into
 * those rows. For other tables each row becomes a direct BOTreeNode child, after repository and
 * BOF__ tables are filtered out of the table-master list unless the service allows configuring
 * them. Service, error captions and node initialisation all come through the hosting
 * TableMasterTreeView.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace CalnoDor.BOF.GUI
{
	public class TMTreeNode : TreeNode
	{

		private TableMaster _TableMaster;

		private BusinessObjectList _BOList;	

		public TMTreeNode(string text, int imageIndex, int selectedImageIndex) : base(text, imageIndex, selectedImageIndex) 
		{			
		}

		public TableMaster TableMaster 
		{  
			get 
			{
				return _TableMaster;
			}
			set
			{
				_TableMaster = value;
			}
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
        /// <summary>
        /// Объект service
        /// </summary>
        public IBOFService Service
        {
            get
            {
                // Works only while the node is in a TreeView whose parent control is a
                // TableMasterTreeView; the menu builders rely on it for table lookup and
                // translation.
                TableMasterTreeView tmTreeView = TreeView.Parent as TableMasterTreeView;
                return tmTreeView.Service;
            }
        }
		/// <summary>
		/// Clears and rebuilds the children between BeginUpdate and EndUpdate; the list is stored
		/// in _BOList whichever branch ran.
		/// </summary>
		internal void SetBOList(BusinessObjectList bol)
		{
            TreeView.BeginUpdate();
			this.Nodes.Clear();

            //если это рабочая область
            if (bol.TableMaster.TableName == "BOF__OBJECT_EXPLORER")
            {
                SetMenuList(bol);
            }			
            else
            {
                TableMasterTreeView tmTreeView = TreeView.Parent as TableMasterTreeView;
                IBOFService service = tmTreeView.Service;
                try
                {
                    int index = 0;
                    // Index advances only when nothing is removed, because RemoveAt shifts the
                    // next row into the same slot. With rows A (a repository table) then B, index
                    // stays 0: A is removed, B moves to 0 and is checked next.
                    while (index < bol.Count)
                    {
                        // Rows are hidden only in BOF__TABLE_MASTER lists, and only when
                        // AllowConfigureRepositoryTables is false.
                        if (bol.TableMaster.TableName == "BOF__TABLE_MASTER" && !service.AllowConfigureRepositoryTables)
                        {
                            // A row is dropped if its TABLE_NAME is a known repository table or
                            // starts with BOF__ in any letter case; the removal changes the passed
                            // list, which is then stored as BOList.
                            if (ObjectSpacesRepository.RepositoryTables.Contains((string)bol[index]["TABLE_NAME"].Value) || bol[index]["TABLE_NAME"].ToString().ToUpper().StartsWith("BOF__"))
                            {
                                bol.RemoveAt(index);
                                continue;
                            }
                        }
                        index++;
                    }

                    // Builds nodes the same way as MenuTreeNode.AddBO.
                    foreach(BusinessObject documentItem in bol)
                    {
                        string nodeText = (documentItem[documentItem.TableMaster.DisplayField].Value==null)?"":documentItem[documentItem.TableMaster.DisplayField].Value.ToString();
                        BOTreeNode item = new BOTreeNode(nodeText, 1,1);
                        item.BusinessObject = documentItem;
                        if (TreeView != null && TreeView.Parent != null)
                        {
                            (TreeView.Parent as TableMasterTreeView).CallOnInitTreeNode(this, item);
                        }
                        Nodes.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in filtering or node building is shown once and stops the rest of
                    // the loop.
                    ExceptionForm.ShowException(ex, service.NLSManager["nls_Error"]);
                }
            }            
			
			_BOList = bol;
            TreeView.EndUpdate();
		}


        /// <summary>
        /// Does not call BeginUpdate itself; SetBOList wraps it. Rows are handled in ORDER_NUMBER
        /// order, so that order decides the order in which folders and items are created.
        /// </summary>
        internal void SetMenuList(BusinessObjectList bol)
        {
            this.Nodes.Clear();

            bol.Sort("ORDER_NUMBER");

            foreach (BusinessObject boObject in bol)
            {
                try
                {
                    string nlsKey;

                    // OBJECT_NAME selects the table. A DBObject row whose table the service lacks
                    // is skipped, while rows of other object types are shown even without a table.
                    TableMaster tableMaster = Service.Tables[(string)boObject["OBJECT_NAME"].Value];

                    if (tableMaster == null && Convert.ToInt32(boObject["OBJECT_TYPE"].Value)==(int)OBJECT_TYPE.DBObject)
                        continue;

                    // A null or empty MENU_NLS_KEY falls back to a default key, so the item lands
                    // in that default folder.
                    if (boObject["MENU_NLS_KEY"].Value != null && boObject["MENU_NLS_KEY"].Value.ToString().Length != 0)
                    {
                        nlsKey = boObject["MENU_NLS_KEY"].Value.ToString();
                    }
                    else
                    {
                        nlsKey = "TE_DocumentItem.Text";
                    }
                    // Finds or creates the folder chain for the key and returns its deepest
                    // folder.
                    MenuTreeNode menuItem = CreateCommandFoldersMenu(nlsKey);

                    string nodeText = (boObject[boObject.TableMaster.DisplayField].Value == null) ? "" : boObject[boObject.TableMaster.DisplayField].Value.ToString();
                    BOTreeNode objectNode = new BOTreeNode(nodeText, 1, 1);
                    objectNode.BusinessObject = boObject;

                    if (this.TreeView != null && this.TreeView.Parent != null)
                    {
                        (this.TreeView.Parent as TableMasterTreeView).CallOnInitTreeNode(this, objectNode);
                    }

                    menuItem.Nodes.Add(objectNode);

                    //добавляем пункт меню в закладки 
                    if (menuItem.BOList.Count == 0)
                    {
                        menuItem.BOList.TableMaster = boObject.TableMaster;
                    }
                    menuItem.BOList.Add(boObject);
                }
                catch (Exception ex)
                {
                    // Errors are caught per row, so one bad row is reported and the remaining rows
                    // are still placed.
                    ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
                }
            }
        }

        /// <summary>
        /// Добавляет иерархию меню, если в базе есть иерархия меню через слеш, например:
        /// File\\Close
        /// File\\Open
        /// File\\New\\Entry
        /// File\\New\\Folder
        /// Edit\\Copy
        /// Edit\\Paste
        /// Edit\\Special\\Paste Special
        /// Edit\\Special\\Paste From File
        /// Edit\\Special\\Paste To File
        /// 
        /// то метод добавит меню в древо, путем создание соответсвующих несуществующих иерархий
        /// 
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        public MenuTreeNode CreateCommandFoldersMenu(string folders)
        {
            // Splits on both '\' and '/' and drops empty pieces: "File\New//Entry" gives File,
            // New, Entry. A key holding only separators yields no pieces, and the internal method
            // then throws on menus[0], which SetMenuList reports through its per-row catch.
            System.Collections.Specialized.StringCollection menus = new System.Collections.Specialized.StringCollection();

            string menu = string.Empty;
            for (int index = 0; index < folders.Length; index++)
            {
                if (folders[index] == '\\' || folders[index] == '/')
                {
                    if (menu.Length>0)
                        menus.Add(menu);
                    menu = string.Empty;
                }
                else
                {
                    menu += folders[index];
                }
            }

            if (menu.Length>0)
                menus.Add(menu);

            return CreateCommandFoldersMenuInternal(menus, 0, null);
        }

        /// <summary>
        /// Метод выполняет рекурсивные вызова и создание иерархии меню
        /// см. CreateCommandFoldersMenu
        /// 
        /// </summary>
        /// <param name="menus"></param>
        /// <param name="currentIndex"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        private MenuTreeNode CreateCommandFoldersMenuInternal(System.Collections.Specialized.StringCollection menus, int currentIndex, MenuTreeNode parentNode)
        {
            // Handles one level per piece: index 0 searches this node's children, and deeper
            // levels search the folder found or made one level up. For File\New\Entry it finds or
            // adds File, then New under it, then Entry under New, and returns Entry.
            TreeNodeCollection nodes = parentNode == null ? Nodes : parentNode.Nodes;
            
            //поиск узла
            MenuTreeNode menuNode = FindNodeInternal(menus[currentIndex], nodes);

            if (menuNode == null)
            {

                // The folder is built from the translated piece; its constructor passes that
                // through NLSManager again and stores it as NLSKey.
                menuNode = new MenuTreeNode(Service.NLSManager[menus[currentIndex]], 0, 0);

                if (parentNode == null)
                    Nodes.Add(menuNode);
                else
                    parentNode.Nodes.Add(menuNode);
            }

            if (currentIndex != menus.Count - 1)
                return CreateCommandFoldersMenuInternal(menus, currentIndex + 1, menuNode);
            else
                return menuNode;
        }

        /// <summary>
        /// Метод выполняет поиск частичного значения меню в текущем уровне
        /// </summary>
        /// <param name="menuName"></param>
        /// <returns></returns>
        private MenuTreeNode FindNodeInternal(string menuName, TreeNodeCollection nodes)
        {
            // Matches only MenuTreeNode children whose Text equals the translation of menuName,
            // ignoring BOTreeNodes at the same level. Returns the first match, or null.
            if (nodes.Count == 0)
                return null;

            for (int index = 0; index < nodes.Count; index++)
            {
                MenuTreeNode menuNode = nodes[index] as MenuTreeNode;
                if (menuNode != null && menuNode.Text == Service.NLSManager[menuName])
                {
                    return menuNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the tree's current layout back into the rows: MENU_NLS_KEY becomes the folder
        /// path and ORDER_NUMBER a depth-first counter. The counter also advances after every
        /// folder, so numbers rise with gaps: a top folder holding two items gives them 0 and 1,
        /// and the next top node starts at 3.
        /// </summary>
        public void RebindMenus()
        {
            int index = 0;
            foreach (TreeNode node in Nodes)
            {
                RebindNode(node, ref index);
                index++;
            }
        }

        /// <summary>
        /// Every BOTreeNode reached here must sit directly under a MenuTreeNode, because its parent
        /// is cast to one. Any other node type is passed over, apart from the caller's increment.
        /// </summary>
        private void RebindNode(System.Windows.Forms.TreeNode node, ref int index)
        {
            if (node is BOTreeNode)
            {
                BusinessObject entry = ((BOTreeNode)node).BusinessObject;

                // The parent's ParentPath includes the parent's own key, so an item under File >
                // New gets "File\New".
                entry["MENU_NLS_KEY"].Value = ((MenuTreeNode)node.Parent).ParentPath;
                entry["ORDER_NUMBER"].Value = index;

                return;
            }
            else if (node is MenuTreeNode)
            {                
                foreach (TreeNode tNode in node.Nodes)
                {
                    RebindNode(tNode, ref index);
                    index++;
                }
            }
        }
	}
}
