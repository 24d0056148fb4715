namespace CalnoDor.DMS.GUI
{
	partial class DataSourcesEditForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.descriptionTextBox = new System.Windows.Forms.TextBox();
			this.connectionTextBox = new System.Windows.Forms.TextBox();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.connectionLabel = new System.Windows.Forms.Label();
			this.buildButton = new System.Windows.Forms.Button();
			this.permanentConnectionCheck = new System.Windows.Forms.CheckBox();
			this.authorizationTypeLabel = new System.Windows.Forms.Label();
			this.authorizationTypeCombo = new System.Windows.Forms.ComboBox();
			this.ep = new System.Windows.Forms.ErrorProvider();
			this.repositorySchemaNameLabel = new System.Windows.Forms.Label();
			this.repositorySchemaNameTextBox = new System.Windows.Forms.TextBox();
			this.repositorySchemaHintLabel = new System.Windows.Forms.Label();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(216, 256);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 0;
			this.okButton.Text = "Ok";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(312, 256);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			// 
			// descriptionTextBox
			// 
			this.helpProvider.SetHelpString(this.descriptionTextBox, "Enter the name of the data source here");
			this.descriptionTextBox.Location = new System.Drawing.Point(120, 16);
			this.descriptionTextBox.Name = "descriptionTextBox";
			this.helpProvider.SetShowHelp(this.descriptionTextBox, true);
			this.descriptionTextBox.Size = new System.Drawing.Size(264, 20);
			this.descriptionTextBox.TabIndex = 2;
			this.descriptionTextBox.Text = "";
			this.descriptionTextBox.TextChanged += new System.EventHandler(this.descriptionTextBox_TextChanged);
			// 
			// connectionTextBox
			// 
			this.connectionTextBox.AutoSize = false;
			this.helpProvider.SetHelpString(this.connectionTextBox, "Enter data source connection string here. Click \"Build\" button to display dialog window for specifying connection information.");
			this.connectionTextBox.Location = new System.Drawing.Point(120, 56);
			this.connectionTextBox.Multiline = true;
			this.connectionTextBox.Name = "connectionTextBox";
			this.helpProvider.SetShowHelp(this.connectionTextBox, true);
			this.connectionTextBox.Size = new System.Drawing.Size(264, 88);
			this.connectionTextBox.TabIndex = 3;
			this.connectionTextBox.Text = "";
			this.connectionTextBox.TextChanged += new System.EventHandler(this.connectionTextBox_TextChanged);
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.Location = new System.Drawing.Point(8, 16);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(100, 32);
			this.descriptionLabel.TabIndex = 4;
			this.descriptionLabel.Text = "Description";
			// 
			// connectionLabel
			// 
			this.connectionLabel.Location = new System.Drawing.Point(8, 56);
			this.connectionLabel.Name = "connectionLabel";
			this.connectionLabel.Size = new System.Drawing.Size(100, 24);
			this.connectionLabel.TabIndex = 5;
			this.connectionLabel.Text = "Connection string";
			// 
			// buildButton
			// 
			this.buildButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.helpProvider.SetHelpString(this.buildButton, "Displays configuration dialog for building connection string");
			this.buildButton.Location = new System.Drawing.Point(312, 144);
			this.buildButton.Name = "buildButton";
			this.helpProvider.SetShowHelp(this.buildButton, true);
			this.buildButton.TabIndex = 6;
			this.buildButton.Text = "Build...";
			this.buildButton.Click += new System.EventHandler(this.buildButton_Click);
			// 
			// permanentConnectionCheck
			// 
			this.permanentConnectionCheck.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.helpProvider.SetHelpString(this.permanentConnectionCheck, "Specifies if the program should keep the connection to the data source open for t" +
				"he whole application execution time");
			this.permanentConnectionCheck.Location = new System.Drawing.Point(120, 144);
			this.permanentConnectionCheck.Name = "permanentConnectionCheck";
			this.helpProvider.SetShowHelp(this.permanentConnectionCheck, true);
			this.permanentConnectionCheck.Size = new System.Drawing.Size(184, 24);
			this.permanentConnectionCheck.TabIndex = 7;
			this.permanentConnectionCheck.Text = "Permanent Connection";
			// 
			// authorizationTypeLabel
			// 
			this.authorizationTypeLabel.Location = new System.Drawing.Point(8, 176);
			this.authorizationTypeLabel.Name = "authorizationTypeLabel";
			this.authorizationTypeLabel.Size = new System.Drawing.Size(100, 40);
			this.authorizationTypeLabel.TabIndex = 8;
			this.authorizationTypeLabel.Text = "Authorization Type";
			// 
			// authorizationTypeCombo
			// 
			this.authorizationTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider.SetHelpString(this.authorizationTypeCombo, "Specifies the authorization type for the connection.");
			this.authorizationTypeCombo.Items.AddRange(new object[] {
																		"Application server",
																		"Database server",
																		"Trusted authorization (OS integrated)"});
			this.authorizationTypeCombo.Location = new System.Drawing.Point(120, 176);
			this.authorizationTypeCombo.Name = "authorizationTypeCombo";
			this.helpProvider.SetShowHelp(this.authorizationTypeCombo, true);
			this.authorizationTypeCombo.Size = new System.Drawing.Size(264, 21);
			this.authorizationTypeCombo.TabIndex = 9;
			// 
			// ep
			// 
			this.ep.ContainerControl = this;
			// 
			// repositorySchemaNameLabel
			// 
			this.repositorySchemaNameLabel.Location = new System.Drawing.Point(8, 208);
			this.repositorySchemaNameLabel.Name = "repositorySchemaNameLabel";
			this.repositorySchemaNameLabel.Size = new System.Drawing.Size(104, 32);
			this.repositorySchemaNameLabel.TabIndex = 10;
			this.repositorySchemaNameLabel.Text = "Repository Schema name";
			this.repositorySchemaNameLabel.Visible = false;
			// 
			// repositorySchemaNameTextBox
			// 
			this.helpProvider.SetHelpString(this.repositorySchemaNameTextBox, "Specifies schema name where repository is located.");
			this.repositorySchemaNameTextBox.Location = new System.Drawing.Point(120, 208);
			this.repositorySchemaNameTextBox.Name = "repositorySchemaNameTextBox";
			this.helpProvider.SetShowHelp(this.repositorySchemaNameTextBox, true);
			this.repositorySchemaNameTextBox.Size = new System.Drawing.Size(264, 20);
			this.repositorySchemaNameTextBox.TabIndex = 11;
			this.repositorySchemaNameTextBox.Text = "";
			this.repositorySchemaNameTextBox.Visible = false;
			// 
			// repositorySchemaHintLabel
			// 
			this.repositorySchemaHintLabel.Location = new System.Drawing.Point(120, 232);
			this.repositorySchemaHintLabel.Name = "repositorySchemaHintLabel";
			this.repositorySchemaHintLabel.Size = new System.Drawing.Size(264, 23);
			this.repositorySchemaHintLabel.TabIndex = 12;
			this.repositorySchemaHintLabel.Text = "Leave blank to use current schema";
			this.repositorySchemaHintLabel.Visible = false;
			// 
			// DataSourcesEditForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(402, 303);
			this.Controls.Add(this.repositorySchemaHintLabel);
			this.Controls.Add(this.repositorySchemaNameTextBox);
			this.Controls.Add(this.repositorySchemaNameLabel);
			this.Controls.Add(this.authorizationTypeCombo);
			this.Controls.Add(this.authorizationTypeLabel);
			this.Controls.Add(this.permanentConnectionCheck);
			this.Controls.Add(this.buildButton);
			this.Controls.Add(this.connectionLabel);
			this.Controls.Add(this.connectionTextBox);
			this.Controls.Add(this.descriptionTextBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.descriptionLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataSourcesEditForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Data source properties";
			this.Load += new System.EventHandler(this.DataSourcesEditForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.TextBox descriptionTextBox;
		private System.Windows.Forms.TextBox connectionTextBox;
		private System.Windows.Forms.Label descriptionLabel;
		private System.Windows.Forms.Label connectionLabel;
		private System.Windows.Forms.Button buildButton;
		private DMSDataSourceInfo _DataSource;
		private System.Windows.Forms.CheckBox permanentConnectionCheck;
		private DMSGUIService _Service;
		private bool _ConnectionStringChanged = false;
		private string _ConnectionString;
		private System.Windows.Forms.Label authorizationTypeLabel;
		private System.Windows.Forms.ComboBox authorizationTypeCombo;
		private System.Windows.Forms.ErrorProvider ep;
		private System.Windows.Forms.Label repositorySchemaNameLabel;
		private System.Windows.Forms.TextBox repositorySchemaNameTextBox;
		private System.Windows.Forms.Label repositorySchemaHintLabel;
		private System.Windows.Forms.HelpProvider helpProvider;
	}
}
