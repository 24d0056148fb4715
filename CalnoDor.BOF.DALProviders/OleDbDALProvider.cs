using System;
using System.Data;
using System.Collections;
using System.Data.OleDb;
using System.Data.Common;
using System.Threading;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Remoting.Messaging;
using CalnoDor.BOF.Classes;

namespace CalnoDor.BOF.DALProviders
{
	/// <summary>
	/// Represents a provider class to perform data operations using OleDb provider.
	/// </summary>
	[Serializable]
	public class OleDbDALProvider:  MarshalByRefObject, IDALProvider, IDisposable
	{

		private IBOFService _Service = null; 
		private OleDbTableMasterDAL _TableMasterDAL;
		private OleDbBusinessObjectDAL _BusinessObjectDAL;
		private int _CommandTimeout = 30;
		private bool _ConnectionPooling = false;
		private bool _Authorized = false;
		private AutoIncrementManager _AutoIncrementManager = null;
		/// <summary>
		/// Holds one ConnectionPoolItem per thread, keyed by Thread.CurrentThread.GetHashCode(), so
		/// each thread keeps its own connection, transaction and nesting count.
		/// </summary>
		private Hashtable _ConnectionPool;
		private string _RepositoryTablesSchema = string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		public OleDbDALProvider()
		{
			_TableMasterDAL = new BOF.DALProviders.OleDbTableMasterDAL(this);
			_BusinessObjectDAL = new BOF.DALProviders.OleDbBusinessObjectDAL(this);
			_AutoIncrementManager = new AutoIncrementManager(this);
			_ConnectionPool = new Hashtable();
			disposed = false;
		}

		/// <summary>
		/// Points to the transaction object of current processing thread
		/// </summary>
		public OleDbTransaction Transaction
		{
			get
			{
				return _Transaction;
			}
		}

		public OleDbCommand CreateCommand()
		{
			OleDbCommand oleDbCommand;
			// In pooling mode a command outside a transaction gets a new connection that is opened
			// here and never stored in the pool. Inside a transaction it must use the thread's
			// connection, which holds the transaction.
			if (_ConnectionPooling)
			{
				if (_Transaction != null)
				{
					oleDbCommand = _Connection.CreateCommand();
					oleDbCommand.CommandTimeout = _CommandTimeout;
					oleDbCommand.Transaction = _Transaction;
				}
				else
				{
					OleDbConnection oleConn = new OleDbConnection();
					oleConn.ConnectionString = ConnectionString;
					oleConn.Open();
					oleDbCommand = oleConn.CreateCommand();
					oleDbCommand.CommandTimeout = _CommandTimeout;
				}
			}
			else
			{
				// In non-pooling mode the thread's connection is reused and reopened if it has
				// closed or broken.
				if (_Connection.State == ConnectionState.Broken ||
					_Connection.State == ConnectionState.Closed)
				{
					_Connection.Open();
				}
				oleDbCommand = _Connection.CreateCommand();
				oleDbCommand.CommandTimeout = _CommandTimeout;
				if (_Transaction != null)
				    oleDbCommand.Transaction = _Transaction;
			}
 
			return oleDbCommand;
		}

		public AutoIncrementManager AutoIncrementManager
		{
			get
			{
				return _AutoIncrementManager;
			}
		}

		/// <summary>
		/// In pooling mode a command outside a transaction runs on a connection of its own, made by
		/// CreateCommand; it is closed once the command has run.
		/// </summary>
		private void CloseOwnConnection(IDbCommand cmd)
		{
			if(_ConnectionPooling && cmd.Transaction == null)
			{
				cmd.Connection.Close();
			}
		}

		private void CheckCreatePoolForThreadID()
		{			
			lock(_ConnectionPool.SyncRoot)
			{
				if(!_ConnectionPool.ContainsKey(Thread.CurrentThread.GetHashCode()))
				{
					_ConnectionPool.Add(Thread.CurrentThread.GetHashCode(), new ConnectionPoolItem());
				}
			}
		}

		private void RemovePoolForThreadID()
		{
			lock(_ConnectionPool.SyncRoot)
			{
				if(_ConnectionPool.ContainsKey(Thread.CurrentThread.GetHashCode()))
				{
					_ConnectionPool.Remove(Thread.CurrentThread.GetHashCode());
				}
			}

		}

