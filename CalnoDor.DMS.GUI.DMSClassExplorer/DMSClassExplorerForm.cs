/*
 * Hosts a TableMasterExplorer control and gives it two parallel sets of commands: a standard
 * WinForms toolbar with a drop-down context menu, and three DevExpress bars with a popup menu.
 * Both sets, and the form's own key handler, call the same public methods, which pass the work to
 * the explorer. A caller must assign Service and then call Initialize. Initialize hands the
 * explorer its service, localizes every caption and picks which toolbar set is visible. On close,
 * the current object is saved first, and the close is cancelled if that save throws.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI.DMSClassExplorer	{
	public class DMSClassExplorerForm : System.Windows.Forms.Form	{

		/// <summary>
		/// Standard toolbar, created hidden; only Initialize makes it visible, when
		/// Service.UseStandardControls is true.
		/// </summary>
		private System.Windows.Forms.ToolBar CEToolBar;
		private System.Windows.Forms.ToolBarButton NewObjectButton;
		private System.Windows.Forms.ToolBarButton SaveObjectButton;
		private System.Windows.Forms.ToolBarButton DeleteObjectButton;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton RefreshButton;
		private System.Windows.Forms.ImageList ToolbarImageList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Embedded explorer that does the actual object work; its Service stays null until
		/// Initialize assigns it.
		/// </summary>
		private CalnoDor.BOF.GUI.TableMasterExplorer ClassExplorer;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton ReloadButton;
		private System.Windows.Forms.ToolBarButton ImportSchemaButton;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton ExportObjectButton;
		private System.Windows.Forms.ToolBarButton ImportObjectButton;
		/// <summary>
		/// Drop-down of NewObjectButton; its Popup handler decides whether the New Submenu item is
		/// shown.
		/// </summary>
		private System.Windows.Forms.ContextMenu newObjectContextMenu;
		private System.Windows.Forms.MenuItem newObjectItem;
		private System.Windows.Forms.MenuItem cloneObjectItem;
		
		/// <summary>
		/// Owns the three DevExpress bars and the popup menu, and shares ToolbarImageList with
		/// CEToolBar, so the same ImageIndex gives the same icon on both toolbars.
		/// </summary>
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar bar1;
		private DevExpress.XtraBars.BarLargeButtonItem NewObjectBarButton;
		private DevExpress.XtraBars.BarLargeButtonItem SaveObjectBarButton;
		private DevExpress.XtraBars.BarLargeButtonItem DeleteObjectBarButton;
		private DevExpress.XtraBars.Bar bar2;
		private DevExpress.XtraBars.BarLargeButtonItem ExportObjectBarButton;
		private DevExpress.XtraBars.BarLargeButtonItem ImportObjectBarButton;
		private DevExpress.XtraBars.Bar bar3;
		private DevExpress.XtraBars.BarLargeButtonItem RefreshBarButton;
		private DevExpress.XtraBars.BarLargeButtonItem ReloadTablesBarButton;
		private DevExpress.XtraBars.BarLargeButtonItem ImportTablesBarButton;
		private DevExpress.XtraBars.BarButtonItem newObjectBarItem;
		private DevExpress.XtraBars.PopupMenu newObjectPopupMenu;
		private DevExpress.XtraBars.BarButtonItem cloneObjectBarItem;
		private DevExpress.XtraBars.BarSubItem barSubItem1;
		private DevExpress.XtraBars.BarButtonItem newSubmenuBarItem;
		private MenuItem newSubmenuItem;

			
		public DMSClassExplorerForm()	{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )	{
			if( disposing )	{
				if (components != null) 	{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// DockCol values place bar3 (Table management, column 1) between bar1 (column 0) and bar2
		/// (Export/Import, column 2), so the visual order differs from the field order.
		/// </summary>
		private void InitializeComponent()	{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CalnoDor.DMS.GUI.DMSClassExplorer.DMSClassExplorerForm));
            this.CEToolBar = new System.Windows.Forms.ToolBar();
            this.NewObjectButton = new System.Windows.Forms.ToolBarButton();
            this.newObjectContextMenu = new System.Windows.Forms.ContextMenu();
            this.newObjectItem = new System.Windows.Forms.MenuItem();
            this.cloneObjectItem = new System.Windows.Forms.MenuItem();
            this.SaveObjectButton = new System.Windows.Forms.ToolBarButton();
            this.DeleteObjectButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.ExportObjectButton = new System.Windows.Forms.ToolBarButton();
            this.ImportObjectButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.RefreshButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.ReloadButton = new System.Windows.Forms.ToolBarButton();
            this.ImportSchemaButton = new System.Windows.Forms.ToolBarButton();
            this.ToolbarImageList = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.ClassExplorer = new CalnoDor.BOF.GUI.TableMasterExplorer();
            this.barManager1 = new DevExpress.XtraBars.BarManager();
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.NewObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.newObjectPopupMenu = new DevExpress.XtraBars.PopupMenu();
            this.newObjectBarItem = new DevExpress.XtraBars.BarButtonItem();
            this.cloneObjectBarItem = new DevExpress.XtraBars.BarButtonItem();
            this.SaveObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.DeleteObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.ExportObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.ImportObjectBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.RefreshBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.ReloadTablesBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.ImportTablesBarButton = new DevExpress.XtraBars.BarLargeButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.newSubmenuBarItem = new DevExpress.XtraBars.BarButtonItem();
            this.newSubmenuItem = new System.Windows.Forms.MenuItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newObjectPopupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // CEToolBar
            // 
            this.CEToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.CEToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.NewObjectButton,
            this.SaveObjectButton,
            this.DeleteObjectButton,
            this.toolBarButton2,
            this.ExportObjectButton,
            this.ImportObjectButton,
            this.toolBarButton4,
            this.RefreshButton,
            this.toolBarButton1,
            this.ReloadButton,
            this.ImportSchemaButton});
            this.CEToolBar.DropDownArrows = true;
            this.CEToolBar.ImageList = this.ToolbarImageList;
            this.CEToolBar.Location = new System.Drawing.Point(0, 42);
            this.CEToolBar.Name = "CEToolBar";
            this.CEToolBar.ShowToolTips = true;
            this.CEToolBar.Size = new System.Drawing.Size(928, 42);
            this.CEToolBar.TabIndex = 0;
            this.CEToolBar.Visible = false;
            this.CEToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.CEToolBar_ButtonClick);
            // 
            // NewObjectButton
            // 
            this.NewObjectButton.DropDownMenu = this.newObjectContextMenu;
            this.NewObjectButton.ImageIndex = 0;
            this.NewObjectButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.NewObjectButton.Text = "New Object";
            // 
            // newObjectContextMenu
            // 
            this.newObjectContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.newObjectItem,
            this.cloneObjectItem,
            this.newSubmenuItem});
            this.newObjectContextMenu.Popup += new System.EventHandler(this.newObjectContextMenu_Popup);
            // 
            // newObjectItem
            // 
            this.newObjectItem.DefaultItem = true;
            this.newObjectItem.Index = 0;
            this.newObjectItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.newObjectItem.Text = "New";
            this.newObjectItem.Click += new System.EventHandler(this.newObjectItem_Click);
            // 
            // cloneObjectItem
            // 
            this.cloneObjectItem.Index = 1;
            this.cloneObjectItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftN;
            this.cloneObjectItem.Text = "Clone";
            this.cloneObjectItem.Click += new System.EventHandler(this.cloneObjectItem_Click);
            // 
            // SaveObjectButton
            // 
            this.SaveObjectButton.ImageIndex = 1;
            this.SaveObjectButton.Text = "Save object";
            // 
            // DeleteObjectButton
            // 
            this.DeleteObjectButton.ImageIndex = 2;
            this.DeleteObjectButton.Text = "Delete object";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // ExportObjectButton
            // 
            this.ExportObjectButton.ImageIndex = 7;
            this.ExportObjectButton.Text = "Export object";
            // 
            // ImportObjectButton
            // 
            this.ImportObjectButton.ImageIndex = 6;
            this.ImportObjectButton.Text = "Import object";
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // RefreshButton
            // 
            this.RefreshButton.ImageIndex = 3;
            this.RefreshButton.Text = "Refresh";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // ReloadButton
            // 
            this.ReloadButton.ImageIndex = 4;
            this.ReloadButton.Text = "Reload tables";
            // 
            // ImportSchemaButton
            // 
            this.ImportSchemaButton.ImageIndex = 5;
            this.ImportSchemaButton.Text = "Import tables";
            // 
            // ToolbarImageList
            // 
            this.ToolbarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth4Bit;
            this.ToolbarImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.ToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ToolbarImageList.ImageStream")));
            this.ToolbarImageList.TransparentColor = System.Drawing.Color.White;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.ClassExplorer);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 84);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(928, 409);
            this.panel1.TabIndex = 1;
            // 
            // ClassExplorer
            // 
            this.ClassExplorer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ClassExplorer.Location = new System.Drawing.Point(0, 0);
            this.ClassExplorer.Name = "ClassExplorer";
            this.ClassExplorer.Service = null;
            this.ClassExplorer.Size = new System.Drawing.Size(924, 405);
            this.ClassExplorer.TabIndex = 5;
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowMoveBarOnToolbar = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar2,
            this.bar3});
            this.barManager1.Categories.AddRange(new DevExpress.XtraBars.BarManagerCategory[] {
            new DevExpress.XtraBars.BarManagerCategory("popupMenu1", new System.Guid("ca0e592f-0e8d-4a9b-b2fb-2cfb851a5099"))});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.ToolbarImageList;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.NewObjectBarButton,
            this.SaveObjectBarButton,
            this.DeleteObjectBarButton,
            this.ExportObjectBarButton,
            this.ImportObjectBarButton,
            this.RefreshBarButton,
            this.ReloadTablesBarButton,
            this.ImportTablesBarButton,
            this.newObjectBarItem,
            this.cloneObjectBarItem,
            this.barSubItem1,
            this.newSubmenuBarItem});
            this.barManager1.MaxItemId = 14;
            // 
            // bar1
            // 
            this.bar1.BarName = "Object management";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.NewObjectBarButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.SaveObjectBarButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.DeleteObjectBarButton)});
            this.bar1.OptionsBar.RotateWhenVertical = false;
            this.bar1.Text = "Object management";
            // 
            // NewObjectBarButton
            // 
            this.NewObjectBarButton.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.NewObjectBarButton.Caption = "New Object  ";
            this.NewObjectBarButton.DropDownControl = this.newObjectPopupMenu;
            this.NewObjectBarButton.Id = 0;
            this.NewObjectBarButton.ImageIndex = 0;
            this.NewObjectBarButton.Name = "NewObjectBarButton";
            this.NewObjectBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.NewObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.NewObjectBarButton_ItemClick);
            // 
            // newObjectPopupMenu
            // 
            this.newObjectPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.newObjectBarItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.cloneObjectBarItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.newSubmenuBarItem)});
            this.newObjectPopupMenu.Manager = this.barManager1;
            this.newObjectPopupMenu.Name = "newObjectPopupMenu";
            this.newObjectPopupMenu.BeforePopup += new System.EventHandler(this.newObjectPopupMenu_BeforePopup);
            // 
            // newObjectBarItem
            // 
            this.newObjectBarItem.Caption = "New";
            this.newObjectBarItem.CategoryGuid = new System.Guid("ca0e592f-0e8d-4a9b-b2fb-2cfb851a5099");
            this.newObjectBarItem.Id = 9;
            this.newObjectBarItem.ImageIndex = 0;
            this.newObjectBarItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N);
            this.newObjectBarItem.Name = "newObjectBarItem";
            this.newObjectBarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.newObjectBarItem_ItemClick);
            // 
            // cloneObjectBarItem
            // 
            this.cloneObjectBarItem.Caption = "Clone";
            this.cloneObjectBarItem.CategoryGuid = new System.Guid("ca0e592f-0e8d-4a9b-b2fb-2cfb851a5099");
            this.cloneObjectBarItem.Id = 10;
            this.cloneObjectBarItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut(((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.N))));
            this.cloneObjectBarItem.Name = "cloneObjectBarItem";
            this.cloneObjectBarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.cloneObjectBarItem_ItemClick);
            // 
            // SaveObjectBarButton
            // 
            this.SaveObjectBarButton.Caption = "Save Object";
            this.SaveObjectBarButton.Id = 1;
            this.SaveObjectBarButton.ImageIndex = 1;
            this.SaveObjectBarButton.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S);
            this.SaveObjectBarButton.Name = "SaveObjectBarButton";
            this.SaveObjectBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.SaveObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SaveObjectBarButton_ItemClick);
            // 
            // DeleteObjectBarButton
            // 
            this.DeleteObjectBarButton.Caption = "Delete object";
            this.DeleteObjectBarButton.Id = 2;
            this.DeleteObjectBarButton.ImageIndex = 2;
            this.DeleteObjectBarButton.Name = "DeleteObjectBarButton";
            this.DeleteObjectBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.DeleteObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DeleteObjectBarButton_ItemClick);
            // 
            // bar2
            // 
            this.bar2.BarName = "Export/Import";
            this.bar2.DockCol = 2;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.ExportObjectBarButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.ImportObjectBarButton)});
            this.bar2.OptionsBar.RotateWhenVertical = false;
            this.bar2.Text = "Export/Import";
            // 
            // ExportObjectBarButton
            // 
            this.ExportObjectBarButton.Caption = "Export object";
            this.ExportObjectBarButton.Id = 3;
            this.ExportObjectBarButton.ImageIndex = 7;
            this.ExportObjectBarButton.Name = "ExportObjectBarButton";
            this.ExportObjectBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.ExportObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportObjectBarButton_ItemClick);
            // 
            // ImportObjectBarButton
            // 
            this.ImportObjectBarButton.Caption = "Import object";
            this.ImportObjectBarButton.Id = 4;
            this.ImportObjectBarButton.ImageIndex = 6;
            this.ImportObjectBarButton.Name = "ImportObjectBarButton";
            this.ImportObjectBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.ImportObjectBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ImportObjectBarButton_ItemClick);
            // 
            // bar3
            // 
            this.bar3.BarName = "Table management";
            this.bar3.DockCol = 1;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar3.FloatLocation = new System.Drawing.Point(646, 175);
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.RefreshBarButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.ReloadTablesBarButton),
            new DevExpress.XtraBars.LinkPersistInfo(this.ImportTablesBarButton)});
            this.bar3.OptionsBar.RotateWhenVertical = false;
            this.bar3.Text = "Table management";
            // 
            // RefreshBarButton
            // 
            this.RefreshBarButton.Caption = "Refresh";
            this.RefreshBarButton.Id = 5;
            this.RefreshBarButton.ImageIndex = 3;
            this.RefreshBarButton.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F5);
            this.RefreshBarButton.Name = "RefreshBarButton";
            this.RefreshBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.RefreshBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.RefreshBarButton_ItemClick);
            // 
            // ReloadTablesBarButton
            // 
            this.ReloadTablesBarButton.Caption = "Reload tables";
            this.ReloadTablesBarButton.Id = 6;
            this.ReloadTablesBarButton.ImageIndex = 4;
            this.ReloadTablesBarButton.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F5);
            this.ReloadTablesBarButton.Name = "ReloadTablesBarButton";
            this.ReloadTablesBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.ReloadTablesBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ReloadTablesBarButton_ItemClick);
            // 
            // ImportTablesBarButton
            // 
            this.ImportTablesBarButton.Caption = "Import tables";
            this.ImportTablesBarButton.Id = 7;
            this.ImportTablesBarButton.ImageIndex = 5;
            this.ImportTablesBarButton.Name = "ImportTablesBarButton";
            this.ImportTablesBarButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.ImportTablesBarButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ImportTablesBarButton_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(928, 42);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 493);
            this.barDockControlBottom.Size = new System.Drawing.Size(928, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 42);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 451);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(928, 42);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 451);
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "New submenu";
            this.barSubItem1.Id = 12;
            this.barSubItem1.Name = "barSubItem1";
            // 
            // newSubmenuBarItem
            // 
            this.newSubmenuBarItem.Caption = "New Submenu";
            this.newSubmenuBarItem.Id = 13;
            this.newSubmenuBarItem.Name = "newSubmenuBarItem";
            this.newSubmenuBarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.newSubmenuBarItem_ItemClick);
            // 
            // newSubmenuItem
            // 
            this.newSubmenuItem.Index = 2;
            this.newSubmenuItem.Text = "New Submenu";
            this.newSubmenuItem.Click += new System.EventHandler(this.newSubmenuItem_Click);
            // 
            // DMSClassExplorerForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(928, 493);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.CEToolBar);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "DMSClassExplorerForm";
            this.ShowInTaskbar = false;
            this.Text = "DMSClassExplorerForm";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DMSClassExplorerForm_KeyDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DMSClassExplorerForm_Closing);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newObjectPopupMenu)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
		
		#region Properties
		/// <summary>
		/// Initialize, Localize and the error handlers read this without a null check, so it must
		/// be set before any of them runs.
		/// </summary>
		private DMSGUIService _Service = null;
		public DMSGUIService Service { 
			get { return this._Service; } 
			set { this._Service = value; } 
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Writes the same NLS keys to the standard toolbar items and to the matching DevExpress
		/// items so both sets show identical text; export, import, clone, new and submenu texts
		/// reuse keys under the TableMasterExplorer prefix.
		/// </summary>
		public void Localize()	{
			NewObjectButton.Text = Service.NLSManager["DMSClassExplorerForm.NewObjectButton.Text"];
			SaveObjectButton.Text = Service.NLSManager["DMSClassExplorerForm.SaveObjectButton.Text"];
			DeleteObjectButton.Text = Service.NLSManager["DMSClassExplorerForm.DeleteObjectButton.Text"];
			RefreshButton.Text = Service.NLSManager["DMSClassExplorerForm.RefreshButton.Text"];
			ReloadButton.Text = Service.NLSManager["DMSClassExplorerForm.ReloadButton.Text"];
			ImportSchemaButton.Text = Service.NLSManager["DMSClassExplorerForm.ImportSchemaButton.Text"];
			this.Text = Service.NLSManager["DMSClassExplorerForm.Text"];
			ExportObjectButton.Text = Service.NLSManager["TableMasterExplorer.exportObjectItem.Text"];
			ImportObjectButton.Text = Service.NLSManager["TableMasterExplorer.importObjectItem.Text"];
			cloneObjectItem.Text = Service.NLSManager["TableMasterExplorer.cloneObjectItem.Text"];
			newObjectItem.Text = Service.NLSManager["TableMasterExplorer.newObjectItem.Text"];
			newSubmenuItem.Text = Service.NLSManager["TableMasterExplorer.NewSubmenuMenuItem.Text"];

			// Appends two spaces, matching the designer caption "New Object  ".
			NewObjectBarButton.Caption = Service.NLSManager["DMSClassExplorerForm.NewObjectButton.Text"] + "  ";
			SaveObjectBarButton.Caption = Service.NLSManager["DMSClassExplorerForm.SaveObjectButton.Text"];
			DeleteObjectBarButton.Caption = Service.NLSManager["DMSClassExplorerForm.DeleteObjectButton.Text"];
			RefreshBarButton.Caption = Service.NLSManager["DMSClassExplorerForm.RefreshButton.Text"];
			ReloadTablesBarButton.Caption = Service.NLSManager["DMSClassExplorerForm.ReloadButton.Text"];
			ImportTablesBarButton.Caption = Service.NLSManager["DMSClassExplorerForm.ImportSchemaButton.Text"];
			ExportObjectBarButton.Caption = Service.NLSManager["TableMasterExplorer.exportObjectItem.Text"];
			ImportObjectBarButton.Caption = Service.NLSManager["TableMasterExplorer.importObjectItem.Text"];
			cloneObjectBarItem.Caption = Service.NLSManager["TableMasterExplorer.cloneObjectItem.Text"];
			newObjectBarItem.Caption = Service.NLSManager["TableMasterExplorer.newObjectItem.Text"];
			newSubmenuBarItem.Caption = Service.NLSManager["TableMasterExplorer.NewSubmenuMenuItem.Text"];
		}
		
		/// <summary>
		/// The explorer's service is assigned before Localize runs, and Localize reads only this
		/// form's Service. The visibility switch only goes one way: if UseStandardControls is true
		/// on one call and false on a later call, CEToolBar stays visible and the bars stay hidden.
		/// </summary>
		public void Initialize()	{
			ClassExplorer.Service = this._Service.DMSService.BOFService;
			Localize();
			if (Service.UseStandardControls)	{
				CEToolBar.Visible = true;
				bar1.Visible = false;
				bar2.Visible = false;
				bar3.Visible = false;
			}

		}

		/// <summary>
		/// Re-runs all of Initialize, so it reassigns the explorer's service and re-localizes;
		/// there is no separate reload of the explorer's data here.
		/// </summary>
		public void RefreshCE()	{
			Initialize();
		}

		public void NewObject()	{
			ClassExplorer.NewObject();
		}

		public void NewSubmenu()	{
			ClassExplorer.NewSubmenu();
		}

		public void CloneObject()	{
			ClassExplorer.CloneObject();
		}

		public void DeleteObject() {
			ClassExplorer.DeleteCurrentObject();
		}


		public void SaveObject() {
			ClassExplorer.SaveCurrentObject();
		}

		/// <summary>
		/// An exception from the reload or from the following refresh is shown with the "nls_Error"
		/// title and is not rethrown. If ReloadService fails, RefreshCE is skipped.
		/// </summary>
		public void ReloadTableMasters()	{
			try	{
				this._Service.ReloadService();
				RefreshCE();
			}	catch(Exception ex)	{
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, this.Service.NLSManager["nls_Error"]);
			}
		}

		#endregion

		/// <summary>
		/// Matches the clicked button by reference; separators match no branch and do nothing. For
		/// NewObjectButton, this handler runs only for its main part, while its arrow opens
		/// newObjectContextMenu.
		/// </summary>
		private void CEToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)	{
			if (e.Button == NewObjectButton)	{
				NewObject();
				return;
			}
			if (e.Button == SaveObjectButton)	{
				SaveObject();
				return;
			}
			if (e.Button == DeleteObjectButton)	{
				DeleteObject();
				return;
			}
			if (e.Button == RefreshButton)	{
				RefreshCE();
				return;
			}
			if (e.Button == ReloadButton)	{
				ReloadTableMasters();
				return;
			}
			if (e.Button == ImportSchemaButton)	{
				ImportTables();
				return;
			}
			if (e.Button == this.ExportObjectButton)	{
				this.ClassExplorer.ExportObject();
				return;
			}
			if (e.Button == this.ImportObjectButton)	{
				this.ClassExplorer.ImportObject();
				return;
			}

		}

		/// <summary>
		/// Looks up the "ImportTables" command by name and refreshes only when Execute returns
		/// true. A result that is not a Boolean fails the cast, and that exception, like any
		/// failure of the command, reaches the catch and is shown instead of propagating.
		/// </summary>
		private void ImportTables()	{
			try	{
				AbstractCommand commandImportTables = this.Service.FindCommand("ImportTables");
				if (((Boolean)commandImportTables.Execute()))	{
					RefreshCE();
				}
			}	catch(Exception ex)	{
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, this.Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// If saving the current object throws, the error is shown and the close is cancelled, so
		/// the form stays open with the edit still pending. Otherwise the close proceeds.
		/// </summary>
		private void DMSClassExplorerForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)	{
			try	{
				this.ClassExplorer.SaveCurrentObject();
				e.Cancel = false;
			}	catch(Exception ex)	{
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, this.Service.NLSManager["nls_Error"]);
				e.Cancel = true;
			}
		
		}

		/// <summary>
		/// KeyPreview is set, so these keys reach the form before the focused child control.
		/// Modifiers is compared for exact equality, so Ctrl+N with Shift held goes only to the
		/// clone branch.
		/// </summary>
		private void DMSClassExplorerForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)	{
			// Escape discards the explorer's in-progress edit, and the key is marked handled.
			if (e.KeyCode == Keys.Escape)	{
				this.ClassExplorer.CancelCurrentEdit();
				e.Handled = true;
				return;
			}
			if ((e.KeyCode==Keys.N && e.Modifiers==(Keys.Control | Keys.Shift)))	{
				CloneObject();
				e.Handled = true;
				return;
			}
			if ((e.KeyCode==Keys.N && e.Modifiers==Keys.Control))	{
				NewObject();
				e.Handled = true;
				return;
			}

		}

		private void newObjectItem_Click(object sender, System.EventArgs e)	{
			this.NewObject();
		}

		private void cloneObjectItem_Click(object sender, System.EventArgs e)	{
			this.CloneObject();
		}

		private void NewObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.NewObject();
		}

		private void SaveObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.SaveObject();
		}

		private void DeleteObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.DeleteObject();
		}

		private void RefreshBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.RefreshCE();
		}

		private void ReloadTablesBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.ReloadTableMasters();
		}

		private void ImportTablesBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.ImportTables();
		}

		private void ExportObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.ClassExplorer.ExportObject();
		}

		private void ImportObjectBarButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.ClassExplorer.ImportObject();
		}

		private void newObjectBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.NewObject();
		}

		private void cloneObjectBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.CloneObject();
		}

		private void newSubmenuBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)	{
			this.NewSubmenu();
		}

		/// <summary>
		/// Shows New Submenu in the DevExpress popup only when the tree's selected node yields a
		/// menu editor node; otherwise the item is hidden for that popup.
		/// </summary>
		private void newObjectPopupMenu_BeforePopup(object sender, System.EventArgs e)	{
			this.newSubmenuBarItem.Visibility = (this.ClassExplorer.TMTreeView.GetMenuEditorNode(this.ClassExplorer.TMTreeView.SelectedNode)!=null ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never);
		}

		private void newSubmenuItem_Click(object sender, System.EventArgs e)	{
			this.NewSubmenu();
		}

		/// <summary>
		/// Same rule as the DevExpress popup, applied to the standard context menu through Visible.
		/// </summary>
		private void newObjectContextMenu_Popup(object sender, System.EventArgs e)	{
			this.newSubmenuItem.Visible = (this.ClassExplorer.TMTreeView.GetMenuEditorNode(this.ClassExplorer.TMTreeView.SelectedNode)!=null);
		}
	}
}
