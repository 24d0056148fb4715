using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// Runs a repository operation when it is shown and then lists the log the data provider
	/// wrote, until the user closes it.
	/// </summary>
	internal class RepositoryCreatorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox logTextBox;
		private System.Windows.Forms.Button closeButton;
		private DMSGUIService _Service;
		private RepositoryOperation _Operation;
		private bool _Result;

		public RepositoryCreatorForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.logTextBox = new System.Windows.Forms.TextBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// logTextBox
			// 
			this.logTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.logTextBox.Location = new System.Drawing.Point(8, 8);
			this.logTextBox.Multiline = true;
			this.logTextBox.Name = "logTextBox";
			this.logTextBox.ReadOnly = true;
			this.logTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.logTextBox.Size = new System.Drawing.Size(480, 280);
			this.logTextBox.TabIndex = 1;
			this.logTextBox.WordWrap = false;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Enabled = false;
			this.closeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.closeButton.Location = new System.Drawing.Point(413, 296);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 0;
			this.closeButton.Text = "Close";
			// 
			// RepositoryCreatorForm
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 328);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.logTextBox);
			this.MinimizeBox = false;
			this.Name = "RepositoryCreatorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Shown += new System.EventHandler(this.RepositoryCreatorForm_Shown);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Create runs the provider's repository script; Upgrade runs the service's upgrade. True
		/// when the operation succeeded. The form is disposed when it closes.
		/// </summary>
		internal bool Execute(DMSGUIService service, RepositoryOperation operation)
		{
			_Service = service;
			_Operation = operation;
			this.Text = operation == RepositoryOperation.Create ? "Create repository" : "Upgrade repository";
			// ShowDialog returns only when the dialog closes, and the operation itself runs in the
			// Shown handler. A form shown modally is not disposed on close, so it is disposed
			// here.
			ShowDialog();
			Dispose();
			return _Result;
		}

		private void RepositoryCreatorForm_Shown(object sender, System.EventArgs e)
		{
			// Paints the form before the operation blocks the UI thread.
			Update();
			Cursor = Cursors.WaitCursor;
			StringCollection log = null;
			try
			{
				if(_Operation == RepositoryOperation.Create)
				{
					log = _Service.DMSService.BOFService.DALProvider.CreateRepositoryObjects();
					// Create counts as success whenever it does not throw.
					_Result = true;
				}
				else
				{
					_Result = _Service.DMSService.BOFService.UpgradeRepository(out log);
				}
			}
			catch(Exception exc)
			{
				ExceptionForm.ShowException(exc, _Service.NLSManager["nls_Error"]);
			}
			Cursor = Cursors.Default;
			if(log != null)
			{
				string[] lines = new string[log.Count];
				log.CopyTo(lines, 0);
				logTextBox.Lines = lines;
			}
			// Enabled only after the operation ends, whether or not it failed.
			closeButton.Enabled = true;
			closeButton.Focus();
		}
	}
}