		/// <summary>
		/// Each thread gets its own connection, found by the current thread's hash code. The getter
		/// creates that connection on first use with the current ConnectionString but does not open
		/// it.
		/// </summary>
		private OleDbConnection _Connection
		{
			get
			{
				CheckCreatePoolForThreadID();
				if((_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).Connection == null)
				{ 
					(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).Connection = new OleDbConnection();
					(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).Connection.ConnectionString = this.ConnectionString;
				}
				return 	(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).Connection;
			}
			// Assigning null closes the thread's open connection and removes its whole entry, so
			// the thread's transaction and nesting count are dropped with it.
			set
			{
				if(value!=null)
				{
					CheckCreatePoolForThreadID();
					(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).Connection = value;
				}
				else
				{
					if(_Connection != null && _Connection.State == ConnectionState.Open)
					{
						_Connection.Close();
					}
					RemovePoolForThreadID();
				}

			}
		}

		private OleDbTransaction _Transaction
		{
			get
			{
				if(!_ConnectionPool.ContainsKey(Thread.CurrentThread.GetHashCode()))
				{
					return null;
				}
				return 	(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).Transaction;
			}
			set
			{
				CheckCreatePoolForThreadID();
				(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).Transaction = value;
			}	
		}
		
		private int _StartTransactionCount
		{
			get
			{
				if(!_ConnectionPool.ContainsKey(Thread.CurrentThread.GetHashCode()))
				{
					return 0;
				}
				return 	(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).StartTransactionCount;
			}
			set
			{
				CheckCreatePoolForThreadID();
				(_ConnectionPool[Thread.CurrentThread.GetHashCode()] as ConnectionPoolItem).StartTransactionCount = value; 
			}	
		}

		/// <summary>
		/// Points to the BOFService object which starts the DAL provider instance 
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
	
		private string _DatabaseName;
		/// <summary>
		/// Gets/sets the current database's name
		/// </summary>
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

		/// <summary>
		/// Creates an OleDbCommand object and returns as an IDbCommand object.
		/// </summary>
		/// <returns>A System.Data.OleDbCommand object typed as a System.Data.IDbCommand object</returns>
		public IDbCommand GetCommand()
		{
			return (IDbCommand)CreateCommand();
		}

		/// <summary>
		/// Creates and returns an OleDbDataAdapter object as an IDbDataAdapter object
		/// </summary>
		/// <returns>A System.Data.OleDbDataAdapter object as an System.Data.IDbDataAdapter object</returns>
		public IDbDataAdapter CreateDataAdapter()
		{
			return new OleDbDataAdapter();
		}

		/// <summary>
		/// Executes a SQL statement and returns the first column of the first record in the resultset
		/// </summary>
		/// <param name="statement">SQL statement</param>
		/// <param name="parameters">SQL parameters</param>
		/// <returns></returns>
		public object ExecuteScalar(string statement, params object[] parameters)
		{
			OleDbCommand cmd = this.CreateCommand();
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = statement;
			this.CreateCommandParameters(cmd, parameters);
			try
			{
				return cmd.ExecuteScalar();
			}
			finally
			{
				CloseOwnConnection(cmd);
			}
		}

		/// <summary>
		/// Executes a SQL query and returns the first column of the first record in the resultset
		/// </summary>
		/// <param name="cmd">An object which implements the IDbCommand interface</param>
		/// <returns></returns>
		public object ExecuteScalar(IDbCommand cmd)
		{
			// Binary parameters are switched to OleDbType.Binary before running. Every parameter
			// must be an OleDbParameter, or the cast gives null.
			foreach(IDbDataParameter param in cmd.Parameters)
			{
				if(param.DbType == DbType.Binary)
				{
					(param as OleDbParameter).OleDbType = OleDbType.Binary;
				}
			}
			return cmd.ExecuteScalar();
		}

		/// <summary>
		/// Executes a SQL data action such as Insert, Update and Delete, and returns nothing
		/// </summary>
		/// <param name="statement">SQL statement</param>
		/// <param name="parameters">SQL parameters</param>
		public void ExecuteNonQuery(string statement, params object[] parameters)
		{
			OleDbCommand cmd = this.CreateCommand();
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = statement;
			this.CreateCommandParameters(cmd, parameters);
			try
			{
				cmd.ExecuteNonQuery();
			}
			finally
			{
				CloseOwnConnection(cmd);
			}
		}

