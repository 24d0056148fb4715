using System;
using CalnoDor.BOF;

namespace CalnoDor.BOF.DALProviders
{
	/// <summary>
	/// Gives out the values of AUTOINC fields. BOF__INCREMENTS keeps, per table, the last value
	/// given out.
	/// </summary>
	public class AutoIncrementManager
	{
		private OleDbDALProvider _Provider;

		public AutoIncrementManager(OleDbDALProvider provider)
		{
			_Provider = provider;
		}

		/// <summary>
		/// Returns the value after the stored one and stores it; a table without a row starts at 0.
		/// The statements run on the provider's connection of this thread, inside its transaction
		/// when one is open, so a rolled back insert gives its value back.
		/// </summary>
		public object GetIncrement(TableMaster tableMaster)
		{
			string increments = ObjectSpacesRepository.ConvertRepositoryTableName("BOF__INCREMENTS");
			object last = _Provider.ExecuteScalar("SELECT ID FROM " + increments + " WHERE TABLE_NAME=?", tableMaster.TableName);
			if(last == null || last == DBNull.Value)
			{
				_Provider.ExecuteNonQuery("INSERT INTO " + increments + " (TABLE_NAME, ID) VALUES (?, ?)", tableMaster.TableName, 0);
				return 0;
			}
			int next = Convert.ToInt32(last) + 1;
			_Provider.ExecuteNonQuery("UPDATE " + increments + " SET ID=? WHERE TABLE_NAME=?", next, tableMaster.TableName);
			return next;
		}
	}
}
