namespace CalnoDor.BOF.DALProviders
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using CalnoDor.BOF;
	using CalnoDor.BOF.Classes;
	using System.Collections.Specialized;
    using System.Collections;

	[Serializable]
	public class OleDbBusinessObjectDAL
		:MarshalByRefObject, IBusinessObjectDAL	
	{
		private OleDbDALProvider _Provider;

		public OleDbBusinessObjectDAL(OleDbDALProvider provider)
		{
			_Provider = provider;
		}

		#region Protected Methods

		protected virtual string GetDisplayFields(TableMaster tableMaster)
		{
			string strFields =" ";
			
			ArrayList fields = tableMaster.GetFieldList();
			foreach(FieldMaster fieldMaster in fields)
			{
				if(!fieldMaster.Hidden && fieldMaster.FieldType != FieldType.ClientOnly)
				{
					if(fieldMaster.Formula.Trim().Length == 0)
						strFields += ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName) + "." + fieldMaster.FieldName + ",";
					else
						strFields += "(" + fieldMaster.Formula + ") as " + fieldMaster.FieldName + ",";
				}
			}

			return strFields.Remove(strFields.Length-1,1);
		}

		protected virtual string GetAllFields(TableMaster tableMaster)
		{
			string strFields = " ";
			ArrayList fields = tableMaster.GetFieldList();
			foreach(FieldMaster fieldMaster in fields)
			{
				if(fieldMaster.FieldType != FieldType.ClientOnly)
				{
					if(fieldMaster.Formula.Trim().Length == 0)
						strFields += ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName) + "." + fieldMaster.FieldName + ",";
					else
						strFields += "(" + fieldMaster.Formula + ") as " + fieldMaster.FieldName + ",";
				}
			}

			return strFields.Remove(strFields.Length-1,1);
		}

		protected virtual string GetInsertFields(TableMaster tableMaster)
		{
			string strFields = " ";
			ArrayList fields = tableMaster.GetFieldList();
			foreach(FieldMaster fieldMaster in fields)
			{
				if(fieldMaster.DataType != FieldDataType.Identity && fieldMaster.FieldType == FieldType.Regular )
					strFields += fieldMaster.FieldName + ",";
			}

			return strFields.Remove(strFields.Length-1,1);
		}

		protected virtual string GetWhereConditionSQL(OleDbCommand cmd, string filterExpression, object[] Parameters)
		{
            if (filterExpression == null || filterExpression.Length == 0)
                return "";
			string strSQL = "";
			int paramsCount = 0;

			strSQL = " WHERE " + filterExpression;

			if(Parameters ==null || Parameters.Length == 0)
				return strSQL;

			// Calculate Number of ?
			for(int i=6; i<strSQL.Length; i++)
			{
				if(strSQL[i] == '?')
					paramsCount++;
			}

			// Extra arguments beyond the number of '?' marks are ignored, and marks without an
			// argument get no parameter. For example, a filter "A = ? AND B = ?" with three
			// arguments binds only the first two.
			if(paramsCount > Parameters.Length)
				paramsCount = Parameters.Length;

			// OLE DB binds parameters by position, so Parameters[i] must line up with the i-th '?'
			// in the filter expression.
			for(int i=0; i < paramsCount; i++)
			{
				// Break if no more parameters
				if(i >= Parameters.Length)
					break;

                OleDbParameter param = cmd.CreateParameter();
				param.Direction = ParameterDirection.Input;

				if(Parameters[i] == null)
				{
					param.OleDbType = System.Data.OleDb.OleDbType.VarWChar;
					param.Value = System.DBNull.Value;
				}
				else if(Parameters[i].GetType() == typeof(int))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.Integer;
					param.Value = Parameters[i];
				}
				else if(Parameters[i].GetType() == typeof(System.String))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.VarWChar;
                    param.Size = 8000;
					param.Value = Parameters[i];
				}
				else if(Parameters[i].GetType() == typeof(System.DateTime))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.Date;
					param.Value = Parameters[i];
				}
				else if(Parameters[i].GetType() == typeof(System.Single) || Parameters[i].GetType() == typeof(System.Double))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.Double;
					param.Value = Parameters[i];
				}
				else if(Parameters[i].GetType() == typeof(System.Decimal))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.Decimal;
					param.Precision = 18;  
					param.Scale = 4;	
					param.Value = Parameters[i];
				}
				else if(Parameters[i].GetType() == typeof(bool))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.Integer;
					param.Value = ((bool)Parameters[i]) ? 1 : 0;
				}
				else if(Parameters[i].GetType() == typeof(System.Guid))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.Guid;
					param.Value = Parameters[i];
				}
				// Handling for binary data
				else if(Parameters[i].GetType() == typeof(byte[]))
				{
					param.OleDbType = System.Data.OleDb.OleDbType.Binary;
					param.Value = Parameters[i];
					// Parameters[i] is known to be non-null in this branch, so Size is always the
					// array length.
					param.Size = Parameters[i]==null?0:((byte[])Parameters[i]).Length;
				}
				// Default convert param to string
				else
				{
					param.OleDbType = System.Data.OleDb.OleDbType.VarWChar;
                    param.Size = 8000;
					param.Value = Parameters[i].ToString();
				}

				// Add parameter to command
				cmd.Parameters.Add(param);
			}

			return strSQL;
		}

		/// <summary>
		/// The cmd and Parameters arguments are not used; ORDER BY never adds parameters.
		/// </summary>
		protected virtual string GetOrderBySQL(OleDbCommand cmd, TableMaster tableMaster, object[] Parameters)
		{
			string strOrderBy = "";
			// An explicit OrderBy on the table master takes precedence. Otherwise the key fields
			// are used in their parsed order, qualified with the table name.
			if(tableMaster.OrderBy.Length >0)
				strOrderBy = tableMaster.OrderBy;
			else if(tableMaster.KeyFields.Length >0)
			{
				StringCollection keyFields = tableMaster.ParseKeyFields();
				foreach(string field in keyFields)
					strOrderBy += ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName) + "." + field + ",";
				strOrderBy = strOrderBy.Remove(strOrderBy.Length -1,1);
			}
			// Returns an empty string when neither OrderBy nor key fields are set, so callers can
			// always append the result.
			if(strOrderBy.Length > 0)
				strOrderBy = "ORDER BY " + strOrderBy;
			return strOrderBy;
		}

		protected virtual string GetJoinWhereSQL(TableMaster tableMaster, string[] joinedTables)
		{
			return tableMaster.GenerateInnerJoinCondition(joinedTables);
		}

		/// <summary>
		/// A formula of the form "Table.Field" makes Table a joined table, but only when the text
		/// before the last dot is a registered table name. For example, "Orders.Customer.Name" is
		/// checked as "Orders.Customer".
		/// </summary>
		private StringCollection GetJoinedTablesFromTableMaster(TableMaster tableMaster)
		{
			StringCollection retVal = new StringCollection();
			foreach(FieldMaster field in tableMaster.Fields.Values)
			{
				// Unlike the select-list builders, this check does not trim, so a formula of only
				// spaces still enters here. It is then ignored because it has no dot.
				if(field.Formula != string.Empty)
				{
					string[] parts = field.Formula.Trim().Split('.');
					if(parts.Length >= 2)
					{
						string strTemp = string.Empty;
						for(int i=0; i < parts.Length-1; i++)
							strTemp += parts[i] + ".";
						strTemp = strTemp.Substring(0,strTemp.Length-1);
						if(_Provider.Service.Tables.ContainsKey(strTemp))
							retVal.Add(strTemp);
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// The command text is assembled in a fixed order: SELECT/TOP, FROM plus joined tables,
		/// filter WHERE, join conditions, Oracle ROWNUM, then ORDER BY. WHERE parameters are added
		/// to cmd during this build, so the filter's '?' marks must be the only ones that precede
		/// any others.
		/// </summary>
		protected virtual string GetSelectDatasetSQL(OleDbCommand cmd, TableMaster tableMaster, string[] joinedTables, string filterExpression, object[] Parameters)
		{
			string SQLLimit = string.Empty;

			// SQL Server and Access limit rows with TOP in the select list. Oracle instead adds
			// ROWNUM to the WHERE clause further down.
			if(_Provider.DatabaseType == DatabaseType.MSSQL || _Provider.DatabaseType == DatabaseType.Access)
			{
				if(tableMaster.MaxRowsLimit >0)
					SQLLimit = " top " + tableMaster.MaxRowsLimit.ToString() + " ";
			}

			string strSQL = "SELECT " + SQLLimit + GetDisplayFields(tableMaster) + " FROM " + ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName);

			string[] sJoinedTables = null;

			StringCollection joinedTablesFromTableMaster = GetJoinedTablesFromTableMaster(tableMaster);
			bool bHasJoinedTables = ((joinedTables != null && joinedTables.Length > 0) ||
				(joinedTablesFromTableMaster.Count > 0));
			if(bHasJoinedTables)
			{
				// Explicitly requested joins come first, followed by joins inferred from formulas.
				// The same order is passed to GetJoinWhereSQL.
				if( joinedTables != null && joinedTables.Length >0)
				{
					sJoinedTables = new string[joinedTablesFromTableMaster.Count + joinedTables.Length];
					joinedTables.CopyTo(sJoinedTables, 0);
					joinedTablesFromTableMaster.CopyTo(sJoinedTables, joinedTables.Length);
				}
				else
				{
					sJoinedTables = new string[joinedTablesFromTableMaster.Count];
					joinedTablesFromTableMaster.CopyTo(sJoinedTables, 0);
				}
				for(int i=0; i < sJoinedTables.Length; i++)
					strSQL += ", " + ObjectSpacesRepository.ConvertRepositoryTableName(_Provider.Service.Tables[sJoinedTables[i]].TableName);
			}

			string strWhereSQL = GetWhereConditionSQL(cmd, filterExpression, Parameters);
			strSQL += " " + strWhereSQL;

			// The join condition is appended with AND when a filter WHERE already exists.
			// Otherwise it opens the WHERE clause itself.
			if(bHasJoinedTables)
			{
				// Join conditions
				if(strWhereSQL.Length > 0)
					strSQL += " AND ";
				else
					strSQL += " WHERE ";
				strSQL += GetJoinWhereSQL(tableMaster, sJoinedTables);
			}

			//Oracle Max rows limit from table master
			if(_Provider.DatabaseType == DatabaseType.Oracle && tableMaster.MaxRowsLimit > 0)
			{
				// A WHERE already exists when either a filter or join conditions were added.
				if(strWhereSQL.Length > 0 || bHasJoinedTables)
					strSQL += " AND ";
				else
					strSQL += " WHERE ";
				strSQL += " ROWNUM <= " + tableMaster.MaxRowsLimit.ToString();
			}

            strSQL += " " + GetOrderBySQL(cmd, tableMaster, Parameters);
			return strSQL;
		}

		/// <summary>
		/// This is the same construction as GetSelectDatasetSQL, except that it selects all
		/// non-client-only fields, including hidden ones, so business objects can be fully loaded.
		/// </summary>
		protected virtual string GetSelectObjectListSQL(OleDbCommand cmd, TableMaster tableMaster, string[] joinedTables, string filterExpression, object[] Parameters)
		{
			string SQLLimit = string.Empty;

			if(_Provider.DatabaseType == DatabaseType.MSSQL || _Provider.DatabaseType == DatabaseType.Access)
			{
				if(tableMaster.MaxRowsLimit >0)
					SQLLimit = " top " + tableMaster.MaxRowsLimit.ToString() + " ";
			}

			string strSQL = "SELECT " + SQLLimit + GetAllFields(tableMaster) + " FROM " + ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName);

			string[] sJoinedTables = null;

			StringCollection joinedTablesFromTableMaster = GetJoinedTablesFromTableMaster(tableMaster);
			bool bHasJoinedTables = ((joinedTables != null && joinedTables.Length > 0) ||
				(joinedTablesFromTableMaster.Count > 0));
			if(bHasJoinedTables)
			{
				if( joinedTables != null && joinedTables.Length >0)
				{
					sJoinedTables = new string[joinedTablesFromTableMaster.Count + joinedTables.Length];
					joinedTables.CopyTo(sJoinedTables, 0);
					joinedTablesFromTableMaster.CopyTo(sJoinedTables, joinedTables.Length);
				}
				else
				{
					sJoinedTables = new string[joinedTablesFromTableMaster.Count];
					joinedTablesFromTableMaster.CopyTo(sJoinedTables, 0);
				}
				for(int i=0; i < sJoinedTables.Length; i++)
					strSQL += ", " + ObjectSpacesRepository.ConvertRepositoryTableName(_Provider.Service.Tables[sJoinedTables[i]].TableName);
			}

			string strWhereSQL = GetWhereConditionSQL(cmd, filterExpression, Parameters);
			strSQL += " " + strWhereSQL;

			if(bHasJoinedTables)
			{
				// Join conditions
				if(strWhereSQL.Length > 0)
					strSQL += " AND ";
				else
					strSQL += " WHERE ";
				strSQL += GetJoinWhereSQL(tableMaster, sJoinedTables);
			}

			//Oracle Max rows limit from table master
			if(_Provider.DatabaseType == DatabaseType.Oracle && tableMaster.MaxRowsLimit > 0)
			{
				if(strWhereSQL.Length > 0 || bHasJoinedTables)
					strSQL += " AND ";
				else
					strSQL += " WHERE ";
				strSQL += " ROWNUM <= " + tableMaster.MaxRowsLimit.ToString();
			}

			strSQL += " " + GetOrderBySQL(cmd, tableMaster, Parameters);
			return strSQL;
		}
		
		/// <summary>
		/// There is no row limit or ORDER BY here; the key WHERE is expected to match a single row.
		/// </summary>
		protected virtual void PrepareSelectSingleObjectCommand(OleDbCommand cmd, TableMaster tableMaster, object[] Parameters)
		{
			string strSQL = "SELECT " + GetAllFields(tableMaster) + " FROM " + ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName);

			string[] joinedTables = null;

			StringCollection joinedTablesFromTableMaster = GetJoinedTablesFromTableMaster(tableMaster);
			bool bHasJoinedTables = (joinedTablesFromTableMaster.Count > 0);
			if(bHasJoinedTables)
			{
				joinedTables = new string[joinedTablesFromTableMaster.Count];
				joinedTablesFromTableMaster.CopyTo(joinedTables, 0);
				for(int i=0; i < joinedTables.Length; i++)
					strSQL += ", " + ObjectSpacesRepository.ConvertRepositoryTableName(_Provider.Service.Tables[joinedTables[i]].TableName);
			}

			string sKeyFieldsWhereSQL = PrepareKeyFieldsWhereSQL(cmd, tableMaster, Parameters);
			strSQL += " " + sKeyFieldsWhereSQL;

			if(bHasJoinedTables)
			{
				// When there is no key WHERE, the join condition is appended without a WHERE
				// keyword. PrepareKeyFieldsWhereSQL either returns text or throws, so this branch
				// is reached only with a key WHERE present.
				if(sKeyFieldsWhereSQL.Length > 0)
					strSQL += " AND ";
				strSQL += GetJoinWhereSQL(tableMaster, joinedTables);
			}

			cmd.CommandText = strSQL;
		}

		protected virtual void PrepareDeleteSingleObjectCommand(OleDbCommand cmd, TableMaster tableMaster, object[] Parameters)
		{
			string strSQL = "DELETE FROM " + ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName);
			strSQL += " " + PrepareKeyFieldsWhereSQL(cmd, tableMaster, Parameters);
			cmd.CommandText = strSQL;
		}

		protected virtual string GetDeleteRowsSQL(OleDbCommand cmd, TableMaster tableMaster, string filterExpression, object[] Parameters)
		{
			string strSQL = "DELETE FROM " + ObjectSpacesRepository.ConvertRepositoryTableName(tableMaster.TableName);
			strSQL += " " + GetWhereConditionSQL(cmd, filterExpression, Parameters);
			return strSQL;
		}

		/// <summary>
		/// The column list from GetInsertFields and the '?' list here both iterate GetFieldList
		/// with the same filter, so the columns and placeholders stay aligned by position.
		/// </summary>
		protected virtual void PrepareInsertObjectCommand(OleDbCommand cmd, BusinessObject businessObject)
		{

			string strSQL = "INSERT INTO " + ObjectSpacesRepository.ConvertRepositoryTableName(businessObject.TableName) +
				" (" + GetInsertFields(businessObject.TableMaster) + ") ";
			strSQL += " VALUES (";

			ArrayList fields = businessObject.TableMaster.GetFieldList();
			foreach(FieldMaster fieldMaster in fields)
			{
				if(fieldMaster.DataType != FieldDataType.Identity && fieldMaster.FieldType == FieldType.Regular )
				{
					strSQL += "?,";

					OleDbParameter param = GetParameterFromFieldMaster(fieldMaster, cmd, businessObject[fieldMaster.FieldName].Value);

					// Prepare Value
					if(fieldMaster.DataType != FieldDataType.RecordVersion)
						param.Value = businessObject[fieldMaster.FieldName].Value == null? System.DBNull.Value : businessObject[fieldMaster.FieldName].Value;
					else
					{
						param.Value = _Provider.AutoIncrementManager.GetIncrement(businessObject.TableMaster);
						businessObject[fieldMaster.FieldName].Value = param.Value;
					}
                    // Add Parameter to command
					cmd.Parameters.Add(param);
				}
			}

			strSQL = strSQL.Remove(strSQL.Length-1,1) + ")";
			cmd.CommandText = strSQL;
		}

		/// <summary>
		/// Returns the number of SET assignments. Zero means nothing changed, and the caller skips
		/// execution; the SQL built in that case would be malformed.
		/// </summary>
		protected virtual int PrepareUpdateObjectCommand(OleDbCommand cmd, BusinessObject businessObject)
		{
			string strSQL = "UPDATE " + ObjectSpacesRepository.ConvertRepositoryTableName(businessObject.TableName) + " SET ";
			StringCollection keyFields = businessObject.TableMaster.ParseKeyFields();
			int paramsCount = 0;

			foreach(DictionaryEntry entry in businessObject.Fields)
			{
				BusinessObjectField field = (BusinessObjectField)entry.Value;
				FieldMaster fieldMaster = field.FieldMaster;
				// Identity and RecordVersion columns are never updated, and only fields marked
				// Changed are written.
				if( fieldMaster.DataType != FieldDataType.Identity && fieldMaster.DataType != FieldDataType.RecordVersion && 
					field.State == BusinessObjectFieldState.Changed && fieldMaster.FieldType == FieldType.Regular)
				{
					paramsCount++;
					strSQL += fieldMaster.FieldName + " = ?,";

					OleDbParameter param = GetParameterFromFieldMaster(fieldMaster, cmd, field.Value);

					// Prepare Value
					param.Value = field.Value == null? System.DBNull.Value:field.Value;
					// Add Parameter to command
					cmd.Parameters.Add(param);
				}
			}
			// This removes the trailing comma. With no changed fields it removes the space after
			// SET instead, which is why callers check the returned count.
			strSQL = strSQL.Remove(strSQL.Length-1,1);

			// Insert Key Fields Parameters
			object[] keys = new Object[keyFields.Count];
			for(int i=0;i<keyFields.Count;i++)
			{
				keys[i] = businessObject.KeyFields[keyFields[i]];
			}

			strSQL += " " + PrepareKeyFieldsWhereSQL(cmd, businessObject.TableMaster, keys);

			cmd.CommandText = strSQL;
			return paramsCount;
		}

		protected virtual string PrepareKeyFieldsWhereSQL(OleDbCommand cmd, TableMaster tableMaster, object[] Parameters)
		{
			// A table master without key fields, or a call with no key values, is rejected.
			if(tableMaster.KeyFields.Trim() =="")
			{
				// Throw Exception
				Exception e = new Exception("Key fields are not defined for " + tableMaster.TableName);
				throw e;
			}
			if(Parameters.Length == 0)
			{
				// Throw Exception
				Exception e = new Exception("Parameters for key fields are not defined for " + tableMaster.TableName);
				throw e;
			}


			StringCollection keyFields = tableMaster.ParseKeyFields();
			string strWhereSQL = "WHERE ";

			// Key values map by index to ParseKeyFields order. Passing more values than there are
			// key fields throws on keyFields[i].
			for(int i=0; i< Parameters.Length; i++)
			{
				// Key fields are emitted without a table prefix, so join queries depend on these
				// names being unambiguous.
				strWhereSQL += keyFields[i] + " = ? ";

				// Create and Map Sql Parameter
				OleDbParameter param = GetParameterFromFieldMaster(tableMaster.Fields[keyFields[i]], cmd, Parameters[i]);

				// Prepare Value
				param.Value = Parameters[i] == null ? System.DBNull.Value:Parameters[i];

				// Add Parameter to command
				cmd.Parameters.Add(param);

				if(i != Parameters.Length - 1)
					strWhereSQL += " AND ";
			}

			return strWhereSQL;
		}

		/// <summary>
		/// ParameterName is informational only; OLE DB text commands bind by position, not by name.
		/// </summary>
		protected virtual OleDbParameter GetParameterFromFieldMaster(FieldMaster fieldMaster, OleDbCommand cmd, object Value)
		{
			OleDbParameter param = cmd.CreateParameter();
			param.ParameterName = "@" + fieldMaster.FieldName;
			param.SourceColumn = fieldMaster.FieldName;

			switch(fieldMaster.DataType) 
			{
				case FieldDataType.NText:
					param.OleDbType = OleDbType.Char;
					break;
				case FieldDataType.Text:
					param.OleDbType = OleDbType.WChar;
					break;
				case FieldDataType.String:
					param.OleDbType = OleDbType.VarChar;
					param.Size = fieldMaster.Length;
					break;
				case FieldDataType.FixedString:
					param.OleDbType = OleDbType.VarWChar;
					param.Size = fieldMaster.Length;
					break;
				case FieldDataType.BLOB:
					param.OleDbType = OleDbType.LongVarChar;
					param.Size = 0;
					break;
				case FieldDataType.Image:
					param.OleDbType = OleDbType.LongVarWChar;
					param.Size = 0;
					break;
				case FieldDataType.Decimal:
					param.OleDbType = OleDbType.Decimal;
					// Scale is taken from the field's Precision, and Precision from its Length.
					// For example, Length 18 with Precision 4 gives decimal(18,4).
					param.Scale = Convert.ToByte(fieldMaster.Precision);
					param.Precision = Convert.ToByte(fieldMaster.Length);
					break;
				case FieldDataType.Float:
				case FieldDataType.Double:
					param.OleDbType = OleDbType.Double;
					break;
				case FieldDataType.Integer:
				case FieldDataType.Identity:
				case FieldDataType.RecordVersion:
				case FieldDataType.Boolean:
					param.OleDbType = OleDbType.Integer;
					break;
				case FieldDataType.TimeStamp:
					param.OleDbType = OleDbType.Date;
					break;
				case FieldDataType.GUID:
					param.OleDbType = OleDbType.Guid;
					break;
				case FieldDataType.Binary:
					param.OleDbType = OleDbType.Binary;
					// A non-null value for a Binary field must be a byte[], or the cast throws.
					// Null gives Size 0.
					param.Size = Value==null?0:((byte[])Value).Length;
					break; 
			}

			param.SourceColumn = fieldMaster.FieldName;
			param.Direction = ParameterDirection.Input;
			return param;
		}

		/// <summary>
		/// This is used when no FieldMaster exists, so sizes are fixed defaults rather than taken
		/// from metadata.
		/// </summary>
		public static OleDbParameter GetParameterFromDataType(FieldDataType dataType, OleDbCommand cmd)
		{
			OleDbParameter param = cmd.CreateParameter();

			switch(dataType) 
			{
				case FieldDataType.NText:
					param.OleDbType = OleDbType.Char;
					break;
				case FieldDataType.Text:
					param.OleDbType = OleDbType.WChar;
					break;
				case FieldDataType.String:
					param.OleDbType = OleDbType.VarChar;
					param.Size = 4096;
					break;
				case FieldDataType.FixedString:
					param.OleDbType = OleDbType.VarWChar;
					param.Size = 2048;
					break;
				case FieldDataType.BLOB:
					param.OleDbType = OleDbType.LongVarChar;
					param.Size = 0;
					break;
				case FieldDataType.Image:
					param.OleDbType = OleDbType.LongVarWChar;
					param.Size = 0;
					break;
				case FieldDataType.Decimal:
					param.OleDbType = OleDbType.Decimal;
					// Precision 18 and scale 4, as in GetWhereConditionSQL.
					param.Scale = 4; 
					param.Precision = 18;
					break;
				case FieldDataType.Float:
				case FieldDataType.Double:
					param.OleDbType = OleDbType.Double;
					break;
				case FieldDataType.Integer:
				case FieldDataType.Identity:
				case FieldDataType.RecordVersion:
				case FieldDataType.Boolean:
					param.OleDbType = OleDbType.Integer;
					break;
				case FieldDataType.TimeStamp:
					param.OleDbType = OleDbType.Date;
					break;
				case FieldDataType.GUID:
					param.OleDbType = OleDbType.Guid;
					break;
				case FieldDataType.Binary:
					param.OleDbType = OleDbType.Binary;
					break; 
			}
			param.Direction = ParameterDirection.Input;
			return param;
		}

		/// <summary>
		/// Creates a BusinessObject instance from values of a DataRow according to a tablemaster info
		/// </summary>
		public virtual BusinessObject LoadFromDataRow(DataRow dr, TableMaster tm)
		{		
			// A factory must be registered under tm.TableName, otherwise the lookup fails before
			// any field is read.
			BusinessObject bo = _Provider.Service.BusinessObjectFactories[tm.TableName].CreateBusinessObject(tm);

			foreach(FieldMaster fm in tm.Fields.Values)
			{
				// Brackets are stripped because the DataRow column names arrive without the
				// quoting brackets that may appear in FieldName.
				string strFieldName = fm.FieldName.Replace("[", string.Empty).Replace("]", string.Empty);
				if(fm.FieldType != FieldType.ClientOnly)
				{
					// Each non-client-only field must exist as a column in the row, including
					// hidden ones. A missing column throws.
					if(dr[strFieldName] == System.DBNull.Value)
						bo[fm.FieldName].Value = null;
					else
					{
						switch(fm.DataType) 
						{
							case FieldDataType.NText:
							case FieldDataType.Text:
								bo[fm.FieldName].Value = Convert.ToString(dr[strFieldName]);
								break;
							case FieldDataType.FixedString:
							case FieldDataType.String:
							case FieldDataType.BLOB:
							case FieldDataType.Image:
								bo[fm.FieldName].Value = dr[strFieldName].ToString();
								break;
							case FieldDataType.Decimal:
								bo[fm.FieldName].Value = Convert.ToDecimal(dr[strFieldName]);
								break;
							case FieldDataType.Float:
								bo[fm.FieldName].Value = Convert.ToSingle(dr[strFieldName]);
								break;
							case FieldDataType.Double:
								bo[fm.FieldName].Value = Convert.ToDouble(dr[strFieldName]);
								break;
							case FieldDataType.Integer:
							case FieldDataType.Identity:
							case FieldDataType.RecordVersion:
								bo[fm.FieldName].Value = Convert.ToInt32(dr[strFieldName]);
								break;
							case FieldDataType.TimeStamp:
								bo[fm.FieldName].Value = Convert.ToDateTime(dr[strFieldName]);
								break;
							case FieldDataType.Boolean:
								bo[fm.FieldName].Value = Convert.ToBoolean(dr[strFieldName]);
								break;
							case FieldDataType.GUID:
							case FieldDataType.Binary:
								bo[fm.FieldName].Value = dr[strFieldName];
								break;
							default:
								bo[fm.FieldName].Value = dr[strFieldName];
								break;
						}
					}
				}
			}
			// State is reset to UnChanged after filling, so the assignments above do not count as
			// edits.
			bo.State = BusinessObjectState.UnChanged;
			bo.UpdateKeyFields();
			return bo;
		}

		#endregion

		#region IBusinessObjectDAL Members

		public BusinessObjectList GetObjectList(TableMaster tableMaster, string[] joinedTables,string filterExpression, params object[] Parameters)
		{
			// All database calls on the provider share one connection, so they are serialised by
			// locking on it.
			lock(_Provider.Connection)
			{
				// Create Command Object
				OleDbCommand cmd = _Provider.CreateCommand();
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = GetSelectObjectListSQL(cmd, tableMaster, joinedTables,filterExpression, Parameters);

				OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
				DataSet ds = new DataSet(tableMaster.TableName);

				try
				{
					adapter.Fill(ds);
					BusinessObjectList objectList = new BusinessObjectList(tableMaster);
					// With a limit set, at most MaxRowsLimit rows are materialised even if the
					// database returned more. The count is capped at the actual number of rows.
					int rowsCount = tableMaster.MaxRowsLimit>0? tableMaster.MaxRowsLimit: ds.Tables[0].Rows.Count;
					if(rowsCount > ds.Tables[0].Rows.Count)
						rowsCount = ds.Tables[0].Rows.Count;
					DataTable tab = ds.Tables[0];
					for(int i=0; i < rowsCount; i++)
					{
						objectList.Add(LoadFromDataRow(tab.Rows[i],tableMaster));
					}

					return objectList;
				}
				finally
				{
					cmd.Dispose();
					adapter.Dispose();
				}
			}
		}

		public DataTable GetDataTable(TableMaster tableMaster, string[] joinedTables,string filterExpression, params object[] Parameters)
		{
			lock(_Provider.Connection)
			{
				// Create Command Object
				OleDbCommand cmd = _Provider.CreateCommand();
				
				// Create Adapter
				OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
				try
				{
					cmd.CommandType = CommandType.Text;
					cmd.CommandText = GetSelectDatasetSQL(cmd, tableMaster, joinedTables, filterExpression, Parameters);

					DataTable dataTable = new DataTable(tableMaster.TableName);
					adapter.Fill(dataTable);

					foreach(DictionaryEntry ent in tableMaster.Fields)
					{
						FieldMaster fieldMaster = (FieldMaster)ent.Value;

						if(!fieldMaster.Hidden && fieldMaster.FieldType != FieldType.ClientOnly)
						{
							// Only visible, non-client-only fields get captions; each such field
							// must exist as a result column.
							dataTable.Columns[fieldMaster.FieldName].Caption = fieldMaster.DisplayName;
						}
					}
					dataTable.TableName = tableMaster.TableName;
					return dataTable;
				}
				finally
				{
					cmd.Dispose();
					adapter.Dispose();
				}
			}
		}

		public DataTable GetDataTable(string tableName, string filterExpression, params object[] Parameters)
		{
			lock(_Provider.Connection)
			{
				// Create Command Object
				OleDbCommand cmd = _Provider.CreateCommand();
				
				// Create Adapter
				OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
				try
				{
					cmd.CommandType = CommandType.Text;
					// No space is inserted here because GetWhereConditionSQL returns text starting
					// with " WHERE", or an empty string.
					cmd.CommandText = "SELECT * FROM " + ObjectSpacesRepository.ConvertRepositoryTableName(tableName) + GetWhereConditionSQL(cmd, filterExpression, Parameters);

					DataTable dataTable = new DataTable(tableName);
					adapter.Fill(dataTable);

					return dataTable;
				}
				finally
				{
					cmd.Dispose();
					adapter.Dispose();
				}
			}
		}

		/// <summary>
		/// Builds insert, update and delete commands from the DataTable's own columns and primary
		/// key, then lets the adapter apply the row changes. Every column is inserted, including
		/// any identity column.
		/// </summary>
		public void UpdateDataTable(DataTable dataTable)
		{
			lock(_Provider.Connection)
			{
				OleDbDataAdapter adapter = new OleDbDataAdapter();
				try
				{
					// Create Insert Command Object
					OleDbCommand insertCommand = _Provider.CreateCommand();
					insertCommand.CommandText = "INSERT INTO " + ObjectSpacesRepository.ConvertRepositoryTableName(dataTable.TableName) + " (";

					string strTemp = string.Empty;
					string strValuesTemp = string.Empty;

					for(int i=0; i < dataTable.Columns.Count; i++)
					{
						strTemp += dataTable.Columns[i].ColumnName;
						strValuesTemp += "?";

						FieldDataType fieldDataType = FieldMaster.GetFieldDataType(dataTable.Columns[i].DataType);
						string colName = dataTable.Columns[i].ColumnName.ToUpper();
						// Columns with these names are always bound as long text (BLOB), whatever
						// their .NET type.
						if(colName == "SCRIPT" || colName == "SCRIPT_PE" || colName == "SCRIPT_PD")
							fieldDataType = FieldDataType.BLOB;					

						// Create and Map Sql Parameter
						OleDbParameter param = GetParameterFromDataType(fieldDataType, insertCommand);
						param.ParameterName = "@p" + (i+1).ToString();
						param.SourceColumn = dataTable.Columns[i].ColumnName;

						// Add Parameter to command
						insertCommand.Parameters.Add(param);

						if(i < dataTable.Columns.Count - 1)
						{
							strTemp += ",";
							strValuesTemp += ",";
						}
					}
					insertCommand.CommandText += strTemp + ") VALUES (" + strValuesTemp + ")";

					// Assign command to Adapter
					adapter.InsertCommand = insertCommand;

					// PrimaryKey returns an empty array rather than null when no key is set, so
					// this branch always runs.
					if(dataTable.PrimaryKey != null)
					{
						// Create Update Command Object
						OleDbCommand updateCommand = _Provider.CreateCommand();
						updateCommand.CommandText = "UPDATE " + ObjectSpacesRepository.ConvertRepositoryTableName(dataTable.TableName) + " SET ";

						strTemp = string.Empty;

						for(int i=0; i < dataTable.Columns.Count; i++)
						{
							// Key columns are excluded from SET and bound only in the WHERE
							// clause.
							if(Array.IndexOf(dataTable.PrimaryKey, dataTable.Columns[i])==-1)
							{
								if(strTemp != string.Empty)
									strTemp += ", \r\n";
								strTemp += dataTable.Columns[i].ColumnName + " = ? ";

								FieldDataType fieldDataType = FieldMaster.GetFieldDataType(dataTable.Columns[i].DataType);
								string colName = dataTable.Columns[i].ColumnName.ToUpper();
								if(colName == "SCRIPT" || colName == "SCRIPT_PE" || colName == "SCRIPT_PD")
									fieldDataType = FieldDataType.BLOB;					

								// Create and Map Sql Parameter
								OleDbParameter param = GetParameterFromDataType(fieldDataType, insertCommand);
								param.ParameterName = "@p" + (i+1).ToString();
								param.SourceColumn = dataTable.Columns[i].ColumnName;

								// Add Parameter to command
								updateCommand.Parameters.Add(param);
							}
						}

						// When every column is a key column, a no-op assignment keeps the UPDATE
						// syntactically valid.
						if(strTemp == string.Empty)
							strTemp = dataTable.PrimaryKey[0].ColumnName + " = " + dataTable.PrimaryKey[0].ColumnName;

						string pkWhere = string.Empty;
						for(int i=0; i < dataTable.PrimaryKey.Length; i++)
						{
							pkWhere += dataTable.PrimaryKey[i].ColumnName + " = ?";

							FieldDataType fieldDataType = FieldMaster.GetFieldDataType(dataTable.PrimaryKey[i].DataType);
							string colName = dataTable.PrimaryKey[i].ColumnName.ToUpper();
							if(colName == "SCRIPT" || colName == "SCRIPT_PE" || colName == "SCRIPT_PD")
								fieldDataType = FieldDataType.BLOB;					

							OleDbParameter param = GetParameterFromDataType(fieldDataType, insertCommand);
							// Key parameter names are offset by the column count to stay distinct
							// from the SET parameter names. Binding is still by position.
							param.ParameterName = "@p" + (i+1+dataTable.Columns.Count).ToString();
							param.SourceColumn = dataTable.PrimaryKey[i].ColumnName;

							updateCommand.Parameters.Add(param);
							if(i < dataTable.PrimaryKey.Length - 1)
								pkWhere += " AND ";
						}
						updateCommand.CommandText += strTemp +  " \r\n WHERE " + pkWhere;

						// Assign command to Adapter
						adapter.UpdateCommand = updateCommand;
					}
					else
						adapter.UpdateCommand = null;

					// Create Delete Command Object
					if(dataTable.PrimaryKey != null)
					{
						OleDbCommand deleteCommand = _Provider.CreateCommand();
						deleteCommand.CommandText = "DELETE FROM " + ObjectSpacesRepository.ConvertRepositoryTableName(dataTable.TableName) + " WHERE ";

						strTemp = string.Empty;

						for(int i=0; i < dataTable.PrimaryKey.Length; i++)
						{
							strTemp += dataTable.PrimaryKey[i].ColumnName + " = ?";

							FieldDataType fieldDataType = FieldMaster.GetFieldDataType(dataTable.PrimaryKey[i].DataType);
							string colName = dataTable.PrimaryKey[i].ColumnName.ToUpper();
							if(colName == "SCRIPT" || colName == "SCRIPT_PE" || colName == "SCRIPT_PD")
								fieldDataType = FieldDataType.BLOB;					

							// Create and Map Sql Parameter
							OleDbParameter param = GetParameterFromDataType(fieldDataType, insertCommand);
							param.ParameterName = "@p" + (i+1).ToString();
							param.SourceColumn = dataTable.PrimaryKey[i].ColumnName;

							// Add Parameter to command
							deleteCommand.Parameters.Add(param);

							if(i < dataTable.PrimaryKey.Length -1 )
								strTemp += " AND ";
						}
						deleteCommand.CommandText += strTemp;

						// Assign command to Adapter
						adapter.DeleteCommand = deleteCommand;
					}
					else
						adapter.DeleteCommand = null;

					// Rows are applied according to their RowState: Added rows use InsertCommand,
					// Modified rows use UpdateCommand, and Deleted rows use DeleteCommand.
					adapter.Update(dataTable);
				}
				finally
				{
					adapter.Dispose();
				}
			}
		}

		public void Delete(BusinessObject businessObject)
		{
			lock(_Provider.Connection)
			{
				OleDbCommand cmd = _Provider.CreateCommand();
				cmd.CommandType = CommandType.Text;

				// Check if any key fields are defined
				StringCollection keyFields = businessObject.TableMaster.ParseKeyFields();
				if(keyFields.Count ==0)
				{
					Exception e = new Exception("No key fields defined in " + businessObject.TableName);
					throw e;
				}
				
				// Key values are taken in ParseKeyFields order to match PrepareKeyFieldsWhereSQL.
				object[] param = new object[keyFields.Count];
				for(int i=0; i < keyFields.Count; i++)
				{
					param[i] = businessObject[keyFields[i]].Value;
				}

				// Prepare the command
				PrepareDeleteSingleObjectCommand(cmd, businessObject.TableMaster, param);

				// Execute Command
				if(cmd.ExecuteNonQuery() > 1)
				{
					// A command created in this method is not disposed on this path.
					Exception e = new Exception(_Provider.Service.NLSManager["err_ManyRowsDeleted"]);
					throw e;
				}
			}
		}

		public void Delete(TableMaster tableMaster, string filterExpression, params object[] Parameters)
		{
			lock(_Provider.Connection)
			{
				OleDbCommand cmd = _Provider.CreateCommand();
				cmd.CommandType = CommandType.Text;
				// Prepare the command
				cmd.CommandText = GetDeleteRowsSQL(cmd, tableMaster, filterExpression, Parameters);

				try
				{
					cmd.Prepare();
					cmd.ExecuteNonQuery();
				}
				finally
				{
					cmd.Dispose();
				}
			}
		}

		public BusinessObject Load(TableMaster tableMaster, params object[] KeyFields)
		{
			lock(_Provider.Connection)
			{
				// Create Command Object
				OleDbCommand cmd = _Provider.CreateCommand();
				cmd.CommandType = CommandType.Text;
				PrepareSelectSingleObjectCommand(cmd, tableMaster, KeyFields);
				OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
				DataSet ds = new DataSet(tableMaster.TableName);
				try
				{
					adapter.Fill(ds);
					if(ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
					{
						BusinessObject bo = LoadFromDataRow(ds.Tables[0].Rows[0],tableMaster);
						bo.UpdateKeyFields();
						return bo;
					}
					return null;
				}
				finally
				{
					cmd.Dispose();
					adapter.Dispose();
				}
			}
		}

		public void Save(BusinessObject businessObject)
		{
			lock(_Provider.Connection)
			{
				// Objects in any other state are not written, but their key fields are still
				// refreshed.
				if(businessObject.State == BusinessObjectState.New)				
					Insert(businessObject);
				else if(businessObject.State == BusinessObjectState.Changed)
					Update(businessObject);							
				// Runs after Insert so that an identity value read back becomes part of the
				// object's keys.
				businessObject.UpdateKeyFields();
			}
		}
		
		protected virtual void Update(BusinessObject businessObject)
		{
			OleDbCommand cmd = _Provider.CreateCommand();
			try
			{
				cmd.CommandType = CommandType.Text;
				int paramsCount = PrepareUpdateObjectCommand(cmd, businessObject);
				// only execute commnad if we have something changed
				if(paramsCount>0)
				{
					// The error is raised after the update has already executed.
					if(cmd.ExecuteNonQuery() > 1)
					{
						Exception e = new Exception(_Provider.Service.NLSManager["err_ManyRowsUpdated"]);
						throw e;
					}
				}
			}
			finally
			{
				cmd.Dispose();
			}
		}

		protected virtual void Insert(BusinessObject businessObject)
		{
			OleDbCommand cmd = _Provider.CreateCommand();
			try
			{
				string sequenceFieldName = string.Empty;
				// Only the first Identity field is read back after insert.
				foreach(FieldMaster field in businessObject.TableMaster.Fields.Values)
				{
					if(field.DataType == FieldDataType.Identity)
					{
						sequenceFieldName = field.FieldName;
						break;
					}
				}

				cmd.CommandType = CommandType.Text;
				PrepareInsertObjectCommand(cmd, businessObject);
				// Oracle returns the generated value through a trailing output parameter. It is
				// added after all the insert parameters, so it binds to the final '?'.
				if(_Provider.DatabaseType == DatabaseType.Oracle  && sequenceFieldName != string.Empty)
				{
					cmd.CommandText += " RETURNING " + ObjectSpacesRepository.ConvertRepositoryTableName(businessObject.TableMaster.TableName) + "." + sequenceFieldName + " INTO ?";
					OleDbParameter param = cmd.CreateParameter();
					param.ParameterName = "@SequenceFieldParameter";
					param.Direction = ParameterDirection.Output;
					param.DbType = DbType.Int32;
					cmd.Parameters.Add(param);  
				}
				cmd.ExecuteNonQuery();
				if( sequenceFieldName != string.Empty)
				{
					if(_Provider.DatabaseType == DatabaseType.MSSQL || _Provider.DatabaseType == DatabaseType.Access)
					{
						// Both branches produce the same statement. @@IDENTITY reports the last
						// identity value on this connection, which is why it runs on the same
						// command before the lock is released.
						string strSQL = _Provider.DatabaseType == DatabaseType.Access ? "select @@IDENTITY" : "select @@IDENTITY";
						// The insert parameters are cleared because the follow-up query has no
						// placeholders.
						cmd.Parameters.Clear();
						cmd.CommandText = strSQL;
						object iObj = cmd.ExecuteScalar();

						if(iObj != null && iObj != System.DBNull.Value)
						{
							businessObject[sequenceFieldName].Value = iObj;
						}
					}
					else if(_Provider.DatabaseType == DatabaseType.Oracle)
					{
						businessObject[sequenceFieldName].Value = Convert.ToInt32(cmd.Parameters["@SequenceFieldParameter"].Value) ;
					}
				}
			}
			finally
			{
				cmd.Dispose();
			}
		}
		#endregion
	}
}