		/// <summary>
		/// Executes a SQL data action such as Insert, Update and Delete, and returns nothing
		/// </summary>
		/// <param name="cmd">An object which implements the IDbCommand interface</param>
		public void ExecuteNonQuery(IDbCommand cmd)
		{
			foreach(IDbDataParameter param in cmd.Parameters)
			{
				if(param.DbType == DbType.Binary)
				{
					(param as OleDbParameter).OleDbType = OleDbType.Binary;
				}
			}
			cmd.ExecuteNonQuery();
		}


		/// <summary>
		/// Executes a SQL statement and returns a DataSet object populated with the resultset
		/// </summary>
		/// <param name="statement">SQL statement</param>
		/// <param name="parameters">SQL parameters</param>
		/// <returns>DataSet object populated by the resultset</returns>
		public DataSet ExecuteDataSet(string statement, params object[] parameters)
		{
			OleDbCommand cmd = this.CreateCommand();
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = statement;
			this.CreateCommandParameters(cmd, parameters);
			OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);
			DataSet ds = new DataSet();
			try
			{
				adapter.Fill(ds);
			}
			finally
			{
				CloseOwnConnection(cmd);
			}
			return ds;
		}

		/// <summary>
		/// Executes a SQL statement and returns a DataSet object populated with the resultset
		/// </summary>
		/// <param name="cmd">An object which implements the IDbCommand interface</param>
		/// <returns></returns>
		public DataSet ExecuteDataSet(IDbCommand cmd)
		{
			foreach(IDbDataParameter param in cmd.Parameters)
			{
				if(param.DbType == DbType.Binary)
				{
					(param as OleDbParameter).OleDbType = OleDbType.Binary;
				}
			}
			OleDbDataAdapter da = new OleDbDataAdapter(cmd as OleDbCommand);
			DataSet ds = new DataSet();
			da.Fill(ds);
			return ds;
		}

		/// <summary>
		/// A helper function to create a list of parameters for an OleDbCommand object
		/// </summary>
		/// <param name="cmd">The command object which parameters will be created</param>
		/// <param name="parameters">Parameter values</param>
		public void CreateCommandParameters(IDbCommand cmd, object[] parameters)
		{
			if(parameters!=null)
			{
				// Parameters are named @p0, @p1, and so on. With OLE DB text commands the values
				// bind by position, so their order must match the placeholders.
				for(int i=0; i< parameters.Length; i++)
				{
					// The parameter type comes from each value's runtime type, so a null element
					// throws here.
					OleDbParameter param = OleDbBusinessObjectDAL.GetParameterFromDataType(FieldMaster.GetFieldDataType(parameters[i].GetType()), (OleDbCommand)cmd);
					param.ParameterName = "@p" + i.ToString();
					param.Value = parameters[i];
					if(param.DbType == DbType.Binary)
					{
						param.OleDbType = OleDbType.Binary;
					}
					cmd.Parameters.Add(param) ;

				}
			} 
			
		}

		/// <summary>
		/// Gets/sets the connection pooling mode
		/// </summary>
		public bool ConnectionPooling
		{
			get {return _ConnectionPooling;}
			set
			{
				_ConnectionPooling = value;
				// Turning pooling on outside a transaction releases the thread's connection.
				// Turning it off reopens the connection only after a successful Connect.
				if(value)
				{
					if(_Transaction == null)
					{
						_Connection = null;
					}
				}
				else
				{
					if(_Authorized && (_Connection.State == ConnectionState.Closed ||
						_Connection.State == ConnectionState.Broken))
					{
						_Connection.Open();
					}

				}
			}
		}

		/// <summary>
		/// Starts a new transaction
		/// </summary>
		public  void StartTransaction()
		{
			lock(this)
			{
				// Transactions nest by counting. Only the outermost call begins a real
				// transaction, and inner calls only raise the count.
				if(_Transaction == null)
				{
					// In pooling mode the connection is opened here. Otherwise it is expected to
					// be open already, as BeginTransaction needs an open connection.
					if(_ConnectionPooling)
					{
						if(_Connection.State == ConnectionState.Broken||
							_Connection.State == ConnectionState.Closed)
						{
							_Connection.Open();
						}
					}
					_Transaction = _Connection.BeginTransaction();
				}
				_StartTransactionCount++;
			}
		}


