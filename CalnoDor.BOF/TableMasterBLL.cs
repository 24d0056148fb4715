namespace CalnoDor.BOF
{
	using System;

	/// <summary>
	/// Implements a default business logic layer for accessing TableMaster objects.
	/// </summary>
	public class TableMasterBLL : MarshalByRefObject
	{
		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="ATableMasterDAL">An instance of the data access layer object used by the business logic layer object.</param>
		public TableMasterBLL(ITableMasterDAL ATableMasterDAL)
		{
			// Save business object's information.
			_TableMasterDAL = ATableMasterDAL;
		}

		/// <summary>
		/// Loads all table metadata from the BOF__TABLE_MASTER, BOF__TABLE_FIELDS, BOF__TABLE_RELATIONS and BOF__TABLE_FIELD_HANDLERS tables.
		/// </summary>
		/// <returns>A table metadata as a TableMasterList object.</returns>
		public virtual TableMasterList Load()
		{
			// The result comes straight from the data access layer; a derived class can override
			// this virtual method to add rules around loading.
			return _TableMasterDAL.Load();
		}

		/// <summary>
		/// Assigned only in the constructor and used by every Load call.
		/// </summary>
		private ITableMasterDAL _TableMasterDAL;
	}
}
