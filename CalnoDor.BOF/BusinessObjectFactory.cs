using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Creates the business objects of a table. BOFService registers one for every table in
	/// BusinessObjectFactories; a table that needs its own object class registers a derived factory.
	/// </summary>
	[Serializable]
	public class BusinessObjectFactory
	{
		/// <summary>
		/// The new object is in state Created, with its fields set to their defaults and its
		/// AfterCreate script run.
		/// </summary>
		public virtual BusinessObject CreateBusinessObject(TableMaster tableMaster)
		{
			return new BusinessObject(tableMaster);
		}
	}
}
