/*
 * Lets the user pick columns of a database table and adds each chosen column as a new
 * BOF__FIELD_MASTER business object to the children of the business object passed to Execute.
 * Execute checks TABLE_NAME, loads the children if there are none, fills the table combo with the
 * main table plus every non-empty LINK_TABLE of the children, and fills the column list. Changing
 * the combo refills the list. FillListView stores the selected table's column schema in
 * TableSchema, and OkBtn_Click looks rows up there, so the OK step depends on the most recent
 * fill. Columns of a linked table are added with a table-name prefix and as read-only fields.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Collections.Specialized;

#endregion


namespace CalnoDor.BOF.GUI
{
    /// <summary>
    /// Add Field Master Dialog.
    /// </summary>
	public class AddFieldMasterDialog : Form, IConfigureDialog
	{
		private System.Windows.Forms.Button OkBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.ListView FieldListView;
		private System.Windows.Forms.Button SelectAllButton;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		/// <summary>
		/// Must be set through Service before Execute, because localization, loading children and
		/// the schema query all go through it.
		/// </summary>
		private IBOFService _Service = null;
        /// <summary>
        /// The business object given to Execute; its Children both receive the new field masters
        /// and decide which columns are hidden as already present.
        /// </summary>
        private BusinessObject _BO;
        private System.Windows.Forms.Label TableNameLabel;
        private System.Windows.Forms.ComboBox TableNameCombo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AddFieldMasterDialog()
		{
			//
			// Required for Windows Form Designer support
			//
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

        #region Windows Form Designer generated code
        /// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.FieldListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.SelectAllButton = new System.Windows.Forms.Button();
            this.TableNameLabel = new System.Windows.Forms.Label();
            this.TableNameCombo = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // OkBtn
            // 
            this.OkBtn.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.OkBtn.FlatStyle = FlatStyle.System;
            this.OkBtn.Location = new System.Drawing.Point(202, 306);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.TabIndex = 0;
            this.OkBtn.Text = "Ok";
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.FlatStyle = FlatStyle.System;
            this.CancelBtn.Location = new System.Drawing.Point(290, 306);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.TabIndex = 1;
            this.CancelBtn.Text = "Cancel";
            // 
            // FieldListView
            // 
            this.FieldListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.FieldListView.FullRowSelect = true;
            this.FieldListView.GridLines = true;
            this.FieldListView.HideSelection = false;
            this.FieldListView.Location = new System.Drawing.Point(0, 40);
            this.FieldListView.Name = "FieldListView";
            this.FieldListView.Size = new System.Drawing.Size(386, 240);
            this.FieldListView.TabIndex = 2;
            this.FieldListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Field Name";
            this.columnHeader1.Width = 169;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Data type";
            this.columnHeader2.Width = 102;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Size";
            this.columnHeader3.Width = 80;
            // 
            // SelectAllButton
            // 
            this.SelectAllButton.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.SelectAllButton.FlatStyle = FlatStyle.System;
            this.SelectAllButton.Location = new System.Drawing.Point(88, 306);
            this.SelectAllButton.Name = "SelectAllButton";
            this.SelectAllButton.Size = new System.Drawing.Size(96, 23);
            this.SelectAllButton.TabIndex = 3;
            this.SelectAllButton.Text = "Select all";
            this.SelectAllButton.Click += new System.EventHandler(this.SelectAllButton_Click);
            // 
            // TableNameLabel
            // 
            this.TableNameLabel.Location = new System.Drawing.Point(8, 8);
            this.TableNameLabel.Name = "TableNameLabel";
            this.TableNameLabel.Size = new System.Drawing.Size(64, 23);
            this.TableNameLabel.TabIndex = 4;
            this.TableNameLabel.Text = "Table";
            // 
            // TableNameCombo
            // 
            this.TableNameCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.TableNameCombo.Location = new System.Drawing.Point(80, 8);
            this.TableNameCombo.Name = "TableNameCombo";
            this.TableNameCombo.Size = new System.Drawing.Size(248, 21);
            this.TableNameCombo.TabIndex = 5;
            this.TableNameCombo.SelectedValueChanged += new System.EventHandler(this.TableNameCombo_SelectedValueChanged);
            // 
            // AddFieldMasterDialog
            // 
            this.AcceptButton = this.OkBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(386, 351);
            this.Controls.Add(this.TableNameCombo);
            this.Controls.Add(this.TableNameLabel);
            this.Controls.Add(this.SelectAllButton);
            this.Controls.Add(this.FieldListView);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddFieldMasterDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Add Field Master";
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Needs Service to be set; the Ok and Cancel captions and the column headers keep their
        /// designer text.
        /// </summary>
        private void LocalizeControls()
        {
            this.Text = Service.NLSManager["AddFieldMasterDialog.Text"];
            this.SelectAllButton.Text = Service.NLSManager["AddFieldMasterDialog.SelectAllButton.Text"];
            this.TableNameLabel.Text = Service.NLSManager["AddFieldMasterDialog.TableNameLabel.Text"]; 
        }

        #region IConfigureDialog members
        // *****************************************************************
		// *                        IConfigureDialog members
		// *****************************************************************
		/// <summary>
		/// Access to the service objects that is invoking the dialog.
		/// </summary>
		public IBOFService Service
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
		///  Execute and save data to the database (BusinessObject must be passed). 
		/// </summary>
		/// <param name="businessObject">BusinessObject to be configured.</param>
		/// <param name="Parameters">Parameters for the dialog.</param>
		/// <returns>true if the BusinessObject was saved, false if not.</returns>
		public  bool ExecuteWithSave(BusinessObject businessObject, params object[] Parameters)
		{
			// Runs the same path as Execute; this method writes nothing to the database itself.
			return Execute(businessObject, Parameters);
		}

		/// <summary>
		///  Execute and save data to the BusinessObject (BusinessObject must be passed). 
		/// </summary>
		/// <param name="businessObject">BusinessObject to be configured.</param>
		/// <param name="Parameters">Parameters for the dialog.</param>
		/// <returns>true if the BusinessObject was saved, false if not.</returns>
		public  bool Execute(BusinessObject businessObject, params object[] Parameters)
		{
			#region Implementation

            // A null or empty TABLE_NAME stops the dialog with a localized UserException before
            // any control is filled or shown.
            if (businessObject["TABLE_NAME"].Value == null || businessObject["TABLE_NAME"].Value == string.Empty)
            {
                UserException Ex = new UserException(Service.NLSManager["err_SpecifyTableName"]);
                throw Ex;
            }

            _BO = businessObject;
            // Children are loaded through the business layer registered for the object's TableName
            // only when the collection is null or empty, so existing children are not reloaded.
            if (_BO.Children == null || _BO.Children.Count == 0)
                Service.BLLayers[_BO.TableName].LoadChildren(_BO);
			
			LocalizeControls();

            // Index 0 is always the main table. For example, TABLE_NAME "ORDERS" with one child
            // linking "CUSTOMERS" and one with an empty LINK_TABLE gives ["ORDERS", "CUSTOMERS"];
            // two children linking the same table add that name twice.
            StringCollection Source = new StringCollection();
            Source.Add(businessObject["TABLE_NAME"].Value.ToString());
            foreach(BusinessObject Link in businessObject.Children)
            {
                if(Link["LINK_TABLE"].Value != null && (string)Link["LINK_TABLE"].Value != string.Empty)
                    Source.Add((string)Link["LINK_TABLE"].Value);
            }
            // Binding the data source and setting the index can raise SelectedValueChanged, which
            // also calls FillListView, so the list may be filled more than once before the
            // explicit call.
            TableNameCombo.DataSource = Source;
            TableNameCombo.SelectedIndex = 0;
            // ShowDialog blocks until the form closes; true is returned only when OkBtn_Click has
            // set DialogResult to OK after adding the fields.
            FillListView();
			
			//show dialog box
			ShowDialog();

			//check if user confirm editing
			if (DialogResult != DialogResult.OK)
				return false;

			//return result
			return true;

			#endregion
		}
        #endregion

        /// <summary>
        /// Null when the combo has no selected item.
        /// </summary>
        public string SelectedTableName
        {
            get
            {
                return (string)TableNameCombo.SelectedItem;
            }
        }
        /// <summary>
        /// Column schema of the table most recently loaded by FillListView, keyed by ColumnName so
        /// OkBtn_Click can find rows by item text.
        /// </summary>
        System.Data.DataTable TableSchema;
        public void FillListView()
        {
            try
            {
                // Any table other than the main one is a linked table, and its fields are named
                // with a prefix.
                bool UseTableNamePrefix = (this.SelectedTableName != (string)_BO["TABLE_NAME"].Value);
                FieldListView.Items.Clear();
                if (SelectedTableName == null) return;
                IDbCommand Cmd = this.Service.DALProvider.GetCommand();
                // The always-false condition returns no rows, but the reader still describes every
                // column of the table.
                Cmd.CommandText = "select * from " + this.SelectedTableName + " where 1<>1 ";
                System.Data.IDataReader Reader = Cmd.ExecuteReader();
                TableSchema = Reader.GetSchemaTable();
                // Making ColumnName the key lets OkBtn_Click call Rows.Find with the item's
                // unprefixed column name.
                TableSchema.PrimaryKey = new DataColumn[] { TableSchema.Columns["ColumnName"] };
                Reader.Close();
                foreach (DataRow Row in TableSchema.Rows)
                {
                    // For linked table CUSTOMERS and column NAME this looks for CUSTOMERS_NAME
                    // among the children; a match hides the column so it cannot be added twice.
                    string FieldName = UseTableNamePrefix ? this.SelectedTableName + "_" + ((string)Row["ColumnName"]) : (string)Row["ColumnName"];
                    if (_BO.Children.Find("FIELD_NAME", FieldName) == -1)
                    {
                        ListViewItem Item = new ListViewItem();
                        Item.Text = Row["ColumnName"].ToString();
                        // ProviderType holds the provider's numeric type code, which
                        // ConvertDataType checks before the .NET type name.
                        int DBType = Convert.ToInt32(Row["ProviderType"]);
                        string DataType = ConvertDataType(Row["DataType"].ToString(), DBType);
                        Item.SubItems.Add(DataType);
                        Item.SubItems.Add(Row["ColumnSize"].ToString());
                        FieldListView.Items.Add(Item);
                    }
                }
                Cmd.Dispose();
            }
            catch (System.Exception ex)
            {
                // Any failure while reading the schema is shown to the user, and the list stays
                // cleared.
                ExceptionForm.ShowException(ex, Service.NLSManager["nls_Error"]);
            }
        }

        /// <summary>
        /// Select gives the list focus once every item is selected.
        /// </summary>
        private void SelectAllButton_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in FieldListView.Items)
            {
                item.Selected = true;
            }
            FieldListView.Select();
        }

        /// <summary>
        /// Known provider codes map straight to VARCHAR, NVARCHAR or BLOB. Anything else is derived
        /// from the .NET type name: "System.Int32" becomes "INTEGER", "System.Single" becomes
        /// "FLOAT", and "System.DateTime" becomes "DATETIME" after upper-casing.
        /// </summary>
        private string ConvertDataType(string netDataType, int dbType)
        {
            string returnType = netDataType;
            
            switch (dbType)
            {
                case (int)DBTYPEENUM.DBTYPE_VARCHAR: // varchar
                case (int)DBTYPEENUM.DBTYPE_STR: // char
                    returnType =  "VARCHAR";
                    break;
                case (int)DBTYPEENUM.DBTYPE_BSTR:
                case (int)DBTYPEENUM.DBTYPE_NVARCHAR: // nvarchar
                case (int)DBTYPEENUM.DBTYPE_WSTR: // nchar
                    returnType =  "NVARCHAR";
                    break;
                case (int)DBTYPEENUM.DBTYPE_BYTES: // binary
                case (int)DBTYPEENUM.DBTYPE_BLOB: // image
                case (int)DBTYPEENUM.DBTYPE_VECTOR:
                case (int)DBTYPEENUM.DBTYPE_ARRAY:
                    returnType =  "BLOB";
                    break;
                default:
                    returnType =  returnType.Replace("System.","");
                    returnType = returnType.Replace("String","VARCHAR");
                    returnType = returnType.Replace("Int32","INTEGER");
                    returnType = returnType.Replace("Double","FLOAT");
                    returnType = returnType.Replace("Single","FLOAT");
                    returnType = returnType.ToUpper();
                    break;
            }
            return returnType;
        }

        /// <summary>
        /// Builds one field master for each selected column and appends it to _BO.Children; the
        /// children are not saved here.
        /// </summary>
        private void OkBtn_Click(object sender, System.EventArgs e)
        {
            bool UseTableNamePrefix = this.SelectedTableName != (string)_BO["TABLE_NAME"].Value;
            foreach (ListViewItem Item in FieldListView.SelectedItems)
            {
                // Item.Text is the unprefixed column name, so it matches the key of TableSchema.
                DataRow Row = TableSchema.Rows.Find(Item.Text);
                BusinessObject NewFieldMaster = new BusinessObject(Service.Tables["BOF__FIELD_MASTER"]);
                NewFieldMaster["TABLE_NAME"].Value = _BO["TABLE_NAME"].Value;
                // For a linked table CUSTOMERS and column NAME, FIELD_NAME is CUSTOMERS_NAME and
                // FORMULA is CUSTOMERS.NAME; for the main table both are NAME.
                NewFieldMaster["FIELD_NAME"].Value = UseTableNamePrefix ? this.SelectedTableName + "_" + Row["ColumnName"].ToString() : Row["ColumnName"].ToString();
                NewFieldMaster["FORMULA"].Value = UseTableNamePrefix ? this.SelectedTableName + "." + Row["ColumnName"].ToString() : Row["ColumnName"].ToString();
                int DBType = Convert.ToInt32(Row["ProviderType"]);
                NewFieldMaster["DATATYPE"].Value = ConvertDataType(Row["DataType"].ToString(), DBType);
                // The value kept in DATATYPE comes from FieldMaster's mapping of the provider type
                // code, the nullable flag and the column size.
                NewFieldMaster["DATATYPE"].Value = FieldMaster.GetFieldDataTypeString(FieldMaster.GetFieldDataType((DBTYPEENUM)DBType, DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_ISNULLABLE, Convert.ToInt32(Row["ColumnSize"])));
                // An auto-increment column becomes IDENTITY only when it belongs to the main
                // table.
                if ((bool)Row["IsAutoIncrement"] && UseTableNamePrefix == false)
                    NewFieldMaster["DATATYPE"].Value = "IDENTITY";
                // Linked-table fields are always read-only and never mandatory; main-table fields
                // follow IsReadOnly and AllowDBNull.
                NewFieldMaster["FIELD_TYPE"].Value = UseTableNamePrefix ? (int)FIELD_TYPEEnum.eReadOnly : (bool)Row["IsReadOnly"] ? (int)FIELD_TYPEEnum.eReadOnly : (int)FIELD_TYPEEnum.eNormal;
                NewFieldMaster["MANDATORY"].Value = UseTableNamePrefix ? false : !(bool)Row["AllowDBNull"];
                NewFieldMaster["DISPLAY_NAME"].Value = Row["ColumnName"].ToString();
                // The count is read before each Add, so with 5 existing children the new fields
                // get 5, 6, 7 and so on.
                NewFieldMaster["ORDER_NUMBER"].Value = _BO.Children.Count;
                // For decimal or numeric columns, precision and scale go into LENGTH and
                // DECIMAL_PRECISION, so DECIMAL(18,2) gives 18 and 2; other types use ColumnSize
                // and 0.
                if (DBType == (int)DBTypes.adDecimal || DBType == (int)DBTypes.adNumeric)
                {
                    NewFieldMaster["LENGTH"].Value = Convert.ToInt32(Row["NumericPrecision"]);
                    NewFieldMaster["DECIMAL_PRECISION"].Value = Convert.ToInt32(Row["NumericScale"]);
                }
                else
                {
                    NewFieldMaster["LENGTH"].Value = Convert.ToInt32(Row["ColumnSize"]);
                    NewFieldMaster["DECIMAL_PRECISION"].Value = 0;
                }

                _BO.Children.Add(NewFieldMaster);
            }
            // This is set even when nothing was selected, so Execute then returns true without
            // adding any child.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Refilling the list on a table change clears any earlier selection.
        /// </summary>
        private void TableNameCombo_SelectedValueChanged(object sender, System.EventArgs e)
        {
            FillListView();
        }
	}
}
