/*
 * Hosts a user control that pairs a table tree on the left with a right-hand pane showing either a
 * list grid or an inspector for one business object, and lets the user create, clone, delete,
 * rename, reorder, save, export and import those objects. Selection drives everything:
 * BeforeSelect asks SaveCurrentObject to save or discard pending edits and cancels the move when
 * that fails, then AfterSelect attaches the grid or the object panel to PropertiesPanel. Changes
 * reach storage through the business-logic layers found via Service, which must be assigned before
 * use because every error handler reads its texts from it. Tree nodes and the BOList collections
 * of their parents, including the list of the menu editor node, are kept in step by hand whenever
 * objects are added or removed.
 */
namespace CalnoDor.BOF.GUI
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms; 
	using System.Xml.Serialization;
	using System.IO;

	/// <summary>
	/// Summary description for TableMasterExplorer.
	/// </summary>
	public class TableMasterExplorer : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Its selected node decides what the pane shows, and the node kind (TMTreeNode, BOTreeNode
		/// or MenuTreeNode) picks the branch taken in most methods below.
		/// </summary>
		public TableMasterTreeView TMTreeView;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel PropertiesPanel;
		private System.Windows.Forms.Panel BusinessObjectPanel;
		private System.Windows.Forms.Panel ConfigurePanel;
		private System.Windows.Forms.Button ConfigureButton;
		private BusinessObjectInspector BOInspector;
		/// <summary>
		/// Created in the constructor rather than by the designer, and attached to PropertiesPanel
		/// only while a table or submenu node is selected.
		/// </summary>
		private DataListView TableMasterGrid;
		private System.Windows.Forms.Panel BOInspectorPanel;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem exportObjectItem;
		private System.Windows.Forms.MenuItem importObjectItem;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Button PermissionButton;
		private System.Windows.Forms.MenuItem NewMenuItem;
		private System.Windows.Forms.MenuItem NewObjectMenuItem;
		private System.Windows.Forms.MenuItem NewSubmenuMenuItem;
		private System.Windows.Forms.MenuItem MoveUpMenuItem;
		private System.Windows.Forms.MenuItem MoveDownMenuItem;
		private System.Windows.Forms.MenuItem DeleteMenuItem;
		private System.Windows.Forms.MenuItem RenameMenuItem;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set through the Service property; supplies localized texts, business-logic layers,
		/// object factories and table definitions.
		/// </summary>
		IBOFService _Service = null;
		/// <summary>
		/// Table whose list the grid last loaded from a table node; the double-click handler passes
		/// it to SelectObject to find the row's object in the tree.
		/// </summary>
		TableMaster _LastGridTable = null;
		/// <summary>
		/// Text of the last submenu node whose list was loaded into the grid.
		/// </summary>
		string _LastGridItem = string.Empty;
		/// <summary>
		/// When true, the next selection of a table node reloads the grid even for the same table;
		/// set after a save, a delete or any submenu selection.
		/// </summary>
		bool _GridUpdateNeeded = true;
        /// <summary>
        /// While true, SaveCurrentObject returns true at once, so selection changes made by code do
        /// not prompt to save; it is only set inside try/finally blocks that reset it.
        /// </summary>
        bool _DisableSaveFlag = false;

        public TableMasterExplorer()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The object panel starts detached; AfterSelect attaches either it or the grid, so
            // only one of them fills the pane.
            BusinessObjectPanel.Parent = null;
            BusinessObjectPanel.Visible = false;

            //Creating the Table Master Grid component for table explorer
            TableMasterGrid = new DataListView();
            TableMasterGrid.Visible = false;
            // Double-clicking a grid row jumps to that object's node in the tree.
            TableMasterGrid.DoubleClick += new EventHandler(this.TableMasterGrid_DoubleClick);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TMTreeView = new CalnoDor.BOF.GUI.TableMasterTreeView();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.NewMenuItem = new System.Windows.Forms.MenuItem();
			this.NewObjectMenuItem = new System.Windows.Forms.MenuItem();
			this.NewSubmenuMenuItem = new System.Windows.Forms.MenuItem();
			this.MoveUpMenuItem = new System.Windows.Forms.MenuItem();
			this.MoveDownMenuItem = new System.Windows.Forms.MenuItem();
			this.DeleteMenuItem = new System.Windows.Forms.MenuItem();
			this.exportObjectItem = new System.Windows.Forms.MenuItem();
			this.importObjectItem = new System.Windows.Forms.MenuItem();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.PropertiesPanel = new System.Windows.Forms.Panel();
			this.BusinessObjectPanel = new System.Windows.Forms.Panel();
			this.BOInspectorPanel = new System.Windows.Forms.Panel();
			this.BOInspector = new CalnoDor.BOF.GUI.BusinessObjectInspector();
			this.ConfigurePanel = new System.Windows.Forms.Panel();
			this.PermissionButton = new System.Windows.Forms.Button();
			this.ConfigureButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.RenameMenuItem = new System.Windows.Forms.MenuItem();
			this.PropertiesPanel.SuspendLayout();
			this.BusinessObjectPanel.SuspendLayout();
			this.BOInspectorPanel.SuspendLayout();
			this.ConfigurePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// TMTreeView
			// 
			this.TMTreeView.AllowDrop = true;
			this.TMTreeView.ContextMenu = this.contextMenu;
			this.TMTreeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.TMTreeView.Location = new System.Drawing.Point(0, 0);
			this.TMTreeView.Name = "TMTreeView";
			this.TMTreeView.SelectedNode = null;
			this.TMTreeView.Service = null;
			this.TMTreeView.Size = new System.Drawing.Size(200, 528);
			this.TMTreeView.TabIndex = 0;
			this.TMTreeView.MenuTreeNodeChanged += new System.EventHandler(this.TMTreeView_MenuTreeNodeChanged);
			this.TMTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.TMTreeView_BeforeSelect);
			this.TMTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TMTreeView_KeyDown);
			this.TMTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TMTreeView_AfterSelect);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.NewMenuItem,
																						this.MoveUpMenuItem,
																						this.MoveDownMenuItem,
																						this.DeleteMenuItem,
																						this.RenameMenuItem,
																						this.exportObjectItem,
																						this.importObjectItem});
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// NewMenuItem
			// 
			this.NewMenuItem.Index = 0;
			this.NewMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.NewObjectMenuItem,
																						this.NewSubmenuMenuItem});
			this.NewMenuItem.Text = "New";
			// 
			// NewObjectMenuItem
			// 
			this.NewObjectMenuItem.Index = 0;
			this.NewObjectMenuItem.Text = "New Object";
			this.NewObjectMenuItem.Click += new System.EventHandler(this.NewObjectMenuItem_Click);
			// 
			// NewSubmenuMenuItem
			// 
			this.NewSubmenuMenuItem.Index = 1;
			this.NewSubmenuMenuItem.Text = "New Submenu";
			this.NewSubmenuMenuItem.Click += new System.EventHandler(this.NewSubmenuMenuItem_Click);
			// 
			// MoveUpMenuItem
			// 
			this.MoveUpMenuItem.Index = 1;
			this.MoveUpMenuItem.Text = "Move up";
			this.MoveUpMenuItem.Click += new System.EventHandler(this.MoveUpMenuItem_Click);
			// 
			// MoveDownMenuItem
			// 
			this.MoveDownMenuItem.Index = 2;
			this.MoveDownMenuItem.Text = "Move down";
			this.MoveDownMenuItem.Click += new System.EventHandler(this.MoveDownMenuItem_Click);
			// 
			// DeleteMenuItem
			// 
			this.DeleteMenuItem.Index = 3;
			this.DeleteMenuItem.Text = "Delete";
			this.DeleteMenuItem.Click += new System.EventHandler(this.DeleteMenuItem_Click);
			// 
			// exportObjectItem
			// 
			this.exportObjectItem.Index = 5;
			this.exportObjectItem.Text = "Export object";
			this.exportObjectItem.Click += new System.EventHandler(this.exportObjectItem_Click);
			// 
			// importObjectItem
			// 
			this.importObjectItem.Index = 6;
			this.importObjectItem.Text = "Import object";
			this.importObjectItem.Click += new System.EventHandler(this.importObjectItem_Click);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(200, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 528);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// PropertiesPanel
			// 
			this.PropertiesPanel.Controls.Add(this.BusinessObjectPanel);
			this.PropertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PropertiesPanel.Location = new System.Drawing.Point(203, 0);
			this.PropertiesPanel.Name = "PropertiesPanel";
			this.PropertiesPanel.Size = new System.Drawing.Size(477, 528);
			this.PropertiesPanel.TabIndex = 2;
			// 
			// BusinessObjectPanel
			// 
			this.BusinessObjectPanel.Controls.Add(this.BOInspectorPanel);
			this.BusinessObjectPanel.Controls.Add(this.ConfigurePanel);
			this.BusinessObjectPanel.Location = new System.Drawing.Point(24, 104);
			this.BusinessObjectPanel.Name = "BusinessObjectPanel";
			this.BusinessObjectPanel.Size = new System.Drawing.Size(400, 304);
			this.BusinessObjectPanel.TabIndex = 0;
			// 
			// BOInspectorPanel
			// 
			this.BOInspectorPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.BOInspectorPanel.Controls.Add(this.BOInspector);
			this.BOInspectorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BOInspectorPanel.Location = new System.Drawing.Point(0, 40);
			this.BOInspectorPanel.Name = "BOInspectorPanel";
			this.BOInspectorPanel.Size = new System.Drawing.Size(400, 264);
			this.BOInspectorPanel.TabIndex = 4;
			// 
			// BOInspector
			// 
			this.BOInspector.AutoScroll = true;
			this.BOInspector.BusinessObject = null;
			this.BOInspector.ControlAutoSize = true;
			this.BOInspector.ControlBackColor = System.Drawing.SystemColors.Window;
			this.BOInspector.ControlForeColor = System.Drawing.SystemColors.WindowText;
			this.BOInspector.ControlHeight = 20;
			this.BOInspector.ControlInterval = 5;
			this.BOInspector.DateTimeFormat = "yyyy/MM/dd HH:mm";
			this.BOInspector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BOInspector.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.BOInspector.LabelForeColor = System.Drawing.Color.Black;
			this.BOInspector.LargeTextControlHeight = 80;
			this.BOInspector.Location = new System.Drawing.Point(0, 0);
			this.BOInspector.Name = "BOInspector";
			this.BOInspector.PKLabelForeColor = System.Drawing.Color.Blue;
			this.BOInspector.Size = new System.Drawing.Size(396, 260);
			this.BOInspector.TabIndex = 2;
			this.BOInspector.TopMargin = 30;
			this.BOInspector.WantsEnter = false;
			this.BOInspector.SelectListItem += new CalnoDor.BOF.GUI.SelectListItemEventHandler(this.BOInspector_SelectListItem);
			// 
			// ConfigurePanel
			// 
			this.ConfigurePanel.Controls.Add(this.PermissionButton);
			this.ConfigurePanel.Controls.Add(this.ConfigureButton);
			this.ConfigurePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.ConfigurePanel.Location = new System.Drawing.Point(0, 0);
			this.ConfigurePanel.Name = "ConfigurePanel";
			this.ConfigurePanel.Size = new System.Drawing.Size(400, 40);
			this.ConfigurePanel.TabIndex = 3;
			// 
			// PermissionButton
			// 
			this.PermissionButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PermissionButton.Location = new System.Drawing.Point(136, 8);
			this.PermissionButton.Name = "PermissionButton";
			this.PermissionButton.Size = new System.Drawing.Size(112, 23);
			this.PermissionButton.TabIndex = 1;
			this.PermissionButton.Text = "Permissions...";
			this.PermissionButton.Click += new System.EventHandler(this.PermissionButton_Click);
			// 
			// ConfigureButton
			// 
			this.ConfigureButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ConfigureButton.Location = new System.Drawing.Point(8, 8);
			this.ConfigureButton.Name = "ConfigureButton";
			this.ConfigureButton.Size = new System.Drawing.Size(112, 23);
			this.ConfigureButton.TabIndex = 0;
			this.ConfigureButton.Text = "Configure...";
			this.ConfigureButton.Click += new System.EventHandler(this.ConfigureButton_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "Business Objects files (*.obj)|*.obj|Object list files (*.bol)|*.bol";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "Business Objects files (*.obj)|*.obj";
			// 
			// RenameMenuItem
			// 
			this.RenameMenuItem.Index = 4;
			this.RenameMenuItem.Text = "Rename";
			this.RenameMenuItem.Click += new System.EventHandler(this.RenameMenuItem_Click);
			// 
			// TableMasterExplorer
			// 
			this.Controls.Add(this.PropertiesPanel);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.TMTreeView);
			this.Name = "TableMasterExplorer";
			this.Size = new System.Drawing.Size(680, 528);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TableMasterExplorer_KeyDown);
			this.PropertiesPanel.ResumeLayout(false);
			this.BusinessObjectPanel.ResumeLayout(false);
			this.BOInspectorPanel.ResumeLayout(false);
			this.ConfigurePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Submenu creation and moving up or down only apply inside the menu editor, so these items
		/// are shown only when GetMenuEditorNode finds a menu editor node for the current
		/// selection.
		/// </summary>
		private void UpdateTreeContextMenu()
		{
			bool IsMenuEditorNode = (TMTreeView.GetMenuEditorNode(TMTreeView.SelectedNode) != null);
			NewSubmenuMenuItem.Visible = IsMenuEditorNode;
			MoveDownMenuItem.Visible = IsMenuEditorNode;
			MoveUpMenuItem.Visible = IsMenuEditorNode;
		}

		/// <summary>
		/// Swaps the pane content to match the new node: the grid for table and submenu nodes, the
		/// inspector panel for object nodes.
		/// </summary>
		private void TMTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				UpdateTreeContextMenu();
				if (e.Node is TMTreeNode)
				{
					BusinessObjectPanel.Parent = null;
					BusinessObjectPanel.Visible = false;
					TableMasterGrid.Parent = this.PropertiesPanel;
					TableMasterGrid.Dock = DockStyle.Fill;
					TableMasterGrid.Visible = true;
					// for lazy initializing of the grid
                    TMTreeView.BuildNode(e.Node);
                    // Reloads when the grid holds no list, when a save or delete marked it stale,
                    // or when another table was chosen; reselecting the same table keeps the
                    // loaded rows. A null BOList leaves the old rows but still records the table
                    // and clears the flag.
                    if (TableMasterGrid.ObjectList == null || _GridUpdateNeeded || _LastGridTable != ((TMTreeNode)e.Node).TableMaster)
					{
						_LastGridTable = ((TMTreeNode)e.Node).TableMaster;
						BusinessObjectList boList = ((TMTreeNode)e.Node).BOList;
						if (boList != null)
							TableMasterGrid.SetObjectList(boList);
						_GridUpdateNeeded = false;
					}
				}
				else
					if (e.Node is BOTreeNode)
				{
					TableMasterGrid.Visible = false;
					BusinessObjectPanel.Parent = this.PropertiesPanel;
					BusinessObjectPanel.Dock = DockStyle.Fill;
					// The configure bar is shown only when the node has an object whose table
					// master names a configure dialog (neither null nor empty).
					ConfigurePanel.Visible = (((BOTreeNode)e.Node).BusinessObject != null && 
						                  ((BOTreeNode)e.Node).BusinessObject.TableMaster.ConfigureDialog != null &&
						                  ((BOTreeNode)e.Node).BusinessObject.TableMaster.ConfigureDialog != string.Empty);
					if (((BOTreeNode)e.Node).BusinessObject != null)
					{
						// Permissions are offered only for objects of these three system tables.
						PermissionButton.Visible = (
							((BOTreeNode)e.Node).BusinessObject.TableName == "BOF__TABLE_MASTER" ||
							((BOTreeNode)e.Node).BusinessObject.TableName == "BOF__OBJECT_EXPLORER" ||
							((BOTreeNode)e.Node).BusinessObject.TableName == "BOF__SUBROUTINE");
					}
					else
					{
						PermissionButton.Visible = false;
					}
					BusinessObjectPanel.Visible = true;

					// Assigned after the panel is visible, so the inspector builds its controls
					// for the new object in place.
					BOInspector.BusinessObject = ((BOTreeNode)e.Node).BusinessObject;
				}
				else 
					if (e.Node is MenuTreeNode)
				{
					// Setting the flag first makes the test below always pass, so a submenu's list
					// is reloaded on every selection, and the next table node selection reloads as
					// well.
					_GridUpdateNeeded = true;
					BusinessObjectPanel.Parent = null;
					BusinessObjectPanel.Visible = false;
					TableMasterGrid.Parent = this.PropertiesPanel;
					TableMasterGrid.Dock = DockStyle.Fill;
					TableMasterGrid.Visible = true;
					if (TableMasterGrid.ObjectList == null || _GridUpdateNeeded || _LastGridItem != ((MenuTreeNode)e.Node).Text)
					{
						_LastGridItem = ((MenuTreeNode)e.Node).Text;
						BusinessObjectList boList = ((MenuTreeNode)e.Node).BOList;
						if (boList != null)
							TableMasterGrid.SetObjectList(boList);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are shown instead of thrown, so a failed selection leaves the tree
				// usable.
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// UpdateTreeContextMenu still sees the old selection here; a false result from
		/// SaveCurrentObject (validation errors or an exception) keeps the current node selected.
		/// </summary>
		private void TMTreeView_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			UpdateTreeContextMenu();
			e.Cancel = !(SaveCurrentObject());
		}

		/// <summary>
		/// Returns true when the selection may move on: nothing to save, a completed save or a
		/// discarded edit; false only when the inspector reports errors or an exception was shown.
		/// Menu editor nodes that hold no object save the whole menu list without asking.
		/// </summary>
		public bool SaveCurrentObject()
		{
			try
			{
                if (_DisableSaveFlag)
                    return true;

				// Looked up once and reused both for the non-object case and later to decide how a
				// confirmed object is saved.
				TMTreeNode MenuTMNode = TMTreeView.GetMenuEditorNode(TMTreeView.SelectedNode);
				if (TMTreeView.SelectedNode == null ||
					(!(TMTreeView.SelectedNode is BOTreeNode) && MenuTMNode == null))
					return true;

				if (!(TMTreeView.SelectedNode is BOTreeNode) && MenuTMNode != null)
				{
					MenuTMNode.RebindMenus();
					SaveMenuTree(MenuTMNode);
					return true;
				}

				BusinessObject bo = ((BOTreeNode)TMTreeView.SelectedNode).BusinessObject;
				if (bo == null)
					return true;
				
				// Pushes pending inspector edits into the object first, so its State below
				// reflects them.
				BOInspector.PostChanges();

				// Actual means nothing changed, so there is nothing to save.
				if (bo.State == BusinessObjectState.Actual)
					return true;

				if (bo.State == BusinessObjectState.Modified)
				{
					// The flag ends up true when at least one key field still has state Empty;
					// with key fields A and B where only B is Empty, the loop gives false | true =
					// true.
					bool IsKeyFilled = false;
					for (int i = 0; i < bo.TableMaster.ParseKeyFields().Count; i++)
						IsKeyFilled |= (bo[bo.TableMaster.ParseKeyFields()[i]].State == BusinessObjectFieldState.Empty);
					if (IsKeyFilled)
					{
						IBusinessObjectBLL MasterBLL = Service.BLLayers[bo.TableName];
						FieldMaster fk = bo.GetChildrenFK();
						// With a child foreign key, the children are reloaded from the owning
						// table using a parameterized "FIELD = ?" filter bound to the value of the
						// first key field, then UpdateChildrenFK is called on the object.
						if (fk != null)
						{
							string filter = fk.FieldName + " = ?";
							bo.Children = Service.BLLayers[fk.Owner.TableName].GetObjectList(
								fk.Owner,
								filter,
								bo.KeyFields[bo.TableMaster.ParseKeyFields()[0]]);
							bo.UpdateChildrenFK();
						}
					}
				}

				// Validation errors block the move without a prompt; otherwise the user chooses
				// between saving and discarding.
				if (BOInspector.ErrorCount > 0) 
				{
					BOInspector.ShowErrors();
					return false;
				}
				else
					if (MessageBox.Show(null, Service.NLSManager["nls_SaveBOPrompt"],
					Service.NLSManager["nls_SaveDialogCaption"],
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Objects under the menu editor are written by rebinding and updating the
					// whole menu list rather than through their own table's layer.
					if (MenuTMNode != null)
					{
						MenuTMNode.RebindMenus();
						SaveMenuTree(MenuTMNode);
					} 
					else 
                        Service.BLLayers[bo.TableName].Save(bo);
                    BOInspector.EndEdit();
                    BOInspector.UpdateEnabledState();
					// The node text is refreshed from the display field so a changed name shows at
					// once; the grid is marked stale for its next load.
					TMTreeView.SelectedNode.Text = bo[bo.TableMaster.DisplayField].ToString();
					_GridUpdateNeeded = true;
					return true;
				}
				else
				{
					// Answering No discards the edit, and the selection may still move.
					CancelCurrentEdit();
					return true;
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
				return false;
			}
		}
		/// <summary>
		/// Writes every object in the menu editor node's list in a single UpdateObjectList call on
		/// the object explorer table's layer.
		/// </summary>
		private void SaveMenuTree(TMTreeNode menuTMNode)
		{
			IBusinessObjectBLL bll = Service.BLLayers["BOF__OBJECT_EXPLORER"];
			bll.UpdateObjectList(menuTMNode.BOList);
		}

		private void ConfigureButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				if ((BOInspector.BusinessObject != null) &&
					BOInspector.BusinessObject.TableMaster.ConfigureDialog != null &&
					BOInspector.BusinessObject.TableMaster.ConfigureDialog != "")
				{
					bool showDialog;
					object scriptResult;
					// The object's event script may veto the dialog: only a bool false result
					// suppresses it; null or any other result lets it show.
					scriptResult = BOInspector.BusinessObject.RunEventScript("BeforeDisplayConfigureDialog");

					if (scriptResult != null && scriptResult is bool)
					{
						showDialog = (bool)scriptResult;
					}
					else
					{
						showDialog = true;
					}
					if (!showDialog)
					{
						return;
					}

					Type ConfigureDialogType = null;
					// The type name is looked up in each loaded assembly, ignoring case and
					// without throwing; the first match wins and no match does nothing.
					foreach (System.Reflection.Assembly a in System.AppDomain.CurrentDomain.GetAssemblies())
					{
						ConfigureDialogType = a.GetType(BOInspector.BusinessObject.TableMaster.ConfigureDialog, false, true);
						if (ConfigureDialogType != null)
							break;
					}
					if (ConfigureDialogType != null)
					{
						// The type must implement IConfigureDialog and have a parameterless
						// constructor; otherwise the exception is shown by the handler below.
						IConfigureDialog configureDialog = (IConfigureDialog)Activator.CreateInstance(ConfigureDialogType);
						configureDialog.Service = this.Service;
						configureDialog.Execute(BOInspector.BusinessObject, "");
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		public IBOFService Service
		{
			get
			{
				return _Service;
			}
			set
			{
				_Service = value;
				// Texts are only replaced when a service is set; assigning null keeps the current
				// texts.
				if (_Service != null)
				{
					// initializing the GUI language
					ConfigureButton.Text = _Service.NLSManager["TableMasterExplorer.ConfigureButton.Text"];
					PermissionButton.Text = _Service.NLSManager["TableMasterExplorer.PermissionButton.Text"];

					exportObjectItem.Text = _Service.NLSManager["TableMasterExplorer.exportObjectItem.Text"];
					importObjectItem.Text = _Service.NLSManager["TableMasterExplorer.importObjectItem.Text"];

					NewMenuItem.Text = _Service.NLSManager["TableMasterExplorer.NewMenuItem.Text"];
					NewObjectMenuItem.Text = _Service.NLSManager["TableMasterExplorer.NewObjectMenuItem.Text"];
					NewSubmenuMenuItem.Text = _Service.NLSManager["TableMasterExplorer.NewSubmenuMenuItem.Text"];
					MoveUpMenuItem.Text = _Service.NLSManager["TableMasterExplorer.MoveUpMenuItem.Text"];
					MoveDownMenuItem.Text = _Service.NLSManager["TableMasterExplorer.MoveDownMenuItem.Text"];
					DeleteMenuItem.Text = _Service.NLSManager["TableMasterExplorer.DeleteMenuItem.Text"];
					RenameMenuItem.Text = _Service.NLSManager["TableMasterExplorer.RenameMenuItem.Text"];
				}
				// Each assignment also hands the service to the tree and clears the inspector,
				// which is why ImportObject assigns the same service again.
				TMTreeView.Service = value;
				BOInspector.BusinessObject = null;
			}
		}

		/// <summary>
		/// Inserts a submenu at a position chosen by the selection: at the index of a selected
		/// object inside its parent (before it), as first child of a submenu, or as last child of a
		/// table node. Nothing happens outside the menu editor.
		/// </summary>
		public void NewSubmenu()
		{
			try
			{
				TMTreeNode MenuTMNode = TMTreeView.GetMenuEditorNode(TMTreeView.SelectedNode);
				if (MenuTMNode == null)
					return;

				MenuTreeNode mtn;
				mtn = new MenuTreeNode("New submenu", 0, 0);
				TreeNode node = null;

				TreeNode selNode = TMTreeView.SelectedNode;
				int i = 0;
				if (selNode is BOTreeNode)
				{
					node = selNode.Parent;
					i = node.Nodes.IndexOf(selNode);
				}
				else if (selNode is MenuTreeNode)
				{
					i = 0;
					node = selNode;
				}
				else if (selNode is TMTreeNode)
				{
					node = selNode;
					i = node.Nodes.Count;
				}

				if (node != null)
				{
					node.Nodes.Insert(i, mtn);
					// Label editing starts at once so the user can replace the placeholder text.
					TMTreeView.InnerTreeView.SelectedNode = mtn;
					mtn.BeginEdit();
				}

			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}

		}

        /// <summary>
        /// Builds a new object with the table's factory and places it according to the selection:
        /// beside a selected object, under a table node, or under a submenu; the tree node is added
        /// and the object joins the matching BOList before the node is selected.
        /// </summary>
        public void NewObject()
        {
            try
            {
                if (TMTreeView.SelectedNode == null)
                    return;

                if (TMTreeView.SelectedNode is BOTreeNode)
                {
                    // This object is already created, need to create a dublicate
                    if (((BOTreeNode)TMTreeView.SelectedNode).BusinessObject == null)
                        return;

					TableMaster tm = ((BOTreeNode)TMTreeView.SelectedNode).BusinessObject.TableMaster;
                    BusinessObject newBo = Service.BusinessObjectFactories[tm.TableName].CreateBusinessObject(tm);
                    // The node text comes from the display field of the freshly created object.
                    BOTreeNode btn = new BOTreeNode(newBo[newBo.TableMaster.DisplayField].ToString(), 1, 1);
                    btn.BusinessObject = newBo;
                    TMTreeView.SelectedNode.Parent.Nodes.Add(btn);

					// Keeps the parent's list in step; an entry under a submenu also gets
					// MENU_NLS_KEY set to the submenu path and joins the menu editor's list so
					// SaveMenuTree writes it.
					if (TMTreeView.SelectedNode.Parent is TMTreeNode)
						((TMTreeNode)TMTreeView.SelectedNode.Parent).BOList.Add(newBo);
					else if (TMTreeView.SelectedNode.Parent is MenuTreeNode)
					{
						((MenuTreeNode)TMTreeView.SelectedNode.Parent).BOList.Add(newBo);
						newBo["MENU_NLS_KEY"].Value = ((MenuTreeNode)TMTreeView.SelectedNode.Parent).ParentPath;
						TMTreeNode mtn = TMTreeView.FindMenuEditorNode();
						if (mtn != null)
							mtn.BOList.Add(newBo);
					}

					TMTreeView.CallOnInitTreeNode(this, btn);
					TMTreeView.SelectedNode = btn;
				}
				else
					if (TMTreeView.SelectedNode is TMTreeNode)
				{
					// The object explorer table holds menu entries, so the new object goes into
					// its first child by recursing with that child selected, or, without children,
					// into a submenu that NewSubmenu creates and selects through the inner tree
					// view first.
					if (((TMTreeNode)TMTreeView.SelectedNode).TableMaster.TableName == "BOF__OBJECT_EXPLORER")
					{
						if (TMTreeView.SelectedNode.Nodes.Count > 0)
						{
							TMTreeView.SelectedNode = TMTreeView.SelectedNode.Nodes[0];
							NewObject();
							return;
						}
						else
						{
							NewSubmenu();
							NewObject();
							return;
						}
					}

					TableMaster tm = ((TMTreeNode)TMTreeView.SelectedNode).TableMaster;
						BusinessObject newBo = Service.BusinessObjectFactories[tm.TableName].CreateBusinessObject(tm);
						BOTreeNode btn = new BOTreeNode(newBo[newBo.TableMaster.DisplayField].ToString(), 1, 1);
						btn.BusinessObject = newBo;
						TMTreeView.SelectedNode.Nodes.Add(btn);

						// The table node's list is only updated when it exists.
						if (((TMTreeNode)TMTreeView.SelectedNode).BOList != null)
							((TMTreeNode)TMTreeView.SelectedNode).BOList.Add(newBo);

						TMTreeView.CallOnInitTreeNode(this, btn);
						TMTreeView.SelectedNode = btn;
				}
				else
					if (TMTreeView.SelectedNode is MenuTreeNode) 
				{
					// Submenu entries always belong to the object explorer table.
					TableMaster tm = Service.Tables["BOF__OBJECT_EXPLORER"];
					BusinessObject newBo = Service.BusinessObjectFactories[tm.TableName].CreateBusinessObject(tm);
					newBo["MENU_NLS_KEY"].Value = ((MenuTreeNode)TMTreeView.SelectedNode).ParentPath;

					BOTreeNode btn = new BOTreeNode(newBo[newBo.TableMaster.DisplayField].ToString(), 1, 1);
					btn.BusinessObject = newBo;
					TMTreeView.SelectedNode.Nodes.Add(btn);

					if (((MenuTreeNode)TMTreeView.SelectedNode).BOList != null)
						((MenuTreeNode)TMTreeView.SelectedNode).BOList.Add(newBo);

					TMTreeNode mtn = TMTreeView.FindMenuEditorNode();
					if (mtn != null)
						mtn.BOList.Add(newBo);
					
					TMTreeView.CallOnInitTreeNode(this, btn);
                    // The new, unsaved entry is selected without the save prompt running.
                    try
                    {
                        _DisableSaveFlag = true;
                        TMTreeView.SelectedNode = btn;
                    }
                    finally
                    {
                        _DisableSaveFlag = false;
                    }
				}
			
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

        /// <summary>
        /// Copies the selected object, marks the copy as created, and places it beside the original
        /// exactly as NewObject does; any other node kind falls back to NewObject.
        /// </summary>
        public void CloneObject()
        {
            try
            {
                if (TMTreeView.SelectedNode == null)
                    return;

                if (TMTreeView.SelectedNode is BOTreeNode)
                {
                    // This object is already created, need to create a dublicate
                    if (((BOTreeNode)TMTreeView.SelectedNode).BusinessObject == null)
                        return;

                    TableMaster tm = ((BOTreeNode)TMTreeView.SelectedNode).BusinessObject.TableMaster;
                    BusinessObject newBo = (BusinessObject)((BOTreeNode)TMTreeView.SelectedNode).BusinessObject.Clone();
                    // As a created object, the copy is skipped by the layer delete in
                    // DeleteCurrentObject and removed by CancelCurrentEdit.
                    newBo.SetCreated();

                    BOTreeNode btn = new BOTreeNode(newBo[newBo.TableMaster.DisplayField].ToString(), 1, 1);
                    btn.BusinessObject = newBo;
                    TMTreeView.SelectedNode.Parent.Nodes.Add(btn);

                    if (TMTreeView.SelectedNode.Parent is TMTreeNode)
                        ((TMTreeNode)TMTreeView.SelectedNode.Parent).BOList.Add(newBo);
                    else if (TMTreeView.SelectedNode.Parent is MenuTreeNode)
                    {
                        ((MenuTreeNode)TMTreeView.SelectedNode.Parent).BOList.Add(newBo);
                        newBo["MENU_NLS_KEY"].Value = ((MenuTreeNode)TMTreeView.SelectedNode.Parent).ParentPath;
                        TMTreeNode mtn = TMTreeView.FindMenuEditorNode();
                        if (mtn != null)
                            mtn.BOList.Add(newBo);
                    }

                    TMTreeView.CallOnInitTreeNode(this, btn);
                    TMTreeView.SelectedNode = btn;
                }
                else
                {
                    NewObject();
                }

            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
        }

		/// <summary>
		/// After confirmation deletes the selected object, or a submenu with all objects beneath
		/// it, from storage, the parent lists and the tree.
		/// </summary>
		public void DeleteCurrentObject()
		{
			try
			{
				if (TMTreeView.SelectedNode == null)
					return;

				if (TMTreeView.SelectedNode is BOTreeNode)
				{
					if (MessageBox.Show(null, Service.NLSManager["nls_DeleteBOPrompt"],
						Service.NLSManager["nls_DeleteDialogCaption"],
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						BusinessObject bo = ((BOTreeNode)TMTreeView.SelectedNode).BusinessObject;
						if (bo == null)
							return;
					
						// Objects still in state Created were never stored, so only the lists and
						// the tree are updated.
						if (bo.State != BusinessObjectState.Created)
							Service.BLLayers[bo.TableName].Delete(bo);

						// Need to remove it from the childern collection of its parent
						if (TMTreeView.SelectedNode.Parent is TMTreeNode)
							((TMTreeNode)TMTreeView.SelectedNode.Parent).BOList.Remove(bo);
						else if (TMTreeView.SelectedNode.Parent is MenuTreeNode)
						{
							((MenuTreeNode)TMTreeView.SelectedNode.Parent).BOList.Remove(bo);
							TMTreeNode mtn = TMTreeView.FindMenuEditorNode();
							if (mtn != null)
								mtn.BOList.Remove(bo);
						}
						// Removed through RemoveSelectedNode so the deleted object is not offered
						// for saving as the selection moves.
						RemoveSelectedNode();
						_GridUpdateNeeded = true;
					}
				}
				else
					if (TMTreeView.SelectedNode is MenuTreeNode)
				{
					if (MessageBox.Show(null, Service.NLSManager["nls_DeleteSubmenuPrompt"],
						Service.NLSManager["nls_DeleteDialogCaption"],
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						TMTreeNode MenuTMNode = TMTreeView.GetMenuEditorNode(TMTreeView.SelectedNode);
						MenuTreeNode SelNode = (MenuTreeNode)TMTreeView.SelectedNode;
						// The submenu's list and those of its nested submenus are deleted and
						// taken out of the menu editor's list.
						DeleteSubmenuObjects(SelNode, MenuTMNode);
						RemoveSelectedNode();
						_GridUpdateNeeded = true;
					}
				}

			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// Walks the submenu depth-first through nested MenuTreeNode children only. The list is
		/// cleared after the loop, so node.BOList is not changed while foreach enumerates it.
		/// </summary>
		private void DeleteSubmenuObjects(MenuTreeNode node, TMTreeNode menuTMNode)
		{
			if (node.BOList != null)
			{
				foreach (BusinessObject bo in node.BOList)
				{
					if (bo == null)
						continue;
					if (bo.State != BusinessObjectState.Created)
						Service.BLLayers[bo.TableName].Delete(bo);
					menuTMNode.BOList.Remove(bo);
				}
				node.BOList.Clear();
			}
			foreach (TreeNode child in node.Nodes)
				if (child is MenuTreeNode)
					DeleteSubmenuObjects((MenuTreeNode)child, menuTMNode);
		}

		private void TMTreeView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only object nodes react to the Delete key, and Handled is set only when the user
			// confirmed.
			if (e.KeyCode == Keys.Delete)
			{
				if ((TMTreeView.SelectedNode != null) &&
					(TMTreeView.SelectedNode is BOTreeNode) &&
					(MessageBox.Show(null, Service.NLSManager["nls_DeleteBOPrompt"],
					Service.NLSManager["nls_DeleteDialogCaption"],
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
				{
					DeleteCurrentObject();
					e.Handled = true;
				}
			}
		}

		private void TableMasterGrid_DoubleClick(object sender, System.EventArgs e)
		{
			try
			{
				int SelIndex;

				// SelectedIndex of -1 means no row is selected; an empty or missing list also
				// returns early.
				SelIndex = TableMasterGrid.SelectedIndex;
				if
					((TableMasterGrid.ObjectList == null) ||
					(TableMasterGrid.ObjectList.Count == 0) ||
					(SelIndex == -1))
					return;

				TMTreeView.SelectObject(_LastGridTable, TableMasterGrid.ObjectList[SelIndex].KeyFieldValues);
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}

		}

		private void exportObjectItem_Click(object sender, System.EventArgs e)
		{
			ExportObject();
		}

		/// <summary>
		/// Loads children only when none are loaded yet, then recurses into every object of every
		/// relationship list, so the whole object tree is in memory before serialization; two
		/// relationships of 3 and 2 objects give 5 recursive calls.
		/// </summary>
		private void LoadChildrenRec(BusinessObject businessObject)
		{
			IBusinessObjectBLL bll = Service.BLLayers[businessObject.TableName];
			if (businessObject.Children == null || businessObject.Children.Count == 0)
				bll.LoadChildren(businessObject, true);

			for (int i = 0; i < businessObject.Relationships.Count; i++)
			{
				for (int j = 0; j < businessObject.Relationships[i].Count; j ++)
				{
					LoadChildrenRec(businessObject.Relationships[i][j]);
				}
			}
		}
		
		/// <summary>
		/// Exports a single object to an .obj file or a table node's list to a .bol file. The
		/// shared save dialog gets its title and filter reset on each call to match the node kind.
		/// </summary>
		public void ExportObject()
		{
			try
			{
				if (TMTreeView.SelectedNode == null)
					return;

				if (TMTreeView.SelectedNode is BOTreeNode)
				{
					saveFileDialog.Title = Service.NLSManager["nls_ExportObject"];
					saveFileDialog.Filter = "Business Objects files (*.obj)|*.obj";
				}
				else if (TMTreeView.SelectedNode is TMTreeNode)
				{
					saveFileDialog.Title = Service.NLSManager["nls_ExportList"];
					saveFileDialog.Filter = "Object list files (*.bol)|*.bol";
				}
				else
				{
					return;
				}

				if (this.saveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					this.Cursor = Cursors.WaitCursor;

					if (TMTreeView.SelectedNode is BOTreeNode)
					{
						BusinessObject bo = ((BOTreeNode)TMTreeView.SelectedNode).BusinessObject;
						// Children are only loaded first for objects whose table names a configure
						// dialog.
						if (bo.TableMaster.ConfigureDialog != null && bo.TableMaster.ConfigureDialog.Length > 0)
							LoadChildrenRec(bo);

						// FileMode.Create overwrites an existing file.
						using (System.IO.FileStream fs = new System.IO.FileStream(this.saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
						{
							bo.SaveToStream(fs);
						}
					}
					else if (TMTreeView.SelectedNode is TMTreeNode || TMTreeView.SelectedNode is MenuTreeNode)
					{
						BusinessObjectList list = (TMTreeView.SelectedNode is MenuTreeNode)
							? ((MenuTreeNode)TMTreeView.SelectedNode).BOList
							: ((TMTreeNode)TMTreeView.SelectedNode).BOList;

						// Each listed object is loaded in depth before the list is written.
						for (int i = 0; i < list.Count; i++)
							LoadChildrenRec(list[i]);

						using (System.IO.FileStream fs = new System.IO.FileStream(this.saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
						{
							list.SaveToStream(fs);
						}
					}

					this.Cursor = Cursors.Default;
				}
			}
			catch (Exception ex)
			{
				// The cursor is also reset here because an exception skips the reset above.
				this.Cursor = Cursors.Default;
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		
		}
		/// <summary>
		/// Deserializes an exported object or list and replaces the stored data with it through the
		/// matching layer, after an overwrite warning.
		/// </summary>
		public void ImportObject()
		{
			try
			{
				openFileDialog.Title = Service.NLSManager["nls_ImportSchema"];
				if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					if (MessageBox.Show(this, Service.NLSManager["nls_OverWriteObjectsPrompt"],
						Service.NLSManager["nls_ImportSchema"],
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						this.Cursor = Cursors.WaitCursor;

						object o;
						using (System.IO.FileStream fs = new System.IO.FileStream(this.openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							XmlSerializer s;
							// FilterIndex is 1-based: 1 selects the .obj filter and a single
							// BusinessObject root, any other value a BusinessObjectList. The
							// choice follows the filter picked in the dialog, not the file
							// extension.
							if (openFileDialog.FilterIndex == 1)
								s = new XmlSerializer(typeof(BusinessObject), new Type[] { typeof(BusinessObjectList) });
							else
								s = new XmlSerializer(typeof(BusinessObjectList), new Type[] { typeof(BusinessObject) });

							o = s.Deserialize(fs);

						}
						// A single object goes to its table's layer, a list to the layer of the
						// list's table master.
						if (o is BusinessObject)
						{
							BusinessObject newBO = (BusinessObject)o;
							IBusinessObjectBLL DestBLL = (Service.BLLayers[newBO.TableName]);
							DestBLL.ReplaceObject(newBO);
						}
						else if (o is BusinessObjectList)
						{
							BusinessObjectList newBOL = (BusinessObjectList)o;
							IBusinessObjectBLL DestBLL = (Service.BLLayers[newBOL.TableMaster.TableName]);
							DestBLL.ReplaceObjectList(newBOL);
						}
						// Reset and rebuild the service
						Service = Service;

						this.Cursor = Cursors.Default;
					}

				}
			}
			catch (Exception ex)
			{
				this.Cursor = Cursors.Default;
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		private void importObjectItem_Click(object sender, System.EventArgs e)
		{
			ImportObject();
		}

		private void TableMasterExplorer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Escape discards the current edit; F2 without modifiers starts renaming the selected
			// node.
			if (e.KeyCode == Keys.Escape)
			{
				CancelCurrentEdit();
				e.Handled = true;
				return;
			}
			//Renaming a node
			if (e.KeyCode==Keys.F2 && !e.Shift && !e.Control && !e.Alt)
			{
				if (TMTreeView.InnerTreeView.SelectedNode!=null)
					TMTreeView.InnerTreeView.SelectedNode.BeginEdit();
				e.Handled=true;
			}
		}

		/// <summary>
		/// Removing the selected node selects another one; the object of the removed node is not
		/// offered for saving on the way.
		/// </summary>
		private void RemoveSelectedNode()
		{
			try
			{
				// The flag is reset in finally, even if Remove throws.
				_DisableSaveFlag = true;
				TMTreeView.SelectedNode.Remove();
			}
			finally
			{
				_DisableSaveFlag = false;
			}
		}

		/// <summary>
		/// A new, unsaved object shown in the inspector is dropped from the lists and the tree; in
		/// every case with an object the inspector's pending changes are then discarded.
		/// </summary>
		public void CancelCurrentEdit()
		{
			try
			{
				if (TMTreeView.SelectedNode == null || !(TMTreeView.SelectedNode is BOTreeNode))
					return;

				BusinessObject bo = ((BOTreeNode)TMTreeView.SelectedNode).BusinessObject;
				if (bo == null)
					return;
				
				if (bo.State == BusinessObjectState.Created && BOInspector.BusinessObject == bo)
				{
					if (TMTreeView.SelectedNode.Parent is TMTreeNode)
						((TMTreeNode)TMTreeView.SelectedNode.Parent).BOList.Remove(bo);
					else if (TMTreeView.SelectedNode.Parent is MenuTreeNode)
					{
						((MenuTreeNode)TMTreeView.SelectedNode.Parent).BOList.Remove(bo);
						TMTreeNode mtn = TMTreeView.FindMenuEditorNode();
						if (mtn != null)
							mtn.BOList.Remove(bo);
					}
					RemoveSelectedNode();
				}

				BOInspector.CancelEdit();

			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// Opens the permission editor for the object shown in the inspector.
		/// </summary>
		private void PermissionButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				ACLEditorForm f;
				
				f = new ACLEditorForm();
				f.Service = this.Service;
				f.Execute(BOInspector.BusinessObject, new object[0]);
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// Changes the tree reports on menu nodes save the whole menu list at once.
		/// </summary>
		private void TMTreeView_MenuTreeNodeChanged(object sender, System.EventArgs e)
		{
			SaveMenuTree(TMTreeView.FindMenuEditorNode());
		}

		private void NewObjectMenuItem_Click(object sender, System.EventArgs e)
		{
			NewObject();
		}

		private void NewSubmenuMenuItem_Click(object sender, System.EventArgs e)
		{
			NewSubmenu();
		}

		private void MoveUpMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (TMTreeView.SelectedNode != null)
					TMTreeView.MoveNodeUp(TMTreeView.SelectedNode);
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		private void MoveDownMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (TMTreeView.SelectedNode != null)
					TMTreeView.MoveNodeDown(TMTreeView.SelectedNode);
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		private void DeleteMenuItem_Click(object sender, System.EventArgs e)
		{
			DeleteCurrentObject();
		}

		/// <summary>
		/// For the DISPLAY_QUERY_TAG field of a table master object, supplies a query tag builder
		/// for the table named in that object's TABLE_NAME field; for any other field it returns
		/// null.
		/// </summary>
		private ISelectListItemDialog BOInspector_SelectListItem(object sender, BusinessObjectField Field)
		{
			if (Field.FieldMaster.Owner.TableName == "BOF__TABLE_MASTER" && Field.FieldName == "DISPLAY_QUERY_TAG")
			{
				QueryTagBuilderForm f;

				f = new QueryTagBuilderForm(
					Service,
					(string)Field.Owner["TABLE_NAME"].Value,
					TableMasterType.Standard,
					Field.LinkObject
					);
				return f;
			}
			return null;
		}

		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			// Renaming through the context menu is offered only for submenu nodes.
			RenameMenuItem.Visible = (TMTreeView.SelectedNode is MenuTreeNode);
		}

		private void RenameMenuItem_Click(object sender, System.EventArgs e)
		{
			if (TMTreeView.SelectedNode != null)
				TMTreeView.SelectedNode.BeginEdit();
		}
	}
}
