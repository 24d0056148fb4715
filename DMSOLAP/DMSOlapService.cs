/*
 * Builds and runs SQL for a "cube" that is described by metadata rows: a cube master record whose
 * children are cube tables, and each cube table has its own fields and linked tables. GetData
 * loads the cube and has GetCubeSQL compose one SELECT per table, joined by UNION ALL and wrapped
 * in an outer grouping SELECT. It runs that SQL inside a DAL transaction and turns the rows into
 * business objects, batch-loading their link objects. The first table with TABLE_TYPE 1 acts as a
 * cache table keyed by its date history column; RebuildCache, DropCache and GetCubeCacheKeys
 * maintain and list it, and cube queries narrow their date range to rows after the nearest cached
 * value. Values are queued in sqlParameters in the same order as the "?" placeholders appear in
 * the text, because CreateCommandParameters binds them by position.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using CalnoDor.BOF;

namespace CalnoDor.DMS
{
	/// <summary>
	/// Summary description for DMSOlapService
	/// </summary>
	[Serializable()]
	public class DMSOlapService : DMSPlugin, IDMSOlapService
	{
		public DMSOlapService()
		{
		}

		#region IDMSModuleComponent Members

		public override void Initialize(IDMSModule module)
		{
			base.Initialize (module);
		}

		#endregion

		#region IDMSOlapService Members

		/// <summary>
		/// Loads the cube by name, fetches the aggregated DataTable and builds a table master that
		/// describes its columns. Each row then becomes a BusinessObject, and link objects are
		/// filled in with one query per linked table. Any failure is wrapped in a plain Exception,
		/// so a GetCubeDataException carrying the SQL text reaches callers only as the
		/// InnerException.
		/// </summary>
		public BusinessObjectList GetData(string cubeName, string[] fields, BusinessObject cubeQueryTag)
		{
			try
			{
				//loading cube object
				BusinessObject cubeObject = LoadCubeObject(cubeName);
				//getting all data
				DataTable dataTable = GetData(cubeObject, fields, cubeQueryTag);
				//getting table master based on cube object
				TableMaster tableMaster = GetCubeTableMaster(cubeObject, fields, dataTable);
				//creating result business object list
				BusinessObjectList ret = new BusinessObjectList(tableMaster);
				//converting to business object list
				foreach(DataRow dr in dataTable.Rows)
				{
					// Rows are mapped with the table master built for this cube, not with the
					// source table's own master.
					BusinessObject bo = Service.BOFService.DALProvider.BusinessObjectDAL.LoadFromDataRow(dr, tableMaster);
					ret.Add(bo);
				}
				//adding link objects
				if(tableMaster.KeyFields != null && tableMaster.KeyFields.Trim().Length > 0)
				{
					// Maps a field name to a Hashtable that is used as a set of the distinct
					// non-null values seen across all rows; only its keys matter and every stored
					// value is null. Collecting values first lets each linked table be queried
					// once rather than once per row.
					Hashtable linkFields = new Hashtable();
					foreach(BusinessObject bo in ret)
					{
						foreach(FieldMaster fm in tableMaster.Fields.Values)
						{
							//getting referenced table name
							string referencedTableName;
							// Only link tables with a single key field are handled, because the
							// batch query below matches one column with an IN list. For example,
							// values 3, 7, 3 in a field become the set {3, 7}.
							if(fm.LinkTable != null && fm.LinkTable.ParseKeyFields().Count == 1)
							{
								//getting referenced table name
								referencedTableName = fm.LinkTable.TableName;
								//getting list of unique key values
								Hashtable linkFieldKeys;
								if(!linkFields.ContainsKey(fm.FieldName))
								{
									linkFieldKeys = new Hashtable();
									linkFields.Add(fm.FieldName, linkFieldKeys);
								}
								else
								{
									linkFieldKeys = (Hashtable)linkFields[fm.FieldName];
								}
								// Null values and duplicates are skipped, so a field whose values
								// are all null ends up with an empty set, and the loop below skips
								// it.
								if (bo[fm.FieldName].Value != null && !linkFieldKeys.ContainsKey(bo[fm.FieldName].Value))
								{
									linkFieldKeys.Add(bo[fm.FieldName].Value, null);
								}
							}
						}
					}
					//batch loading link objects
					foreach(DictionaryEntry de in linkFields)
					{
						Hashtable valueHash = (Hashtable)de.Value;
						//not loading empty keys
						if(valueHash.Count==0)
						{
							continue;
						}
						string fieldName = (string)de.Key;
						//getting referenced table name
						string referencedTableName;
						referencedTableName= tableMaster.Fields[fieldName].LinkTable.TableName;
						//create sql string
						object[] linkKeys = new object[valueHash.Count];
						TableMaster linkTable = Service.BOFService.Tables[referencedTableName];
						// Builds " KEY in (?,?,...)" with one placeholder per distinct value. With
						// two keys and key field ID, the trailing comma is cut off and the text
						// becomes " ID in (?,?)". linkKeys is filled in the same enumeration order
						// as the placeholders.
						string linkKeyFields = " " + linkTable.KeyFields + " in (";
						int i=0;
						foreach(object key in valueHash.Keys)
						{
							linkKeyFields += "?,";
							linkKeys[i] = key;
							i++;
						}
						linkKeyFields = linkKeyFields.Substring(0, linkKeyFields.Length-1) + ")";
						//getting linking objects
						BusinessObjectList linkItemsList = Service.BOFService.BLLayers[referencedTableName].GetObjectList(linkTable, false, linkKeyFields, linkKeys);
						//adding linking objects to the list
						foreach(BusinessObject bo in ret)
						{
							// Every row is assigned, including rows whose value is null, so the
							// result for those rows depends on what GetByKey returns for that
							// value.
							bo[fieldName].LinkObject = linkItemsList.GetByKey(bo[fieldName].Value);
						}
					}
				}

				return ret;
			}
			catch (Exception e)
			{
				Exception newE = new Exception("An error occured while getting cube data", e);
				throw newE;
			}
		}

		/// <summary>
		/// Returns null when the cube has no tables; otherwise it builds the SQL with no cache
		/// value, so date filtering comes only from cubeQueryTag. It runs the SQL in its own
		/// transaction and returns the first result table. A database failure rolls back and is
		/// rethrown as GetCubeDataException, which the outer catch then wraps again.
		/// </summary>
		public DataTable GetData(BusinessObject cube, string[] fields, BusinessObject cubeQueryTag)
		{
			try
			{
				// Children are the cube tables loaded by LoadCubeObject; with none there is no
				// subquery to build.
				if(cube.Children.Count==0)
				{
					return null;
				}
				//generating sql string
				ArrayList sqlParameters;
				string sqlCommand;
				GetCubeSQL(cube, fields, cubeQueryTag, null, out sqlCommand, out sqlParameters);
				//executing sql
				DataTable ret;
				try
				{
					Service.BOFService.DALProvider.StartTransaction();
					using(IDbCommand cmd= Service.BOFService.DALProvider.GetCommand())
					{
						cmd.CommandText=sqlCommand;
						CreateCommandParameters(cmd, sqlParameters);
						DataSet ds = Service.BOFService.DALProvider.ExecuteDataSet(cmd);
						ret = ds.Tables[0];
					}
					Service.BOFService.DALProvider.CommitTransaction();
				}
				catch(Exception e)
				{
					Service.BOFService.DALProvider.RollbackTransaction();
					// The full SQL text is put in the message so that a failing statement can be
					// read from the exception chain.
					GetCubeDataException newE = new GetCubeDataException("Cube SQL \r\n" + sqlCommand, e);
					throw newE;
				}

				return ret;
			}
			catch (Exception e)
			{
				Exception newE = new Exception("An error occured while getting cube data", e);
				throw newE;
			}
		}

		/// <summary>
		/// Returns the distinct values of the cache table's date history column in ascending order.
		/// It returns null when the cube has no TABLE_TYPE 1 table, and an empty list when that
		/// table has no rows.
		/// </summary>
		public System.Collections.ArrayList GetCubeCacheKeys(string cubeName)
		{
			try
			{
				//loading cube object
				BusinessObject cubeObject = LoadCubeObject(cubeName);
				//getting cache table
				BusinessObject cacheTable = GetCacheTable(cubeObject);
				if(cacheTable==null)
				{
					return null;
				}

				ArrayList ret = new ArrayList();
				try
				{
					Service.BOFService.DALProvider.StartTransaction();
					using(IDbCommand cmd= Service.BOFService.DALProvider.GetCommand())
					{
						//generating sql string
						string dateHistoryField = (string)cacheTable["DATE_HISTORY_FIELD"].Value;
						// Table and column names are concatenated from the cache table's metadata
						// rather than bound; the same column name is used to read each row back.
						cmd.CommandText = "SELECT DISTINCT " + dateHistoryField + " FROM " + ((string)cacheTable["TABLE_NAME"].Value) 
							+ " ORDER BY " + dateHistoryField;

						//executing sql
						DataSet ds = Service.BOFService.DALProvider.ExecuteDataSet(cmd);
						foreach(DataRow dr in ds.Tables[0].Rows)
						{
							ret.Add(dr[dateHistoryField]);
						}
					}
					Service.BOFService.DALProvider.CommitTransaction();
				}
				catch(Exception e)
				{
					Service.BOFService.DALProvider.RollbackTransaction();
					throw e;
				}

				return ret;
			}
			catch (Exception e)
			{
				Exception newE = new Exception("An error occured while getting cube cache keys", e);
				throw newE;
			}
		}

		/// <summary>
		/// Does nothing for a null cacheValue or for a cube without a cache table. Otherwise, in
		/// one transaction, it deletes the rows for cacheValue and the rows whose date is null,
		/// inserts the cube's aggregated result into the cache table, and stamps any null dates
		/// with cacheValue.
		/// </summary>
		public void RebuildCache(string cubeName, object cacheValue)
		{
			try
			{
				//updating cache table
				if(cacheValue == null)
				{
					return;
				}
				//loading cube object
				BusinessObject cubeObject = LoadCubeObject(cubeName);
				//getting cache table
				BusinessObject cacheTable = GetCacheTable(cubeObject);
				if(cacheTable!=null)
				{
					//killing outdated cache
					Service.BOFService.DALProvider.StartTransaction();
					try
					{
						//deleting old values
						DropCache(cubeName, cacheValue);
						// Rows with a null date are removed as well, so the update below changes
						// only rows inserted by this run.
						DropCache(cubeName, null);

						//loading cube table info to determine cache table field set
						IBusinessObjectBLL cubeTableBLL = Service.BOFService.BLLayers["BOF__CUBE_TABLES"];
						// After this load, cacheTable.Children holds the cache table's field rows;
						// sorting by ORDER_NUMBER sets the INSERT column order.
						cubeTableBLL.LoadChildren(cacheTable, Service.BOFService.Tables["BOF__CUBE_TABLE_FIELDS"]);
						BusinessObjectList cacheTableFields = cacheTable.Children;
						cacheTableFields.Sort("ORDER_NUMBER");
						// The INSERT columns follow the cache table's fields by ORDER_NUMBER,
						// while the appended SELECT lists the first cube table's fields in their
						// own ORDER_NUMBER order, so the two lists pair up by position. For
						// example, fields A and B give "insert into T(A, B)" followed by a line
						// break.
						string strSql = "insert into " + (string)cacheTable["TABLE_NAME"].Value + "(";
						for(int i=0; i<cacheTableFields.Count; i++)
						{
							strSql += (string)cacheTableFields[i]["FIELD_NAME"].Value;
							if(i != cacheTableFields.Count-1)
							{
								strSql += ", ";
							}
						}
						strSql += ")\r\n";
						//generating sql
						ArrayList sqlParameters;
						string sqlCommand;
						// There is no query tag, so no nearest cache value is looked up, and each
						// subquery gets a plain "<= cacheValue" filter on its date history column.
						GetCubeSQL(cubeObject, null, null, cacheValue, out sqlCommand, out sqlParameters);
						strSql += sqlCommand;
						//executing sql
						using(IDbCommand cmd= Service.BOFService.DALProvider.GetCommand())
						{
							cmd.CommandText=strSql;
							CreateCommandParameters(cmd, sqlParameters);
							cmd.CommandType= CommandType.Text;
							cmd.ExecuteNonQuery();

							//replacing NULL's with current parameter
							cmd.CommandText = "update " + ((string)cacheTable["TABLE_NAME"].Value) + " set " 
								+ ((string)cacheTable["DATE_HISTORY_FIELD"].Value) + " = ? where " 
								+ ((string)cacheTable["DATE_HISTORY_FIELD"].Value) + " is null";

							// The INSERT's parameters are still attached to the reused command;
							// the UPDATE needs only its single placeholder.
							cmd.Parameters.Clear();
							IDbDataParameter param;
							param = cmd.CreateParameter();
							param.DbType= FieldMaster.GetParameterTypeFromType(cacheValue.GetType());
							param.Value=cacheValue;
							cmd.Parameters.Add(param);
							Service.BOFService.DALProvider.ExecuteNonQuery(cmd);
						}

						Service.BOFService.DALProvider.CommitTransaction();
					}
					catch(Exception e)
					{
						Service.BOFService.DALProvider.RollbackTransaction();
						throw e;
					}
				}
			}
			catch (Exception e)
			{
				Exception newE = new Exception("An error occured while deleting cube cache data", e);
				throw newE;
			}
		}

		/// <summary>
		/// Deletes the cache table's rows whose date history column equals cacheValue, or whose
		/// date is null when cacheValue is null. It runs in its own transaction and does nothing
		/// when the cube has no cache table.
		/// </summary>
		public void DropCache(string cubeName, object cacheValue)
		{
			try
			{
				string strSql = "delete from ";
				//loading cube object
				BusinessObject cubeObject = LoadCubeObject(cubeName);
				//getting cache table
				BusinessObject cacheTable = GetCacheTable(cubeObject);
				if(cacheTable!=null)
				{
					//killing outdated cache
					Service.BOFService.DALProvider.StartTransaction();
					try
					{
						using(IDbCommand cmd= Service.BOFService.DALProvider.GetCommand())
						{
							//positioning
							if(cacheValue!=null)
							{
								strSql = strSql 
									+ ((string)cacheTable["TABLE_NAME"].Value) + " WHERE " + ((string)cacheTable["DATE_HISTORY_FIELD"].Value) + " = ? ";
								IDbDataParameter param;
								param = cmd.CreateParameter();
								param.DbType= FieldMaster.GetParameterTypeFromType(cacheValue.GetType());
								param.Value=(cacheValue == null ? DBNull.Value: cacheValue);
								cmd.Parameters.Add(param);
							}
							else
							{
								// Null needs "is null", because "= ?" bound to NULL matches no
								// rows in SQL.
								strSql = strSql 
									+ ((string)cacheTable["TABLE_NAME"].Value) + " WHERE " + ((string)cacheTable["DATE_HISTORY_FIELD"].Value) + " is null ";
							}

							cmd.CommandText=strSql;
							cmd.CommandType= CommandType.Text;
							Service.BOFService.DALProvider.ExecuteNonQuery(cmd);
						}

						Service.BOFService.DALProvider.CommitTransaction();
					}
					catch(Exception e)
					{
						Service.BOFService.DALProvider.RollbackTransaction();
						throw e;
					}
				}
			}
			catch (Exception e)
			{
				Exception newE = new Exception("An error occured while deleting cube cache data", e);
				throw newE;
			}
		}

		#endregion

		#region Suplemental methods

		/// <summary>
		/// Returns, through its out parameters, the SQL text and its parameter list. Each cube
		/// table, in ORDER_NUMBER order, becomes one SELECT; these are joined by UNION ALL and
		/// wrapped as TempTable in an outer SELECT that aggregates, filters on the query tag fields
		/// and groups. Per-subquery date values are queued first and outer WHERE values after them,
		/// which matches their order in the text. Queued items are either BusinessObjectField
		/// instances, typed by their field master, or raw values.
		/// </summary>
		void GetCubeSQL(BusinessObject cube, string[] fields, BusinessObject cubeQueryTag, object historyCacheValue, out string cubeSelectSql, out ArrayList sqlParameters)
		{
			//getting date history cache table
			BusinessObject cachingTable = GetCacheTable(cube);
			//filling tables
			BusinessObjectList tables = cube.Children;
			tables.Sort("ORDER_NUMBER");

			IBusinessObjectBLL cubeTableBLL = Service.BOFService.BLLayers["BOF__CUBE_TABLES"];
			BusinessObjectList unionFields = new BusinessObjectList(Service.BOFService.Tables["BOF__CUBE_TABLE_FIELDS"]);
			StringCollection unionFieldNames = new StringCollection();
			TableMaster mainTableMaster = null;
			string sql = "";
			BusinessObjectField dateHistoryTagField = null;
			sqlParameters = new ArrayList();
			//getting the date history query field to optimize the sql
			if(cubeQueryTag != null)
			{
				foreach(BusinessObjectField fld in cubeQueryTag.Fields.Values)
				{
					// The date tag field is the first query tag field whose QueryField equals the
					// first table's DATE_HISTORY_FIELD. It drives the per-subquery date filters
					// and is left out of the outer WHERE.
					if(fld.FieldMaster.QueryField == (string)tables[0]["DATE_HISTORY_FIELD"].Value)
					{
						dateHistoryTagField = fld;
						break;
					}
				}
			}
			//getting nearest caching table value
			object cachingDateField = (dateHistoryTagField==null ? null : GetNearestCacheValue(cachingTable, dateHistoryTagField.Value));
			//generating subqueries
			for(int i=0; i<tables.Count; i++)
			{
				string whereCondition="";
				//getting fields
				cubeTableBLL.LoadChildren(tables[i], Service.BOFService.Tables["BOF__CUBE_TABLE_FIELDS"]);
				BusinessObjectList fieldList = tables[i].Children;
				fieldList.Sort("ORDER_NUMBER");
				//getting link tables
				cubeTableBLL.LoadChildren(tables[i], Service.BOFService.Tables["BOF__CUBE_LINKED_TABLES"]);
				BusinessObjectList linkTables = tables[i].Children;
				//generating sql
				sql += " SELECT ";
				// unionFieldNames lists only this subquery's selected fields for the join
				// condition. The outer SELECT columns come from table 0 alone (unionFields), so
				// later tables must select matching fields in the same order for UNION ALL to line
				// up.
				unionFieldNames.Clear();
				for(int j=0; j<fieldList.Count; j++)
				{
					//getting only requested fields (or all field in case no fields are specified)
					if(fields == null || Array.IndexOf(fields, fieldList[j]["FIELD_NAME"].Value)>-1)
					{
						if(i==0)
						{
							unionFields.Add(fieldList[j]);
						}
						unionFieldNames.Add((string)fieldList[j]["FIELD_NAME"].Value);
						// A plain column is qualified by its table name, and a formula is aliased
						// to the field name. For example, SALES with QTY gives "SALES.QTY", and
						// the formula A*B gives "(A*B) as QTY".
						if(fieldList[j]["FORMULA"].Value == null || fieldList[j]["FORMULA"].Value.ToString().Length==0)
						{
							sql += (string)tables[i]["TABLE_NAME"].Value + "." + (string)fieldList[j]["FIELD_NAME"].Value;
						}
						else
						{
							sql += "(" + (string)fieldList[j]["FORMULA"].Value + ") as " + (string)fieldList[j]["FIELD_NAME"].Value;
						}
						// The separator is skipped only after the last field. When trailing fields
						// are not requested, a ", " is left over and cut below; fields A, B, C
						// with C excluded give "A, B, " and then "A, B".
						if(j!=fieldList.Count-1)
						{
							sql += ", ";
						}
					}
				}
				if(sql.EndsWith(", "))
				{
					sql = sql.Substring(0, sql.Length-2);
				}
				// The main table and its linked tables are listed with commas, and the join
				// conditions go into the WHERE clause.
				sql += "\r\n FROM " + (string)tables[i]["TABLE_NAME"].Value;
				string[] linkTableStrings = new string[linkTables.Count];
				//filling tables
				for(int j=0; j<linkTables.Count;j++)
				{
					sql += ", " + (string)linkTables[j]["TABLE_NAME"].Value;
					linkTableStrings[j] = (string)linkTables[j]["TABLE_NAME"].Value;
				}
				//generating master build on the context of each table
				TableMaster InitDB = Service.BOFService.Tables[(string)tables[i]["TABLE_NAME"].Value];
				if(mainTableMaster == null)
				{
					mainTableMaster = InitDB;
				}
				//generating inner joins
				if(linkTableStrings.Length>0)
				{
					string[] unionFieldNamesArray = new string[unionFieldNames.Count];
					unionFieldNames.CopyTo(unionFieldNamesArray, 0);
					// The join condition comes from the table's master, given the linked table
					// names and the selected field names.
					whereCondition = " WHERE " + InitDB.GenerateInnerJoinCondition(linkTableStrings, unionFieldNamesArray);
				}
				//adding condition formula
				if(tables[i]["CONDITION_FORMULA"].Value != null && tables[i]["CONDITION_FORMULA"].Value.ToString().Length>0)
				{
					if(whereCondition.Length==0)
					{
						whereCondition = " WHERE ";
					}
					else
					{
						whereCondition += " AND ";
					}
					whereCondition += tables[i]["CONDITION_FORMULA"].Value.ToString();
				}
				//adding where condition
				if(dateHistoryTagField != null || historyCacheValue != null)
				{
					if(whereCondition.Length==0)
					{
						whereCondition = " WHERE ";
					}
					else
					{
						whereCondition += " AND ";
					}
					// When a nearest cache value exists, the cache table reads only its snapshot
					// at that value, and the other tables read only rows after it, up to the tag's
					// bound. For example, with cached value 20 and a tag of "<= 25", the cache
					// table gets DATE = 20 and the detail tables get DATE > 20 AND DATE<= 25, so
					// the union joins the snapshot with the later detail rows.
					if(cachingDateField != null)
					{
						//we work with materialized tables
						if((int)tables[i]["TABLE_TYPE"].Value == 1)
						{
							whereCondition+=(string)tables[i]["DATE_HISTORY_FIELD"].Value + " = ? ";
							sqlParameters.Add(cachingDateField);
						}
						else
						{
							//optimizing materialized values
							whereCondition+=(string)tables[i]["DATE_HISTORY_FIELD"].Value + " > ? AND ";
							sqlParameters.Add(cachingDateField);
							if(dateHistoryTagField != null)
							{
								whereCondition += (string)tables[i]["DATE_HISTORY_FIELD"].Value + dateHistoryTagField.FieldMaster.QueryOperation + " ?";
								sqlParameters.Add(dateHistoryTagField);
							}
							else
							{
								whereCondition += (string)tables[i]["DATE_HISTORY_FIELD"].Value + " <= ?";
								sqlParameters.Add(historyCacheValue);
							}
						}
					}
					else if(dateHistoryTagField != null)
					{
						whereCondition+=(string)tables[i]["DATE_HISTORY_FIELD"].Value + dateHistoryTagField.FieldMaster.QueryOperation + " ?";
						// The field object itself is queued, so CreateCommandParameters binds it
						// using its FieldMaster's type and size.
						sqlParameters.Add(dateHistoryTagField);
					}
					else
					{
						whereCondition+=(string)tables[i]["DATE_HISTORY_FIELD"].Value + " <= ?";
						sqlParameters.Add(historyCacheValue);
					}
				}
				//adding where condition
				sql += "\r\n" + whereCondition + "\r\n";

				//adding union
				if(i!=tables.Count-1 && tables.Count>1)
				{
					sql += "UNION ALL\r\n";
				}
			}

			//selecting final data
			string finalSql = "SELECT ";
			string groupByStr = "";
			for(int i=0; i<unionFields.Count; i++)
			{
				if((int)unionFields[i]["CALCULATION_TYPE"].Value==0)
				{
					finalSql += (string)unionFields[i]["FIELD_NAME"].Value;
					groupByStr += (string)unionFields[i]["FIELD_NAME"].Value + ", ";
				}
				else
				{
					finalSql += (string)unionFields[i]["AGGREGATE_FUNCTION"].Value + "(" + (string)unionFields[i]["FIELD_NAME"].Value + ") as " + (string)unionFields[i]["FIELD_NAME"].Value;
				}
				finalSql += ", ";
			}
			finalSql = finalSql.Substring(0, finalSql.Length-2);
			if(groupByStr.Length>0)
			{
				groupByStr = groupByStr.Substring(0, groupByStr.Length-2);
			}
			// The union becomes a derived table aliased TempTable, so outer columns and conditions
			// use bare field names.
			finalSql += "\r\n FROM (\r\n" + sql + "\r\n) TempTable ";
			//adding condition formula
			string conditionFormula = "";
			// Every tag field except the date tag field becomes a condition ending in " AND ".
			// Removing four characters leaves a trailing space, for example "X = ? AND " becomes
			// "X = ? ".
			if(cubeQueryTag != null)
			{
				foreach(BusinessObjectField fld in cubeQueryTag.Fields.Values)
				{
					//date history query field is included
					if(fld != dateHistoryTagField)
					{
						if(conditionFormula.Length==0)
						{
							conditionFormula = " WHERE ";
						}
						// Any operation containing IN, including NOT IN, goes through list
						// binding; its placeholders and values are appended to sqlParameters
						// there.
						if(fld.FieldMaster.QueryOperation.ToUpper().IndexOf("IN") > -1)
						{
							// The items of a list such as "(1, 2)" are bound one by one; a value that isn't text is bound as it is
							object list = fld.Value is string ? (object)((string)fld.Value).Trim().TrimStart('(').TrimEnd(')') : fld;
							conditionFormula += fld.FieldMaster.QueryField +" " + fld.FieldMaster.QueryOperation + " (" + TableMaster.BindListValues(list, sqlParameters) + ") AND ";
						}
						else
						{
							conditionFormula += fld.FieldMaster.QueryField +" " + fld.FieldMaster.QueryOperation + " ? AND ";
							sqlParameters.Add(fld);
						}
					}
				}
				if(conditionFormula.Length>0)
				{
					conditionFormula=conditionFormula.Substring(0, conditionFormula.Length-4);
				}
			}
			//finishing up
			if(conditionFormula.Length>0)
			{
				finalSql += "\r\n" + conditionFormula;
			}
			if(groupByStr.Length>0)
			{
				// GROUP BY and ORDER BY use the same list. When every field is aggregated, both
				// are omitted and the whole result is aggregated.
				finalSql+="\r\nGROUP BY " + groupByStr + "\r\nORDER BY " + groupByStr;
			}
			cubeSelectSql = finalSql;
		}

		/// <summary>
		/// Returns the first cube table with TABLE_TYPE 1, or null. It reads the cube tables that
		/// LoadCubeObject put into Children.
		/// </summary>
		public BusinessObject GetCacheTable(BusinessObject cubeObject)
		{
			BusinessObjectList tables = cubeObject.Children;
			if(tables!=null)
			{
				for(int i=0; i<tables.Count; i++)
				{
					//we'll only have one BOF DATE table
					if((int)tables[i]["TABLE_TYPE"].Value == 1)
					{
						return tables[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Runs SELECT MAX of the date column, limited to values not after currentValue when one is
		/// given. Returns null for a missing cache table or an empty match, because MAX over no
		/// rows yields DBNull. It uses its own transaction.
		/// </summary>
		public object GetNearestCacheValue(BusinessObject cacheTable, object currentValue)
		{
			if(cacheTable==null)
			{
				return null;
			}
			string strSql = "SELECT MAX(" + ((string)cacheTable["DATE_HISTORY_FIELD"].Value) 
				+ ") FROM " + ((string)cacheTable["TABLE_NAME"].Value);
			if(currentValue!=null)
			{
				strSql+=" WHERE "+ ((string)cacheTable["DATE_HISTORY_FIELD"].Value) +" <= ?";
			}
			try
			{
				Service.BOFService.DALProvider.StartTransaction();
				object ret = null;
				using(IDbCommand currCmd = Service.BOFService.DALProvider.GetCommand())
				{
					currCmd.CommandText=strSql;
					if(currentValue!=null)
					{
						IDbDataParameter param;
						param = currCmd.CreateParameter();
						param.DbType= FieldMaster.GetParameterTypeFromType(currentValue.GetType());
						param.Value=currentValue;
						currCmd.Parameters.Add(param);
					}
					ret = Service.BOFService.DALProvider.ExecuteScalar(currCmd);
				}
				Service.BOFService.DALProvider.CommitTransaction();
				if(ret==System.DBNull.Value)
				{
					ret=null;
				}
				return ret;
			}
			catch(Exception e)
			{
				Service.BOFService.DALProvider.RollbackTransaction();
				throw e;
			}
		}

		/// <summary>
		/// Binds parameters by position in list order. Items whose exact type is
		/// BusinessObjectField are typed from their FieldMaster, and a null value becomes DBNull.
		/// Other items take their DbType from their CLR type.
		/// </summary>
		void CreateCommandParameters(IDbCommand cmd, ArrayList sqlParameters)
		{
			for(int i=0; i<sqlParameters.Count;i++)
			{
				if(sqlParameters[i].GetType() == typeof(BusinessObjectField))
				{
					BusinessObjectField currFld = (BusinessObjectField)sqlParameters[i];
					IDbDataParameter param=GetParameterFromFieldMaster(currFld.FieldMaster, cmd);
					param.Value= (currFld.Value==null ? DBNull.Value : currFld.Value);
					cmd.Parameters.Add(param);
				}
				else
				{
					IDbDataParameter param=cmd.CreateParameter();
					param.DbType= FieldMaster.GetParameterTypeFromType(sqlParameters[i].GetType());
					param.Value=sqlParameters[i] ==null ? DBNull.Value : sqlParameters[i];
					if(sqlParameters[i] is string)
					{
						// A string's Size is set to its own length, so "abc" is bound with size 3.
						param.Size = ((string)sqlParameters[i]).Length;
					}
					cmd.Parameters.Add(param);
				}
			}		
		}

		/// <summary>
		/// Loads the cube master record by name, then its cube tables as Children. Every public
		/// entry point starts here, and GetCacheTable and GetCubeSQL read those children.
		/// </summary>
		public BusinessObject LoadCubeObject(string cubeName)
		{
			IBusinessObjectBLL cubeMasterBLL = Service.BOFService.BLLayers["BOF__CUBE_MASTER"];
			BusinessObject cubeObject = cubeMasterBLL.Load(Service.BOFService.Tables["BOF__CUBE_MASTER"], cubeName);
			cubeMasterBLL.LoadChildren(cubeObject, Service.BOFService.Tables["BOF__CUBE_TABLES"]);
			return cubeObject;
		}

		/// <summary>
		/// Builds a new table master for the result columns. It copies name, keys, ordering and
		/// display field from the first cube table's source master. DisplayName comes from the
		/// cube's DESCRIPTION when that is non-empty.
		/// </summary>
		public TableMaster GetCubeTableMaster(BusinessObject cubeObject, string[] fields, DataTable dataTable)
		{
			//sorting tables 
			cubeObject.Children.Sort("ORDER_NUMBER");
			//getting first table - kind of the main table for this run
			if(cubeObject.Children.Count==0)
			{
				return null;
			}
			BusinessObject tableObject = cubeObject.Children[0];
			//creating main table master
			TableMaster ret = new TableMaster();
			TableMaster originalTableMaster = Service.BOFService.Tables[tableObject["TABLE_NAME"].Value.ToString()];
			ret.TableName = originalTableMaster.TableName;
			ret.DisplayName = (cubeObject["DESCRIPTION"].Value==null || cubeObject["DESCRIPTION"].Value.ToString().Length==0 ? originalTableMaster.DisplayName : cubeObject["DESCRIPTION"].Value.ToString());
			ret.UsesEditor=false;
			ret.Service = Service.BOFService;
			// GetData resolves link objects only when these copied KeyFields are non-empty.
			ret.KeyFields = originalTableMaster.KeyFields;
			ret.OrderBy = originalTableMaster.OrderBy;
			ret.DisplayField = originalTableMaster.DisplayField;
			//getting cube table fields
			IBusinessObjectBLL cubeTableBLL = Service.BOFService.BLLayers["BOF__CUBE_TABLES"];
			// This reload is needed because GetCubeSQL left the linked tables as this table's
			// Children; afterwards Children holds the field rows again.
			cubeTableBLL.LoadChildren(tableObject, Service.BOFService.Tables["BOF__CUBE_TABLE_FIELDS"]);
			//adding field masters
			for(int i=0; i<tableObject.Children.Count; i++)
			{
				//getting only requested fields (or all field in case no fields are specified)
				if(fields == null || Array.IndexOf(fields, tableObject.Children[i]["FIELD_NAME"].Value)>-1)
				{
					//generating field master based on the cube field master
					FieldMaster newMaster = new FieldMaster();
					FieldMaster originalFieldMaster = originalTableMaster.Fields[tableObject.Children[i]["FIELD_NAME"].Value.ToString()];
					newMaster.Script="";
					newMaster.UsesListDialog=true;
					newMaster.EditStyle = FieldEditStyle.List;
					newMaster.FieldType = FieldType.TextBox;
					newMaster.OrderNumber = Convert.ToInt32(tableObject.Children[i]["ORDER_NUMBER"].Value);
					// A field that exists on the source table copies its metadata. A field that
					// does not, such as a formula alias, is described from the DataTable column
					// instead.
					if(originalFieldMaster != null)
					{
						newMaster.FieldName=originalFieldMaster.FieldName;
						newMaster.DisplayName=originalFieldMaster.DisplayName;
						newMaster.Description=originalFieldMaster.Description;
						newMaster.DataType = originalFieldMaster.DataType;
						newMaster.Hidden = false;
						newMaster.Length=originalFieldMaster.Length;
						newMaster.Precision = originalFieldMaster.Precision;
						newMaster.LinkTable = originalFieldMaster.LinkTable;
						newMaster.Mandatory = originalFieldMaster.Mandatory;
						newMaster.ColumnWidth = originalFieldMaster.ColumnWidth;
					}
					else
					{
						newMaster.FieldName=tableObject.Children[i]["FIELD_NAME"].Value.ToString();
						newMaster.DataType = FieldMaster.GetFieldDataType(dataTable.Columns[newMaster.FieldName].DataType);
						newMaster.DisplayName=newMaster.FieldName;
						newMaster.Description="";
						newMaster.Hidden = false;
						// Text types take the column's MaxLength and every other type gets 18; for
						// example, an int column gets length 18 and precision 4.
						newMaster.Length= newMaster.DataType == FieldDataType.NChar || newMaster.DataType == FieldDataType.Char
							|| newMaster.DataType == FieldDataType.Text || newMaster.DataType == FieldDataType.NText 
							|| newMaster.DataType == FieldDataType.NVarChar || newMaster.DataType == FieldDataType.VarChar ? dataTable.Columns[newMaster.FieldName].MaxLength : 18;
						newMaster.Precision = 4;
						// LINK_TABLE is used only when it names a registered table; otherwise it
						// is null, and GetData skips link resolution for that field.
						if(tableObject.Children[i]["LINK_TABLE"].Value == null 
							|| tableObject.Children[i]["LINK_TABLE"].Value.ToString().Length==0
							|| !Service.BOFService.Tables.Contains(tableObject.Children[i]["LINK_TABLE"].Value.ToString()))
						{
							newMaster.LinkTable = null;
						}
						else
						{
							newMaster.LinkTable = Service.BOFService.Tables[tableObject.Children[i]["LINK_TABLE"].Value.ToString()];
						}
						newMaster.Mandatory = false;
						newMaster.ColumnWidth = -1;
					}
					// The field master is attached to the new table master only through its Owner
					// property.
					newMaster.Owner = ret;
				}
			}
			//returning new master
			return ret;
		}

		/// <summary>
		/// Creates an input parameter named "@" plus the field name and sets its DbType and size
		/// from the field's data type. Data types not listed leave the DbType at the provider's
		/// default.
		/// </summary>
		public IDbDataParameter GetParameterFromFieldMaster(FieldMaster fieldMaster, IDbCommand cmd)
		{
			IDbDataParameter param = cmd.CreateParameter();
			param.ParameterName = "@" + fieldMaster.FieldName;
			param.SourceColumn = fieldMaster.FieldName;
			switch(fieldMaster.DataType)
			{
				case FieldDataType.Char:
					param.DbType= DbType.AnsiStringFixedLength;
					param.Size = 1;
					break;
				case FieldDataType.NChar:
					param.DbType= DbType.StringFixedLength;
					param.Size = 1;
					break;
				case FieldDataType.VarChar:
					param.DbType= DbType.AnsiString;
					param.Size = fieldMaster.Length;
					break;
				case FieldDataType.NVarChar:
					param.DbType= DbType.String;
					param.Size = fieldMaster.Length;
					break;
				case FieldDataType.Text:
				case FieldDataType.NText:
					param.DbType= DbType.String;
					param.Size = 0;
					break;
				case FieldDataType.Numeric:
					param.DbType= DbType.Decimal;
					// The field's Precision becomes the decimal scale and its Length the decimal
					// precision; for example, Length 18 and Precision 4 bind as decimal(18,4).
					param.Scale=Convert.ToByte(fieldMaster.Precision);
					param.Precision=Convert.ToByte(fieldMaster.Length);
					break;
				case FieldDataType.Float:
				case FieldDataType.Money:
					param.DbType= DbType.Double;
					break;
				case FieldDataType.Integer:
				case FieldDataType.SmallInt:
				case FieldDataType.TinyInt:
				case FieldDataType.Bit:
					// All integer-like types, including Bit, are bound as Int32.
					param.DbType= DbType.Int32;
					break;
				case FieldDataType.Date:
					param.DbType= DbType.DateTime;
					break;
				case FieldDataType.UniqueIdentifier:
					param.DbType= DbType.Guid;
					break;
				case FieldDataType.Binary:
					param.DbType= DbType.Binary;
					break;
			}
			param.SourceColumn = fieldMaster.FieldName;
			param.Direction = ParameterDirection.Input;

			return param;
		}

		#endregion


		#region IDMSModuleComponent Members

		/// <summary>
		/// Casts the module's service to IDMSService. Every DAL, BLL and table master lookup in
		/// this class goes through it, so it needs Module to be set.
		/// </summary>
		public IDMSService Service
		{
			get
			{
				return (IDMSService)this.Module.Service;
			}
		}

		#endregion

		/// <summary>
		/// Thrown only by the DataTable overload of GetData, with the SQL text in its message;
		/// callers receive it wrapped as an InnerException.
		/// </summary>
		public class GetCubeDataException : Exception
		{
			public GetCubeDataException(string message) : base(message)
			{
			}
			public GetCubeDataException(string message, Exception innerException) : base(message, innerException)
			{
			}
		}
	}
}
