/*
 * Declares the business-logic contract over business objects: reading them as DataTables or
 * BusinessObjectLists, loading and saving single objects, bulk insert, update and replace,
 * deletes, and loading or deleting children. Many members come in overload families that add a
 * filter expression with a params array, joined table names, or flags for linked objects and
 * cascading deletes. Its settable BusinessObjectDAL property links it to the data-access contract,
 * which declares members with several of these same names.
 */
using System;
using System.Data;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Interface for the BusinessObjectBLL BOF Business Logic Layer
	/// </summary>
	public interface IBusinessObjectBLL
	{
		IBusinessObjectDAL BusinessObjectDAL{get;set;}
		DataTable GetDataTable(TableMaster tableMaster);
		/// <summary>
		/// Because Parameters is a params array, a caller may omit it and the implementation then
		/// receives an empty array; only an explicit null argument arrives as null.
		/// </summary>
		DataTable GetDataTable(TableMaster tableMaster, string filterExpression, params object[] Parameters);
		DataTable GetDataTable(TableMaster tableMaster, string[] joinedTables, string filterExpression, params object[] Parameters);
		/// <summary>
		/// Names the table by string instead of a TableMaster, and IBusinessObjectDAL declares the
		/// same overload.
		/// </summary>
		DataTable GetDataTable(string tableName, string filterExpression, params object[] Parameters);

		BusinessObjectList GetObjectList(string tableMasterName);
		BusinessObjectList GetObjectList(TableMaster tableMaster);
		BusinessObjectList GetObjectList(TableMaster tableMaster, string filterExpression, params object[] Parameters);
		BusinessObjectList GetObjectList(TableMaster tableMaster, bool loadLinkedObjects, string filterExpression, params object[] Parameters);
		BusinessObjectList GetObjectList(TableMaster tableMaster, bool loadLinkedObjects, string[] joinedTables, string filterExpression, params object[] Parameters);

		/// <summary>
		/// KeyFields is also a params array, so the compiler does not check the number of key
		/// values against the table's key.
		/// </summary>
		BusinessObject Load(TableMaster tableMaster, params Object[] KeyFields);
		void Save(BusinessObject businessObject);
		void Save(BusinessObject businessObject, bool saveChildren);
		bool BusinessObjectExists(BusinessObject businessObject);
		void InsertOrUpdate(BusinessObject businessObject);
		void InsertOrUpdateObjectList(BusinessObjectList objectList);
		void UpdateObjectList(BusinessObjectList objectList);
		void ReplaceObject(BusinessObject businessObject);
		void ReplaceObjectList(BusinessObjectList objectList);
		void Delete(BusinessObject businessObject);	
		void Delete(BusinessObject businessObject, bool cascadeDeleteChildren);
		void Delete(TableMaster tableMaster, string filterExpression, params object[] Parameters);
		/// <summary>
		/// The bool comes before Parameters because a params parameter must be last in a C#
		/// signature.
		/// </summary>
		void Delete(TableMaster tableMaster, string filterExpression, bool cascadeDeleteChildren, params object[] Parameters);
		IBOFService Service{get;}
		void UpdateDataTable(DataTable dataTable);
		void LoadChildren(BusinessObject parentObject);
		void LoadChildrenRecursively(BusinessObject parentObject);
		void LoadChildren(BusinessObject ParentObject, bool loadAllChildren);
		void LoadChildren(BusinessObject parentObject, TableMaster childrenTableMaster);
		void LoadChildren(BusinessObject parentObject, TableMaster childrenTableMaster, FieldMaster childrenFK);
		BusinessObjectList GetChildren(BusinessObject parentObject, TableMaster childrenTableMaster, FieldMaster childrenFK);

		void DeleteChildren(BusinessObject parentObject);
		void DeleteChildren(BusinessObject parentObject, TableMaster childrenTableMaster);
		void DeleteChildren(BusinessObject parentObject, bool deleteAllChildren, bool cascadeDeleteChildren);
		void DeleteChildren(BusinessObject parentObject, TableMaster childrenTableMaster, bool cascadeDeleteChildren);
		void DeleteChildren(BusinessObject parentObject, TableMaster childrenTableMaster, FieldMaster childrenFK, bool cascadeDeleteChildren);
		void DeleteChildren(BusinessObject parentObject, TableMaster childrenTableMaster, FieldMaster childrenFK, bool cascadeDeleteChildren, bool clearChildrenProp);

		void DeleteChildrenCascade(BusinessObject parentObject);
	}
}
