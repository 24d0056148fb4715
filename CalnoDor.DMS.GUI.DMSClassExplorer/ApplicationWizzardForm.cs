/*
 * A three-page Windows Forms wizard: a welcome page, a table-selection page and a main-menu page,
 * shown one at a time by hiding and showing panels. Next and Back move between the pages, and
 * wizzardPageIndex records which one is current. Execute builds, localizes and shows the dialog
 * modally. On OK it copies the checked table rows into ImportedTables, along with the chosen
 * database, and the checked menu entries into MenuItems. Table rows come from the provider's
 * schema for the catalog selected in DatabaseComboBox. In import-only mode the dialog opens
 * directly on the table page with Finish showing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using CalnoDor.BOF.GUI;
using CalnoDor.BOF;

namespace CalnoDor.DMS.GUI.DMSClassExplorer
{
	public class ApplicationWizzardForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button previewButton;
		private System.Windows.Forms.Button deselectAllButton;
		private System.Windows.Forms.Button selectAllButton;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.Label promptLabel;
		private System.Windows.Forms.Panel secondPanel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button finishButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Panel firstPanel;
		private System.Windows.Forms.Label wellcomeLabel;
		private System.Windows.Forms.RichTextBox wellcomeRichTextBox;
		private System.Windows.Forms.Panel thirdPanel;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label titleLabel2;
		private System.Windows.Forms.Label promptLabel2;
		private System.Windows.Forms.CheckedListBox menuCheckedListBox;
		/// <summary>
		/// Backs the Service property. Every NLS lookup and schema query goes through it, so it
		/// must be set before Localize, GetCatalogs or GetSchemaTables run.
		/// </summary>
		private DMSGUIService _Service;
		/// <summary>
		/// Filled only by Execute after the dialog returns OK. After a cancel it stays null, and so
		/// does MenuItems.
		/// </summary>
		public TableDescList ImportedTables;
		public System.Collections.Specialized.StringCollection MenuItems;
		private System.Windows.Forms.Label promptLabel3;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panel1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// 0 is the welcome page, 1 the table page and 2 the menu page. Execute's import-only mode
		/// shows the table page without changing this value, but hides Next and Back there.
		/// </summary>
		private int wizzardPageIndex=0;
		/// <summary>
		/// Each row holds the table name as Text, the catalog in SubItems[1], the schema in
		/// SubItems[2] and the type in SubItems[3]. Execute and GetMenuTables read the row by these
		/// indexes.
		/// </summary>
		public System.Windows.Forms.ListView tablesListView;
		private System.Windows.Forms.ColumnHeader tableCatalogHeader;
		private System.Windows.Forms.ColumnHeader tableSchemaHeader;
		private System.Windows.Forms.ColumnHeader tableNameHeader;
		private System.Windows.Forms.ColumnHeader tableTypeHeader;
		internal System.Windows.Forms.CheckBox includeCatalogCheck;
		private System.Windows.Forms.Label DatabaseLabel;
		private System.Windows.Forms.ComboBox DatabaseComboBox;

		public ApplicationWizzardForm()
		{
			InitializeComponent();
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
		/// Returns the form whether or not the user pressed Finish, so callers tell OK from cancel
		/// by whether ImportedTables is null.
		/// </summary>
		public static ApplicationWizzardForm Execute(DMSGUIService service, bool importTablesOnly = false)
		{
			ApplicationWizzardForm form = new ApplicationWizzardForm();
			form.Service = service;
			
			form.thirdPanel.Visible = false;
			form.secondPanel.Visible = false;
			form.firstPanel.Visible = true;
			form.backButton.Visible = false;
			form.finishButton.Visible = false;
			form.nextButton.Visible = true;

			// Must follow the Service assignment, because every caption is read from
			// Service.NLSManager.
			form.Localize();

			// The import schema wizard opens on the table page and is finished from there.
			if (importTablesOnly)
			{
				// Set after Localize so that the import title replaces the wizard title Localize
				// just wrote.
				form.Text = form.Service.NLSManager["ImportSchemaCommand.Text"];
				form.firstPanel.Visible = false;
				form.secondPanel.Visible = true;
				form.nextButton.Visible = false;
				form.finishButton.Visible = true;
				// Runs before GetSchemaTables because the table query reads DatabaseComboBox.Text.
				form.GetCatalogs();
				form.GetSchemaTables();
			}

			// Only finishButton carries DialogResult.OK, so this branch runs only after Finish.
			if (form.ShowDialog(form.Service.ApplicationMainForm) == DialogResult.OK)
			{

				form.ImportedTables = new TableDescList();
				
				// The type column is not copied. For example, a checked row "Orders" with catalog
				// "Sales" and schema "dbo" becomes a TableDesc with exactly those three values.
				for (int i=0; i<form.tablesListView.Items.Count; i++)
				{
					if (form.tablesListView.Items[i].Checked)
					{
						TableDesc desc = new TableDesc();
						desc.TableName = form.tablesListView.Items[i].Text;
						desc.TableCatalog = form.tablesListView.Items[i].SubItems[1].Text;
						desc.TableSchema = form.tablesListView.Items[i].SubItems[2].Text;

						form.ImportedTables.Add(desc);
					}
				}

				form.ImportedTables.DatabaseName = form.DatabaseComboBox.Text;

				form.MenuItems = new System.Collections.Specialized.StringCollection();
				// Entries are the display strings GetMenuTables produced: full names or plain
				// table names, depending on includeCatalogCheck at that time.
				for (int i=0; i<form.menuCheckedListBox.Items.Count; i++)
				{
					if (form.menuCheckedListBox.GetItemChecked(i))
					{
						form.MenuItems.Add(form.menuCheckedListBox.Items[i].ToString());
					}
				}
			}

			return form;
		}

		private void Localize()
		{
			this.Text = _Service.NLSManager["ApplicationWizzardForm.Text"];
			titleLabel.Text = _Service.NLSManager["ImportSchemaWizzardForm.titleLabel.Text"];
			promptLabel.Text = _Service.NLSManager["ImportSchemaWizzardForm.promptLabel.Text"];

			tableNameHeader.Text = _Service.NLSManager["ImportSchemaWizzardForm.tableNameHeader.Text"];
			tableTypeHeader.Text = _Service.NLSManager["ImportSchemaWizzardForm.tableTypeHeader.Text"];
			selectAllButton.Text = _Service.NLSManager["ImportSchemaWizzardForm.selectAllButton.Text"];
			deselectAllButton.Text = _Service.NLSManager["ImportSchemaWizzardForm.deselectAllButton.Text"];
			previewButton.Text = _Service.NLSManager["ImportSchemaWizzardForm.previewButton.Text"];
			includeCatalogCheck.Text = _Service.NLSManager["ImportSchemaWizzardForm.includeCatalogCheck.Text"];

			titleLabel2.Text = _Service.NLSManager["ApplicationWizzardForm.titleLabel2.Text"];
			promptLabel2.Text = _Service.NLSManager["ApplicationWizzardForm.promptLabel2.Text"];
			promptLabel3.Text = _Service.NLSManager["ApplicationWizzardForm.promptLabel3.Text"];

			wellcomeLabel.Text = _Service.NLSManager["ApplicationWizzardForm.wellcomeLabel.Text"];
			wellcomeRichTextBox.Text = _Service.NLSManager["ApplicationWizzardForm.wellcomeRichTextBox.Text"];
			DatabaseLabel.Text = _Service.NLSManager["ApplicationWizzardForm.DatabaseLabel.Text"];
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ApplicationWizzardForm));
			this.secondPanel = new System.Windows.Forms.Panel();
			this.DatabaseComboBox = new System.Windows.Forms.ComboBox();
			this.DatabaseLabel = new System.Windows.Forms.Label();
			this.includeCatalogCheck = new System.Windows.Forms.CheckBox();
			this.tablesListView = new System.Windows.Forms.ListView();
			this.tableNameHeader = new System.Windows.Forms.ColumnHeader();
			this.tableCatalogHeader = new System.Windows.Forms.ColumnHeader();
			this.tableSchemaHeader = new System.Windows.Forms.ColumnHeader();
			this.tableTypeHeader = new System.Windows.Forms.ColumnHeader();
			this.previewButton = new System.Windows.Forms.Button();
			this.deselectAllButton = new System.Windows.Forms.Button();
			this.selectAllButton = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.titleLabel = new System.Windows.Forms.Label();
			this.promptLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.finishButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.backButton = new System.Windows.Forms.Button();
			this.firstPanel = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.wellcomeRichTextBox = new System.Windows.Forms.RichTextBox();
			this.wellcomeLabel = new System.Windows.Forms.Label();
			this.thirdPanel = new System.Windows.Forms.Panel();
			this.promptLabel3 = new System.Windows.Forms.Label();
			this.menuCheckedListBox = new System.Windows.Forms.CheckedListBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.titleLabel2 = new System.Windows.Forms.Label();
			this.promptLabel2 = new System.Windows.Forms.Label();
			this.secondPanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.firstPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.thirdPanel.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// secondPanel
			// 
			this.secondPanel.Controls.Add(this.DatabaseComboBox);
			this.secondPanel.Controls.Add(this.DatabaseLabel);
			this.secondPanel.Controls.Add(this.includeCatalogCheck);
			this.secondPanel.Controls.Add(this.tablesListView);
			this.secondPanel.Controls.Add(this.previewButton);
			this.secondPanel.Controls.Add(this.deselectAllButton);
			this.secondPanel.Controls.Add(this.selectAllButton);
			this.secondPanel.Controls.Add(this.panel2);
			this.secondPanel.Location = new System.Drawing.Point(0, 0);
			this.secondPanel.Name = "secondPanel";
			this.secondPanel.Size = new System.Drawing.Size(536, 336);
			this.secondPanel.TabIndex = 0;
			// 
			// DatabaseComboBox
			// 
			this.DatabaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DatabaseComboBox.Location = new System.Drawing.Point(136, 88);
			this.DatabaseComboBox.Name = "DatabaseComboBox";
			this.DatabaseComboBox.Size = new System.Drawing.Size(208, 21);
			this.DatabaseComboBox.TabIndex = 0;
			this.DatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this.DatabaseComboBox_SelectedIndexChanged);
			// 
			// DatabaseLabel
			// 
			this.DatabaseLabel.Location = new System.Drawing.Point(16, 88);
			this.DatabaseLabel.Name = "DatabaseLabel";
			this.DatabaseLabel.TabIndex = 11;
			this.DatabaseLabel.Text = "Database/Catalog";
			// 
			// includeCatalogCheck
			// 
			this.includeCatalogCheck.Location = new System.Drawing.Point(16, 272);
			this.includeCatalogCheck.Name = "includeCatalogCheck";
			this.includeCatalogCheck.Size = new System.Drawing.Size(488, 24);
			this.includeCatalogCheck.TabIndex = 2;
			this.includeCatalogCheck.Text = "Include catalog and schema names";
			// 
			// tablesListView
			// 
			this.tablesListView.CheckBoxes = true;
			this.tablesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.tableNameHeader,
																							  this.tableCatalogHeader,
																							  this.tableSchemaHeader,
																							  this.tableTypeHeader});
			this.tablesListView.FullRowSelect = true;
			this.tablesListView.Location = new System.Drawing.Point(16, 120);
			this.tablesListView.MultiSelect = false;
			this.tablesListView.Name = "tablesListView";
			this.tablesListView.Size = new System.Drawing.Size(504, 152);
			this.tablesListView.TabIndex = 1;
			this.tablesListView.View = System.Windows.Forms.View.Details;
			this.tablesListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.tablesListView_ColumnClick);
			// 
			// tableNameHeader
			// 
			this.tableNameHeader.Text = "Table name";
			this.tableNameHeader.Width = 184;
			// 
			// tableCatalogHeader
			// 
			this.tableCatalogHeader.Text = "Table Catalog";
			this.tableCatalogHeader.Width = 121;
			// 
			// tableSchemaHeader
			// 
			this.tableSchemaHeader.Text = "Table Schema";
			this.tableSchemaHeader.Width = 90;
			// 
			// tableTypeHeader
			// 
			this.tableTypeHeader.Text = "Type";
			this.tableTypeHeader.Width = 84;
			// 
			// previewButton
			// 
			this.previewButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.previewButton.Location = new System.Drawing.Point(248, 304);
			this.previewButton.Name = "previewButton";
			this.previewButton.Size = new System.Drawing.Size(96, 23);
			this.previewButton.TabIndex = 5;
			this.previewButton.Text = "Preview…";
			this.previewButton.Visible = false;
			// 
			// deselectAllButton
			// 
			this.deselectAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.deselectAllButton.Location = new System.Drawing.Point(136, 304);
			this.deselectAllButton.Name = "deselectAllButton";
			this.deselectAllButton.Size = new System.Drawing.Size(96, 23);
			this.deselectAllButton.TabIndex = 4;
			this.deselectAllButton.Text = "Deselect All";
			this.deselectAllButton.Click += new System.EventHandler(this.deselectAllButton_Click);
			// 
			// selectAllButton
			// 
			this.selectAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.selectAllButton.Location = new System.Drawing.Point(24, 304);
			this.selectAllButton.Name = "selectAllButton";
			this.selectAllButton.Size = new System.Drawing.Size(96, 23);
			this.selectAllButton.TabIndex = 3;
			this.selectAllButton.Text = "Select All";
			this.selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.Controls.Add(this.titleLabel);
			this.panel2.Controls.Add(this.promptLabel);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(536, 80);
			this.panel2.TabIndex = 5;
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.titleLabel.ForeColor = System.Drawing.Color.Black;
			this.titleLabel.Location = new System.Drawing.Point(8, 8);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(360, 16);
			this.titleLabel.TabIndex = 1;
			this.titleLabel.Text = "Select database objects";
			// 
			// promptLabel
			// 
			this.promptLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.promptLabel.ForeColor = System.Drawing.Color.Black;
			this.promptLabel.Location = new System.Drawing.Point(24, 24);
			this.promptLabel.Name = "promptLabel";
			this.promptLabel.Size = new System.Drawing.Size(344, 48);
			this.promptLabel.TabIndex = 0;
			this.promptLabel.Text = "Please select the database objects from the list below which you want to import t" +
				"o the repository";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(440, 344);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// finishButton
			// 
			this.finishButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.finishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.finishButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.finishButton.Location = new System.Drawing.Point(355, 344);
			this.finishButton.Name = "finishButton";
			this.finishButton.TabIndex = 7;
			this.finishButton.Text = "Finish";
			// 
			// nextButton
			// 
			this.nextButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.nextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.nextButton.Location = new System.Drawing.Point(355, 344);
			this.nextButton.Name = "nextButton";
			this.nextButton.TabIndex = 7;
			this.nextButton.Text = "Next >";
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// backButton
			// 
			this.backButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.backButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.backButton.Location = new System.Drawing.Point(280, 344);
			this.backButton.Name = "backButton";
			this.backButton.TabIndex = 6;
			this.backButton.Text = "< Back";
			this.backButton.Visible = false;
			this.backButton.Click += new System.EventHandler(this.backButton_Click);
			// 
			// firstPanel
			// 
			this.firstPanel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.firstPanel.Controls.Add(this.panel1);
			this.firstPanel.Controls.Add(this.wellcomeRichTextBox);
			this.firstPanel.Controls.Add(this.wellcomeLabel);
			this.firstPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.firstPanel.Location = new System.Drawing.Point(0, 0);
			this.firstPanel.Name = "firstPanel";
			this.firstPanel.Size = new System.Drawing.Size(538, 328);
			this.firstPanel.TabIndex = 10;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(168, 328);
			this.panel1.TabIndex = 3;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(168, 328);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// wellcomeRichTextBox
			// 
			this.wellcomeRichTextBox.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.wellcomeRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.wellcomeRichTextBox.Location = new System.Drawing.Point(184, 80);
			this.wellcomeRichTextBox.Name = "wellcomeRichTextBox";
			this.wellcomeRichTextBox.ReadOnly = true;
			this.wellcomeRichTextBox.Size = new System.Drawing.Size(344, 224);
			this.wellcomeRichTextBox.TabIndex = 1;
			this.wellcomeRichTextBox.Text = "This wizzard will help you to quickly create business application for your databa" +
				"se.\nWith this wizzard you will:\n\n1. Select tables that will be imported to the" +
				" application repository\n2. Define tables which could be explored from the main" +
				" menu";
			// 
			// wellcomeLabel
			// 
			this.wellcomeLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.wellcomeLabel.Location = new System.Drawing.Point(184, 8);
			this.wellcomeLabel.Name = "wellcomeLabel";
			this.wellcomeLabel.Size = new System.Drawing.Size(272, 56);
			this.wellcomeLabel.TabIndex = 0;
			this.wellcomeLabel.Text = "Wellcome to the Create Application Wizzard";
			// 
			// thirdPanel
			// 
			this.thirdPanel.Controls.Add(this.promptLabel3);
			this.thirdPanel.Controls.Add(this.menuCheckedListBox);
			this.thirdPanel.Controls.Add(this.panel3);
			this.thirdPanel.Location = new System.Drawing.Point(0, 0);
			this.thirdPanel.Name = "thirdPanel";
			this.thirdPanel.Size = new System.Drawing.Size(544, 328);
			this.thirdPanel.TabIndex = 11;
			// 
			// promptLabel3
			// 
			this.promptLabel3.Location = new System.Drawing.Point(32, 296);
			this.promptLabel3.Name = "promptLabel3";
			this.promptLabel3.Size = new System.Drawing.Size(432, 23);
			this.promptLabel3.TabIndex = 8;
			this.promptLabel3.Text = "Click Finish button to begin application creation process";
			// 
			// menuCheckedListBox
			// 
			this.menuCheckedListBox.Location = new System.Drawing.Point(32, 96);
			this.menuCheckedListBox.Name = "menuCheckedListBox";
			this.menuCheckedListBox.Size = new System.Drawing.Size(288, 184);
			this.menuCheckedListBox.TabIndex = 7;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.White;
			this.panel3.Controls.Add(this.titleLabel2);
			this.panel3.Controls.Add(this.promptLabel2);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(544, 80);
			this.panel3.TabIndex = 6;
			// 
			// titleLabel2
			// 
			this.titleLabel2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.titleLabel2.ForeColor = System.Drawing.Color.Black;
			this.titleLabel2.Location = new System.Drawing.Point(8, 8);
			this.titleLabel2.Name = "titleLabel2";
			this.titleLabel2.Size = new System.Drawing.Size(360, 16);
			this.titleLabel2.TabIndex = 1;
			this.titleLabel2.Text = "Configure application main menu";
			// 
			// promptLabel2
			// 
			this.promptLabel2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.promptLabel2.ForeColor = System.Drawing.Color.Black;
			this.promptLabel2.Location = new System.Drawing.Point(24, 24);
			this.promptLabel2.Name = "promptLabel2";
			this.promptLabel2.Size = new System.Drawing.Size(456, 48);
			this.promptLabel2.TabIndex = 0;
			this.promptLabel2.Text = "Please select the main tables for which menu commands will be created. Each menu" +
				" command will display table editor window for the specified table. You can conf" +
				"igure menu settings later in the Application Configuration explorer.";
			// 
			// ApplicationWizzardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(538, 391);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.finishButton);
			this.Controls.Add(this.secondPanel);
			this.Controls.Add(this.thirdPanel);
			this.Controls.Add(this.firstPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApplicationWizzardForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create application wizzard";
			this.secondPanel.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.firstPanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.thirdPanel.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void selectAllButton_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem item in tablesListView.Items)
			{
				item.Checked = true;
			}
		}

		private void deselectAllButton_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem item in tablesListView.Items)
			{
				item.Checked = false;
			}
		}

		/// <summary>
		/// Loads the catalog list only while the combo is empty, so later calls do nothing. The
		/// change handler is detached while filling, because binding the data source would
		/// otherwise fire it and reload the table list mid-setup.
		/// </summary>
		private void GetCatalogs()
		{
			if (DatabaseComboBox.Items.Count == 0)
			{
				DatabaseComboBox.SelectedIndexChanged -= new System.EventHandler(this.DatabaseComboBox_SelectedIndexChanged);
				try
				{
					System.Data.DataTable dt = _Service.DMSService.BOFService.DALProvider.GetSchemaTable(DALSchemaGuid.Catalogs, null);
					dt.DefaultView.Sort = "CATALOG_NAME";
					// Find searches the view sorted by CATALOG_NAME and returns -1 when the
					// provider's current database is absent; in that case nothing is preselected.
					int index = dt.DefaultView.Find(Service.DMSService.BOFService.DALProvider.DatabaseName);
					if (index != -1)
					{
						DatabaseComboBox.BindingContext[dt].Position = index;
					}
					DatabaseComboBox.DataSource = dt;
					DatabaseComboBox.DisplayMember = "CATALOG_NAME";
				}
				catch
				{
					// Any failure reading catalogs leaves a single entry, the provider's current
					// database, already selected.
					DatabaseComboBox.Items.Add(Service.DMSService.BOFService.DALProvider.DatabaseName);
					DatabaseComboBox.SelectedIndex = 0;
				}
				DatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this.DatabaseComboBox_SelectedIndexChanged);
			}
		}

		/// <summary>
		/// Returns at once if the list already has rows, so a caller wanting a reload must clear
		/// the list first, as DatabaseComboBox_SelectedIndexChanged does. Errors are shown in
		/// ExceptionForm instead of being thrown.
		/// </summary>
		private void GetSchemaTables()
		{
			try
			{
				if (tablesListView.Items.Count > 0)
				{
					return;
				}
				
				System.Data.DataTable schemaTable = _Service.DMSService.BOFService.DALProvider.GetSchemaTable(DatabaseComboBox.Text, DALSchemaGuid.Tables, null);
				schemaTable.DefaultView.Sort = "TABLE_CATALOG,TABLE_SCHEMA,TABLE_TYPE,TABLE_NAME";
				// One TableDesc is reused for every row. Each list item takes the string values
				// for the current row, and the FullName check uses those same values.
				TableDesc desc = new TableDesc();
				foreach (System.Data.DataRowView row in schemaTable.DefaultView)
				{
					desc.TableName = (string)row["TABLE_NAME"];
					// A DBNull catalog or schema becomes an empty string, so every sub-item has
					// text.
					desc.TableCatalog = row["TABLE_CATALOG"] == System.DBNull.Value ? string.Empty : (string)row["TABLE_CATALOG"];
					desc.TableSchema = row["TABLE_SCHEMA"] == System.DBNull.Value ? string.Empty : (string)row["TABLE_SCHEMA"];

					// Only rows typed exactly "TABLE" or "VIEW" are listed; any other type string
					// is skipped.
					if ((string)row["TABLE_TYPE"] == "TABLE" || (string)row["TABLE_TYPE"] == "VIEW")
					{
						// A row is left out if Tables already holds it under its plain or full
						// name, or if it is one of the two BOF bookkeeping tables.
						if (!_Service.DMSService.BOFService.Tables.ContainsKey(desc.TableName) &&
							!_Service.DMSService.BOFService.Tables.ContainsKey(desc.FullName) &&
							(string)row["TABLE_NAME"] != "BOF__CLASS_MASTER" &&
							(string)row["TABLE_NAME"] != "BOF__INCREMENTS")
						{
							System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
							item.Text = desc.TableName;
							item.SubItems.Add(desc.TableCatalog);
							item.SubItems.Add(desc.TableSchema);
							item.SubItems.Add((string)row["TABLE_TYPE"]);
							item.ImageIndex = (string)row["TABLE_TYPE"] == "TABLE" ? 0 : 1;
							tablesListView.Items.Add(item);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// On page 1 the wizard stays put with an error until at least one table is checked. Page 2
		/// has no Next action because Finish closes the dialog.
		/// </summary>
		private void nextButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				switch (wizzardPageIndex)
				{
					case 0:
						secondPanel.Visible = true;
						firstPanel.Visible = false;
						backButton.Visible = true;
						GetCatalogs();
						GetSchemaTables();
						wizzardPageIndex++;
						break;

					case 1:
						int selectedTables = 0;
						for (int i=0; i<tablesListView.Items.Count; i++)
						{
							if (tablesListView.Items[i].Checked)
							{
								selectedTables++;
							}
						}
						if (selectedTables == 0)
						{
							MessageBox.Show(this, Service.NLSManager["msg_SpecifyTables"], Service.NLSManager["nls_Error"], MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else
						{
							thirdPanel.Visible = true;
							secondPanel.Visible = false;
							nextButton.Visible = false;
							finishButton.Visible = true;
							// Rebuilt on every entry to page 2. Going Back, changing the table
							// checks and returning gives a fresh, fully unchecked menu list.
							GetMenuTables();
							wizzardPageIndex++;
						}
						break;

					case 2:
						break;
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// The include-catalog choice is read at this moment. Toggling it afterwards changes the
		/// menu entries only when the page is entered again.
		/// </summary>
		private void GetMenuTables()
		{
			try
			{
				menuCheckedListBox.Items.Clear();
				for (int i=0; i<tablesListView.Items.Count; i++)
				{
					if (tablesListView.Items[i].Checked)
					{
						TableDesc desc = new TableDesc();
						desc.TableName = tablesListView.Items[i].Text;
						desc.TableCatalog = tablesListView.Items[i].SubItems[1].Text;
						desc.TableSchema = tablesListView.Items[i].SubItems[2].Text;

						menuCheckedListBox.Items.Add(includeCatalogCheck.Checked ? desc.FullName : desc.TableName, System.Windows.Forms.CheckState.Unchecked);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// At index 0 nothing happens, because Back is hidden on the welcome page.
		/// </summary>
		private void backButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				switch (wizzardPageIndex)
				{
					case 1:
						firstPanel.Visible = true;
						secondPanel.Visible = false;
						backButton.Visible = false;
						wizzardPageIndex--;
						break;

					case 2:
						secondPanel.Visible = true;
						thirdPanel.Visible = false;
						nextButton.Visible = true;
						finishButton.Visible = false;
						wizzardPageIndex--;
						break;
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		private void tablesListView_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			menuCheckedListBox.Items.Clear();
		}

		private void tablesListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Assigning a new comparer makes the ListView re-sort at once by the clicked column
			// index.
			tablesListView.ListViewItemSorter = new ListViewItemComparer(e.Column);
		}

		private void DatabaseComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clearing first is required, because GetSchemaTables does nothing while the list has
			// rows. Any checks made for the previous catalog are lost.
			tablesListView.Items.Clear();
			GetSchemaTables();
			// For any catalog other than the provider's current one, full names are forced on and
			// locked. Switching back re-enables the box but leaves it checked.
			if (DatabaseComboBox.Text != Service.DMSService.BOFService.DALProvider.DatabaseName)
			{
				includeCatalogCheck.Checked = true;
				includeCatalogCheck.Enabled = false;
			}
			else
			{
				includeCatalogCheck.Enabled = true;
			}
		}
	}
}