		/// <summary>
		/// Points to the Table Meta Data Object Provider component (a MarshalByRefObject)
		/// </summary>
		public ITableMasterDAL TableMasterDAL
		{
			get 
			{
				return _TableMasterDAL;
			}
		}

		/// <summary>
		/// Disconnects from current database without releasing database objects
		/// </summary>
		public void Disconnect()
		{
			// Rollback errors are ignored so that disconnecting always goes on to close the
			// connection.
			if(_Transaction != null)
			{
				try
				{
					_Transaction.Rollback();
				} 
				catch
				{}
			}
			_Transaction = null;
			_StartTransactionCount = 0;

			if(_Connection.State != ConnectionState.Closed)
			{
				_Connection.Close();
			}
			if(ConnectionPooling)
			{

				_Connection = null;

			}
			_Authorized = false;
		}


		/// <summary>
		/// Returns the connection string
		/// </summary>
		public string ConnectionString
		{
			// Reading this property also sets _DatabaseType and _UserID, and the Oracle check in
			// GetProviderType can throw. The setter ignores its value.
			get
			{
				SecurityInfo info = this.Service.SecurityInformation;

				OleDbConnectionString connStr = new OleDbConnectionString(this.Service.Configuration.ConnectionString);
				_DatabaseType = GetProviderType(connStr);
				string connectionString;
				// When the framework supplies authorization, any credentials already in the
				// configured string are stripped and replaced.
				if(info.AuthorizationType != AuthorizationType.None)
				{
					connectionString = connStr.RemoveKeyValuePairs(
						this.Service.Configuration.ConnectionString.ToCharArray(),
						"integrated security", "user id", "password", "pwd");
					if(info.AuthorizationType == AuthorizationType.Windows)
					{
						// With Windows authorization, Access gets the Admin user id and every
						// other provider gets SSPI integrated security.
						if(_DatabaseType == DatabaseType.Access)
						{
							connectionString += "; user id = Admin";
						}
						else
						{
							connectionString += "; Integrated security = SSPI";
						}
					}
					else
					{
						// DbConnectionStringBuilder quotes the user name and password, so
						// characters such as ';' in them do not split the string. The password is
						// added only when it is not empty.
						DbConnectionStringBuilder credentials = new DbConnectionStringBuilder();
						credentials["User ID"] = info.UserName;
						if(info.Password.Length > 0)
						{
							credentials["password"] = info.Password;
						}
						connectionString += ";" + credentials.ConnectionString;
					}

					_UserID = info.UserName;
				}
				else 
				{
					_UserID = connStr["user id"];
					connectionString = this.Service.Configuration.ConnectionString;
				}

				return connectionString;
			}
			set
			{
			}
		}
	

		/// <summary>
		/// Commits the current transaction and release allocated resources
		/// </summary>
		public  void CommitTransaction()
		{
			if(_Transaction != null)
			{
				lock(this)
				{
					// Only the call that brings the count to zero commits. For example, Start,
					// Start, Commit, Commit commits once, on the second Commit.
					if(_StartTransactionCount > 0)
					{
						_StartTransactionCount--;
					}
					if(_StartTransactionCount == 0)
					{
						_Transaction.Commit();
						_Transaction = null;
						// In pooling mode the thread's connection is released once the outermost
						// transaction ends.
						if(_ConnectionPooling)
						{
							_Connection = null;
						}
					}
				}
			}

		}
	

		
		/// <summary>
		/// Connects to the database using new security information
		/// </summary>
		/// <param name="securityInfo">Security information</param>
		public void Connect( SecurityInfo securityInfo)
		{
			if(_Connection.State == ConnectionState.Broken ||
				_Connection.State == ConnectionState.Closed)
			{
				_Connection.ConnectionString= ConnectionString;
				_Connection.Open();
				_ServerVersion = _Connection.ServerVersion;
				// With pooling, the connection is released right after the server version is read.
				// The Database read below then goes through the getter, which creates a fresh,
				// unopened connection for this thread.
				if(_ConnectionPooling)
				_Connection = null;
				_Transaction = null;
				_Authorized = true;
				_DatabaseName = _Connection.Database;
			}
			
		}

