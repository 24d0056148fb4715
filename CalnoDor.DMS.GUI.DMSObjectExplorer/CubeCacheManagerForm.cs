/*
 * Shows the stateful cubes in a list view and, for the selected cube, the cache key values
 * reported by the DMSOLAP plugin, with toolbar and keyboard commands to build, drop and refresh a
 * cache. Key lists are kept per cube name in a Hashtable, so selecting a cube again reuses the
 * list already fetched. Each command that builds, drops or refreshes first removes that cube's
 * entry, so UpdateCacheList has to query the plugin again. Service must be set before Initialize
 * is called, because Initialize, Localize and the commands all read it. The constructor only
 * builds the controls.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	/// <summary>
	/// Summary description for CubeCacheManagerForm.
	/// </summary>
	public class CubeCacheManagerForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ToolBar keyValuesToolBar;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.ListBox keyValuesListBox;
		private System.Windows.Forms.ToolBarButton AddCacheButton;
		private System.Windows.Forms.ToolBarButton DropCacheButton;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;
		private CalnoDor.BOF.GUI.DataListView listView;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolBarButton RefreshButton;
		private DMSGUIService _Service;
		private System.Windows.Forms.Panel cubesPanel;
		private System.Windows.Forms.Panel waitPanel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label waitLabel;
		private System.Windows.Forms.TabPage CacheTabPage;
		/// <summary>
		/// Maps a cube name to the ArrayList from GetCubeCacheKeys. The list box is bound to that
		/// same ArrayList, which lets DropCacheButtonClick use the list box index to find the key
		/// value.
		/// </summary>
		private System.Collections.Hashtable cacheKeyValuesList;

		public CubeCacheManagerForm()
		{
			// This call is required by the Windows Form Designer.		
			InitializeComponent();

			// The list view is built here rather than in InitializeComponent. It is docked into
			// cubesPanel so it fills the space left of the splitter. Both selection and click
			// reload the key list.
			listView = new BOF.GUI.DataListView();
			listView.Dock = DockStyle.Fill;			
			listView.Parent = this.cubesPanel;
			listView.SelectedIndexChanged += new EventHandler(listView_SelectedIndexChanged); 			
			listView.Click += new EventHandler(listView_Click);
			cacheKeyValuesList = new Hashtable();			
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CubeCacheManagerForm));
			this.panel2 = new System.Windows.Forms.Panel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.CacheTabPage = new System.Windows.Forms.TabPage();
			this.keyValuesListBox = new System.Windows.Forms.ListBox();
			this.keyValuesToolBar = new System.Windows.Forms.ToolBar();
			this.AddCacheButton = new System.Windows.Forms.ToolBarButton();
			this.DropCacheButton = new System.Windows.Forms.ToolBarButton();
			this.RefreshButton = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.waitPanel = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.waitLabel = new System.Windows.Forms.Label();
			this.cubesPanel = new System.Windows.Forms.Panel();
			this.panel2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.CacheTabPage.SuspendLayout();
			this.waitPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.tabControl1);
			this.panel2.Controls.Add(this.keyValuesToolBar);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point(304, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(320, 381);
			this.panel2.TabIndex = 2;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.CacheTabPage);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 28);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(320, 353);
			this.tabControl1.TabIndex = 1;
			// 
			// CacheTabPage
			// 
			this.CacheTabPage.Controls.Add(this.keyValuesListBox);
			this.CacheTabPage.Location = new System.Drawing.Point(4, 22);
			this.CacheTabPage.Name = "CacheTabPage";
			this.CacheTabPage.Size = new System.Drawing.Size(312, 327);
			this.CacheTabPage.TabIndex = 0;
			this.CacheTabPage.Text = "Cache key values";
			// 
			// keyValuesListBox
			// 
			this.keyValuesListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.keyValuesListBox.Location = new System.Drawing.Point(0, 0);
			this.keyValuesListBox.Name = "keyValuesListBox";
			this.keyValuesListBox.Size = new System.Drawing.Size(312, 316);
			this.keyValuesListBox.TabIndex = 0;
			// 
			// keyValuesToolBar
			// 
			this.keyValuesToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.keyValuesToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																								this.AddCacheButton,
																								this.DropCacheButton,
																								this.RefreshButton});
			this.keyValuesToolBar.DropDownArrows = true;
			this.keyValuesToolBar.ImageList = this.imageList1;
			this.keyValuesToolBar.Location = new System.Drawing.Point(0, 0);
			this.keyValuesToolBar.Name = "keyValuesToolBar";
			this.keyValuesToolBar.ShowToolTips = true;
			this.keyValuesToolBar.Size = new System.Drawing.Size(320, 28);
			this.keyValuesToolBar.TabIndex = 0;
			this.keyValuesToolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.keyValuesToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.keyValuesToolBar_ButtonClick);
			// 
			// AddCacheButton
			// 
			this.AddCacheButton.ImageIndex = 1;
			this.AddCacheButton.Text = "Create cache";
			// 
			// DropCacheButton
			// 
			this.DropCacheButton.ImageIndex = 0;
			this.DropCacheButton.Text = "Drop cache";
			// 
			// RefreshButton
			// 
			this.RefreshButton.ImageIndex = 2;
			this.RefreshButton.Text = "Refresh";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth4Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.White;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(301, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 381);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// waitPanel
			// 
			this.waitPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.waitPanel.Controls.Add(this.groupBox1);
			this.waitPanel.Location = new System.Drawing.Point(180, 136);
			this.waitPanel.Name = "waitPanel";
			this.waitPanel.Size = new System.Drawing.Size(324, 96);
			this.waitPanel.TabIndex = 4;
			this.waitPanel.Visible = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.waitLabel);
			this.groupBox1.Location = new System.Drawing.Point(6, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(312, 85);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// waitLabel
			// 
			this.waitLabel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.waitLabel.Location = new System.Drawing.Point(8, 8);
			this.waitLabel.Name = "waitLabel";
			this.waitLabel.Size = new System.Drawing.Size(288, 72);
			this.waitLabel.TabIndex = 0;
			this.waitLabel.Text = "Processing cube cache. Please wait...";
			this.waitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cubesPanel
			// 
			this.cubesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cubesPanel.Location = new System.Drawing.Point(0, 0);
			this.cubesPanel.Name = "cubesPanel";
			this.cubesPanel.Size = new System.Drawing.Size(301, 381);
			this.cubesPanel.TabIndex = 5;
			// 
			// CubeCacheManagerForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(624, 381);
			this.Controls.Add(this.waitPanel);
			this.Controls.Add(this.cubesPanel);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel2);
			this.KeyPreview = true;
			this.Name = "CubeCacheManagerForm";
			this.ShowInTaskbar = false;
			this.Text = "Cubes cache manager";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CubeCacheManagerForm_KeyDown);
			this.panel2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.CacheTabPage.ResumeLayout(false);
			this.waitPanel.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public DMSGUIService Service
		{
			get{return _Service;}
			set{_Service = value;}
		}

		void Localize()
		{
			Text = Service.NLSManager["CubeCacheManagerForm.Text"];
			AddCacheButton.Text = Service.NLSManager["CubeCacheManagerForm.AddCacheButton.Text"];
			DropCacheButton.Text = Service.NLSManager["CubeCacheManagerForm.DropCacheButton.Text"];
			RefreshButton.Text = Service.NLSManager["CubeCacheManagerForm.RefreshButton.Text"];
			CacheTabPage.Text = Service.NLSManager["CubeCacheManagerForm.CacheTabPage.Text"];
			waitLabel.Text = Service.NLSManager["CubeCacheManagerForm.waitLabel.Text"];
		}

		#region Initialization
		/// <summary>
		/// Loads only the cube master rows that match IS_STATEFULL=1, selects the first one if any
		/// exist, and then applies the localized texts.
		/// </summary>
		public void Initialize()
		{			
			// load cubes			
			IBusinessObjectBLL bllCubes = this.Service.DMSService.BOFService.BLLayers["BOF__CUBE_MASTER"];
			BusinessObjectList cubes = bllCubes.GetObjectList(this.Service.DMSService.BOFService.Tables["BOF__CUBE_MASTER"], "IS_STATEFULL=1");
			listView.SetObjectList(cubes);
			if(listView.ObjectList.Count > 0)
				listView.SelectedIndex = 0;
			// localize
			Localize();
		}
		#endregion

		#region Event handlers
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateCacheList();			
		}

		/// <summary>
		/// Returns without a selection. Otherwise it reads CUBE_NAME and binds either the list
		/// already held for it or a new list fetched from the plugin. Errors are shown in a dialog,
		/// not rethrown.
		/// </summary>
		private void UpdateCacheList()
		{
			try
			{
				if(listView.SelectedIndex < 0)
					return;
				string cubeName = (string)listView.ObjectList[listView.SelectedIndex]["CUBE_NAME"].Value;
				// check if we alerady have values for it
				if(cacheKeyValuesList.ContainsKey(cubeName))
					keyValuesListBox.DataSource = cacheKeyValuesList[cubeName];
				else
				{
					IDMSOlapService olap = (IDMSOlapService)Service.DMSService.Modules["DMSOLAP"].GetPlugin();
					ArrayList keyValues = olap.GetCubeCacheKeys(cubeName);
					// Runs only after the entry has been stored, so a failed fetch leaves no entry
					// and the next call tries again. Add cannot hit a duplicate key, because the
					// ContainsKey check above rules that out.
					cacheKeyValuesList.Add(cubeName, keyValues);
					keyValuesListBox.DataSource = cacheKeyValuesList[cubeName];
				}				
			}			
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
			}

		}

		private void listView_Click(object sender, EventArgs e)
		{		
			UpdateCacheList();
		}

		#endregion

		#region Toolbar
		private void keyValuesToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button == AddCacheButton)
				AddCacheButtonClick();
			else if(e.Button == DropCacheButton)
				DropCacheButtonClick();
			else if(e.Button == RefreshButton)
				RefreshCacheButtonClick();

		}
		#endregion
		#region Buttons

		/// <summary>
		/// Asks for a date. On OK it rebuilds the cube's cache for that value and then drops the
		/// stale key list and reloads it. The wait panel is hidden after the try/catch, so it also
		/// goes away when the rebuild fails.
		/// </summary>
		void AddCacheButtonClick()
		{						
			try
			{
				if(listView.SelectedIndex < 0)
					return;
				CacheValueInputForm form = new CacheValueInputForm(Service);				
				if(form.ShowDialog(this) == DialogResult.OK)
				{
					waitPanel.Visible = true;
					// Forces the wait panel to paint now. Without this it would not appear until
					// the blocking plugin call returns.
					this.Update();
					string cubeName = (string)listView.ObjectList[listView.SelectedIndex]["CUBE_NAME"].Value;
					IDMSOlapService olap = (IDMSOlapService)Service.DMSService.Modules["DMSOLAP"].GetPlugin();
					olap.RebuildCache(cubeName, form.Value);					
					// remove from list of cached
					if(cacheKeyValuesList.ContainsKey(cubeName))
						cacheKeyValuesList.Remove(cubeName);
					// update list
					UpdateCacheList();
				}				
			}			
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);			
			}
			waitPanel.Visible = false;
		}

		void DropCacheButtonClick()
		{
			try
			{
				if(listView.SelectedIndex < 0 ||
					keyValuesListBox.SelectedIndex < 0)
					return;

				if(MessageBox.Show(null, Service.NLSManager["nls_DeleteCachePrompt"], 
					Service.NLSManager["nls_DeleteDialogCaption"], 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					waitPanel.Visible = true;
					this.Update();
					string cubeName = (string)listView.ObjectList[listView.SelectedIndex]["CUBE_NAME"].Value;
					IDMSOlapService olap = (IDMSOlapService)Service.DMSService.Modules["DMSOLAP"].GetPlugin();
					// Picks the key value from the cached ArrayList by the list box position. This
					// works because that list is the box's DataSource.
					Object keyValue = ((ArrayList)cacheKeyValuesList[cubeName])[keyValuesListBox.SelectedIndex];
					olap.DropCache(cubeName, keyValue);					
					// remove from list of cached
					if(cacheKeyValuesList.ContainsKey(cubeName))
						cacheKeyValuesList.Remove(cubeName);
					UpdateCacheList();
				}
				
			}			
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);				
			}
			waitPanel.Visible = false;
		}

		/// <summary>
		/// Removing the entry makes UpdateCacheList query the plugin again instead of showing the
		/// held list.
		/// </summary>
		void RefreshCacheButtonClick()
		{			
			try
			{
				if(listView.SelectedIndex < 0)
					return;
				string cubeName = (string)listView.ObjectList[listView.SelectedIndex]["CUBE_NAME"].Value;
				// remove from list of cached
				if(cacheKeyValuesList.ContainsKey(cubeName))
					cacheKeyValuesList.Remove(cubeName);
				UpdateCacheList();
			}			
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);				
			}
		}
		#endregion

		/// <summary>
		/// KeyPreview is set, so the form gets these keys before the focused control does. F5
		/// refreshes, Ctrl+N builds a cache and Delete drops the selected one.
		/// </summary>
		private void CubeCacheManagerForm_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.F5: // refresh
					RefreshCacheButtonClick();
					e.Handled = true;
					break;
				// N without Ctrl is left unhandled, so it still reaches the focused control.
				case Keys.N:	
					if(e.Control)
					{
						AddCacheButtonClick();
						e.Handled = true;
					}
					break;
				case Keys.Delete:
					DropCacheButtonClick();
					e.Handled = true;
					break;
			}
		}

	}
}
