/*
 * Shows the registered data sources in a modal two-column list and lets the user log on, create a
 * repository, or add, edit and delete entries. Execute loads the sources through the service,
 * shows the form and reports whether a logon succeeded. On Load the service's list is copied into
 * _DataSources and one row is built per entry. Row i of the list always stands for entry i, so
 * each action reads the focused row's Index to find its entry, and each change is saved through
 * the service before the row is touched.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CalnoDor.BOF;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI
{
	internal class DataSourcesForm : Form
	{
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label promptLabel;
		private StatusBar statusBar1;
		private StatusBarPanel statusBarPanel;
		private System.Windows.Forms.Panel panel1;
		private ListView dsListView;
		private System.Windows.Forms.Panel panel3;
		private CalnoDor.DMS.GUI.DMSGUIService _Service;
		private System.Windows.Forms.Button createRepositoryButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.Button newButton;
		private System.Windows.Forms.Button logonButton;
		private System.Windows.Forms.ColumnHeader nameColumnHeader;
		private System.Windows.Forms.ColumnHeader descrColumnHeader;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Cleared after the first Activated event so that the first row is selected only once, not
		/// every time the form regains focus, such as after the edit dialog closes.
		/// </summary>
		private bool _FirstTimeActivation = true;

		/// <summary>
		/// The service's DataSourceInfoList. Adds and removes change it and the list rows at the
		/// same index so the two stay aligned.
		/// </summary>
		private DMSDataSourceInfoList _DataSources;

		public DataSourcesForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataSourcesForm));
			this.panel2 = new System.Windows.Forms.Panel();
			this.promptLabel = new System.Windows.Forms.Label();
			this.statusBar1 = new StatusBar();
			this.statusBarPanel = new StatusBarPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.dsListView = new ListView();
			this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.descrColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.panel3 = new System.Windows.Forms.Panel();
			this.createRepositoryButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.editButton = new System.Windows.Forms.Button();
			this.newButton = new System.Windows.Forms.Button();
			this.logonButton = new System.Windows.Forms.Button();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel)).BeginInit();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.Controls.Add(this.promptLabel);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(568, 64);
			this.panel2.TabIndex = 3;
			// 
			// promptLabel
			// 
			this.promptLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.promptLabel.Location = new System.Drawing.Point(8, 8);
			this.promptLabel.Name = "promptLabel";
			this.promptLabel.Size = new System.Drawing.Size(544, 48);
			this.promptLabel.TabIndex = 0;
			this.promptLabel.Text = "From the list below select the data source you want to connect. Click \"Logon\" bu" +
				"tton to logon to the selected data source. Click \"Create repository\" button to" +
				" create repository in the selected data source. To register or modify data sour" +
				"ce use \"New...\" or \"Edit..\" buttons";
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 383);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new StatusBarPanel[] {
																	 this.statusBarPanel});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(568, 22);
			this.statusBar1.TabIndex = 5;
			// 
			// statusBarPanel
			// 
			this.statusBarPanel.AutoSize = StatusBarPanelAutoSize.Spring;
			this.statusBarPanel.Text = "Press F1 for help";
			this.statusBarPanel.Width = 552;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.dsListView);
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 64);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(568, 319);
			this.panel1.TabIndex = 6;
			// 
			// dsListView
			// 
			this.dsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.nameColumnHeader,
																						 this.descrColumnHeader});
			this.dsListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dsListView.FullRowSelect = true;
			this.dsListView.HideSelection = false;
			this.dsListView.Location = new System.Drawing.Point(0, 0);
			this.dsListView.MultiSelect = false;
			this.dsListView.Name = "dsListView";
			this.dsListView.Size = new System.Drawing.Size(456, 319);
			this.dsListView.TabIndex = 4;
			this.dsListView.View = System.Windows.Forms.View.Details;
			this.dsListView.DoubleClick += new System.EventHandler(this.dsListView_DoubleClick);
			// 
			// nameColumnHeader
			// 
			this.nameColumnHeader.Text = "Description";
			this.nameColumnHeader.Width = 227;
			// 
			// descrColumnHeader
			// 
			this.descrColumnHeader.Text = "Connection String";
			this.descrColumnHeader.Width = 182;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.createRepositoryButton);
			this.panel3.Controls.Add(this.deleteButton);
			this.panel3.Controls.Add(this.editButton);
			this.panel3.Controls.Add(this.newButton);
			this.panel3.Controls.Add(this.logonButton);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel3.Location = new System.Drawing.Point(456, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(112, 319);
			this.panel3.TabIndex = 3;
			// 
			// createRepositoryButton
			// 
			this.createRepositoryButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.createRepositoryButton.Location = new System.Drawing.Point(16, 56);
			this.createRepositoryButton.Name = "createRepositoryButton";
			this.createRepositoryButton.Size = new System.Drawing.Size(80, 40);
			this.createRepositoryButton.TabIndex = 9;
			this.createRepositoryButton.Text = "Create repository";
			this.createRepositoryButton.Click += new System.EventHandler(this.createRepositoryButton_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.deleteButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.deleteButton.Location = new System.Drawing.Point(16, 288);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(80, 23);
			this.deleteButton.TabIndex = 12;
			this.deleteButton.Text = "Delete...";
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// editButton
			// 
			this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.editButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.editButton.Location = new System.Drawing.Point(16, 248);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(80, 23);
			this.editButton.TabIndex = 11;
			this.editButton.Text = "Edit...";
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			// 
			// newButton
			// 
			this.newButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.newButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.newButton.Location = new System.Drawing.Point(16, 208);
			this.newButton.Name = "newButton";
			this.newButton.Size = new System.Drawing.Size(80, 23);
			this.newButton.TabIndex = 10;
			this.newButton.Text = "New...";
			this.newButton.Click += new System.EventHandler(this.newButton_Click);
			// 
			// logonButton
			// 
			this.logonButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.logonButton.Location = new System.Drawing.Point(16, 19);
			this.logonButton.Name = "logonButton";
			this.logonButton.Size = new System.Drawing.Size(80, 23);
			this.logonButton.TabIndex = 8;
			this.logonButton.Text = "Logon";
			this.logonButton.Click += new System.EventHandler(this.logonButton_Click);
			// 
			// DataSourcesForm
			// 
			this.AcceptButton = this.logonButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 405);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.panel2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "DataSourcesForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DMS Data Sources";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataSourcesForm_KeyDown);
			this.Load += new System.EventHandler(this.DataSourcesForm_Load);
			this.Activated += new System.EventHandler(this.DataSourcesForm_Activated);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion	

		public DMSGUIService Service
		{
			get
			{
				return _Service;
			}
			set
			{
				_Service = value;
			}
		}

		/// <summary>
		/// Returns true only when Logon set DialogResult to OK. Closing the form any other way
		/// gives false. The service must be set, because LoadDataSources runs before the form is
		/// shown.
		/// </summary>
		public static bool Execute(DMSGUIService service)
		{
			DataSourcesForm f = new DataSourcesForm();
			f.Service = service;
			f.Service.LoadDataSources();
			f.ShowDialog();
			return f.DialogResult == DialogResult.OK;
		}

		/// <summary>
		/// Replaces the designer texts with NLSManager strings keyed by form and control name. Load
		/// calls it after the rows are built.
		/// </summary>
		private void Localize()
		{
			this.Text = _Service.NLSManager["DataSourcesForm.Text"];
			this.newButton.Text = _Service.NLSManager["DataSourcesForm.newButton.Text"];
			this.editButton.Text = _Service.NLSManager["DataSourcesForm.editButton.Text"];
			this.deleteButton.Text = _Service.NLSManager["DataSourcesForm.deleteButton.Text"];
			this.logonButton.Text = _Service.NLSManager["DataSourcesForm.logonButton.Text"];
			this.nameColumnHeader.Text = _Service.NLSManager["DataSourcesForm.nameColumnHeader.Text"];
			this.descrColumnHeader.Text = _Service.NLSManager["DataSourcesForm.descrColumnHeader.Text"];
			this.createRepositoryButton.Text = _Service.NLSManager["DataSourcesForm.createRepositoryButton.Text"];
			this.promptLabel.Text = _Service.NLSManager["DataSourcesForm.promptLabel.Text"];
		}

		/// <summary>
		/// Rebuilds the rows from a fresh load so the list and _DataSources match again after a
		/// failed add, edit or delete. Errors here are shown in a dialog, not thrown.
		/// </summary>
		private void ReloadDatasources()
		{
			try
			{
				dsListView.Items.Clear();
				this.Service.LoadDataSources();
				_DataSources = Service.DataSourceInfoList;
				CreateLVItems();
			}
			catch(Exception e)
			{
				ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
			}
		}

		private void DataSourcesForm_Load(object sender, EventArgs e)
		{
			_DataSources = Service.DataSourceInfoList;
			CreateLVItems();
			Localize();
		}

		private void CreateLVItems()
		{
			dsListView.Items.Clear();
			for (int i = 0; i < _DataSources.Count; i++)
				CreateLVItem(_DataSources[i]);
		}

		private void CreateLVItem(DMSDataSourceInfo di)
		{
			ListViewItem li = new ListViewItem();
			li.Text = di.Description;
			// Only the part before the first semicolon is shown, followed by "...". For example
			// "Server=a;Database=b" shows as "Server=a...", and a string with no semicolon is
			// shown whole.
			int p = di.ConnectionString.IndexOf(";");
			string constr = (p < 0) ? di.ConnectionString : di.ConnectionString.Substring(0, di.ConnectionString.IndexOf(";")) + "...";
			li.SubItems.Add(constr);
			dsListView.Items.Add(li);
		}

		private void UpdateLVItem(DMSDataSourceInfo di, int itemIndex)
		{
			ListViewItem li = dsListView.Items[itemIndex];
			li.Text = di.Description;
			int p = di.ConnectionString.IndexOf(";");
			string constr = (p < 0) ? di.ConnectionString : di.ConnectionString.Substring(0, di.ConnectionString.IndexOf(";")) + "...";
			// Rows built by CreateLVItem already have a second subitem, so its text is replaced.
			// Otherwise the subitem is added.
			if (li.SubItems.Count > 1)
				li.SubItems[1].Text = constr;
			else
				li.SubItems.Add(constr);
		}

		private void logonButton_Click(object sender, EventArgs e)
		{
			Logon();
		}

		private void Logon()
		{
			try
			{
				// Logon needs both a focused row and a selection; it does nothing otherwise.
				if (dsListView.FocusedItem == null || dsListView.SelectedItems.Count == 0)
					return;
				DMSDataSourceInfo di = _DataSources[dsListView.FocusedItem.Index];
				// The entry's connection settings go into the BOF configuration, and the entry
				// becomes active, before the logon dialog opens. Setting DialogResult to OK closes
				// this modal form with success.
				Service.DMSService.BOFService.Configuration.ConnectionString = di.ConnectionString;
				_Service.DMSService.BOFService.Configuration.PermanentConnection = di.PermanentConnection;
				_Service.ActiveDataSource = di;
				if (LogonForm.Execute(Service, false))
					this.DialogResult = DialogResult.OK;
			}
			catch(Exception e)
			{
				ExceptionForm.ShowException(e, _Service.NLSManager["nls_Error"]);
			}
		}

		private void newButton_Click(object sender, EventArgs e)
		{
			try
			{
				DMSDataSourceInfo di = new DMSDataSourceInfo();
				// Defaults for a new entry. It is added to _DataSources, saved and given a row
				// only when the edit dialog returns true.
				di.PermanentConnection = true;
				di.AuthorizationType = AuthorizationType.User;
				di.Description = "New Database Application";

				if(DataSourcesEditForm.Execute(di, _Service, true))
				{
					_DataSources.Add(di);
					_Service.SaveDataSources();
					CreateLVItem(di);
				}
				dsListView.Focus();
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
				ReloadDatasources();
			}
		}

		private void editButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (dsListView.FocusedItem == null || dsListView.SelectedItems.Count == 0)
					return;
				int i = dsListView.FocusedItem.Index;
				DMSDataSourceInfo di = _DataSources[i];

				// Saves and refreshes row i only when the edit dialog returns true.
				if(DataSourcesEditForm.Execute(di, _Service, false))
				{
					_Service.SaveDataSources();
					UpdateLVItem(di, i);
				}
				dsListView.Focus();
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
				ReloadDatasources();
			}
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (dsListView.FocusedItem == null || dsListView.SelectedItems.Count == 0)
					return;
				// The prompt shows the focused row's text. On Yes the entry is removed from
				// _DataSources and saved, then the row at the same index is removed so the indexes
				// stay aligned.
				if (MessageBox.Show(null, string.Format(_Service.NLSManager["nls_DeleteDataSourcePrompt"], dsListView.FocusedItem.Text), _Service.NLSManager["nls_DeleteDialogCaption"], MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					int i = dsListView.FocusedItem.Index;
					_DataSources.RemoveAt(i);
					_Service.SaveDataSources();
					dsListView.Items.RemoveAt(i);
				}
				dsListView.Focus();
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
				ReloadDatasources();
			}
		}

		private void dsListView_DoubleClick(object sender, EventArgs e)
		{
			Logon();
		}

		private void DataSourcesForm_Activated(object sender, EventArgs e)
		{
			if (!_FirstTimeActivation) return;
			// Select the first database
			if (dsListView.Items.Count > 0)
			{
				dsListView.Items[0].Selected = true;
				dsListView.Items[0].Focused = true;
			}
			dsListView.Focus();
			_FirstTimeActivation = false;		
		}

		private void createRepositoryButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (dsListView.FocusedItem == null || dsListView.SelectedItems.Count == 0)
					return;
				// Makes the same configuration setup as Logon but passes true to LogonForm and
				// ignores its result, so this form stays open.
				if (MessageBox.Show(this, _Service.NLSManager["nls_CreateRepositoryPrompt"], this.createRepositoryButton.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					DMSDataSourceInfo di = this._DataSources[this.dsListView.FocusedItem.Index];
					Service.DMSService.BOFService.Configuration.ConnectionString = di.ConnectionString;
					_Service.DMSService.BOFService.Configuration.PermanentConnection = di.PermanentConnection;
					_Service.ActiveDataSource = di;
					LogonForm.Execute(this._Service, true);
				}
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
			}
		}

		private void ShowHelp()
		{
			try
			{
				// Opens the help file in the service base directory at its Logon topic. Failures
				// are shown in a dialog.
				System.Windows.Forms.Help.ShowHelp(this, Service.ServiceBaseDirectory + @"\BA Architect help.chm", System.Windows.Forms.HelpNavigator.Topic, "Logon.htm");
			}
			catch(Exception e)
			{
				ExceptionForm.ShowException(e, Service.NLSManager["nls_Error"]);
			}
		}

		private void DataSourcesForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				// KeyPreview lets the form see F1 before the focused control, and marking it
				// handled stops the key from going further.
				e.Handled = true;
				ShowHelp();
			}		
		}


	}
}
