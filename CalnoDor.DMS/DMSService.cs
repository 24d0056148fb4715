/*
 * Reads DMS.config from the base directory into BOFService settings and a list of plugin modules,
 * then creates each module's plugin. Callers run Initialize first, which parses the configuration
 * and then initializes BOFService. They then run Load, which creates the plugins and only
 * afterwards asks BOFService to load its objects. Load run before Initialize finds no modules. The
 * service registers itself in BOFService's global variables.
 */
using System;
using System.IO;
using System.Xml;

using CalnoDor.BOF;

using System.Resources;

namespace CalnoDor.DMS
{
	[Serializable]
	public class DMSService : MarshalByRefObject,IDMSService
	{
		private CalnoDor.BOF.BOFService      _BOFService;
		private DMSModuleList   _DMSModules;

		private string          _ServiceBaseDirectory;

		public DMSService()
		{
			_DMSModules		= new DMSModuleList();
			_BOFService = new CalnoDor.BOF.BOFService();
			_BOFService.GlobalVariables.Add("DMSService",this);
			_ServiceBaseDirectory=AppDomain.CurrentDomain.BaseDirectory;
		}

		protected void LoadConfig()
		{
			try
			{
				XmlDocument xmlDoc=new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched.
				xmlDoc.XmlResolver=null;
				using(StreamReader reader=new StreamReader(_ServiceBaseDirectory+"DMS.config"))
				{
					xmlDoc.Load(reader);
					XmlNode rootNode=xmlDoc.SelectSingleNode("configuration");
					XmlNode DMSConfigure=rootNode.SelectSingleNode("DMS").SelectSingleNode("BLLPlugins");
					XmlNode objectSpacesNode=rootNode.SelectSingleNode("objectspaces");
					// database configuration
					XmlNode DALProvider=objectSpacesNode.SelectSingleNode("DALProvider");
					XmlNode conn=DALProvider.SelectSingleNode("connection");
					// commandTimeout is optional; the attributes read below are required, and a
					// missing one throws and is wrapped by the catch.
					if((conn!=null)&&(conn.Attributes["commandTimeout"]!=null))
					{
						_BOFService.Configuration.CommandTimeout=Int32.Parse(conn.Attributes["commandTimeout"].Value);
					}

					XmlNode fileNode=DALProvider.SelectSingleNode("assembly");
					string fileName=fileNode.Attributes["fileName"].Value;
					// A name without a backslash is taken as relative, so Dal.dll becomes the base
					// directory followed by Dal.dll, while a full path is kept as it is.
					if (fileName.IndexOf(@"\")==-1)
					{
						fileName=_ServiceBaseDirectory+fileName;
					}
					_BOFService.Configuration.DALProviderFileName=fileName;
					// localization configuration
					XmlNode languageNode=objectSpacesNode.SelectSingleNode("localization");
					_BOFService.Configuration.NLSLanguage=languageNode.Attributes["NLSLanguage"].Value;
					// A language value of en gives the base directory, a backslash, then
					// enNLS.xml.
					_BOFService.Configuration.NLSFileName=_ServiceBaseDirectory + @"\" + _BOFService.Configuration.NLSLanguage+"NLS.xml";
					// other configuration
					XmlNode otherConfig=objectSpacesNode.SelectSingleNode("configuration");
					_BOFService.AllowConfigureRepositoryTables=Boolean.Parse(otherConfig.Attributes["allowConfigureRepositoryTables"].Value);
					_BOFService.Configuration.ForceScriptCompile=Boolean.Parse(otherConfig.Attributes["forceScriptCompile"].Value);
					// load Plugins
					foreach(System.Xml.XmlNode node in DMSConfigure.ChildNodes)
					{
						// Only element children count, so comments and whitespace are skipped;
						// plugin paths are always prefixed with the base directory, unlike the DAL
						// path.
						if (node.NodeType==XmlNodeType.Element)
						{
							DMSModule module=new DMSModule(this);
							module.ModuleName=System.IO.Path.GetFileNameWithoutExtension(node.Attributes["fileName"].Value);
							module.AssemblyFileName=_ServiceBaseDirectory+node.Attributes["fileName"].Value;
							Modules.Add(module.ModuleName,module);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a null node from a missing section, is rethrown with the
				// localized message and the original error as the inner exception.
				Exception exDMS=new Exception(_BOFService.NLSManager["err_DMSLoadConfig"],ex);
				throw exDMS;
			}
		}

		protected void LoadModules()
		{
			Exception exDMS=null;
			try
			{
				foreach(DMSModule module in _DMSModules.Values)
				{
					// Each module is tried separately, so one failing plugin does not stop the
					// rest; the kept exception names the last module that failed.
					try
					{
						module.CreatePlugin();
					}
					catch(Exception ex)
					{
						if (exDMS==null)
						{
							exDMS=new Exception(this._BOFService.NLSManager["err_DMSLoadModuleError"]+module.ModuleName,ex);
						}
						else
						{
							exDMS=new Exception(this._BOFService.NLSManager["err_DMSLoadModuleError"]+module.ModuleName,ex);
						}
					}
				}
				if (exDMS!=null)
				{
					throw exDMS;
				}
			}
			catch(Exception ex)
			{
				// Everything thrown here, including the rethrow above, is wrapped once more.
				Exception cex=new Exception("An error was occured while trying to load configuration settings",ex);
				throw cex;
			}
		}

		public void Load()
		{
			LoadModules();
			BOFService.LoadObjects();
		}

		public void Initialize()
		{
			LoadConfig();
			_BOFService.Initialize();
		}
		#region IBOFService Members

		public IBOFService BOFService
		{
			get
			{
				return _BOFService;
			}
		}

		public DMSModuleList Modules
		{
			get
			{
				return _DMSModules;
			}
		}

		public virtual string ServiceBaseDirectory
		{
			get
			{
				return this._ServiceBaseDirectory;
			}
			set
			{
				this._ServiceBaseDirectory=value;
			}
		}
		#endregion
	}
}
