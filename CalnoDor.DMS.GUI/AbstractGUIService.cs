/*
 * Holds GUI-side service state: a tree of commands, a list of data source descriptions and
 * localization settings. Constructing a service makes it the static CurrentService and gives
 * TableMaster its default business-object service. Commands can be searched by any string
 * property, flattened to their runnable nodes, or reduced to a hash that depends on what the
 * current user may execute. Data sources round-trip through an XML file. LoadDataSources reads the
 * first file found among three folders, and SaveDataSources writes the list, with connection
 * strings encrypted, to the per-user application data folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using CalnoDor.BOF;
using System.Xml;

namespace CalnoDor.DMS.GUI
{
    /// <summary>
    /// Describes one data source; ToString returns Description, so its text form is that
    /// description.
    /// </summary>
    [Serializable]
    public class DMSDataSourceInfo{
        private string _ConnectionString;
        private string _Description;
        private bool _PermanentConnection;
        private AuthorizationType _AuthorizationType;
        private string _RepositoryTablesSchema;
        public string ConnectionString
        {
            get{return _ConnectionString;}
            set{_ConnectionString=value;}
        }
        public string Description
        {
            get{return _Description;}
            set{_Description=value;}
        }
        public bool PermanentConnection
        {
            get{return _PermanentConnection;}
            set{_PermanentConnection=value;}
        }
        public AuthorizationType AuthorizationType
        {
            get{return _AuthorizationType;}
            set{_AuthorizationType=value;}
        }
        public override string ToString()
        {
            return Description;
        }

        public string RepositoryTablesSchema
        {
            get { return _RepositoryTablesSchema; }
            set { _RepositoryTablesSchema = value; }
        }

    }
    /// <summary>
    /// ArrayList limited to DMSDataSourceInfo: the object overloads cast and forward to the typed
    /// ones, so other types raise InvalidCastException, and range operations are refused.
    /// </summary>
    [Serializable]
    public class DMSDataSourceInfoList:System.Collections.ArrayList
    {
        private AbstractGUIService _Service;
        internal DMSDataSourceInfoList(){
        }
        public DMSDataSourceInfoList(AbstractGUIService service){
            _Service=service;
        }
        public Int32 Add( DMSDataSourceInfo item ) 
        { 
            return base.Add( (object) item ); 
        } 

        /// <summary>
        /// Forwards to the typed overload, which calls base.Add, so there is no recursion.
        /// </summary>
        public override Int32 Add( object value ) 
        { 
            return Add( (DMSDataSourceInfo) value ); 
        }
        

        public void Insert( Int32 index, DMSDataSourceInfo value ) 
        { 
            base.Insert( index, (object) value ); 
        } 

        public override void Insert( Int32 index, object value ) 
        { 
            Insert(index, (DMSDataSourceInfo) value ); 
        }
        public override void AddRange(System.Collections.ICollection c)
        {
            throw new NotSupportedException("This feature is not supported");
        }
        public override void InsertRange( int index, ICollection c )
        {
            throw new NotSupportedException("This feature is not supported");
        }
        /* ********** indexers ********** */
        public DMSDataSourceInfo this[int index] 
        { 
            get { return (DMSDataSourceInfo) base[index]; }
            set { base[index] = value ; } 
        }

     }

	/// <summary>
	/// Deriving from MarshalByRefObject lets the service be used by reference across application
	/// domain boundaries.
	/// </summary>
	public class AbstractGUIService:System.MarshalByRefObject
	{
		protected IDMSService _IDMSService;
		protected string _ServiceBaseDirectory;
		protected string _NLSLanguage;        
		protected DMSDataSourceInfo _ActiveDataSource;

		protected ArrayList _Commands;

		protected DMSDataSourceInfoList _DMSDataSourceInfoList;
		protected NLSManager _NLSManager;
        protected static AbstractGUIService _CurrentService;
		/// <summary>
		/// Each new instance replaces CurrentService, so the static always points at the most
		/// recently constructed service.
		/// </summary>
		public AbstractGUIService()
		{
            _CurrentService=this;
			_IDMSService=new DMSService();
			_ServiceBaseDirectory=AppDomain.CurrentDomain.BaseDirectory;
			_Commands=new ArrayList();
			_DMSDataSourceInfoList=new DMSDataSourceInfoList(this);
            TableMaster.DefaultService = _IDMSService.BOFService;
        }
        public static AbstractGUIService CurrentService
        {
            get { return _CurrentService; }
        }
		public DMSDataSourceInfo ActiveDataSource
		{
			get{return _ActiveDataSource;}
			// Also pushes the source's table schema into the shared ObjectSpacesRepository
			// setting, so choosing a source affects later repository access.
			set
			{
				_ActiveDataSource=value;
                ObjectSpacesRepository.RepositoryTablesSchema = _ActiveDataSource.RepositoryTablesSchema;
                
			}
		}
		public IDMSService DMSService
		{
			get{return _IDMSService;}
		}
        
        

		public System.Collections.ArrayList Commands
		{
			get{return _Commands;}
		}
		/// <summary>
		/// Checks every command at this level first, then descends into each child list in order,
		/// and returns the first match. commandProperty must name a public string property of
		/// AbstractCommand, which is read by reflection.
		/// </summary>
		private AbstractCommand FindCommandInternal(string searchKey,string commandProperty,ArrayList commands)
		{
			if(commands.Count==0)return null;
			Type t =typeof(AbstractCommand);
			PropertyInfo p =t.GetProperty(commandProperty);
			for(int i=0;i<commands.Count;i++)
			{
				if(((string)p.GetValue(commands[i],null))==searchKey)
					return (AbstractCommand)commands[i];
			}
			for(int i=0;i<commands.Count;i++)
			{
				AbstractCommand result=FindCommandInternal(searchKey,commandProperty,(commands[i] as AbstractCommand).Children);
				if(result!=null) 
					return result;
			}
			return null;
		}
		
		public AbstractCommand FindCommand(string commandName)
		{
			return FindCommand(commandName,"Name");
		}
		public AbstractCommand FindCommand(string searchKey,string commandProperty)
		{
			return FindCommandInternal(searchKey,commandProperty,Commands);
		}
		/// <summary>
		/// XOR makes the result independent of order. It changes when commands are added or
		/// removed, or when they gain or lose execute permission.
		/// </summary>
		public int GetCommandsHashCode()
		{
			int hashCode=0;
			foreach(AbstractCommand c in Commands)
			{
				hashCode^=GetCommandHashCode(c);
			}
			return hashCode;
		}
		/// <summary>
		/// Combines the children's hashes with this command's own hash, which is included only if
		/// the user can execute it or it is a Category. E.g. children hashing 5 and 3 under an
		/// allowed command hashing 6 give 5^3^6 = 0; if denied, the result is 5^3 = 6.
		/// </summary>
		private int GetCommandHashCode(AbstractCommand command)
		{
			int hashCode=0;
			string userName=this.DMSService.BOFService.SecurityInformation.UserName;
            
            if(command.Children!=null)
			{
				foreach(AbstractCommand c in command.Children)
				{
					hashCode^= GetCommandHashCode(c);
				}
			}
			BusinessObjectPermission permissionObj = 
				this.DMSService.BOFService.PermissionManager.GetPermission("SYSTEM_FUNCTIONS",userName,command.Id);
			if(permissionObj.CanExecute||command.CommandType==DMS.GUI.CommandType.Category)
				hashCode^=command.GetHashCode();
			return hashCode;
		}

		public NLSManager NLSManager{get{return _NLSManager;}}
		public string NLSLanguage{get{return _NLSLanguage;}}
		protected virtual void LoadConfig()
		{
			try
			{
				XmlDocument doc=new XmlDocument();
				// With no resolver, external references in the file are not fetched.
				doc.XmlResolver=null;
				// The path is concatenated without a separator, so the base directory is expected
				// to end with one.
				using(StreamReader sr=new StreamReader(_ServiceBaseDirectory+"DMS.config"))
				{
					doc.Load(sr);
					
					XmlNode mainNode=doc.SelectSingleNode("configuration");
					mainNode=mainNode.SelectSingleNode("DMS");
					XmlNode localeNode=mainNode.SelectSingleNode("localization");
					// Reads configuration/DMS/localization/@NLSLanguage. Any missing node or
					// attribute fails and is rethrown wrapped.
					_NLSLanguage=localeNode.Attributes["NLSLanguage"].Value;
				}

			}
			catch(Exception ex)
			{
				Exception exception=
					new Exception("An error was occured while trying to load configuration settings",ex);
				throw exception;
			}
		}

		
		public string ServiceBaseDirectory{get{return _ServiceBaseDirectory;}}

		public DMSDataSourceInfoList DataSourceInfoList
		{
			get{return _DMSDataSourceInfoList;}
			set{_DMSDataSourceInfoList=value;}
		}
		/// <summary>
		/// Looks in the per-user application data folder, then the service base directory, then the
		/// personal documents folder. If none holds the file, the current list is left as it is.
		/// </summary>
		public void LoadDataSources()
		{
			try
			{
				string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				appDataFolder+="\\DM Automation\\Business Applications Architect\\";
				string configFileName = appDataFolder+"DMSDataSources.config";
				if (!File.Exists(configFileName))
				{
					appDataFolder = this._ServiceBaseDirectory;
					configFileName = appDataFolder + "DMSDataSources.config";
					if (!File.Exists(configFileName))
					{
						appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
						appDataFolder +="\\DM Automation\\Business Applications Architect\\";
						configFileName = appDataFolder+"DMSDataSources.config";
					}
				}
				
				if(!File.Exists(configFileName))
					return;
				XmlDocument doc=new XmlDocument();
				doc.XmlResolver=null;
				// From here on, a failure is swallowed by the empty catch, leaving whatever
				// entries were read before it.
				DataSourceInfoList.Clear();
				using(StreamReader sr=new StreamReader(configFileName))
				{
					doc.Load(sr);
				
					XmlNode mainNode=doc.SelectSingleNode("configuration");
					mainNode=mainNode.SelectSingleNode("DMS");

					mainNode=mainNode.SelectSingleNode("DataSources");
					
					XmlNodeList dataSourcesList=mainNode.SelectNodes("connection");
					_DMSDataSourceInfoList.Clear();
					
					foreach(XmlNode node in dataSourcesList)
					{
                        
						DMSDataSourceInfo ds=new DMSDataSourceInfo();
						ds.Description=node.Attributes["description"].Value;
						// Stored encrypted; SaveDataSources encrypts with the same key argument,
						// so both calls must change together.
						ds.ConnectionString=RC2Cryptor.DecryptString(node.Attributes["connectionString"].Value,"ConnectionString");
						// Boolean.Parse accepts the "True"/"False" text that SaveDataSources
						// writes. authorizationType holds the enum's integer value.
						ds.PermanentConnection=Boolean.Parse(node.Attributes["permanentConnection"].Value);
						ds.AuthorizationType=(AuthorizationType) Int32.Parse (node.Attributes["authorizationType"].Value);
                        // Optional attribute; when it is absent, the schema stays null.
                        if (node.Attributes.GetNamedItem("repositoryTablesSchema") != null)
                        {
                            ds.RepositoryTablesSchema = node.Attributes["repositoryTablesSchema"].Value;
                        }
						_DMSDataSourceInfoList.Add(ds);
					}
                }
			}
			catch{}
		}
		/// <summary>
		/// Always writes to the application data folder, the first place LoadDataSources looks, and
		/// replaces any existing file. The attributes match those that LoadDataSources reads.
		/// </summary>
		public void SaveDataSources()
		{
			try
			{
                string configFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                configFileName += "\\DM Automation\\Business Applications Architect";
                if (!Directory.Exists(configFileName) )
                {
                    Directory.CreateDirectory(configFileName);
                }
				XmlDocument doc=new XmlDocument();
				XmlNode newNode;
				XmlNode mainNode=doc.CreateNode(XmlNodeType.Element,"configuration","");
				XmlNode DMSNode=doc.CreateNode(XmlNodeType.Element,"DMS","");
				mainNode.AppendChild(DMSNode);
				XmlNode dataSourcesNode=doc.CreateNode(XmlNodeType.Element,"DataSources","");
				DMSNode.AppendChild(dataSourcesNode);
				
				int dsListMaxIndex=_DMSDataSourceInfoList.Count;
				for(int i=0;i<dsListMaxIndex;i++)
				{
					newNode=doc.CreateNode(XmlNodeType.Element,"connection","");
					XmlAttribute attr;
					

					attr=doc.CreateAttribute("description");
					attr.Value=_DMSDataSourceInfoList[i].Description;
					newNode.Attributes.Append(attr);
					
					attr=doc.CreateAttribute("connectionString");
					attr.Value=RC2Cryptor.EncryptString(_DMSDataSourceInfoList[i].ConnectionString,"ConnectionString");
					newNode.Attributes.Append(attr);

					attr=doc.CreateAttribute("permanentConnection");
					attr.Value=_DMSDataSourceInfoList[i].PermanentConnection.ToString();
					newNode.Attributes.Append(attr);

					dataSourcesNode.AppendChild(newNode);
					attr=doc.CreateAttribute("authorizationType");
					
					attr.Value=((int)_DMSDataSourceInfoList[i].AuthorizationType).ToString();
					newNode.Attributes.Append(attr);
					dataSourcesNode.AppendChild(newNode);
                    attr = doc.CreateAttribute("repositoryTablesSchema");

                    attr.Value = _DMSDataSourceInfoList[i].RepositoryTablesSchema;
                    newNode.Attributes.Append(attr);
                    dataSourcesNode.AppendChild(newNode);
	
				}
				doc.AppendChild(mainNode);
		
				using(StreamWriter sw=new StreamWriter(configFileName + "\\DMSDataSources.config",false))
				{
					doc.Save(sw);
				}



			}
			catch(Exception ex)
			{
				Exception exception=
					new Exception(NLSManager["err_DMSSaveConfig"],ex);
				throw exception;
			}
		}
	
		/// <summary>
		/// Post-order walk: children are added before their parent, and only nodes of type Command
		/// (or its alias Reference) are kept.
		/// </summary>
		private void AddCommandTreeToArray(AbstractCommand rootCommand,ArrayList commands)
		{
			
			if(rootCommand.Children!=null&&rootCommand.Children.Count>0)
			{
				for(int j=0;j<rootCommand.Children.Count;j++)
				{
					AddCommandTreeToArray((AbstractCommand)rootCommand.Children[j],commands);
				}
			}

			if(rootCommand.CommandType==CommandType.Command)
				commands.Add(rootCommand);
			
		}
		/// <summary>
		/// E.g. a top-level folder F holding commands a and b, followed by command c, yields [a, b,
		/// c]; F is left out.
		/// </summary>
		public ArrayList GetCommandsList()
		{
			ArrayList commands=new ArrayList();
			for(int i=0;i<Commands.Count;i++)
			{
				AddCommandTreeToArray((AbstractCommand)Commands[i],commands);
			}
			return commands;
		}
	}
}
