using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Edits a table or query-tag master and its field list: the master's own properties in an
	/// inspector, the fields (its children) in a list with add, edit and delete. The child
	/// edits are committed or rolled back together when the dialog closes.
	/// </summary>
	public class TableMasterConfigureDialog : System.Windows.Forms.Form, IConfigureDialog
	{
		#region Controls
		private BusinessObjectInspector BOInspector;
		private System.Windows.Forms.Panel FieldsButtonPanel;
		private System.Windows.Forms.Button AddFieldButton;
		private System.Windows.Forms.Button EditFieldButton;
		private System.Windows.Forms.Button DeleteFieldButton;
		private DataListView FieldsListView;
		private System.Windows.Forms.Panel ButtonPanel;
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		#endregion

		private IBOFService _Service;
		private BusinessObject _BO;

		public TableMasterConfigureDialog()
		{
			InitializeComponent();
		}

		#region private void InitializeComponent()
		private void InitializeComponent()
		{
			this.BOInspector = new CalnoDor.BOF.GUI.BusinessObjectInspector();
			this.FieldsButtonPanel = new System.Windows.Forms.Panel();
			this.AddFieldButton = new System.Windows.Forms.Button();
			this.EditFieldButton = new System.Windows.Forms.Button();
			this.DeleteFieldButton = new System.Windows.Forms.Button();
			this.FieldsListView = new CalnoDor.BOF.GUI.DataListView();
			this.ButtonPanel = new System.Windows.Forms.Panel();
			this.OkBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.FieldsButtonPanel.SuspendLayout();
			this.ButtonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// BOInspector
			// 
			this.BOInspector.Dock = System.Windows.Forms.DockStyle.Top;
			this.BOInspector.Location = new System.Drawing.Point(0, 0);
			this.BOInspector.Name = "BOInspector";
			this.BOInspector.Size = new System.Drawing.Size(528, 200);
			this.BOInspector.TabIndex = 0;
			// 
			// FieldsButtonPanel
			// 
			this.FieldsButtonPanel.Controls.Add(this.AddFieldButton);
			this.FieldsButtonPanel.Controls.Add(this.EditFieldButton);
			this.FieldsButtonPanel.Controls.Add(this.DeleteFieldButton);
			this.FieldsButtonPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.FieldsButtonPanel.Location = new System.Drawing.Point(0, 200);
			this.FieldsButtonPanel.Name = "FieldsButtonPanel";
			this.FieldsButtonPanel.Size = new System.Drawing.Size(528, 32);
			this.FieldsButtonPanel.TabIndex = 1;
			// 
			// AddFieldButton
			// 
			this.AddFieldButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AddFieldButton.Location = new System.Drawing.Point(8, 4);
			this.AddFieldButton.Name = "AddFieldButton";
			this.AddFieldButton.Size = new System.Drawing.Size(96, 23);
			this.AddFieldButton.TabIndex = 0;
			this.AddFieldButton.Text = "Add field";
			this.AddFieldButton.Click += new System.EventHandler(this.AddFieldButton_Click);
			// 
			// EditFieldButton
			// 
			this.EditFieldButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.EditFieldButton.Location = new System.Drawing.Point(112, 4);
			this.EditFieldButton.Name = "EditFieldButton";
			this.EditFieldButton.Size = new System.Drawing.Size(96, 23);
			this.EditFieldButton.TabIndex = 1;
			this.EditFieldButton.Text = "Edit field";
			this.EditFieldButton.Click += new System.EventHandler(this.EditFieldButton_Click);
			// 
			// DeleteFieldButton
			// 
			this.DeleteFieldButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.DeleteFieldButton.Location = new System.Drawing.Point(216, 4);
			this.DeleteFieldButton.Name = "DeleteFieldButton";
			this.DeleteFieldButton.Size = new System.Drawing.Size(96, 23);
			this.DeleteFieldButton.TabIndex = 2;
			this.DeleteFieldButton.Text = "Delete field";
			this.DeleteFieldButton.Click += new System.EventHandler(this.DeleteFieldButton_Click);
			// 
			// FieldsListView
			// 
			this.FieldsListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FieldsListView.Location = new System.Drawing.Point(0, 232);
			this.FieldsListView.Name = "FieldsListView";
			this.FieldsListView.Size = new System.Drawing.Size(528, 184);
			this.FieldsListView.TabIndex = 2;
			this.FieldsListView.DoubleClick += new System.EventHandler(this.EditFieldButton_Click);
			// 
			// ButtonPanel
			// 
			this.ButtonPanel.Controls.Add(this.OkBtn);
			this.ButtonPanel.Controls.Add(this.CancelBtn);
			this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ButtonPanel.Location = new System.Drawing.Point(0, 416);
			this.ButtonPanel.Name = "ButtonPanel";
			this.ButtonPanel.Size = new System.Drawing.Size(528, 40);
			this.ButtonPanel.TabIndex = 3;
			// 
			// OkBtn
			// 
			this.OkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OkBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OkBtn.Location = new System.Drawing.Point(352, 8);
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.TabIndex = 0;
			this.OkBtn.Text = "Ok";
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(440, 8);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 1;
			this.CancelBtn.Text = "Cancel";
			// 
			// TableMasterConfigureDialog
			// 
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(528, 456);
			this.Controls.Add(this.FieldsListView);
			this.Controls.Add(this.FieldsButtonPanel);
			this.Controls.Add(this.BOInspector);
			this.Controls.Add(this.ButtonPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TableMasterConfigureDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TableMasterConfigureDialog";
			this.FieldsButtonPanel.ResumeLayout(false);
			this.ButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region private void LocalizeControls()
		private void LocalizeControls()
		{
			AddFieldButton.Text = Service.NLSManager["MasterDetailConfigureDialog.AddFieldButton.ToolTipText"];
			EditFieldButton.Text = Service.NLSManager["MasterDetailConfigureDialog.EditFieldButton.ToolTipText"];
			DeleteFieldButton.Text = Service.NLSManager["MasterDetailConfigureDialog.DeleteFieldButton.ToolTipText"];
		}
		#endregion

		#region IConfigureDialog Members
		public IBOFService Service
		{
			get { return _Service; }
			set { _Service = value; }
		}

		/// <summary>
		/// Same as Execute. This method adds no save step of its own.
		/// </summary>
		public bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
		{
			return Execute(businessObject, Parameters);
		}

		/// <summary>
		/// Returns true only when the dialog closes with OK. On any other close the master's
		/// values and its field list are put back as they were.
		/// </summary>
		public bool Execute(BusinessObject businessObject, params object[] Parameters)
		{
			bool ReturnValue = false;
			try
			{
				_BO = businessObject;
				// Service must be assigned before Execute, because LocalizeControls and the error
				// report in the catch both read it.
				LocalizeControls();
				Text = _BO.TableMaster.DisplayName + ": " + _BO.ToString();
				// A master that is not stored yet has no fields to load.
				if ((_BO.Children == null || _BO.Children.Count == 0) && _BO.State != BusinessObjectState.Created)
					Service.BLLayers[_BO.TableName].LoadChildren(_BO);
				// The master's values are copied before the inspector is bound, so a cancel can
				// put them back. Only Value and LinkObject of each field are restored below.
				BusinessObjectFieldList savedFields = (BusinessObjectFieldList)_BO.Fields.Clone();
				_BO.BeginChildrenEdit();
				BOInspector.BusinessObject = _BO;
				FieldsListView.SetObjectList(_BO.Children);
				ReturnValue = ShowDialog() == DialogResult.OK;
				FieldsListView.SetObjectList(null);
				if (ReturnValue)
				{
					_BO.EndChildrenEdit();
				}
				else
				{
					_BO.CancelChildrenEdit();
					foreach (DictionaryEntry entry in savedFields)
					{
						BusinessObjectField field = (BusinessObjectField)entry.Value;
						_BO[field.FieldName].Value = field.Value;
						_BO[field.FieldName].LinkObject = field.LinkObject;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
			return ReturnValue;
		}
		#endregion

		#region Fields
		/// <summary>
		/// The new field is linked to the master through the first key field of the master and
		/// joins the list only when its edit dialog is confirmed.
		/// </summary>
		private void AddFieldButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				FieldMaster fk = _BO.GetChildrenFK();
				BusinessObject field = Service.BusinessObjectFactories[fk.Owner.TableName].CreateBusinessObject(fk.Owner);
				// The master must have at least one key field. Only the first one is copied into
				// the link field.
				field[fk.FieldName].Value = _BO[_BO.TableMaster.ParseKeyFields()[0]].Value;
				field[fk.FieldName].LinkObject = _BO;
				BOEditDialog dlgEdit = new BOEditDialog();
				dlgEdit.Service = Service;
				if (dlgEdit.Execute(field, ""))
					FieldsListView.ObjectList.Add(field);
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		private void EditFieldButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				int index = FieldsListView.SelectedIndex;
				if (index < 0)
					return;
				BOEditDialog dlgEdit = new BOEditDialog();
				dlgEdit.Service = Service;
				if (dlgEdit.Execute(FieldsListView.ObjectList[index], ""))
					FieldsListView.RedrawItems(index, index);
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}

		private void DeleteFieldButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				int index = FieldsListView.SelectedIndex;
				if (index >= 0 && MessageBox.Show(Service.NLSManager["nls_DeleteBOPrompt"], Service.NLSManager["nls_DeleteDialogCaption"], MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					FieldsListView.ObjectList.RemoveAt(index);
					// Only deletion marks the master as modified. Adding or editing a field leaves
					// its State as it is.
					_BO.State = BusinessObjectState.Modified;
				}
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}
		#endregion

		/// <summary>
		/// The inspector's pending input is posted first (taking the focus makes the box being
		/// typed in give up its text); while a field shows an error the dialog stays open.
		/// </summary>
		private void OkBtn_Click(object sender, System.EventArgs e)
		{
			OkBtn.Focus();
			BOInspector.PostChanges();
			if (BOInspector.ErrorCount == 0)
				DialogResult = DialogResult.OK;
		}
	}
}
