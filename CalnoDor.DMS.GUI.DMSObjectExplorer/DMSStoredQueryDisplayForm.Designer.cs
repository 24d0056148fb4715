using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Repository;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer {
	/// <summary>
	/// Summary description for DMSStoredQueryDisplayForm.
	/// </summary>
	public class DMSStoredQueryDisplayForm : System.Windows.Forms.Form {
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		private DevExpress.XtraBars.Bar bar1;
		private System.Windows.Forms.ImageList ToolbarImageList;
		private DevExpress.XtraGrid.Views.Card.CardView cardView1;
		private System.ComponentModel.IContainer components;

		private DMSGUIService _Service;
		private System.Collections.Hashtable _SubroutineMenuHash;
		private PopupMenu ActionsPopupMenu;
		private PopupMenu PrintPopupMenu;
		private DevExpress.XtraGrid.GridControl xtragrid;
		private BarLargeButtonItem CopyButton;
		private BarLargeButtonItem RefreshButton;
		private BarLargeButtonItem ActionsButton;
		private BarLargeButtonItem PrintButton;

		private CalnoDor.BOF.TableMaster _QueryTag;
		private CalnoDor.BOF.BusinessObject _QueryTagObject;
		private CalnoDor.BOF.BusinessObject _StoredQuery;
		private TableItemDesc _TableItemDesc;
		private DevExpress.XtraBars.BarStaticItem statusBarText;
		private DevExpress.XtraBars.Bar statusBar;
		private DataSet _DataSet;

		public DMSStoredQueryDisplayForm() {
			InitializeComponent();
			_SubroutineMenuHash = new Hashtable();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing )	{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DMSStoredQueryDisplayForm));
			this.cardView1 = new DevExpress.XtraGrid.Views.Card.CardView();
			this.xtragrid = new DevExpress.XtraGrid.GridControl();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.barManager1 = new DevExpress.XtraBars.BarManager();
			this.bar1 = new DevExpress.XtraBars.Bar();
			this.CopyButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.RefreshButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.ActionsButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.ActionsPopupMenu = new DevExpress.XtraBars.PopupMenu();
			this.PrintButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.PrintPopupMenu = new DevExpress.XtraBars.PopupMenu();
			this.statusBar = new DevExpress.XtraBars.Bar();
			this.statusBarText = new DevExpress.XtraBars.BarStaticItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.ToolbarImageList = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cardView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.xtragrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ActionsPopupMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PrintPopupMenu)).BeginInit();
			this.SuspendLayout();
			// 
			// cardView1
			// 
			this.cardView1.FocusedCardTopFieldIndex = 0;
			this.cardView1.GridControl = this.xtragrid;
			this.cardView1.Name = "cardView1";
			this.cardView1.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
			// 
			// xtragrid
			// 
			this.xtragrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xtragrid.EmbeddedNavigator.Name = "";
			gridLevelNode1.LevelTemplate = this.cardView1;
			gridLevelNode1.RelationName = "Level1";
			this.xtragrid.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
																								gridLevelNode1});
			this.xtragrid.Location = new System.Drawing.Point(0, 42);
			this.xtragrid.MainView = this.gridView1;
			this.xtragrid.Name = "xtragrid";
			this.xtragrid.Size = new System.Drawing.Size(720, 417);
			this.xtragrid.TabIndex = 4;
			this.xtragrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																									this.gridView1,
																									this.cardView1});
			// 
			// gridView1
			// 
			this.gridView1.GridControl = this.xtragrid;
			this.gridView1.Name = "gridView1";
			this.gridView1.OptionsBehavior.Editable = false;
			this.gridView1.OptionsPrint.AutoWidth = false;
			this.gridView1.OptionsView.ColumnAutoWidth = false;
			// 
			// barManager1
			// 
			this.barManager1.AllowCustomization = false;
			this.barManager1.AllowQuickCustomization = false;
			this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
																			 this.bar1,
																			 this.statusBar});
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Images = this.ToolbarImageList;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																				 this.statusBarText,
																				 this.CopyButton,
																				 this.RefreshButton,
																				 this.ActionsButton,
																				 this.PrintButton});
			this.barManager1.MaxItemId = 13;
			this.barManager1.StatusBar = this.statusBar;
			// 
			// bar1
			// 
			this.bar1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.bar1.BarName = "Stored Query";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																							  new DevExpress.XtraBars.LinkPersistInfo(this.CopyButton),
																							  new DevExpress.XtraBars.LinkPersistInfo(this.RefreshButton),
																							  new DevExpress.XtraBars.LinkPersistInfo(this.ActionsButton),
																							  new DevExpress.XtraBars.LinkPersistInfo(this.PrintButton)});
			this.bar1.OptionsBar.DisableClose = true;
			this.bar1.OptionsBar.RotateWhenVertical = false;
			this.bar1.OptionsBar.UseWholeRow = true;
			this.bar1.Text = "Stored Query";
			// 
			// CopyButton
			// 
			this.CopyButton.Caption = "Copy";
			this.CopyButton.Id = 7;
			this.CopyButton.ImageIndex = 4;
			this.CopyButton.Name = "CopyButton";
			this.CopyButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.CopyButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CopyButton_ItemClick);
			// 
			// RefreshButton
			// 
			this.RefreshButton.Caption = "Refresh";
			this.RefreshButton.Id = 8;
			this.RefreshButton.ImageIndex = 3;
			this.RefreshButton.Name = "RefreshButton";
			this.RefreshButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.RefreshButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.RefreshButton_ItemClick);
			// 
			// ActionsButton
			// 
			this.ActionsButton.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			this.ActionsButton.Caption = "Actions";
			this.ActionsButton.DropDownControl = this.ActionsPopupMenu;
			this.ActionsButton.Id = 9;
			this.ActionsButton.ImageIndex = 8;
			this.ActionsButton.Name = "ActionsButton";
			this.ActionsButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.ActionsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ActionsButton_ItemClick);
			// 
			// ActionsPopupMenu
			// 
			this.ActionsPopupMenu.Manager = this.barManager1;
			this.ActionsPopupMenu.Name = "ActionsPopupMenu";
			// 
			// PrintButton
			// 
			this.PrintButton.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			this.PrintButton.Caption = "Print";
			this.PrintButton.DropDownControl = this.PrintPopupMenu;
			this.PrintButton.Id = 10;
			this.PrintButton.ImageIndex = 7;
			this.PrintButton.Name = "PrintButton";
			this.PrintButton.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.PrintButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PrintButton_ItemClick);
			// 
			// PrintPopupMenu
			// 
			this.PrintPopupMenu.Manager = this.barManager1;
			this.PrintPopupMenu.Name = "PrintPopupMenu";
			// 
			// statusBar
			// 
			this.statusBar.BarName = "Status bar";
			this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.statusBar.DockCol = 0;
			this.statusBar.DockRow = 0;
			this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.statusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																								   new DevExpress.XtraBars.LinkPersistInfo(this.statusBarText)});
			this.statusBar.OptionsBar.AllowQuickCustomization = false;
			this.statusBar.OptionsBar.DisableClose = true;
			this.statusBar.OptionsBar.DisableCustomization = true;
			this.statusBar.OptionsBar.DrawDragBorder = false;
			this.statusBar.OptionsBar.DrawSizeGrip = true;
			this.statusBar.OptionsBar.UseWholeRow = true;
			this.statusBar.Text = "Status bar";
			// 
			// statusBarText
			// 
			this.statusBarText.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
			this.statusBarText.Caption = "SampleText";
			this.statusBarText.Id = 4;
			this.statusBarText.Name = "statusBarText";
			this.statusBarText.TextAlignment = System.Drawing.StringAlignment.Near;
			this.statusBarText.Width = 32;
			// 
			// ToolbarImageList
			// 
			this.ToolbarImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.ToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ToolbarImageList.ImageStream")));
			this.ToolbarImageList.TransparentColor = System.Drawing.Color.White;
			// 
			// DMSStoredQueryDisplayForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(720, 478);
			this.Controls.Add(this.xtragrid);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DMSStoredQueryDisplayForm";
			this.Text = "DMSStoredQueryDisplayForm";
			this.Closed += new System.EventHandler(this.DMSStoredQueryDisplayForm_Closed);
			((System.ComponentModel.ISupportInitialize)(this.cardView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.xtragrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ActionsPopupMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PrintPopupMenu)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		// Service
		public DMSGUIService Service {
			get { return _Service; }
			set { _Service = value; }
		}

		// Initialize
		public bool Initialize(TableItemDesc tableItem){
			try
			{
				if (tableItem.icon != null)
				{
					this.Icon = (tableItem.icon is Icon)?(Icon)tableItem.icon:Icon.FromHandle(((Bitmap)tableItem.icon).GetHicon());
				}

				_QueryTag = tableItem.queryTag;
				_TableItemDesc = tableItem;
				CalnoDor.BOF.IBusinessObjectBLL bLayer = Service.DMSService.BOFService.BLLayers[CalnoDor.BOF.StaticData.Tables.StoredQuery.TableName];
				_StoredQuery = bLayer.Load(CalnoDor.BOF.StaticData.Tables.StoredQuery, new object[]{tableItem.tableName});

				Localize();

				if (!RefreshList())
					return false;

				RebuildMenus();

				// Restore Grid Layout
				LoadGridLayout();
			}
			catch(Exception e)
			{
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
			}

			return true;
		}

		private void Localize() {
			CopyButton.Caption		= _Service.NLSManager["DMSTableEditorForm.CopyButton.Text"];
			RefreshButton.Caption	= _Service.NLSManager["DMSTableEditorForm.RefreshButton.Text"];
			PrintButton.Caption		= _Service.NLSManager["DMSTableEditorForm.PrintButton.Text"] + "  ";
			ActionsButton.Caption	= _Service.NLSManager["DMSTableEditorForm.ActionsButton.Text"] + "  ";
		}

		// RebuildMenus
		public void RebuildMenus(){
			// Подменю
			BarButtonItem ActionsMenuItem;
			CalnoDor.BOF.BusinessObjectList subroutines = this.Service.DMSService.BOFService.Subroutines;

			PrintPopupMenu.ItemLinks.Clear();
			ActionsPopupMenu.ItemLinks.Clear();

			_SubroutineMenuHash.Clear();
			int defaultItemsCount = 0;
			for (int i = 0; i < subroutines.Count; i++) {
				CalnoDor.BOF.BusinessObject subroutine = subroutines[i];
				if (subroutine["TABLE_NAME"].Value != null) {
					bool ok = subroutine["TABLE_NAME"].ToString() == _TableItemDesc.tableName;
					int itemType = Convert.ToInt32(subroutine["ITEM_TYPE"].Value);
					ok = ok && (itemType == (int)CalnoDor.BOF.ESubroutineItemType.TABLE_ITEM || 
						itemType == (int)CalnoDor.BOF.ESubroutineItemType.GRID_ITEM || 
						itemType == (int)CalnoDor.BOF.ESubroutineItemType.PRINT_ITEM);
					if (ok) {
						ActionsMenuItem = new BarButtonItem(barManager1, (string)subroutine["DESCRIPTION"].Value);
						if ((int)subroutine["ORDER_NUMBER"].Value == 0) {
							ActionsMenuItem.OwnFont = new Font(ActionsMenuItem.OwnFont, FontStyle.Bold);
							ActionsMenuItem.UseOwnFont = true;
							ActionsMenuItem.Tag = true;
							defaultItemsCount++;
						}
						if (itemType == (int)CalnoDor.BOF.ESubroutineItemType.GRID_ITEM || 
							itemType == (int)CalnoDor.BOF.ESubroutineItemType.PRINT_ITEM) {
							PrintPopupMenu.AddItem(ActionsMenuItem);
							ActionsMenuItem.ItemClick += new ItemClickEventHandler(PrintItem_ItemClick);
						}
						else {
							ActionsPopupMenu.AddItem(ActionsMenuItem);
							ActionsMenuItem.ItemClick += new ItemClickEventHandler(ActionsItem_ItemClick);
						}
					
						_SubroutineMenuHash.Add(ActionsMenuItem.Id, subroutine["NAME"].Value);
					}
				}
			}

			ActionsMenuItem = new BarButtonItem(barManager1, _Service.NLSManager["nls_Print"]);
			PrintPopupMenu.AddItem(ActionsMenuItem);
			ActionsMenuItem.ItemClick += new ItemClickEventHandler(GridPrintItem_ItemClick);
			ActionsMenuItem.Name = "GridPrint";

			if (defaultItemsCount == 0)
			{
				ActionsMenuItem.OwnFont = new Font(ActionsMenuItem.OwnFont, FontStyle.Bold);
				ActionsMenuItem.UseOwnFont = true;
				ActionsMenuItem.Tag = true;
			}

			PrintButton.Visibility = PrintPopupMenu.ItemLinks.Count > 0 ? BarItemVisibility.Always : BarItemVisibility.Never;
			ActionsButton.Visibility = ActionsPopupMenu.ItemLinks.Count > 0 ? BarItemVisibility.Always : BarItemVisibility.Never;
		}

		// PrintDefault
		public void PrintDefault() 
		{
			ExecuteDefaultItem(PrintPopupMenu);
		}

		// ActionDefault
		public void ActionDefault() 
		{
			ExecuteDefaultItem(ActionsPopupMenu);
		}

		// ExecuteDefaultItem
		private void ExecuteDefaultItem(PopupMenu menu)
		{
			if (menu.ItemLinks.Count > 0)
			{
				for (int i = 0; i < menu.ItemLinks.Count; i++)
				{
					BarButtonItem item = menu.ItemLinks[i].Item as BarButtonItem;
					if (item.Tag != null)
					{
						ItemClickEventArgs e = new ItemClickEventArgs(item, menu.ItemLinks[i]);
						if (item.Name == "GridPrint")
						{
							GridPrintItem_ItemClick(item, e);
						}
						else if (item.Container == PrintPopupMenu)
						{
							PrintItem_ItemClick(item, e);
						}
						else
						{
							ActionsItem_ItemClick(item, e);
						}
						break;
					}
				}
			}
		}

		// RefreshList
		public bool RefreshList() {
			return RefreshList(true);
		}

		// RefreshList
		public bool RefreshList(bool needExecuteQueryTag)
		{
			try
			{
				object[] queryTagFieldValues = null;
				if (_QueryTag != null) {
					// запрос аргументов для выборки
					if (_QueryTagObject == null) {
						_QueryTagObject = new CalnoDor.BOF.BusinessObject(_QueryTag);
					}
					if (!CalnoDor.BOF.GUI.BOEditDialog.Execute(_QueryTagObject)) {
						return false;
					}
					ArrayList list = _QueryTag.GetFieldList();
					queryTagFieldValues = new object[list.Count];
					for (int i = 0; i < list.Count; i++) {
						queryTagFieldValues[i] = _QueryTagObject[((CalnoDor.BOF.FieldMaster)list[i]).FieldName].Value;
					}
				}

				_DataSet = this._Service.DMSService.BOFService.DALProvider.ExecuteDataSet((string)_StoredQuery["SCRIPT"].Value, queryTagFieldValues);
				xtragrid.DataSource = _DataSet;
				xtragrid.DataMember = _DataSet.Tables[0].TableName;
				int count = _DataSet.Tables.Count > 0 ? _DataSet.Tables[0].Rows.Count: 0;
				this.statusBarText.Caption = string.Format(_Service.NLSManager["nls_RecordsCount"], count);
				this.Text = _StoredQuery["QUERY_NAME"].ToString();
				gridView1.BestFitColumns();
				return true;
			} 
			catch(Exception e) {
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
				return false;
			}
		}

		// SelectedObject
		public DataRow SelectedObject
		{
			get { return xtragrid.BindingContext[_DataSet, xtragrid.DataMember] == null ? null : ((DataRowView)xtragrid.BindingContext[_DataSet, xtragrid.DataMember].Current).Row; }
		}

		// PrintItem_ItemClick
		private void PrintItem_ItemClick(object sender, ItemClickEventArgs e) {
			try{
				string subroutineFilter = _SubroutineMenuHash[e.Item.Id].ToString();
				this._Service.DMSService.BOFService.RunSubroutine(subroutineFilter, CalnoDor.BOF.ESubroutineCallMethod.Run.ToString(), new object[]{SelectedObject, _DataSet, _QueryTagObject});
			}
			catch(Exception ex) {
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
			}
		}

		// ActionsItem_ItemClick
		private void ActionsItem_ItemClick(object sender, ItemClickEventArgs e) {
			try{
				string subroutineFilter = _SubroutineMenuHash[e.Item.Id].ToString();
				this._Service.DMSService.BOFService.RunSubroutine(subroutineFilter, CalnoDor.BOF.ESubroutineCallMethod.Run.ToString(), new object[]{SelectedObject, _DataSet, _QueryTagObject});
			}
			catch(Exception ex) {
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
			}
		}

		// GridPrintItem_ItemClick
		private void GridPrintItem_ItemClick(object sender, ItemClickEventArgs e) {
			try{
				this.xtragrid.ShowPreview();
			}
			catch(Exception ex) {
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
			}
		}

		// RefreshButton_ItemClick
		private void RefreshButton_ItemClick(object sender, ItemClickEventArgs e) {
			this.RefreshList();
		}

		// CopyButton_ItemClick
		private void CopyButton_ItemClick(object sender, ItemClickEventArgs e) {
			if (xtragrid.DataMember != null && xtragrid.DataMember != string.Empty) {
				DataTable table = _DataSet.Tables[xtragrid.DataMember];
				string html = "<HTML><BODY><TABLE border=1 cellspacing = 0>";
				html = html + "<TR>";
				for (int i = 0; i < table.Columns.Count; i++)
					html = html + "<TH>" + table.Columns[i].ColumnName + "</TH>";
				html = html + "</TR>";
				for (int j = 0; j < table.Rows.Count; j++) {
					html = html + "<TR>";
					for (int i = 0; i < table.Columns.Count; i++)
						html = html + "<TD>" + Convert.ToString(table.Rows[j][table.Columns[i]]) + "</TD>";
					html = html + "</TR>";
				}
				DMSTableEditorForm.CopyHtmlToClipBoard(html, Text);
			}
		}

		// ActionsButton_ItemClick
		private void ActionsButton_ItemClick(object sender, ItemClickEventArgs e) {
			this.ActionDefault();
		}

		// PrintButton_ItemClick
		private void PrintButton_ItemClick(object sender, ItemClickEventArgs e) {
			this.PrintDefault();
		}

		// SaveGridLayout
		private void SaveGridLayout() {
			try{
				// stop save grid layout when off	
				if (!this.Service.StoreGridLayout)
				{
					return;
				}
				DevExpress.Utils.OptionsLayoutGrid layout = new DevExpress.Utils.OptionsLayoutGrid();
				layout.StoreAllOptions = true;
				layout.StoreAppearance = false;
				layout.Columns.StoreLayout = true;
				layout.Columns.AddNewColumns = true;
				layout.Columns.RemoveOldColumns = true;

				string registryKey = "HKEY_CURRENT_USER\\Software\\DM Automation\\Business Applications Architect\\" + _Service.DMSService.BOFService.Configuration.ApplicationName + "\\DMSStoredQuery\\";
				if (_TableItemDesc.command != null) {
					registryKey += _TableItemDesc.command.UniqueName;
				}
				else {
					registryKey += _StoredQuery["QUERY_NAME"].ToString();
				}
				this.xtragrid.DefaultView.SaveLayoutToRegistry(registryKey, layout);
			}
			catch(Exception e) {
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
			}
		}

		// LoadGridLayout
		private void LoadGridLayout() {
			try{
				// stop load grid layout when off	
				if (!this.Service.StoreGridLayout)
				{
					return;
				}
				DevExpress.Utils.OptionsLayoutGrid layout = new DevExpress.Utils.OptionsLayoutGrid();
				layout.StoreAllOptions = true;
				layout.StoreAppearance = false;
				layout.Columns.StoreLayout = true;
				layout.Columns.AddNewColumns = true;
				layout.Columns.RemoveOldColumns = true;

				string registryKey = "HKEY_CURRENT_USER\\Software\\DM Automation\\Business Applications Architect\\" + _Service.DMSService.BOFService.Configuration.ApplicationName + "\\DMSStoredQuery\\";
				if (_TableItemDesc.command != null) {
					registryKey += _TableItemDesc.command.UniqueName;
				}
				else {
					registryKey += _StoredQuery["QUERY_NAME"].ToString();
				}
				this.xtragrid.DefaultView.RestoreLayoutFromRegistry(registryKey);
			}
			catch(Exception e) {
				CalnoDor.BOF.GUI.ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
			}
		}

		private void DMSStoredQueryDisplayForm_Closed(object sender, System.EventArgs e) {
			SaveGridLayout();
		}
	}
}
