/*
 * Main MDI window that builds its menus and toolbars from a command tree in two parallel forms:
 * standard WinForms menu and toolbars, and DevExpress bars, with the Service setter hiding
 * whichever set is not used. CreateCommandArrayGUI walks the commands twice, once for menu items
 * with shortcut buttons and once for bar items with shortcut bars; buttonCount and
 * needToolBarSeparator carry grouping state between the calls. RecreateMenus tears both sets down
 * and calls it again. Each MDI child gets a task toolbar button and a task bar item at the same
 * index it has in _ActiveMdiForms; the entries are added when the child is activated and removed
 * when it closes. Service must be set before the form loads, because Localize, the permission
 * checks and the trial timer all read it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using CalnoDor.DMS.DMSServiceInterfaces;
using CalnoDor.DMS.GUI;
using DevExpress.XtraBars;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class DMSGUIMainForm : Form, IApplicationMainForm
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.ImageList shortcutImageList;
		private System.Windows.Forms.ToolBar taskToolBar;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.ImageList taskImageList;
		private System.Windows.Forms.ToolBar shortcutToolBar;
		private System.Windows.Forms.MenuItem windowMenuItem;
		private System.Windows.Forms.MenuItem tileMenuItem;
		private System.Windows.Forms.MenuItem cascadeMenuItem;
		private System.Windows.Forms.MenuItem closeAllMenuItem;

		/// <summary>
		/// Owns the image lists, timer and bar manager, so disposing it in Dispose releases them
		/// together.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Open MDI children in the order their task buttons were added; position i here is meant
		/// to match taskToolBar.Buttons[i] and taskBar.ItemLinks[i], so every add or remove must
		/// touch all three lists at the same index.
		/// </summary>
		private ArrayList _ActiveMdiForms;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.MenuItem helpContentsItem;
		private System.Windows.Forms.MenuItem helpBOFItem;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem onTheWebItem;
		private System.Windows.Forms.MenuItem checkUpdatesItem;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem registerNowItem;
		private System.Windows.Forms.MenuItem aboutItem;
		private System.Windows.Forms.MenuItem helpItem;
		/// <summary>
		/// Fires first after 2000 ms once Load enables it; trialTimer_Tick then stretches the
		/// interval for later reminders.
		/// </summary>
		private System.Windows.Forms.Timer trialTimer;

        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private BarButtonItem btnTile;
        private BarButtonItem btnCascade;
        private BarButtonItem btnCloseall;
        private BarButtonItem btnContents;
        private BarButtonItem btnBOFlibraryhelp;
        private BarButtonItem btnCheckforupdates;
        private BarButtonItem btnRegisternow;
        private BarButtonItem btnAbout;
        private Bar MainMenuBar;
        private BarSubItem windowBarItem;
        private BarSubItem helpBarItem;
        private BarButtonItem btnBAontheweb;
        private Bar taskBar;
        private Bar statusToolBar;
        private BarStaticItem statusBarTextItem;
        /// <summary>
        /// Read by nearly every handler and by the permission checks, so it has to be assigned
        /// before Load runs or a command tree is built.
        /// </summary>
        DMSGUIService _Service;
        DevExpress.XtraBars.BarMdiChildrenListItem barMdiChildrenListItem;

		public DMSGUIMainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            _ActiveMdiForms = new ArrayList();
            // Created here because CreateCommandGUIBar adds to it the first time a shortcut bar is
            // needed.
            _ShortCurBars = new ArrayList();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when called from Dispose(); the finalizer path
			// (disposing false) goes straight to the base class.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DMSGUIMainForm));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.windowMenuItem = new System.Windows.Forms.MenuItem();
            this.tileMenuItem = new System.Windows.Forms.MenuItem();
            this.cascadeMenuItem = new System.Windows.Forms.MenuItem();
            this.closeAllMenuItem = new System.Windows.Forms.MenuItem();
            this.helpItem = new System.Windows.Forms.MenuItem();
            this.helpContentsItem = new System.Windows.Forms.MenuItem();
            this.helpBOFItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.onTheWebItem = new System.Windows.Forms.MenuItem();
            this.checkUpdatesItem = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.registerNowItem = new System.Windows.Forms.MenuItem();
            this.aboutItem = new System.Windows.Forms.MenuItem();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.shortcutImageList = new System.Windows.Forms.ImageList(this.components);
            this.taskImageList = new System.Windows.Forms.ImageList(this.components);
            this.shortcutToolBar = new System.Windows.Forms.ToolBar();
            this.taskToolBar = new System.Windows.Forms.ToolBar();
            this.trialTimer = new System.Windows.Forms.Timer(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.MainMenuBar = new DevExpress.XtraBars.Bar();
            this.windowBarItem = new DevExpress.XtraBars.BarSubItem();
            this.btnTile = new DevExpress.XtraBars.BarButtonItem();
            this.btnCascade = new DevExpress.XtraBars.BarButtonItem();
            this.btnCloseall = new DevExpress.XtraBars.BarButtonItem();
            this.barMdiChildrenListItem = new DevExpress.XtraBars.BarMdiChildrenListItem();
            this.helpBarItem = new DevExpress.XtraBars.BarSubItem();
            this.btnContents = new DevExpress.XtraBars.BarButtonItem();
            this.btnBOFlibraryhelp = new DevExpress.XtraBars.BarButtonItem();
            this.btnBAontheweb = new DevExpress.XtraBars.BarButtonItem();
            this.btnCheckforupdates = new DevExpress.XtraBars.BarButtonItem();
            this.btnRegisternow = new DevExpress.XtraBars.BarButtonItem();
            this.btnAbout = new DevExpress.XtraBars.BarButtonItem();
            this.taskBar = new DevExpress.XtraBars.Bar();
            this.statusToolBar = new DevExpress.XtraBars.Bar();
            this.statusBarTextItem = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.windowMenuItem,
            this.helpItem});
            // 
            // windowMenuItem
            // 
            this.windowMenuItem.Index = 0;
            this.windowMenuItem.MdiList = true;
            this.windowMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.tileMenuItem,
            this.cascadeMenuItem,
            this.closeAllMenuItem});
            this.windowMenuItem.Text = "Window";
            // 
            // tileMenuItem
            // 
            this.tileMenuItem.Index = 0;
            this.tileMenuItem.Text = "&Tile";
            this.tileMenuItem.Click += new System.EventHandler(this.tileMenuItem_Click);
            // 
            // cascadeMenuItem
            // 
            this.cascadeMenuItem.Index = 1;
            this.cascadeMenuItem.Text = "&Cascade";
            this.cascadeMenuItem.Click += new System.EventHandler(this.cascadeMenuItem_Click);
            // 
            // closeAllMenuItem
            // 
            this.closeAllMenuItem.Index = 2;
            this.closeAllMenuItem.Text = "Close &all";
            this.closeAllMenuItem.Click += new System.EventHandler(this.closeAllMenuItem_Click);
            // 
            // helpItem
            // 
            this.helpItem.Index = 1;
            this.helpItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.helpContentsItem,
            this.helpBOFItem,
            this.menuItem3,
            this.onTheWebItem,
            this.checkUpdatesItem,
            this.menuItem6,
            this.registerNowItem,
            this.aboutItem});
            this.helpItem.Text = "Help";
            // 
            // helpContentsItem
            // 
            this.helpContentsItem.Index = 0;
            this.helpContentsItem.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.helpContentsItem.Text = "Contents";
            this.helpContentsItem.Click += new System.EventHandler(this.helpContentsItem_Click);
            // 
            // helpBOFItem
            // 
            this.helpBOFItem.Index = 1;
            this.helpBOFItem.Shortcut = System.Windows.Forms.Shortcut.ShiftF1;
            this.helpBOFItem.Text = "BOF library help";
            this.helpBOFItem.Click += new System.EventHandler(this.helpBOFItem_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "-";
            // 
            // onTheWebItem
            // 
            this.onTheWebItem.Index = 3;
            this.onTheWebItem.Text = "XXX on the web";
            this.onTheWebItem.Click += new System.EventHandler(this.onTheWebItem_Click);
            // 
            // checkUpdatesItem
            // 
            this.checkUpdatesItem.Index = 4;
            this.checkUpdatesItem.Text = "Check for updates";
            this.checkUpdatesItem.Click += new System.EventHandler(this.checkUpdatesItem_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 5;
            this.menuItem6.Text = "-";
            // 
            // registerNowItem
            // 
            this.registerNowItem.Index = 6;
            this.registerNowItem.Text = "Register now…";
            this.registerNowItem.Click += new System.EventHandler(this.registerNowItem_Click);
            // 
            // aboutItem
            // 
            this.aboutItem.Index = 7;
            this.aboutItem.Text = "About";
            this.aboutItem.Click += new System.EventHandler(this.aboutItem_Click);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 395);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(592, 22);
            this.statusBar.TabIndex = 1;
            // 
            // statusBarPanel1
            // 
            this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanel1.Width = 576;
            // 
            // shortcutImageList
            // 
            this.shortcutImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.shortcutImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // taskImageList
            // 
            this.taskImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.taskImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // shortcutToolBar
            // 
            this.shortcutToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.shortcutToolBar.DropDownArrows = true;
            this.shortcutToolBar.ImageList = this.shortcutImageList;
            this.shortcutToolBar.Location = new System.Drawing.Point(0, 21);
            this.shortcutToolBar.Name = "shortcutToolBar";
            this.shortcutToolBar.ShowToolTips = true;
            this.shortcutToolBar.Size = new System.Drawing.Size(592, 28);
            this.shortcutToolBar.TabIndex = 2;
            this.shortcutToolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.shortcutToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.shortcutToolBar_ButtonClick);
            // 
            // taskToolBar
            // 
            this.taskToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.taskToolBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.taskToolBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.taskToolBar.DropDownArrows = true;
            this.taskToolBar.ImageList = this.taskImageList;
            this.taskToolBar.Location = new System.Drawing.Point(0, 366);
            this.taskToolBar.Name = "taskToolBar";
            this.taskToolBar.ShowToolTips = true;
            this.taskToolBar.Size = new System.Drawing.Size(592, 29);
            this.taskToolBar.TabIndex = 3;
            this.taskToolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.taskToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.taskToolBar_ButtonClick);
            // 
            // trialTimer
            // 
            this.trialTimer.Interval = 2000;
            this.trialTimer.Tick += new System.EventHandler(this.trialTimer_Tick);
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.MainMenuBar,
            this.taskBar,
            this.statusToolBar});
            this.barManager1.Categories.AddRange(new DevExpress.XtraBars.BarManagerCategory[] {
            new DevExpress.XtraBars.BarManagerCategory("Built-in Menus", new System.Guid("759db7ca-410d-40f4-aebc-e15a1411f8ef")),
            new DevExpress.XtraBars.BarManagerCategory("Commands", new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829"))});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.taskImageList;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.windowBarItem,
            this.btnTile,
            this.btnCascade,
            this.btnCloseall,
            this.helpBarItem,
            this.btnContents,
            this.btnBOFlibraryhelp,
            this.btnBAontheweb,
            this.btnCheckforupdates,
            this.btnRegisternow,
            this.btnAbout,
            this.statusBarTextItem,
            this.barMdiChildrenListItem});
            this.barManager1.MainMenu = this.MainMenuBar;
            this.barManager1.MaxItemId = 16;
            this.barManager1.StatusBar = this.statusToolBar;
            // 
            // MainMenuBar
            // 
            this.MainMenuBar.BarName = "GeneratedMainMenu";
            this.MainMenuBar.DockCol = 0;
            this.MainMenuBar.DockRow = 0;
            this.MainMenuBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.MainMenuBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.windowBarItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.helpBarItem)});
            this.MainMenuBar.OptionsBar.MultiLine = true;
            this.MainMenuBar.OptionsBar.RotateWhenVertical = false;
            this.MainMenuBar.OptionsBar.UseWholeRow = true;
            this.MainMenuBar.Text = "Main menu";
            // 
            // windowBarItem
            // 
            this.windowBarItem.Caption = "Window";
            this.windowBarItem.CategoryGuid = new System.Guid("759db7ca-410d-40f4-aebc-e15a1411f8ef");
            this.windowBarItem.Id = 1;
            this.windowBarItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnTile),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCascade),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCloseall),
            new DevExpress.XtraBars.LinkPersistInfo(this.barMdiChildrenListItem, true)});
            this.windowBarItem.Name = "windowBarItem";
            // 
            // btnTile
            // 
            this.btnTile.Caption = "&Tile";
            this.btnTile.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnTile.Id = 2;
            this.btnTile.Name = "btnTile";
            this.btnTile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnTile_ItemClick);
            // 
            // btnCascade
            // 
            this.btnCascade.Caption = "&Cascade";
            this.btnCascade.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnCascade.Id = 3;
            this.btnCascade.Name = "btnCascade";
            this.btnCascade.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnCascade_ItemClick);
            // 
            // btnCloseall
            // 
            this.btnCloseall.Caption = "Close &all";
            this.btnCloseall.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnCloseall.Id = 4;
            this.btnCloseall.Name = "btnCloseall";
            this.btnCloseall.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnCloseall_ItemClick);
            // 
            // barMdiChildrenListItem
            // 
            this.barMdiChildrenListItem.Caption = "MDI Children";
            this.barMdiChildrenListItem.Id = 15;
            this.barMdiChildrenListItem.Name = "barMdiChildrenListItem";
            // 
            // helpBarItem
            // 
            this.helpBarItem.Caption = "Help";
            this.helpBarItem.CategoryGuid = new System.Guid("759db7ca-410d-40f4-aebc-e15a1411f8ef");
            this.helpBarItem.Id = 5;
            this.helpBarItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnContents),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnBOFlibraryhelp),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnBAontheweb, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnCheckforupdates),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnRegisternow, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnAbout)});
            this.helpBarItem.Name = "helpBarItem";
            // 
            // btnContents
            // 
            this.btnContents.Caption = "Contents";
            this.btnContents.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnContents.Id = 6;
            this.btnContents.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F1);
            this.btnContents.Name = "btnContents";
            this.btnContents.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnContents_ItemClick);
            // 
            // btnBOFlibraryhelp
            // 
            this.btnBOFlibraryhelp.Caption = "BOF library help";
            this.btnBOFlibraryhelp.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnBOFlibraryhelp.Id = 7;
            this.btnBOFlibraryhelp.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F1 | System.Windows.Forms.Keys.Shift);
            this.btnBOFlibraryhelp.Name = "btnBOFlibraryhelp";
            this.btnBOFlibraryhelp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnBOFlibraryhelp_ItemClick);
            // 
            // btnBAontheweb
            // 
            this.btnBAontheweb.Caption = "XXX on the web";
            this.btnBAontheweb.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnBAontheweb.Id = 8;
            this.btnBAontheweb.Name = "btnBAontheweb";
            this.btnBAontheweb.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnBAontheweb_ItemClick);
            // 
            // btnCheckforupdates
            // 
            this.btnCheckforupdates.Caption = "Check for updates";
            this.btnCheckforupdates.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnCheckforupdates.Id = 9;
            this.btnCheckforupdates.Name = "btnCheckforupdates";
            this.btnCheckforupdates.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnCheckforupdates_ItemClick);
            // 
            // btnRegisternow
            // 
            this.btnRegisternow.Caption = "Register now…";
            this.btnRegisternow.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnRegisternow.Id = 10;
            this.btnRegisternow.Name = "btnRegisternow";
            this.btnRegisternow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnRegisternow_ItemClick);
            // 
            // btnAbout
            // 
            this.btnAbout.Caption = "About";
            this.btnAbout.CategoryGuid = new System.Guid("2de7a677-1502-4118-a7a6-69ea47475829");
            this.btnAbout.Id = 11;
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnAbout_ItemClick);
            // 
            // taskBar
            // 
            this.taskBar.BarName = "Task bar";
            this.taskBar.DockCol = 0;
            this.taskBar.DockRow = 1;
            this.taskBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.taskBar.FloatLocation = new System.Drawing.Point(330, 613);
            this.taskBar.OptionsBar.AllowQuickCustomization = false;
            this.taskBar.OptionsBar.DisableCustomization = true;
            this.taskBar.OptionsBar.MultiLine = true;
            this.taskBar.OptionsBar.RotateWhenVertical = false;
            this.taskBar.OptionsBar.UseWholeRow = true;
            this.taskBar.Text = "Task bar";
            // 
            // statusToolBar
            // 
            this.statusToolBar.BarName = "Status bar";
            this.statusToolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.statusToolBar.DockCol = 0;
            this.statusToolBar.DockRow = 0;
            this.statusToolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.statusToolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.statusBarTextItem)});
            this.statusToolBar.OptionsBar.AllowQuickCustomization = false;
            this.statusToolBar.OptionsBar.DrawDragBorder = false;
            this.statusToolBar.OptionsBar.DrawSizeGrip = true;
            this.statusToolBar.OptionsBar.UseWholeRow = true;
            this.statusToolBar.Text = "Status bar";
            // 
            // statusBarTextItem
            // 
            this.statusBarTextItem.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.statusBarTextItem.Caption = "statusBarTextItem";
            this.statusBarTextItem.Id = 13;
            this.statusBarTextItem.Name = "statusBarTextItem";
            this.statusBarTextItem.TextAlignment = System.Drawing.StringAlignment.Near;
            this.statusBarTextItem.Width = 32;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(592, 21);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 395);
            this.barDockControlBottom.Size = new System.Drawing.Size(592, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 49);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 346);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(592, 49);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 346);
            // 
            // DMSGUIMainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(592, 461);
            this.Controls.Add(this.taskToolBar);
            this.Controls.Add(this.shortcutToolBar);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu;
            this.Name = "DMSGUIMainForm";
            this.Text = "Main Form";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DMSGUIMainForm_Closing);
            this.MdiChildActivate += new System.EventHandler(this.DMSGUIMainForm_MdiChildActivate);
            this.Load += new System.EventHandler(this.DMSGUIMainForm_Load);
            this.Activated += new System.EventHandler(this.DMSGUIMainForm_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
		private void Localize()
		{
            // The standard menu items and their bar counterparts read the same keys, so both sets
            // of controls show identical localized captions whichever one is visible.
            helpItem.Text = Service.NLSManager["DMSGUIMainForm.helpItem.Text"];
            helpContentsItem.Text = Service.NLSManager["DMSGUIMainForm.helpContentsItem.Text"];
            helpBOFItem.Text = Service.NLSManager["DMSGUIMainForm.helpBOFItem.Text"];
            onTheWebItem.Text = Service.NLSManager["DMSGUIMainForm.onTheWebItem.Text"];
            checkUpdatesItem.Text = Service.NLSManager["DMSGUIMainForm.checkUpdatesItem.Text"];
            registerNowItem.Text = Service.NLSManager["DMSGUIMainForm.registerNowItem.Text"];
            aboutItem.Text = Service.NLSManager["DMSGUIMainForm.aboutItem.Text"];
            helpBarItem.Caption = Service.NLSManager["DMSGUIMainForm.helpItem.Text"];
            btnContents.Caption = Service.NLSManager["DMSGUIMainForm.helpContentsItem.Text"];
            btnBOFlibraryhelp.Caption = Service.NLSManager["DMSGUIMainForm.helpBOFItem.Text"];
            btnBAontheweb.Caption = Service.NLSManager["DMSGUIMainForm.onTheWebItem.Text"];
            btnCheckforupdates.Caption = Service.NLSManager["DMSGUIMainForm.checkUpdatesItem.Text"];
            btnRegisternow.Caption = Service.NLSManager["DMSGUIMainForm.registerNowItem.Text"];
            btnAbout.Caption = Service.NLSManager["DMSGUIMainForm.aboutItem.Text"];
		}

		private void tileMenuItem_Click(object sender, System.EventArgs e)
		{
			this.LayoutMdi(MdiLayout.TileHorizontal);
		}

		private void cascadeMenuItem_Click(object sender, System.EventArgs e)
		{
			this.LayoutMdi(MdiLayout.Cascade);
		}

		private void closeAllMenuItem_Click(object sender, System.EventArgs e)
		{
			CloseAll();
		}

		private void DMSGUIMainForm_MdiChildActivate(object sender, System.EventArgs e)
		{
			// ActiveMdiChild is null once the last child closes; AddActiveMdiFormToolBarButton
			// then returns -1 and no button state changes.
			int index = _ActiveMdiForms.IndexOf(this.ActiveMdiChild);
			if(index == -1)
			{
				// A child is registered the first time it is activated rather than when it is
				// created, so forms never activated have no task button.
				index = AddActiveMdiFormToolBarButton(this.ActiveMdiChild);
			}
			if(index != -1)
			{
				// The same index addresses both task controls, which relies on the two lists being
				// kept in step with _ActiveMdiForms.
				SetMdiFormToolBarButtonState(this.taskToolBar.Buttons[index], true);
				SetMdiFormToolBarButtonItemState((DevExpress.XtraBars.BarButtonItem)taskBar.ItemLinks[index].Item, true);
			}
		}

		/// <summary>
		/// Appends to _ActiveMdiForms, the task toolbar and the task bar together and returns the
		/// new toolbar position, which equals the form's list position while the lists stay
		/// aligned.
		/// </summary>
		private int AddActiveMdiFormToolBarButton(Form mdiChild)
		{
			if(mdiChild != null)
			{
				_ActiveMdiForms.Add(mdiChild);

				ToolBarButton newButton = new ToolBarButton();
				newButton.Text = mdiChild.Text;
				newButton.Style = ToolBarButtonStyle.ToggleButton;
				
				DevExpress.XtraBars.BarButtonItem taskBarItem = new DevExpress.XtraBars.BarButtonItem();
				taskBarItem.Caption = mdiChild.Text;
				taskBarItem.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
				taskBarItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
				taskBarItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(taskBarItem_ItemClick);

				if(mdiChild.Icon != null)
				{
					// The icon is appended to taskImageList, which is also the bar manager's image
					// list, so one image index serves both the toolbar button and the bar item;
					// Tag keeps a copy of that index.
					taskImageList.Images.Add(mdiChild.Icon.ToBitmap());
					newButton.ImageIndex = taskImageList.Images.Count -1;
					newButton.Tag = newButton.ImageIndex;
					taskBarItem.ImageIndex = taskImageList.Images.Count -1;
					taskBarItem.Tag = taskBarItem.ImageIndex;
				}
				// These handlers keep the task entries in sync: Closed removes them and
				// TextChanged refreshes their captions.
				mdiChild.Closed += new EventHandler(mdiChild_Closed);
				mdiChild.TextChanged +=new EventHandler(mdiChild_TextChanged);
				taskBar.AddItem(taskBarItem);
				return this.taskToolBar.Buttons.Add(newButton);
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Gives the task toolbar radio behaviour: every button is released first, then only the
		/// requested one takes pushState.
		/// </summary>
		private void SetMdiFormToolBarButtonState(ToolBarButton b, bool pushState)
		{
			foreach(ToolBarButton button in this.taskToolBar.Buttons)
			{
				button.Pushed = false;
			}
			b.Pushed = pushState;
		}
		private void SetMdiFormToolBarButtonItemState(DevExpress.XtraBars.BarButtonItem b, bool pushState)
		{
			// Same radio behaviour for the DevExpress task bar, releasing every checkable item
			// before setting Down on the chosen one.
			for(int i = 0; i < taskBar.ItemLinks.Count; i++)
			{
				if(taskBar.ItemLinks[i].Item as DevExpress.XtraBars.BarButtonItem != null)
					((taskBar.ItemLinks[i].Item as DevExpress.XtraBars.BarButtonItem) as DevExpress.XtraBars.BarButtonItem).Down = false;
			}
			b.Down = pushState;
		}

		/// <summary>
		/// Removes a closed child's task entries and its shared image. Example: buttons using
		/// images 0, 1 and 2; deleting the one with image 1 lowers the third to 1 before image 1 is
		/// removed, so later buttons still point at their own icons.
		/// </summary>
		private void DeleteMdiFormToolbarButton(Form mdiChild)
		{
			int index = _ActiveMdiForms.IndexOf(mdiChild);
			if(index != -1)
			{
				if(index < this.taskToolBar.Buttons.Count)
				{
					try
					{
						// Image indexes are shifted before RemoveAt so the loop still sees the
						// removed button's old index and leaves it unchanged.
						int imageIndex = this.taskToolBar.Buttons[index].ImageIndex;
						for( int i = 0; i < this.TaskToolBar.Buttons.Count; i ++ )
						{
							if ( this.TaskToolBar.Buttons[i].ImageIndex > imageIndex ) this.TaskToolBar.Buttons[i].ImageIndex--;
						}
						this.taskToolBar.Buttons.RemoveAt(index);
						taskImageList.Images.RemoveAt(imageIndex);
					}
					catch
					{
					}
				}
				if(index < taskBar.ItemLinks.Count)
				{
					try
					{
						// The image itself was already removed from the shared list above, so here
						// only the bar items' indexes are lowered to match.
						int imageIndex = taskBar.ItemLinks[index].Item.ImageIndex;
                        for (int i = 0; i < taskBar.ItemLinks.Count; i++)
						{
							if ( taskBar.ItemLinks[i].Item.ImageIndex > imageIndex ) taskBar.ItemLinks[i].Item.ImageIndex--;
						}
						taskBar.ItemLinks.RemoveAt(index);
					}
					catch
					{
					}
				}
				// The empty catch blocks let this removal and the handler detachment run even if a
				// toolbar step throws.
				this._ActiveMdiForms.RemoveAt(index);
				// Removing with a new delegate works because delegates compare equal when target
				// and method match.
				mdiChild.Closed -= new EventHandler(mdiChild_Closed);
                mdiChild.TextChanged -= new EventHandler(mdiChild_TextChanged);
			}
		}

		private void mdiChild_Closed(object sender, EventArgs e)
		{
			DeleteMdiFormToolbarButton(sender as Form);
		}

		private void taskToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			int i = taskToolBar.Buttons.IndexOf(e.Button);
			if(i < _ActiveMdiForms.Count)
			{
				(_ActiveMdiForms[i] as Form).Activate();
			}
			// Clicking a toggle button flips it; forcing Pushed back to true keeps the selected
			// window's button down, and Activate triggers MdiChildActivate, which releases the
			// others.
			e.Button.Pushed = true;
		}

		private void taskBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			int i = taskBar.ItemLinks.IndexOf(e.Link);
			if(i < _ActiveMdiForms.Count)
			{
                (_ActiveMdiForms[i] as Form).Activate();
            }

            // Same as the toolbar case: a check item would otherwise untoggle when its already
            // active window is clicked again.
            if (e.Item as DevExpress.XtraBars.BarButtonItem != null)
				(e.Item as DevExpress.XtraBars.BarButtonItem).Down = true;
		}
		public DMSGUIService Service
		{
			get{return _Service;}
            set 
            {
                _Service = value;
                // Choosing the DevExpress bars hides the classic menu, status bar and both
                // toolbars, and lets the service decide whether users may rearrange bars; choosing
                // standard controls hides every bar instead.
                if (!_Service.UseStandardControls)
                {
                    this.Menu = null;
                    this.statusBar.Visible = false;
                    this.taskToolBar.Visible = false;
                    this.shortcutToolBar.Visible = false;

                    this.barManager1.AllowCustomization = _Service.UseToolbarCustomization;
                    this.barManager1.AllowQuickCustomization = _Service.UseToolbarCustomization;
                }
                else
                {
                    for (int i = 0; i < barManager1.Bars.Count; i++)
                    {
                        this.barManager1.Bars[i].Visible = false;
                    }
                }
            }
		}
		public MainMenu MainMenu
		{
			get{return mainMenu;}
		}

		public ToolBar ShortcutToolBar
		{
			get{return this.shortcutToolBar;}
		}

		public ToolBar TaskToolBar
		{
			get{return this.taskToolBar;}
		}

		public string StatusBarText
		{
			get
			{
                // The getter reads only the bar caption, while the setter writes both the bar item
                // and the first standard status panel so either status display shows the same
                // text.
                return statusBarTextItem.Caption;
			}
			set
			{
                statusBarTextItem.Caption = value;
                statusBar.Panels[0].Text = value;
			}
		}

		/// <summary>
		/// Searches only top-level items, by exact text, and returns null when none matches.
		/// </summary>
		public MenuItem FindMenuItem(string text)
		{
			for(int i = 0; i < MainMenu.MenuItems.Count; i ++)
			{
				if(MainMenu.MenuItems[i].Text == text)
				{
					return MainMenu.MenuItems[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null both when no top-level link has the caption and when the match is a submenu
		/// rather than a button.
		/// </summary>
		public DevExpress.XtraBars.BarButtonItem FindMenuBar(string text)
		{
            for (int i = 0; i < MainMenuBar.ItemLinks.Count; i++)
			{
                if (MainMenuBar.ItemLinks[i].Item.Caption == text)
				{
                    return (MainMenuBar.ItemLinks[i].Item as DevExpress.XtraBars.BarButtonItem);
				}
			}
			return null;
		}

		public void CloseAll()
		{
			// MdiChildren returns an array, so closing forms, which fires Closed and removes their
			// task entries, does not disturb this loop; a failure on one form is reported and the
			// rest are still closed.
			foreach(Form childForm in this.MdiChildren)
			{
				try
				{
					childForm.Close();
				}
				catch(Exception exception)
				{
					MessageBox.Show(this, exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Expects the shortcut toolbar and bar state to be empty or already cleared, as
		/// RecreateMenus does; calling it again without that would append duplicate shortcuts.
		/// </summary>
		public void CreateCommandArrayGUI(IList commands)
		{
            MainMenuBar.ItemLinks.Clear();
            MainMenuBar.ClearLinks();
            MainMenuBar.LinksPersistInfo.Clear();

			CreateCommandArrayGUIMenu(commands, null);

            // Bar items are created between BeginInit and EndInit so the bar manager applies them
            // in one batch.
            this.barManager1.BeginInit();
            CreateCommandArrayGUIBar(commands, null);
            this.barManager1.EndInit();
			
			// Runs after the tree is built so a submenu whose commands were all refused by
			// permission checks ends up disabled.
			for(int i = 0; i < this.MainMenu.MenuItems.Count; i ++)
			{
				DisableEmptyMenus(this.MainMenu.MenuItems[i]);
			}
			windowMenuItem.Index = mainMenu.MenuItems.Count -1;
			helpItem.Index = mainMenu.MenuItems.Count -1;
			// The classic shortcut toolbar only appears when the command tree produced at least
			// one button and standard controls are in use.
			ShortcutToolBar.Visible = ShortcutToolBar.Buttons.Count > 0 && Service.UseStandardControls;

            // The Window and Help submenus are re-added last so they sit after all command menus
            // on the main bar.
            MainMenuBar.ItemLinks.Add(windowBarItem);
            MainMenuBar.ItemLinks.Add(helpBarItem);
			// Saved layout is applied only after every command item exists, because the layout
			// refers to those items.
			RestoreToolbars();
		}

        public void RecreateMenus()
        {
            // Task bar items for open windows are kept aside because barManager1.Items.Clear below
            // would drop them; they are re-added after the rebuild.
            ArrayList allFormButtons = new ArrayList();
            for(int i = 0; i < taskBar.ItemLinks.Count; i++)
            {
                allFormButtons.Add(taskBar.ItemLinks[i].Item);
            }

            _LastShotcutBar = null;
            for (int i = 0; i < _ShortCurBars.Count; i++)
            {
                (_ShortCurBars[i] as Bar).ItemLinks.Clear();
                barManager1.Bars.RemoveAt(barManager1.Bars.IndexOf(_ShortCurBars[i] as Bar));
            }
             _ShortCurBars.Clear();
            // Shortcut bar state is reset so the next build starts a fresh first bar at dock
            // column 0.
            _BarItemID = 100;

            MainMenuBar.ItemLinks.Clear();
            MainMenuBar.ClearLinks();
            MainMenuBar.LinksPersistInfo.Clear();

            taskBar.ItemLinks.Clear();
            
            barManager1.Items.Clear();
            // Restores the designer-created items that Clear removed, since the Window and Help
            // submenus are rebuilt from them.
            barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.windowBarItem,
            this.btnTile,
            this.btnCascade,
            this.btnCloseall,
            this.helpBarItem,
            this.btnContents,
            this.btnBOFlibraryhelp,
            this.btnBAontheweb,
            this.btnCheckforupdates,
            this.btnRegisternow,
            this.btnAbout,
            this.statusBarTextItem,
            this.barMdiChildrenListItem});

            MainMenu newMenu = new MainMenu();
            // The Window and Help items are taken off the old menu before they are placed in the
            // new one, and Help loses any command children added to it earlier.
            this.mainMenu.MenuItems.Remove(this.windowMenuItem);
            this.mainMenu.MenuItems.Remove(this.helpItem);
            this.helpItem.MenuItems.Clear();
            this.helpItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.helpContentsItem,
            this.helpBOFItem,
            this.menuItem3,
            this.onTheWebItem,
            this.checkUpdatesItem,
            this.menuItem6,
            this.registerNowItem,
            this.aboutItem});
            newMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.windowMenuItem,
            this.helpItem});
            // The form's menu is detached while the new one is filled and reattached only when
            // standard controls are in use.
            this.Menu = null;
            this.mainMenu = newMenu;

            this.ShortcutToolBar.Buttons.Clear();
            // Clearing images along with buttons lets CreateCommandGUIMenu number shortcut icons
            // from zero again.
            this.shortcutImageList.Images.Clear();

            this.helpBarItem.ItemLinks.Add(this.btnContents);
            this.helpBarItem.ItemLinks.Add(this.btnBOFlibraryhelp);
            this.helpBarItem.ItemLinks.Add(this.btnBAontheweb).BeginGroup = true;
            this.helpBarItem.ItemLinks.Add(this.btnCheckforupdates);
            this.helpBarItem.ItemLinks.Add(this.btnRegisternow).BeginGroup = true;
            this.helpBarItem.ItemLinks.Add(this.btnAbout);

            this.windowBarItem.ItemLinks.Add(this.btnTile);
            this.windowBarItem.ItemLinks.Add(this.btnCascade);
            this.windowBarItem.ItemLinks.Add(this.btnCloseall);
            this.windowBarItem.ItemLinks.Add(this.barMdiChildrenListItem).BeginGroup = true;

            if (_Service.UseStandardControls)
                this.Menu = newMenu;
            this.CreateCommandArrayGUI(Service.Commands);

            // Open-window buttons go back into the manager and the task bar in their old order,
            // keeping indexes aligned with _ActiveMdiForms.
            for (int i = 0; i < allFormButtons.Count; i++)
            {
                barManager1.Items.Add(allFormButtons[i] as BarItem);
                taskBar.AddItem(allFormButtons[i] as BarItem);
            }
        }

		/// <summary>
		/// Reads the commands hash stored on last close; a missing key gives 0. The saved bar
		/// layout is restored only if customization is on, bars are in use and the hash equals the
		/// current command set, so a layout saved for different commands is not applied.
		/// </summary>
		private void RestoreToolbars()
		{
			try
			{
				Microsoft.Win32.RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", false);
				rKey = rKey.OpenSubKey("DM Automation", false);
				if(rKey != null)
					rKey = rKey.OpenSubKey("Business Applications Architect", false);
				if(rKey != null)
					rKey = rKey.OpenSubKey(Service.DMSService.BOFService.Configuration.ApplicationName, false);
				if(rKey != null)
					rKey = rKey.OpenSubKey("Main Form", false);

				int hashCode = rKey == null ? 0 : Convert.ToInt32(rKey.GetValue("CommandsHashCode", 0));
				if(rKey != null)
					rKey.Close();
				if(_Service.UseToolbarCustomization && !Service.UseStandardControls && hashCode == this.Service.GetCommandsHashCode())
				{
					barManager1.RestoreFromRegistry("Software\\DM Automation\\Business Applications Architect\\" + 
						Service.ActiveDataSource.Description + "\\Main Form\\");
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Recurses to the leaves first, then enables a submenu only if it has at least one child.
		/// Example: a menu holding only an empty submenu gets that submenu disabled but stays
		/// enabled itself, because the count includes disabled children.
		/// </summary>
		private void DisableEmptyMenus(object menuItem)
		{
			if(menuItem is MenuItemEx && (menuItem as MenuItemEx).Command.CommandType == CommandType.Menu)
			{
				MenuItemEx menu = (MenuItemEx)menuItem;
				for(int i = 0; i < menu.MenuItems.Count; i ++)
				{
					DisableEmptyMenus(menu.MenuItems[i]);
				}
				menu.Enabled = menu.MenuItems.Count > 0;
			}
			else if (menuItem is DevExpress.XtraBars.BarButtonItem && ((menuItem as DevExpress.XtraBars.BarButtonItem).Tag as AbstractCommand).CommandType == CommandType.Menu)
			{
                DevExpress.XtraBars.BarButtonItem menu = (DevExpress.XtraBars.BarButtonItem)menuItem;
                for (int i = 0; i < menu.Links.Count; i++)
				{
                    DisableEmptyMenus(menu.Links[i].Item);
				}
                menu.Enabled = menu.Links.Count > 0;
            }
		}

		/// <summary>
		/// Builds one menu level, recursing into children with the item just created as their
		/// parent. If this level set needToolBarSeparator by adding two or more shortcut buttons, a
		/// separator follows them; buttonCount is then reset, which also resets the count for the
		/// enclosing level.
		/// </summary>
		private void CreateCommandArrayGUIMenu(IList commands, MenuItem parentMenuItem)
		{
			for(int i = 0; i < commands.Count; i ++)
			{
				MenuItem menuItem = CreateCommandGUIMenu(commands[i] as AbstractCommand, parentMenuItem);
				if((commands[i] as AbstractCommand).Children.Count > 0)
				{
					CreateCommandArrayGUIMenu((commands[i] as AbstractCommand).Children, menuItem);
				}
			}
			if(needToolBarSeparator)
			{
				ToolBarButton buttonSeparator = new ToolBarButton();
				buttonSeparator.Style = ToolBarButtonStyle.Separator;
				this.ShortcutToolBar.Buttons.Add(buttonSeparator);
				needToolBarSeparator = false;
			}
			buttonCount = 0;
		}

		private MenuItem CreateCommandGUIMenu(AbstractCommand command, MenuItem parentMenuItem)
		{
			// Either Help caption, at the top level only, maps onto the built-in Help menu, so its
			// children are appended beneath it instead of creating a second Help menu.
			if(command.Caption == "Help" || command.Caption == "Помощь")
			{
				if(parentMenuItem == null)
				{
					return this.helpItem;
				}
			}
			// Only executable commands are checked against the current user's permission; menus
			// are always created and may later be disabled as empty.
			if(command.CommandType == CommandType.Command)
			{
				string userName = Service.DMSService.BOFService.SecurityInformation.UserName;
				BusinessObjectPermission perm = 
					Service.DMSService.BOFService.PermissionManager.GetPermission("SYSTEM_FUNCTIONS", userName, command.Name);
				if(!perm.CanExecute)
				{
					return null;
				}
			}
			MenuItem newMenuItem = new MenuItemEx(command);
			if(parentMenuItem == null)
			{
				// Top-level items are added with OwnerDraw off; nested items keep whatever
				// MenuItemEx sets.
				newMenuItem.OwnerDraw = false;
				MainMenu.MenuItems.Add(newMenuItem);
			}
			else
			{
				parentMenuItem.MenuItems.Add(newMenuItem);
			}
			if(command.ShowOnToolbar)
			{
				ToolBarButton newToolBarButton = new ToolBarButton();
				newToolBarButton.ToolTipText = command.Caption;
				// The button stores its menu item so shortcutToolBar_ButtonClick can run the
				// command through PerformClick.
				newToolBarButton.Tag = newMenuItem;
				if(command.Icon != null)
				{
					ShortcutToolBar.ImageList.Images.Add(command.Icon);
					// A null icon gives ImageIndex -1, a text-less button that shows only its
					// tooltip.
					newToolBarButton.ImageIndex = ShortcutToolBar.ImageList.Images.Count -1;
				}
				else
				{
					newToolBarButton.ImageIndex = -1;
				}
				ShortcutToolBar.Buttons.Add(newToolBarButton);
				buttonCount ++;
				// Marks that this level holds a group of two or more shortcuts, which the end of
				// CreateCommandArrayGUIMenu closes with a separator.
				if(buttonCount > 1)
				{
					needToolBarSeparator = true;
				}
			}
			return newMenuItem;
		}
		
        /// <summary>
        /// Mirrors the menu builder for DevExpress bars; a level ending with more than one shortcut
        /// sets needToolBarSeparator so the next shortcut starts a new bar instead of a separator.
        /// </summary>
        private void CreateCommandArrayGUIBar(IList commands, DevExpress.XtraBars.BarSubItem parentMenuItem)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                DevExpress.XtraBars.BarItem barItem = CreateCommandGUIBar(commands[i] as AbstractCommand, parentMenuItem);
                if ((commands[i] as AbstractCommand).Children.Count > 0)
                {
                    CreateCommandArrayGUIBar((commands[i] as AbstractCommand).Children, barItem as DevExpress.XtraBars.BarSubItem);
                }
            }
            if (buttonCount > 1)
            {
                needToolBarSeparator = true;
            }
        }

        /// <summary>
        /// Every shortcut bar created during a build, kept so RecreateMenus can take them off the
        /// bar manager.
        /// </summary>
        private ArrayList _ShortCurBars;
        /// <summary>
        /// The bar currently receiving shortcut items; null means the next shortcut creates a bar.
        /// </summary>
        DevExpress.XtraBars.Bar _LastShotcutBar = null;
		private int _BarItemID = 100;
        /// <summary>
        /// Returns the built-in Help submenu for a top-level Help command, null when permission is
        /// refused, otherwise a new submenu (for commands with children) or button, linked under
        /// its parent or the main bar.
        /// </summary>
        private DevExpress.XtraBars.BarItem CreateCommandGUIBar(AbstractCommand command, DevExpress.XtraBars.BarSubItem parentMenuItem)
        {
            if (command.Caption == "Help" || command.Caption == "Помощь")
            {
                if (parentMenuItem == null)
                {
                    return this.helpBarItem;
                }
            }
            if (command.CommandType == CommandType.Command)
            {
                string userName = Service.DMSService.BOFService.SecurityInformation.UserName;
                BusinessObjectPermission perm =
                    Service.DMSService.BOFService.PermissionManager.GetPermission("SYSTEM_FUNCTIONS", userName, command.Name);
                if (!perm.CanExecute)
                {
                    return null;
                }
            }
            DevExpress.XtraBars.BarItem newBarItem;
            if (command.Children != null && command.Children.Count != 0)
            {
                newBarItem = new DevExpress.XtraBars.BarSubItem();
                newBarItem.Category = this.barManager1.Categories["Built-in Menus"];
            }
            else
            {
                newBarItem = new DevExpress.XtraBars.BarButtonItem();
                (newBarItem as DevExpress.XtraBars.BarButtonItem).Glyph = command.Icon;
                (newBarItem as DevExpress.XtraBars.BarButtonItem).ItemClick +=new DevExpress.XtraBars.ItemClickEventHandler(MenuItem_ItemClick);
                newBarItem.Category = this.barManager1.Categories["Commands"];
                newBarItem.Hint = command.Caption;
            }
            newBarItem.Caption = command.Caption;
            newBarItem.Tag = command;
            newBarItem.Name = command.Name;
            // The Id comes from the command's unique name rather than a counter, so rebuilding the
            // same commands in one run yields the same Ids.
            newBarItem.Id = command.UniqueName.GetHashCode();
            this.barManager1.Items.Add(newBarItem);
            if (parentMenuItem == null)
            {
                this.MainMenuBar.ItemLinks.Add(newBarItem);
            }
            else
            {
                parentMenuItem.ItemLinks.Add(newBarItem);
            }
            if (command.ShowOnToolbar)
            {
                // Example: a level with shortcuts x and y puts both on one bar and leaves
                // buttonCount at 2, so the loop sets needToolBarSeparator and the next shortcut
                // opens a second bar at dock column 1.
                if (this.needToolBarSeparator || _LastShotcutBar == null)
                {
                    _LastShotcutBar = new DevExpress.XtraBars.Bar();
                    _LastShotcutBar.Manager = barManager1;
                    _LastShotcutBar.DockStyle = BarDockStyle.Top;
                    _LastShotcutBar.DockRow = 1;
                    // ArrayList.Add returns the new position, so successive shortcut bars sit side
                    // by side in dock row 1 at columns 0, 1, 2 and so on.
                    _LastShotcutBar.DockCol = _ShortCurBars.Add(_LastShotcutBar);
                    _LastShotcutBar.Offset = _LastShotcutBar.DockCol;
                    
                    if (parentMenuItem != null)
                    {
                        // A bar opened inside a submenu takes that submenu's command caption and
                        // name; top-level shortcuts share a generic bar.
                        AbstractCommand c = (AbstractCommand)parentMenuItem.Tag;
                        _LastShotcutBar.Text = c.Caption;
                        _LastShotcutBar.BarName = c.Name;
                    }
                    else
                    {
                        _LastShotcutBar.Text = "Short Cuts";
                        _LastShotcutBar.BarName = "ShortCuts";
                    }
                    needToolBarSeparator = false;
                    buttonCount = 0;
                }
                _LastShotcutBar.ItemLinks.Add(newBarItem);
                buttonCount ++;
            }
            return newBarItem;
        }

        /// <summary>
        /// Pre-increments, so the first value after the reset to 100 in RecreateMenus is 101.
        /// </summary>
        private int GenerateNewBarItemID()
        {
            this._BarItemID++;
            return _BarItemID;
        }

		private void shortcutToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button.Tag != null && e.Button.Tag is MenuItem)
			{
				(e.Button.Tag as MenuItem).PerformClick();
			}
		}

		/// <summary>
		/// Shortcut counter and group flag shared by the menu and bar builders; each builder reads
		/// and resets them, so the two passes must run one after the other, not interleaved.
		/// </summary>
		private int buttonCount = 0;
		private bool needToolBarSeparator = false;

		private void DMSGUIMainForm_Load(object sender, System.EventArgs e)
		{
			// Captions are localized here, after Service has been assigned, and the first trial
			// check follows two seconds later.
			Localize();
			trialTimer.Enabled = true;
		}

		private void mdiChild_TextChanged(object sender, System.EventArgs e)
		{
			int index = _ActiveMdiForms.IndexOf(sender as Form);
			if(index != -1)
			{
                // Only the control set in use gets the new caption; the hidden set keeps the old
                // text.
                if (Service.UseStandardControls)
                {
                    if (index < taskToolBar.Buttons.Count)
                    {
                        try
                        {
                            taskToolBar.Buttons[index].Text = (sender as Form).Text;
                        }
                        catch
                        {
                        }
                    }
                }
				else if(index < taskBar.ItemLinks.Count)
				{
					try
					{
                        taskBar.ItemLinks[index].Item.Caption = (sender as Form).Text;
                    }
					catch
					{
					}
				}
			}
		}

		private void DMSGUIMainForm_Activated(object sender, System.EventArgs e)
		{
			// Each time this window gains focus it makes its own service the default for
			// TableMaster.
			TableMaster.DefaultService = Service.DMSService.BOFService;
		}
		/// <summary>
		/// The help, web, registration and about actions below each report any failure in
		/// ExceptionForm with a localized error title instead of letting it escape the menu
		/// handler.
		/// </summary>
		private void About()
		{
			try
			{
				AboutForm dialog = new AboutForm();
				dialog.Execute(this, Service);
			}
			catch(Exception pException)
			{
				ExceptionForm.ShowException(pException, this.Service.NLSManager["nls_Error"]);
			}
		}

		private void ShowHelpBOF()
		{
			try
			{
				// The help file path is built from the service's base directory, so it depends on
				// that directory holding the named file.
				Help.ShowHelp(this, Service.ServiceBaseDirectory + @"\Business Objects Framework.chm");
			}
			catch(Exception pException)
			{
				ExceptionForm.ShowException(pException, this.Service.NLSManager["nls_Error"]);
			}
		}

		private void RegisterProgram()
		{
			try
			{
				RegisterProductForm dialog = new RegisterProductForm(_Service);
                dialog.ShowDialog(this);
			}
			catch(Exception pException)
			{
				ExceptionForm.ShowException(pException, this.Service.NLSManager["nls_Error"]);
			}
		}

		private void ShowWeb()
		{
			try
			{
				string pstrURL = @"http://www.vendor.example";
				// Opens the address with the system's default handler for it.
				System.Diagnostics.Process.Start(pstrURL);
			}
			catch(Exception pException)
			{
				ExceptionForm.ShowException(pException, this.Service.NLSManager["nls_Error"]);
			}
		}

		private void ShowUpdates()
		{
			try
			{
				string pstrURL = @"http://www.vendor.example/download.asp";
				System.Diagnostics.Process.Start(pstrURL);
			}
			catch(Exception pException)
			{
				ExceptionForm.ShowException(pException, this.Service.NLSManager["nls_Error"]);
			}
		}

		private void ShowHelpContents()
		{
			try
			{
				Help.ShowHelp(this, Service.ServiceBaseDirectory + @"\BA Architect help.chm");
			}
			catch(Exception pException)
			{
				ExceptionForm.ShowException(pException, this.Service.NLSManager["nls_Error"]);
			}
		}

		private void trialTimer_Tick(object sender, System.EventArgs e)
		{
			// While the trial is not valid the timer is stopped during the modal registration
			// dialog so ticks do not pile up, then restarted at 600000 ms, one reminder every ten
			// minutes; once valid it stops for good.
			if (this.Service.TrialStatus != DMSTrialLicenseStatus.Valid)
			{
				trialTimer.Enabled = false;
				registerNowItem_Click(this, EventArgs.Empty);
				trialTimer.Interval = 600000;
				trialTimer.Enabled = true;
			}
			else
			{
				trialTimer.Enabled = false;
			}
		}

		private void helpBOFItem_Click(object sender, System.EventArgs e)
		{
			ShowHelpBOF();
		}

		private void aboutItem_Click(object sender, System.EventArgs e)
		{
			About();
		}

		private void registerNowItem_Click(object sender, System.EventArgs e)
		{
			RegisterProgram();
		}

		private void onTheWebItem_Click(object sender, System.EventArgs e)
		{
			ShowWeb();
		}

		private void checkUpdatesItem_Click(object sender, System.EventArgs e)
		{
			ShowUpdates();
		}

		private void helpContentsItem_Click(object sender, System.EventArgs e)
		{
			ShowHelpContents();
		}

        private void MenuItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The bar item's Tag holds its command; clicks on submenu-type commands only open them
            // and never execute.
            AbstractCommand command = (AbstractCommand)e.Item.Tag;
            if (command != null && command.CommandType != CommandType.Menu)
            {
                command.Execute();
            }
        }

        private void btnAbout_ItemClick(object sender, ItemClickEventArgs e)
        {
            About();
        }

        private void btnContents_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowHelpContents();
        }

        private void btnBOFlibraryhelp_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowHelpBOF();
        }

        private void btnBAontheweb_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowWeb();
        }

        private void btnCheckforupdates_ItemClick(object sender, ItemClickEventArgs e)
        {
            ShowUpdates();
        }

        private void btnRegisternow_ItemClick(object sender, ItemClickEventArgs e)
        {
            RegisterProgram();
        }

        private void btnTile_ItemClick(object sender, ItemClickEventArgs e)
        {
			this.LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void btnCascade_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.LayoutMdi(MdiLayout.Cascade);
        }

        private void btnCloseall_ItemClick(object sender, ItemClickEventArgs e)
        {
            CloseAll();
        }

        /// <summary>
        /// Saves the bar layout when customization is on, then records the current commands hash so
        /// RestoreToolbars can tell on the next start whether that layout still fits; registry
        /// errors are ignored and closing is never cancelled.
        /// </summary>
        private void DMSGUIMainForm_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (!_Service.UseStandardControls && _Service.UseToolbarCustomization)
                {
                    this.barManager1.SaveToRegistry("Software\\DM Automation\\Business Applications Architect\\" + 
                        Service.ActiveDataSource.Description + "\\Main Form\\");
                }
                Microsoft.Win32.RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                rKey = rKey.CreateSubKey("DM Automation");
                rKey = rKey.CreateSubKey("Business Applications Architect");
                rKey = rKey.CreateSubKey(this.Service.DMSService.BOFService.Configuration.ApplicationName);
                rKey = rKey.CreateSubKey("Main Form");
                rKey.SetValue("CommandsHashCode", this.Service.GetCommandsHashCode());
                rKey.Close();
            }
            catch
            { }

            e.Cancel = false;
        }
        #region IApplicationMainForm Members

        /// <summary>
        /// Explicit implementation that shows the form modelessly through Form.Show.
        /// </summary>
        void IApplicationMainForm.Show()
        {
            base.Show();
        }

        #endregion
    }
}