		internal DatabaseType GetProviderType(OleDbConnectionString connectionString)
		{
			
			// Matching ignores case. MSDAORA is refused with a localized message, while OraOLEDB
			// is accepted as Oracle, and unknown providers give Other.
			string provider = connectionString["provider"].ToLower();
			if(provider.StartsWith("sqloledb") ||
				"microsoft ole db provider for sql server" == provider ||
				provider.StartsWith("sqlncli"))
			{
				return DatabaseType.MSSQL;
			}
			else if(provider.StartsWith("microsoft.jet"))
			{
				return DatabaseType.Access;
			}
			else if("msdaora" == provider ||
				provider.StartsWith("msdaora.") ||
				"microsoft ole db provider for oracle" == provider)
			{
				Exception ex = new NotSupportedException(this.Service.NLSManager["err_msdaora"]);
				throw ex;

			}
			else if(provider.StartsWith("oraoledb"))
			{
				return DatabaseType.Oracle;
			}
			return DatabaseType.Other;
		}

		internal DatabaseType _DatabaseType;
		internal DatabaseType DatabaseType
		{
			get { return _DatabaseType;}
		}
		/// <summary>
		/// Rolls back the current transaction and release allocated resources
		/// </summary>
		public void RollbackTransaction()
		{
			if(_Transaction != null)
			{
				// A rollback at any depth rolls back the whole nested transaction and resets the
				// count to 0. Outer Commit calls that follow then find no transaction.
				_StartTransactionCount = 0;
				_Transaction.Rollback();
				_Transaction = null;
				if(_ConnectionPooling)
				{
					_Connection = null;
				}
			}

		}


		/// <summary>
		/// Points to the BusinessObjectDAL provider object of current processing thread
		/// </summary>
		public IBusinessObjectDAL BusinessObjectDAL
		{
			get
			{
				return _BusinessObjectDAL;
			}
		}

		/// <summary>
		/// Points to OleDbConnection object of current thread
		/// </summary>
		public IDbConnection Connection
		{
			get
			{
				return _Connection;
			}
		}


		/// <summary>
		/// Gets the version of remote server
		/// </summary>
		private string _ServerVersion;

		private string _UserID;
		/// <summary>
		/// Gets the server version of current database
		/// </summary>
		public string ServerVersion
		{
			get
			{
				string ConnectionType;
				switch(_DatabaseType)
				{
					case DatabaseType.MSSQL:
						ConnectionType = "Microsoft SQL Server ";
						break;
					case DatabaseType.Oracle:
						ConnectionType = "Oracle ";
						break;
					case DatabaseType.Access:
						ConnectionType = "Microsoft Access ";
						break;
					default:
						ConnectionType = "Unknown SQL server ";
						break;
				}
				return ConnectionType + _ServerVersion;
			}
		}

		/// <summary>
		/// Gets/sets a number of seconds that the DAL provider waits while attempting to 
		/// execute a statement before terminating the attempt and generating an error
		/// </summary>
		public int CommandTimeout
		{
			get
			{
				return _CommandTimeout;
			}
			set
			{
				_CommandTimeout = value;
			}
		}

		/// <summary>
		/// Returns a meta data information from database server using schema guid and restriction values
		/// </summary>
		/// <param name="schema">Schema Guid</param>
		/// <param name="restrictions">Restriction set</param>
		/// <returns>A System.Data.DataTable object</returns>
		public DataTable GetSchemaTable(Guid schema, object[] restrictions)
		{
			return GetSchemaTable(DatabaseName, schema, restrictions);
		}

