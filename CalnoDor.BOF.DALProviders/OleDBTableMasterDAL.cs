/*
 * Builds the cached list of table and field metadata by reading the repository's class-master and
 * field-master tables through an OLE DB provider. Load asks for every table name in alphabetical
 * order and hands each one to LoadTable, which fills one TableMaster and its FieldMasters into the
 * shared TableMasterList. LoadTable calls itself for tables that fields link to, so the shared
 * list is both the result and the guard that stops a table from being read twice.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace CalnoDor.BOF.DALProviders
{
	/// <summary>
	/// Used to load the <see cref="TableMasterList"/> from the database given an <see cref="OleDbDALProvider"/>.
	/// </summary>
	[Serializable]
	public class OleDbTableMasterDAL:MarshalByRefObject, ITableMasterDAL
	{
		/// <summary>
		/// Supplies every command through CreateCommand, so all queries run against the connection
		/// that provider sets up.
		/// </summary>
		private OleDbDALProvider _Provider;

		/// <summary>
		///	Initializes a new instance of <see cref="OleDbTableMasterDAL"/> class with the specified <see cref="DALProvider"/>.
		/// </summary>
		/// <param name="AProvider">The DAL provider to use to load the tables.<br></br>
		/// <para>Must be an <see cref="OleDbDALProvider"/></para></param>
		public OleDbTableMasterDAL(OleDbDALProvider AProvider)
		{
			_Provider = AProvider;
		}

		#region ITableMasterDAL Members

		/// <summary>
		/// Returns an empty list when the class-master table has no rows.
		/// </summary>
		public TableMasterList Load()
		{
			TableMasterList LResult = new TableMasterList();
			OleDbCommand LCommand = _Provider.CreateCommand();
			LCommand.CommandType = CommandType.Text;
			LCommand.CommandText = "SELECT TABLE_NAME FROM " + ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__CLASS_MASTER ORDER BY TABLE_NAME";
			OleDbDataAdapter LAdapter = new OleDbDataAdapter(LCommand);
			DataTable LTableFields = new DataTable();
			LAdapter.Fill(LTableFields);

			foreach(DataRow LRow in LTableFields.Rows)
			{
				// The return value is ignored here because LoadTable stores each table in LResult;
				// tables already pulled in through an earlier link are found there and not queried
				// again.
				LoadTable(LRow["TABLE_NAME"].ToString(), LResult);
			}
			return LResult;
		}

		#endregion

		#region Function LoadTable
		/// <summary>
		/// Returns the cached entry if the name is already in tml, and null if the class-master
		/// table has no row for it.
		/// </summary>
		private TableMaster LoadTable(string ATableName,  TableMasterList tml)
		{
			if(tml.ContainsKey(ATableName)) 
				return tml[ATableName];
			OleDbCommand LCommand = _Provider.CreateCommand();
			LCommand.CommandType = CommandType.Text;
			LCommand.CommandText = "SELECT * FROM " + ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__CLASS_MASTER WHERE TABLE_NAME=?";
			// OLE DB binds "?" placeholders by position, so the name given here is not matched
			// against the query text; only the order of added parameters counts.
			LCommand.Parameters.AddWithValue("@TableName", ATableName);
			OleDbDataAdapter LAdapter = new OleDbDataAdapter(LCommand);
			DataTable LTableFields = new DataTable();
			LAdapter.Fill(LTableFields);		
			if(LTableFields.Rows.Count == 0)
				return null;
			DataRow LTableLine = LTableFields.Rows[0];
			TableMaster LResult;
			string DBFieldType;
			FieldMaster LFM;
			LResult = new TableMaster();
			LResult.TableName = ATableName;
			LResult.ParentTable = LTableLine["PARENT_TABLE"].ToString();
			// A null flag column reads as false and any positive number as true; the same pattern
			// is used for the other flags below.
			LResult.UsesEditor = LTableLine["USES_EDITOR"] != DBNull.Value && Convert.ToInt32(LTableLine["USES_EDITOR"]) > 0;
			LResult.KeyFields = LTableLine["KEY_FIELDS"].ToString();
			LResult.DisplayName = LTableLine["DISPLAY_NAME"].ToString();
			LResult.DisplayField = LTableLine["DISPLAY_FIELD"].ToString();
			LResult.Script = LTableLine["SCRIPT"].ToString();
			LResult.ScriptPE = LTableLine["SCRIPT_PE"].ToString();
			LResult.ScriptPD = LTableLine["SCRIPT_PD"].ToString();
			LResult.ConfigureDialog = LTableLine["CONFIGURE_DIALOG"].ToString();
			LResult.ChangedBy = LTableLine["CHANGED_BY"].ToString();
			// A null change date becomes DateTime.MinValue rather than null.
			LResult.ChangedOn = LTableLine["CHANGED_ON"] == DBNull.Value?DateTime.MinValue:Convert.ToDateTime(LTableLine["CHANGED_ON"]);
			LResult.TableMasterType =(TableMasterType)Convert.ToInt32(LTableLine["ITEM_TYPE"]);
			LResult.OrderBy = LTableLine["ORDER_BY"] == DBNull.Value?"":LTableLine["ORDER_BY"].ToString();
			LResult.CascadeDeleteChildren = LTableLine["CASCADE_DELETE_CHILDREN"] != DBNull.Value && Convert.ToInt32(LTableLine["CASCADE_DELETE_CHILDREN"]) > 0;
			LResult.MaxRowsLimit = LTableLine["MAX_ROWS_LIMIT"] == DBNull.Value?0:Convert.ToInt32(LTableLine["MAX_ROWS_LIMIT"]);
			// Only 0 and 1 are kept; a null, negative or larger value falls back to 0, so a stored
			// 5 yields style 0.
			LResult.CategoryDisplayStyle = (CategoryDisplayStyle)(LTableLine["CATEGORY_DISPLAY_STYLE"] == DBNull.Value || Convert.ToInt32(LTableLine["CATEGORY_DISPLAY_STYLE"]) > 1 || Convert.ToInt32(LTableLine["CATEGORY_DISPLAY_STYLE"]) < 0?0:Convert.ToInt32(LTableLine["CATEGORY_DISPLAY_STYLE"]));
			LResult.DisplayQueryTagName = 	LTableLine["DISPLAY_QUERY_TAG"] == DBNull.Value?string.Empty:LTableLine["DISPLAY_QUERY_TAG"].ToString();
			// Unlike the other flags, a null here counts as true, so tables are browseable unless
			// the column says otherwise.
			LResult.Browseable = LTableLine["BROWSEABLE"] == DBNull.Value || Convert.ToInt32(LTableLine["BROWSEABLE"]) > 0;
			// The table is added before its fields are read so that a recursive LoadTable reached
			// through a link back to this table finds it in tml and stops.
			tml.Add(LResult.TableName, LResult);

			// The same command and adapter are reused; the adapter's select command is LCommand,
			// so changing its text and parameters changes what Fill reads next.
			LCommand.CommandText = "SELECT * FROM " + ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__FIELD_MASTER WHERE TABLE_NAME = ? ORDER BY ORDER_NUMBER, FIELD_NAME";
			LCommand.Parameters.Clear();
			LCommand.Parameters.AddWithValue("@TableName", LResult.TableName);
			LTableFields.Clear();
			// Columns are cleared as well as rows because the field-master query returns a
			// different set of columns than the class-master query.
			LTableFields.Columns.Clear();
			LAdapter.Fill(LTableFields);		
			foreach(DataRow LFieldLine in LTableFields.Rows)
			{
				LFM = new FieldMaster();
				LFM.FieldName = LFieldLine["FIELD_NAME"].ToString();
				DBFieldType = LFieldLine["DATATYPE"].ToString();
				LFM.DataType = FieldMaster.GetFieldDataType(DBFieldType);
				LFM.Description = LFieldLine["DESCRIPTION"] == DBNull.Value?"":LFieldLine["DESCRIPTION"].ToString();
				LFM.Category = LFieldLine["CATEGORY"] == DBNull.Value?"":LFieldLine["CATEGORY"].ToString();
				LFM.ChangedBy = LFieldLine["CHANGED_BY"].ToString();
				LFM.ChangedOn = LFieldLine["CHANGED_ON"] == DBNull.Value?DateTime.MinValue:Convert.ToDateTime(LFieldLine["CHANGED_ON"]);
				LFM.DisplayName = LFieldLine["DISPLAY_NAME"] == DBNull.Value?"":LFieldLine["DISPLAY_NAME"].ToString();
				LFM.Hidden = LFieldLine["HIDDEN"] != DBNull.Value && Convert.ToInt32(LFieldLine["HIDDEN"]) > 0;
				LFM.Length = LFieldLine["LENGTH"] == DBNull.Value?0:Convert.ToInt32(LFieldLine["LENGTH"]);
				if(LFieldLine["LINK_TABLE"].ToString() != "" || LFieldLine["LINK_TABLE"] != DBNull.Value)
				{
					// The link is resolved from tml first, then from the table being built, and
					// only otherwise by loading it; if the linked name has no class-master row,
					// LoadTable returns null and LinkTable is null.
					LFM.LinkTable = tml.ContainsKey(LFieldLine["LINK_TABLE"].ToString())?tml[LFieldLine["LINK_TABLE"].ToString()]:LFieldLine["LINK_TABLE"].ToString() == LResult.TableName?LResult:LoadTable(LFieldLine["LINK_TABLE"].ToString(), tml);
				}	
				LFM.Mandatory = LFieldLine["MANDATORY"] != DBNull.Value && Convert.ToInt32(LFieldLine["MANDATORY"]) > 0;
				// A missing order number sorts the field as 100.
				LFM.OrderNumber = LFieldLine["ORDER_NUMBER"] == DBNull.Value?100:Convert.ToInt32(LFieldLine["ORDER_NUMBER"]);
				LFM.Precision = LFieldLine["DECIMAL_PRECISION"] == DBNull.Value?0:Convert.ToInt32(LFieldLine["DECIMAL_PRECISION"]);
				// When no editor type is stored, the editor is taken from the list-dialog column,
				// with null meaning editor 0.
				if(LFieldLine["EDITOR_TYPE"] == DBNull.Value)
				{
					LFM.FieldEditControlType = (FieldEditControlType)(LFieldLine["USES_LIST_DIALOG"] == DBNull.Value?0:Convert.ToInt32(LFieldLine["USES_LIST_DIALOG"]));
				}
				else
				{
					LFM.FieldEditControlType =(FieldEditControlType)Convert.ToInt32(LFieldLine["EDITOR_TYPE"]);
				}	
				// The script and query columns become null when missing, while Formula, Format and
				// the name columns below become empty strings.
				LFM.Script = LFieldLine["SCRIPT"] == DBNull.Value?null:LFieldLine["SCRIPT"].ToString();
				LFM.ScriptPE = LFieldLine["SCRIPT_PE"] == DBNull.Value?null:LFieldLine["SCRIPT_PE"].ToString();
				LFM.QueryField = LFieldLine["QUERY_FIELD"] == DBNull.Value?null:LFieldLine["QUERY_FIELD"].ToString();
				LFM.QueryOperation = LFieldLine["QUERY_OPERATION"] == DBNull.Value?null:LFieldLine["QUERY_OPERATION"].ToString();
				LFM.ScriptPD = LFieldLine["SCRIPT_PD"] == DBNull.Value?null:LFieldLine["SCRIPT_PD"].ToString();
				// Values 0 to 2 are kept and anything else maps to 2, so a stored 7 or -1 both
				// give field type 2; EditStyle on the next line uses the same rule.
				LFM.FieldType =	(FieldType)(Convert.ToInt32(LFieldLine["FIELD_TYPE"]) < 3 && Convert.ToInt32(LFieldLine["FIELD_TYPE"]) >=0 ?Convert.ToInt32(LFieldLine["FIELD_TYPE"]):2);
				LFM.EditStyle = (FieldEditStyle)(Convert.ToInt32(LFieldLine["EDIT_STYLE"]) < 3 && Convert.ToInt32(LFieldLine["EDIT_STYLE"]) >=0 ?Convert.ToInt32(LFieldLine["EDIT_STYLE"]):2);
				LFM.DefaultValue = LFieldLine["DEFAULT_VALUE"] == DBNull.Value?null:LFieldLine["DEFAULT_VALUE"].ToString();
				LFM.AutoCalculate = LFieldLine["AUTO_CALCULATE"] != DBNull.Value && Convert.ToInt32(LFieldLine["AUTO_CALCULATE"]) > 0;
				LFM.EditableListValue = LFieldLine["USES_LIST_DIALOG"] != DBNull.Value && Convert.ToInt32(LFieldLine["USES_LIST_DIALOG"]) > 0;
				LFM.Formula = LFieldLine["FORMULA"] == DBNull.Value?string.Empty:LFieldLine["FORMULA"].ToString();
				LFM.Format = LFieldLine["FORMAT"] == DBNull.Value?string.Empty:LFieldLine["FORMAT"].ToString();
				// A null width is stored as -1.
				LFM.ColumnWidth = LFieldLine["COLUMN_WIDTH"] == DBNull.Value? -1:Convert.ToInt32(LFieldLine["COLUMN_WIDTH"]);
				LFM.MultiSelect = LFieldLine["MULTISELECT"] != DBNull.Value && Convert.ToInt32(LFieldLine["MULTISELECT"]) > 0;	
				LFM.FormatStyleName =  LFieldLine["FORMAT_STYLE_NAME"] == DBNull.Value? "":LFieldLine["FORMAT_STYLE_NAME"].ToString();
				LFM.ListName =  LFieldLine["LIST_NAME"] == DBNull.Value? "":LFieldLine["LIST_NAME"].ToString();
				// Set the owning table
				LFM.Owner = LResult as TableMaster;
			}
			// The returned table is the same object stored in tml, so callers resolving links
			// share one instance per table.
			return LResult;
		}
		#endregion
	}
}
