/*
 * Declares the database provider contract: connection and transaction control, statement execution
 * with params values or a prepared IDbCommand, schema queries, and creating, checking and
 * upgrading the repository. It exposes the BusinessObjectDAL and TableMasterDAL contracts and
 * holds a settable reference to its IBOFService.
 */
using System;
using System.Collections.Specialized;
using System.Data;

namespace CalnoDor.BOF
{
	public interface IDALProvider
	{
		IBusinessObjectDAL BusinessObjectDAL{get;}
		void CommitTransaction();
		void Connect(SecurityInfo securityInfo);
		string ConnectionString{get; set;}
		void Disconnect();
		DataSet ExecuteDataSet(string statement, params object[] parameters);
		DataSet ExecuteDataSet(IDbCommand cmd);
		object ExecuteScalar(string statement, params object[] parameters);
		object ExecuteScalar(IDbCommand cmd);
		void ExecuteNonQuery(string statement, params object[] parameters);
		void ExecuteNonQuery(IDbCommand cmd);
		void RollbackTransaction();
		void StartTransaction();
		ITableMasterDAL		TableMasterDAL{get;}
		IDbConnection		Connection{get;}
		IDbCommand			GetCommand();
		IBOFService			Service{get;set;}
		string				DatabaseName{get;}
		IDbDataAdapter		CreateDataAdapter();
		int					CommandTimeout{get;set;}
		DataTable			GetSchemaTable(Guid schema, object[] restrictions);
		DataTable			GetSchemaTable(string catalog, Guid schema, object[] restrictions);
		bool				ConnectionPooling{get;set;}
		string				ServerVersion{get;}
		int					RepositoryVersion{get;}
		bool				UpgradeRepository(out StringCollection results);
		bool				TableExists(string tableName);
		bool				RepositoryExists();
		StringCollection	CreateRepositoryObjects();
		/// <summary>
		/// Both script methods report success as a bool and return messages through the out
		/// StringCollection, which an implementation must assign before returning.
		/// </summary>
		bool				ExecuteScript(string script, out StringCollection results);
		bool				ExecuteScriptFromFile(string scriptFileName, out StringCollection results);
	}
}