		/// <summary>
		/// Returns a meta data information from database server using schema guid and restriction values
		/// </summary>
		/// <param name="catalog">Database name</param>
		/// <param name="schema">Schema Guid</param>
		/// <param name="restrictions">Restriction set</param>
		/// <returns>A System.Data.DataTable object</returns>
		public DataTable GetSchemaTable(string catalog, Guid schema, object[] restrictions)
		{
			OleDbConnection conn = (OleDbConnection)this.Connection;
			if(conn.State == ConnectionState.Closed || conn.State == ConnectionState.Broken)
			{
				conn.Open();
			}
			try
			{
				if(DatabaseName != catalog)
				{
					conn.ChangeDatabase(catalog);
					
				}
				DataTable dt = conn.GetOleDbSchemaTable(schema, restrictions);
				// For SQL Server column queries restricted down to a table name, sp_help is run to
				// find the identity column, and bit 16384 is set in that column's COLUMN_FLAGS.
				if(schema == DALSchemaGuid.Columns && DatabaseType == DatabaseType.MSSQL 
					&& restrictions.Length > 2)
				{
					IDbCommand cmd = conn.CreateCommand();
					cmd.Transaction = _Transaction;
					cmd.CommandType = CommandType.Text;
					// Each part is bracket-quoted, then single quotes are doubled because the
					// whole name is passed as a string literal.
					cmd.CommandText = "exec sp_help '" + (GetQuotedIdentifier((string)restrictions[0]) +
						"." + GetQuotedIdentifier((string)restrictions[1]) +
						"." + GetQuotedIdentifier((string)restrictions[2])).Replace("'", "''") + "'";
					IDbDataAdapter da = CreateDataAdapter();
					da.SelectCommand = cmd;
					DataSet ds = new DataSet();
					da.Fill(ds);
					// The third sp_help result set is the one carrying the Identity and Seed
					// columns read below.
					foreach(DataRow dr in ds.Tables[2].Rows)
					{
						if(dr["Seed"] != DBNull.Value && dr["SEED"] != null)
						{
							string identity = (string)dr["Identity"];
							for(int i=0; i<dt.Rows.Count; i++)
							{
								if(dt.Rows[i]["COLUMN_NAME"].ToString() == identity)
								{
									dt.Rows[i]["COLUMN_FLAGS"] = Convert.ToInt32(dt.Rows[i]["COLUMN_FLAGS"]) | (int)DBCOLUMNFLAGSENUM.DBCOLUMNFLAGS_IDENTITY;
									break;
								}
							}
						}
					}
				}
				return dt;
			}
			finally
			{
				// The original database is restored even when the query fails. In pooling mode the
				// thread's connection is then released, unless a transaction still holds it.
				if(DatabaseName != catalog)
				{
					conn.ChangeDatabase(DatabaseName);
				}
				if(_ConnectionPooling && _Transaction == null)
				{
					_Connection = null;
				}
			}
		}

		/// <summary>
		/// Wraps a name in square brackets unless it already has them. For example, "dbo" becomes
		/// "[dbo]", "[dbo]" is unchanged, and "dbo]" becomes "[dbo]".
		/// </summary>
		private string GetQuotedIdentifier(string ident)
		{
			string id;
			if(ident.IndexOf('[') == 0)
			{
				id = ident;
			}
			else
			{
				id = "[" + ident;
			}
			if(ident.IndexOf(']') != ident.Length - 1)
			{
				id += "]";
			}
			return id;
		}


		/// <summary>
		/// Verifies the existence of a table in current database
		/// </summary>
		/// <param name="tableName">Table name</param>
		/// <returns>True if table exists or False, if table does not exist</returns>
		public bool TableExists(string tableName)
		{
			bool result = false;
			// Running inside a transaction makes the check use the thread's own connection, even
			// in pooling mode.
			this.StartTransaction();
			try
			{
				IDbCommand cmd = this.GetCommand();
				// WHERE 1<>1 returns no rows, so only the table's existence is tested. Any error,
				// not only a missing table, counts as absent.
				cmd.CommandText = "SELECT * FROM " + tableName + " WHERE 1<>1";
				cmd.CommandType = CommandType.Text;
				try
				{
					cmd.ExecuteNonQuery();
					result = true;
				}
				catch
				{
					result = false;
				}
				this.CommitTransaction();
			}
			catch(Exception e)
			{
				this.RollbackTransaction();
				throw e;
			}
			return result;
		}

