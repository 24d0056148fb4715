/*
 * Modal dialog that edits a DMSDataSourceInfo in place. Execute assigns DataSource, which copies
 * its fields into the controls, then Service, then shows the form. Localize runs on Load, so
 * Service must be set before ShowDialog. The real connection string is held in _ConnectionString
 * while the text box may show an "<<Encrypted>>" placeholder. _ConnectionStringChanged records
 * whether the box was edited afterwards, which decides which string OK writes back. Build opens
 * the OLE DB data link dialog through COM to compose a string.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Summary description for DataSourcesEditForm.
	/// </summary>
	internal partial class DataSourcesEditForm : System.Windows.Forms.Form
	{
		private bool _IsNewDataSource = false;

		/// <summary>
		/// The setter hides any non-empty connection string behind the placeholder but keeps the
		/// real value in _ConnectionString.
		/// </summary>
		public DMSDataSourceInfo DataSource
		{
			get{return _DataSource;}
			set
			{
				_DataSource = value;
				descriptionTextBox.Text = _DataSource.Description;
				connectionTextBox.Text = _DataSource.ConnectionString != null && 
										 _DataSource.ConnectionString.Length > 0 ? "<<Encrypted>>" : string.Empty;
				_ConnectionString = _DataSource.ConnectionString;
				permanentConnectionCheck.Checked = _DataSource.PermanentConnection;
				// The enum value is used directly as the combo index, so AuthorizationType's order
				// must match the three designer items.
				authorizationTypeCombo.SelectedIndex = (int)_DataSource.AuthorizationType;
				// Assigning connectionTextBox.Text above raised TextChanged and set the flag, so
				// it is cleared here; otherwise an untouched placeholder would be saved as the
				// connection string.
				this._ConnectionStringChanged = false ;
				repositorySchemaNameTextBox.Text = _DataSource.RepositoryTablesSchema;
			}
		}

		public DMSGUIService Service
		{
			get{return _Service;}
			set{_Service = value;}
		}

		private void Localize()
		{
			Text = _Service.NLSManager["DataSourcesEditForm.Text"];
			descriptionLabel.Text = _Service.NLSManager ["DataSourcesEditForm.descriptionLabel.Text"];
			connectionLabel.Text = _Service.NLSManager ["DataSourcesEditForm.connectionLabel.Text"];
			buildButton.Text = _Service.NLSManager ["DataSourcesEditForm.buildButton.Text"];
			permanentConnectionCheck.Text = _Service.NLSManager ["DataSourcesEditForm.permanentConnectionCheck.Text"];
			authorizationTypeLabel.Text = _Service.NLSManager ["DataSourcesEditForm.authorizationTypeLabel.Text"];
			repositorySchemaNameLabel.Text = _Service.NLSManager ["DataSourcesEditForm.repositorySchemaNameLabel.Text"];
			repositorySchemaHintLabel.Text = _Service.NLSManager ["DataSourcesEditForm.repositorySchemaHintLabel.Text"];
		}

		public DataSourcesEditForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Returns true only when okButton_Click passes validation; the given object is modified
		/// only on that path.
		/// </summary>
		public static bool Execute(DMSDataSourceInfo dataSource, DMSGUIService service, bool isNewDataSource)
		{
			DataSourcesEditForm form = new DataSourcesEditForm();
			form.DataSource = dataSource;
			form.Service = service;
			form._IsNewDataSource = isNewDataSource;
			return form.ShowDialog() == DialogResult.OK;
		}

		/// <summary>
		/// okButton has no DialogResult of its own, so the dialog stays open until both checks
		/// pass; earlier error marks are cleared first.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			ep.SetError(descriptionTextBox, null);
			ep.SetError(connectionTextBox, null);
			if(descriptionTextBox.Text.Length == 0)
			{
				ep.SetError(descriptionTextBox, Service.NLSManager["err_EnterDataSourceName"]);
				return ;
			}
			if(connectionTextBox.Text.Length == 0)
			{
				ep.SetError(connectionTextBox, Service.NLSManager["err_EnterConnectionString"]);
				return ;
			}
			_DataSource.Description = descriptionTextBox.Text;
			// Example: a source loaded with a stored string shows "<<Encrypted>>"; if the box is
			// not edited the flag stays false and the stored string is kept rather than the
			// placeholder.
			_DataSource.ConnectionString = this._ConnectionStringChanged ? connectionTextBox.Text: this._ConnectionString;
			_DataSource.PermanentConnection = permanentConnectionCheck.Checked;
			_DataSource.AuthorizationType = (AuthorizationType)authorizationTypeCombo.SelectedIndex;
			_DataSource.RepositoryTablesSchema = repositorySchemaNameTextBox.Text;
			DialogResult = DialogResult.OK;

		}

		private void descriptionTextBox_TextChanged(object sender, System.EventArgs e)
		{
			okButton.Enabled = descriptionTextBox.Text.Length > 0;
		}

		private void buildButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				BuildConnectionString() ;
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
			}
		}

		/// <summary>
		/// A placeholder is resolved to the held string before editing; a blank string is seeded
		/// with a local SQL Server OLE DB provider using integrated security.
		/// </summary>
		private void BuildConnectionString() 
		{	
			object connection;
			connection = new ADODB.ConnectionClass();
			(connection as ADODB.Connection).ConnectionString = connectionTextBox.Text == "<<Encrypted>>" ? _ConnectionString : connectionTextBox.Text ;
			if((connection as ADODB.Connection).ConnectionString.Trim() == string.Empty)
			{
				(connection as ADODB.Connection).ConnectionString = "provider=sqloledb.1; data source = (local); integrated security = SSPI";
			}
			MSDASC.DataLinks datalink = new MSDASC.DataLinksClass();
			if(datalink.PromptEdit(ref connection))
			{
				_ConnectionString = (connection as ADODB.Connection).ConnectionString;
				// New sources show the built string, existing ones the placeholder; setting Text
				// raises TextChanged, hence the flag reset after it.
				connectionTextBox.Text = _IsNewDataSource ? _ConnectionString : "<<Encrypted>>";
				this._ConnectionStringChanged = false ;
			}
			// Releases both COM objects and forces collection so their wrappers are finalized
			// promptly.
			if (System.Runtime.InteropServices.Marshal.IsComObject(datalink)) System.Runtime.InteropServices.Marshal.ReleaseComObject(datalink);
			if (System.Runtime.InteropServices.Marshal.IsComObject(connection)) System.Runtime.InteropServices.Marshal.ReleaseComObject(connection);
			GC.Collect();
			GC.WaitForPendingFinalizers() ;
			GC.Collect();
		}

		private void DataSourcesEditForm_Load(object sender, System.EventArgs e)
		{
			Localize();
		}

		/// <summary>
		/// Any change, including assignments made in code, marks the text as entered by the user.
		/// </summary>
		private void connectionTextBox_TextChanged(object sender, System.EventArgs e)
		{
			this._ConnectionStringChanged = true ;
		}
	}
}
