/*
 * Hosts a report designer control in a window and wires the main menu items to the designer's
 * named actions. The toolbar, toolbox, property grid, data source tree, document tree and error
 * list are all bound to that same designer. The constructor builds the controls, and InitActions
 * then registers the form as a designer tool, so the designer can call UpdateTool. UpdateTool
 * rebuilds the Insert menu and tool tabs for the current document and shows or hides the error
 * list. The form's DialogResult tells the caller whether to apply or discard the edits: the File
 * menu items set it directly, and the Closing handler asks the user when the window closes with
 * Cancel by any other route.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using NineRays.Reporting;
using NineRays.Reporting.DOM;
using NineRays.Reporting.Designer;
using NineRays.Basics.Localization;
using System.Reflection;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Implements IDesignerTool so the designer it registers with in InitActions can pass it
	/// DesignerToolArgs through UpdateTool.
	/// </summary>
	public class ReportDesignerForm : System.Windows.Forms.Form, IDesignerTool
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem fileMenuItem;
		private System.Windows.Forms.MenuItem editMenuItem;
		private System.Windows.Forms.MenuItem insertMenuItem;
		private System.Windows.Forms.MenuItem viewMenuItem;
		private System.Windows.Forms.MenuItem reportMenuItem;
		private System.Windows.Forms.MenuItem windowMenuItem;
		private System.Windows.Forms.MenuItem helpMenuItem;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		private System.ComponentModel.Container components = null;
		private NineRays.Reporting.Designer.DesignerStatusBar designerStatusBar;
		private System.Windows.Forms.MenuItem newMenuItem;
		private System.Windows.Forms.MenuItem openMenuItem;
		private System.Windows.Forms.MenuItem saveMenuItem;
		private System.Windows.Forms.MenuItem saveAsMenuItem;
		private System.Windows.Forms.MenuItem deleteObjectsMenuItem;
		private System.Windows.Forms.MenuItem addPageMenuItem;
		private System.Windows.Forms.MenuItem deletePageMenuItem;
		private System.Windows.Forms.MenuItem documentPropertiesMenuItem;
		private System.Windows.Forms.MenuItem pagePropertiesMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem cutObjectsMenuItem;
		private System.Windows.Forms.MenuItem copyObjectsMenuItem;
		private System.Windows.Forms.MenuItem pasteObjectsMenuItem;
		private System.Windows.Forms.MenuItem sepMenuItem2;
		private System.Windows.Forms.MenuItem testScriptMenuItem;
		private System.Windows.Forms.MenuItem previewMenuItem;
		private NineRays.Reporting.Designer.ReportDesigner reportDesigner;
		private NineRays.Reporting.Designer.DesignerToolBar designerToolBarControl1;
		private System.Windows.Forms.MenuItem errorListMenuItem;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem customZoomMenuItem;
		private System.Windows.Forms.MenuItem dynamicZoomMenuItem;
		private System.Windows.Forms.MenuItem windowZoomMenuItem;
		private System.Windows.Forms.MenuItem zoomInMenuItem;
		private System.Windows.Forms.MenuItem zoomOutMenuItem;
		private System.Windows.Forms.MenuItem wholePageMenuItem;
		private System.Windows.Forms.MenuItem actualSizeMenuItem;
		private System.Windows.Forms.MenuItem arrangeMenuItem;
		private System.Windows.Forms.MenuItem bringToFrontMenuItem;
		private System.Windows.Forms.MenuItem moveForwardMenuItem;
		private System.Windows.Forms.MenuItem moveBackMenuItem;
		private System.Windows.Forms.MenuItem sendToBackMenuItem;
		private System.Windows.Forms.MenuItem pageWidthMenuItem;
		private System.Windows.Forms.MenuItem showGridMenuItem;
		private System.Windows.Forms.MenuItem snapToGridMenuItem;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem selectMenuItem;
		private System.Windows.Forms.MenuItem panMenuItem;
		private NineRays.Reporting.Designer.DesignerErrorList designerErrorList;
		private System.Windows.Forms.Splitter errrorListSplitter;
		private System.Windows.Forms.MenuItem showObjectBoundsMenuItem;
		private System.Windows.Forms.MenuItem layoutBandsMenuItem;
		/// <summary>
		/// Parallel to the Insert menu: the type at position i belongs to the menu item at position
		/// i. insertReportControl depends on the two lists being filled in the same order.
		/// </summary>
		private System.Collections.ArrayList reportControls;
		private System.Windows.Forms.Panel panel1;
		private NineRays.Reporting.Designer.DesignerToolBox designerToolBox;
		private System.Windows.Forms.Panel toolWindowPanel;
		private System.Windows.Forms.TabControl toolWindowTabControl;
		private System.Windows.Forms.TabPage propertiesTabPage;
		private NineRays.Reporting.Designer.DesignerPropertyGrid objectsPropertyGrid;
		private System.Windows.Forms.TabPage dataSourceTabPage;
		private NineRays.Reporting.Designer.DesignerDataSourcesTree designerDataSourcesTree1;
		private System.Windows.Forms.MenuItem toolWindowMenuItem;
		private System.Windows.Forms.Splitter toolWindowSplitter;
		private System.Windows.Forms.TabPage documentTreeTabPage;
		private NineRays.Reporting.Designer.DesignerDocumentTree designerDocumentTree1;
		/// <summary>
		/// Backing field for ShowErrorList. It starts false, which matches the error list and its
		/// splitter being hidden in InitializeComponent.
		/// </summary>
		private bool showErrorList;
		private NineRays.Basics.Localization.ControlLocalizer cl;
		private System.Windows.Forms.MenuItem selectLanguageMenuItem;
		private System.Windows.Forms.MenuItem showRulersMenuItem;
		private System.Windows.Forms.MenuItem undoMenuItem;
		private System.Windows.Forms.MenuItem redoMenuItem;
		private System.Windows.Forms.MenuItem viewSep1MenuItem;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Drawing.Printing.PrintDocument printDocument1;
		private System.Windows.Forms.MenuItem applyChangesMenuItem;
		private System.Windows.Forms.MenuItem cancelChangesMenuItem;
		/// <summary>
		/// Set only by the Cancel-changes menu item. It tells the Closing handler the user has
		/// already chosen to discard changes, so no confirmation is asked.
		/// </summary>
		private bool _CancelMenuItemClicked = false;
		private System.Windows.Forms.MenuItem helpContentsItem;
	
		public ReportDesigner Designer
		{
			get { return reportDesigner; }
		}	
		public bool ShowErrorList
		{
			get { return showErrorList; }
			// Touches the controls only when the value changes, keeping the splitter, the list and
			// the menu check mark in step.
			set
			{
				if (showErrorList != value)
				{
					showErrorList = value;
					errrorListSplitter.Visible = value;
					designerErrorList.Visible = value;
					errorListMenuItem.Checked = value;
				}
			}
		}
		/// <summary>
		/// Has no backing field; the panel's own Visible flag is the state. The setter updates the
		/// panel, the menu check and the splitter every time it is called.
		/// </summary>
		public bool ShowToolWindow
		{
			get { return toolWindowPanel.Visible; }
			set
			{
				toolWindowPanel.Visible = value;
				toolWindowMenuItem.Checked = value;
				toolWindowSplitter.Visible = value;
			}
		}
		/// <summary>
		/// Order matters: reportControls must exist before InitActions runs, because InitActions
		/// calls PrepareInsertMenu, which clears and fills that list. InitActions also needs the
		/// designer created by InitializeComponent.
		/// </summary>
		public ReportDesignerForm()
		{
			this.showErrorList = false;
			reportControls = new ArrayList();
			InitializeComponent();
			InitActions();
			// Starts with no decision, so the Closing handler and the apply/cancel items begin
			// from a known state.
			this.DialogResult = DialogResult.None;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The localizer was created with this container, so it is released here as well.
				if (components != null) 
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReportDesignerForm));
			this.designerStatusBar = new NineRays.Reporting.Designer.DesignerStatusBar();
			this.reportDesigner = new NineRays.Reporting.Designer.ReportDesigner();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.fileMenuItem = new System.Windows.Forms.MenuItem();
			this.newMenuItem = new System.Windows.Forms.MenuItem();
			this.openMenuItem = new System.Windows.Forms.MenuItem();
			this.saveMenuItem = new System.Windows.Forms.MenuItem();
			this.saveAsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.selectLanguageMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.applyChangesMenuItem = new System.Windows.Forms.MenuItem();
			this.cancelChangesMenuItem = new System.Windows.Forms.MenuItem();
			this.editMenuItem = new System.Windows.Forms.MenuItem();
			this.undoMenuItem = new System.Windows.Forms.MenuItem();
			this.redoMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.cutObjectsMenuItem = new System.Windows.Forms.MenuItem();
			this.copyObjectsMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteObjectsMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteObjectsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.arrangeMenuItem = new System.Windows.Forms.MenuItem();
			this.bringToFrontMenuItem = new System.Windows.Forms.MenuItem();
			this.moveForwardMenuItem = new System.Windows.Forms.MenuItem();
			this.moveBackMenuItem = new System.Windows.Forms.MenuItem();
			this.sendToBackMenuItem = new System.Windows.Forms.MenuItem();
			this.insertMenuItem = new System.Windows.Forms.MenuItem();
			this.viewMenuItem = new System.Windows.Forms.MenuItem();
			this.selectMenuItem = new System.Windows.Forms.MenuItem();
			this.panMenuItem = new System.Windows.Forms.MenuItem();
			this.viewSep1MenuItem = new System.Windows.Forms.MenuItem();
			this.pageWidthMenuItem = new System.Windows.Forms.MenuItem();
			this.wholePageMenuItem = new System.Windows.Forms.MenuItem();
			this.actualSizeMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.zoomInMenuItem = new System.Windows.Forms.MenuItem();
			this.zoomOutMenuItem = new System.Windows.Forms.MenuItem();
			this.windowZoomMenuItem = new System.Windows.Forms.MenuItem();
			this.dynamicZoomMenuItem = new System.Windows.Forms.MenuItem();
			this.customZoomMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.showGridMenuItem = new System.Windows.Forms.MenuItem();
			this.snapToGridMenuItem = new System.Windows.Forms.MenuItem();
			this.showObjectBoundsMenuItem = new System.Windows.Forms.MenuItem();
			this.layoutBandsMenuItem = new System.Windows.Forms.MenuItem();
			this.showRulersMenuItem = new System.Windows.Forms.MenuItem();
			this.reportMenuItem = new System.Windows.Forms.MenuItem();
			this.documentPropertiesMenuItem = new System.Windows.Forms.MenuItem();
			this.pagePropertiesMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.addPageMenuItem = new System.Windows.Forms.MenuItem();
			this.deletePageMenuItem = new System.Windows.Forms.MenuItem();
			this.sepMenuItem2 = new System.Windows.Forms.MenuItem();
			this.testScriptMenuItem = new System.Windows.Forms.MenuItem();
			this.previewMenuItem = new System.Windows.Forms.MenuItem();
			this.windowMenuItem = new System.Windows.Forms.MenuItem();
			this.errorListMenuItem = new System.Windows.Forms.MenuItem();
			this.toolWindowMenuItem = new System.Windows.Forms.MenuItem();
			this.helpMenuItem = new System.Windows.Forms.MenuItem();
			this.helpContentsItem = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.designerToolBarControl1 = new NineRays.Reporting.Designer.DesignerToolBar();
			this.designerErrorList = new NineRays.Reporting.Designer.DesignerErrorList();
			this.errrorListSplitter = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolWindowSplitter = new System.Windows.Forms.Splitter();
			this.designerToolBox = new NineRays.Reporting.Designer.DesignerToolBox();
			this.toolWindowPanel = new System.Windows.Forms.Panel();
			this.toolWindowTabControl = new System.Windows.Forms.TabControl();
			this.propertiesTabPage = new System.Windows.Forms.TabPage();
			this.objectsPropertyGrid = new NineRays.Reporting.Designer.DesignerPropertyGrid();
			this.dataSourceTabPage = new System.Windows.Forms.TabPage();
			this.designerDataSourcesTree1 = new NineRays.Reporting.Designer.DesignerDataSourcesTree();
			this.documentTreeTabPage = new System.Windows.Forms.TabPage();
			this.designerDocumentTree1 = new NineRays.Reporting.Designer.DesignerDocumentTree();
			this.cl = new NineRays.Basics.Localization.ControlLocalizer(this.components);
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.panel1.SuspendLayout();
			this.toolWindowPanel.SuspendLayout();
			this.toolWindowTabControl.SuspendLayout();
			this.propertiesTabPage.SuspendLayout();
			this.dataSourceTabPage.SuspendLayout();
			this.documentTreeTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// designerStatusBar
			// 
			this.designerStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.designerStatusBar.Location = new System.Drawing.Point(0, 385);
			this.designerStatusBar.Name = "designerStatusBar";
			this.designerStatusBar.Size = new System.Drawing.Size(592, 24);
			this.designerStatusBar.TabIndex = 2;
			// 
			// reportDesigner
			// 
			this.reportDesigner.Dock = System.Windows.Forms.DockStyle.Fill;
			this.reportDesigner.Document = null;
			this.reportDesigner.Location = new System.Drawing.Point(24, 0);
			this.reportDesigner.Name = "reportDesigner";
			this.reportDesigner.PageNumber = 0;
			this.reportDesigner.Size = new System.Drawing.Size(333, 210);
			this.reportDesigner.TabIndex = 13;
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.fileMenuItem,
																					 this.editMenuItem,
																					 this.insertMenuItem,
																					 this.viewMenuItem,
																					 this.reportMenuItem,
																					 this.windowMenuItem,
																					 this.helpMenuItem});
			// 
			// fileMenuItem
			// 
			this.fileMenuItem.Index = 0;
			this.fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.newMenuItem,
																						 this.openMenuItem,
																						 this.saveMenuItem,
																						 this.saveAsMenuItem,
																						 this.menuItem6,
																						 this.selectLanguageMenuItem,
																						 this.menuItem2,
																						 this.applyChangesMenuItem,
																						 this.cancelChangesMenuItem});
			this.fileMenuItem.Text = "&File";
			// 
			// newMenuItem
			// 
			this.newMenuItem.Index = 0;
			this.newMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.newMenuItem.Text = "&New";
			// 
			// openMenuItem
			// 
			this.openMenuItem.Index = 1;
			this.openMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.openMenuItem.Text = "&Open";
			// 
			// saveMenuItem
			// 
			this.saveMenuItem.Index = 2;
			this.saveMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.saveMenuItem.Text = "&Save";
			// 
			// saveAsMenuItem
			// 
			this.saveAsMenuItem.Index = 3;
			this.saveAsMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftS;
			this.saveAsMenuItem.Text = "Save &As ...";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 4;
			this.menuItem6.Text = "-";
			// 
			// selectLanguageMenuItem
			// 
			this.selectLanguageMenuItem.Index = 5;
			this.selectLanguageMenuItem.Text = "Select Language";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 6;
			this.menuItem2.Text = "-";
			// 
			// applyChangesMenuItem
			// 
			this.applyChangesMenuItem.Index = 7;
			this.applyChangesMenuItem.Text = "Apply changes and Close";
			this.applyChangesMenuItem.Click += new System.EventHandler(this.applyChangesMenuItem_Click);
			// 
			// cancelChangesMenuItem
			// 
			this.cancelChangesMenuItem.Index = 8;
			this.cancelChangesMenuItem.Text = "Cancel changes and Close";
			this.cancelChangesMenuItem.Click += new System.EventHandler(this.cancelChangesMenuItem_Click);
			// 
			// editMenuItem
			// 
			this.editMenuItem.Index = 1;
			this.editMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.undoMenuItem,
																						  this.redoMenuItem,
																						  this.menuItem1,
																						  this.cutObjectsMenuItem,
																						  this.copyObjectsMenuItem,
																						  this.pasteObjectsMenuItem,
																						  this.deleteObjectsMenuItem,
																						  this.menuItem9,
																						  this.arrangeMenuItem});
			this.editMenuItem.Text = "&Edit";
			// 
			// undoMenuItem
			// 
			this.undoMenuItem.Index = 0;
			this.undoMenuItem.Text = "Undo";
			// 
			// redoMenuItem
			// 
			this.redoMenuItem.Index = 1;
			this.redoMenuItem.Text = "Redo";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// cutObjectsMenuItem
			// 
			this.cutObjectsMenuItem.Index = 3;
			this.cutObjectsMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.cutObjectsMenuItem.Text = "C&ut";
			// 
			// copyObjectsMenuItem
			// 
			this.copyObjectsMenuItem.Index = 4;
			this.copyObjectsMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.copyObjectsMenuItem.Text = "&Copy";
			// 
			// pasteObjectsMenuItem
			// 
			this.pasteObjectsMenuItem.Index = 5;
			this.pasteObjectsMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.pasteObjectsMenuItem.Text = "&Paste";
			// 
			// deleteObjectsMenuItem
			// 
			this.deleteObjectsMenuItem.Index = 6;
			this.deleteObjectsMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.deleteObjectsMenuItem.Text = "&Delete";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 7;
			this.menuItem9.Text = "-";
			// 
			// arrangeMenuItem
			// 
			this.arrangeMenuItem.Index = 8;
			this.arrangeMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.bringToFrontMenuItem,
																							 this.moveForwardMenuItem,
																							 this.moveBackMenuItem,
																							 this.sendToBackMenuItem});
			this.arrangeMenuItem.Text = "&Arrange";
			// 
			// bringToFrontMenuItem
			// 
			this.bringToFrontMenuItem.Index = 0;
			this.bringToFrontMenuItem.Text = "Put to Back";
			// 
			// moveForwardMenuItem
			// 
			this.moveForwardMenuItem.Index = 1;
			this.moveForwardMenuItem.Text = "Move To Front";
			// 
			// moveBackMenuItem
			// 
			this.moveBackMenuItem.Index = 2;
			this.moveBackMenuItem.Text = "Move Forward";
			// 
			// sendToBackMenuItem
			// 
			this.sendToBackMenuItem.Index = 3;
			this.sendToBackMenuItem.Text = "MoveBackward";
			// 
			// insertMenuItem
			// 
			this.insertMenuItem.Index = 2;
			this.insertMenuItem.Text = "&Insert";
			// 
			// viewMenuItem
			// 
			this.viewMenuItem.Index = 3;
			this.viewMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.selectMenuItem,
																						 this.panMenuItem,
																						 this.viewSep1MenuItem,
																						 this.pageWidthMenuItem,
																						 this.wholePageMenuItem,
																						 this.actualSizeMenuItem,
																						 this.menuItem13,
																						 this.zoomInMenuItem,
																						 this.zoomOutMenuItem,
																						 this.windowZoomMenuItem,
																						 this.dynamicZoomMenuItem,
																						 this.customZoomMenuItem,
																						 this.menuItem3,
																						 this.showGridMenuItem,
																						 this.snapToGridMenuItem,
																						 this.showObjectBoundsMenuItem,
																						 this.layoutBandsMenuItem,
																						 this.showRulersMenuItem});
			this.viewMenuItem.Text = "&View";
			// 
			// selectMenuItem
			// 
			this.selectMenuItem.Index = 0;
			this.selectMenuItem.Text = "Select";
			// 
			// panMenuItem
			// 
			this.panMenuItem.Index = 1;
			this.panMenuItem.Text = "Pan";
			// 
			// viewSep1MenuItem
			// 
			this.viewSep1MenuItem.Index = 2;
			this.viewSep1MenuItem.Text = "-";
			// 
			// pageWidthMenuItem
			// 
			this.pageWidthMenuItem.Index = 3;
			this.pageWidthMenuItem.Text = "PageWidth";
			// 
			// wholePageMenuItem
			// 
			this.wholePageMenuItem.Index = 4;
			this.wholePageMenuItem.Text = "WholePage";
			// 
			// actualSizeMenuItem
			// 
			this.actualSizeMenuItem.Index = 5;
			this.actualSizeMenuItem.Text = "ActualSize";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 6;
			this.menuItem13.Text = "-";
			// 
			// zoomInMenuItem
			// 
			this.zoomInMenuItem.Index = 7;
			this.zoomInMenuItem.Text = "ZoomIn";
			// 
			// zoomOutMenuItem
			// 
			this.zoomOutMenuItem.Index = 8;
			this.zoomOutMenuItem.Text = "ZoomOut";
			// 
			// windowZoomMenuItem
			// 
			this.windowZoomMenuItem.Index = 9;
			this.windowZoomMenuItem.Text = "WindowZoom";
			// 
			// dynamicZoomMenuItem
			// 
			this.dynamicZoomMenuItem.Index = 10;
			this.dynamicZoomMenuItem.Text = "DynamicZoom";
			// 
			// customZoomMenuItem
			// 
			this.customZoomMenuItem.Index = 11;
			this.customZoomMenuItem.Text = "CustomZoom";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 12;
			this.menuItem3.Text = "-";
			// 
			// showGridMenuItem
			// 
			this.showGridMenuItem.Index = 13;
			this.showGridMenuItem.Text = "ShowGrid";
			// 
			// snapToGridMenuItem
			// 
			this.snapToGridMenuItem.Index = 14;
			this.snapToGridMenuItem.Text = "SnapToGrid";
			// 
			// showObjectBoundsMenuItem
			// 
			this.showObjectBoundsMenuItem.Index = 15;
			this.showObjectBoundsMenuItem.Text = "ShowObjectBounds";
			// 
			// layoutBandsMenuItem
			// 
			this.layoutBandsMenuItem.Index = 16;
			this.layoutBandsMenuItem.Text = "LayoutBand";
			// 
			// showRulersMenuItem
			// 
			this.showRulersMenuItem.Checked = true;
			this.showRulersMenuItem.Index = 17;
			this.showRulersMenuItem.Text = "Show Rulers";
			// 
			// reportMenuItem
			// 
			this.reportMenuItem.Index = 4;
			this.reportMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.documentPropertiesMenuItem,
																							this.pagePropertiesMenuItem,
																							this.menuItem16,
																							this.addPageMenuItem,
																							this.deletePageMenuItem,
																							this.sepMenuItem2,
																							this.testScriptMenuItem,
																							this.previewMenuItem});
			this.reportMenuItem.Text = "&Report";
			// 
			// documentPropertiesMenuItem
			// 
			this.documentPropertiesMenuItem.Index = 0;
			this.documentPropertiesMenuItem.Text = "D&ocument properties";
			// 
			// pagePropertiesMenuItem
			// 
			this.pagePropertiesMenuItem.Index = 1;
			this.pagePropertiesMenuItem.Text = "&Page  properties";
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 2;
			this.menuItem16.Text = "-";
			// 
			// addPageMenuItem
			// 
			this.addPageMenuItem.Index = 3;
			this.addPageMenuItem.Text = "&Add Page";
			// 
			// deletePageMenuItem
			// 
			this.deletePageMenuItem.Index = 4;
			this.deletePageMenuItem.Text = "&Delete Page";
			// 
			// sepMenuItem2
			// 
			this.sepMenuItem2.Index = 5;
			this.sepMenuItem2.Text = "-";
			// 
			// testScriptMenuItem
			// 
			this.testScriptMenuItem.Index = 6;
			this.testScriptMenuItem.Text = "&Test Script";
			// 
			// previewMenuItem
			// 
			this.previewMenuItem.Index = 7;
			this.previewMenuItem.Text = "P&review Report";
			// 
			// windowMenuItem
			// 
			this.windowMenuItem.Index = 5;
			this.windowMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.errorListMenuItem,
																							this.toolWindowMenuItem});
			this.windowMenuItem.Text = "&Window";
			// 
			// errorListMenuItem
			// 
			this.errorListMenuItem.Index = 0;
			this.errorListMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlE;
			this.errorListMenuItem.Text = "&Error List";
			this.errorListMenuItem.Click += new System.EventHandler(this.errorListMenuItem_Click);
			// 
			// toolWindowMenuItem
			// 
			this.toolWindowMenuItem.Checked = true;
			this.toolWindowMenuItem.Index = 1;
			this.toolWindowMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.toolWindowMenuItem.Text = "&Tool Window";
			this.toolWindowMenuItem.Click += new System.EventHandler(this.toolWindow_Click);
			// 
			// helpMenuItem
			// 
			this.helpMenuItem.Index = 6;
			this.helpMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.helpContentsItem,
																						  this.aboutMenuItem});
			this.helpMenuItem.Text = "&Help";
			// 
			// helpContentsItem
			// 
			this.helpContentsItem.Index = 0;
			this.helpContentsItem.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.helpContentsItem.Text = "Contents...";
			this.helpContentsItem.Click += new System.EventHandler(this.helpContentsItem_Click);
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 1;
			this.aboutMenuItem.Text = "&About";
			this.aboutMenuItem.Visible = false;
			// 
			// designerToolBarControl1
			// 
			this.designerToolBarControl1.Designer = this.reportDesigner;
			this.designerToolBarControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.designerToolBarControl1.Location = new System.Drawing.Point(0, 0);
			this.designerToolBarControl1.Name = "designerToolBarControl1";
			this.designerToolBarControl1.Size = new System.Drawing.Size(592, 72);
			this.designerToolBarControl1.TabIndex = 3;
			// 
			// designerErrorList
			// 
			this.designerErrorList.Designer = this.reportDesigner;
			this.designerErrorList.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.designerErrorList.Location = new System.Drawing.Point(0, 285);
			this.designerErrorList.Name = "designerErrorList";
			this.designerErrorList.Size = new System.Drawing.Size(592, 100);
			this.designerErrorList.TabIndex = 8;
			this.designerErrorList.Visible = false;
			// 
			// errrorListSplitter
			// 
			this.errrorListSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.errrorListSplitter.Location = new System.Drawing.Point(0, 282);
			this.errrorListSplitter.MinExtra = 100;
			this.errrorListSplitter.MinSize = 100;
			this.errrorListSplitter.Name = "errrorListSplitter";
			this.errrorListSplitter.Size = new System.Drawing.Size(592, 3);
			this.errrorListSplitter.TabIndex = 9;
			this.errrorListSplitter.TabStop = false;
			this.errrorListSplitter.Visible = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.reportDesigner);
			this.panel1.Controls.Add(this.toolWindowSplitter);
			this.panel1.Controls.Add(this.designerToolBox);
			this.panel1.Controls.Add(this.toolWindowPanel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 72);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(592, 210);
			this.panel1.TabIndex = 11;
			// 
			// toolWindowSplitter
			// 
			this.toolWindowSplitter.Dock = System.Windows.Forms.DockStyle.Right;
			this.toolWindowSplitter.Location = new System.Drawing.Point(357, 0);
			this.toolWindowSplitter.MinSize = 100;
			this.toolWindowSplitter.Name = "toolWindowSplitter";
			this.toolWindowSplitter.Size = new System.Drawing.Size(3, 210);
			this.toolWindowSplitter.TabIndex = 14;
			this.toolWindowSplitter.TabStop = false;
			// 
			// designerToolBox
			// 
			this.designerToolBox.Designer = this.reportDesigner;
			this.designerToolBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.designerToolBox.Location = new System.Drawing.Point(0, 0);
			this.designerToolBox.Name = "designerToolBox";
			this.designerToolBox.Size = new System.Drawing.Size(24, 210);
			this.designerToolBox.TabIndex = 11;
			// 
			// toolWindowPanel
			// 
			this.toolWindowPanel.Controls.Add(this.toolWindowTabControl);
			this.toolWindowPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.toolWindowPanel.DockPadding.All = 2;
			this.toolWindowPanel.Location = new System.Drawing.Point(360, 0);
			this.toolWindowPanel.Name = "toolWindowPanel";
			this.toolWindowPanel.Size = new System.Drawing.Size(232, 210);
			this.toolWindowPanel.TabIndex = 12;
			// 
			// toolWindowTabControl
			// 
			this.toolWindowTabControl.Controls.Add(this.propertiesTabPage);
			this.toolWindowTabControl.Controls.Add(this.dataSourceTabPage);
			this.toolWindowTabControl.Controls.Add(this.documentTreeTabPage);
			this.toolWindowTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolWindowTabControl.ItemSize = new System.Drawing.Size(58, 18);
			this.toolWindowTabControl.Location = new System.Drawing.Point(2, 2);
			this.toolWindowTabControl.Name = "toolWindowTabControl";
			this.toolWindowTabControl.SelectedIndex = 0;
			this.toolWindowTabControl.Size = new System.Drawing.Size(228, 206);
			this.toolWindowTabControl.TabIndex = 7;
			// 
			// propertiesTabPage
			// 
			this.propertiesTabPage.Controls.Add(this.objectsPropertyGrid);
			this.propertiesTabPage.Location = new System.Drawing.Point(4, 22);
			this.propertiesTabPage.Name = "propertiesTabPage";
			this.propertiesTabPage.Size = new System.Drawing.Size(220, 180);
			this.propertiesTabPage.TabIndex = 0;
			this.propertiesTabPage.Text = "Properties";
			// 
			// objectsPropertyGrid
			// 
			this.objectsPropertyGrid.Designer = this.reportDesigner;
			this.objectsPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.objectsPropertyGrid.DockPadding.All = 2;
			this.objectsPropertyGrid.Location = new System.Drawing.Point(0, 0);
			this.objectsPropertyGrid.Name = "objectsPropertyGrid";
			this.objectsPropertyGrid.Size = new System.Drawing.Size(220, 180);
			this.objectsPropertyGrid.TabIndex = 4;
			// 
			// dataSourceTabPage
			// 
			this.dataSourceTabPage.Controls.Add(this.designerDataSourcesTree1);
			this.dataSourceTabPage.Location = new System.Drawing.Point(4, 22);
			this.dataSourceTabPage.Name = "dataSourceTabPage";
			this.dataSourceTabPage.Size = new System.Drawing.Size(220, 180);
			this.dataSourceTabPage.TabIndex = 2;
			this.dataSourceTabPage.Text = "Data Sources";
			this.dataSourceTabPage.Visible = false;
			// 
			// designerDataSourcesTree1
			// 
			this.designerDataSourcesTree1.Designer = this.reportDesigner;
			this.designerDataSourcesTree1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.designerDataSourcesTree1.Location = new System.Drawing.Point(0, 0);
			this.designerDataSourcesTree1.Name = "designerDataSourcesTree1";
			this.designerDataSourcesTree1.Size = new System.Drawing.Size(220, 180);
			this.designerDataSourcesTree1.TabIndex = 0;
			// 
			// documentTreeTabPage
			// 
			this.documentTreeTabPage.Controls.Add(this.designerDocumentTree1);
			this.documentTreeTabPage.Location = new System.Drawing.Point(4, 22);
			this.documentTreeTabPage.Name = "documentTreeTabPage";
			this.documentTreeTabPage.Size = new System.Drawing.Size(220, 180);
			this.documentTreeTabPage.TabIndex = 3;
			this.documentTreeTabPage.Text = "Document Tree";
			this.documentTreeTabPage.Visible = false;
			// 
			// designerDocumentTree1
			// 
			this.designerDocumentTree1.Designer = this.reportDesigner;
			this.designerDocumentTree1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.designerDocumentTree1.Location = new System.Drawing.Point(0, 0);
			this.designerDocumentTree1.Name = "designerDocumentTree1";
			this.designerDocumentTree1.Size = new System.Drawing.Size(220, 180);
			this.designerDocumentTree1.TabIndex = 6;
			// 
			// cl
			// 
			this.cl.Control = this;
			this.cl.Section = "DesignerForm";
			this.cl.Localize += new System.EventHandler(this.cl_Localize);
			// 
			// ReportDesignerForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 409);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.errrorListSplitter);
			this.Controls.Add(this.designerErrorList);
			this.Controls.Add(this.designerStatusBar);
			this.Controls.Add(this.designerToolBarControl1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "ReportDesignerForm";
			this.ShowInTaskbar = false;
			this.Text = "Report Designer";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ReportDesignerForm_Closing);
			this.panel1.ResumeLayout(false);
			this.toolWindowPanel.ResumeLayout(false);
			this.toolWindowTabControl.ResumeLayout(false);
			this.propertiesTabPage.ResumeLayout(false);
			this.dataSourceTabPage.ResumeLayout(false);
			this.documentTreeTabPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region InitActions
		/// <summary>
		/// Binds each menu item to a designer action looked up by name, so that action's behaviour
		/// drives the item. Adding the form to Designer.Tools is what lets the designer call
		/// UpdateTool later.
		/// </summary>
		void InitActions()
		{
			if (Designer != null)
			{
				Designer.Tools.Add(this);
				Designer.Actions["SelectMode"].BindControl(this.selectMenuItem);
				Designer.Actions["PanMode"].BindControl(this.panMenuItem);
				Designer.Actions["ZoomInMode"].BindControl(this.zoomInMenuItem);
				Designer.Actions["ZoomOutMode"].BindControl(this.zoomOutMenuItem);
				Designer.Actions["WindowZoomMode"].BindControl(this.windowZoomMenuItem);
				Designer.Actions["DynamicZoomMode"].BindControl(this.dynamicZoomMenuItem);
				Designer.Actions["NewDocument"].BindControl(this.newMenuItem);
				Designer.Actions["Open"].BindControl(this.openMenuItem);
				Designer.Actions["Save"].BindControl(this.saveMenuItem);
				Designer.Actions["SaveAs"].BindControl(this.saveAsMenuItem);
				Designer.Actions["DeleteObjects"].BindControl(this.deleteObjectsMenuItem);
				Designer.Actions["AddPage"].BindControl(this.addPageMenuItem);
				Designer.Actions["DeletePage"].BindControl(this.deletePageMenuItem);
				Designer.Actions["DocumentProperties"].BindControl(this.documentPropertiesMenuItem);
				Designer.Actions["PageProperties"].BindControl(this.pagePropertiesMenuItem);
				Designer.Actions["CutObjects"].BindControl(this.cutObjectsMenuItem);
				Designer.Actions["CopyObjects"].BindControl(this.copyObjectsMenuItem);
				Designer.Actions["PasteObjects"].BindControl(this.pasteObjectsMenuItem);
				Designer.Actions["CustomZoom"].BindControl(this.customZoomMenuItem);
				Designer.Actions["Undo"].BindControl(this.undoMenuItem);
				Designer.Actions["Redo"].BindControl(this.redoMenuItem);
				Designer.Actions["Preview"].BindControl(this.previewMenuItem);
				Designer.Actions["CheckScript"].BindControl(this.testScriptMenuItem);
				Designer.Actions["BringToFront"].BindControl(this.bringToFrontMenuItem);
				Designer.Actions["MoveForward"].BindControl(this.moveForwardMenuItem);
				Designer.Actions["MoveBack"].BindControl(this.moveBackMenuItem);
				Designer.Actions["SendToBack"].BindControl(this.sendToBackMenuItem);
				Designer.Actions["PageWidth"].BindControl(this.pageWidthMenuItem);
				Designer.Actions["WholePage"].BindControl(this.wholePageMenuItem);
				Designer.Actions["ActualSize"].BindControl(this.actualSizeMenuItem);
				Designer.Actions["ShowGrid"].BindControl(this.showGridMenuItem);
				Designer.Actions["SnapToGrid"].BindControl(this.snapToGridMenuItem);
				Designer.Actions["ShowObjectBounds"].BindControl(this.showObjectBoundsMenuItem);
				Designer.Actions["LayoutBands"].BindControl(this.layoutBandsMenuItem);
				Designer.Actions["SelectLanguage"].BindControl(this.selectLanguageMenuItem);
				Designer.Actions["ShowRulers"].BindControl(showRulersMenuItem);
				Designer.Actions["About"].BindControl(this.aboutMenuItem);
				// Both the document and page property actions also switch the tool window to the
				// Properties tab, through the same handler.
				Designer.Actions["DocumentProperties"].Execute += new EventHandler(this.DesignerForm_DocumentProperties_Execute);
				Designer.Actions["PageProperties"].Execute += new EventHandler(this.DesignerForm_DocumentProperties_Execute);
				PrepareInsertMenu();
				// The About item stays hidden even after its action is bound.
				aboutMenuItem.Visible = false;
			}
		}
		#endregion

		#region ToolWindow
		/// <summary>
		/// With no document, the whole tool panel is disabled, but its tabs are left as they are.
		/// Template documents get the Data Sources and Document Tree tabs; other documents keep
		/// only Properties. The two tabs are always added and removed together, so checking one of
		/// them is enough to avoid adding both twice.
		/// </summary>
		void UpdateToolWindowVisible()
		{
			if (Designer.Document != null)
			{
				toolWindowPanel.Enabled = true;
				if (Designer.Document.IsTemplate)
				{
					if (!toolWindowTabControl.TabPages.Contains(dataSourceTabPage))
					{
						toolWindowTabControl.TabPages.Add(dataSourceTabPage);
						toolWindowTabControl.TabPages.Add(documentTreeTabPage);
					}
				}
				else
				{
					toolWindowTabControl.TabPages.Remove(dataSourceTabPage);
					toolWindowTabControl.TabPages.Remove(documentTreeTabPage);
				}
			}
			else
			{
				toolWindowPanel.Enabled = false;
			}
		}

		#endregion
		#region IDesignerTool Members

		/// <summary>
		/// arg.Init rebuilds the document-dependent UI: the Insert menu and the tool tabs. The
		/// error list is shown when the designer holds a non-null CompilerResults value and hidden
		/// otherwise.
		/// </summary>
		public void UpdateTool(DesignerToolArgs arg)
		{
			if (arg.Init)
			{
				PrepareInsertMenu();
				UpdateToolWindowVisible();
			}
			if (arg.UpdateErrorList)
			{
				Type t = Designer.GetType();
				// Looks only for a non-public instance property. If it is missing or public,
				// propertyInfo is null and the error list is hidden.
				PropertyInfo propertyInfo = t.GetProperty("CompilerResults",BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic);
				if (propertyInfo != null && propertyInfo.GetValue(Designer,null) != null)
				{
					ShowErrorList = true;
				}
				else
				{
					ShowErrorList = false;
				}
				// Forces an immediate repaint so the change in the error list's visibility shows
				// at once.
				Update();

			}
		}
		/// <summary>
		/// Toggles through the ShowToolWindow setter, which keeps the panel, splitter and menu
		/// check mark consistent.
		/// </summary>
		private void toolWindow_Click(object sender, System.EventArgs e)
		{
			this.ShowToolWindow = !ShowToolWindow;
		}

		/// <summary>
		/// Rebuilds the Insert menu and reportControls from scratch from the library's list of
		/// control types. For non-template documents, types derived from Section are left out. For
		/// example, with types A, a Section subclass S and B, a non-template document gets menu
		/// items A and B, and reportControls holds [A, B]. Each caption is looked up under
		/// "Controls", with the type name used as both key and fallback. With no document, the
		/// existing menu is left unchanged.
		/// </summary>
		void PrepareInsertMenu()
		{
			if (Designer.Document != null)
			{
				insertMenuItem.MenuItems.Clear();
				int i = 0;
				reportControls.Clear();
				foreach(Type type in NineRays.Reporting.DOM.ReportControl.ControlTypes)
				{
					if (Designer.Document.IsTemplate || !type.IsSubclassOf(typeof(Section)))
					{
						MenuItem m = new MenuItem(
							LocalizationManager.GetString("Controls",type.Name,type.Name),insertReportControl);
						m.Index = i;
						insertMenuItem.MenuItems.Add(m);
						reportControls.Add(type);
					}
				}
			}
		}

		void PrepareActions()
		{
		}


		void IDesignerTool.SetStatusText(string text)
		{
		}
		#endregion

		/// <summary>
		/// The clicked item's Index is its position in the Insert menu. That position picks the
		/// matching type from reportControls, which was filled in the same loop.
		/// </summary>
		private void insertReportControl(object sender, System.EventArgs e)
		{
			Designer.InsertControl((Type)reportControls[((MenuItem)sender).Index]);
		}

		private void exitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Toggles through ShowErrorList, so the splitter and the menu check mark follow the list.
		/// </summary>
		private void errorListMenuItem_Click(object sender, System.EventArgs e)
		{
			ShowErrorList = !ShowErrorList;
		}


	
		/// <summary>
		/// Shared by the DocumentProperties and PageProperties actions. It only brings the property
		/// grid to the front; the action itself does the rest.
		/// </summary>
		private void DesignerForm_DocumentProperties_Execute(object sender, System.EventArgs e)
		{
			this.toolWindowTabControl.SelectedTab = this.propertiesTabPage;
		}


		/// <summary>
		/// Runs when the localizer applies a language. Each text falls back to the given default
		/// when no translation exists. Only these captions and tab titles are set here; the other
		/// menu items keep the text from InitializeComponent.
		/// </summary>
		private void cl_Localize(object sender, System.EventArgs e)
		{
			this.Text = cl.GetString("Text","Report Designer");
			this.fileMenuItem.Text = cl.GetString("fileMenuItem","&File");
			this.editMenuItem.Text = cl.GetString("editMenuItem","&Edit");
			this.insertMenuItem.Text = cl.GetString("insertMenuItem","&Insert");
			this.viewMenuItem.Text = cl.GetString("viewMenuItem","&View");
			this.reportMenuItem.Text = cl.GetString("reportMenuItem","&Report");
			this.windowMenuItem.Text = cl.GetString("windowMenuItem","&Window");
			this.helpMenuItem.Text = cl.GetString("helpMenuItem","&Help");
			this.aboutMenuItem.Text = cl.GetString("aboutMenuItem","&About");
			this.arrangeMenuItem.Text = cl.GetString("arrangeMenuItem","Arrange");
			this.errorListMenuItem.Text = cl.GetString("errorListMenuItem","&Error List");
			this.toolWindowMenuItem.Text = cl.GetString("toolWindowMenuItem","&Tool Window");
			propertiesTabPage.Text = cl.GetString("Properties","Properties");
			dataSourceTabPage.Text = cl.GetString("DataSources","Data Sources");
			documentTreeTabPage.Text = cl.GetString("DocumentTree","DocumentTree");
		}

		/// <summary>
		/// Prompts only when the result is Cancel and the Cancel-changes item was not used, for
		/// example when the window's close button is pressed. Yes turns the result into OK and No
		/// keeps it Cancel; both let the window close. The dialog's own Cancel resets the result to
		/// None and sets e.Cancel, so the designer stays open. Apply-changes sets OK, so it never
		/// reaches the prompt.
		/// </summary>
		private void ReportDesignerForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = false;
			if(this.DialogResult == DialogResult.Cancel && !_CancelMenuItemClicked)
			{
				DialogResult result = MessageBox.Show(this,"Do you want to apply changes to the report subroutine?","Apply changes",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
				switch (result)
				{
					case DialogResult.No:
						this.DialogResult = DialogResult.Cancel;
						break;
					case DialogResult.Yes:
						this.DialogResult = DialogResult.OK;
						break;
					case DialogResult.Cancel:
						this.DialogResult = DialogResult.None;
						e.Cancel = true;
						break;
				}
			}
		}

		private void applyChangesMenuItem_Click(object sender, System.EventArgs e)
		{
			// On a form shown modally, setting DialogResult closes it, so this both records OK and
			// ends the session.
			this.DialogResult = DialogResult.OK;
		}

		private void cancelChangesMenuItem_Click(object sender, System.EventArgs e)
		{
			// The flag must be set before DialogResult, because setting the result on a modal form
			// starts closing, and the Closing handler reads the flag.
			_CancelMenuItemClicked = true;
			this.DialogResult = DialogResult.Cancel;
		}

		private void helpContentsItem_Click(object sender, System.EventArgs e)
		{
			// Opens the help file from the application's base directory. Any failure, such as a
			// missing file, is shown in ExceptionForm instead of being passed on.
			try
			{
				System.Windows.Forms.Help.ShowHelp(this,AppDomain.CurrentDomain.BaseDirectory+"\\9Rays Report Sharp-Shooter User Guide.chm");
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex,"Error");
			}
		}
	}
}
