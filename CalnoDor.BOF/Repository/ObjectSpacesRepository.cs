using System;
using System.Collections.Specialized;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Names of the repository tables and the database schema they live in.
	/// </summary>
	public class ObjectSpacesRepository
	{
		private static string _RepositoryTablesSchema = string.Empty;
		private static StringCollection _RepositoryTables = CreateRepositoryTables();

		private static StringCollection CreateRepositoryTables()
		{
			StringCollection tables = new StringCollection();
			tables.AddRange(new string[] {
				"BOF__CLASS_MASTER", "BOF__TABLE_MASTER", "BOF__QUERY_TAGS", "BOF__QUERY_TAGS_PROPS",
				"BOF__FIELD_MASTER", "BOF__SUBROUTINE", "BOF__OBJECT_EXPLORER", "BOF__SYSTEM_USERS",
				"BOF__SYSTEM_USER_ROLES", "BOF__OBJECT_PERMISSIONS", "BOF__INCREMENTS",
				"BOF__REPOSITORY_PROPERTIES", "BOF__STORED_QUERIES", "BOF__FORMAT_STYLE", "BOF__LIST",
				"BOF__LIST_ENTRY", "BOF__CUBE_MASTER", "BOF__CUBE_TABLES", "BOF__CUBE_TABLE_FIELDS",
				"BOF__CUBE_LINKED_TABLES"});
			return tables;
		}

		/// <summary>
		/// Database schema of the repository tables; empty for the connection's default schema.
		/// </summary>
		public static string RepositoryTablesSchema
		{
			get{return _RepositoryTablesSchema;}
			set{_RepositoryTablesSchema = value;}
		}

		public static StringCollection RepositoryTables
		{
			get{return _RepositoryTables;}
		}

		/// <summary>
		/// Returns "" or the schema followed by a dot, e.g. "bof.".
		/// </summary>
		public static string GetRepositorySchemaPrefix()
		{
			if (_RepositoryTablesSchema == null || _RepositoryTablesSchema.Trim().Length == 0)
				return string.Empty;
			return _RepositoryTablesSchema.Trim() + ".";
		}

		/// <summary>
		/// A repository table gets the schema prefix; any other name is returned as it is.
		/// </summary>
		public static string ConvertRepositoryTableName(string tableName)
		{
			if (_RepositoryTables.Contains(tableName))
				return GetRepositorySchemaPrefix() + tableName;
			return tableName;
		}
	}
}

namespace CalnoDor.BOF.Repository
{
	/// <summary>
	/// The repository helper under the name the data providers use.
	/// </summary>
	public class ObjectSpacesRepository
	{
		public static string GetRepositorySchemaPrefix()
		{
			return CalnoDor.BOF.ObjectSpacesRepository.GetRepositorySchemaPrefix();
		}
	}
}
