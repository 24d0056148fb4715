using System;
using System.Data.Common;

namespace CalnoDor.BOF.Classes
{
	/// <summary>
	/// The key/value pairs of an OLE DB connection string. Keys match without regard to case, and
	/// a key that is not there reads as "".
	/// </summary>
	public class OleDbConnectionString
	{
		private DbConnectionStringBuilder _Pairs = new DbConnectionStringBuilder();

		public OleDbConnectionString(string connectionString)
		{
			_Pairs.ConnectionString = connectionString;
		}

		public string this[string key]
		{
			get
			{
				object value;
				return _Pairs.TryGetValue(key, out value) ? value.ToString() : string.Empty;
			}
		}

		/// <summary>
		/// Returns the connection string without the pairs of the given keys, e.g. without
		/// "user id" and "password".
		/// </summary>
		public string RemoveKeyValuePairs(char[] connectionString, params string[] keys)
		{
			DbConnectionStringBuilder pairs = new DbConnectionStringBuilder();
			pairs.ConnectionString = new string(connectionString);
			foreach(string key in keys)
			{
				pairs.Remove(key);
			}
			return pairs.ConnectionString;
		}
	}
}
