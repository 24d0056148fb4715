/*
 * Declares the service contract through which callers reach configuration, repository metadata
 * (tables, query tags, subroutines), the data-access provider, permissions and registration state.
 * Its DALProvider exposes the BusinessObjectDAL and TableMasterDAL contracts declared alongside
 * it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

namespace CalnoDor.BOF
{
	public interface IBOFService
	{
		BOFConfig Configuration{get;set;}		
		void LoadObjects();
		void ReloadTableMasters();
		SecurityInfo SecurityInformation{get;set;}
		TableMasterList Tables{get;}
		TableMasterList QueryTags{get;}
		IDALProvider DALProvider{get;}
		BusinessLogicList BLLayers{get;}
		BusinessObjectList Subroutines{get;}
		FormatStyleCollection FormatStyles{get;}
		object RunSubroutine(string name, string methodName, params object[] Params);
		void ExportRepository(Stream stream);
		void ImportRepository(Stream stream);
		void MergeRepository(Stream stream);
		ScriptSite GetScriptSite();
		ScriptSite GetScriptSite(TableMaster tableMaster);
		/// <summary>
		/// In TableMasterType, Table, Regular and Standard all equal 0, so an implementation cannot
		/// tell which of those aliases a caller passed.
		/// </summary>
		ScriptSite GetScriptSite(string tableName, TableMasterType tableMasterType);
		NLSManager NLSManager{get;}
		BusinessObjectFactoryList BusinessObjectFactories{get;}
		Hashtable GlobalVariables{get;}
		void Initialize();
		IPermissionManager PermissionManager{get;}
		void Connect();
		void Disconnect();
		bool RepositoryUpgradeNeeded();
		/// <summary>
		/// Because results is an out parameter, any implementation must assign it before returning,
		/// even when the bool result is false.
		/// </summary>
		bool UpgradeRepository(out StringCollection results);
		bool AllowConfigureRepositoryTables{get;set;}

		int TrialStatus{get;}
		string RegisteredName{get;set;}
		string RegisteredOrganization{get;set;}
		string RegisteredLicenseType{get;set;}
		DateTime TrialExpireDate{get;set;}
		bool RegisterProduct(string name, string organization, string licenseType, string registrationKey);

		TableMaster GetStoredQueryTableMaster(string name);
	}
}
