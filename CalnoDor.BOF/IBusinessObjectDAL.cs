/*
 * Declares the data-access contract: a narrower set of the member names found on
 * IBusinessObjectBLL, plus LoadFromDataRow, which takes a DataRow with its TableMaster and returns
 * a BusinessObject.
 */
using System;
using System.Data;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Interface for the BusinessObjectDAL business object of the Data Access Layer
	/// </summary>
	public interface IBusinessObjectDAL
	{
		void Delete(BusinessObject businessObject);
		void Delete(TableMaster tableMaster, string filterExpression, params object[] Parameters);
		/// <summary>
		/// Only the overload with joinedTables is declared here for a TableMaster.
		/// </summary>
		DataTable GetDataTable(TableMaster tableMaster, string[] joinedTables, string filterExpression, params object[] Parameters);
		DataTable GetDataTable(string tableName, string filterExpression, params object[] Parameters);
		BusinessObjectList GetObjectList(TableMaster tableMaster, string[] joinedTables, string filterExpression, params object[] Parameters);
		BusinessObject Load(TableMaster tableMaster, params Object[] KeyFields);
		void Save(BusinessObject businessObject);
		void UpdateDataTable(DataTable dataSet);
		BusinessObject LoadFromDataRow(DataRow dr, TableMaster tm);
	}
}
