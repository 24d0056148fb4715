using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// The default dialog that edits one business object: a BusinessObjectInspector with OK and
	/// Cancel. OK keeps the edit open for the caller to save or end; ExecuteWithSave saves the
	/// object through its business layer before the dialog closes. Any other close rolls the
	/// edit back.
	/// </summary>
	public class BOEditDialog : System.Windows.Forms.Form, IConfigureDialog
	{
		#region Controls
		private System.Windows.Forms.Panel ButtonPanel;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private BusinessObjectInspector BOInspector;
		#endregion

		private IBOFService _Service;
		private bool _SaveOnOK = false;

		public BOEditDialog()
		{
			InitializeComponent();
		}

		#region private void InitializeComponent()
		private void InitializeComponent()
		{
			this.ButtonPanel = new System.Windows.Forms.Panel();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.BOInspector = new CalnoDor.BOF.GUI.BusinessObjectInspector();
			this.ButtonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.Add(this.OKBtn);
			this.ButtonPanel.Controls.Add(this.CancelBtn);
			this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ButtonPanel.Location = new System.Drawing.Point(0, 360);
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Size = new System.Drawing.Size(440, 40);
			this.ButtonPanel.TabIndex = 1;
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(264, 8);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.TabIndex = 0;
			this.OKBtn.Text = "OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(352, 8);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 1;
			this.CancelBtn.Text = "Cancel";
			// 
			// BOInspector
			// 
			this.BOInspector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BOInspector.Location = new System.Drawing.Point(0, 0);
			this.BOInspector.Name = "BOInspector";
			this.BOInspector.Size = new System.Drawing.Size(440, 360);
			this.BOInspector.TabIndex = 0;
			// 
			// BOEditDialog
			// 
			this.AcceptButton = this.OKBtn;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(440, 400);
			this.Controls.Add(this.BOInspector);
			this.Controls.Add(this.ButtonPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BOEditDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BOEditDialog";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.BOEditDialog_Closing);
			this.ButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region IConfigureDialog Members
		public IBOFService Service
		{
			get { return _Service; }
			set { _Service = value; }
		}

		/// <summary>
		/// Edits the object. A non-empty string as the first parameter is the dialog caption;
		/// otherwise the table's display name is. Returns true only when the dialog closes with
		/// OK.
		/// </summary>
		public bool Execute(BusinessObject businessObject, params object[] Parameters)
		{
			bool ReturnValue = false;
			try
			{
				if (Parameters != null && Parameters.Length > 0 && Parameters[0] is string && ((string)Parameters[0]).Length > 0)
					Text = (string)Parameters[0];
				else
					Text = businessObject.TableMaster.DisplayName;
				BOInspector.BusinessObject = businessObject;
				// The dialog takes the height of the field controls, up to 600 pixels.
				int bottom = 0;
				foreach (Control c in BOInspector.Controls)
					bottom = Math.Max(bottom, c.Bottom);
				ClientSize = new Size(ClientSize.Width, Math.Min(bottom + BOInspector.ControlInterval + ButtonPanel.Height, 600));
				ReturnValue = ShowDialog() == DialogResult.OK;
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
			return ReturnValue;
		}

		/// <summary>
		/// Like Execute, but OK first saves the object through BLLayers of its table and ends the
		/// edit. A failed save is shown and the dialog stays open.
		/// </summary>
		public bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
		{
			_SaveOnOK = true;
			return Execute(businessObject, Parameters);
		}
		#endregion

		#region public static bool Execute(BusinessObject bo)
		/// <summary>
		/// Prompts for the values of a business object (the parameters of a query tag) with the
		/// service of the object's own table. Returns true on OK.
		/// </summary>
		public static bool Execute(BusinessObject bo)
		{
			BOEditDialog dialog = new BOEditDialog();
			dialog.Service = bo.TableMaster.Service;
			return dialog.Execute(bo, new object[0]);
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// The inspector's pending input is posted first: taking the focus makes the box being
		/// typed in give up its text, as a mouse click does (Enter leaves the focus in the box).
		/// While a field shows an error the dialog stays open with the error marks.
		/// </summary>
		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			try
			{
				OKBtn.Focus();
				BOInspector.PostChanges();
				if (BOInspector.ErrorCount > 0)
					return;
				if (_SaveOnOK)
				{
					BusinessObject bo = BOInspector.BusinessObject;
					Service.BLLayers[bo.TableName].Save(bo);
					bo.EndEdit();
				}
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		private void BOEditDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
				BOInspector.CancelEdit();
		}
		#endregion
	}
}
