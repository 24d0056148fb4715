using System;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing.Printing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using CalnoDor.BOF;
using CalnoDor.DMS;
using CalnoDor.BOF.GUI;
using CalnoDor.DMS.GUI;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views;
using DevExpress.Utils;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
    public class DMSTableEditorForm : System.Windows.Forms.Form
    {
        #region Fields

        /// <summary>
        /// Win32 WM_SETREDRAW: wParam 0 stops a window repainting, and nonzero resumes it.
        /// </summary>
        private const int WM_SETREDRAW = 11;

        private System.Windows.Forms.ImageList ToolbarImageList;
        private System.Windows.Forms.ToolBar TEToolBar;
        private System.Windows.Forms.ToolBarButton NewObjectButton;
        private System.Windows.Forms.ToolBarButton EditObjectButton;
        private System.Windows.Forms.ToolBarButton DeleteObjectButton;
        private System.Windows.Forms.ToolBarButton RefreshButton;
        private System.ComponentModel.IContainer components;
  
        private DMSGUIService _Service;
        private System.Windows.Forms.ToolBarButton CopyButton;
        private BusinessObjectList _OriginalList = null;
        private System.Windows.Forms.ToolBarButton SaveButton;
        private System.Windows.Forms.ToolBarButton PrintButton;
        private System.Windows.Forms.ContextMenu PrintMenu;
        private System.Windows.Forms.ToolBarButton ActionsButton;
        private System.Windows.Forms.ContextMenu ActionsMenu;
        internal System.Windows.Forms.StatusBar statusBar1;
        /// <summary>
        /// Maps a context menu item to its SubroutineItemDesc, for the click handlers.
        /// </summary>
        private Hashtable _SubroutineMenuHash;
        private bool _TabChangeEnabled = true;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.ContextMenu ObjectContextMenu;
        private System.Windows.Forms.MenuItem OpenObjectContextItem;
        private System.Windows.Forms.MenuItem PropertiesContextItem;
        private System.Windows.Forms.MenuItem OpenObjectNewWindowItem;
        internal System.Windows.Forms.ToolBarButton UpLevelButton;
        private System.Windows.Forms.ToolBarButton OpenButton;

        /// <summary>
        /// One descriptor per tab page, in the same order as tabControl.TabPages.
        /// </summary>
        private ArrayList _TableViews;
        /// <summary>
        /// ParentStackDesc entries from the top level down; the last entry is the currently opened
        /// object.
        /// </summary>
        internal ArrayList _ParentObjectStack;
        internal AbstractCommand _OriginalCommand = null;
        internal TableMaster _OriginalTableMaster;
        internal ListViewStyle _OriginalListViewStyle;
        private TERefreshListDelegate _TERefreshList;

        private bool _ReadOnly = false;
        private TableMaster _QueryTag;
        internal
            bool _IsCubeData = false;
        internal string _CubeName = string.Empty;

        private System.Windows.Forms.ToolBarButton Separator1Button;
        private System.Windows.Forms.ToolBarButton Separator2Button;
        private System.Windows.Forms.ContextMenu newObjectMenu;
        private System.Windows.Forms.MenuItem newObjectItem;
        private System.Windows.Forms.MenuItem cloneObjectItem;
        internal BusinessObject _QueryTagObject;
        internal System.Windows.Forms.StatusBarPanel statusPanel1;

        private string _OriginalWindowText;
        internal TableItemDesc _TableItemDesc;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.PopupMenu ObjectPopupMenu;
        private DevExpress.XtraBars.PopupMenu ActionsPopupMenu;
        private DevExpress.XtraBars.PopupMenu PrintPopupMenu;
        private DevExpress.XtraBars.PopupMenu newObjectPopupMenu;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarLargeButtonItem NewObjectBarButton;
        private DevExpress.XtraBars.BarLargeButtonItem EditObjectBarButton;
        private DevExpress.XtraBars.BarLargeButtonItem SaveObjectBarButton;
        private DevExpress.XtraBars.BarLargeButtonItem DeleteObjectBarButton;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarLargeButtonItem UpLevelBarButton;
        private DevExpress.XtraBars.BarLargeButtonItem OpenBarButton;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarLargeButtonItem CopyBarButton;
        private DevExpress.XtraBars.BarLargeButtonItem RefreshBarButton;
        private DevExpress.XtraBars.BarLargeButtonItem PrintBarButton;
        private DevExpress.XtraBars.BarLargeButtonItem ActionsBarButton;
        private DevExpress.XtraBars.BarButtonItem OpenPopupItem;
        private DevExpress.XtraBars.BarButtonItem OpenNewWindowPopupItem;
        private DevExpress.XtraBars.BarButtonItem PropertiesPopupItem;
        private DevExpress.XtraBars.BarButtonItem newObjectPopupItem;
        private DevExpress.XtraBars.BarButtonItem cloneObjectPopupItem;
        private DevExpress.XtraBars.BarLargeButtonItem ExportImportBarButton;
        private System.Windows.Forms.ContextMenu exportImportMenu;
        private System.Windows.Forms.MenuItem ExportObjectItem;
        private System.Windows.Forms.MenuItem ExportListItem;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem ImportObjectItem;
        private System.Windows.Forms.ToolBarButton ExportImportButton;
        private DevExpress.XtraBars.PopupMenu exportImportPopupMenu;
        private DevExpress.XtraBars.BarButtonItem ExportObjectBarItem;
        private DevExpress.XtraBars.BarButtonItem ExportListBarItem;
        private DevExpress.XtraBars.BarButtonItem ImportObjectBarItem;
        private DevExpress.XtraBars.BarButtonItem ImportListBarItem;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private DevExpress.XtraBars.BarButtonItem fullCloneObjectPopupItem;
        private System.Windows.Forms.MenuItem cloneEntireObjectItem;
        private DevExpress.XtraBars.BarButtonItem NewPopupItem;
        private System.Windows.Forms.MenuItem NewObjectContextItem;

        #endregion

        /// <summary>
        /// Subscribers supply the list used when a window opened with a ready-made list is
        /// refreshed at the top level. Returning null keeps the current list.
        /// </summary>
        public event TERefreshListDelegate OnRefreshList
        {
            add
            {
                _TERefreshList += value;
            }
            remove
            {
                _TERefreshList -= value;
            }
        }

        public DMSTableEditorForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            _SubroutineMenuHash = new Hashtable();
            _TableViews = new ArrayList();
            _ParentObjectStack = new ArrayList();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        #region Properties

        /// <summary>
        /// Returns null when no tab is selected. The properties below index _TableViews directly
        /// and throw in that case.
        /// </summary>
        public TableMaster TableMaster
        {
            get
            {
                if (tabControl.SelectedIndex >= 0 && _TableViews.Count > tabControl.SelectedIndex)
                    return ((TableViewDesc) _TableViews[tabControl.SelectedIndex]).tableMaster;
                return null;
            }
        }
        /// <summary>
        /// Property for setting reference to service
        /// </summary>
        public DMSGUIService Service
        {
            // With standard controls, the WinForms toolbar replaces the three DevExpress bars;
            // IsBarVisible then keeps the bars hidden.
            set
            {
                 _Service = value;
                 if (Service.UseStandardControls)
                 {
                     TEToolBar.Visible = true;
                     bar1.Visible = false;
                     bar2.Visible = false;
                     bar3.Visible = false;
                 }
            }
            get
            {
                return _Service;
            }
        }

        public ListViewStyle ListViewStyle
        {
            get
            {
                
                    return ((TableViewDesc) _TableViews[tabControl.SelectedIndex]).listViewStyle;
            }
        }

        public DataListView listView
        {
            get
            {
            
                return ((TableViewDesc) _TableViews[tabControl.SelectedIndex]).listView;
            }
        }
        public DevExpress.XtraGrid.GridControl xtragrid
        {
            get
            {
                return ((TableViewDesc) _TableViews[tabControl.SelectedIndex]).xtragrid;
            }
        }
        /// <summary>
        /// Returns current table master descriptor.
        /// </summary>
        internal TableViewDesc TableMasterDescriptor
        {
            get
            {
                return (TableViewDesc) _TableViews[tabControl.SelectedIndex];
            }
        }

        public BusinessObjectTreeList treeView
        {
            get
            {
                return ((TableViewDesc) _TableViews[tabControl.SelectedIndex]).treeView;
            }
        }

        public FieldMaster parentKey
        {
            get
            {
                return ((TableViewDesc) _TableViews[tabControl.SelectedIndex]).parentKey;
            }
        }

        /// <summary>
        /// The object whose children are shown, taken from the top of the stack. It is null at the
        /// top level.
        /// </summary>
        public BusinessObject ParentObject
        {
            get
            {
                if (_ParentObjectStack.Count == 0) return null;
                
                return ((ParentStackDesc) _ParentObjectStack[_ParentObjectStack.Count-1]).parentObject;
            }
        }


        public void Localize()
        {
            NewObjectContextItem.Text = Service.NLSManager["DMSTableEditorForm.NewObjectButton.Text"] + "  ";
            NewObjectButton.Text = Service.NLSManager["DMSTableEditorForm.NewObjectButton.Text"];
            EditObjectButton.Text = Service.NLSManager["DMSTableEditorForm.EditObjectButton.Text"];
            DeleteObjectButton.Text = Service.NLSManager["DMSTableEditorForm.DeleteObjectButton.Text"];
            SaveButton.Text = Service.NLSManager["DMSTableEditorForm.SaveButton.Text"];
            CopyButton.Text = Service.NLSManager["DMSTableEditorForm.CopyButton.Text"];
            RefreshButton.Text = Service.NLSManager["DMSTableEditorForm.RefreshButton.Text"];
            PrintButton.Text = Service.NLSManager["DMSTableEditorForm.PrintButton.Text"];
            ActionsButton.Text = Service.NLSManager["DMSTableEditorForm.ActionsButton.Text"];

            OpenObjectContextItem.Text = _Service.NLSManager["DMSTableEditorForm.OpenObjectContextItem.Text"];
            PropertiesContextItem.Text = _Service.NLSManager["DMSTableEditorForm.PropertiesContextItem.Text"];
            OpenObjectNewWindowItem.Text = _Service.NLSManager["DMSTableEditorForm.OpenObjectNewWindowItem.Text"];
            OpenButton.Text = _Service.NLSManager["DMSTableEditorForm.OpenButton.Text"];
            UpLevelButton.Text = _Service.NLSManager["DMSTableEditorForm.UpLevelButton.Text"];

            cloneObjectItem.Text = Service.NLSManager["DMSTableEditorForm.cloneObjectItem.Text"];
            newObjectItem.Text = Service.NLSManager["DMSTableEditorForm.newObjectItem.Text"];
            ExportListItem.Text = Service.NLSManager["DMSTableEditorForm.ExportListItem.Text"];
            ExportObjectItem.Text = Service.NLSManager["DMSTableEditorForm.ExportObjectItem.Text"];
            ImportObjectItem.Text = Service.NLSManager["DMSTableEditorForm.ImportObjectItem.Text"];
            
            ExportImportButton.Text = Service.NLSManager["DMSTableEditorForm.ExportImportButton.Text"];
            cloneEntireObjectItem.Text = Service.NLSManager["DMSTableEditorForm.cloneEntireObjectItem.Text"];

            NewPopupItem.Caption = Service.NLSManager["DMSTableEditorForm.NewObjectButton.Text"] + "  ";
            NewObjectBarButton.Caption = Service.NLSManager["DMSTableEditorForm.NewObjectButton.Text"] + "  ";
            EditObjectBarButton.Caption = Service.NLSManager["DMSTableEditorForm.EditObjectButton.Text"];
            DeleteObjectBarButton.Caption = Service.NLSManager["DMSTableEditorForm.DeleteObjectButton.Text"];
            SaveObjectBarButton.Caption = Service.NLSManager["DMSTableEditorForm.SaveButton.Text"];
            CopyBarButton.Caption = Service.NLSManager["DMSTableEditorForm.CopyButton.Text"];
            RefreshBarButton.Caption = Service.NLSManager["DMSTableEditorForm.RefreshButton.Text"];
            PrintBarButton.Caption = Service.NLSManager["DMSTableEditorForm.PrintButton.Text"] + "  ";
            ActionsBarButton.Caption = Service.NLSManager["DMSTableEditorForm.ActionsButton.Text"] + "  ";

            OpenPopupItem.Caption = _Service.NLSManager["DMSTableEditorForm.OpenObjectContextItem.Text"] + "  ";
            PropertiesPopupItem.Caption = _Service.NLSManager["DMSTableEditorForm.PropertiesContextItem.Text"];
            OpenNewWindowPopupItem.Caption = _Service.NLSManager["DMSTableEditorForm.OpenObjectNewWindowItem.Text"];
            OpenBarButton.Caption = _Service.NLSManager["DMSTableEditorForm.OpenButton.Text"];
            UpLevelBarButton.Caption = _Service.NLSManager["DMSTableEditorForm.UpLevelButton.Text"];
            
            cloneObjectPopupItem.Caption = Service.NLSManager["DMSTableEditorForm.cloneObjectItem.Text"];
            newObjectPopupItem.Caption = Service.NLSManager["DMSTableEditorForm.newObjectItem.Text"];
            ExportListBarItem.Caption = Service.NLSManager["DMSTableEditorForm.ExportListItem.Text"];
            ExportObjectBarItem.Caption = Service.NLSManager["DMSTableEditorForm.ExportObjectItem.Text"];
            ImportObjectBarItem.Caption = Service.NLSManager["DMSTableEditorForm.ImportObjectItem.Text"];

            ExportImportBarButton.Caption = Service.NLSManager["DMSTableEditorForm.ExportImportButton.Text"];
            fullCloneObjectPopupItem.Caption = Service.NLSManager["DMSTableEditorForm.cloneEntireObjectItem.Text"];
        }
        public bool ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                _ReadOnly = value;
                EditObjectButton.Visible = !value;
                DeleteObjectButton.Visible = !value;
                NewObjectButton.Visible = !value;
                Separator1Button.Visible = !value;
                
                SaveButton.Visible = !value;
                EditObjectBarButton.Visibility = value? DevExpress.XtraBars.BarItemVisibility.Never: DevExpress.XtraBars.BarItemVisibility.Always;
                DeleteObjectBarButton.Visibility = value? DevExpress.XtraBars.BarItemVisibility.Never: DevExpress.XtraBars.BarItemVisibility.Always;
                NewObjectBarButton.Visibility = value? DevExpress.XtraBars.BarItemVisibility.Never: DevExpress.XtraBars.BarItemVisibility.Always;
                SaveObjectBarButton.Visibility = value? DevExpress.XtraBars.BarItemVisibility.Never: DevExpress.XtraBars.BarItemVisibility.Always;
                bar1.Visible = IsBarVisible(bar1);
            }

        }

        /// <summary>
        /// Cube data hides editing, navigation and export/import, and RebuildMenus then matches
        /// subroutines by CubeName instead of by table name.
        /// </summary>
        public bool IsCubeData
        {
            get
            {
                return _IsCubeData;
            }
            set
            {
                _IsCubeData = value;
                if (value)
                {
                    bar2.Visible = false;
                    bar1.Visible = false;
                    ExportImportButton.Visible = false;
                    ExportImportBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                }
            }
        }
        public string CubeName
        {
            get
            {
                return _CubeName;
            }
            set
            {
                _CubeName = value;                
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets up the window from a configured table item. It returns false only when the first
        /// load is declined at the query dialog; menus and layout are then left unset. Errors are
        /// shown and still return true.
        /// </summary>
        public bool Initialize(TableItemDesc tableItem)
        {
            try
            {
                TableMaster tableMaster;
                tableMaster = _Service.DMSService.BOFService.Tables[tableItem.tableName];

                OriginalWindowText = tableItem.caption;

                if (tableItem.icon != null)
                {
                    Icon = (tableItem.icon is Icon)? ((Icon) tableItem.icon): Icon.FromHandle(((Bitmap) tableItem.icon).GetHicon());
                }
                    
                _QueryTag = tableItem.queryTag;
                _OriginalCommand = tableItem.command;
                // ReadOnly and _TableItemDesc must be set before AddTableView, which reads both
                // when it creates the grid.
                ReadOnly = tableItem.readOnly;

                Localize();

                _TableItemDesc = tableItem;

                AddTableView(tableMaster, tableItem.listViewStyle, tableItem.IsMasterDetail, tableItem.permission);
                UpdateViewControls();
                                
                if (!RefreshList()) return false;
                
                RebuildMenus();

                _OriginalTableMaster = tableMaster;
                _OriginalListViewStyle = tableItem.listViewStyle;
                LoadGridLayout();
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
            }
            return true;
        }
        public void BestFitColumns()
        {
            if (ListViewStyle == ListViewStyle.TreeView)
            {
                treeView.BestFitColumns(false);
            }
        }
        /// <summary>
        /// Sets up the window from an existing list. A descriptor is built first because
        /// AddTableView reads its inplaceEdit.
        /// </summary>
        public void Initialize(BusinessObjectList list, ListViewStyle listViewStyle, bool usesMasterDetail, bool readOnly)
        {
            try
            {
                Localize();
                _TableItemDesc = new TableItemDesc();
                _TableItemDesc.readOnly = readOnly;
                _TableItemDesc.inplaceEdit = true; 
                _TableItemDesc.IsMasterDetail = usesMasterDetail; 
                _TableItemDesc.listViewStyle = listViewStyle;
                _TableItemDesc.tableName = list.TableMaster.TableName;
                ReadOnly  = readOnly;

                AddTableView(list.TableMaster, listViewStyle, usesMasterDetail, null);
                UpdateViewControls();
                
                SetObjectList(list);

                RebuildMenus();

                _OriginalTableMaster = list.TableMaster;
                // Once _OriginalList is set, refreshing at the top level goes through
                // OnRefreshList instead of the database.
                _OriginalList = list;
                _OriginalListViewStyle = listViewStyle;
                OriginalWindowText = TableMaster.DisplayName;
                RefreshList();
                LoadGridLayout();
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
            }
        }

        /// <summary>
        /// Sets button visibility from the current tab's view style, permissions and child tables.
        /// It is called again on every tab change.
        /// </summary>
        private void UpdateViewControls()
        {
            TableViewDesc tableMasterDescriptor = TableMasterDescriptor;
            if (tableMasterDescriptor.parentKey != null && (tableMasterDescriptor.listViewStyle == ListViewStyle.TreeView) )
            {
                SaveButton.Visible = false;
                SaveObjectBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
            else if (tableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
            {
                // Save appears only in a grid that edits in place, allows insert or update, and is
                // not read-only.
                SaveButton.Visible = ((tableMasterDescriptor.permission.CanInsert || tableMasterDescriptor.permission.CanUpdate) && tableMasterDescriptor.inplaceEdit && !ReadOnly);
                SaveObjectBarButton.Visibility = ((tableMasterDescriptor.permission.CanInsert || tableMasterDescriptor.permission.CanUpdate) && tableMasterDescriptor.inplaceEdit && !ReadOnly) ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            }
            else
            {
                SaveButton.Visible = false;
                SaveObjectBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }

			// Open and Open in new window need at least one child table. When there is none,
			// Properties becomes the default context action instead (true ^ x is !x).
			OpenButton.Visible = (tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0;
			OpenObjectContextItem.Enabled = (tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0;
			OpenObjectContextItem.DefaultItem = (tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0;
			OpenObjectNewWindowItem.Enabled = (tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0;
			PropertiesContextItem.DefaultItem = true ^ ((tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0);

			NewObjectButton.Visible = tableMasterDescriptor.permission.CanInsert;
			EditObjectButton.Visible =  tableMasterDescriptor.permission.CanUpdate;
			DeleteObjectButton.Visible = tableMasterDescriptor.permission.CanDelete;
			// This combines with the item's current state, so a false from an earlier call stays
			// false.
			PropertiesContextItem.Enabled = PropertiesContextItem.Enabled && tableMasterDescriptor.permission.CanUpdate;
			ImportObjectItem.Visible = tableMasterDescriptor.permission.CanInsert;

            OpenBarButton.Visibility = (tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0 ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
			OpenPopupItem.Enabled = (tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0;
            OpenNewWindowPopupItem.Enabled = (tableMasterDescriptor.linkedTMs != null) && tableMasterDescriptor.linkedTMs.Length > 0;
            NewObjectBarButton.Visibility = tableMasterDescriptor.permission.CanInsert ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            EditObjectBarButton.Visibility =  tableMasterDescriptor.permission.CanUpdate ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            DeleteObjectBarButton.Visibility = tableMasterDescriptor.permission.CanDelete ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            PropertiesPopupItem.Enabled = PropertiesContextItem.Enabled && tableMasterDescriptor.permission.CanUpdate;
            ImportObjectBarItem.Visibility = tableMasterDescriptor.permission.CanInsert ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            // Full clone is offered for master-detail tables, and for trees whose child list is
            // null or non-empty.
            if (tableMasterDescriptor.usesMasterDetail || 
                (tableMasterDescriptor.listViewStyle == ListViewStyle.TreeView && (tableMasterDescriptor.linkedTMs == null || tableMasterDescriptor.linkedTMs.Length > 0)) )
            {
                fullCloneObjectPopupItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                cloneEntireObjectItem.Visible = tableMasterDescriptor.permission.CanInsert;
            }
            else
            {
                fullCloneObjectPopupItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                cloneEntireObjectItem.Visible = false;
            }
            bar2.Visible = IsBarVisible(bar2);
            bar1.Visible = IsBarVisible(bar1);
        }

        /// <summary>
        /// Adds one tab and its view descriptor. The tab page is added before the descriptor is
        /// appended, so tab index i always matches _TableViews[i], which the properties below rely
        /// on.
        /// </summary>
        public void AddTableView(TableMaster tableMaster, ListViewStyle listViewStyle, bool usesMasterDetail, BusinessObjectPermission permission)
        {
            TableViewDesc tableViewDesc = new TableViewDesc();
            tableViewDesc.parentKey = tableMaster.GetSelfReference();

            // A tree needs a self-referencing field to nest rows. Without one the table is shown
            // as a grid.
            if (tableViewDesc.parentKey == null && listViewStyle == ListViewStyle.TreeView)
            {
                tableViewDesc.listViewStyle = ListViewStyle.DataGrid;
                tableViewDesc.inplaceEdit = false;
            }
            else
            {
                tableViewDesc.listViewStyle = listViewStyle;
                
            }
            tableViewDesc.usesMasterDetail = usesMasterDetail;
            tableViewDesc.tableMaster = tableMaster;
           
            tableViewDesc.inplaceEdit = _TableItemDesc.inplaceEdit;
            // A null permission means the permission manager is asked for this table.
            if (permission == null)
            {
                tableViewDesc.permission = Service.DMSService.BOFService.PermissionManager.GetPermission(tableMaster);
            }
            else
            {
                tableViewDesc.permission = permission;
            }

            TabPage tabPage = new TabPage(tableMaster.DisplayName);
            tabControl.TabPages.Add(tabPage);

            if (tableViewDesc.parentKey != null && tableViewDesc.listViewStyle == ListViewStyle.TreeView)
            {
                tableViewDesc.treeView = new BusinessObjectTreeList();
                tableViewDesc.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
                tableViewDesc.treeView.TableMaster = tableMaster;
                tableViewDesc.treeView.DoubleClick += new System.EventHandler(this.treeView_DoubleClick);
                tableViewDesc.treeView.ContextMenu = ObjectContextMenu;
                SaveButton.Visible = false;
                SaveObjectBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                tabPage.Controls.Add(tableViewDesc.treeView);
               
            }
            else if (tableViewDesc.listViewStyle == ListViewStyle.DataGrid)
            {
                tableViewDesc.xtragrid = new DevExpress.XtraGrid.GridControl();
                tableViewDesc.xtragrid.Dock = System.Windows.Forms.DockStyle.Fill;
                // The grid's keys go to the same handler as the form's, so the shortcuts also work
                // inside the grid.
                tableViewDesc.xtragrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DMSTableEditorForm_KeyDown);
                BOFGridView xtragridView = new BOFGridView(tableViewDesc.xtragrid);
                xtragridView.OptionsBehavior.Editable = !ReadOnly && tableViewDesc.inplaceEdit;
                tableViewDesc.xtragrid.MainView = xtragridView;
                xtragridView.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.gv_ShowGridMenu);
                SaveButton.Visible = tableViewDesc.inplaceEdit && !ReadOnly;
                SaveObjectBarButton.Visibility = (tableViewDesc.inplaceEdit && !ReadOnly)? DevExpress.XtraBars.BarItemVisibility.Always: DevExpress.XtraBars.BarItemVisibility.Never;
                tabPage.Controls.Add(tableViewDesc.xtragrid);
                tableViewDesc.xtragrid.DoubleClick+=new EventHandler(grid_DoubleClick);
                xtragridView.OptionsMenu.EnableGroupPanelMenu = true;


            }
            else
            {
                tableViewDesc.listView = new DataListView();
                tableViewDesc.listView.Dock = System.Windows.Forms.DockStyle.Fill;
                SaveButton.Visible = false;
                SaveObjectBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                tableViewDesc.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
                tableViewDesc.listView.ContextMenu = ObjectContextMenu;
                tabPage.Controls.Add(tableViewDesc.listView);
            }
            
            // Child tables are recorded only for master-detail views. Null disables the Open
            // commands for this tab.
            tableViewDesc.linkedTMs = (usesMasterDetail) ? tableMaster.GetChildren() : null;
            _TableViews.Add(tableViewDesc);
        }

        public BusinessObjectList objectList
        {
            get
            {
                return TableMasterDescriptor.objectList;
            }
            set
            {
                TableMasterDescriptor.objectList = value;
            }
        }

        /// <summary>
        /// A self-referencing tree is not bound here; it is filled by BuildTreeView in RefreshList.
        /// The list is stored in every case.
        /// </summary>
        public void SetObjectList(BusinessObjectList list)
        {
            if (TableMasterDescriptor.parentKey == null || ListViewStyle != ListViewStyle.TreeView)
            {
                if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
                {
                    xtragrid.DataSource = list.GetList();
                }
                else
                {
                    listView.SetObjectList(list);
                }
            }
            objectList = list;
        }

        /// <summary>
        /// Rebuilds the Print and Actions menus from configured subroutines for the current table,
        /// or for _CubeName when showing cube data. Both the WinForms context menus and the bar
        /// popup menus are filled, so they stay in step.
        /// </summary>
        public void RebuildMenus()
        {
            BusinessObjectList subroutines = _Service.DMSService.BOFService.Subroutines;

            // The menus and the handle lookup table are cleared first. Hashtable.Add throws on a
            // repeated key, so stale entries from a previous call would break the rebuild.
            PrintMenu.MenuItems.Clear();
            ActionsMenu.MenuItems.Clear();
            _SubroutineMenuHash.Clear();

            PrintPopupMenu.ClearLinks();
            ActionsPopupMenu.ClearLinks();

            int defaultItems = 0;
            for (int i = 0; i < subroutines.Count; i++)
            {
                BusinessObject subroutine = subroutines[i];
                // Subroutines without a TABLE_NAME belong to no table and are skipped.
                if (subroutine["TABLE_NAME"].Value == null) continue;
                bool add;
                if (_IsCubeData)
                    add = ((string)subroutine["TABLE_NAME"].Value == _CubeName);
                else
                    add = ((string)subroutine["TABLE_NAME"].Value == TableMaster.TableName);

                int itemType = Convert.ToInt32(subroutine["ITEM_TYPE"].Value);
                // Only ITEM_TYPE 0, 2, 4 and 6 come from this list. Types 2 and 6 become Print
                // entries and types 0 and 4 become Actions entries; every other type is ignored
                // here.
                if (add && (itemType == (int)ESubroutineItemType.TABLE_ITEM || itemType == (int)ESubroutineItemType.PRINT_ITEM || itemType == 4|| itemType == (int)ESubroutineItemType.GRID_ITEM))
                {
                    System.Windows.Forms.MenuItem menuItem;
                    menuItem = new System.Windows.Forms.MenuItem();
                    menuItem.Text = (string) subroutine["DESCRIPTION"].Value;
                    // ORDER_NUMBER 0 marks the default entry. PrintDefault and ActionDefault run
                    // it when the button itself is clicked instead of its drop-down.
                    menuItem.DefaultItem = ((int) subroutine["ORDER_NUMBER"].Value == 0);

                    if (itemType == (int)ESubroutineItemType.PRINT_ITEM || itemType == (int)ESubroutineItemType.GRID_ITEM)
                    {
                        PrintMenu.MenuItems.Add(menuItem);
                        menuItem.Click += new System.EventHandler(this.PrintItem_Click);   
                    }
                    else
                    {
                        ActionsMenu.MenuItems.Add(menuItem);
                        menuItem.Click += new System.EventHandler(this.ActionsItem_Click);   
                    }

                    SubroutineItemDesc subroutineDesc = new SubroutineItemDesc();
                    subroutineDesc.subroutineName = (string) subroutine["NAME"].Value;
                    // The click handlers find the subroutine name by the menu item itself (Mono
                    // gives every menu item the same Handle), so each item added here is registered.
                    _SubroutineMenuHash.Add(menuItem, subroutineDesc);

                    DevExpress.XtraBars.BarButtonItem barButtonItem = new DevExpress.XtraBars.BarButtonItem(barManager1, (string) subroutine["DESCRIPTION"].Value);
                    // Bar items carry their SubroutineItemDesc in Tag. ExecuteDefaultItem casts
                    // every Tag in a popup to this type, so any item added to these popups needs
                    // one.
                    barButtonItem.Tag = subroutineDesc;

                    if ((int) subroutine["ORDER_NUMBER"].Value == 0)
                    {
                        barButtonItem.OwnFont = new Font(barButtonItem.OwnFont, FontStyle.Bold);
                        barButtonItem.UseOwnFont = true;
                        subroutineDesc.defaultItem = true;
                        defaultItems++;
                    }

                    if (itemType == (int)ESubroutineItemType.PRINT_ITEM || itemType == (int)ESubroutineItemType.GRID_ITEM)
                    {
                        PrintPopupMenu.AddItem(barButtonItem);
                        barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PrintItem_ItemClick);
                        subroutineDesc.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PrintItem_ItemClick);
                    }
                    else
                    {
                        ActionsPopupMenu.AddItem(barButtonItem);
                        barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ActionsItem_ItemClick);
                        subroutineDesc.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ActionsItem_ItemClick);
                    }
                        
                }
            }

            // ITEM_TYPE 1 and 5 are reports. They are read directly from the table and always go
            // to the Print menu, where they open through PrintReport rather than RunSubroutine.
            DataSet ds = Service.DMSService.BOFService.DALProvider.ExecuteDataSet
                ("SELECT NAME,DESCRIPTION,ORDER_NUMBER,ITEM_TYPE,TABLE_NAME FROM BOF__SUBROUTINE WHERE ITEM_TYPE=1 OR ITEM_TYPE=5",
                 new object[0] {});

            foreach (DataRow subroutine in ds.Tables[0].Rows)
            {
                bool add;
                if (_IsCubeData)
                    add = (subroutine["TABLE_NAME"] as string == _CubeName);
                else
                    add = (subroutine["TABLE_NAME"] as string == TableMaster.TableName);


                if (add)
                {
                    System.Windows.Forms.MenuItem menuItem;
                    menuItem = new System.Windows.Forms.MenuItem();
                    menuItem.Text = (string) subroutine["DESCRIPTION"];
                    menuItem.DefaultItem = ((int) subroutine["ORDER_NUMBER"] == 0);

                    PrintMenu.MenuItems.Add(menuItem);
                    menuItem.Click += new System.EventHandler(this.PrintReportItem_Click);

                    SubroutineItemDesc subroutineDesc = new SubroutineItemDesc();
                    subroutineDesc.subroutineName = (string) subroutine["NAME"];
                    _SubroutineMenuHash.Add(menuItem, subroutineDesc);

                    DevExpress.XtraBars.BarButtonItem barButtonItem = new DevExpress.XtraBars.BarButtonItem(barManager1, (string) subroutine["DESCRIPTION"]);
                    barButtonItem.Tag = subroutineDesc;

                    if ((int) subroutine["ORDER_NUMBER"] == 0)
                    {
                        barButtonItem.OwnFont = new Font(barButtonItem.OwnFont, FontStyle.Bold);
                        barButtonItem.UseOwnFont = true;
                        subroutineDesc.defaultItem = true;
                        defaultItems++;
                    }

                    barButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PrintReportItem_ItemClick);
                    subroutineDesc.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PrintReportItem_ItemClick);

                    PrintPopupMenu.AddItem(barButtonItem);
                }
            }

                // Grid views get an extra Print entry that previews the grid itself. It becomes
                // the bar menu default only when no subroutine or report was marked as default
                // (defaultItems still 0).
                if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
                {
                    System.Windows.Forms.MenuItem gridMenuItem;
                    gridMenuItem = new System.Windows.Forms.MenuItem();
                    gridMenuItem.Text = Service.NLSManager["nls_Print"];
                    PrintMenu.MenuItems.Add(gridMenuItem);
                    gridMenuItem.Click += new System.EventHandler(this.GridPrintItem_Click);

                    SubroutineItemDesc gridSubroutineDesc = new SubroutineItemDesc();
                    
                    DevExpress.XtraBars.BarButtonItem gridBarButtonItem = new DevExpress.XtraBars.BarButtonItem(barManager1, Service.NLSManager["nls_Print"]);
                    gridBarButtonItem.Tag = gridSubroutineDesc;

                    if (defaultItems == 0)
                    {
                        gridBarButtonItem.OwnFont = new Font(gridBarButtonItem.OwnFont, FontStyle.Bold);
                        gridBarButtonItem.UseOwnFont = true;
                        gridSubroutineDesc.defaultItem = true;
                        defaultItems++;
                    }

                    gridBarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.GridPrintItem_ItemClick);
                    gridSubroutineDesc.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.GridPrintItem_ItemClick);
                    PrintPopupMenu.AddItem(gridBarButtonItem);
                   
                }

                // The Print and Actions buttons are shown only when their menu ended up with at
                // least one entry.
                PrintButton.Visible = (PrintMenu.MenuItems.Count > 0);
                ActionsButton.Visible = (ActionsMenu.MenuItems.Count > 0);
                PrintBarButton.Visibility = (PrintPopupMenu.ItemLinks.Count > 0) ? DevExpress.XtraBars.BarItemVisibility.Always: DevExpress.XtraBars.BarItemVisibility.Never;
                ActionsBarButton.Visibility = (ActionsPopupMenu.ItemLinks.Count > 0) ? DevExpress.XtraBars.BarItemVisibility.Always: DevExpress.XtraBars.BarItemVisibility.Never;
        }
      
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DMSTableEditorForm));
            this.ToolbarImageList = new System.Windows.Forms.ImageList(this.components);
            this.TEToolBar = new System.Windows.Forms.ToolBar();
            this.NewObjectButton = new System.Windows.Forms.ToolBarButton();
            this.newObjectMenu = new System.Windows.Forms.ContextMenu();
            this.newObjectItem = new System.Windows.Forms.MenuItem();
            this.cloneObjectItem = new System.Windows.Forms.MenuItem();
            this.cloneEntireObjectItem = new System.Windows.Forms.MenuItem();
            this.EditObjectButton = new System.Windows.Forms.ToolBarButton();
            this.DeleteObjectButton = new System.Windows.Forms.ToolBarButton();
            this.SaveButton = new System.Windows.Forms.ToolBarButton();
            this.Separator1Button = new System.Windows.Forms.ToolBarButton();
            this.UpLevelButton = new System.Windows.Forms.ToolBarButton();
            this.OpenButton = new System.Windows.Forms.ToolBarButton();
            this.Separator2Button = new System.Windows.Forms.ToolBarButton();
            this.CopyButton = new System.Windows.Forms.ToolBarButton();
            this.RefreshButton = new System.Windows.Forms.ToolBarButton();
            this.PrintButton = new System.Windows.Forms.ToolBarButton();
            this.PrintMenu = new System.Windows.Forms.ContextMenu();
            this.ActionsButton = new System.Windows.Forms.ToolBarButton();
            this.ActionsMenu = new System.Windows.Forms.ContextMenu();
            this.ExportImportButton = new System.Windows.Forms.ToolBarButton();
            this.exportImportMenu = new System.Windows.Forms.ContextMenu();
            this.ExportObjectItem = new System.Windows.Forms.MenuItem();
            this.ExportListItem = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.ImportObjectItem = new System.Windows.Forms.MenuItem();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.ObjectContextMenu = new System.Windows.Forms.ContextMenu();
            this.NewObjectContextItem = new System.Windows.Forms.MenuItem();
            this.OpenObjectContextItem = new System.Windows.Forms.MenuItem();
            this.OpenObjectNewWindowItem = new System.Windows.Forms.MenuItem();
            this.PropertiesContextItem = new System.Windows.Forms.MenuItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.NewObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.newObjectPopupMenu = new DevExpress.XtraBars.PopupMenu();
            this.newObjectPopupItem = new DevExpress.XtraBars.BarButtonItem();
            this.cloneObjectPopupItem = new DevExpress.XtraBars.BarButtonItem();
            this.fullCloneObjectPopupItem = new DevExpress.XtraBars.BarButtonItem();
            this.EditObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.DeleteObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.SaveObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.UpLevelBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.OpenBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.CopyBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.RefreshBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.PrintBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.PrintPopupMenu = new DevExpress.XtraBars.PopupMenu();
            this.ActionsBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.ActionsPopupMenu = new DevExpress.XtraBars.PopupMenu();
            this.ExportImportBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.exportImportPopupMenu = new DevExpress.XtraBars.PopupMenu();
            this.ExportObjectBarItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExportListBarItem = new DevExpress.XtraBars.BarButtonItem();
            this.ImportObjectBarItem = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.OpenPopupItem = new DevExpress.XtraBars.BarButtonItem();
            this.OpenNewWindowPopupItem = new DevExpress.XtraBars.BarButtonItem();
            this.PropertiesPopupItem = new DevExpress.XtraBars.BarButtonItem();
            this.ImportListBarItem = new DevExpress.XtraBars.BarButtonItem();
            this.NewPopupItem = new DevExpress.XtraBars.BarButtonItem();
            this.ObjectPopupMenu = new DevExpress.XtraBars.PopupMenu();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.statusPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newObjectPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PrintPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActionsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportImportPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ObjectPopupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // ToolbarImageList
            // 
            this.ToolbarImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.ToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ToolbarImageList.ImageStream")));
            this.ToolbarImageList.TransparentColor = System.Drawing.Color.White;
            // 
            // TEToolBar
            // 
            this.TEToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.TEToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                this.NewObjectButton,
                this.EditObjectButton,
                this.DeleteObjectButton,
                this.SaveButton,
                this.Separator1Button,
                this.UpLevelButton,
                this.OpenButton,
                this.Separator2Button,
                this.CopyButton,
                this.RefreshButton,
                this.PrintButton,
                this.ActionsButton,
                this.ExportImportButton});
            this.TEToolBar.DropDownArrows = true;
            this.TEToolBar.ImageList = this.ToolbarImageList;
            this.TEToolBar.Location = new System.Drawing.Point(0, 42);
            this.TEToolBar.Name = "TEToolBar";
            this.TEToolBar.ShowToolTips = true;
            this.TEToolBar.Size = new System.Drawing.Size(952, 42);
            this.TEToolBar.TabIndex = 1;
            this.TEToolBar.Visible = false;
            this.TEToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.TEToolBar_ButtonClick);
            // 
            // NewObjectButton
            // 
            this.NewObjectButton.DropDownMenu = this.newObjectMenu;
            this.NewObjectButton.ImageIndex = 0;
            this.NewObjectButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.NewObjectButton.Text = "New Object";
            // 
            // newObjectMenu
            // 
            this.newObjectMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.newObjectItem,
                this.cloneObjectItem,
                this.cloneEntireObjectItem});
            // 
            // newObjectItem
            // 
            this.newObjectItem.DefaultItem = true;
            this.newObjectItem.Index = 0;
            this.newObjectItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.newObjectItem.Text = "New object";
            this.newObjectItem.Click += new System.EventHandler(this.newObjectItem_Click);
            // 
            // cloneObjectItem
            // 
            this.cloneObjectItem.Index = 1;
            this.cloneObjectItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftN;
            this.cloneObjectItem.Text = "Clone current record";
            this.cloneObjectItem.Click += new System.EventHandler(this.cloneObjectItem_Click);
            // 
            // cloneEntireObjectItem
            // 
            this.cloneEntireObjectItem.Index = 2;
            this.cloneEntireObjectItem.Text = "Clone entire object...";
            this.cloneEntireObjectItem.Click += new System.EventHandler(this.cloneEntireObjectItem_Click);
            // 
            // EditObjectButton
            // 
            this.EditObjectButton.ImageIndex = 5;
            this.EditObjectButton.Text = "Edit object";
            // 
            // DeleteObjectButton
            // 
            this.DeleteObjectButton.ImageIndex = 2;
            this.DeleteObjectButton.Text = "Delete object";
            // 
            // SaveButton
            // 
            this.SaveButton.ImageIndex = 1;
            this.SaveButton.Text = "Save changes";
            this.SaveButton.Visible = false;
            // 
            // Separator1Button
            // 
            this.Separator1Button.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // UpLevelButton
            // 
            this.UpLevelButton.ImageIndex = 10;
            this.UpLevelButton.Text = "Parent";
            this.UpLevelButton.Visible = false;
            // 
            // OpenButton
            // 
            this.OpenButton.ImageIndex = 9;
            this.OpenButton.Text = "Open";
            // 
            // Separator2Button
            // 
            this.Separator2Button.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // CopyButton
            // 
            this.CopyButton.ImageIndex = 4;
            this.CopyButton.Text = "Copy";
            // 
            // RefreshButton
            // 
            this.RefreshButton.ImageIndex = 3;
            this.RefreshButton.Text = "Refresh";
            // 
            // PrintButton
            // 
            this.PrintButton.DropDownMenu = this.PrintMenu;
            this.PrintButton.ImageIndex = 7;
            this.PrintButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.PrintButton.Text = "Print";
            // 
            // ActionsButton
            // 
            this.ActionsButton.DropDownMenu = this.ActionsMenu;
            this.ActionsButton.ImageIndex = 8;
            this.ActionsButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.ActionsButton.Text = "Actions";
            // 
            // ExportImportButton
            // 
            this.ExportImportButton.DropDownMenu = this.exportImportMenu;
            this.ExportImportButton.ImageIndex = 11;
            this.ExportImportButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.ExportImportButton.Text = "Export/Import";
            // 
            // exportImportMenu
            // 
            this.exportImportMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.ExportObjectItem,
                this.ExportListItem,
                this.menuItem1,
                this.ImportObjectItem});
            // 
            // ExportObjectItem
            // 
            this.ExportObjectItem.Index = 0;
            this.ExportObjectItem.Text = "Export object...";
            this.ExportObjectItem.Click += new System.EventHandler(this.ExportObjectItem_Click);
            // 
            // ExportListItem
            // 
            this.ExportListItem.Index = 1;
            this.ExportListItem.Text = "Export list...";
            this.ExportListItem.Click += new System.EventHandler(this.ExportListItem_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // ImportObjectItem
            // 
            this.ImportObjectItem.Index = 3;
            this.ImportObjectItem.Text = "Import...";
            this.ImportObjectItem.Click += new System.EventHandler(this.ImportObjectItem_Click);
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 607);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                this.statusPanel1});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(952, 22);
            this.statusBar1.TabIndex = 3;
            // 
            // statusPanel1
            // 
            this.statusPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusPanel1.Width = 936;
            // 
            // tabControl
            // 
            this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 84);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(952, 523);
            this.tabControl.TabIndex = 4;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // ObjectContextMenu
            // 
            this.ObjectContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.NewObjectContextItem,
                this.OpenObjectContextItem,
                this.OpenObjectNewWindowItem,
                this.PropertiesContextItem});
            // 
            // NewObjectContextItem
            // 
            this.NewObjectContextItem.Index = 0;
            this.NewObjectContextItem.Text = "New object...";
            this.NewObjectContextItem.Click += new System.EventHandler(this.newObjectItem_Click);
            // 
            // OpenObjectContextItem
            // 
            this.OpenObjectContextItem.DefaultItem = true;
            this.OpenObjectContextItem.Index = 1;
            this.OpenObjectContextItem.Text = "Open";
            this.OpenObjectContextItem.Click += new System.EventHandler(this.OpenObjectContextItem_Click);
            // 
            // OpenObjectNewWindowItem
            // 
            this.OpenObjectNewWindowItem.Index = 2;
            this.OpenObjectNewWindowItem.Text = "Open in new window";
            this.OpenObjectNewWindowItem.Click += new System.EventHandler(this.OpenObjectNewWindowItem_Click);
            // 
            // PropertiesContextItem
            // 
            this.PropertiesContextItem.Index = 3;
            this.PropertiesContextItem.Text = "Properties...";
            this.PropertiesContextItem.Click += new System.EventHandler(this.PropertiesContextItem_Click);
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.AllowShowToolbarsPopup = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
                this.bar1,
                this.bar2,
                this.bar3});
            this.barManager1.Categories.AddRange(new DevExpress.XtraBars.BarManagerCategory[] {
                new DevExpress.XtraBars.BarManagerCategory("ObjectPopupMenu", new System.Guid("8fd972da-0c2b-416c-b96c-2da721138adb")),
                new DevExpress.XtraBars.BarManagerCategory("newObjectPopupMenu", new System.Guid("37ab1291-24d2-48fc-91a1-482bbe28ba51")),
                new DevExpress.XtraBars.BarManagerCategory("exportImportPopupMenu", new System.Guid("fe595320-abc8-4c47-b9df-5a6a99de8ffa"))});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.ToolbarImageList;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                this.OpenPopupItem,
                this.OpenNewWindowPopupItem,
                this.PropertiesPopupItem,
                this.newObjectPopupItem,
                this.cloneObjectPopupItem,
                this.NewObjectBarButton,
                this.EditObjectBarButton,
                this.DeleteObjectBarButton,
                this.SaveObjectBarButton,
                this.UpLevelBarButton,
                this.OpenBarButton,
                this.CopyBarButton,
                this.RefreshBarButton,
                this.PrintBarButton,
                this.ActionsBarButton,
                this.ExportImportBarButton,
                this.ExportObjectBarItem,
                this.ExportListBarItem,
                this.ImportObjectBarItem,
                this.ImportListBarItem,
                this.fullCloneObjectPopupItem,
                this.NewPopupItem});
            this.barManager1.LargeImages = this.ToolbarImageList;
            this.barManager1.MaxItemId = 22;
            // 
            // bar1
            // 
            this.bar1.BarName = "Object management";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.NewObjectBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.EditObjectBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.DeleteObjectBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.SaveObjectBarButton)});
            this.bar1.Text = "Object management";
            // 
            // NewObjectBarButton
            // 
            this.NewObjectBarButton.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.NewObjectBarButton.Caption = "New Object";
            this.NewObjectBarButton.DropDownControl = this.newObjectPopupMenu;
            this.NewObjectBarButton.Id = 0;
            this.NewObjectBarButton.ImageIndex = 0;
            this.NewObjectBarButton.LargeImageIndex = 0;
            this.NewObjectBarButton.Name = "NewObjectBarButton";
            this.NewObjectBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.NewObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.NewObjectBarButton_ItemClick);
            // 
            // newObjectPopupMenu
            // 
            this.newObjectPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.newObjectPopupItem),
                new DevExpress.XtraBars.LinkPersistInfo(this.cloneObjectPopupItem),
                new DevExpress.XtraBars.LinkPersistInfo(this.fullCloneObjectPopupItem)});
            this.newObjectPopupMenu.Manager = this.barManager1;
            this.newObjectPopupMenu.Name = "newObjectPopupMenu";
            // 
            // newObjectPopupItem
            // 
            this.newObjectPopupItem.Caption = "New object";
            this.newObjectPopupItem.CategoryGuid = new System.Guid("37ab1291-24d2-48fc-91a1-482bbe28ba51");
            this.newObjectPopupItem.Id = 7;
            this.newObjectPopupItem.ImageIndex = 0;
            this.newObjectPopupItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N));
            this.newObjectPopupItem.Name = "newObjectPopupItem";
            this.newObjectPopupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnNewobject_ItemClick);
            // 
            // cloneObjectPopupItem
            // 
            this.cloneObjectPopupItem.Caption = "Clone current record";
            this.cloneObjectPopupItem.CategoryGuid = new System.Guid("37ab1291-24d2-48fc-91a1-482bbe28ba51");
            this.cloneObjectPopupItem.Id = 8;
            this.cloneObjectPopupItem.ImageIndex = 6;
            this.cloneObjectPopupItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) | System.Windows.Forms.Keys.N));
            this.cloneObjectPopupItem.Name = "cloneObjectPopupItem";
            this.cloneObjectPopupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnClonecurrentobject_ItemClick);
            // 
            // fullCloneObjectPopupItem
            // 
            this.fullCloneObjectPopupItem.Caption = "Clone entire object...";
            this.fullCloneObjectPopupItem.Id = 20;
            this.fullCloneObjectPopupItem.Name = "fullCloneObjectPopupItem";
            this.fullCloneObjectPopupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.fullCloneObjectPopupItem_ItemClick);
            // 
            // EditObjectBarButton
            // 
            this.EditObjectBarButton.Caption = "Edit object";
            this.EditObjectBarButton.Id = 1;
            this.EditObjectBarButton.ImageIndex = 5;
            this.EditObjectBarButton.LargeImageIndex = 5;
            this.EditObjectBarButton.Name = "EditObjectBarButton";
            this.EditObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.EditObjectBarButton_ItemClick);
            // 
            // DeleteObjectBarButton
            // 
            this.DeleteObjectBarButton.Caption = "Delete object";
            this.DeleteObjectBarButton.Id = 2;
            this.DeleteObjectBarButton.ImageIndex = 2;
            this.DeleteObjectBarButton.LargeImageIndex = 2;
            this.DeleteObjectBarButton.Name = "DeleteObjectBarButton";
            this.DeleteObjectBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.DeleteObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DeleteObjectBarButton_ItemClick);
            // 
            // SaveObjectBarButton
            // 
            this.SaveObjectBarButton.Caption = "Save object";
            this.SaveObjectBarButton.Id = 3;
            this.SaveObjectBarButton.ImageIndex = 1;
            this.SaveObjectBarButton.LargeImageIndex = 1;
            this.SaveObjectBarButton.Name = "SaveObjectBarButton";
            this.SaveObjectBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.SaveObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveObjectBarButton_ItemClick);
            // 
            // bar2
            // 
            this.bar2.BarName = "Navigation";
            this.bar2.DockCol = 1;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.UpLevelBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.OpenBarButton)});
            this.bar2.Offset = 266;
            this.bar2.Text = "Navigation";
            // 
            // UpLevelBarButton
            // 
            this.UpLevelBarButton.Caption = "Parent";
            this.UpLevelBarButton.Id = 9;
            this.UpLevelBarButton.ImageIndex = 10;
            this.UpLevelBarButton.LargeImageIndex = 10;
            this.UpLevelBarButton.Name = "UpLevelBarButton";
            this.UpLevelBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.UpLevelBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.UpLevelBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.UpLevelBarButton_ItemClick);
            // 
            // OpenBarButton
            // 
            this.OpenBarButton.Caption = "Open";
            this.OpenBarButton.Id = 10;
            this.OpenBarButton.ImageIndex = 9;
            this.OpenBarButton.LargeImageIndex = 9;
            this.OpenBarButton.Name = "OpenBarButton";
            this.OpenBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.OpenBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenBarButton_ItemClick);
            // 
            // bar3
            // 
            this.bar3.BarName = "Tools";
            this.bar3.DockCol = 2;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.CopyBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.RefreshBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.PrintBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.ActionsBarButton),
                new DevExpress.XtraBars.LinkPersistInfo(this.ExportImportBarButton)});
            this.bar3.Offset = 323;
            this.bar3.Text = "Tools";
            // 
            // CopyBarButton
            // 
            this.CopyBarButton.Caption = "Copy";
            this.CopyBarButton.Id = 11;
            this.CopyBarButton.ImageIndex = 4;
            this.CopyBarButton.LargeImageIndex = 4;
            this.CopyBarButton.Name = "CopyBarButton";
            this.CopyBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.CopyBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CopyBarButton_ItemClick);
            // 
            // RefreshBarButton
            // 
            this.RefreshBarButton.Caption = "Refresh";
            this.RefreshBarButton.Id = 12;
            this.RefreshBarButton.ImageIndex = 3;
            this.RefreshBarButton.LargeImageIndex = 3;
            this.RefreshBarButton.Name = "RefreshBarButton";
            this.RefreshBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.RefreshBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.RefreshBarButton_ItemClick);
            // 
            // PrintBarButton
            // 
            this.PrintBarButton.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.PrintBarButton.Caption = "Print";
            this.PrintBarButton.DropDownControl = this.PrintPopupMenu;
            this.PrintBarButton.Id = 13;
            this.PrintBarButton.ImageIndex = 7;
            this.PrintBarButton.LargeImageIndex = 7;
            this.PrintBarButton.Name = "PrintBarButton";
            this.PrintBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.PrintBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PrintBarButton_ItemClick);
            // 
            // PrintPopupMenu
            // 
            this.PrintPopupMenu.Manager = this.barManager1;
            this.PrintPopupMenu.Name = "PrintPopupMenu";
            // 
            // ActionsBarButton
            // 
            this.ActionsBarButton.ActAsDropDown = true;
            this.ActionsBarButton.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.ActionsBarButton.Caption = "Actions";
            this.ActionsBarButton.DropDownControl = this.ActionsPopupMenu;
            this.ActionsBarButton.Id = 14;
            this.ActionsBarButton.ImageIndex = 8;
            this.ActionsBarButton.LargeImageIndex = 8;
            this.ActionsBarButton.Name = "ActionsBarButton";
            this.ActionsBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // ActionsPopupMenu
            // 
            this.ActionsPopupMenu.Manager = this.barManager1;
            this.ActionsPopupMenu.Name = "ActionsPopupMenu";
            // 
            // ExportImportBarButton
            // 
            this.ExportImportBarButton.ActAsDropDown = true;
            this.ExportImportBarButton.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.ExportImportBarButton.Caption = "Export/Import";
            this.ExportImportBarButton.DropDownControl = this.exportImportPopupMenu;
            this.ExportImportBarButton.Id = 15;
            this.ExportImportBarButton.ImageIndex = 11;
            this.ExportImportBarButton.Name = "ExportImportBarButton";
            this.ExportImportBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // exportImportPopupMenu
            // 
            this.exportImportPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.ExportObjectBarItem),
                new DevExpress.XtraBars.LinkPersistInfo(this.ExportListBarItem),
                new DevExpress.XtraBars.LinkPersistInfo(this.ImportObjectBarItem, true)});
            this.exportImportPopupMenu.Manager = this.barManager1;
            this.exportImportPopupMenu.Name = "exportImportPopupMenu";
            // 
            // ExportObjectBarItem
            // 
            this.ExportObjectBarItem.Caption = "Export object...";
            this.ExportObjectBarItem.CategoryGuid = new System.Guid("fe595320-abc8-4c47-b9df-5a6a99de8ffa");
            this.ExportObjectBarItem.Id = 16;
            this.ExportObjectBarItem.Name = "ExportObjectBarItem";
            this.ExportObjectBarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportObjectBarItem_ItemClick);
            // 
            // ExportListBarItem
            // 
            this.ExportListBarItem.Caption = "Export list...";
            this.ExportListBarItem.CategoryGuid = new System.Guid("fe595320-abc8-4c47-b9df-5a6a99de8ffa");
            this.ExportListBarItem.Id = 17;
            this.ExportListBarItem.Name = "ExportListBarItem";
            this.ExportListBarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportListBarItem_ItemClick);
            // 
            // ImportObjectBarItem
            // 
            this.ImportObjectBarItem.Caption = "Import...";
            this.ImportObjectBarItem.CategoryGuid = new System.Guid("fe595320-abc8-4c47-b9df-5a6a99de8ffa");
            this.ImportObjectBarItem.Id = 18;
            this.ImportObjectBarItem.Name = "ImportObjectBarItem";
            this.ImportObjectBarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ImportObjectBarItem_ItemClick);
            // 
            // OpenPopupItem
            // 
            this.OpenPopupItem.Caption = "Open";
            this.OpenPopupItem.CategoryGuid = new System.Guid("8fd972da-0c2b-416c-b96c-2da721138adb");
            this.OpenPopupItem.Id = 4;
            this.OpenPopupItem.ImageIndex = 9;
            this.OpenPopupItem.Name = "OpenPopupItem";
            this.OpenPopupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenPopupItem_ItemClick);
            // 
            // OpenNewWindowPopupItem
            // 
            this.OpenNewWindowPopupItem.Caption = "Open in new window";
            this.OpenNewWindowPopupItem.CategoryGuid = new System.Guid("8fd972da-0c2b-416c-b96c-2da721138adb");
            this.OpenNewWindowPopupItem.Id = 5;
            this.OpenNewWindowPopupItem.Name = "OpenNewWindowPopupItem";
            this.OpenNewWindowPopupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenNewWindowPopupItem_ItemClick);
            // 
            // PropertiesPopupItem
            // 
            this.PropertiesPopupItem.Caption = "Properties...";
            this.PropertiesPopupItem.CategoryGuid = new System.Guid("8fd972da-0c2b-416c-b96c-2da721138adb");
            this.PropertiesPopupItem.Id = 6;
            this.PropertiesPopupItem.ImageIndex = 5;
            this.PropertiesPopupItem.Name = "PropertiesPopupItem";
            this.PropertiesPopupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PropertiesPopupItem_ItemClick);
            // 
            // ImportListBarItem
            // 
            this.ImportListBarItem.Caption = "Import list...";
            this.ImportListBarItem.CategoryGuid = new System.Guid("fe595320-abc8-4c47-b9df-5a6a99de8ffa");
            this.ImportListBarItem.Id = 19;
            this.ImportListBarItem.Name = "ImportListBarItem";
            // 
            // NewPopupItem
            // 
            this.NewPopupItem.Caption = "New object...";
            this.NewPopupItem.Id = 21;
            this.NewPopupItem.ImageIndex = 0;
            this.NewPopupItem.Name = "NewPopupItem";
            this.NewPopupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.NewObjectBarButton_ItemClick);
            // 
            // ObjectPopupMenu
            // 
            this.ObjectPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.NewPopupItem),
                new DevExpress.XtraBars.LinkPersistInfo(this.OpenPopupItem),
                new DevExpress.XtraBars.LinkPersistInfo(this.OpenNewWindowPopupItem),
                new DevExpress.XtraBars.LinkPersistInfo(this.PropertiesPopupItem)});
            this.ObjectPopupMenu.Manager = this.barManager1;
            this.ObjectPopupMenu.Name = "ObjectPopupMenu";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Business Objects files (*.obj)|*.obj|Object list files (*.bol)|*.bol";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Business Objects files (*.obj)|*.obj";
            // 
            // DMSTableEditorForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(952, 629);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.TEToolBar);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "DMSTableEditorForm";
            this.ShowInTaskbar = false;
            this.Text = "DMSTableEditorForm";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DMSTableEditorForm_KeyDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DMSTableEditorForm_Closing);
            this.Load += new System.EventHandler(this.DMSTableEditorForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.statusPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newObjectPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PrintPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActionsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.exportImportPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ObjectPopupMenu)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Event Handlers

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            OnOpenObject();
        }

        /// <summary>
        /// Selected object in the current view
        /// </summary>
        public BusinessObject SelectedObject
        {
            get
            {
                if (TableMasterDescriptor.listViewStyle == ListViewStyle.ListView)
                {
                    int itemIndex = listView.SelectedIndex;
                    if (itemIndex == -1)
                        return null;
                    return(listView.ObjectList[itemIndex]);

                }
                else if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
                {
                    if (xtragrid.BindingContext[xtragrid.DataSource].Position > -1)
                        return (BusinessObject)xtragrid.BindingContext[xtragrid.DataSource].Current;
                    return null;
                }
                else
                {
                    return treeView.SelectedObject;
                }
            }
        }

        /// <summary>
        /// Opens the configure dialog for the selected object. It does nothing in read-only mode,
        /// without update permission, or with nothing selected.
        /// </summary>
        public void EditObject()
        {
            try
            {
                if (ReadOnly) return;
                if (! TableMasterDescriptor.permission.CanUpdate) return;

                BusinessObject bo = SelectedObject;

                if (bo != null)
                {
                    BusinessObject parentBo = null;

                    if (treeView != null)
                    {
                         // In a tree, parentBo is the focused node's parent, or the object itself
                         // at the root. It is used below to tell whether the object moved.
                         parentBo = (treeView.FocusedNode.ParentNode == null)? bo: treeView.FocusedNode.ParentNode.Tag as BusinessObject;
                    }
                    
                    object res = bo.RunEventScript("BeforeDisplayConfigureDialog");
                    bool ret;
                    // Only an explicit false from the BeforeDisplayConfigureDialog script cancels;
                    // null or a non-bool result lets the dialog open.
                    if (res != null && res is bool)
                        ret = (bool) res;
                    else
                        ret = true;
                    if (!ret) return;

                    IConfigureDialog configDialog;
                    configDialog = CreateObjectConfigureDialog(bo);

                    // This is true for every view except an in-place editing grid. When true, the
                    // dialog saves through the business layer. Otherwise the change stays in the
                    // grid row until SaveList.
                    bool inplaceEdit = !(ListViewStyle == ListViewStyle.DataGrid && TableMasterDescriptor.inplaceEdit);

                    bool success;

                    if (inplaceEdit)
                    {
                        success = configDialog.ExecuteWithSave(bo, Service.NLSManager["nls_EditBO"] + " "
                            + bo[TableMaster.DisplayField].ToString());
                    }
                    else
                    {
                        success = configDialog.Execute(bo, Service.NLSManager["nls_EditBO"] + " "
                            + bo[TableMaster.DisplayField].ToString());
                    }


                    if (success)
                    {
                        IBusinessObjectBLL bizMgr = _Service.DMSService.BOFService.BLLayers[TableMaster.TableName];
                        if (inplaceEdit)
                        {
                            try
                            {
                                if (bo.State != BusinessObjectState.NotModified)
                                {
                                    bizMgr.Save(bo);
                                    bo.EndEdit();
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed save rolls back the pending edit before the error is
                                // passed on to the outer handler.
                                bo.CancelEdit();
                                throw ex;
                            }
                        }
                        else
                        {
                            xtragrid.MainView.UpdateCurrentRow();
                        }

                        // If the parent key still points at the same parent, only this node is
                        // refilled. Otherwise the object moved in the hierarchy and the whole tree
                        // is rebuilt.
                        if (ListViewStyle == ListViewStyle.TreeView)
                        {
                            if (bo[parentKey.FieldName].Value != null 
                                && bo[parentKey.FieldName].Value.Equals(parentBo[parentBo.TableMaster.ParseKeyFields()[0]].Value))
                            {
                                if (treeView.FocusedNode != null && treeView.FocusedNode.ParentNode != null)
                                {
                                    treeView.FillNode(treeView.FocusedNode, bo);  
                                }
                                else
                                {
                                    treeView.BuildTreeView();
                                }
                            }
                            else
                            {
                                treeView.BuildTreeView();
                            }
                        }
                    }
                    else
                    {
                        bo.CancelEdit();
                    }
                }
              
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
            }
        }


        /// <summary>
        /// Deletes the selected object after a Yes/No confirmation. In an in-place editing grid the
        /// row is only removed from the display list, and the delete is written by SaveList. In
        /// every other view the business layer deletes it immediately and the row is then removed
        /// from the view.
        /// </summary>
        public void DeleteObject()
        {
            try
            {
                if (ReadOnly) return;
                if (!TableMasterDescriptor.permission.CanDelete) return;

                BusinessObject bo = SelectedObject;

                if (bo != null
                    && MessageBox.Show(null, Service.NLSManager["nls_DeleteBOPrompt"],
                    Service.NLSManager["nls_DeleteDialogCaption"],
                                       MessageBoxButtons.YesNo,
                                       MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid && TableMasterDescriptor.inplaceEdit)
                    {
                         BusinessObjectDisplayList boDisplayList = (BusinessObjectDisplayList) xtragrid.DataSource;
                         boDisplayList.Remove(bo);

                         if (ParentObject != null)
                         {
                             ParentObject.State = BusinessObjectState.NotModified;
                         }
                    }
                    else
                    {
                        IBusinessObjectBLL bizMgr = _Service.DMSService.BOFService.BLLayers[TableMaster.TableName];
                        bizMgr.Delete(bo);

                        if (ListViewStyle == ListViewStyle.TreeView)
                        {
                            DevExpress.XtraTreeList.Nodes.TreeListNodes parentCollection;
                            parentCollection = (treeView.FocusedNode.ParentNode == null) ? treeView.Nodes : treeView.FocusedNode.ParentNode.Nodes;
                            parentCollection.Remove(treeView.FocusedNode);
                        }
                        else if (ListViewStyle == ListViewStyle.DataGrid)
                        {
                            BusinessObjectDisplayList boDisplayList = (BusinessObjectDisplayList) xtragrid.DataSource;
                            boDisplayList.Remove(bo);
                            objectList.Remove(bo);
                        }
                        else
                        {
                            listView.ObjectList.RemoveAt(listView.SelectedIndex);
                            objectList.Remove(bo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
            }
        }

        public void NewObject()
        {
            NewObject(false);
        }
        /// <summary>
        /// This empties the Relationships of the selected object itself, not only those of the
        /// copy.
        /// </summary>
        public void CloneObject()
        {
            if (SelectedObject != null) SelectedObject.Relationships.Clear();
            NewObject(true);
        }

        /// <summary>
        /// Loads all descendants of the selection before cloning, so the clone made by
        /// NewObject(true) has them to copy.
        /// </summary>
        public void CloneEntireObject()
        {
            try
            {
                if (SelectedObject == null) 
                    return;

                IBusinessObjectBLL bizMgr = Service.DMSService.BOFService.BLLayers[TableMaster.TableName];
                bizMgr.LoadChildrenRecursively(SelectedObject);
                NewObject(true);
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
            }
        }

        /// <summary>
        /// Creates a new object, or a copy of the selection when cloneCurrent is true, and links it
        /// to the open parent through the table's foreign key.
        /// </summary>
        public void NewObject(bool cloneCurrent)
        {
            try
            {
                if (ReadOnly) return;
                if (!TableMasterDescriptor.permission.CanInsert) return;

                BusinessObject bo;
                BusinessObject parentBo = ParentObject;

                // In an in-place editing grid the new row is added and selected at once, with no
                // dialog. It is stored only by SaveList.
                if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid && TableMasterDescriptor.inplaceEdit)
                {
                    BusinessObjectDisplayList boDisplayList = (BusinessObjectDisplayList) xtragrid.DataSource;
                     
                    if (cloneCurrent)
                    {
                        if (SelectedObject == null) return;
                        bo = (BusinessObject) SelectedObject.Clone(true);
                        bo.SetCreated();
                    }
                    else
                        bo = _Service.DMSService.BOFService.BusinessObjectFactories[TableMaster.TableName].CreateBusinessObject(TableMaster);

                    bo.Parent = ParentObject;
                     
                    int pos = boDisplayList.Add(bo);

                    xtragrid.BindingContext[xtragrid.DataSource].Position = pos;
					if (parentBo != null)
                    {
                        FieldMaster parentFk =TableMaster.GetForeignKey(parentBo.TableMaster);
                        bo[parentFk.FieldName].Value = parentBo[parentBo.TableMaster.ParseKeyFields()[0]].Value;
                        bo[parentFk.FieldName].LinkObject = parentBo;
                    }
                }
                else
                {
                    if (cloneCurrent)
                    {
                        if (SelectedObject == null) return;
                        bo = (BusinessObject) SelectedObject.Clone(true);
                        bo.SetCreated();
                    }
                    else
                        bo = _Service.DMSService.BOFService.BusinessObjectFactories[TableMaster.TableName].CreateBusinessObject(TableMaster);

                    bo.Parent = parentBo;

					if (parentBo != null)
                    {
                        FieldMaster parentFk =TableMaster.GetForeignKey(parentBo.TableMaster);
                        bo[parentFk.FieldName].Value = parentBo[parentBo.TableMaster.ParseKeyFields()[0]].Value;
                    }
                  
                    BusinessObject selected = null;
                    // In a tree, the new object's parent key is the focused node's parent. At the
                    // root, or with nothing focused, it is the new object itself.
                    if (TableMasterDescriptor.listViewStyle == ListViewStyle.TreeView)
                    {
                        if (treeView.FocusedNode != null)
                        {
                            selected = (treeView.FocusedNode.ParentNode == null) ? bo : treeView.FocusedNode.ParentNode.Tag as BusinessObject;
                        }
                        else
                        {
                            selected = bo;
                        }
                        bo[parentKey.FieldName].Value = selected[selected.TableMaster.ParseKeyFields()[0]].Value;
                        bo[parentKey.FieldName].LinkObject = selected;
                    }
                  
                    object res = bo.RunEventScript("BeforeDisplayConfigureDialog");
                    bool ret;
                    if (res != null && res is bool)
                        ret = (bool) res;
                    else
                        ret = true;
                    if (!ret) return;
                    IConfigureDialog configDialog = CreateObjectConfigureDialog(bo);

                    // A parent key still empty at this point is set to the object's own key, so
                    // root rows of the tree refer to themselves.
                    if (parentKey != null && bo[parentKey.FieldName].Value == null)
                    {
                        bo[parentKey.FieldName].Value = bo[bo.TableMaster.ParseKeyFields()[0]].Value;
                    }

                    bool inplaceEdit = !(ListViewStyle == ListViewStyle.DataGrid && TableMasterDescriptor.inplaceEdit);
                    bool success;
                    if (inplaceEdit)
                    {
                        success = configDialog.ExecuteWithSave(bo, Service.NLSManager["nls_NewBO"] + " "
                            + bo.TableMaster.DisplayName);
                    }
                    else
                    {
                        success = configDialog.Execute(bo, Service.NLSManager["nls_NewBO"] + " "
                            + bo.TableMaster.DisplayName);
                    }
                    if (success)
                    {
                        IBusinessObjectBLL bizMgr = _Service.DMSService.BOFService.BLLayers[TableMaster.TableName];
                        if (inplaceEdit)
                        {
                            if (bo.State != BusinessObjectState.NotModified)
                                bizMgr.Save(bo);
                        }

                        // A successful new object is added to the list or grid. A tree is either
                        // partly or fully rebuilt, following the same rule as EditObject.
                        if (TableMasterDescriptor.listViewStyle == ListViewStyle.ListView)
                        {
                            listView.ObjectList.Add(bo);
                        }
                        else if(TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
                        {
                            (TableMasterDescriptor.xtragrid.DataSource as BusinessObjectDisplayList).Add(bo);
                        }
                        else if (bo[parentKey.FieldName].Value == null)
                        {
                                treeView.BuildTreeView();
                         }
                        else if (bo[parentKey.FieldName].Value.Equals(selected[selected.TableMaster.ParseKeyFields()[0]].Value))
                        {
                            if (treeView.FocusedNode != null && treeView.FocusedNode.ParentNode != null)
                            {
                                treeView.RebuildNode(treeView.FocusedNode.ParentNode);
                            }
                            else
                            {
                                treeView.BuildTreeView();
                            }
                        }
                        else
                        {
                            treeView.BuildTreeView();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
            }
        }

        /// <summary>
        /// Creates the edit dialog named by the table's ConfigureDialog setting. The type name is
        /// searched in every loaded assembly, case-insensitively, and the first match wins. If the
        /// name is not found the result is null. If no name is set, the standard BOEditDialog is
        /// used.
        /// </summary>
        private IConfigureDialog CreateObjectConfigureDialog(BusinessObject bo)
        {
            if(bo.TableMaster.ConfigureDialog != null && bo.TableMaster.ConfigureDialog.Length > 0) 
            {

                Type configureDialogType = null;
                foreach(System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies()) 
                {
                    configureDialogType = assembly.GetType(bo.TableMaster.ConfigureDialog, false, true);
                    if(configureDialogType != null)
                        break;
                }        
                if(configureDialogType != null) 
                {
                    object ret = Activator.CreateInstance(configureDialogType);
                    (ret as IConfigureDialog).Service = _Service.DMSService.BOFService;
                    return (IConfigureDialog) ret;
                }
                else
                    return null;
            }
            else 
            {
                IConfigureDialog ret = new BOEditDialog();
                ret.Service = _Service.DMSService.BOFService;
                return ret;
            }
        }
       
        /// <summary>
        /// A new query object is created on every call, so earlier criteria are not kept. The
        /// method returns false when the script returns false or the user cancels the dialog.
        /// </summary>
        bool ExecuteQueryTag()
        {
            
            _QueryTagObject = new BusinessObject(_QueryTag);
            bool ret = true;

            object res = _QueryTagObject.RunEventScript("BeforeDisplayConfigureDialog");
            if (res != null && res is bool)
                ret = (bool) res;
            else
                ret = true;

            if (ret)
                ret =  BOEditDialog.Execute(_QueryTagObject);
            return ret;
        }

        /// <summary>
        /// Loads the rows for the current table, filtered by the query tag when one is configured.
        /// The criteria shown are listed in the status bar, for example "Query Tag:  Code: A1 ;
        /// ". It returns null only when the query dialog was declined.
        /// </summary>
        private BusinessObjectList PrepareObjectList(bool needExecuteQueryTag)
        {
            IBusinessObjectBLL bizMgr = _Service.DMSService.BOFService.BLLayers[TableMaster.TableName];
            if(_QueryTag != null) 
            {
                bool success = true;
                if(needExecuteQueryTag)
                {
                    success = ExecuteQueryTag();
                }

                if (success)
                {
                    string whereCondition;
                    object[] wParams;
                    TableMaster.GenerateQueryTagWhereCondition(_QueryTagObject, out whereCondition, out wParams);
                    object[] qParams = new object[wParams.Length];
                    for(int i=0;i<wParams.Length;i++)
                        qParams[i] = wParams[i];
                 
                    string queryTagSummary = string.Empty;
                    ArrayList queryTagFields = _QueryTagObject.TableMaster.GetFieldList();
                    foreach(FieldMaster fm in queryTagFields) 
                    {
                        if (fm.EditStyle != FieldEditStyle.NotVisible)
                            queryTagSummary += fm.DisplayName + ": " + _QueryTagObject[fm.FieldName].ToString() + " ;   ";
                    }
                    statusPanel1.Text = "Query Tag:  " + queryTagSummary;
                    return bizMgr.GetObjectList(TableMaster, true, whereCondition, qParams);
                }
                else
                {
                    statusPanel1.Text = string.Empty;
                    return null;
                }
            }
            else
            {
                statusPanel1.Text = string.Empty;
                return bizMgr.GetObjectList(TableMaster);
            }
        }

        public bool RefreshList()
        {
            return RefreshList(true);
        }

        /// <summary>
        /// Refresh current list
        /// </summary>
        public bool RefreshList(bool needExecuteQueryTag)
        {
            bool success = true;
            try
            {
                // A top-level window that was initialized with a ready-made list does not query
                // the database. Instead it asks the OnRefreshList subscribers for the list. With
                // no subscriber, or a null result, the current list stays.
                if(_ParentObjectStack.Count == 0 && _OriginalList != null) 
                {
                    if(_TERefreshList != null) 
                    {
                        BusinessObjectList list = _TERefreshList(this);
                        if(list != null) 
                        {
                            objectList = list;
                            
                            switch(ListViewStyle)
                            {
                                case ListViewStyle.TreeView:
                                    break;
                                case ListViewStyle.ListView:
                                    SetObjectList(list);
                                    listView.Focus();
                                    break;
                                case ListViewStyle.DataGrid:
                                    SetObjectList(list);
                                    xtragrid.Focus();
                                    break;
                            }
                        }
                    }
                    success = true;
                }
                else 
                {
                    IBusinessObjectBLL bizMgr = _Service.DMSService.BOFService.BLLayers[TableMaster.TableName];

                    // Below the top level, list and grid views show the parent's children for this
                    // table. At the top level they run the table query.
                    if (ListViewStyle == ListViewStyle.DataGrid)
                    {
                        BusinessObjectList list;
                        if(ParentObject != null) 
                        {
                            bizMgr.LoadChildren(ParentObject, TableMaster);
                            list = ParentObject.Children;
                        }
                        else
                            list = PrepareObjectList(needExecuteQueryTag);
                        if(list != null) 
                        {
                            success = true;
                            objectList = list;
                            xtragrid.DataSource = objectList.GetList();

                        }
                        else
                        {
                            success = false;
                        }
                        xtragrid.Focus();
                    }
                    else if (ListViewStyle == ListViewStyle.ListView)
                    {
                        BusinessObjectList list;
                        if(ParentObject != null) 
                        {
                            bizMgr.LoadChildren(ParentObject, TableMaster);
                            list = ParentObject.Children;
                        }
                        else
                            list = PrepareObjectList(needExecuteQueryTag);
                        if(list != null) 
                        {
                            success = true;
                            objectList = list;
                            listView.SetObjectList(list);
                        }
                        else
                        {
                            success = false;
                        }
                        listView.Focus();
                    }
                    else
                    {
                        if (_QueryTag != null) {
                            success = ExecuteQueryTag();
                        }
                        else {
                            success = true;
                        }

                        if (success) {
                            treeView.BuildTreeView(_QueryTagObject);

                            if (_QueryTag != null) {
                                string queryTagSummary = string.Empty;
                                ArrayList queryTagFields = _QueryTagObject.TableMaster.GetFieldList();
                                foreach(FieldMaster fm in queryTagFields) 
                                {
                                    if (fm.EditStyle != FieldEditStyle.NotVisible && _QueryTagObject[fm.FieldName].Value != null)
                                        queryTagSummary += fm.DisplayName + ": " + _QueryTagObject[fm.FieldName].ToString() + " ;   ";
                                }
                                statusPanel1.Text = "Query Tag:  " + queryTagSummary;
                            }
 
                            // A tree with a single root is expanded so its children are visible at
                            // once.
                            if (treeView.Nodes.Count == 1)      // one node: expand it
                                treeView.Nodes[0].Expanded = true;

                        }

                        treeView.Focus();
                    }

                    BestFitColumns();
                   
                }
                // The offsets 0, 1 and 2 place the three bars side by side in their fixed order
                // within the dock row.
                bar1.Offset = 0;
                bar2.Offset = bar1.Offset + 1;
                bar3.Offset = bar2.Offset + 1;
                bar2.Visible = IsBarVisible(bar2);
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
            }
            return success;
        }

        /// <summary>
        /// A bar is shown only when the DevExpress bars are in use and at least one of its linked
        /// items is not set to Never. For example, bar1 in read-only mode has all four of its items
        /// hidden, so the whole bar is hidden.
        /// </summary>
        private bool IsBarVisible(DevExpress.XtraBars.Bar bar)
        {
            if (Service.UseStandardControls)
                return false;
            int invisibleItemsCount = 0;
            for (int i = 0; i < bar.LinksPersistInfo.Count; i++)
            {
                if (bar.LinksPersistInfo[i].Item.Visibility == DevExpress.XtraBars.BarItemVisibility.Never)
                {
                    invisibleItemsCount++;
                }
            }

            return !(bar.LinksPersistInfo.Count == invisibleItemsCount);
        }

        /// <summary>
        /// Copies the current list or grid to the clipboard as an HTML table: a header row of
        /// display names, then one row per record. The window caption is used as the title. A tree
        /// has no list to copy.
        /// </summary>
        public void CopyList()
        {
            BusinessObjectDisplayList _List;
            if (this.ListViewStyle == ListViewStyle.DataGrid)
            {
                _List = ((BusinessObjectDisplayList)xtragrid.DataSource);
            }
            else
            {
                _List = listView == null ? null : listView.ObjectList;
            }

            
            if(_List != null) 
            {
                string html = "<HTML><BODY><TABLE border=1 cellspacing = 0>";

                ArrayList flist = TableMaster.GetFieldList();
                html += "<TR>";
                for(int i=0;i<flist.Count;i++) 
                {
                    FieldMaster fm = (FieldMaster)flist[i];
                    html += "<TH>" + fm.DisplayName + "</TH>";
                }
                html += "</TR>";

                for(int j=0;j<_List.Count;j++) 
                {
                    BusinessObject item = _List[j];
                    html += "<TR>";
                    for(int i=0;i<flist.Count;i++) 
                    {
                        FieldMaster fm = (FieldMaster)flist[i];
                        html += "<TD>" + item[fm.FieldName].ToString() + "</TD>";
                    }
                    html += "</TR>";
                }

                CopyHtmlToClipBoard(html, Text);
            }
        }

        /// <summary>
        /// Wraps an HTML fragment in the Windows "HTML Format" clipboard layout. That layout is a
        /// text header of byte offsets (StartHTML, EndHTML, StartFragment, EndFragment), then a
        /// full HTML document whose fragment sits between the StartFragment/EndFragment comment
        /// markers. Pasting applications take only the marked fragment.
        /// </summary>
        public static void CopyHtmlToClipBoard(string html, string title)
        {
            // standard Encoding to use
            Encoding enc = Encoding.UTF8;
            // Each offset is zero-padded to six digits, so every number is the same width whatever
            // its value.
            string clipBoardDataFormat = 
                "Version:0.9\r\n" +
                "StartHTML:{0:000000}\r\n" +
                "EndHTML:{1:000000}\r\n" +
                "StartFragment:{2:000000}\r\n" +
                "EndFragment:{3:000000}\r\n";
            
            // Beginning of HTML clip:
            // + string clipBoardDataFormat
            // + string CFHTMLHeader
            string CFHTMLHeader = "<html>\r\n" + 
                "<head>\r\n" +
                "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + enc.WebName + "\">\r\n" +
                "<title>" + title + "</title>\r\n" +
                "</head>\r\n" + 
                "<body>\r\n" + 
                "<!--StartFragment-->";

			string CFHTMLFooter = "<!--EndFragment-->\r\n" +
				"</body>\r\n" +
				"</html>\r\n";

			// Offsets are counted in UTF-8 bytes, not characters, because readers of this format
			// seek by byte. Any non-ASCII text in the title or cells makes the two counts differ.
			// For example, "Über" is 4 characters but 5 bytes.
			int ClipBoardDataFormatByteCount = enc.GetByteCount (string.Format (clipBoardDataFormat, 0, 0, 0, 0));
			int CFHTMLHeaderByteCount = enc.GetByteCount (CFHTMLHeader);
			int htmlByteCount = enc.GetByteCount (html);
			int footerByteCount = enc.GetByteCount (CFHTMLFooter);
			// The four arguments fill StartHTML, EndHTML, StartFragment and EndFragment in that
			// order. The fragment starts after the header block and the document head, and ends
			// before the footer.
			string clipBoardData = string.Format (	clipBoardDataFormat,
													ClipBoardDataFormatByteCount,
													ClipBoardDataFormatByteCount + CFHTMLHeaderByteCount + htmlByteCount +footerByteCount,
													ClipBoardDataFormatByteCount + CFHTMLHeaderByteCount,
													ClipBoardDataFormatByteCount + CFHTMLHeaderByteCount + htmlByteCount);
			clipBoardData +=
				CFHTMLHeader +
                html +
				CFHTMLFooter;

            DataObject dataObj = new DataObject();
            // The payload goes onto the clipboard as a UTF-8 byte stream under the HTML data
            // format, matching the charset declared in the meta tag above.
            dataObj.SetData(DataFormats.Html, new MemoryStream(enc.GetBytes(clipBoardData)));
            // The document also goes on as text: Mono's X11 clipboard hands other programs only
            // text, and any other format wrapped in its own serialisation.
            dataObj.SetData(DataFormats.Text, CFHTMLHeader + html + CFHTMLFooter);
            // Passing true asks the clipboard to keep the data after this application exits.
            Clipboard.SetDataObject(dataObj, true);
        }

        /// <summary>
        /// Save current list
        /// </summary>
        public void SaveList()
        {
			 // Writes every change of the current list in one call, but only after every modified
			 // object has passed field validation.
			 try
            {
                if (ReadOnly) return;
                if (this.objectList == null) return;
 
                // The cell being edited is posted and closed first, so its value is part of the
                // list being saved.
                xtragrid.Views[0].PostEditor();
                xtragrid.Views[0].CloseEditor();
                for(int i=0;i<this.objectList.Count;i++) 
                {
                    BusinessObject bo = this.objectList[i];
                    if(bo.State == BusinessObjectState.NotModified) {
                        continue;
                    }

                    foreach(BusinessObjectField boField in bo.Fields.Values) 
                    {
                        Exception ex = boField.Validate();
                        if(ex != null) 
                        {
                            // On the first invalid field the grid cursor moves to that row and the
                            // error is thrown. Nothing is saved in that case.
                            if (xtragrid != null)
                            {
                                xtragrid.BindingContext[xtragrid.DataSource].Position = i;
                            }
                            throw ex;
                        }
                    }
                }

				IBusinessObjectBLL bizMgr = _Service.DMSService.BOFService.BLLayers[TableMaster.TableName];
				bizMgr.UpdateObjectList(this.objectList);   
                if (ParentObject != null)
                {
                    ParentObject.State = BusinessObjectState.NotModified;
                }
            }
			 catch (Exception e)
			 {
				 ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
			 }
		 }

        private void TEToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            try
            {
                if (e.Button == NewObjectButton)
                {
                    NewObject();
                }
                else if (e.Button == EditObjectButton)
                {
                    EditObject();
                }
                else if (e.Button == DeleteObjectButton)
                {
                    DeleteObject();
                }
                else if (e.Button == RefreshButton)
                {
                    RefreshList();
                }
                else if (e.Button == CopyButton)
                {
                    CopyList();
                }
                else if (e.Button == SaveButton)
                {
					SaveList();
                }
                else if (e.Button == PrintButton)
                {
                    PrintDefault();
                }
                else if (e.Button == ActionsButton)
                {
                    ActionDefault();
                }
                else if (e.Button == OpenButton)
                {
                    OpenObject();
                }
                else if (e.Button == UpLevelButton)
                {
                    OpenParentObject();
                }
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
        }




        private void treeView_DoubleClick(object sender, System.EventArgs e)
        {
            OnOpenObject();
        }

        /// <summary>
        /// Save list if modified before loading new list
        /// </summary>
        /// <param name="reloadList">If true reload current list after save</param>
        private DialogResult SavePrompt(bool reloadList)
        {
			try
			{
				DialogResult ret;
				if (objectList != null && objectList.IsModified() && ListViewStyle == ListViewStyle.DataGrid && TableMasterDescriptor.inplaceEdit)
				{
					ret = MessageBox.Show(this, _Service.NLSManager["nls_SavePrompt"],
						_Service.NLSManager["nls_SaveDialogCaption"],
						MessageBoxButtons.YesNoCancel,
						MessageBoxIcon.Question);
					// On Yes, a failed save is shown but Yes is still returned, so the caller goes
					// ahead.
					if (ret == DialogResult.Yes)
					{
						try
						{
							SaveList();
						}
						catch (Exception ex)
						{
							ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
						}
					}
                    else if (ret == DialogResult.No)
                    {
                        if (ParentObject != null)
                        {
                            ParentObject.State = BusinessObjectState.NotModified;
                        }

                        // On No, the edits are discarded by reloading the list. Passing false to
                        // RefreshList stops the query tag dialog from being shown again, and the
                        // grid position is put back afterwards.
                        if (reloadList)
                        {
                            int pos = xtragrid.BindingContext[xtragrid.DataSource].Position;
                            RefreshList(false);
                            xtragrid.BindingContext[xtragrid.DataSource].Position = pos;
                        }
                    }

				}
				else
				{
					ret = DialogResult.Yes;
				}
				return ret;
			}
			catch (Exception e)
			{
				ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
				return DialogResult.Cancel;
			}
		}

        /// <summary>
        /// Closing is cancelled only when the save prompt returns Cancel. The grid layout is stored
        /// only when the window really closes.
        /// </summary>
        private void DMSTableEditorForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = (SavePrompt(false) == DialogResult.Cancel);
            if (!e.Cancel)
            {
                SaveGridLayout();
            }
        }
        #region PrintMenu

        private void GridPrintItem_Click(object sender, System.EventArgs e)
        {
			 try
			 {
				 xtragrid.ShowPreview();
			 }
			 catch (Exception ex)
			 {
				 ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			 }


        }

        private void GridPrintItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                xtragrid.ShowPreview();
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }


        }

        /// <summary>
        /// Runs the subroutine's "Run" entry with the selected object, the current list and the
        /// query tag object, which is null when there is no query tag.
        /// </summary>
        private void PrintItem_Click(object sender, System.EventArgs e)
        {
			 try
			 {
                string moduleName = ((SubroutineItemDesc)_SubroutineMenuHash[sender]).subroutineName;
                 
				 _Service.DMSService.BOFService.RunSubroutine(moduleName, "Run",
					 SelectedObject, objectList, _QueryTagObject);
				 
			 }
			 catch (Exception ex)
			 {
				 ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			 }
        }

        private void PrintItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                string moduleName = ((SubroutineItemDesc)e.Item.Tag).subroutineName;
                  
                _Service.DMSService.BOFService.RunSubroutine(moduleName, "Run",
                    SelectedObject, objectList, _QueryTagObject);

            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
        }

        private void PrintReportItem_Click(object sender, System.EventArgs e)
        {
            string moduleName = ((SubroutineItemDesc)_SubroutineMenuHash[sender]).subroutineName;
            PrintReport(moduleName);
        }

        private void PrintReportItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            string moduleName = ((SubroutineItemDesc)e.Item.Tag).subroutineName;
            PrintReport(moduleName);
        }

        /// <summary>
        /// Previews a report. The parameters are passed in this order. With a parent open: the
        /// parent object, then one list per child table of the parent (the open tab's list if
        /// already loaded, otherwise fetched). Without a parent: every loaded tab list, then the
        /// first child table's rows for each record of the current list. The query tag object, if
        /// any, always comes last. For example, a parent with two child tables and a query tag
        /// gives [parent, list1, list2, queryTag].
        /// </summary>
        private void PrintReport(string moduleName)
        {
            try
            {
                ArrayList paramRecords = new ArrayList();
              
                if (ParentObject != null)
                {
                    BusinessObjectList originalChildren = ParentObject.Children;
                    paramRecords.Add(ParentObject);

                    TableMaster[] childrenTables = ParentObject.TableMaster.GetChildren(false);
                    IBusinessObjectBLL bizMgr = Service.DMSService.BOFService.BLLayers[ParentObject.TableName];
                    for(int i=0; i< childrenTables.Length; i++)
                    {
                        TableViewDesc tableView = null;
                        int j = 0;
                        while(j < _TableViews.Count)
                        {
                            if (((TableViewDesc) _TableViews[j]).tableMaster == childrenTables[i])
                            {
                                tableView = (TableViewDesc) _TableViews[j];
                                break;
                            }
                            j++;
                        }
                        
                        if (tableView == null || tableView.objectList == null)
                        {
                            bizMgr.LoadChildren(ParentObject, childrenTables[i]);
                            paramRecords.Add(ParentObject.Children);
                        }
                        else
                        {
                            paramRecords.Add(tableView.objectList);
                        }
                    }
                    // LoadChildren replaces ParentObject.Children, so the list that was in place
                    // before the loop is put back.
                    ParentObject.Children = originalChildren;
                }
                else
                {
                    for(int i=0; i<_TableViews.Count; i++)
                    {
                        if (((TableViewDesc) _TableViews[i]).objectList != null)
                        {
                            paramRecords.Add(((TableViewDesc) _TableViews[i]).objectList);
                        }
                    }

                    if(objectList != null)
                    {
                        TableMaster[] childrenTables = objectList.TableMaster.GetChildren();
                        IBusinessObjectBLL bizMgr = Service.DMSService.BOFService.BLLayers[objectList.TableMaster.TableName];
                        if (childrenTables != null && childrenTables.Length > 0 && childrenTables[0] != null)
                        {
                            for (int i = 0; i < objectList.Count; i++)
                            {
                                bizMgr.LoadChildren(objectList[i],
                                                    childrenTables[0]);
                                paramRecords.Add(objectList[i].Children);
                            }
                        }
                    }

                }

                if (_QueryTagObject != null)
                    paramRecords.Add(_QueryTagObject);

                object[] paramRecs = paramRecords.ToArray();

                Service.PreviewReport(moduleName, paramRecs);
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
           
        }
      
        #endregion

        #region ActionsMenu
        private void ActionsItem_Click(object sender, System.EventArgs e)
        {
			 try
			 {
                string moduleName = ((SubroutineItemDesc)_SubroutineMenuHash[sender]).subroutineName;

				 _Service.DMSService.BOFService.RunSubroutine(moduleName, "Run",
                     SelectedObject, objectList, _QueryTagObject);
				 
			 }
			 catch (Exception ex)
			 {
				 ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			 }
        }

        private void ActionsItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                string moduleName = ((SubroutineItemDesc)e.Item.Tag).subroutineName;

                _Service.DMSService.BOFService.RunSubroutine(moduleName, "Run",
                    SelectedObject, objectList, _QueryTagObject);

            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
        }
        #endregion

        public void PrintDefault()
        {
            ExecuteDefaultItem(PrintMenu);
        }

        public void ActionDefault()
        {
            ExecuteDefaultItem(ActionsMenu);
        }
        
        /// <summary>
        /// Runs the first entry marked as default in either menu kind. If no entry is marked, or
        /// the menu is empty, nothing happens. A ContextMenu is judged by MenuItem.DefaultItem; a
        /// bar PopupMenu is judged by the defaultItem flag in each item's SubroutineItemDesc Tag.
        /// </summary>
        private void ExecuteDefaultItem(object popupMenu)
        {
            if (popupMenu is ContextMenu)
            {
                ContextMenu menu = (ContextMenu)popupMenu;
                if (menu.MenuItems.Count > 0)
                {
                    for(int i = 0; i < menu.MenuItems.Count; i++)
                    {
                        if (menu.MenuItems[i].DefaultItem)
                        {
                            menu.MenuItems[i].PerformClick();
                            return;
                        }
                    }
                }
            }
            else
            {
                DevExpress.XtraBars.PopupMenu popup = (DevExpress.XtraBars.PopupMenu)popupMenu;
                if (popup.ItemLinks.Count > 0)
                {
                    for(int i = 0; i < popup.ItemLinks.Count; i++)
                    {
                        SubroutineItemDesc sItem = (SubroutineItemDesc)popup.ItemLinks[i].Item.Tag;
                        if (sItem.defaultItem)
                        {
                            DevExpress.XtraBars.ItemClickEventArgs ca = new DevExpress.XtraBars.ItemClickEventArgs(popup.ItemLinks[i].Item, popup.ItemLinks[i]);
                            sItem.PerformClick(popup.ItemLinks[i].Item, ca);
                            return;
                        }
                    }
                }
            }
        }

        private void PrintBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ExecuteDefaultItem(PrintPopupMenu);
        }

        private void ActionsBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ExecuteDefaultItem(ActionsPopupMenu);
        }

        /// <summary>
        /// Opens child tables when the tab has any; otherwise it edits the object.
        /// </summary>
        public void OnOpenObject()
        {
            if (TableMasterDescriptor.linkedTMs == null || TableMasterDescriptor.linkedTMs.Length == 0)
            {
                EditObject();
            }
            else
            {
                OpenObject();
            }
        }

        /// <summary>
        /// Open childrens of selected object
        /// </summary>
        public  void OpenObject()
        {
            try
            {
				// The layout is stored before the stack changes, because the registry key is built
				// from the stack and must still name the level being left.
				SaveGridLayout();
                if (SelectedObject == null) return;

                
                if (SavePrompt(true) == DialogResult.Cancel) return;
                
                // Stops tabControl_SelectedIndexChanged from reloading lists while the tabs are
                // being rebuilt. It is set back to true after the try block, so an error still
                // re-enables it.
                _TabChangeEnabled = false;
                ParentStackDesc stackDesc = new ParentStackDesc();
                stackDesc.parentObject = SelectedObject;
				stackDesc.lastWindowTitle = OriginalWindowText;
                stackDesc.objectList = objectList;
                stackDesc.tableName = TableMaster.TableName;
                stackDesc.parentListViewStyle = ListViewStyle;
                stackDesc.permission = TableMasterDescriptor.permission;

                // The position is saved only for list and grid views; tree views keep no position.
                if (ListViewStyle != ListViewStyle.TreeView)
                {
                    if (ListViewStyle == ListViewStyle.ListView)
                        stackDesc.lastPosition = listView.SelectedIndex;
                    else
                        stackDesc.lastPosition = xtragrid.BindingContext[xtragrid.DataSource].Position;
                }

                // The level is pushed before the tabs are rebuilt, so that ParentObject and the
                // layout key already refer to the opened object.
                _ParentObjectStack.Add(stackDesc);

                SetObjectTableViews(stackDesc.parentObject, false, ListViewStyle, null);
                RefreshList();
                RebuildMenus();
                UpLevelButton.Visible = true;
                UpLevelBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

				// The first level joins the caption with " - " and deeper levels with " \ ". For
				// example, "Customers" becomes "Customers - 1001", and then "Customers - 1001 \
				// Order 17".
				if (_ParentObjectStack.Count == 1)
				{
                    OriginalWindowText = stackDesc.lastWindowTitle+ " - " + stackDesc.parentObject.ToString().Trim();
                }
                else
                {
                    OriginalWindowText = stackDesc.lastWindowTitle + " \\ " + stackDesc.parentObject.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
            }
            _TabChangeEnabled = true;
            LoadGridLayout();
        }

        /// <summary>
        /// Open parent object
        /// </summary>
        public void OpenParentObject()
        {
            try
            {
                if (_ParentObjectStack.Count == 0) 
                    return;

                if (SavePrompt(false) == DialogResult.Cancel) return;
				SaveGridLayout();

                _TabChangeEnabled = false;

                ParentStackDesc stackDesc = (ParentStackDesc) _ParentObjectStack[_ParentObjectStack.Count-1];
                // The entry is popped before the views are rebuilt, so ParentObject now returns
                // the grandparent. At the top level it returns null, which restores the original
                // table.
                _ParentObjectStack.RemoveAt(_ParentObjectStack.Count-1);

                // Retrieve current parent object
                BusinessObject ParentObj = ParentObject;

                // Update tables views
                SetObjectTableViews(ParentObj, false, stackDesc.parentListViewStyle, stackDesc.permission);

                // Select last view
                int tabIndx = -1;
                // The tab for the table that was left is found again by table name. Its saved list
                // is put back instead of being reloaded from the database; a tree is rebuilt
                // instead.
                for (int i = 0; i < _TableViews.Count; i++)
                {
                    if (((TableViewDesc) _TableViews[i]).tableMaster.TableName == stackDesc.tableName)
                    {
                        tabIndx = i;
                        break;
                    }
                }

                if (tabIndx != -1)
                {
                    tabControl.SelectedIndex = tabIndx;
                    SetObjectList(stackDesc.objectList);
                    if (ListViewStyle == ListViewStyle.TreeView)
                    {
                        RefreshList();
                    }
                }
                RebuildMenus();
				
                OriginalWindowText = stackDesc.lastWindowTitle;
                LoadGridLayout();

                // The saved position is restored only after LoadGridLayout, because restoring the
                // layout may re-sort the rows first.
                if (tabIndx != -1)
                {
                    // Select last position
                    if (ListViewStyle == ListViewStyle.ListView)
                    {
                        listView.SelectedIndex = stackDesc.lastPosition;
                        listView.Focus();
                        listView.EnsureVisible(stackDesc.lastPosition);
                    }
                    else if (ListViewStyle == ListViewStyle.DataGrid)
                    {
                        xtragrid.Focus();
                        xtragrid.BindingContext[xtragrid.DataSource].Position = stackDesc.lastPosition;
                    }
                }

                UpdateViewControls();
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
            }
            _TabChangeEnabled = true;
        }


        /// <summary>
        /// Rebuilds every tab for a master object: one tab per child table of the master. With a
        /// null master it builds a single tab for the table the window was first opened on. The tab
        /// pages and _TableViews are cleared and refilled together, so their indexes stay aligned.
        /// </summary>
        public void SetObjectTableViews(BusinessObject masterObject, bool setCaption, ListViewStyle listViewStyle, BusinessObjectPermission permission)
        {
            // WM_SETREDRAW with wParam 0 stops the window repainting while the tab pages are torn
            // down and rebuilt, which avoids flicker. The message goes straight to the base window
            // procedure.
            Message msg = new Message();
            msg.Msg = WM_SETREDRAW;
            msg.LParam = IntPtr.Zero;
            msg.WParam = IntPtr.Zero;
            msg.HWnd = Handle;
            base.WndProc(ref msg);

            try
            {
                TableMaster[] masterChildren;
                masterChildren = masterObject != null? masterObject.TableMaster.GetChildren(): new TableMaster[1] { _OriginalTableMaster};
                // Returning to the top level restores the original caption and hides the Parent
                // buttons. The original view style is reused unless it was a tree, in which case
                // the caller's style is kept.
                if (masterObject == null)
                {
                    OriginalWindowText = _OriginalTableMaster.DisplayName;
                    if (_OriginalListViewStyle != ListViewStyle.TreeView)
                        listViewStyle = _OriginalListViewStyle;

                    UpLevelButton.Visible = false;
                    UpLevelBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                }
                else
                {
                    if (setCaption)
                    {
                        OriginalWindowText = masterObject.TableMaster.DisplayName + " - " + masterObject.ToString().Trim();
                    }

                    UpLevelButton.Visible = true;
                    UpLevelBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                }
                // Focus leaves the pages first: Mono moves it to the emptied tab control otherwise.
                // A new window has no pages yet, and entering a tab control without pages throws.
                if (tabControl.TabPages.Count > 0)
                    ActiveControl = tabControl;
                tabControl.TabPages.Clear();
                _TableViews.Clear();
                for (int i = 0; i < masterChildren.Length; i++)
                {
                    // Every rebuilt tab is created as master-detail, so each one gets its own
                    // child tables as linkedTMs and can be opened further.
                    AddTableView(masterChildren[i], listViewStyle, true, permission);
                }
                UpdateViewControls();
            }
            finally
            {
                // Sending WM_SETREDRAW again with a nonzero wParam turns painting back on. Doing
                // it in finally means redraw is re-enabled even if building a view throws.
                msg.WParam = (IntPtr) 0xFF;
                base.WndProc(ref msg);
            }
            // Nothing was painted while redraw was off, so the whole form is invalidated and
            // painted now.
            Refresh();
            Update();
            Text += " ";
        }

        /// <summary>
        /// Opens the selected object's child tables in a new MDI window. The new window starts with
        /// one stack entry for that object.
        /// </summary>
        public void OpenNewWindow()
        {
            if (SavePrompt(true) == DialogResult.Cancel) return;

            
            if (SelectedObject != null && TableMasterDescriptor.linkedTMs != null && TableMasterDescriptor.linkedTMs.Length > 0)
            {
                DMSTableEditorForm newForm = new DMSTableEditorForm();
                newForm.Icon = Icon;
                newForm.Service = _Service;
                newForm.MdiParent = (Form) _Service.ApplicationMainForm;
                ParentStackDesc stackDesc = new ParentStackDesc();
                stackDesc.parentObject = SelectedObject;
                stackDesc.objectList = objectList;
                stackDesc.tableName = TableMaster.TableName;
                stackDesc.lastWindowTitle = _OriginalWindowText;
                if (TableMasterDescriptor.parentKey == null)
                {
                    if (listView != null)
                        stackDesc.lastPosition = listView.SelectedIndex;
                    else
                        stackDesc.lastPosition = xtragrid.BindingContext[xtragrid.DataSource].Position;
                }
                newForm._ParentObjectStack.Add(stackDesc);

                newForm._OriginalTableMaster = _OriginalTableMaster;

				// The descriptor is copied field by field. command is not copied, so the new
				// window's layout key uses "_Default".
				newForm._TableItemDesc = new TableItemDesc();
				newForm._TableItemDesc.icon = _TableItemDesc.icon;
				newForm._TableItemDesc.inplaceEdit = _TableItemDesc.inplaceEdit;
				newForm._TableItemDesc.IsMasterDetail = _TableItemDesc.IsMasterDetail;
				newForm._TableItemDesc.listViewStyle = _TableItemDesc.listViewStyle;
				newForm._TableItemDesc.permission = _TableItemDesc.permission;
				newForm._TableItemDesc.queryTag = _TableItemDesc.queryTag;
				newForm._TableItemDesc.readOnly = _TableItemDesc.readOnly;
				newForm._TableItemDesc.tableName = _TableItemDesc.tableName;

                newForm._OriginalListViewStyle = _OriginalListViewStyle;
                // ReadOnly is set before the views, which show Save only where the list is edited
                // in place.
                newForm.ReadOnly = ReadOnly;
                newForm.SetObjectTableViews(SelectedObject, true, ListViewStyle, null);
                newForm.Show();
                newForm.RefreshList();
                newForm.RebuildMenus();
                // The new window starts at the opened object, so its Parent buttons are hidden.
                newForm.UpLevelButton.Visible = false;
                newForm.UpLevelBarButton.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                newForm.bar2.Visible = newForm.IsBarVisible(newForm.bar2);
                newForm.UpdateWindowText();
                newForm.LoadGridLayout();
            }
        }

        public string OriginalWindowText
        {
            get 
			{ 
				return _OriginalWindowText; 
			}
            set 
            {
                _OriginalWindowText = value;
				UpdateWindowText();
            }
        }

        /// <summary>
        /// With several tabs, or a parent open, the current table's name leads the caption. For
        /// example: "Order lines (Customers - 1001)".
        /// </summary>
        public void UpdateWindowText()
        {
			if (tabControl.TabPages.Count > 1 || _ParentObjectStack.Count >= 1)
			{
				Text = (TableMaster == null)? _OriginalWindowText: TableMaster.DisplayName + " (" + _OriginalWindowText + ")";
			}
			else
				Text = _OriginalWindowText;
		}

        private void PropertiesContextItem_Click(object sender, System.EventArgs e)
        {
            EditObject();
        }

        private void OpenObjectContextItem_Click(object sender, System.EventArgs e)
        {
            OnOpenObject();
        }

        /// <summary>
        /// Keyboard commands. Plain Delete and Backspace are left to the grid so they keep working
        /// inside cell editors; in a grid, Ctrl+Delete or Ctrl+D deletes a row.
        /// </summary>
        private void DMSTableEditorForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter)
                {
                    if (e.Modifiers == Keys.Alt)
                    {
                        EditObject();
                    }
                    else if (e.Modifiers == Keys.None)
                    {
                        OnOpenObject();
                    }
                    else if (e.Modifiers == Keys.Shift)
                    {
                         OpenNewWindow();
                    }
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.N && e.Modifiers == (Keys.Control | Keys.Shift))
                {
                    CloneObject();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.N && e.Modifiers == Keys.Control)
                {
                    NewObject();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.S && e.Modifiers == Keys.Control)
                {
                    // Ctrl+S saves only where the Save button is offered.
                    if (SaveButton.Visible)
                        SaveList();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.O && e.Modifiers == Keys.Control)
                {
                    EditObject();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.None)
                {
                    if (TableMasterDescriptor.listViewStyle != ListViewStyle.DataGrid)
                    {
                        DeleteObject();
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.Control)
                {
                    DeleteObject();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.D && e.Modifiers == Keys.Control)
                {
                    DeleteObject();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Back)
                {
                    if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
                        return;

                    if (UpLevelButton.Visible)
                    {
                        OpenParentObject();
                    }
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.F5)
                {
                    RefreshList();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
            }
        }

        private void OpenObjectNewWindowItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                OpenNewWindow();
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
            }
        }

        /// <summary>
        /// The first visit to a tab loads its list. Later visits make that tab's list the parent's
        /// Children again. Nothing runs while _TabChangeEnabled is false.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (_TabChangeEnabled)
                {
                    if(objectList == null) 
                    {
                        RefreshList();
                    }
                    else if (ParentObject != null) 
                    {
                        ParentObject.Children = objectList;
                    }

                    UpdateViewControls();
                    RebuildMenus();
				
                    UpdateWindowText();

                    LoadGridLayout();
                }
            }
            catch (Exception ex)
            {
                ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
            }
        }

        private void DMSTableEditorForm_Load(object sender, System.EventArgs e)
        {
            if (ListViewStyle == ListViewStyle.DataGrid)
            {
                xtragrid.Focus();
                return;
            }
            if (listView != null)
            {
                listView.Focus();
            }
            else
            {
                treeView.Focus();
            }

        }

        /// <summary>
        /// Only a double-click on a row cell opens the object; clicks on headers or empty space are
        /// ignored.
        /// </summary>
        private void grid_DoubleClick(object sender, EventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = (DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo) xtragrid.MainView.CalcHitInfo(xtragrid.PointToClient(Control.MousePosition));
            if (hi.InRowCell)
            {
                OnOpenObject();
            }
        }

        /// <summary>
        /// Exports an object to .obj or a list to .bol, after loading all descendants so the file
        /// holds the complete hierarchy. A null argument is ignored. An existing file is
        /// overwritten (FileMode.Create).
        /// </summary>
        public void ExportObject(object o)
        {
            try
            {
                if (o == null) return;

                if (o is BusinessObject)
                {
                    saveFileDialog.Title = Service.NLSManager["nls_ExportObject"];
                    saveFileDialog.Filter = "Business Objects files (*.obj)|*.obj";
                }
                else if (o is BusinessObjectList)
                {
                    saveFileDialog.Title = Service.NLSManager["nls_ExportList"];
                    saveFileDialog.Filter = "Object list files (*.bol)|*.bol";
                }

                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;

                    if (o is BusinessObject)
                    {
                        BusinessObject bo = (BusinessObject) o;
                        IBusinessObjectBLL bizMgr = Service.DMSService.BOFService.BLLayers[bo.TableName];
                        bizMgr.LoadChildrenRecursively(bo);

                        using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                        {
                            bo.SaveToStream(stream);
                        }
                    }
                    else if (o is BusinessObjectList)
                    {
                        BusinessObjectList boList = (BusinessObjectList) o;
                        IBusinessObjectBLL bizMgr = Service.DMSService.BOFService.BLLayers[boList.TableMaster.TableName];
                        for (int i = 0; i < boList.Count; i++)
                        {
                            bizMgr.LoadChildrenRecursively(boList[i]);
                        }

                        using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                        {
                            boList.SaveToStream(stream);
                        }

                    }
                    this.Cursor = Cursors.Default;
                } 
            }
            catch (Exception e)
            {
                this.Cursor = Cursors.Default;
                ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
            }
        }
        /// <summary>
        /// Imports an .obj file as one object or a .bol file as a list, after the save prompt and
        /// an overwrite confirmation. The table is always reloaded afterwards.
        /// </summary>
        public void ImportObject()
        {
            try
            {
                if (SavePrompt(false) == DialogResult.Cancel) return;

            
                openFileDialog.Title = Service.NLSManager["nls_ImportObject"];
                
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    if (MessageBox.Show(this, Service.NLSManager["nls_OverWriteObjectsPrompt"], 
                        Service.NLSManager["nls_ImportSchema"],    
                        MessageBoxButtons.YesNo, 
                        MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        this.Cursor = Cursors.WaitCursor;
                        object obj;
                        using (FileStream stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            XmlReaderSettings readerSettings = new XmlReaderSettings();
                            // DTD processing is prohibited and no resolver is set, so the file
                            // cannot make the reader load external entities or documents.
                            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                            readerSettings.XmlResolver = null;
                            // The exported files are indented; BusinessObject.ReadXml expects no
                            // whitespace nodes between its elements.
                            readerSettings.IgnoreWhitespace = true;
                            using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                            {
                                // FilterIndex is 1-based: 1 is the "*.obj" filter, read as a
                                // single BusinessObject, and any other index is read as a
                                // BusinessObjectList.
                                obj = (openFileDialog.FilterIndex == 1) ? new System.Xml.Serialization.XmlSerializer(typeof(BusinessObject), new Type[1] {typeof(BusinessObjectList)}).Deserialize(reader) : 
                                                        new System.Xml.Serialization.XmlSerializer(typeof(BusinessObjectList), new Type[1] {typeof(BusinessObject)}).Deserialize(reader);
                            }
                        }
                        
                        if (obj is BusinessObject)
                        {
                            BusinessObject bo = (BusinessObject) obj;
                            IBusinessObjectBLL bizMgr = Service.DMSService.BOFService.BLLayers[bo.TableName];

                            // An object or list from another table is rejected with a message
                            // rather than replacing rows.
                            if (TableMaster.TableName != bo.TableName)
                            {
                                MessageBox.Show(this, Service.NLSManager["nls_ImportObjectWrongTable"],
                    Service.NLSManager["nls_Error"],    
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);
                            }
                            else
                            {
                                bizMgr.ReplaceObject(bo);
                            }

                        }
                        else if (obj is BusinessObjectList)
                        {
                            BusinessObjectList boList = (BusinessObjectList) obj;
                            IBusinessObjectBLL bizMgr = Service.DMSService.BOFService.BLLayers[boList.TableMaster.TableName];

                            if (TableMaster.TableName != boList.TableMaster.TableName)
                            {
                                MessageBox.Show(this, Service.NLSManager["nls_ImportObjectWrongTable"],
                                    Service.NLSManager["nls_Error"],    
                                    MessageBoxButtons.OK, 
                                    MessageBoxIcon.Error);
                            }
                            else
                            {
                                bizMgr.ReplaceObjectList(boList);
                            }
                        }

                        RefreshList(false);
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception e)
            {
                this.Cursor = Cursors.Default;
                ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
            }
        }

        private void ExportObjectItem_Click(object sender, System.EventArgs e)
        {
            ExportObject(SelectedObject);
        }
        private void ExportListItem_Click(object sender, System.EventArgs e)
        {
            ExportObject(objectList);
        }

        private void ImportObjectItem_Click(object sender, System.EventArgs e)
        {
            ImportObject();
        }

        private void ExportObjectBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ExportObject(SelectedObject);
        }

        private void ExportListBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ExportObject(objectList);
        }

        private void ImportObjectBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ImportObject();
        }

        private void newObjectItem_Click(object sender, System.EventArgs e)
        {
            NewObject();
        }

        private void cloneObjectItem_Click(object sender, System.EventArgs e)
        {
            CloneObject();
        }

        private void EditObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditObject();
        }

        private void NewObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            NewObject();
        }

        private void SaveObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SaveList();
        }

        private void DeleteObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DeleteObject();
        }

        private void UpLevelBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenParentObject();
        }

        private void OpenBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenObject();
        }

        private void CopyBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CopyList();
        }

        private void RefreshBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RefreshList();
        }

        private void btnNewobject_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            NewObject();
        }

        private void btnClonecurrentobject_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            NewObject(true);
        }

      
        private void OpenPopupItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenObject();
        }

        private void OpenNewWindowPopupItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OpenNewWindow();
        }

        private void PropertiesPopupItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditObject();
        }

        private void fullCloneObjectPopupItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CloneEntireObject();
        }

        private void cloneEntireObjectItem_Click(object sender, System.EventArgs e)
        {
            CloneEntireObject();
        }
     
        /// <summary>
        /// Stores the current grid or tree layout per user in the registry. The key is built as:
        /// base path, application name, "\DMSTableEditor\", the command's UniqueName or "_Default",
        /// each stacked table name, then the current table. For example:
        /// ...\MyApp\DMSTableEditor\_Default\CUSTOMER\ORDER. LoadGridLayout must build the same
        /// key, or stored layouts are never found.
        /// </summary>
        private void SaveGridLayout()
        {
            try
            {
                if (!Service.StoreGridLayout) return;
                string registryKey = "HKEY_CURRENT_USER\\Software\\DM Automation\\Business Applications Architect\\"
                             + Service.DMSService.BOFService.Configuration.ApplicationName
                             + "\\DMSTableEditor\\";
                if(_TableItemDesc.command != null)
                    registryKey += _TableItemDesc.command.UniqueName;
                else
                    registryKey += "_Default";

                // Retrieve _Parrent Object Key
                if(_ParentObjectStack.Count > 0) 
                {
                    foreach(ParentStackDesc psd in _ParentObjectStack) 
                    {
                        registryKey += "\\" + psd.tableName;
                    }
                }
            
                registryKey += "\\" + TableMaster.TableName;
                if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
                {
                    // A grid with no columns yet is not saved, so it cannot overwrite a stored
                    // layout with an empty one.
                    if (((BOFGridView)xtragrid.DefaultView).Columns.Count == 0) 
                        return;
					OptionsLayoutGrid olg = new OptionsLayoutGrid();
					olg.StoreAllOptions = true;
					olg.StoreAppearance = false;
					olg.Columns.StoreLayout = true;
					olg.Columns.AddNewColumns = true;
					olg.Columns.RemoveOldColumns = true;
					xtragrid.DefaultView.SaveLayoutToRegistry(registryKey, olg);
                  
                }
                else if (TableMasterDescriptor.listViewStyle == ListViewStyle.TreeView)
                {
                    treeView.SaveLayoutToRegistry(registryKey);
                }
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
            }
        }
        /// <summary>
        /// Restores the layout stored by SaveGridLayout under the same per-level key. Errors are
        /// shown but do not stop the caller.
        /// </summary>
        private void LoadGridLayout()
        {
            try
            {
                if (!Service.StoreGridLayout) return;

                string registryKey = "HKEY_CURRENT_USER\\Software\\DM Automation\\Business Applications Architect\\"
                    + Service.DMSService.BOFService.Configuration.ApplicationName
                    + "\\DMSTableEditor\\";
                if (_TableItemDesc.command != null)
                    registryKey += _TableItemDesc.command.UniqueName;
                else
                    registryKey += "_Default";

                // Retrieve _Parrent Object Key
                if (_ParentObjectStack.Count > 0)
                {
                    foreach (ParentStackDesc psd in _ParentObjectStack)
                    {
                        registryKey += "\\" + psd.tableName;
                    }
                }

                registryKey += "\\" + TableMaster.TableName;
                if (TableMasterDescriptor.listViewStyle == ListViewStyle.DataGrid)
                {
                    OptionsLayoutGrid olg = new OptionsLayoutGrid();
                    olg.StoreAllOptions = true;
                    olg.StoreAppearance = false;
                    olg.Columns.StoreLayout = true;
                    olg.Columns.AddNewColumns = true;
                    olg.Columns.RemoveOldColumns = true;
                    xtragrid.DefaultView.RestoreLayoutFromRegistry(registryKey);

                }
                else if (TableMasterDescriptor.listViewStyle == ListViewStyle.TreeView)
                {
                    treeView.RestoreLayoutFromRegistry(registryKey);
                }
            }
            catch (Exception e)
            {
                ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
            }
        }
      
        /// <summary>
        /// Inside a row, the object popup replaces the grid's own menu. Allow stays true so header
        /// and group panel menus still show.
        /// </summary>
        private void gv_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.GridMenuEventArgs e)
        {
            e.Allow = true;
            if (e.HitInfo.InRow)
            {
                ObjectPopupMenu.ShowPopup(barManager1, xtragrid.PointToScreen(e.Point));
            }
        }

        #endregion
    }
}
