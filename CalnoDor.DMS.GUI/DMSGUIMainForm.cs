/*
 * Runs the application's MDI main window and builds its menus and shortcut toolbars from a tree of
 * commands. It does this in one of two modes, chosen by the service's UseStandardControls: plain
 * Windows Forms menus and toolbars, or DevExpress bars under barManager1. The Service setter hides
 * the unused mode's controls, so it must be set before the form loads and before
 * CreateCommandArrayGUI or RecreateMenus run. Each MDI child gets a task button at the same index
 * it holds in _ActiveMdiForms. On closing, a hash of the commands is saved, and RestoreToolbars
 * reloads a saved bar layout only while that hash still matches.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Data;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Summary description for DMSMainForm.
	/// </summary>
	public class DMSGUIMainForm : System.Windows.Forms.Form, CalnoDor.DMS.GUI.IApplicationMainForm
	{
		#region [DMSMainForm] Designer generated variables
		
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
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// MDI children in the order their task buttons were created. Entry i belongs to
		/// taskToolBar.Buttons[i] or taskBar.ItemLinks[i], depending on the mode. Every add and
		/// remove must touch both this list and the bar at the same index, or clicks and renames
		/// will reach the wrong form.
		/// </summary>
		private System.Collections.ArrayList _ActiveMdiForms;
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
		/// Starts at the designer's 2000 ms so the first registration prompt appears shortly after
		/// load. trialTimer_Tick then stretches the interval to 600000 ms.
		/// </summary>
		private System.Windows.Forms.Timer trialTimer;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem btnTile;
		private DevExpress.XtraBars.BarButtonItem btnCascade;
		private DevExpress.XtraBars.BarButtonItem btnCloseall;
		private DevExpress.XtraBars.BarButtonItem btnContents;
		private DevExpress.XtraBars.BarButtonItem btnBOFlibraryhelp;
		private DevExpress.XtraBars.BarButtonItem btnCheckforupdates;
		private DevExpress.XtraBars.BarButtonItem btnRegisternow;
		private DevExpress.XtraBars.BarButtonItem btnAbout;
		private DevExpress.XtraBars.Bar MainMenuBar;
		private DevExpress.XtraBars.BarSubItem windowBarItem;
		private DevExpress.XtraBars.BarSubItem helpBarItem;
		private DevExpress.XtraBars.BarButtonItem btnBAontheweb;
		private DevExpress.XtraBars.Bar taskBar;
		private DevExpress.XtraBars.Bar statusToolBar;
		private DevExpress.XtraBars.BarStaticItem statusBarTextItem;
		/// <summary>
		/// Read by nearly every method without a null check, so the form can only be used after the
		/// Service property has been assigned.
		/// </summary>
		private DMSGUIService _Service;
		private BarMdiChildrenListItem barMdiChildrenListItem;
		/// <summary>
		/// Bar-mode shortcut bar that receives the next ShowOnToolbar command. Null, or a pending
		/// separator, makes CreateCommandGUIBar start a new bar.
		/// </summary>
		private Bar _LastShortcutBar = null;
		/// <summary>
		/// Every shortcut bar created in bar mode. A bar's index here becomes its DockCol, and
		/// RecreateMenus uses this list to remove the bars before rebuilding.
		/// </summary>
		private ArrayList _ShortcutBars;

		#endregion
		#region Construction and destruction

		/// <summary>
		/// Service is not set here; the owner assigns it afterwards, before the form is shown,
		/// because Load calls Localize, which reads _Service.
		/// </summary>
		public DMSGUIMainForm()
		{
			InitializeComponent();
			_ActiveMdiForms = new ArrayList();
			_ShortcutBars = new ArrayList();
		}

		/// <summary>
		/// Disposes the designer's component container (image lists, timer, bar manager) along with
		/// the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Designer generated code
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
			this.helpBOFItem.Shortcut = System.Windows.Forms.Shortcut.AltF1;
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
			this.statusBar.Location = new System.Drawing.Point(0, 401);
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
			this.shortcutToolBar.Location = new System.Drawing.Point(0, 22);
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
			this.taskToolBar.Location = new System.Drawing.Point(0, 372);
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
			this.btnBOFlibraryhelp.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F1 | System.Windows.Forms.Keys.Alt);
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
			this.barDockControlTop.Size = new System.Drawing.Size(592, 22);
			// 
			// barDockControlBottom
			// 
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 379);
			this.barDockControlBottom.Size = new System.Drawing.Size(592, 22);
			// 
			// barDockControlLeft
			// 
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 22);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 357);
			// 
			// barDockControlRight
			// 
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(592, 22);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 357);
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
		#endregion

		#region Methods
		
		/// <summary>
		/// Only the Help menu entries are localized, and the same NLS keys feed either the MenuItem
		/// texts or the bar captions, depending on the mode. The Window menu keeps its designer
		/// text.
		/// </summary>
		private void Localize()
		{
			if (_Service.UseStandardControls)
			{
				helpItem.Text = Service.NLSManager["DMSGUIMainForm.helpItem.Text"];
				helpContentsItem.Text = Service.NLSManager["DMSGUIMainForm.helpContentsItem.Text"];
				helpBOFItem.Text = Service.NLSManager["DMSGUIMainForm.helpBOFItem.Text"];
				onTheWebItem.Text = Service.NLSManager["DMSGUIMainForm.onTheWebItem.Text"];
				checkUpdatesItem.Text = Service.NLSManager["DMSGUIMainForm.checkUpdatesItem.Text"];
				registerNowItem.Text = Service.NLSManager["DMSGUIMainForm.registerNowItem.Text"];
				aboutItem.Text = Service.NLSManager["DMSGUIMainForm.aboutItem.Text"];
			}
			else
			{
				helpBarItem.Caption = Service.NLSManager["DMSGUIMainForm.helpItem.Text"];
				btnContents.Caption = Service.NLSManager["DMSGUIMainForm.helpContentsItem.Text"];
				btnBOFlibraryhelp.Caption = Service.NLSManager["DMSGUIMainForm.helpBOFItem.Text"];
				btnBAontheweb.Caption = Service.NLSManager["DMSGUIMainForm.onTheWebItem.Text"];
				btnCheckforupdates.Caption = Service.NLSManager["DMSGUIMainForm.checkUpdatesItem.Text"];
				btnRegisternow.Caption = Service.NLSManager["DMSGUIMainForm.registerNowItem.Text"];
				btnAbout.Caption = Service.NLSManager["DMSGUIMainForm.aboutItem.Text"];
			}
		}

		/// <summary>
		/// Looks up the activated child by reference and adds a button the first time it is seen.
		/// When the last child closes, ActiveMdiChild is null: IndexOf gives -1,
		/// AddActiveMdiFormToolBarButton returns -1 for null, and no button is pressed.
		/// </summary>
		private void DMSGUIMainForm_MdiChildActivate(object sender, System.EventArgs e)
		{
			// MdiChildren may no change order, so we should process that by ourselves
			int currentButton = _ActiveMdiForms.IndexOf(this.ActiveMdiChild);
			if (currentButton == -1) currentButton = AddActiveMdiFormToolBarButton(this.ActiveMdiChild);

			if (currentButton != -1)
			{
                if (_Service.UseStandardControls)
                   SetMdiFormToolBarButtonState(taskToolBar.Buttons[currentButton], true);
                else
                    SetMdiFormToolBarButtonItemState((BarButtonItem)taskBar.ItemLinks[currentButton].Item, true);
			}
		}

		//Add MdiChild to toolbar buttons
		private int AddActiveMdiFormToolBarButton(System.Windows.Forms.Form mdiChild)
		{
			// Returns the index of the new button, which must equal the index just taken in
			// _ActiveMdiForms. This holds because both grow at the end together. The Closed and
			// TextChanged handlers hooked here are what later remove or rename the button.
			if (mdiChild != null)
			{
				_ActiveMdiForms.Add(mdiChild);
				mdiChild.Closed += new EventHandler(this.mdiChild_Closed);
				mdiChild.TextChanged += new EventHandler(this.mdiChild_TextChanged);
                if (_Service.UseStandardControls)
                {
				    ToolBarButton newButton = new ToolBarButton();
				    newButton.Text = mdiChild.Text;
				    newButton.Style = ToolBarButtonStyle.PushButton;
				    if (mdiChild.Icon != null)
				    {
					    // The child's icon is appended to taskImageList. This is also
					    // barManager1.Images, so in both modes the new image is the last one. Its
					    // index is stored in ImageIndex and copied into Tag.
					    taskImageList.Images.Add(mdiChild.Icon.ToBitmap());

					    newButton.ImageIndex = taskImageList.Images.Count - 1;
					    newButton.Tag = newButton.ImageIndex;
				    }
					return taskToolBar.Buttons.Add(newButton);
                }
                else
                {
                   BarButtonItem barButton = new BarButtonItem();
                   barButton.Caption = mdiChild.Text;
                   barButton.ButtonStyle = BarButtonStyle.Check;
                   barButton.PaintStyle = BarItemPaintStyle.CaptionInMenu;
                   barButton.ItemClick += new ItemClickEventHandler(taskBarItem_ItemClick);
                   if (mdiChild.Icon != null)
				    {
                        taskImageList.Images.Add(mdiChild.Icon.ToBitmap());

					    barButton.ImageIndex = taskImageList.Images.Count - 1;
					    barButton.Tag = barButton.ImageIndex;
				    }
					// AddItem returns the new link, and its position in ItemLinks is the index
					// handed back to the caller.
					return taskBar.ItemLinks.IndexOf(taskBar.AddItem(barButton));
                }
			}
			return -1;
		}

		/// <summary>
		/// Makes the task toolbar behave like a radio group: every button is released, then only b
		/// takes pushState.
		/// </summary>
		private void SetMdiFormToolBarButtonState(ToolBarButton b, bool pushState)
		{
			foreach (ToolBarButton tb in taskToolBar.Buttons)
				tb.Pushed = false;
			b.Pushed = pushState;
		}

        /// <summary>
        /// Bar-mode twin of SetMdiFormToolBarButtonState. It assumes every link on taskBar is a
        /// BarButtonItem, which holds while only AddActiveMdiFormToolBarButton and RecreateMenus
        /// add items there.
        /// </summary>
        private void SetMdiFormToolBarButtonItemState(DevExpress.XtraBars.BarButtonItem b, bool pushState)
        {
            for (int i = 0; i < taskBar.ItemLinks.Count; i++)
                ((taskBar.ItemLinks[i].Item as DevExpress.XtraBars.BarButtonItem) as DevExpress.XtraBars.BarBaseButtonItem).Down =
                    false;
            ((b as DevExpress.XtraBars.BarBaseButtonItem) as DevExpress.XtraBars.BarBaseButtonItem).Down = pushState;
        }

		/// <summary>
		/// Removes a closed child's button by the index it shares with _ActiveMdiForms. In standard
		/// mode it also removes the button's image and shifts later image indices down. For
		/// example, with buttons on images 0, 1 and 2, removing the one on image 1 moves the last
		/// button to image 1 before image 1 is removed from the list.
		/// </summary>
		private void DeleteMdiFormToolbarButton(Form mdiChild)
		{
			// MdiChildren may no change order, so we should process that by ourselves
			int currentButton = _ActiveMdiForms.IndexOf(mdiChild);
			if (currentButton != -1)
			{
                if (_Service.UseStandardControls)
                {
				    if (currentButton < taskToolBar.Buttons.Count) 
					    try
					    {
						    // The shift must happen before the image is removed, so that every
						    // remaining button's ImageIndex still points at its own bitmap after
						    // the list closes up.
						    int imageIndex = taskToolBar.Buttons[currentButton].ImageIndex;
						    for (int i = 0; i < TaskToolBar.Buttons.Count; i++)
							    if (TaskToolBar.Buttons[i].ImageIndex > imageIndex)
								    TaskToolBar.Buttons[i].ImageIndex -= 1;
						    taskToolBar.Buttons.RemoveAt(currentButton);
						    taskImageList.Images.RemoveAt(imageIndex);
					    }
					    catch {}
                }
                else
                {
                    if (currentButton < taskBar.ItemLinks.Count)
                        try
                        {
                            // Bar mode shifts the remaining items' image indices in the same way,
                            // but only the link is removed here.
                            int imageIndex = taskBar.ItemLinks[currentButton].Item.ImageIndex;
                            for (int i = 0; i < taskBar.ItemLinks.Count; i++)
                                if (taskBar.ItemLinks[i].Item.ImageIndex > imageIndex)
                                    taskBar.ItemLinks[i].Item.ImageIndex -= 1;
                            taskBar.ItemLinks.RemoveAt(currentButton);
                        }
                        catch { }
                }
				// Runs even if the bar update above threw, so _ActiveMdiForms always drops the
				// closed form and stays one entry per remaining child.
				_ActiveMdiForms.RemoveAt(currentButton);
				mdiChild.Closed -= new EventHandler(this.mdiChild_Closed);
				mdiChild.TextChanged -= new EventHandler(this.mdiChild_TextChanged);
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Fired by every child hooked in AddActiveMdiFormToolBarButton; sender is the closing
		/// form.
		/// </summary>
		private void mdiChild_Closed(object sender, System.EventArgs e)
		{
			DeleteMdiFormToolbarButton((System.Windows.Forms.Form)sender);
		}

		/// <summary>
		/// Copies a child's new title onto its task button, found by the shared index. Children not
		/// yet in _ActiveMdiForms are ignored.
		/// </summary>
		private void mdiChild_TextChanged(object sender, System.EventArgs e)
		{
			// Synchronize the mdiForms collection
			int currentButton = _ActiveMdiForms.IndexOf(sender);
			if (currentButton != -1)
			{
                if (_Service.UseStandardControls)
                {
				    if (currentButton < this.taskToolBar.Buttons.Count) 
					    try
					    {
						    this.taskToolBar.Buttons[currentButton].Text = (sender as System.Windows.Forms.Form).Text;
					    }
					    catch{}
                }
                else
                {
                    if (currentButton < taskBar.ItemLinks.Count)
                        try
                        {
                            taskBar.ItemLinks[currentButton].Item.Caption = (sender as System.Windows.Forms.Form).Text;            
                        }
                        catch { }
                }
			}
		}
		#endregion

		#region Properties
		
		/// <summary>
		/// Setting the service picks the GUI mode for the whole form. Bar mode drops the Windows
		/// Forms menu and hides the three plain bars. Standard mode hides every DevExpress bar.
		/// Toolbar customization is only applied in bar mode.
		/// </summary>
		public DMSGUIService Service
		{
			get {return _Service;}
			set 
			{
				_Service = value;
				if (!_Service.UseStandardControls)
				{
					this.Menu = null;
					this.statusBar.Visible = false;
					this.taskToolBar.Visible = false;
					this.shortcutToolBar.Visible = false;
					barManager1.AllowCustomization = _Service.UseToolbarCustomization;
					barManager1.AllowQuickCustomization = _Service.UseToolbarCustomization;
				}
				else
					for (int i = 0; i < barManager1.Bars.Count; i++) barManager1.Bars[i].Visible = false;;
			}
		}

		/// <summary>
		/// These three expose the Windows Forms controls, which are only visible in standard mode.
		/// </summary>
		public MainMenu MainMenu {get{return mainMenu;}}
		public ToolBar ShortcutToolBar {get{return shortcutToolBar;}}
		public ToolBar TaskToolBar {get{return taskToolBar;}}
		/// <summary>
		/// Writes the text to both status displays, so it shows whichever mode is active. The
		/// DevExpress item's links are cleared and the item re-added, so the status bar ends up
		/// holding exactly one link to it.
		/// </summary>
		public string StatusBarText
		{
			get {return this.statusBarTextItem.Caption;}
			set 
			{
				this.statusBarTextItem.Caption = value;
				statusToolBar.ItemLinks.Clear();
				statusToolBar.LinksPersistInfo.Clear();
				this.statusToolBar.AddItem(statusBarTextItem);
				statusBar.Panels[0].Text = value;
			}
		}
		#endregion

		#region Public methods
		
		/// <summary>
		/// Searches only the top-level menu items, by exact text, and returns null when none match.
		/// </summary>
		public MenuItem FindMenuItem(string text)
		{
			for (int i = 0; i < this.MainMenu.MenuItems.Count; i++)
				if (this.MainMenu.MenuItems[i].Text == text)
					return this.MainMenu.MenuItems[i];
			return null;
		}

		/// <summary>
		/// Searches only the top-level bar links by caption. Because of the `as` cast, a match that
		/// is a BarSubItem also yields null.
		/// </summary>
		public BarButtonItem FindMenuBar(string text)
		{
			for (int i = 0; i < this.MainMenuBar.ItemLinks.Count; i++)
				if (this.MainMenuBar.ItemLinks[i].Item.Caption == text)
					return this.MainMenuBar.ItemLinks[i].Item as BarButtonItem;
			return null;
		}

       /// <summary>
       /// MdiChildren returns an array, so children closing during the loop do not disturb it. Each
       /// Close has its own try, so one failure is reported and the rest still close.
       /// </summary>
       public void CloseAll()
       {
            foreach (System.Windows.Forms.Form childForm in this.MdiChildren)
                try
                {
                    childForm.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
        }
		#endregion

		#region Create commands
		public void CreateCommandArrayGUI(IList commands)
		{
            // buttonCount counts shortcut buttons since the last separator or new bar, and
            // restarts for every build.
            buttonCount = 0;
            if (_Service.UseStandardControls)
            {
                // Builds top-level commands into mainMenu, then disables and hides client-side
                // menus that ended up with no items.
                CreateCommandArrayGUIMenu(commands, null);
                for (int i = 0; i < MainMenu.MenuItems.Count; i++)
                    DisableEmptyMenus(MainMenu.MenuItems[i]);
                // Window should be last and help - too. Moved by removing and adding again, which
                // also puts them on a menu that RecreateMenus made new. Mono removes by the item's
                // index, even from a menu that does not hold it, so only a member is removed.
                if (windowMenuItem.Parent == mainMenu) mainMenu.MenuItems.Remove(windowMenuItem);
                mainMenu.MenuItems.Add(windowMenuItem);
                if (helpItem.Parent == mainMenu) mainMenu.MenuItems.Remove(helpItem);
                mainMenu.MenuItems.Add(helpItem);
                // The shortcut toolbar is shown only when at least one command had ShowOnToolbar
                // and passed the permission check.
                ShortcutToolBar.Visible = ShortcutToolBar.Buttons.Count > 0;
            }
            else
            {                    
                // Top-level links are cleared so a rebuild does not leave the previous menu's
                // items beside the new ones. Building between BeginInit and EndInit lets the bar
                // manager apply the new items in one pass.
                MainMenuBar.ItemLinks.Clear();
				MainMenuBar.ClearLinks();
                MainMenuBar.LinksPersistInfo.Clear();
				barManager1.BeginInit();
                CreateCommandArrayGUIBar(commands, null);
                for (int i = 0; i < MainMenuBar.ItemLinks.Count; i++)
                    DisableEmptyMenus(MainMenuBar.ItemLinks[i].Item);
				barManager1.EndInit();
                // Window and Help are added after the command menus, so they always sit rightmost.
                MainMenuBar.ItemLinks.Add(windowBarItem);
                MainMenuBar.ItemLinks.Add(helpBarItem);                
            }
			// Must follow the build: a saved layout can only be applied to bars and items that
			// already exist.
			RestoreToolbars();

            // Hides bars left with no persisted links, such as emptied shortcut bars. The task bar
            // and status bar stay as they are, because their links are added at run time.
            for (int i = 0; i < barManager1.Bars.Count; i++)
            {
                if (barManager1.Bars[i].LinksPersistInfo.Count == 0 && barManager1.Bars[i] != taskBar && barManager1.Bars[i] != statusToolBar)
                    barManager1.Bars[i].Visible = false;
            }
        }

        /// <summary>
        /// Rebuilds all command menus from Service.Commands without losing the window and help
        /// items or the task buttons of open children.
        /// </summary>
        public void RecreateMenus()
        {
            if (Service.UseStandardControls)
            {
                MainMenu newMenu = new MainMenu();
                Size size = Size;
                // The fixed Window and Help items are detached from the old menu here, so that
                // CreateCommandArrayGUI can append them to the new one.
                mainMenu.MenuItems.Remove(windowMenuItem);
                mainMenu.MenuItems.Remove(helpItem);
                this.Menu = null; // just to trigger repaint
                mainMenu = newMenu;
                ShortcutToolBar.Buttons.Clear();
                shortcutImageList.Images.Clear();
                CreateCommandArrayGUI(Service.Commands);
                // Set once filled: Mono sizes the menu bar when the menu is set.
                this.Menu = newMenu; // just to trigger repaint                
                // Mono gives the form its designed client size again when a menu is set.
                Size = size;
            }
            else
            {
				// The task buttons are kept aside because barManager1.Items.Clear below would
				// remove them. They are put back in their old order, so their indices still match
				// _ActiveMdiForms.
				ArrayList taskButtons = new ArrayList();
                // temporary remove PushButtons from taskbar
				for (int i = 0; i < taskBar.ItemLinks.Count; i++) taskButtons.Add(taskBar.ItemLinks[i].Item);

				// Forgetting the last shortcut bar forces the rebuild to create fresh bars instead
				// of adding to one being removed.
				_LastShortcutBar = null;
                // clear all shortcut toolbars
                for (int i = 0; i < this._ShortcutBars.Count; i++)
                {
                    (_ShortcutBars[i] as Bar).ItemLinks.Clear();
                    // Each shortcut bar is removed from the manager, found by its position in
                    // barManager1.Bars.
                    this.barManager1.Bars.RemoveAt(this.barManager1.Bars.IndexOf((Bar)_ShortcutBars[i]));
                }
                _ShortcutBars.Clear();
                MainMenuBar.ItemLinks.Clear();
                MainMenuBar.ClearLinks();
                MainMenuBar.LinksPersistInfo.Clear();
                taskBar.ItemLinks.Clear();
                // Clearing Items also drops the designer items, so the fixed Window and Help items
                // are re-registered below, and their submenus refilled, before the commands are
                // rebuilt.
                barManager1.Items.Clear();
                helpBarItem.ItemLinks.Clear();
                helpBarItem.ClearLinks();
                helpBarItem.LinksPersistInfo.Clear();
                windowBarItem.ItemLinks.Clear();
                windowBarItem.ClearLinks();
                windowBarItem.LinksPersistInfo.Clear();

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
                helpBarItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnContents),
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnBOFlibraryhelp),
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnBAontheweb, true),
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnCheckforupdates),
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnRegisternow, true),
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnAbout)});

                windowBarItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnTile),
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnCascade),
                    new DevExpress.XtraBars.LinkPersistInfo(this.btnCloseall),
                    new DevExpress.XtraBars.LinkPersistInfo(this.barMdiChildrenListItem, true)});

					// Rebuilds the command bars, which adds the Window and Help links back to the
					// main menu.
					CreateCommandArrayGUI(Service.Commands);

					// Restore old push buttons in new taskbar
                    for (int i = 0; i < taskButtons.Count; i++)
                    {
                        // Each saved task item is re-registered with the manager before being
                        // linked to the task bar, in its original order.
                        barManager1.Items.Add(taskButtons[i] as BarItem);
                        taskBar.AddItem(taskButtons[i] as BarItem);
                    }
                }
        }

        /// <summary>
        /// Reads the commands hash saved on the last close from the current user's registry. A
        /// missing key at any level leaves the hash at 0. Any exception is swallowed, so a missing
        /// or unreadable layout just leaves the bars as built.
        /// </summary>
        private void RestoreToolbars()
        {
            try
            {
                Microsoft.Win32.RegistryKey dmsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", false);
                dmsKey = dmsKey.OpenSubKey("DM Automation", false);
                if (dmsKey != null) dmsKey = dmsKey.OpenSubKey("Business Applications Architect", false);
                if (dmsKey != null) dmsKey = dmsKey.OpenSubKey(Service.DMSService.BOFService.Configuration.ApplicationName, false);
                if (dmsKey != null) dmsKey = dmsKey.OpenSubKey("Main Form", false);
                int CommandsHashCode = (dmsKey == null) ? 0 : Convert.ToInt32(dmsKey.GetValue("CommandsHashCode", 0));
                if (dmsKey != null) dmsKey.Close();

                // The layout is restored only in bar mode with customization on, and only when the
                // saved hash equals the current one. A layout saved for a different command set is
                // not applied.
                if (_Service.UseToolbarCustomization && !Service.UseStandardControls && CommandsHashCode == Service.GetCommandsHashCode())
                    this.barManager1.RestoreFromRegistry(@"Software\DM Automation\Business Applications Architect\" + Service.ActiveDataSource.Description + @"\\Main Form\");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Works bottom-up: children are handled first, then a client-side menu is enabled and
        /// shown only if it holds at least one entry. The count includes child menus that were
        /// themselves just hidden. Anything other than a client-side menu is left untouched.
        /// </summary>
        private void DisableEmptyMenus(object menuItem)
        {
            if (menuItem is MenuItemEx && (menuItem as MenuItemEx).Command.CommandType == CommandType.ClientSideMenu)
            {
                MenuItemEx parentMenu = (menuItem as MenuItemEx);
                for (int i = 0; i < parentMenu.MenuItems.Count; i++)
                    DisableEmptyMenus(parentMenu.MenuItems[i]);
                parentMenu.Enabled = parentMenu.MenuItems.Count > 0;
                parentMenu.Visible = parentMenu.MenuItems.Count > 0;
            }            
            else if (menuItem is BarSubItem && ((menuItem as BarSubItem).Tag as AbstractCommand).CommandType == CommandType.ClientSideMenu)
            {
                BarSubItem parentMenu = (menuItem as BarSubItem);
                for (int i = 0; i < parentMenu.ItemLinks.Count; i++)
                    DisableEmptyMenus(parentMenu.ItemLinks[i].Item);
                parentMenu.Enabled = parentMenu.ItemLinks.Count > 0;                
                // A bar submenu with no entries is not removed; it is limited to OnlyInMenus and
                // disabled.
                parentMenu.Visibility = parentMenu.ItemLinks.Count > 0 ? BarItemVisibility.Always : BarItemVisibility.OnlyInMenus;
            }
        }
		#endregion

		#region Create standard commands
		/// <summary>
		/// Shared by both build paths, and reset by CreateCommandArrayGUI at the start of each
		/// build.
		/// </summary>
		int buttonCount = 0;
		/// <summary>
		/// Set once more than one button has been added since the last break. In standard mode it
		/// causes a separator button; in bar mode it causes a new shortcut bar.
		/// </summary>
		bool needToolBarSeparator = false;
		/// <summary>
		/// Depth-first: each command becomes an item, and its children are built under that item.
		/// For example, a level whose three commands have ShowOnToolbar sets the flag on the
		/// second, and a separator follows the third once the level ends.
		/// </summary>
		private void CreateCommandArrayGUIMenu(IList commands, MenuItem parentMenuItem)
		{
			for (int i = 0; i < commands.Count; i++)
			{				
				MenuItem curMenuItem = CreateCommandGUIMenu(commands[i] as AbstractCommand, parentMenuItem);
				// When the top-level Help command is matched, curMenuItem is the built-in
				// helpItem, so that command's children are appended to the fixed Help menu.
				if ((commands[i] as AbstractCommand).Children.Count > 0)
					CreateCommandArrayGUIMenu((commands[i] as AbstractCommand).Children, curMenuItem);
			}
			if (needToolBarSeparator)
			{
				ToolBarButton separator = new ToolBarButton();
				separator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
				ShortcutToolBar.Buttons.Add(separator);
				needToolBarSeparator = false;
			}
            // The count restarts after every level, including nested ones, so a separator depends
            // only on buttons added since the last level ended.
            buttonCount = 0;
        }

		/// <summary>
		/// Returns the menu item that holds this command. For a top-level command with either of
		/// the two help captions it returns the built-in help item. It returns null for a Reference
		/// command the current user may not execute.
		/// </summary>
		private MenuItem CreateCommandGUIMenu(AbstractCommand command, MenuItem parentMenuItem)
		{
			if ((command.Caption == "Help" || command.Caption == "Помощь") && parentMenuItem == null)
				return helpItem;

			if (command.CommandType == CommandType.Reference)
			{
				// Reference commands are checked against the SYSTEM_FUNCTIONS permissions for the
				// current user and the command's Id.
				string userName = Service.DMSService.BOFService.SecurityInformation.UserName;
				CalnoDor.BOF.BusinessObjectPermission permission =
					Service.DMSService.BOFService.PermissionManager.GetPermission("SYSTEM_FUNCTIONS", userName, command.Id);
				if (!permission.CanExecute) return null;
			}

			MenuItem menuItem = new MenuItemEx(command);
			if (parentMenuItem == null) 
			{
				// Top-level items are drawn by the system; only MenuItemEx entries inside submenus
				// keep the class's own drawing setting.
				menuItem.OwnerDraw = false;
				MainMenu.MenuItems.Add(menuItem);
			}
			else parentMenuItem.MenuItems.Add(menuItem);

			if (command.ShowOnToolbar)
			{
				ToolBarButton button = new ToolBarButton();
				button.ToolTipText = command.Caption;
				// The button stores its menu item, so shortcutToolBar_ButtonClick runs the command
				// through PerformClick.
				button.Tag = menuItem;
				if (command.Icon != null)
				{					
					if (command.Icon.Width > 16) ShortcutToolBar.ImageList.Images.Add(command.Icon);
					else ShortcutToolBar.ImageList.Images.Add(command.Icon);

					// The icon just appended is the last image, so its index is Count - 1.
					// Commands without an icon get -1, meaning no image.
					button.ImageIndex = ShortcutToolBar.ImageList.Images.Count - 1;
				}
				else button.ImageIndex = -1;
				ShortcutToolBar.Buttons.Add(button);
				buttonCount++;
				if (buttonCount > 1) needToolBarSeparator = true;
				
			}
			return menuItem;			
		}

		#endregion

		#region Create MenuItems & ToolBarButtons for SkinForm
		
		/// <summary>
		/// Bar-mode counterpart of CreateCommandArrayGUIMenu. Instead of adding a separator, it
		/// sets the flag when the level added more than one shortcut, so the next shortcut starts a
		/// new bar.
		/// </summary>
		private void CreateCommandArrayGUIBar(IList commands, BarSubItem parentMenuItem)
		{
			for (int i = 0; i < commands.Count; i++)
			{				
				BarItem curMenuItem = CreateCommandGUIBar(commands[i] as AbstractCommand, parentMenuItem);
				if ((commands[i] as AbstractCommand).Children.Count > 0)
					CreateCommandArrayGUIBar((commands[i] as AbstractCommand).Children, curMenuItem as BarSubItem);
			}
			if (buttonCount > 1) needToolBarSeparator = true;
		}

        /// <summary>
        /// Creates the bar item for a command, registers it with the manager, and links it under
        /// its parent or into the main menu. Help and permission checks match CreateCommandGUIMenu.
        /// </summary>
        private DevExpress.XtraBars.BarItem CreateCommandGUIBar(AbstractCommand command, BarSubItem parentMenuItem)
        {
            if ((command.Caption == "Help" || command.Caption == "Помощь") && parentMenuItem == null)
                return helpBarItem;

            if (command.CommandType == CommandType.Reference)
            {
                string userName = Service.DMSService.BOFService.SecurityInformation.UserName;
                CalnoDor.BOF.BusinessObjectPermission permission =
                    Service.DMSService.BOFService.PermissionManager.GetPermission("SYSTEM_FUNCTIONS", userName, command.Id);
                if (!permission.CanExecute) return null;
            }

            BarItem menuItem;
            // Commands with children become submenus in the Built-in Menus category. Leaves become
            // buttons in Commands, with the icon, a hint, and a click handler that runs the
            // command.
            if (command.Children != null && command.Children.Count > 0)
            {
                menuItem = new BarSubItem();
                menuItem.Category = barManager1.Categories["Built-in Menus"];
            }
            else
            {
                menuItem = new BarButtonItem();
                (menuItem as BarButtonItem).Glyph = command.Icon;
                (menuItem as BarButtonItem).ItemClick += new ItemClickEventHandler(this.MenuItem_ItemClick);
                menuItem.Category = barManager1.Categories["Commands"];
                menuItem.Hint = command.Caption;
            }

            menuItem.Caption = command.Caption;
            menuItem.Tag = command;
            menuItem.Name = command.Name;
            // The Id comes from UniqueName instead of a running counter, so the same command gets
            // the same Id on every rebuild within the process.
            menuItem.Id = command.UniqueName.GetHashCode();
            barManager1.Items.Add(menuItem);

            if (parentMenuItem == null)
            {
                MainMenuBar.ItemLinks.Add(menuItem);
            }
            else
                parentMenuItem.ItemLinks.Add(menuItem);

            if (command.ShowOnToolbar)
            {
                // Note: we cannot add one toolbar for many items so we will create one toolbar for everyone
                if (needToolBarSeparator || _LastShortcutBar == null)
                {
                    _LastShortcutBar = new Bar();                    
                    _LastShortcutBar.Manager = barManager1;
                    _LastShortcutBar.DockStyle = BarDockStyle.Top;                    
                    _LastShortcutBar.DockRow = 1;
                    _LastShortcutBar.DockCol = this._ShortcutBars.Add(_LastShortcutBar);                        
                    _LastShortcutBar.Offset = _LastShortcutBar.DockCol;

                    if (parentMenuItem != null)
                    {
                        // A bar started inside a submenu is titled after that submenu's command;
                        // one started at the top level gets a fixed name.
                        AbstractCommand parentCommand = (AbstractCommand)parentMenuItem.Tag;
                        _LastShortcutBar.Text = parentCommand.Caption;
                        _LastShortcutBar.BarName = parentCommand.Name;
                    }
                    else
                    {
                        _LastShortcutBar.Text = "Short Cuts";                        
                        _LastShortcutBar.BarName = "ShortCuts";
                    }
                    needToolBarSeparator = false;
                    buttonCount = 0;
                }
                _LastShortcutBar.ItemLinks.Add(menuItem);

                // Counts items on the current bar, which CreateCommandArrayGUIBar checks when its
                // level ends.
                buttonCount++;
            }
            return menuItem;
        }

		#endregion

		#region Command event handlers

		/// <summary>
		/// Tile and Cascade arrange the MDI children directly; the bar buttons below do the same in
		/// bar mode.
		/// </summary>
		private void tileMenuItem_Click(object sender, System.EventArgs e)
		{
			this.LayoutMdi(System.Windows.Forms.MdiLayout.TileHorizontal);;
		}

		private void cascadeMenuItem_Click(object sender, System.EventArgs e)
		{
			this.LayoutMdi(System.Windows.Forms.MdiLayout.Cascade);;
		}

		private void closeAllMenuItem_Click(object sender, System.EventArgs e)
		{
			this.CloseAll();
		}

		///<summary>
		/// Displays About form
		///</summary>
		private void About()
		{
            try
            {
                // Any failure while showing the dialog is reported through ExceptionForm with the
                // localized error caption, as in the other help actions below.
                AboutForm aboutForm = new AboutForm();
                aboutForm.Execute(this, Service);
            }
            catch (Exception ex)
            {
                CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);            
            }
        }
		
		///<summary>
		///Shows Help BOF
		///</summary>
		private void ShowHelpBOF()
		{
			try
			{
				// The help file is looked up beside the service, under ServiceBaseDirectory.
				Help.ShowHelp(this, Service.ServiceBaseDirectory + @"\Business Objects Framework.chm");
			}
            catch (Exception ex)
            {
                CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);            
            }
        }

		///<summary>
		/// Shows RegisterProductForm
		///</summary>
		private void RegisterProgram()
		{
            try
            {
                // Show RegisterProductForm
                RegisterProductForm frm = new RegisterProductForm(_Service);
                frm.ShowDialog(this);
            }
            catch (Exception ex)
            {
                CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);            
            }
        }

		///<summary>
		/// Redirects to web site
		///</summary>
		private void ShowWeb()
		{
			try
			{
				string webPath = "http://www.vendor.example";
				// Process.Start hands the address to the shell, which opens the default browser.
				System.Diagnostics.Process.Start(webPath);
			}
            catch (Exception ex)
            {
                CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);            
            }
        }
		
		///<summary>
		/// Redirects to updates page
		///</summary>
		private void ShowUpdates()
		{
			try
			{
				string webPath = "http://www.vendor.example/downloads.aspx";
				// Same as ShowWeb, with the downloads page.
				System.Diagnostics.Process.Start(webPath);
			}
            catch (Exception ex)
            {
                CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);            
            }
        }
		
		///<summary>
		/// Shows help
		///</summary>
		private void ShowHelpContents()
		{
			try
			{
				// Opens the main help file from ServiceBaseDirectory.
				Help.ShowHelp(this, Service.ServiceBaseDirectory + @"\BA Architect help.chm");
			}
            catch (Exception ex)
            {
                CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);            
            }
        }

		/// <summary>
		/// The menu handlers and the matching bar handlers call the same private actions, so both
		/// modes behave alike.
		/// </summary>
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

		/// <summary>
		/// Bar-mode click for command buttons. The command is read from the item's Tag, and
		/// client-side menus are never executed.
		/// </summary>
		private void MenuItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			AbstractCommand command = (AbstractCommand)e.Item.Tag;
			if (command != null && command.CommandType != CommandType.ClientSideMenu) command.Execute();
		}

		private void btnAbout_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			About();
		}

		private void btnContents_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowHelpContents();
		}

		private void btnBOFlibraryhelp_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowHelpBOF();
		}

		private void btnBAontheweb_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowWeb();
		}

		private void btnCheckforupdates_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowUpdates();
		}

		private void btnRegisternow_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			RegisterProgram();
		}

		private void btnTile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			this.LayoutMdi(System.Windows.Forms.MdiLayout.TileHorizontal);;
		}

		private void btnCascade_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			this.LayoutMdi(System.Windows.Forms.MdiLayout.Cascade);;
		}

		private void btnCloseall_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			this.CloseAll();
		}

		/// <summary>
		/// Forwards a shortcut click to the menu item it was created for; separators have no Tag
		/// and are ignored.
		/// </summary>
		private void shortcutToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button.Tag != null && e.Button.Tag is MenuItem)
				(e.Button.Tag as MenuItem).PerformClick();
		}

		/// <summary>
		/// Activates the child at the button's index, which fires MdiChildActivate and updates the
		/// pressed state. The clicked button is then kept pressed.
		/// </summary>
		private void taskToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			int currentButton = taskToolBar.Buttons.IndexOf(e.Button);
			if (currentButton < _ActiveMdiForms.Count) 
				(_ActiveMdiForms[currentButton] as Form).Activate();
			e.Button.Pushed = true;
		}
        /// <summary>
        /// Bar-mode twin of taskToolBar_ButtonClick, looking up the clicked link's index in
        /// taskBar.
        /// </summary>
        private void taskBarItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            int currentButton = taskBar.ItemLinks.IndexOf(e.Link);
            if (currentButton < _ActiveMdiForms.Count)
                (_ActiveMdiForms[currentButton] as Form).Activate();
            (e.Item as BarButtonItem).Down = true;
        }
		/// <summary>
		/// The timer is stopped while the modal registration form is open, so ticks cannot stack.
		/// It then restarts at 600000 ms, ten minutes, for as long as the product is unregistered.
		/// Once the product is registered, the timer stops.
		/// </summary>
		private void trialTimer_Tick(object sender, System.EventArgs e)
		{
			if (Service.TrialStatus != (int)TrialStatus.RegisteredProduct)
			{
				trialTimer.Enabled = false;
				registerNowItem_Click(this, EventArgs.Empty);
				trialTimer.Interval = 600000;
				trialTimer.Enabled = true;
			}
			else trialTimer.Enabled = false;
		}
		#endregion

		/// <summary>
		/// The first prompt comes 2 seconds after load.
		/// </summary>
		private void DMSGUIMainForm_Load(object sender, System.EventArgs e)
		{
			Localize();
			trialTimer.Enabled = true;
		}

		/// <summary>
		/// Saves the bar layout in bar mode when customization is on, then stores the current
		/// commands hash that RestoreToolbars compares on the next run. Registry errors are
		/// ignored, and the close is never cancelled.
		/// </summary>
		private void DMSGUIMainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
                if (!_Service.UseStandardControls && _Service.UseToolbarCustomization)
                    barManager1.SaveToRegistry(@"Software\DM Automation\Business Applications Architect\" + Service.ActiveDataSource.Description + @"\\Main Form\");

                Microsoft.Win32.RegistryKey dmsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
                dmsKey = dmsKey.CreateSubKey("DM Automation");
                dmsKey = dmsKey.CreateSubKey("Business Applications Architect");
                dmsKey = dmsKey.CreateSubKey(Service.DMSService.BOFService.Configuration.ApplicationName);
                dmsKey = dmsKey.CreateSubKey("Main Form");
                dmsKey.SetValue("CommandsHashCode", Service.GetCommandsHashCode());
                dmsKey.Close();
            }
			catch
			{
			}
			e.Cancel = false;		
		}

		/// <summary>
		/// Each time this window is activated, it sets the table service default to its own
		/// service.
		/// </summary>
		private void DMSGUIMainForm_Activated(object sender, System.EventArgs e)
		{
            TableMaster.DefaultService = Service.DMSService.BOFService;
		}

		#region IApplicationMainForm Members

		/// <summary>
		/// Explicit IApplicationMainForm member that shows the window without an owner.
		/// </summary>
		void IApplicationMainForm.Show()
		{
			base.Show();
		}

		#endregion
	}
}
