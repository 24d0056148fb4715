using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Repository tables the program itself works with, taken from the default service.
	/// </summary>
	public class StaticData
	{
		public class Tables
		{
			public static TableMaster StoredQuery
			{
				get{return TableMaster.DefaultService.Tables["BOF__STORED_QUERIES"];}
			}
		}
	}
}
