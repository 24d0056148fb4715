// Stands in for the Jet provider of System.Data.OleDb, which Mono does not implement: the DAL's own
// OleDb types, compiled into its assembly, hand the work on to SQLite through Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using CalnoDor.BOF;

namespace System.Data.OleDb
{
	/// <summary>
	/// A connection to the database file named by the Data Source key. The other keys (Provider,
	/// user id, password, Integrated security) mean nothing to a file and are dropped.
	/// </summary>
	public sealed class OleDbConnection : DbConnection
	{
		private string _ConnectionString = string.Empty;
		private SqliteConnection _Connection;

		public override string ConnectionString
		{
			get
			{
				return _ConnectionString;
			}
			set
			{
				_ConnectionString = value == null ? string.Empty : value;
			}
		}

		internal SqliteConnection SqliteConnection
		{
			get
			{
				return _Connection;
			}
		}

		/// <summary>
		/// SQLite's name for the opened file; the catalogs rowset lists it under the same name.
		/// </summary>
		public override string Database
		{
			get
			{
				return "main";
			}
		}

		public override string DataSource
		{
			get
			{
				return _Connection == null ? string.Empty : _Connection.DataSource;
			}
		}

		public override string ServerVersion
		{
			get
			{
				return _Connection.ServerVersion;
			}
		}

		public override ConnectionState State
		{
			get
			{
				return _Connection == null ? ConnectionState.Closed : _Connection.State;
			}
		}

		public override void Open()
		{
			if(State == ConnectionState.Open)
			{
				throw new InvalidOperationException("The connection is already open.");
			}
			DbConnectionStringBuilder keys = new DbConnectionStringBuilder();
			keys.ConnectionString = _ConnectionString;
			object file;
			if(!keys.TryGetValue("data source", out file) || file.ToString().Trim().Length == 0)
			{
				throw new ArgumentException("The connection string names no Data Source.");
			}
			DbConnectionStringBuilder sqlite = new DbConnectionStringBuilder();
			sqlite["Data Source"] = file.ToString().Trim();
			_Connection = new SqliteConnection(sqlite.ConnectionString);
			_Connection.Open();
		}

		public override void Close()
		{
			if(_Connection != null)
			{
				_Connection.Dispose();
				_Connection = null;
			}
		}

		public override void ChangeDatabase(string databaseName)
		{
			if(databaseName != Database)
			{
				throw new NotSupportedException("A database file holds the single catalog " + Database + ".");
			}
		}

		public new OleDbTransaction BeginTransaction()
		{
			return (OleDbTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return new OleDbTransaction(this, isolationLevel == IsolationLevel.Unspecified ?
				_Connection.BeginTransaction() : _Connection.BeginTransaction(isolationLevel));
		}

		public new OleDbCommand CreateCommand()
		{
			return new OleDbCommand(this);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				Close();
			}
			base.Dispose(disposing);
		}

		#region Schema rowsets
		/// <summary>
		/// Serves the OLE DB schema rowsets named by DALSchemaGuid, with their OLE DB column names,
		/// from sqlite_master and the table_info / foreign_key_list pragmas. Restrictions follow the
		/// OLE DB order (catalog, schema, table, then column or type); catalog and schema are null.
		/// </summary>
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			if(schema == DALSchemaGuid.Catalogs)
			{
				DataTable catalogs = NewRowset("CATALOG_NAME", typeof(string), "DESCRIPTION", typeof(string));
				catalogs.Rows.Add(Database, DataSource);
				return catalogs;
			}
			string table = Restriction(restrictions, 2);
			if(schema == DALSchemaGuid.Tables)
			{
				return GetTables(table, Restriction(restrictions, 3));
			}
			if(schema == DALSchemaGuid.Columns)
			{
				return GetColumns(table, Restriction(restrictions, 3));
			}
			if(schema == DALSchemaGuid.Primary_Keys)
			{
				return GetPrimaryKeys(table);
			}
			if(schema == DALSchemaGuid.Foreign_Keys)
			{
				return GetForeignKeys(table, Restriction(restrictions, 5));
			}
			throw new ArgumentException("The schema rowset " + schema + " is not served.");
		}

		private static string Restriction(object[] restrictions, int index)
		{
			if(restrictions == null || restrictions.Length <= index || restrictions[index] == null || restrictions[index] == DBNull.Value)
			{
				return null;
			}
			return restrictions[index].ToString();
		}

		private static bool Matches(string restriction, string value)
		{
			return restriction == null || string.Compare(restriction, value, true) == 0;
		}

