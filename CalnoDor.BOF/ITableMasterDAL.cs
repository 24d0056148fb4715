namespace CalnoDor.BOF
{
	/// <summary>
	/// Interface for the TableMasterDAL business object of the Data Access Layer.
	/// </summary>
	public interface ITableMasterDAL
	{
		TableMasterList Load();
	}

	/// <summary>
	/// Enumeration of the TableMaster types
	/// </summary>
	public enum TableMasterType
	{
		/// <summary>
		/// Numeric values are stated explicitly and may be persisted, so existing members must keep
		/// them.
		/// </summary>
		TableMaster = 0,
		QueryTag = 1,
		Subroutine = 2,
		StoredQuery = 3,

		Regular = TableMaster,
		Table = TableMaster,
		Standard = TableMaster,
		StoredQueryTag = StoredQuery,
		JoinTable = StoredQuery
	}
}
