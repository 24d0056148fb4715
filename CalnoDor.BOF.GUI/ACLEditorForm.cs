using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoDor.BOF.GUI
{
	/// <summary>
	/// Edits the access-control list of one repository object (a table, an explorer item or a
	/// subroutine): one row per user or role with its select, insert, update, delete and execute
	/// rights. OK writes the rows of BOF__OBJECT_PERMISSIONS through the business layer. An
	/// explorer item's rows are those its menu command is checked under.
	/// </summary>
	public class ACLEditorForm : System.Windows.Forms.Form, IConfigureDialog
	{
		#region Controls
		private System.Windows.Forms.DataGridView ACLGrid;
		private System.Windows.Forms.ComboBox UserCombo;
		private System.Windows.Forms.Button AddBtn;
		private System.Windows.Forms.Button RemoveBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		#endregion

		/// <summary>
		/// The permission fields in grid column order, after the user name column.
		/// </summary>
		private static readonly string[] PermissionFields = { "SELECT_PERM", "INSERT_PERM", "UPDATE_PERM", "DELETE_PERM", "EXECUTE_PERM" };

		private IBOFService _Service;
		private BusinessObject _BO;
		private string _TableName;
		private string _ObjectName;
		private BusinessObjectList _ACL;

		public ACLEditorForm()
		{
			InitializeComponent();
		}

		#region private void InitializeComponent()
		private void InitializeComponent()
		{
			this.ACLGrid = new System.Windows.Forms.DataGridView();
			this.UserCombo = new System.Windows.Forms.ComboBox();
			this.AddBtn = new System.Windows.Forms.Button();
			this.RemoveBtn = new System.Windows.Forms.Button();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ACLGrid
			// 
			this.ACLGrid.AllowUserToAddRows = false;
			this.ACLGrid.AllowUserToDeleteRows = false;
			this.ACLGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ACLGrid.Location = new System.Drawing.Point(8, 40);
			this.ACLGrid.MultiSelect = false;
			this.ACLGrid.Name = "ACLGrid";
			this.ACLGrid.RowHeadersVisible = false;
			this.ACLGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.ACLGrid.Size = new System.Drawing.Size(480, 256);
			this.ACLGrid.TabIndex = 3;
			this.ACLGrid.Columns.Add(new DataGridViewTextBoxColumn());
			this.ACLGrid.Columns[0].HeaderText = "User or role";
			this.ACLGrid.Columns[0].ReadOnly = true;
			this.ACLGrid.Columns[0].Width = 150;
			string[] headers = { "Select", "Insert", "Update", "Delete", "Execute" };
			for (int i = 0; i < headers.Length; i++)
			{
				DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn();
				column.HeaderText = headers[i];
				column.Width = 64;
				this.ACLGrid.Columns.Add(column);
			}
			// 
			// UserCombo
			// 
			this.UserCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.UserCombo.Location = new System.Drawing.Point(8, 9);
			this.UserCombo.Name = "UserCombo";
			this.UserCombo.Size = new System.Drawing.Size(224, 21);
			this.UserCombo.Sorted = true;
			this.UserCombo.TabIndex = 0;
			// 
			// AddBtn
			// 
			this.AddBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AddBtn.Location = new System.Drawing.Point(240, 8);
			this.AddBtn.Name = "AddBtn";
			this.AddBtn.TabIndex = 1;
			this.AddBtn.Text = "Add";
			this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
			// 
			// RemoveBtn
			// 
			this.RemoveBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.RemoveBtn.Location = new System.Drawing.Point(320, 8);
			this.RemoveBtn.Name = "RemoveBtn";
			this.RemoveBtn.TabIndex = 2;
			this.RemoveBtn.Text = "Remove";
			this.RemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
			// 
			// OKBtn
			// 
			this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(320, 304);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.TabIndex = 4;
			this.OKBtn.Text = "OK";
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.CancelBtn.Location = new System.Drawing.Point(408, 304);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 5;
			this.CancelBtn.Text = "Cancel";
			// 
			// ACLEditorForm
			// 
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(496, 335);
			this.Controls.Add(this.ACLGrid);
			this.Controls.Add(this.UserCombo);
			this.Controls.Add(this.AddBtn);
			this.Controls.Add(this.RemoveBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.CancelBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ACLEditorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ACLEditorForm";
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
		/// The object is named in the ACL by its table and the value of its first key field; an
		/// explorer item as the system function of its command, BOF__OBJECT_EXPLORER_ and its ID.
		/// Returns true when the dialog closes with OK after the rows were saved.
		/// </summary>
		public bool Execute(BusinessObject businessObject, params object[] Parameters)
		{
			bool ReturnValue = false;
			try
			{
				_BO = businessObject;
				_TableName = _BO.TableName;
				_ObjectName = Convert.ToString(_BO[_BO.TableMaster.ParseKeyFields()[0]].Value);
				Text = _BO.TableMaster.DisplayName + ": " + _ObjectName;
				if (_TableName == "BOF__OBJECT_EXPLORER")
				{
					_ObjectName = _TableName + "_" + _ObjectName;
					_TableName = "SYSTEM_FUNCTIONS";
				}
				_ACL = Service.PermissionManager.GetACL(_TableName, _ObjectName);
				foreach (BusinessObject permission in _ACL)
					AddRow(permission);
				// Users and roles that have no row yet can be added.
				BusinessObjectList users = Service.BLLayers["BOF__SYSTEM_USERS"].GetObjectList(Service.Tables["BOF__SYSTEM_USERS"]);
				foreach (BusinessObject user in users)
				{
					if (_ACL.Find("USER_NAME", user["USER_NAME"].Value) == -1)
						UserCombo.Items.Add(user["USER_NAME"].Value);
				}
				if (UserCombo.Items.Count > 0)
					UserCombo.SelectedIndex = 0;
				ReturnValue = ShowDialog() == DialogResult.OK;
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
			return ReturnValue;
		}

		public bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
		{
			return Execute(businessObject, Parameters);
		}
		#endregion

		#region Rows
		private void AddRow(BusinessObject permission)
		{
			object[] values = new object[PermissionFields.Length + 1];
			values[0] = permission["USER_NAME"].Value;
			for (int i = 0; i < PermissionFields.Length; i++)
				values[i + 1] = permission[PermissionFields[i]].Value is bool && (bool)permission[PermissionFields[i]].Value;
			int index = ACLGrid.Rows.Add(values);
			ACLGrid.Rows[index].Tag = permission;
		}

		private void AddBtn_Click(object sender, System.EventArgs e)
		{
			if (UserCombo.SelectedIndex < 0)
				return;
			BusinessObject permission = Service.BusinessObjectFactories["BOF__OBJECT_PERMISSIONS"].CreateBusinessObject(Service.Tables["BOF__OBJECT_PERMISSIONS"]);
			permission["OBJECT_NAME"].Value = _ObjectName;
			permission["TABLE_NAME"].Value = _TableName;
			permission["USER_NAME"].Value = UserCombo.SelectedItem;
			foreach (string field in PermissionFields)
				permission[field].Value = false;
			_ACL.Add(permission);
			AddRow(permission);
			UserCombo.Items.Remove(UserCombo.SelectedItem);
			if (UserCombo.Items.Count > 0)
				UserCombo.SelectedIndex = 0;
		}

		/// <summary>
		/// A row added in this dialog simply leaves the list; a stored row is marked deleted, so
		/// that saving removes it.
		/// </summary>
		private void RemoveBtn_Click(object sender, System.EventArgs e)
		{
			if (ACLGrid.CurrentRow == null)
				return;
			BusinessObject permission = (BusinessObject)ACLGrid.CurrentRow.Tag;
			if (permission.State == BusinessObjectState.Created)
				_ACL.Remove(permission);
			else
				permission.State = BusinessObjectState.Deleted;
			UserCombo.Items.Add(permission["USER_NAME"].Value);
			ACLGrid.Rows.Remove(ACLGrid.CurrentRow);
		}
		#endregion

		/// <summary>
		/// Copies the ticks into the rows and saves the list; a failed save is shown and the
		/// dialog stays open.
		/// </summary>
		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			try
			{
				ACLGrid.EndEdit();
				foreach (DataGridViewRow row in ACLGrid.Rows)
				{
					BusinessObject permission = (BusinessObject)row.Tag;
					for (int i = 0; i < PermissionFields.Length; i++)
						permission[PermissionFields[i]].Value = Convert.ToBoolean(row.Cells[i + 1].Value);
				}
				Service.BLLayers["BOF__OBJECT_PERMISSIONS"].UpdateObjectList(_ACL);
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
			}
		}
	}
}
