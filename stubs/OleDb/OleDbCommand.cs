// Stands in for the Jet provider of System.Data.OleDb, which Mono does not implement: commands,
// parameters and adapters of the DAL run on SQLite through Mono.Data.Sqlite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	/// <summary>
	/// OLE DB type codes as OleDbType numbers them: the DBTYPE codes, and 200-205 for the variable
	/// and long kinds.
	/// </summary>
	public enum OleDbType
	{
		Integer = 3,
		Single = 4,
		Double = 5,
		Currency = 6,
		Date = 7,
		Boolean = 11,
		Variant = 12,
		Decimal = 14,
		Guid = 72,
		Binary = 128,
		Char = 129,
		WChar = 130,
		Numeric = 131,
		VarChar = 200,
		LongVarChar = 201,
		VarWChar = 202,
		LongVarWChar = 203,
		LongVarBinary = 205
	}

	/// <summary>
	/// A SQL text command. '?' markers bind the parameters by position, as in OLE DB; the two
	/// Jet phrases SQLite lacks, "SELECT top N ..." and "select @@IDENTITY", are translated.
	/// </summary>
	public sealed class OleDbCommand : DbCommand
	{
		private static readonly Regex _Top = new Regex(@"^\s*SELECT\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
		private static readonly Regex _Identity = new Regex(@"^\s*select\s+@@IDENTITY\s*$", RegexOptions.IgnoreCase);

		private OleDbConnection _Connection;
		private OleDbTransaction _Transaction;
		private OleDbParameterCollection _Parameters = new OleDbParameterCollection();
		private string _CommandText = string.Empty;
		private int _CommandTimeout = 30;
		private CommandType _CommandType = CommandType.Text;
		private UpdateRowSource _UpdatedRowSource = UpdateRowSource.Both;
		private bool _DesignTimeVisible = true;

		/// <summary>
		/// Commands come only from OleDbConnection.CreateCommand in this stub, while
		/// System.Data.OleDb's OleDbCommand also has public constructors.
		/// </summary>
		internal OleDbCommand(OleDbConnection connection)
		{
			_Connection = connection;
		}

		public override string CommandText
		{
			get
			{
				return _CommandText;
			}
			set
			{
				_CommandText = value == null ? string.Empty : value;
			}
		}

		public override int CommandTimeout
		{
			get
			{
				return _CommandTimeout;
			}
			set
			{
				// A negative timeout is stored as given here, where OleDbCommand throws
				// ArgumentException.
				_CommandTimeout = value;
			}
		}

		public override CommandType CommandType
		{
			get
			{
				return _CommandType;
			}
			set
			{
				_CommandType = value;
			}
		}

		protected override DbConnection DbConnection
		{
			get
			{
				return _Connection;
			}
			set
			{
				_Connection = (OleDbConnection)value;
			}
		}

		public new OleDbTransaction Transaction
		{
			get
			{
				return _Transaction;
			}
			set
			{
				_Transaction = value;
			}
		}

		protected override DbTransaction DbTransaction
		{
			get
			{
				return _Transaction;
			}
			set
			{
				_Transaction = (OleDbTransaction)value;
			}
		}

		public new OleDbParameterCollection Parameters
		{
			get
			{
				return _Parameters;
			}
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get
			{
				return _Parameters;
			}
		}

		public override bool DesignTimeVisible
		{
			get
			{
				return _DesignTimeVisible;
			}
			set
			{
				_DesignTimeVisible = value;
			}
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get
			{
				return _UpdatedRowSource;
			}
			set
			{
				_UpdatedRowSource = value;
			}
		}

		public new OleDbParameter CreateParameter()
		{
			return new OleDbParameter();
		}

		protected override DbParameter CreateDbParameter()
		{
			return CreateParameter();
		}

		/// <summary>
		/// SQLite compiles each statement when it runs.
		/// </summary>
		public override void Prepare()
		{
		}

		/// <summary>
		/// Cancel does nothing in this stub, whereas OleDbCommand asks the provider to stop the
		/// running command.
		/// </summary>
		public override void Cancel()
		{
		}

		public override int ExecuteNonQuery()
		{
			using(SqliteCommand cmd = CreateSqliteCommand())
			{
				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Jet's @@IDENTITY is a Long, so the row id SQLite gives back comes as an int.
		/// </summary>
		public override object ExecuteScalar()
		{
			using(SqliteCommand cmd = CreateSqliteCommand())
			{
				object result = cmd.ExecuteScalar();
				if(_Identity.IsMatch(_CommandText) && result != null && result != DBNull.Value)
				{
					result = Convert.ToInt32(result);
				}
				return result;
			}
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			SqliteCommand cmd = CreateSqliteCommand();
			try
			{
				return new OleDbDataReader(cmd, cmd.ExecuteReader(behavior));
			}
			catch
			{
				cmd.Dispose();
				throw;
			}
		}

		private SqliteCommand CreateSqliteCommand()
		{
			if(_Connection == null || _Connection.State != ConnectionState.Open)
			{
				throw new InvalidOperationException("The command needs an open connection.");
			}
			string sql = _CommandText;
			Match top = _Top.Match(sql);
			if(top.Success)
			{
				sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
			}
			else if(_Identity.IsMatch(sql))
			{
				sql = "select last_insert_rowid()";
			}
			SqliteCommand cmd = _Connection.SqliteConnection.CreateCommand();
			cmd.CommandText = sql;
			cmd.CommandTimeout = _CommandTimeout;
			if(_Transaction != null)
			{
				cmd.Transaction = _Transaction.SqliteTransaction;
			}
			foreach(OleDbParameter param in _Parameters)
			{
				// Only Value is bound; OleDbType, Size and Direction are ignored, unlike OleDb,
				// which hands the value to the provider with the parameter's type.
				SqliteParameter bound = cmd.CreateParameter();
				bound.Value = param.Value == null ? DBNull.Value : param.Value;
				cmd.Parameters.Add(bound);
			}
			return cmd;
		}

		/// <summary>
		/// The OLE DB type of a declared SQLite column type such as "NVARCHAR(50)" or
		/// "DECIMAL(18,4)", with the length, precision and scale it gives. Jet has no 64-bit
		/// integer, so every integer type is a Long; a text without a length is a memo.
		/// </summary>
		internal static OleDbType TypeOfDeclaration(string declared, out int length, out int precision, out int scale)
		{
			length = precision = scale = 0;
			string name = declared.ToUpper().Trim();
			int bracket = name.IndexOf('(');
			if(bracket >= 0)
			{
				string[] sizes = name.Substring(bracket + 1).TrimEnd(')', ' ').Split(',');
				int.TryParse(sizes[0], out length);
				if(sizes.Length > 1)
				{
					int.TryParse(sizes[1], out scale);
				}
				name = name.Substring(0, bracket).Trim();
			}
			if(name.IndexOf("INT") >= 0)
			{
				length = 0;
				precision = 10;
				return OleDbType.Integer;
			}
			if(name.StartsWith("BOOL") || name == "BIT" || name == "YESNO")
			{
				return OleDbType.Boolean;
			}
			if(name.IndexOf("DATE") >= 0 || name.IndexOf("TIME") >= 0)
			{
				return OleDbType.Date;
			}
			if(name.IndexOf("GUID") >= 0 || name == "UNIQUEIDENTIFIER")
			{
				return OleDbType.Guid;
			}
			if(name.IndexOf("BLOB") >= 0 || name.IndexOf("BINARY") >= 0 || name.IndexOf("IMAGE") >= 0 || name.StartsWith("BYTE"))
			{
				return OleDbType.LongVarBinary;
			}
			if(name.IndexOf("DEC") >= 0 || name.IndexOf("NUM") >= 0)
			{
				precision = length > 0 ? length : 18;
				length = 0;
				return OleDbType.Numeric;
			}
			length = name.IndexOf("CHAR") >= 0 ? length : 0;
			if(name.IndexOf("MONEY") >= 0 || name.IndexOf("CURRENCY") >= 0)
			{
				precision = 19;
				return OleDbType.Currency;
			}
			if(name.IndexOf("REAL") >= 0 || name == "SINGLE")
			{
				precision = 7;
				return OleDbType.Single;
			}
			if(name.IndexOf("FLOA") >= 0 || name.IndexOf("DOUB") >= 0)
			{
				precision = 15;
				return OleDbType.Double;
			}
			if(name.Length == 0 || name == "OBJECT")
			{
				return OleDbType.Variant;
			}
			if(length == 0)
			{
				return OleDbType.LongVarWChar;
			}
			return name.StartsWith("CHAR") || name.StartsWith("NCHAR") ? OleDbType.WChar : OleDbType.VarWChar;
		}
	}

	/// <summary>
	/// SQLite's reader, whose schema table reports OLE DB type codes as ProviderType.
	/// </summary>
	internal sealed class OleDbDataReader : DbDataReader
	{
		private SqliteCommand _Command;
		private SqliteDataReader _Reader;

		internal OleDbDataReader(SqliteCommand command, SqliteDataReader reader)
		{
			_Command = command;
			_Reader = reader;
		}

		/// <summary>
		/// A result column without a declared type (an expression) is typed by its .NET type. Every
		/// text is a VarWChar; its ColumnSize tells a long one.
		/// </summary>
		public override DataTable GetSchemaTable()
		{
			DataTable schema = _Reader.GetSchemaTable();
			foreach(DataRow row in schema.Rows)
			{
				string declared = row["DataTypeName"] == DBNull.Value ? string.Empty : (string)row["DataTypeName"];
				if(declared.Length == 0 && row["DataType"] != DBNull.Value)
				{
					declared = ((Type)row["DataType"]).Name;
				}
				int size = Convert.ToInt32(row["ColumnSize"]);
				if(size > 0 && size < int.MaxValue)
				{
					declared += "(" + size + ")";
				}
				int length, precision, scale;
				OleDbType type = OleDbCommand.TypeOfDeclaration(declared, out length, out precision, out scale);
				row["ProviderType"] = (int)(type == OleDbType.LongVarWChar ? OleDbType.VarWChar : type);
			}
			return schema;
		}

		public override void Close()
		{
			_Reader.Close();
			_Command.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				Close();
			}
			base.Dispose(disposing);
		}

		public override int Depth { get { return _Reader.Depth; } }
		public override int FieldCount { get { return _Reader.FieldCount; } }
		public override bool HasRows { get { return _Reader.HasRows; } }
		public override bool IsClosed { get { return _Reader.IsClosed; } }
		public override int RecordsAffected { get { return _Reader.RecordsAffected; } }
		public override object this[int ordinal] { get { return _Reader[ordinal]; } }
		public override object this[string name] { get { return _Reader[name]; } }
		public override bool Read() { return _Reader.Read(); }
		public override bool NextResult() { return _Reader.NextResult(); }
		public override bool GetBoolean(int ordinal) { return _Reader.GetBoolean(ordinal); }
		public override byte GetByte(int ordinal) { return _Reader.GetByte(ordinal); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _Reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return _Reader.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _Reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override string GetDataTypeName(int ordinal) { return _Reader.GetDataTypeName(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return _Reader.GetDateTime(ordinal); }
		public override decimal GetDecimal(int ordinal) { return _Reader.GetDecimal(ordinal); }
		public override double GetDouble(int ordinal) { return _Reader.GetDouble(ordinal); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		public override Type GetFieldType(int ordinal) { return _Reader.GetFieldType(ordinal); }
		public override float GetFloat(int ordinal) { return _Reader.GetFloat(ordinal); }
		public override Guid GetGuid(int ordinal) { return _Reader.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return _Reader.GetInt16(ordinal); }
		public override int GetInt32(int ordinal) { return _Reader.GetInt32(ordinal); }
		public override long GetInt64(int ordinal) { return _Reader.GetInt64(ordinal); }
		public override string GetName(int ordinal) { return _Reader.GetName(ordinal); }
		public override int GetOrdinal(string name) { return _Reader.GetOrdinal(name); }
		public override string GetString(int ordinal) { return _Reader.GetString(ordinal); }
		public override object GetValue(int ordinal) { return _Reader.GetValue(ordinal); }
		public override int GetValues(object[] values) { return _Reader.GetValues(values); }
		public override bool IsDBNull(int ordinal) { return _Reader.IsDBNull(ordinal); }
	}

	/// <summary>
	/// A parameter; OleDbType says how OLE DB would bind the value, SQLite binds it by its own
	/// type. Without an explicit type a byte[] value is Binary and any other a string.
	/// </summary>
	public sealed class OleDbParameter : DbParameter
	{
		private OleDbType _OleDbType = OleDbType.VarWChar;
		private bool _OleDbTypeSet = false;
		private object _Value;
		private string _ParameterName = string.Empty;
		private string _SourceColumn = string.Empty;
		private DataRowVersion _SourceVersion = DataRowVersion.Current;
		private ParameterDirection _Direction = ParameterDirection.Input;
		private int _Size;
		private bool _IsNullable;
		private bool _SourceColumnNullMapping;

		public OleDbType OleDbType
		{
			get
			{
				// OleDbParameter in OleDb infers the type from any value, so an int gives Integer;
				// here only a byte[] is inferred, and every other value reports VarWChar.
				return _OleDbTypeSet ? _OleDbType : _Value is byte[] ? OleDbType.Binary : OleDbType.VarWChar;
			}
			set
			{
				_OleDbType = value;
				_OleDbTypeSet = true;
			}
		}

		public override DbType DbType
		{
			get
			{
				switch(OleDbType)
				{
					case OleDbType.Binary:
					case OleDbType.LongVarBinary: return DbType.Binary;
					case OleDbType.Integer: return DbType.Int32;
					case OleDbType.Double: return DbType.Double;
					case OleDbType.Decimal:
					case OleDbType.Numeric: return DbType.Decimal;
					case OleDbType.Date: return DbType.DateTime;
					case OleDbType.Boolean: return DbType.Boolean;
					case OleDbType.Guid: return DbType.Guid;
				}
				return DbType.String;
			}
			set
			{
				// Only Int32 and Binary map to their own type here, and every other DbType becomes
				// VarWChar, whereas OleDb maps each DbType to a matching OleDbType.
				OleDbType = value == DbType.Int32 ? OleDbType.Integer : value == DbType.Binary ? OleDbType.Binary : OleDbType.VarWChar;
			}
		}

		public override void ResetDbType()
		{
			_OleDbTypeSet = false;
		}

		public override object Value
		{
			get
			{
				return _Value;
			}
			set
			{
				_Value = value;
			}
		}

		public override string ParameterName
		{
			get
			{
				return _ParameterName;
			}
			set
			{
				_ParameterName = value == null ? string.Empty : value;
			}
		}

		public override string SourceColumn
		{
			get
			{
				return _SourceColumn;
			}
			set
			{
				_SourceColumn = value == null ? string.Empty : value;
			}
		}

		public override DataRowVersion SourceVersion
		{
			get
			{
				return _SourceVersion;
			}
			set
			{
				_SourceVersion = value;
			}
		}

		public override ParameterDirection Direction
		{
			get
			{
				return _Direction;
			}
			set
			{
				_Direction = value;
			}
		}

		public override int Size
		{
			get
			{
				return _Size;
			}
			set
			{
				_Size = value;
			}
		}

		public override bool IsNullable
		{
			get
			{
				return _IsNullable;
			}
			set
			{
				_IsNullable = value;
			}
		}

		public override bool SourceColumnNullMapping
		{
			get
			{
				return _SourceColumnNullMapping;
			}
			set
			{
				_SourceColumnNullMapping = value;
			}
		}
	}

	/// <summary>
	/// The parameters of a command, in the order of its '?' markers.
	/// </summary>
	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private List<OleDbParameter> _Items = new List<OleDbParameter>();

		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			OleDbParameter param = new OleDbParameter();
			param.ParameterName = parameterName;
			param.Value = value;
			Add(param);
			return param;
		}

		public override int Add(object value)
		{
			_Items.Add((OleDbParameter)value);
			return _Items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach(object value in values)
			{
				Add(value);
			}
		}

		public override void Clear() { _Items.Clear(); }
		public override bool Contains(object value) { return _Items.Contains((OleDbParameter)value); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)_Items).CopyTo(array, index); }
		public override int Count { get { return _Items.Count; } }
		public override IEnumerator GetEnumerator() { return _Items.GetEnumerator(); }
		public override int IndexOf(object value) { return _Items.IndexOf((OleDbParameter)value); }
		public override int IndexOf(string parameterName) { return _Items.FindIndex(delegate(OleDbParameter p) { return p.ParameterName == parameterName; }); }
		public override void Insert(int index, object value) { _Items.Insert(index, (OleDbParameter)value); }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override object SyncRoot { get { return _Items; } }
		public override void Remove(object value) { _Items.Remove((OleDbParameter)value); }
		public override void RemoveAt(int index) { _Items.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
		protected override DbParameter GetParameter(int index) { return _Items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return _Items[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { _Items[index] = (OleDbParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { _Items[IndexOf(parameterName)] = (OleDbParameter)value; }
	}

	/// <summary>
	/// Fill, FillSchema and Update come from DbDataAdapter; Update binds each row's values
	/// through the parameters' SourceColumn.
	/// </summary>
	public sealed class OleDbDataAdapter : DbDataAdapter
	{
		public OleDbDataAdapter()
		{
		}

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}
	}
}