		/// <summary>
		/// Verifies the existence of the repository in current database
		/// </summary>
		/// <returns></returns>
		public bool RepositoryExists()
		{
			// Every listed table must exist for the repository to count as present.
			bool result= true;
			StringCollection colTables = new StringCollection();
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__INCREMENTS");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__OBJECT_PERMISSIONS");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__SYSTEM_USER_ROLES");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__SYSTEM_USERS");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__FIELD_MASTER");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__SUBROUTINE");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__OBJECT_EXPLORER");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__CUBE_TABLE_FIELDS");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__CUBE_LINKED_TABLES");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__CUBE_TABLES");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__CUBE_MASTER");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__CLASS_MASTER");
			colTables.Add(Repository.ObjectSpacesRepository.GetRepositorySchemaPrefix() + "BOF__INCREMENTS");
			foreach(string tbl in colTables)
			{
				result &= this.TableExists(tbl);
			}
			return result;
 
		}

		/// <summary>
		/// Separates SQL commands from an SQL script
		/// </summary>
		/// <param name="script">The input database script</param>
		/// <returns>A collection of SQL commands</returns>
		private StringCollection PrepareSQLCommandsFromScript(string script)
		{
			StringCollection sqlCommands = new StringCollection();
			StringReader reader = new StringReader(script);
			string line = reader.ReadLine();
			string sql = "";
			while (  line!= null)
			{
				string text = line.Trim();
				if(!text.StartsWith("/*"))
				{

					// A GO line ends a batch and is not itself sent. Two GO lines in a row add an
					// empty command.
					if(text.ToUpper() == "GO")
					{
						sqlCommands.Add(sql);
						sql = string.Empty;
					}
					else if(text.EndsWith(";"))
					{
				
						sql = sql + "\r\n" + line;
						if(this.DatabaseType == DatabaseType.Oracle)
						{
							sql = sql.TrimEnd();
							sql = sql.Remove(sql.Length-1, 1);
						}
					
						sqlCommands.Add(sql);
						sql = string.Empty;
					}
					else
					{
						sql = sql + "\r\n" + line;
					}

 				}
 				line = reader.ReadLine();
			}
			// Text after the last GO or ';' is never added to the result.
			reader.Close();
			return sqlCommands;
		}



		/// <summary>
		/// Executes an input script in current database
		/// </summary>
		/// <param name="script">The database script</param>
		/// <param name="results">A collection of SQL commands and results</param>
		/// <returns></returns>
		public bool ExecuteScript(string script, out StringCollection results)
		{
			bool result = true;
			this.StartTransaction();
			try
			{
				StringCollection colSqlCommand = this.PrepareSQLCommandsFromScript(script);
				results = new StringCollection();

				for(int i = 0; i< colSqlCommand.Count; i++)
				{

					// A failing command is logged and the rest still run. The shared transaction
					// is committed even when some commands failed, and the method then returns
					// false.
					try
					{
						IDbCommand cmd = this.GetCommand();
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = colSqlCommand[i];
						// The log gets each command's text followed by a success or error line.
						results.Add(colSqlCommand[i]);
						cmd.ExecuteNonQuery();
						results.Add("\r\n------ Executed successfully -------\r\n");
					}
					catch(Exception e)
					{
						result = false;
						results.Add("\r\n------ Error -------\r\n");
						results.Add(e.Message + "\r\n");
					}
				}
				this.CommitTransaction();	
				return result;
			}
			catch(Exception e)
			{
				this.RollbackTransaction();
				throw e;
			}
		}


		/// <summary>
		/// Executes a database script in a text file
		/// </summary>
		/// <param name="scriptFileName">The name of the database script file</param>
		/// <param name="results">A collection of SQL commands and results</param>
		/// <returns>True for sucessful execution, False when there was at least 1 script error</returns>
		public  bool ExecuteScriptFromFile(string scriptFileName, out StringCollection results)
		{
			using(StreamReader reader = new StreamReader(scriptFileName))
			{
				string script = reader.ReadToEnd();
				reader.Close();
				return this.ExecuteScript(script, out results);
			}
		}
		
		/// <summary>
		/// Creates repository physical objects in current database.
		/// </summary>
		/// <returns></returns>
		public StringCollection CreateRepositoryObjects()
		{
			try
			{
				string repositoryScriptFile = string.Empty;
				switch (this._DatabaseType)
				{
					case DALProviders.DatabaseType.Oracle:
						repositoryScriptFile = @"Repository\BOFRepository_Oracle.sql";
						break;
					case DALProviders.DatabaseType.MSSQL:
						repositoryScriptFile = @"Repository\BOFRepository_MSSQL.sql";
						break;
					case DALProviders.DatabaseType.Access:
						repositoryScriptFile = @"Repository\BOFRepository_MSAccess2000.sql";
						break;
					case DALProviders.DatabaseType.Interbase:
						repositoryScriptFile = @"Repository\BOFRepository_Firebird.sql";
						break;
					case DALProviders.DatabaseType.Other:
						NotSupportedException ex = new NotSupportedException("This database server is not supported by current DAL provider yet");
						throw ex;
				}

				// Script paths are resolved against the application's base directory. The script's
				// success flag is not returned, only its log.
				repositoryScriptFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, repositoryScriptFile);
				StringCollection results;
				this.ExecuteScriptFromFile(repositoryScriptFile, out results);
				return results;
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Gets the version of the current repository
		/// </summary>
		public int RepositoryVersion
		{
			get
			{
				try
				{
					// Any failure reading the version, including a missing properties table, is
					// read as version 1.
					return int.Parse(this.ExecuteScalar(
						"SELECT PROPERTY_VALUE FROM BOF__REPOSITORY_PROPERTIES WHERE PROPERTY_NAME = 'RepositoryVersion'").ToString());
				}
				catch
				{
					return 1;
				}
			}
		}

		/// <summary>
		/// Upgrades the current repository to the latest version if its current version is lower
		/// </summary>
		/// <param name="results"></param>
		/// <returns></returns>
		public bool UpgradeRepository(out StringCollection results)
		{
			try
			{
				string repositoryScriptFile = string.Empty;
				bool result = true;
				results = null;
				if(this.RepositoryVersion < 2)
				{
					switch (this._DatabaseType)
					{
						case DatabaseType.Oracle:
							repositoryScriptFile = @"Repository\UpdateRepository2_Oracle.sql";
							break;
						case DatabaseType.MSSQL:
							repositoryScriptFile = @"Repository\UpdateRepository2_MSSQL.sql";
							break;
						case DatabaseType.Access:
							repositoryScriptFile = @"Repository\UpdateRepository2_MSAccess2000.sql";
							break;
						case DatabaseType.Interbase:
							repositoryScriptFile = @"Repository\UpdateRepository2_Firebird.sql";
							break;
						case DatabaseType.Other:
							NotSupportedException ex = new NotSupportedException("This database server is not supported by current DAL provider yet");
							throw ex;
					}


					repositoryScriptFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, repositoryScriptFile);
					result = this.ExecuteScriptFromFile(repositoryScriptFile, out results);
				}
				// The version is read again after the version-2 upgrade script, so a repository that was at
				// version 1 can go through both upgrades in one call.
				if(this.RepositoryVersion < 3)
				{
					switch (this._DatabaseType)
					{
						case DatabaseType.Oracle:
							repositoryScriptFile = @"Repository\UpdateRepository3_Oracle.sql";
							break;
						case DatabaseType.MSSQL:
							repositoryScriptFile = @"Repository\UpdateRepository3_MSSQL.sql";
							break;
						case DatabaseType.Access:
							repositoryScriptFile = @"Repository\UpdateRepository3_MSAccess2000.sql";
							break;
						case DatabaseType.Interbase:
							repositoryScriptFile = @"Repository\UpdateRepository3_Firebird.sql";
							break;
						case DatabaseType.Other:
							NotSupportedException ex = new NotSupportedException("This database server is not supported by current DAL provider yet");
							throw ex;
					}

					repositoryScriptFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, repositoryScriptFile);
					result = this.ExecuteScriptFromFile(repositoryScriptFile, out results);
				}
				// The result and log reflect only the last script run. If no upgrade was needed,
				// the result is true and the log is null.
				return result;
			}
			catch
			{
				results = null;
				return false;
			}
		}

		#region IDisposable Members
		bool disposed = false;

		/// <summary>
		/// Disposes allocated resources used by current object
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Take yourself off the Finalization queue
			// to prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// Every thread's transaction is rolled back and its connection closed. In
					// pooling mode the connection reference is cleared before the Dispose call, so
					// such connections are only closed.
					foreach(ConnectionPoolItem item in _ConnectionPool.Values)
					{
						if(item.Transaction != null)
						{
							try
							{
								item.Transaction.Rollback();
							} 
							catch
							{}
						}
						item.Transaction = null;

						if(item.Connection != null && item.Connection.State != ConnectionState.Closed)
						{
							item.Connection.Close();
						}
						if(ConnectionPooling)
						{
							item.Connection = null;
						}
						if(item.Connection != null)
						{
							item.Connection.Dispose();
						}
					}
					_Authorized = false;
					_ConnectionPool.Clear();
				} 
			}
			disposed = true;       
		}
		#endregion
	}

	/// <summary>
	/// Per-thread state behind _Connection, _Transaction and _StartTransactionCount.
	/// </summary>
	[Serializable]
	internal class ConnectionPoolItem
	{
		internal OleDbConnection Connection;
		internal OleDbTransaction Transaction;
		internal int StartTransactionCount = 0;
	}

}
