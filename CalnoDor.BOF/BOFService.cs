namespace CalnoDor.BOF
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Data;
	using System.Data.OleDb;
	using System.IO;
	using System.Xml.Serialization;
	using System.Reflection;
	using System.Security.Policy;
	using System.Security.Principal;


	/// <summary>
	/// Class, representing the BusinessObjectFramework.
	/// </summary>
	/// <remarks>Client program creates one BOFService instance to work with the BOF system.</remarks>
	/// <example>
	/// <p>The links below contain examples of using the BOF.</p>
	/// <code>
	/// using System;
	/// using CalnoDor.BOF;
    /// class Test
	/// {
	///    public static int Main(string[] args)
	///    {
	/// 		BOFService bof = new BOFService();
	/// 		bof.Configuration.ConnectionString = "my connection string";
	/// 		bof.Configuration.DALProviderFileName = "my DAL Provider";
	/// 		bof.Initialize();
	/// 		bof.SecurityInformation.UserName = "my username";
	/// 		bof.SecurityInformation.Password = "password";
	/// 		bof.Connect();
	/// 		bof.LoadObjects();
	/// 
	/// 		try
	/// 		{
	/// 			// working with the BOF
	/// 		}
	/// 		catch(Exception error)
	/// 		{
	/// 			//... error handling here
	/// 		}
	/// 		finally
	/// 		{
	/// 			bof.Disconnect();
	/// 		}
	/// 	}
	/// }
	/// </code>
	/// </example>
	[Serializable]
	public class BOFService : MarshalByRefObject, IBOFService
	{
		/// <summary>
		/// Constructor.
		/// Creates the collections and managers used by the service.
		/// </summary>
		public BOFService()
		{
			_SecurityInfo = new SecurityInfo();
			_Configuration = new BOFConfig();
			_BLLayers = new BusinessLogicList();
			_ScriptSites = new ScriptSiteList();
			_NLSManager = new NLSManager();
			_BusinessObjectFactories = new BusinessObjectFactoryList();
			_GlobalVariables = new Hashtable();
			TableMaster.DefaultService = this;
			_PermissionManager = new PermissionManager(this);
			_FormatStyles = new FormatStyleCollection();
		}

		// Members

		/// <summary>
		/// Holds configuration of BOF.
		/// </summary>
		private BOFConfig _Configuration;
		
		/// <summary>
		/// Property, representing the Configuration, passed to BOF for initialization.
		/// </summary>
		public BOFConfig Configuration
		{
			get
			{
				return _Configuration;
			}
			set
			{
				_Configuration = value;
			}
		}

		/// <summary>
		/// Holds DALProvider instance.
		/// </summary>
		private IDALProvider _DALProvider;
		
		/// <summary>
		/// Holds information, which user started BOF.
		/// </summary>
		private SecurityInfo _SecurityInfo;
		
		/// <summary>
		/// Holds instances of BLLayers for different kinds of Objects.
		/// </summary>
		private BusinessLogicList _BLLayers;
		
		/// <summary>
		/// Holds a collection of all tables and custom fields from the repository.
		/// </summary>
		private TableMasterList _Tables;
		
		/// <summary>
		/// Holds a collection of all query tags from the repository.
		/// I.e. Employees TableName="Employees" QueryName="BT014-Employees"
		/// </summary>
		private TableMasterList _QueryTags;
		
		/// <summary>
		/// Holds a collection of ScriptSite instances for each table and field of each table.
		/// </summary>
		private ScriptSiteList _ScriptSites;

		/// <summary>
		/// Holds instance of NLSManager used in this object, Data Access Layers and objects.
		/// </summary>
		private NLSManager _NLSManager;

		/// <summary>
		/// Holds instances of BusinessObjectFactory for different kinds of BusinessObjects.
		/// </summary>
		private BusinessObjectFactoryList _BusinessObjectFactories;

		/// <summary>
		/// Holds a collection of global variables accessible from Subroutines.
		/// </summary>
		private Hashtable _GlobalVariables;

		/// <summary>
		/// Holds subroutines list.
		/// </summary>
		private BusinessObjectList _Subroutines;

		/// <summary>
		/// Holds list of format styles.
		/// </summary>
		private FormatStyleCollection _FormatStyles;

		/// <summary>
		/// Creates and initializes all necessary objects, 
		/// gets schema objects into the collection and builds
		/// script sites of all repository tables in order to
		/// speed operations up.
		/// </summary>
		virtual public void Initialize()
		{
			_NLSManager.AddNLSFile(Configuration.NLSFileName);

			_DALProvider = GetDALProvider(Configuration.DALProviderFileName);
			
			if(_DALProvider == null)
			{
				Exception error = new Exception(_NLSManager["err_ProviderNotFound"]+Configuration.DALProviderFileName);
				throw error;
			}
			_DALProvider.Service = this;


		}

		internal void InternalCheck()
		{
			Stream _xmlStream = this.GetType().Assembly. GetManifestResourceStream("CalnoDor.BOF.BAArchitect.gif");
			System.Security.Cryptography.DSAParameters dsaKeyInfo = DSASignatureHelper.DeserializeKey(_xmlStream);
			_xmlStream.Close();

			string signature = "ib0NXpq10tNR0u2T5LEW5JLKBK+ie6ZfeAadmz5qpsVneW3Db9DeTQ==";

			_xmlStream = this.GetType().Assembly. GetManifestResourceStream("CalnoDor.BOF.BAArchitect.ico");
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(BusinessObject));
			BusinessObject scriptSiteStorer = (BusinessObject)xmlSerializer.Deserialize(_xmlStream);
			// Overwrites SCRIPT in the deserialized object before AddScript reads it, so the
			// resource's own SCRIPT text is never passed to the script site.
			scriptSiteStorer["SCRIPT"].Value = "'N/A";
			_xmlStream.Close();

			// Each call creates a new temporary script site and advances the counter, so Prepared
			// is false here and the prepare branch always runs. The site is not disposed in this
			// method.
			ScriptSite scriptSite = GetScriptSite();
			string scriptName = "_"+(string)scriptSiteStorer["NAME"].Value;
			if(!scriptSite.Prepared)
			{
				scriptSite.AddScript(scriptName, (string)scriptSiteStorer["SCRIPT"].Value);
				scriptSite.ScriptPD = (string)scriptSiteStorer["SCRIPT_PD"].Value;
				scriptSite.ScriptPE = (string)scriptSiteStorer["SCRIPT_PE"].Value;
				scriptSite.PrepareScript();
			}
			// The script result is cast straight to int, so the script's "Run" method must return
			// a boxed Int32, or an InvalidCastException is thrown. The signature is verified only
			// after the script has run, so a failed verification still leaves the new _TrialCode
			// in place.
			_TrialCode = (int)scriptSite.Run(scriptName, "Run", null);
			// Verifies the signature over the SCRIPT_PE text from the embedded resource, not over
			// the text prepared into the script site. If the site was already prepared, it keeps
			// its earlier script.
			if(!DSASignatureHelper.VerifyData((string)scriptSiteStorer["SCRIPT_PE"].Value, signature, dsaKeyInfo))
			{
				Exception ex = new Exception("CRC verification error");
				throw ex;			
			}
		}

		public bool RegisterProduct(string name, string organization, string licenseType, string registrationKey)
		{
			Stream _xmlStream = this.GetType().Assembly. GetManifestResourceStream("CalnoDor.BOF.BAArchitect.gif");
			System.Security.Cryptography.DSAParameters dsaKeyInfo = DSASignatureHelper.DeserializeKey(_xmlStream);
			_xmlStream.Close();

			string signature = "ib0NXpq10tNR0u2T5LEW5JLKBK+ie6ZfeAadmz5qpsVneW3Db9DeTQ==";

			_xmlStream = this.GetType().Assembly. GetManifestResourceStream("CalnoDor.BOF.BAArchitect.ico");
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(BusinessObject));
			BusinessObject scriptSiteStorer = (BusinessObject)xmlSerializer.Deserialize(_xmlStream);
			scriptSiteStorer["SCRIPT"].Value = "'N/A";
			_xmlStream.Close();

			ScriptSite scriptSite = GetScriptSite();
			string scriptName = "_"+(string)scriptSiteStorer["NAME"].Value;
			if(!scriptSite.Prepared)
			{
				scriptSite.AddScript(scriptName, (string)scriptSiteStorer["SCRIPT"].Value);
				scriptSite.ScriptPD = (string)scriptSiteStorer["SCRIPT_PD"].Value;
				scriptSite.ScriptPE = (string)scriptSiteStorer["SCRIPT_PE"].Value;
				scriptSite.PrepareScript();
			}
			
			if(!DSASignatureHelper.VerifyData((string)scriptSiteStorer["SCRIPT_PE"].Value, signature, dsaKeyInfo))
			{
				Exception ex = new Exception("CRC verification error");
				throw ex;			
			}

			// The script's "RegisterProduct" result is cast to bool, so the script must return a
			// boxed Boolean. Verification happens before the call, so a bad signature throws and
			// registration never runs.
			return (bool)scriptSite.Run(scriptName, "RegisterProduct", new object[]{name, organization, licenseType, registrationKey});

		}

		/// <summary>
		/// Connects to repository.
		/// </summary>
		public void Connect()
		{
			try
			{
				// A permanent connection turns pooling off. This must be set before Connect, which
				// is when the provider uses it.
				DALProvider.ConnectionPooling = !Configuration.PermanentConnection;
				DALProvider.Connect(SecurityInformation);
			}
			catch(Exception error)
			{
				Exception ex = new DALConnectException(NLSManager["err_DALConnectError"], error);
				throw ex;
			}

			try
			{
				if(! DALProvider.RepositoryExists())
				{
					Exception ex = new DALRepositoryException(NLSManager["err_DALRepositoryExistenceError"]);
					throw ex;
				}
				// Repository version 3 is the highest this service understands. Newer repositories
				// are rejected, while older ones are accepted and reported by
				// RepositoryUpgradeNeeded.
				if(DALProvider.RepositoryVersion > 3)
				{
					string message = string.Format(NLSManager["err_NewerRepositoryVersion"], DALProvider.RepositoryVersion, 3);
					NewerRepositoryException ex = new NewerRepositoryException(message);
					throw ex;
				}

				PermissionManager.AuthorizeUser(SecurityInformation);
				
			}
			catch(Exception e)
			{
				DALProvider.Disconnect();
				throw e;
			}
		}

		/// <summary>
		/// Disconnects from repository.
		/// </summary>
		public void Disconnect()
		{
			_DALProvider.Disconnect();
		}
		
		/// <summary>
		/// Loads all objects
		/// </summary>
		virtual public void LoadObjects()
		{
			if(SecurityInformation.UserName.Length == 0)
			{
				SecurityInformation.UserName= WindowsIdentity.GetCurrent().Name;
			}
			ReloadTableMasters();			

		}

		/// <summary>
		/// Holds the flag, whether repository tables may be configured.
		/// </summary>
		private bool _AllowConfigureRepositoryTables = true;

		/// <summary>
		/// Allows to enable/disable field and class creation or change for repository.
		/// </summary>
		public bool AllowConfigureRepositoryTables
		{
			get
			{
				return _AllowConfigureRepositoryTables;
			}
			set
			{
				_AllowConfigureRepositoryTables = value;
			}
		}

		/// <summary>
		/// Reloads classes and fields from repository.
		/// </summary>
		virtual public void ReloadTableMasters()
		{
			TableMasterBLL bll = new TableMasterBLL(_DALProvider.TableMasterDAL);
			if(_Tables != null)
			{
				_Tables.Clear();
			}

			_Tables = bll.Load();

			if(_Subroutines != null)
			{
				_Subroutines.Clear();
			}
			// Nulled until reloaded further down. During a reload, the Subroutines property
			// returns null, and RunSubroutine would fail.
			_Subroutines = null;

			// clearing format styles
			_FormatStyles.Clear();

			// Collect, wait for finalizers, then collect again. This lets objects released by
			// clearing the old tables and subroutines finalize, and the second pass reclaims
			// whatever those finalizers freed.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();



			// At this point Tables still contains the query tags, so each one also gets a BLL, a
			// script site and a factory in this loop. Later passes rely on those entries.
			foreach(DictionaryEntry buff in Tables)
			{
				TableMaster tableMaster = (TableMaster) buff.Value;
				tableMaster.Service = this;

				if(BLLayers.Contains(tableMaster.TableName) == false)
				{
					BusinessObjectBLL objectBLL = new BusinessObjectBLL(_DALProvider.BusinessObjectDAL, this);
					BLLayers.Add(tableMaster.TableName, objectBLL);
				}
				
				ScriptSite scriptSite;
				
				if(ScriptSites.Contains(tableMaster.TableName))
				{
					scriptSite = ScriptSites[tableMaster.TableName];
				}
				else
				{
					scriptSite = new ScriptSite(tableMaster.TableName);
					scriptSite.Service = this;
					ScriptSites.Add(tableMaster.TableName, scriptSite);
				}
				scriptSite.TableMaster = tableMaster;

				if(tableMaster.Script != null)
				{
					if(tableMaster.Script != "")
					{
						scriptSite.AddScript("_"+tableMaster.TableName, tableMaster.Script);
					}
				}

				// set up NLS information for tableMaster.DisplayName
				if(_NLSManager.ContainsKey(tableMaster.TableName))
				{
					tableMaster.DisplayName = _NLSManager[tableMaster.TableName];
				}

				foreach(DictionaryEntry fieldBuff in tableMaster.Fields)
				{
					FieldMaster fieldMaster = (FieldMaster) fieldBuff.Value;
					if(fieldMaster.Script != null)
					{
						if(fieldMaster.Script != "")
						{
							scriptSite.AddScript("_"+fieldMaster.FieldName+"_Field", fieldMaster.Script);
						}
					}

					// set up NLS information for tableMaster.Fields[].DisplayName
					if(_NLSManager.ContainsKey(tableMaster.TableName+"."+fieldMaster.FieldName))
					{
						fieldMaster.DisplayName = _NLSManager[tableMaster.TableName+"."+fieldMaster.FieldName];
					}

					if(_NLSManager.ContainsKey(fieldMaster.Category))
					{
						fieldMaster.Category = _NLSManager[fieldMaster.Category];
					}

				}

				// A script site that survives a reload already holds prepared script, so it is
				// updated rather than prepared again. Because AddScript runs on the reused site
				// before this, the update sees the newly loaded scripts.
				if(scriptSite.Prepared)
				{
					scriptSite.UpdateScript(true);
				}
				else
				{
					scriptSite.PrepareScript();
				}

				if(!BusinessObjectFactories.Contains(tableMaster.TableName))
				{
					BusinessObjectFactories.Add(tableMaster.TableName, new BusinessObjectFactory());
				}

			}

			_QueryTags = new TableMasterList();
			ArrayList queryTagsNames = new ArrayList();
			foreach(TableMaster tableMaster in _Tables.Values)
			{
				if(tableMaster.TableMasterType == TableMasterType.QueryTag)
				{
					_QueryTags.Add(tableMaster.TableName, tableMaster);

					tableMaster.Service = this;

					// set up NLS information for tableMaster.DisplayName
					if(_NLSManager.ContainsKey(tableMaster.TableName))
					{
						tableMaster.DisplayName = _NLSManager[tableMaster.TableName];
					}

					foreach(DictionaryEntry fieldBuff in tableMaster.Fields)
					{
						FieldMaster fieldMaster = (FieldMaster) fieldBuff.Value;

						// set up NLS information for tableMaster.Fields[].DisplayName
						if(_NLSManager.ContainsKey(tableMaster.TableName+"."+fieldMaster.FieldName))
						{
							fieldMaster.DisplayName = _NLSManager[tableMaster.TableName+"."+fieldMaster.FieldName];
						}
					}

					queryTagsNames.Add(tableMaster.TableName);
				}
			}

			// Query tags are first copied into _QueryTags and then removed from _Tables in a
			// second pass. Removing them inside the foreach over _Tables.Values would invalidate
			// the enumerator.
			for(int i=0; i<queryTagsNames.Count; ++i)
			{
				_Tables.Remove((string)queryTagsNames[i]);
			}
			queryTagsNames.Clear();

			PermissionManager.Initialize();

			// Query tags are removed from Tables before this point, so BOF__SUBROUTINE and
			// BOF__FORMAT_STYLE must be ordinary tables. Their BLL entries exist only because the
			// loop above created one for every loaded table. The filter leaves out ITEM_TYPE
			// values 1 and 5.
			_Subroutines = this.BLLayers["BOF__SUBROUTINE"].GetObjectList( Tables["BOF__SUBROUTINE"], "ITEM_TYPE<>1 and ITEM_TYPE<>5");
			for(int i=0; i<_Subroutines.Count; ++i)
			{
				if(_NLSManager.ContainsKey("Subroutines."+_Subroutines[i]["NAME"].Value.ToString()))
				{
					_Subroutines[i]["DESCRIPTION"].Value = _NLSManager["Subroutines."+_Subroutines[i]["NAME"].Value.ToString()];
				}
			}

			// loading format styles
			BusinessObjectList styleList = BLLayers["BOF__FORMAT_STYLE"].GetObjectList(Tables["BOF__FORMAT_STYLE"]);
			for(int i=0; i<styleList.Count; ++i)
			{
				FormatStyle style = new FormatStyle();
				style.AssignFromBusinessObject(styleList[i]);
				this.FormatStyles.Add(style.FormatStyleName, style);
			}



			// Removes script sites whose owner is no longer a table, query tag or subroutine.
			// Names are collected first and removed afterwards, because removing entries while
			// enumerating the Hashtable would throw. The queryTagsNames list is reused here after
			// being cleared.
			foreach(DictionaryEntry buff in _ScriptSites)
			{
				ScriptSite scriptSite = (ScriptSite) buff.Value;
				bool correct = Tables.Contains(scriptSite.SiteOwnerName);
				if(!correct)
					correct = QueryTags.Contains(scriptSite.SiteOwnerName);
				if(!correct)
				{
					// Subroutine sites are keyed with the "sr_" prefix, but this lookup uses the
					// raw site owner name. The result depends on what SiteOwnerName returns for
					// such sites.
					correct = ( Subroutines.GetByKey(scriptSite.SiteOwnerName) != null );
				}

				if(!correct)
				{
					queryTagsNames.Add(buff.Key);
				}
			}
			for(int i=0; i<queryTagsNames.Count; ++i)
			{
				ScriptSites[(string)queryTagsNames[i]].Dispose();
				_ScriptSites.Remove((string)queryTagsNames[i]);
			}
			queryTagsNames.Clear();


			// The licence check runs last, after tables, subroutines and format styles are loaded.
			// If it throws, those collections stay loaded, but the caller sees LoadObjects as
			// failed.
			InternalCheck();

		}


		/// <summary>
		/// Runs the subroutine with specified parameters.
		/// </summary>
		/// <param name="name">Name of the subroutine.</param>
		/// <param name="methodName">Name of subroutine's method (usually Main)</param>
		/// <param name="Params">Parameters</param>
		/// <returns>Value returned by the subroutine's method.</returns>
		public object RunSubroutine(string name, string methodName, params object[] Params)
		{
			string strUserName = SecurityInformation.UserName;
			BusinessObjectPermission perm = this.PermissionManager.GetPermission("BOF__SUBROUTINE", strUserName, name);
			if(!perm.CanExecute)
			{
				Exception ex = new Exception(this.NLSManager["err_CommandPermissionDenied"]+": "+name);
				throw ex;
			}

			// If the name is not among the loaded subroutines, this is null. With an unprepared
			// site, reading SCRIPT then throws a NullReferenceException after the permission check
			// has already passed.
			BusinessObject subroutine = _Subroutines.GetByKey(name);

			ScriptSite scriptSite = GetScriptSite((string)name, TableMasterType.Subroutine);
			string scriptName = "_"+name;
			if(scriptSite.Prepared == false)
			{
				scriptSite.AddScript(scriptName, (string)subroutine["SCRIPT"].Value);
				scriptSite.ScriptPD = (string)subroutine["SCRIPT_PD"].Value;
				scriptSite.ScriptPE = (string)subroutine["SCRIPT_PE"].Value;
				scriptSite.PrepareScript();
			}			
			// An empty params array is passed on as null. A call with no extra arguments therefore
			// reaches the script the same way as an explicit null.
			if(Params.Length != 0)
				return scriptSite.Run(scriptName, methodName, Params);
			else
				return scriptSite.Run(scriptName, methodName, null);
		}

		/// <summary>
		/// Security information.
		/// </summary>
		public SecurityInfo SecurityInformation
		{
			get
			{
				return _SecurityInfo;
			}
			set
			{
				_SecurityInfo = value;
			}
		}

		/// <summary>
		/// Collection of tables from the repository.
		/// </summary>
		public TableMasterList Tables
		{
			get
			{
				return _Tables;
			}
		}

		/// <summary>
		/// Query tags
		/// </summary>
		public TableMasterList QueryTags
		{
			get
			{
				return _QueryTags;
			}
		}


		/// <summary>
		/// Property representing the DALProvider.
		/// </summary>
		public IDALProvider DALProvider
		{
			get
			{
				return _DALProvider;
			}
		}

		/// <summary>
		/// Gets a collection of Business Logic Layers.
		/// </summary>
		public BusinessLogicList BLLayers
		{
			get
			{
				return _BLLayers;
			}
		}

		/// <summary>
		/// Gets a collection of Script Sites.
		/// </summary>
		private ScriptSiteList ScriptSites
		{
			get
			{
				return _ScriptSites;
			}
		}

		/// <summary>
		/// Gets a Subroutines List.
		/// </summary>
		public BusinessObjectList Subroutines
		{
			get
			{
				return _Subroutines;
			}
		}

		/// <summary>
		/// Gets a Format Styles List.
		/// </summary>
		public FormatStyleCollection FormatStyles
		{
			get
			{
				return _FormatStyles;
			}
		}

		/// <summary>
		/// Gets a Script Site for the given TableMaster.
		/// </summary>
		/// <param name="tableMaster">TableMaster instance.</param>
		/// <returns>Script Site instance.</returns>
		public ScriptSite GetScriptSite(TableMaster tableMaster)
		{
			return GetScriptSite(tableMaster.TableName, tableMaster.TableMasterType);
		}

		/// <summary>
		/// Holds the count of created script site instances
		/// </summary>
		private int _ScriptSiteRefCount = 0;


		/// <summary>
		/// Creates and returns new instance of ScriptSite.
		/// User should dispose this instance, if not needed.
		/// </summary>
		/// <returns>Script Site instance.</returns>
		public ScriptSite GetScriptSite()
		{
			// Names are made unique by a running counter, for example "TempScriptSite0", then
			// "TempScriptSite1". These sites are not added to _ScriptSites, and the caller owns
			// them.
			ScriptSite scriptSite = new ScriptSite("TempScriptSite"+_ScriptSiteRefCount.ToString());
			scriptSite.Service = this;
			_ScriptSiteRefCount++;
			return scriptSite;
		}


		/// <summary>
		/// Gets a Script Site for the given table type and name.
		/// </summary>
		/// <param name="tableName">Table's name.</param>
		/// <param name="tableMasterType">Table's type.</param>
		/// <returns>Script Site instance.</returns>
		public ScriptSite GetScriptSite(string tableName, TableMasterType tableMasterType)
		{
			// Subroutine sites get the "sr_" prefix, so a subroutine never shares a site with a
			// table of the same name. For example, subroutine "Calc" uses the key "sr_Calc".
			if(tableMasterType == TableMasterType.Subroutine)
				tableName = "sr_"+tableName;
			if(_ScriptSites.Contains(tableName))
			{
				return _ScriptSites[tableName];
			}
			else
			{
				ScriptSite scriptSite = new ScriptSite(tableName);
				scriptSite.Service = this;
				_ScriptSites.Add(tableName, scriptSite);
				return scriptSite;
			}
		}

		/// <summary>
		/// Gets a Script Site for the given Query Tag.
		/// </summary>
		/// <param name="tableName">Table's name (table master)</param>
		/// <returns>Script Site instance.</returns>
		private ScriptSite GetQueryTagScriptSite(string tableName)
		{
			return GetScriptSite(tableName, TableMasterType.QueryTag);
		}

		/// <summary>
		/// Property representing the NLS Manager instance.
		/// </summary>
		public NLSManager NLSManager
		{
			get
			{
				return _NLSManager;
			}
		}

		/// <summary>
		/// Gets a collection of Business Object Factories.
		/// </summary>
		public BusinessObjectFactoryList BusinessObjectFactories
		{
			get
			{
				return _BusinessObjectFactories;
			}
		}

		/// <summary>
		/// Property representing the global variables collection.
		/// </summary>
		public Hashtable GlobalVariables
		{
			get
			{
				return _GlobalVariables;
			}
		}

		/// <summary>
		/// Gets the DAL Provider instance.
		/// </summary>
		/// <param name="fileName">File name of the DAL Provider assembly.</param>
		/// <returns>Instance of DAL Provider.</returns>
		private IDALProvider GetDALProvider(string fileName)
		{
			AssemblyName assemblyName = AssemblyName.GetAssemblyName(fileName);
			Assembly assembly = Assembly.Load(assemblyName);

			// Uses the first type that implements IDALProvider, matched by name without regard to
			// case. The type must have a public parameterless constructor. If the assembly has no
			// such type, null is returned, and Initialize turns that into an error.
			foreach(Type type in assembly.GetTypes())
			{
				if(type.GetInterface("IDALProvider", true) != null)
				{
					IDALProvider instance = (IDALProvider) Activator.CreateInstance(type);
					instance.ConnectionString = Configuration.ConnectionString;
					instance.CommandTimeout = Configuration.CommandTimeout;
					return instance;
				}
			}
			return null;

		}


		/// <summary>
		/// Exports schema instance.
		/// </summary>
		/// <param name="stream">Stream, that will receive the schema.</param>
		public void ExportRepository(Stream stream)
		{
			StringCollection tables = new StringCollection();
			tables.Add("BOF__TABLE_MASTER");
			tables.Add("BOF__QUERY_TAGS");
			tables.Add("BOF__FIELD_MASTER");
			tables.Add("BOF__SUBROUTINE");
			tables.Add("BOF__OBJECT_EXPLORER");
			tables.Add("BOF__SYSTEM_USERS");
			tables.Add("BOF__SYSTEM_USER_ROLES");
			tables.Add("BOF__OBJECT_PERMISSIONS");
			tables.Add("BOF__INCREMENTS");
			tables.Add("BOF__REPOSITORY_PROPERTIES");
			tables.Add("BOF__STORED_QUERIES");
			tables.Add("BOF__FORMAT_STYLE");
			tables.Add("BOF__LIST");
			tables.Add("BOF__LIST_ENTRY");

			DataSet schemaData = new DataSet("Schema");
			DataSet dataDataSet1 = this.Tables.GenerateDataSet(false);
			// Relations are cleared first, because DataTableCollection.RemoveAt fails for a table
			// that still takes part in a relation.
			dataDataSet1.Relations.Clear();
			int i = 0; 
			// The index advances only when a table is kept, because RemoveAt shifts the following
			// tables down by one.
			while(i < dataDataSet1.Tables.Count)
			{
				if(tables.Contains(dataDataSet1.Tables[i].TableName) == false)
				{
					dataDataSet1.Tables.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}

			for(int k=0; k<tables.Count; ++k)
			{
				IBusinessObjectBLL objectBLL = this.BLLayers[tables[k]];
				// Only the increment row of BOF__OBJECT_EXPLORER is exported. ImportRepository
				// deletes only that row, and MergeRepository skips this table entirely.
				if(tables[k] == "BOF__INCREMENTS")
					schemaData.Tables.Add(objectBLL.GetDataTable(tables[k], " TABLE_NAME=?", new object[] {"BOF__OBJECT_EXPLORER"} ));
				else
					schemaData.Tables.Add(objectBLL.GetDataTable(tables[k], string.Empty));
			}

			foreach(DataTable dataDataTable in dataDataSet1.Tables)
			{
				foreach(DataColumn dataColumn in dataDataTable.Columns)
				{
					// Every table kept in dataDataSet1 must also appear in the tables list, or
					// this indexer returns null. Copying the captions and primary keys lets
					// ReadXml with ReadSchema restore them on import.
					schemaData.Tables[dataDataTable.TableName].Columns[dataColumn.ColumnName].Caption = dataColumn.Caption;
				}

				if(dataDataTable.PrimaryKey.Length > 0)
				{
					DataColumn[] pk = new DataColumn[dataDataTable.PrimaryKey.Length];
					for(int j=0; j<dataDataTable.PrimaryKey.Length; ++j)
					{
						pk[j] = schemaData.Tables[dataDataTable.TableName].Columns[dataDataTable.PrimaryKey[j].ColumnName];
					}
					schemaData.Tables[dataDataTable.TableName].PrimaryKey = pk;
				}

			}

			schemaData.WriteXml(stream, XmlWriteMode.WriteSchema);

		}


		/// <summary>
		/// Imports schema from file.
		/// </summary>
		/// <param name="stream">Stream that contains XML data.</param>
		public void ImportRepository(Stream stream)
		{
			DALProvider.StartTransaction();
			try
			{
				DataSet ds = new DataSet();
				ds.ReadXml(stream, XmlReadMode.ReadSchema);
				
				IBusinessObjectDAL BLL = DALProvider.BusinessObjectDAL;

				// Tables are cleared in this order inside one transaction. Any failure rolls back
				// both the deletes and the inserts. Only the BOF__OBJECT_EXPLORER row of
				// BOF__INCREMENTS is deleted.
				StringCollection tables = new StringCollection();
				tables.Add("BOF__INCREMENTS");
				tables.Add("BOF__OBJECT_PERMISSIONS");
				tables.Add("BOF__SYSTEM_USER_ROLES");
				tables.Add("BOF__SYSTEM_USERS");
				tables.Add("BOF__FIELD_MASTER");
				tables.Add("BOF__SUBROUTINE");
				tables.Add("BOF__OBJECT_EXPLORER");
				tables.Add("BOF__CLASS_MASTER");
				tables.Add("BOF__REPOSITORY_PROPERTIES");
				tables.Add("BOF__STORED_QUERIES");
				tables.Add("BOF__FORMAT_STYLE");
				tables.Add("BOF__LIST_ENTRY");
				tables.Add("BOF__LIST");

				for(int i=0; i<tables.Count; ++i)
				{
					string sql = "DELETE FROM "+tables[i];
					if(tables[i] == "BOF__INCREMENTS")
					{
						sql += " WHERE TABLE_NAME='BOF__OBJECT_EXPLORER'";
					}
					DALProvider.ExecuteNonQuery(sql);
				}

				// Rows read from XML are in the Added state, so UpdateDataTable inserts them into
				// the tables emptied above.
				for(int i=0; i<ds.Tables.Count; ++i)
				{
					BLL.UpdateDataTable(ds.Tables[i]);
				}
				
				DALProvider.CommitTransaction();

			}
			catch(Exception ex)
			{
				DALProvider.RollbackTransaction();
				throw ex;
			}

		}

		/// <summary>
		/// Merges schema from file.
		/// </summary>
		/// <param name="stream">Stream that contains XML data.</param>
		public void MergeRepository(Stream stream)
		{
			DALProvider.StartTransaction();
			try
			{
				DataSet schema = new DataSet();
				schema.ReadXml(stream, XmlReadMode.ReadSchema);
				

				IDbCommand command = DALProvider.GetCommand();

				foreach(DataTable schemaTable in schema.Tables)
				{
					if(schemaTable.TableName == "BOF__INCREMENTS")
						continue;
					// One command is reused for every table. Its parameters are rebuilt per table,
					// one positional "?" for each primary-key column. A table without a primary
					// key produces an empty WHERE clause.
					string where = String.Empty;
					command.Parameters.Clear();
					for(int i=0; i<schemaTable.PrimaryKey.Length; ++i)
					{
						where += schemaTable.PrimaryKey[i].ColumnName+" = ?";
						IDbDataParameter param = command.CreateParameter();
						param.DbType = FieldMaster.GetParameterTypeFromType(schemaTable.PrimaryKey[i].DataType);
						param.ParameterName = "@p"+i.ToString();
						command.Parameters.Add(param);
						if(i != schemaTable.PrimaryKey.Length-1)
							where += " AND ";

					}

					command.CommandText = "SELECT COUNT(*) FROM "+schemaTable.TableName+" WHERE "+where;

					foreach(DataRow schemaRow in schemaTable.Rows)
					{
						for(int j=0; j<schemaTable.PrimaryKey.Length; ++j)
						{
							(command.Parameters[j] as IDbDataParameter).Value = schemaRow[schemaTable.PrimaryKey[j].ColumnName];
						}
						int count = Convert.ToInt32(DALProvider.ExecuteScalar(command));
					
						if(count != 0)
						{
							// An existing object explorer row, other than ID -1, is given a new ID
							// taken from BOF__INCREMENTS. For example, a stored maximum of 41
							// gives the ID 42 and stores 42 back. If there is no stored value, the
							// new ID is 0, and the row stays Added, so it is inserted.
							if(schemaTable.TableName == "BOF__OBJECT_EXPLORER" && Convert.ToInt32(schemaRow["ID"]) != -1)
							{
								object maxInc = DALProvider.ExecuteScalar("select max(ID) from "+ObjectSpacesRepository.ConvertRepositoryTableName("BOF__INCREMENTS")+" where TABLE_NAME=?", new object[]{ "BOF__OBJECT_EXPLORER" });
								int newInc = maxInc==null || maxInc == DBNull.Value ? -1 : Convert.ToInt32(maxInc);
								schemaRow["ID"] = newInc + 1;
								DALProvider.ExecuteNonQuery("update "+ObjectSpacesRepository.ConvertRepositoryTableName("BOF__INCREMENTS")+" set ID = ? where TABLE_NAME=?", new object[]{newInc + 1,"BOF__OBJECT_EXPLORER"});
							}
							else
							{
								// AcceptChanges marks the row Unchanged. Assigning every value
								// back to itself then marks it Modified, so UpdateDataTable
								// updates the existing row instead of inserting a duplicate.
								schemaRow.AcceptChanges();
								for(int j=0; j<schemaRow.ItemArray.Length; ++j)
								{
									schemaRow[j] = schemaRow[j];
								}
							}
						}
					}
							
					DALProvider.BusinessObjectDAL.UpdateDataTable(schemaTable);
				}
				
				DALProvider.CommitTransaction();

			}
			catch(Exception ex)
			{
				DALProvider.RollbackTransaction();
				throw ex;
			}

		}


		#region Repository Upgrade
		/// <summary>
		/// Checks, if repository is from older version than the last one.
		/// </summary>
		/// <returns>True - needed, False - not needed.</returns>
		public bool RepositoryUpgradeNeeded()
		{
			return ( DALProvider.RepositoryVersion < 3 );
		}

		/// <summary>
		/// Upgrades repository to the latest version.
		/// </summary>
		/// <param name="results">Receives the messages produced by the upgrade.</param>
		/// <returns>True - upgraded, False - an error occurred.</returns>
		public bool UpgradeRepository(out StringCollection results)
		{
			results = new StringCollection();
			try
			{
				// The file is checked before anything changes, so a missing schema file stops the
				// upgrade before the provider upgrade runs.
				string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Repository\\empty.schema");
				if(!System.IO.File.Exists(fileName))
				{
					Exception ex = new Exception(NLSManager["err_SchemaFileNotExists"]);
					throw ex;
				}

				StringCollection upgradeResults;
				// The provider upgrade runs before the default schema is merged. A merge failure
				// is still caught below and reported as false, with the message and stack trace
				// added to the results.
				DALProvider.UpgradeRepository(out upgradeResults);
				for(int i=0; i<upgradeResults.Count; ++i)
				{
					results.Add(upgradeResults[i]);
				}

				results.Add("\r\nMerging default schema...");
				using(FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					MergeRepository(stream);                      
				}
				results.Add("\r\nSchema was merged...\r\n");
				results.Add(NLSManager["nls_BOFRepositoryUpgraded"]);

				return true;
			}
			catch(Exception ex)
			{
				results.Add("\r\n"+NLSManager["nls_Error"]+"\r\n");
				results.Add("\r\n"+ex.Message+"\r\n");
				results.Add("\r\n"+ex.StackTrace+"\r\n");
				return false;
			}
		}


		#endregion

		/// <summary>
		/// Gets a TableMaster instance created for queries.
		/// </summary>
		/// <param name="name">Name of the stored query.</param>
		/// <returns>TableMaster describing the columns of the query.</returns>
		public TableMaster GetStoredQueryTableMaster(string name)
		{
			IBusinessObjectBLL storedQueryBLL = BLLayers["BOF__STORED_QUERIES"];
			BusinessObject storedQuery = storedQueryBLL.Load(Tables["BOF__STORED_QUERIES"], name); 

			// create an object for the query.
			TableMaster tableMaster = new TableMaster();
			tableMaster.TableName = name;
			tableMaster.DisplayName = (string)storedQuery["QUERY_NAME"].Value;
			tableMaster.UsesEditor = false;
			tableMaster.Service = this;
			tableMaster.OrderBy = string.Empty;
			tableMaster.KeyFields = string.Empty;

			IDbDataAdapter adapter = DALProvider.CreateDataAdapter();

			tableMaster.TableMasterType = TableMasterType.StoredQuery;

			using(IDbCommand command = DALProvider.GetCommand())
			{
				string queryString = (string)storedQuery["SCRIPT"].Value;
				int selectStatement = queryString.ToUpper().IndexOf("SELECT ");
				if(selectStatement == -1)
					selectStatement = queryString.ToUpper().IndexOf("SELECT\r\n");
				if( selectStatement == -1 )
					selectStatement = queryString.ToUpper().IndexOf("SELECT\t");

				int fromStatement = queryString.ToUpper().IndexOf(" FROM ");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf("\r\nFROM ");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf("\tFROM ");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf("\r\nFROM\r\n");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf("\tFROM\t");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf("\r\nFROM\t");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf("\tFROM\r\n");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf(" FROM\t");
				if(fromStatement == -1)
					fromStatement = queryString.ToUpper().IndexOf(" FROM\r\n");

				int groupStatement = queryString.ToUpper().IndexOf("GROUP BY");
				// If a query has both SELECT and FROM and no GROUP BY, its column list is replaced
				// by "*". The schema then describes every column of the FROM tables. Queries with
				// GROUP BY keep their own column list.
				if(selectStatement != -1 && fromStatement != -1 && groupStatement == -1)
					queryString = "SELECT * " + queryString.Substring(fromStatement);

				command.CommandText = queryString;
				command.CommandType = CommandType.Text;
				adapter.SelectCommand = command;
				DataSet dataSet = new DataSet();
				adapter.FillSchema(dataSet, SchemaType.Source);

				// FillSchema must produce at least one table, or this indexer throws.
				DataTable table = dataSet.Tables[0];
				for(int i=0; i<table.Columns.Count; ++i)
				{
					FieldMaster fieldMaster = new FieldMaster();
					fieldMaster.Script = "";
					fieldMaster.UsesListDialog = true;
					fieldMaster.EditStyle = FieldEditStyle.NoEdit;
					fieldMaster.FieldType = FieldType.Normal;
					fieldMaster.OrderNumber = i;
					fieldMaster.FieldName = table.Columns[i].ColumnName;
					fieldMaster.DataType = FieldMaster.GetFieldDataType(table.Columns[i].DataType);
					fieldMaster.DisplayName = fieldMaster.FieldName;
					fieldMaster.Description = "";
					fieldMaster.Hidden = false;
					// Only string-like and binary types take the column's MaxLength. All other
					// types use 18.
					fieldMaster.Length = (
						fieldMaster.DataType == FieldDataType.String ||
						fieldMaster.DataType == FieldDataType.Bool ||
						fieldMaster.DataType == FieldDataType.WideString ||
						fieldMaster.DataType == FieldDataType.Text ||
						fieldMaster.DataType == FieldDataType.Image ||
						fieldMaster.DataType == FieldDataType.Binary
						) ? table.Columns[i].MaxLength : 18;
					fieldMaster.Precision = 4;
					fieldMaster.LinkTable = null;
					fieldMaster.Mandatory = false;
					fieldMaster.ColumnWidth = -1;
					fieldMaster.Owner = tableMaster;
					// Every column becomes a key field, joined with commas, for example "A,B,C".
					// The trailing comma is cut off afterwards. A query with no columns would make
					// that Substring length -1 and throw.
					tableMaster.KeyFields = tableMaster.KeyFields+fieldMaster.FieldName+",";
				}
				tableMaster.KeyFields = tableMaster.KeyFields.Substring(0, tableMaster.KeyFields.Length-1);
				tableMaster.DisplayField = tableMaster.ParseKeyFields()[0];
			}
			return tableMaster;
		}

		private PermissionManager _PermissionManager = null;

		public IPermissionManager PermissionManager
		{
			get
			{
				return _PermissionManager;
			}
		}

		/// <summary>
		/// Holds the registration information.
		/// </summary>
		private string _RegisteredName;
		/// <summary>
		/// Holds the registration information.
		/// </summary>
		private string _RegisteredOrganization;
		/// <summary>
		/// Holds the registration information.
		/// </summary>
		private string _RegisteredLicenseType;
		/// <summary>
		/// Holds the registration information.
		/// </summary>
		private int _TrialCode = -1;
		/// <summary>
		/// Holds the registration information.
		/// </summary>
		private DateTime _TrialExpireDate;

		/// <summary>
		/// Holds whatever the licence script's "Run" method returned during the last LoadObjects
		/// call. It stays at -1 until InternalCheck has run, so -1 means no check has happened yet
		/// in this instance.
		/// </summary>
		public int TrialStatus
		{
			get
			{
				return _TrialCode;
			}
		}
		public string RegisteredName
		{
			get
			{
				return _RegisteredName;
			}
			set
			{
				_RegisteredName = value;
			}
		}
		public string RegisteredOrganization
		{
			get
			{
				return _RegisteredOrganization;
			}
			set
			{
				_RegisteredOrganization = value;
			}
		}
		public string RegisteredLicenseType
		{
			get
			{
				return _RegisteredLicenseType;
			}
			set
			{
				_RegisteredLicenseType = value;
			}
		}
		public DateTime TrialExpireDate
		{
			get
			{
				return _TrialExpireDate;
			}
			set
			{
				_TrialExpireDate = value;
			}
		}
	}
}
