using System.Data.Common;

namespace CalnoDor.BOF.DALProviders
{
	/// <summary>
	/// An enumeration of the common databases BOF works with.
	/// </summary>
	public enum DatabaseType 
	{
		/// <summary>
		/// The explicit numbers keep stored values stable; Other covers any remaining database.
		/// </summary>
		MSSQL=0, 
		Access=1,
		Oracle=2, 
		Interbase=3,
		Other=4
	}

	internal enum UdlSupport
	{
		LoadFromFile,
		UdlAsKeyword,
		ThrowIfFound
	}
	
}
