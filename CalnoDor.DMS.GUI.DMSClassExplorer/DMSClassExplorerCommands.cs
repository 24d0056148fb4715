/*
 * Adds Class Explorer commands to a DMS GUI service and carries them out. The commands open an
 * explorer form, run an application wizard that imports tables and adds explorer menu rows, and
 * import database tables as BOF__TABLE_MASTER objects whose field masters are built from provider
 * schema rows. The plugin's Initialize creates each command, gives it the service and hangs it
 * under a folder command. Both the wizard and the parameterless import pass an
 * ImportTablesParameters to ImportTablesCommand.Execute(object). TableDesc stores names without
 * square brackets and adds them back on read when a name contains a space.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using CalnoDor;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using CalnoDor.DMS;
using CalnoDor.DMS.GUI;

namespace CalnoDor.DMS.GUI.DMSClassExplorer
{
	/// <summary>
	/// Summary description for ClassExplorerCommand.
	/// </summary>
	public class ClassExplorerCommand :  AbstractWinFormsCommand
	{
		#region AbstractWinFormsCommand implementation
		/// <summary>
		/// This method is intended to show the user interface that will allow work with the Class Explorer
		/// </summary>
		public override object Execute()
		{
			// Exceptions from the permission check or the form setup are caught here and shown
			// with the localized error caption, and the method returns false instead of throwing.
			try{
				
				// check permissions
				CheckPermissions();		
					
				DMSClassExplorerForm explorerForm = new DMSClassExplorerForm();
				
				// embed form in a parent container
				explorerForm.MdiParent = (Form) Service.ApplicationMainForm;
				
				explorerForm.Service = Service;
				explorerForm.Initialize();						
				explorerForm.Show();
				return true;
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, this._Service.NLSManager["nls_Error"]);
				return false;
			}
		}
		#endregion
	}

	/// <summary>
	/// Summary description for ApplicationWizzardCommand.
	/// </summary>
	public class ApplicationWizzardCommand :  AbstractCommand
	{
		/// <summary>
		/// This command automates DMS AppWizard
		/// </summary>
		public override object Execute()
		{
			// If the wizard ends with any result other than OK, nothing is imported, but the
			// method still returns true.
			try
			{
				// create application wizzard and show it
				ApplicationWizzardForm applicationWizzardForm = 
					ApplicationWizzardForm.Execute((DMSGUIService)Service);
				
				if (applicationWizzardForm.DialogResult == DialogResult.OK)
				{
					// import selected tables
					ImportTablesCommand importTablesCommand = new ImportTablesCommand();
					// The import command gets this command's service and is called through
					// Execute(object), so its ReloadTableMasters step does not run here;
					// ReloadService below refreshes instead.
					importTablesCommand.Service = Service;		
					ImportTablesParameters importTableParameters = new ImportTablesParameters();
					importTableParameters.TableDescs = applicationWizzardForm.ImportedTables;
					// The catalog checkbox decides whether TABLE_NAME is stored as the full
					// catalog.schema.table name or the table name alone.
					importTableParameters.UseFullTableNames = applicationWizzardForm.includeCatalogCheck.Checked;
					// The returned bool is ignored, so menu rows are still created when no tables
					// were selected.
					importTablesCommand.Execute(importTableParameters);

					// Each name in MenuItems becomes its own BOF__OBJECT_EXPLORER row, saved one
					// at a time; a failing Save jumps to the catch with the later names left
					// unsaved.
					foreach(string tableName in applicationWizzardForm.MenuItems)
					{
						// create new BusinessObject in BOF__OBJECT_EXPLORER table
						BusinessObject bo = new BusinessObject(Service.DMSService.BOFService.Tables["BOF__OBJECT_EXPLORER"]);
						bo["OBJECT_NAME"].Value = tableName;
						bo["OBJECT_TYPE"].Value = (int)OBJECT_TYPE.DBObject;
						bo["SHOW_SHORTCUT"].Value = 0;
						bo["USES_GRID_STYLE"].Value = 1;
						bo["INPLACE_EDIT"].Value = false;
						bo["MENU_NLS_KEY"].Value = Service.NLSManager["nls_CETables"];
						bo["ORDER_NUMBER"].Value = 100;
						bo["IS_MASTER_DETAIL"].Value = 1;
						bo["READ_ONLY"].Value = 0;
						
						// save object
						Service.DMSService.BOFService.BLLayers["BOF__OBJECT_EXPLORER"].Save(bo);	
					}

					// reload the service after import of new tables
					((DMSGUIService) Service).ReloadService();

					// The confirmation appears only after the service reload has finished without
					// throwing.
					MessageBox.Show((IWin32Window)((DMSGUIService) Service).ApplicationMainForm, 
						Service.NLSManager["msg_AppWizardOK"], Caption, 
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				return true;
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, this._Service.NLSManager["nls_Error"]);
				return false;
			}
		}
	}



	/// <summary>
	/// Summary description for ImportTablesCommand.
	/// </summary>
	public class ImportTablesCommand :  AbstractCommand
	{
		/// <summary>
		/// Imports the tables selected in the import schema wizard
		/// </summary>
		public override object Execute()
		{
			try
			{
				// A null result makes Execute(par) return false, so no reload happens.
				ImportTablesParameters par = ImportSchemaWizzardForm.Execute((DMSGUIService) this.Service);
				// Execute(object) returns a boxed bool on every path, so this cast holds.
				bool retval = (bool) Execute(par);
				if (retval) // if no error occured then
				{
					// reload service
					Service.DMSService.BOFService.ReloadTableMasters();
				}
				return retval;
			}
			catch(Exception ex)
			{
				ExceptionForm.ShowException(ex, this._Service.NLSManager["nls_Error"]);
				return false;
			}
		}


		/// <summary>
		/// Refreshes/imports tables
		/// </summary>
		/// <param name="argument"></param>
		public override object Execute(object argument)
		{
            // A null argument or an empty selection returns false before any schema query; an
            // argument of another type throws InvalidCastException, which is not caught in this
            // method.
            if (argument == null) {
				return false;
			}

			ImportTablesParameters importTablesParameters = (ImportTablesParameters) argument;

            TableDescList _selectedTableNames = importTablesParameters.TableDescs;

			if (_selectedTableNames == null || _selectedTableNames.Count == 0)
			{
				return false;
			}

			// list of the new table masters
			BusinessObjectList tableMasterList = new BusinessObjectList(Service.DMSService.BOFService.Tables["BOF__TABLE_MASTER"]);

			IBOFService boService = this.Service.DMSService.BOFService;
			IDALProvider dalProvider = boService.DALProvider;

			string database = importTablesParameters.TableDescs.DatabaseName;
			// Foreign keys are read once for the whole database with no restrictions and filtered
			// per table further down.
			DataTable fkTable = dalProvider.GetSchemaTable(database, DALSchemaGuid.Foreign_Keys, new object[0]);

			// import selected tables
			foreach (TableDesc td in _selectedTableNames)
			{
				string tableName = td.TableName;
				// Table names containing "=" are skipped and produce no table master.
				if (tableName.IndexOf("=") == -1)
				{
					// get Primary Key columns
					DataTable primaryKeyTable = dalProvider.GetSchemaTable(database, 
						DALSchemaGuid.Primary_Keys, new object[]{td.TableCatalog, td.TableSchema, tableName});					
		
					// create new Business Object			
					BusinessObject tableMaster = boService.BusinessObjectFactories["BOF__TABLE_MASTER"].CreateBusinessObject(boService.Tables["BOF__TABLE_MASTER"]);

					// DISPLAY_NAME takes the raw field, which has no brackets, while TABLE_NAME
					// uses the bracketed or full form.
					tableMaster["TABLE_NAME"].Value = importTablesParameters.UseFullTableNames ? td.FullName : tableName;
					tableMaster["DISPLAY_NAME"].Value = td._TableName;
					tableMaster["CASCADE_DELETE_CHILDREN"].Value = false;
					tableMaster["USES_EDITOR"].Value = false;

					// create string with PK fields separated by ","
					string pk = string.Empty;
					string pr = string.Empty;

					// pr gathers all primary key columns separated by commas, and pk keeps only
					// the first; for key rows ID and CODE, pk is "ID" and pr is "ID,CODE".
					for (int i = 0; i < primaryKeyTable.Rows.Count; i++)
					{
						pr = pr + primaryKeyTable.Rows[i]["COLUMN_NAME"];
						if (pk == string.Empty) 
						{
							pk = pr;
						}
						
						if (i < primaryKeyTable.Rows.Count - 1)
						{
							pr += ",";
						}
					}
					// Left empty when the table has no primary key; it is then filled with all
					// imported columns further down.
					tableMaster["KEY_FIELDS"].Value = pr;

					// Get info about columns
					DataTable columnTable = dalProvider.GetSchemaTable(database, DALSchemaGuid.Columns, new object[]{td.TableCatalog, td.TableSchema, tableName});

					// analyse columnTable and create FieldMasters inside of a tableMaster
					BusinessObjectList fieldMasterList = new BusinessObjectList(boService.Tables["BOF__FIELD_MASTER"]);
					// pr is reused to gather the names of all imported columns.
					pr = string.Empty;
					for (int i = 0; i < columnTable.Rows.Count; i++)
					{
						// create new BusinessObject by BusinessObject factory 
						BusinessObject fieldMaster = boService.BusinessObjectFactories["BOF__FIELD_MASTER"].CreateBusinessObject(boService.Tables["BOF__FIELD_MASTER"]);
						fieldMaster["FIELD_NAME"].Value = columnTable.Rows[i]["COLUMN_NAME"];
                        fieldMaster["TABLE_NAME"].Value = importTablesParameters.UseFullTableNames ? td.FullName : tableName;
						fieldMaster["DISPLAY_NAME"].Value = columnTable.Rows[i]["COLUMN_NAME"];
						// A nullable column is optional, and a non-nullable one becomes mandatory.
						fieldMaster["MANDATORY"].Value = !Convert.ToBoolean(columnTable.Rows[i]["IS_NULLABLE"]);
						fieldMaster["HIDDEN"].Value = false;

						// Field in the table may be computed or not
						if (columnTable.Columns.IndexOf("IS_COMPUTED") > -1)
						{
							fieldMaster["FIELD_TYPE"].Value = Convert.ToBoolean(columnTable.Rows[i]["IS_COMPUTED"]) ? FieldType.Computed : FieldType.TableField;
							fieldMaster["EDIT_STYLE"].Value = Convert.ToBoolean(columnTable.Rows[i]["IS_COMPUTED"]) ? FieldEditStyle.ReadOnly : FieldEditStyle.Normal;
						}
						else
						{
							fieldMaster["FIELD_TYPE"].Value = FieldType.TableField;
							fieldMaster["EDIT_STYLE"].Value = FieldEditStyle.Normal;
						}

						fieldMaster["ORDER_NUMBER"].Value = columnTable.Rows[i]["ORDINAL_POSITION"];

						// A null or DBNull maximum length becomes 0, which is the LENGTH string
						// fields receive.
						int maxLength = columnTable.Rows[i]["CHARACTER_MAXIMUM_LENGTH"] == null || columnTable.Rows[i]["CHARACTER_MAXIMUM_LENGTH"] == DBNull.Value ? 0 : Convert.ToInt32(columnTable.Rows[i]["CHARACTER_MAXIMUM_LENGTH"]);
						DBCOLUMNFLAGSENUM columnFlags = (DBCOLUMNFLAGSENUM) Convert.ToInt32(columnTable.Rows[i]["COLUMN_FLAGS"]);
						DBTYPEENUM providerType = (DBTYPEENUM) Convert.ToInt32(columnTable.Rows[i]["DATA_TYPE"]);
						FieldDataType dataType;
						try
						{
							// An unsupported type throws, and continue drops the column
							// completely: no field master, no entry in pr, and it cannot supply
							// the display field.
							dataType = FieldMaster.GetFieldDataType(providerType, columnFlags, maxLength);
						}
						catch
						{
							// field's datatype in db schema is unsupported by class framework
							continue;
						}
				
						fieldMaster["DATATYPE"].Value = FieldMaster.GetFieldDataTypeString(dataType);
						// the datatype change considers further field editor changes
						switch (dataType)
						{
							// Numeric columns take LENGTH from precision and DECIMAL_PRECISION
							// from scale.
							case FieldDataType.bFloat:
							case FieldDataType.bDouble:
							case FieldDataType.bDecimal:
							{
								fieldMaster["LENGTH"].Value = columnTable.Rows[i]["NUMERIC_PRECISION"];
								fieldMaster["DECIMAL_PRECISION"].Value = columnTable.Rows[i]["NUMERIC_SCALE"];

                                // The default is kept only if it is a string that float.Parse
                                // accepts, so "1.5" is kept while "abc" or a non-string value
                                // throws and is skipped.
                                if (Convert.ToBoolean(columnTable.Rows[i]["COLUMN_HASDEFAULT"]))
								{
									try
									{
										float.Parse((string) columnTable.Rows[i]["COLUMN_DEFAULT"]);
                                        fieldMaster["DEFAULT_VALUE"].Value = columnTable.Rows[i]["COLUMN_DEFAULT"];
									}
									catch
									{
										// do not set default value
									}
		
								}
								break;
							}
							case FieldDataType.bLong:
							{
                                // Same rule with int.Parse: "12" is kept while "1.5" is dropped.
                                if (Convert.ToBoolean(columnTable.Rows[i]["COLUMN_HASDEFAULT"]))
								{
									try
									{
										int.Parse((string) columnTable.Rows[i]["COLUMN_DEFAULT"]);
                                        fieldMaster["DEFAULT_VALUE"].Value = columnTable.Rows[i]["COLUMN_DEFAULT"];
									}
									catch
									{
										// do not set default value
									}
		
								}
								break;
							}
							// For these types the default is copied as it is, without checking.
							case FieldDataType.bBoolean:
							case FieldDataType.bDate:
							case FieldDataType.bDateTime:
							case FieldDataType.bTime:
							case FieldDataType.bObject:
							case FieldDataType.bFormattedText:
							{
								// the default value is inserted in field definition regardless of the datatype
								if (Convert.ToBoolean(columnTable.Rows[i]["COLUMN_HASDEFAULT"]))
								{
									fieldMaster["DEFAULT_VALUE"].Value = columnTable.Rows[i]["COLUMN_DEFAULT"];
								}
								break;
							}
							// Any other type is treated as a string, with LENGTH taken from
							// maxLength.
							default: // String
							{
								fieldMaster["LENGTH"].Value = maxLength;
								break;
							}
						}

						// Every imported field gets the ListDialog editor type.
						fieldMaster["EDITOR_TYPE"].Value = (int)FieldEditControlType.ListDialog;
						fieldMasterList.Add(fieldMaster);
						// Without a primary key, the display field falls back to column 0, but
						// only when that column was not skipped; otherwise pk stays empty.
						if (pk == string.Empty && i == 0)
						{
							pk = (string) fieldMaster["FIELD_NAME"].Value;
						}
						pr += (string) fieldMaster["FIELD_NAME"].Value;
						if (i < columnTable.Rows.Count - 1)
						{
							pr += ",";
						}
					}
					// A trailing comma is left when the last column was skipped; for columns A, B
					// and an unsupported C, "A,B," becomes "A,B".
					if (pr.EndsWith(","))
						pr = pr.Substring(0, pr.Length - 1);

					// DISPLAY_FIELD is the first primary key column or, failing that, the first
					// column.
					tableMaster["DISPLAY_FIELD"].Value = pk;

					tableMaster.Children = fieldMasterList;
					// if there are not set key flags, set them
					if ((string) tableMaster["KEY_FIELDS"].Value == string.Empty)
					{
						tableMaster["KEY_FIELDS"].Value = pr;
					}
					//	Load foreign keys
					Hashtable multipleFKImports = new Hashtable();
					foreach (DataRow drFK in fkTable.Rows) 
					{
						if(multipleFKImports.ContainsKey(drFK["FK_NAME"])) 
						{
							multipleFKImports[drFK["FK_NAME"]] = (int) multipleFKImports[drFK["FK_NAME"]] + 1;
						} 
						else 
						{
							multipleFKImports.Add(drFK["FK_NAME"], 1);
						}
					}


					foreach (DataRow dr in fkTable.Rows) 
					{
						// The match uses the unbracketed stored names; a DBNull schema or catalog
						// on the key row matches any value.
						if (((string) dr["FK_TABLE_NAME"] == td._TableName)
							&& ((dr["FK_TABLE_SCHEMA"] == DBNull.Value) || ((string) dr["FK_TABLE_SCHEMA"] == td._TableSchema))
							&& ((dr["FK_TABLE_CATALOG"] == DBNull.Value) || ((string) dr["FK_TABLE_CATALOG"] == td._TableCatalog))) 
						{
							if ((int) multipleFKImports[dr["FK_NAME"]] <= 1)
							{
								//	only one-column links are supported => don't import multiple-column FKs
								//
								string sFKColumnName = ((string) dr["FK_COLUMN_NAME"]);
								TableDesc pkTd = new TableDesc();
								// DBNull parts become empty strings, which the TableDesc getters
								// turn into null.
								pkTd.TableCatalog = dr["PK_TABLE_CATALOG"] == DBNull.Value ? string.Empty : (string) dr["PK_TABLE_CATALOG"];
								pkTd.TableSchema = dr["PK_TABLE_SCHEMA"] == DBNull.Value ? string.Empty : (string) dr["PK_TABLE_SCHEMA"];
								pkTd.TableName = dr["PK_TABLE_NAME"] == DBNull.Value ? string.Empty : (string) dr["PK_TABLE_NAME"];

								// Uses the same naming mode as TABLE_NAME so LINK_TABLE refers to
								// the table master name as stored.
								string sPKTableName = importTablesParameters.UseFullTableNames ? pkTd.FullName : pkTd.TableName;

								// idx is -1 when the key column was skipped as unsupported, and
								// then no link is set.
								int idx = fieldMasterList.Find("FIELD_NAME", sFKColumnName, false);
								if (idx != -1) 
								{
									BusinessObject fm = fieldMasterList[idx];
									// A link is set only if the referenced table is already known
									// to the service or is part of this same import; Contains
									// compares names, not instances.
									if (((HashtableCollection) boService.Tables).ContainsKey(sPKTableName) || _selectedTableNames.Contains(pkTd))
									{
										fm["LINK_TABLE"].Value = sPKTableName;
									}
								}
							}
						}
					}
					tableMasterList.Add(tableMaster);
				}

			}

			IBusinessObjectBLL bll = Service.DMSService.BOFService.BLLayers["BOF__TABLE_MASTER"];
			bll.UpdateObjectList(tableMasterList);

			// Returns true even when every table was skipped or had no columns imported.
			return true;
		}
	}

	/// <summary>
	/// Registers the plugin's commands: loads its NLS file, finds or creates two folder commands
	/// and attaches three commands to them.
	/// </summary>
	public class DMSClassExplorerGUIPlugin : IDMSGUIPlugin
	{
		private DMSGUIService _Service;

		public DMSGUIService Service
		{
			get
			{
				return _Service;
			}
		}

		#region IDMSGUIPlugin Members
		/// <summary>
		/// The NLS path is formed by plain concatenation, so ServiceBaseDirectory must end with a
		/// path separator; for language "EN" the file is CEENNLS.xml.
		/// </summary>
		public void Initialize(DMSGUIService service)
		{
			_Service = service;

			// add Class Explorer NLS file
			_Service.NLSManager.AddNLSFile(_Service.ServiceBaseDirectory+"CE"+_Service.NLSLanguage+"NLS.xml");
			// create folder
			string caption = Service.NLSManager["CE_ConfigurationItem.Text"] as string;

			// get the folder
			AbstractCommand folder = _Service.FindCommand("BOF_Configuration") as AbstractCommand;
			// An existing BOF_Configuration folder is reused as it is, and the caption is applied
			// only when the folder is created here.
			if (folder == null)
			{
				folder = new CommandFolder();
				folder.Name = "BOF_Configuration";
				folder.Caption = caption;
				_Service.Commands.Add(folder);
			}

			// add commands
			ClassExplorerCommand classExplorerCommand = new ClassExplorerCommand();
			classExplorerCommand.Service = this.Service;
			classExplorerCommand.Name = "ClassExplorer";
			classExplorerCommand.Caption = this._Service.NLSManager["CE_MenuItem.Text"];
			ResourceManager resourceManager = new ResourceManager(typeof(DMSClassExplorerForm));
			classExplorerCommand.ShowOnToolbar = true;
			// Icons are read from resources embedded in this assembly, looked up by their manifest
			// names.
			classExplorerCommand.Icon = new Bitmap(GetType().Assembly.GetManifestResourceStream("CalnoDor.DMS.GUI.DMSClassExplorer.DMSClassExplorer.gif"));
			// Commands are linked only by setting Parent; they are not added to the Commands
			// collection themselves.
			classExplorerCommand.Parent = folder;
			
			// find or create tools folder
			caption = Service.NLSManager["TE_ToolsItem.Text"] as string;
			folder = _Service.FindCommand("BOF_Tools") as AbstractCommand;
			if (folder == null)
			{
				folder = new CommandFolder();
				folder.Name = "BOF_Tools";
				folder.Caption = caption;
				// The tools folder is created hidden from the toolbar.
				folder.ShowOnToolbar = false;
				this._Service.Commands.Add(folder);
			}


			ApplicationWizzardCommand applicationWizzardCommand = new ApplicationWizzardCommand();
			applicationWizzardCommand.Service = this._Service;
			applicationWizzardCommand.Name = "ApplicationWizzard";
			applicationWizzardCommand.Caption = this._Service.NLSManager["ApplicationWizzardCommand.Text"];
			applicationWizzardCommand.ShowOnToolbar = false;
			// link icon to a assembly
			Image icon = new Bitmap(GetType().Assembly.GetManifestResourceStream("CalnoDor.DMS.GUI.DMSClassExplorer.AppWizard.gif"));
			applicationWizzardCommand.Icon = icon;
			applicationWizzardCommand.Parent = folder;
			
			ImportTablesCommand importTablesCommand = new ImportTablesCommand();
			importTablesCommand.Service = this._Service;
			importTablesCommand.Name = "ImportTables"; 
			importTablesCommand.Caption = this._Service.NLSManager["ImportSchemaCommand.Text"];
			importTablesCommand.ShowOnToolbar = false;
			icon = new Bitmap(GetType().Assembly.GetManifestResourceStream("CalnoDor.DMS.GUI.DMSClassExplorer.ImportTables.gif"));
			importTablesCommand.Icon = icon;
			importTablesCommand.Parent = folder;
			
		}
		#endregion
	}




	/// <summary>
	/// Describes one database table by catalog, schema and name, stored without brackets.
	/// </summary>
	public class TableDesc
	{
		#region member vars
		internal string _TableName;
		internal string _TableCatalog;
		internal string _TableSchema;
		#endregion

		#region properties
		public string TableName
		{
			get
			{
				// The name must have been set, because AddSquareBrackets dereferences it.
				return AddSquareBrackets(this._TableName);
			}
			set 
			{
				this._TableName = RemoveSquareBrackets(value);
			}
		}

		public string TableSchema
		{
			get
			{
				string tableSchema = AddSquareBrackets(this._TableSchema);
				// An empty schema is returned as null, so FullName leaves it out and the schema
				// restriction passes null.
				if (tableSchema != string.Empty) // do not accept zero-length strings
				{
					return tableSchema;
				}
				return null;
			}
			set 
			{
				this._TableSchema = RemoveSquareBrackets(value);
			}
		}

		public string TableCatalog
		{
			get
			{
				string tableCatalog = AddSquareBrackets(this._TableCatalog);
				if (tableCatalog != string.Empty)  // do not accept zero-length strings
				{
					return tableCatalog;
				}
				return null;
			}
			set 
			{
				this._TableCatalog = RemoveSquareBrackets(value);
			}
		}

		/// <summary>
		/// For catalog "Sales Db", schema "dbo" and name "Order Items", this gives "[Sales
		/// Db].dbo.[Order Items]".
		/// </summary>
		public string FullName
		{
			get
			{
				string fullName = string.Empty;
				if (TableCatalog != null && TableCatalog != string.Empty)
				{
					fullName += TableCatalog + ".";
				}
				if (TableSchema != null && TableSchema != string.Empty)
				{
					fullName += TableSchema + ".";
				}
				fullName += TableName;
				return fullName;
			}
		}
		#endregion

		#region static methods
		/// <summary>
		/// Brackets are added only when the name contains a space and has no bracket at either end:
		/// "My Table" becomes "[My Table]", and "Orders" stays unchanged.
		/// </summary>
		public static string AddSquareBrackets(string dbObjectName)
		{
			if (dbObjectName.IndexOf(" ") > -1 && !dbObjectName.StartsWith("[") && !dbObjectName.EndsWith("]"))
			{
				return "[" + dbObjectName + "]";
			}
			return dbObjectName;
		}

		/// <summary>
		/// Brackets are removed only when they are at both ends: "[Orders]" becomes "Orders", and
		/// "[Orders" stays unchanged.
		/// </summary>
		public static string RemoveSquareBrackets(string dbObjectName)
		{
			if (dbObjectName.StartsWith("[") && dbObjectName.EndsWith("]"))
			{
				return dbObjectName.Substring(1, dbObjectName.Length - 2);
			}
			return dbObjectName;
		}
		#endregion
	}

	/// <summary>
	/// An ArrayList of TableDesc that finds entries by catalog, schema and name and carries the
	/// database name used for the schema queries.
	/// </summary>
	public class TableDescList : System.Collections.ArrayList
	{
		#region member vars
		private string _DatabaseName;
		#endregion
		
		#region indexer
		/// <summary>
		/// Hides the ArrayList indexer only for references typed as TableDescList; reading an
		/// element that is not a TableDesc throws InvalidCastException.
		/// </summary>
		public new TableDesc this[int i]
		{
			get
			{
				return (TableDesc) base[i];
			}
			set
			{
				base[i] = value;
			}
		}
		#endregion

		#region methods
		public int IndexOf(TableDesc td)
		{
			return this.IndexOf(td.TableCatalog, td.TableSchema, td.TableName);
		}

		public int IndexOf(string tableCatalog, string tableSchema, string tableName)
		{
			for (int i = 0; i < this.Count; i++)
			{
				// Strings are compared ordinally and with case, through the getters, so bracketed
				// forms and null schema or catalog values must match exactly.
				if ((this[i].TableCatalog == tableCatalog) && (this[i].TableSchema == tableSchema) && (this[i].TableName == tableName))
				{
					return i;
				}
			}
			return -1;
		}

        /// <summary>
        /// Takes precedence over ArrayList.Contains(object) for TableDesc arguments, so a separate
        /// instance with equal names counts as present.
        /// </summary>
        public bool Contains(TableDesc td)
		{
			return this.Contains(td.TableCatalog, td.TableSchema, td.TableName);
		}

		public bool Contains(string tableCatalog, string tableSchema, string tableName)
		{
			return (this.IndexOf(tableCatalog, tableSchema, tableName) > -1);
		}
		#endregion

		#region properties
		public string DatabaseName
		{
			get
			{
				return _DatabaseName;
			}
			set 
			{
				_DatabaseName = value;
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Input for ImportTablesCommand.Execute(object): the selected tables, with their database
	/// name, and whether names are stored in full form.
	/// </summary>
	public class ImportTablesParameters
	{
		public bool UseFullTableNames;
		public TableDescList TableDescs;
	}
}