		private static DataTable NewRowset(params object[] columns)
		{
			DataTable rowset = new DataTable();
			for(int i = 0; i < columns.Length; i += 2)
			{
				rowset.Columns.Add((string)columns[i], (Type)columns[i + 1]);
			}
			return rowset;
		}

		private DataTable Query(string sql, params object[] values)
		{
			using(SqliteCommand cmd = _Connection.CreateCommand())
			{
				cmd.CommandText = sql;
				foreach(object value in values)
				{
					SqliteParameter param = cmd.CreateParameter();
					param.Value = value;
					cmd.Parameters.Add(param);
				}
				// Read by hand: the reader's schema table cannot describe pragma results.
				DataTable result = new DataTable();
				using(IDataReader reader = cmd.ExecuteReader())
				{
					for(int i = 0; i < reader.FieldCount; i++)
					{
						result.Columns.Add(reader.GetName(i), typeof(object));
					}
					object[] row = new object[reader.FieldCount];
					while(reader.Read())
					{
						reader.GetValues(row);
						result.Rows.Add(row);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Names and types of the tables and views, filtered by a table name.
		/// </summary>
		private DataTable GetTableList(string table)
		{
			DataTable list = Query("SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') ORDER BY name");
			for(int i = list.Rows.Count - 1; i >= 0; i--)
			{
				if(!Matches(table, (string)list.Rows[i]["name"]))
				{
					list.Rows.RemoveAt(i);
				}
			}
			return list;
		}

		private DataTable GetTables(string table, string tableType)
		{
			DataTable rowset = NewRowset("TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string),
				"TABLE_NAME", typeof(string), "TABLE_TYPE", typeof(string), "DESCRIPTION", typeof(string));
			foreach(DataRow row in GetTableList(table).Rows)
			{
				string name = (string)row["name"];
				string type = (string)row["type"] == "view" ? "VIEW" : name.StartsWith("sqlite_") ? "SYSTEM TABLE" : "TABLE";
				if(Matches(tableType, type))
				{
					rowset.Rows.Add(DBNull.Value, DBNull.Value, name, type, DBNull.Value);
				}
			}
			return rowset;
		}

		/// <summary>
		/// DATA_TYPE is the DBTYPE of the declared type: Jet texts are DBTYPE_WSTR and binaries
		/// DBTYPE_BYTES, the long ones flagged ISLONG. The single INTEGER key column is SQLite's
		/// row id, numbered by the database, so it carries the identity flag (16384) the DAL uses.
		/// </summary>
		private DataTable GetColumns(string table, string column)
		{
			DataTable rowset = NewRowset("TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string),
				"TABLE_NAME", typeof(string), "COLUMN_NAME", typeof(string), "ORDINAL_POSITION", typeof(int),
				"COLUMN_HASDEFAULT", typeof(bool), "COLUMN_DEFAULT", typeof(string), "COLUMN_FLAGS", typeof(long),
				"IS_NULLABLE", typeof(bool), "DATA_TYPE", typeof(int), "CHARACTER_MAXIMUM_LENGTH", typeof(long),
				"NUMERIC_PRECISION", typeof(int), "NUMERIC_SCALE", typeof(short));
			foreach(DataRow tableRow in GetTableList(table).Rows)
			{
				string tableName = (string)tableRow["name"];
				DataTable info = Query("SELECT * FROM pragma_table_info(?)", tableName);
				int keyCount = 0;
				foreach(DataRow col in info.Rows)
				{
					keyCount += Convert.ToInt32(col["pk"]) > 0 ? 1 : 0;
				}
				foreach(DataRow col in info.Rows)
				{
					string name = (string)col["name"];
					if(!Matches(column, name))
					{
						continue;
					}
					string declared = col["type"].ToString();
					int length, precision, scale;
					OleDbType type = OleDbCommand.TypeOfDeclaration(declared, out length, out precision, out scale);
					bool key = Convert.ToInt32(col["pk"]) > 0;
					bool nullable = Convert.ToInt32(col["notnull"]) == 0 && !key;
					long flags = nullable ? 0x60 : 0;
					if(type == OleDbType.LongVarWChar || type == OleDbType.LongVarBinary)
					{
						flags |= 0x80;
					}
					if(type == OleDbType.WChar)
					{
						flags |= 0x10;
					}
					if(key && keyCount == 1 && string.Compare(declared, "INTEGER", true) == 0)
					{
						flags |= 16384;
					}
					int dataType = type == OleDbType.VarWChar || type == OleDbType.LongVarWChar ? (int)OleDbType.WChar :
						type == OleDbType.LongVarBinary ? (int)OleDbType.Binary : (int)type;
					string defaultValue = col["dflt_value"] == DBNull.Value ? null : col["dflt_value"].ToString();
					if(defaultValue != null && defaultValue.Length > 1 && defaultValue.StartsWith("'") && defaultValue.EndsWith("'"))
					{
						defaultValue = defaultValue.Substring(1, defaultValue.Length - 2).Replace("''", "'");
					}
					rowset.Rows.Add(DBNull.Value, DBNull.Value, tableName, name, Convert.ToInt32(col["cid"]) + 1,
						defaultValue != null, defaultValue == null ? (object)DBNull.Value : defaultValue, flags, nullable, dataType,
						length > 0 ? (object)(long)length : DBNull.Value,
						precision > 0 ? (object)precision : DBNull.Value,
						type == OleDbType.Numeric ? (object)(short)scale : DBNull.Value);
				}
			}
			return rowset;
		}

		private DataTable GetPrimaryKeys(string table)
		{
			DataTable rowset = NewRowset("TABLE_CATALOG", typeof(string), "TABLE_SCHEMA", typeof(string),
				"TABLE_NAME", typeof(string), "COLUMN_NAME", typeof(string), "ORDINAL", typeof(int), "PK_NAME", typeof(string));
			foreach(DataRow tableRow in GetTableList(table).Rows)
			{
				string tableName = (string)tableRow["name"];
				foreach(DataRow col in Query("SELECT name, pk FROM pragma_table_info(?) WHERE pk > 0 ORDER BY pk", tableName).Rows)
				{
					rowset.Rows.Add(DBNull.Value, DBNull.Value, tableName, col["name"], Convert.ToInt32(col["pk"]), "PK_" + tableName);
				}
			}
			return rowset;
		}

		/// <summary>
		/// One row per column of each foreign key; SQLite keys have no name, so FK_NAME is made
		/// from the referencing table and the key's number. A key that names no columns refers
		/// to the primary key of its table.
		/// </summary>
		private DataTable GetForeignKeys(string pkTable, string fkTable)
		{
			DataTable rowset = NewRowset("PK_TABLE_CATALOG", typeof(string), "PK_TABLE_SCHEMA", typeof(string),
				"PK_TABLE_NAME", typeof(string), "PK_COLUMN_NAME", typeof(string),
				"FK_TABLE_CATALOG", typeof(string), "FK_TABLE_SCHEMA", typeof(string),
				"FK_TABLE_NAME", typeof(string), "FK_COLUMN_NAME", typeof(string), "ORDINAL", typeof(int), "FK_NAME", typeof(string));
			foreach(DataRow tableRow in GetTableList(fkTable).Rows)
			{
				string tableName = (string)tableRow["name"];
				foreach(DataRow fk in Query("SELECT * FROM pragma_foreign_key_list(?) ORDER BY id, seq", tableName).Rows)
				{
					string referenced = (string)fk["table"];
					if(!Matches(pkTable, referenced))
					{
						continue;
					}
					int seq = Convert.ToInt32(fk["seq"]);
					object pkColumn = fk["to"];
					if(pkColumn == DBNull.Value)
					{
						DataTable keys = Query("SELECT name FROM pragma_table_info(?) WHERE pk = ?", referenced, seq + 1);
						pkColumn = keys.Rows.Count > 0 ? keys.Rows[0]["name"] : DBNull.Value;
					}
					rowset.Rows.Add(DBNull.Value, DBNull.Value, referenced, pkColumn, DBNull.Value, DBNull.Value,
						tableName, fk["from"], seq + 1, tableName + "_FK" + fk["id"]);
				}
			}
			return rowset;
		}
		#endregion
	}

	public sealed class OleDbTransaction : DbTransaction
	{
		private OleDbConnection _Connection;
		private SqliteTransaction _Transaction;

		internal OleDbTransaction(OleDbConnection connection, SqliteTransaction transaction)
		{
			_Connection = connection;
			_Transaction = transaction;
		}

		internal SqliteTransaction SqliteTransaction
		{
			get
			{
				return _Transaction;
			}
		}

		protected override DbConnection DbConnection
		{
			get
			{
				return _Connection;
			}
		}

		public override IsolationLevel IsolationLevel
		{
			get
			{
				return _Transaction.IsolationLevel;
			}
		}

		public override void Commit()
		{
			_Transaction.Commit();
		}

		public override void Rollback()
		{
			_Transaction.Rollback();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				_Transaction.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
