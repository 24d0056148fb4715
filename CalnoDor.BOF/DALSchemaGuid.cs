using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Schema rowsets a DAL provider hands out through IDALProvider.GetSchemaTable. The values are
	/// the OLE DB rowset identifiers (DBSCHEMA_*).
	/// </summary>
	public class DALSchemaGuid
	{
		public static readonly Guid Catalogs = new Guid("c8b52211-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Foreign_Keys = new Guid("c8b522c4-5cf3-11ce-ade5-00aa0044773d");
		public static readonly Guid Primary_Keys = new Guid("c8b522c5-5cf3-11ce-ade5-00aa0044773d");
	}
}
