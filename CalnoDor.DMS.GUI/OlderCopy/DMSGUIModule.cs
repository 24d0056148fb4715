/*
 * Loads GUI plugin assemblies named in DMS.config and builds the application's startup and command
 * tree around them. Each DMSGUIModule loads its assembly once and creates an instance of the first
 * concrete type in it that implements IDMSGUIPlugin. DMSGUIModuleList holds these modules and
 * looks them up by module name. In DMSGUIService.Initialize, LoadConfig must run before
 * LoadModules, because it fills the module list and the style and language settings. A data-source
 * dialog then repeats until a load succeeds or the user cancels. After that, data-service modules
 * and then GUI plugins are initialized, schema commands are added under a configuration folder,
 * and every leaf command name is registered with the permission manager before the menus are
 * built. The service also reads and writes the data-source list as XML with encrypted connection
 * strings, and fills report datasets from business objects for preview.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using System.Collections;
using System.Collections.Specialized;
using CalnoDor.DMS;
using DevExpress.XtraBars;
using NineRays.Reporting.Components;
using NineRays.Reporting.View;
using ADODB;
using System.ComponentModel;
using NineRays.Reporting.DOM;
using System.Data;
using System.Drawing.Printing;


namespace CalnoDor.DMS.GUI
{
	/// <summary>
    /// Module runtime object with dynamic loading support
	/// </summary>
	public class DMSGUIModule
	{
		// DMS GUI service link
		private DMSGUIService _DMSGUIService;
        // Module name (relative file name - AppGUI1.dll for example)
		private string _ModuleName;
		// Full file name
		private string _AssemblyFileName;
        // Abstract assembly representation
		private Assembly _AppAssembly;
        // GUI plugin instance field
		private IDMSGUIPlugin _DMSGUIPlugin = null;
        // Assembly loading flag
		private bool _AssemblyLoaded = false;
        /// <summary>
        /// Create instance of DMSGUIModule object with service param
        /// </summary>
		public DMSGUIModule(DMSGUIService service)
		{
			// Only the service link is set here; ModuleName and AssemblyFileName must be assigned
			// before CreatePlugin is called, as LoadConfig does for each PLPlugin element.
			_DMSGUIService = service;
		}

        /// <summary>
        /// DMS GUI service link
        /// </summary>
        public DMSGUIService Service
        {
            get { return _DMSGUIService; }
        }

        /// <summary>
        /// Module name (AppGUI1.dll for example)
        /// </summary>
        public string ModuleName
        {
            // This value is the key FindByKey compares with ==, so lookups by name are
            // case-sensitive and ordinal.
            get { return _ModuleName; }
            set { _ModuleName = value; }
        }

        /// <summary>
        /// Assembly loader
        /// </summary>
		private void LoadAssembly()
		{
			// The flag makes loading happen once per module. If GetAssemblyName or Load throws,
			// the flag stays false, so the next CreatePlugin call tries again.
			if (!_AssemblyLoaded)
			{
                // GetAssemblyName reads the assembly identity from the file without loading it;
                // Assembly.Load then loads by that identity.
                AssemblyName appAssemblyName = AssemblyName.GetAssemblyName(_AssemblyFileName);
                _AppAssembly = Assembly.Load(appAssemblyName);
                _AssemblyLoaded = true;
			}
		}

        /// <summary>
        /// Create plugin automatically at runtime if DMSGUIPlugin don't defined
        /// </summary>
		public IDMSGUIPlugin GetPlugin()
		{
			// Locking on the module instance stops two threads from each creating a plugin. The
			// null check inside the lock means creation happens at most once, until the setter
			// stores null again.
			lock(this)
			{
				if (_DMSGUIPlugin == null)
				{
					_DMSGUIPlugin = CreatePlugin();
				}
			}
			return _DMSGUIPlugin;
		}
		
        /// <summary>
        /// Create GUI plugin for module dynamicly
        /// </summary>
        /// <returns></returns>
		public IDMSGUIPlugin CreatePlugin()
		{
			// This method does not look for an existing plugin. Every call scans the assembly and
			// creates a new instance, which replaces the cached field; LoadModules relies on this
			// to create the plugins at startup.
			LoadAssembly();
			foreach (Type moduleType in _AppAssembly.GetTypes())
			{
				// GetInterface matches by simple name, so any implemented interface called
				// IDMSGUIPlugin qualifies. Interfaces and abstract types are skipped because they
				// can't be instantiated. The first match in GetTypes order wins, and Activator
				// needs a public parameterless constructor on it.
				if ((moduleType.GetInterface("IDMSGUIPlugin") != null)&&(!moduleType.IsInterface)&&(!moduleType.IsAbstract))
				{
					_DMSGUIPlugin = (IDMSGUIPlugin)Activator.CreateInstance(moduleType);
					return (IDMSGUIPlugin)_DMSGUIPlugin;
				}
			}
			// Returns null when no type qualifies. The cached field then stays null, so each later
			// read of DMSGUIPlugin rescans the assembly.
			return null;
		}

        /// <summary>
        /// Base GUI plugin for module
        /// </summary>
        public IDMSGUIPlugin DMSGUIPlugin
        {
            // Reading creates the plugin on demand through GetPlugin; setting null makes the next
            // read create a fresh one.
            get { return GetPlugin(); }
            set { _DMSGUIPlugin = value; }
        }

        /// <summary>
        /// Full name of the module assembly
        /// </summary>
        public string AssemblyFileName
        {
            get { return _AssemblyFileName; }
            set { _AssemblyFileName = value; }
        }
	}

    /// <summary>
    /// List of the GUI modules
    /// </summary>
	public class DMSGUIModuleList:ArrayList
	{
        /// <summary>
        /// Get GUI module by index
        /// </summary>
		public new DMSGUIModule this[int i]
		{
			get
			{
				// The cast throws InvalidCastException if something other than a DMSGUIModule was
				// added through the untyped ArrayList.Add.
				return (DMSGUIModule)base[i];
			}
			set
			{
				base[i] = value;
			}
		}

        /// <summary>
        /// Get GUI module by key value
        /// </summary>
        public DMSGUIModule this[string key]
        {
            get
            {
                // Returns null when no module has this name; the list is never searched past the
                // first match.
                int idx = FindByKey(key);
                if (idx != -1) return this[idx];
                return null;
            }
            set
            {
                // For an unknown name the setter does nothing: it neither adds the module nor
                // throws.
                int idx = FindByKey(key);
                if (idx != -1) this[idx] = value;
            }
        }

        /// <summary>
        /// Find the DMSGUIModule by the ModuleName property
        /// </summary>
        public int FindByKey(string key)
        {
            // Linear scan that returns the first match, so with duplicate module names the later
            // entries can't be reached by key. An empty list or a missing name gives -1.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ModuleName == key)
                {
                    return i;
                }
            }
            return -1;
        }
	}
 
    /// <summary>
    /// Service for DMSGUI support
    /// </summary>

    public class DMSGUIService : MarshalByRefObject 
    {
        /// <summary>
        /// Filled by LoadConfig in PLPlugins order. That order decides the sequence in which
        /// plugins are created and initialized.
        /// </summary>
        private DMSGUIModuleList _DMSGUIModules;
        private IDMSService _IDMSService;
        private string _ServiceBaseDirectory;
        /// <summary>
        /// Null until Initialize clones the data service's NLS table. GetNLSText checks for this,
        /// so LoadModules can still build error messages before then.
        /// </summary>
        private NLSManager _NLSManager;
        private IApplicationMainForm _ApplicationMainForm;
        /// <summary>
        /// Suffix taken from the localization element and inserted into the GUI language file name;
        /// for example ".EN" gives DMSGUI.ENNLS.xml under the base directory.
        /// </summary>
        private string _NLSLanguage;
        /// <summary>
        /// Assigned through the ActiveDataSource property, whose setter also pushes the schema into
        /// ObjectSpacesRepository.
        /// </summary>
        private DMSDataSourceInfo _ActiveDataSource;
        /// <summary>
        /// Top-level command nodes only; deeper nodes hang off each command's Children list.
        /// </summary>
        private ArrayList _Commands;
        private DMSDataSourceInfoList _DMSDataSourceInfoList;
        /// <summary>
        /// Empty selects the default splash form; otherwise the value is a path relative to
        /// ServiceBaseDirectory.
        /// </summary>
        private string _SplashScreenImage = String.Empty;
		// GUI settings
        private string _PainterStyle = "OfficeXP";
        /// <summary>
        /// These defaults apply when DMS.config has no guiStyle element.
        /// </summary>
        private string _ControlStyle = "WindowsXP";
        private string _ControlSkin = "OfficeXP";
        private bool _UseStandardControls = false;
        private bool _UseToolbarCustomization = false;
        /// <summary>
        /// Copied from the BOF service's TrialStatus after each successful load, and set to 0 once
        /// the trial-over dialog is accepted; read back through the internal TrialStatus property.
        /// </summary>
        private int _TrialCode;
        /// <summary>
        /// Container that the export filters and each report generator are created in.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Static and overwritten by every constructor call, so CurrentService returns the most
        /// recently constructed service.
        /// </summary>
        private static  DMSGUIService _CurrentService = null;
        private NineRays.Reporting.Export.RTF.RTFExportFilter rtfExportFilter1;
        private NineRays.Reporting.Export.PDF.PDFExportFilter pdfExportFilter1;
        private NineRays.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private NineRays.Reporting.Export.ExcelXML.ExcelXMLExportFilter excelXMLExportFilter1;
        private NineRays.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private NineRays.Reporting.Export.CSV.CSVExportFilter csvExportFilter1;

        /// <summary>
        /// Create DMSGUIService instance and initialize singleton property _CurrentService
        /// </summary>
        public DMSGUIService()
        {
            // Assigned before the other members are built, so CurrentService already returns this
            // instance while they are being created.
            _CurrentService = this;
            _DMSGUIModules = new DMSGUIModuleList();
            _IDMSService = new DMSService();
            _ServiceBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            _ApplicationMainForm = new DMSGUIMainForm();
            _Commands = new ArrayList();
            _DMSDataSourceInfoList = new DMSDataSourceInfoList(this);
            // Sets the static TableMaster.DefaultService to this service's BOF layer, a
            // process-wide setting that any later-constructed service replaces.
            TableMaster.DefaultService = _IDMSService.BOFService;
            // The container must exist before the filters, since each filter is constructed into
            // it.
            components = new System.ComponentModel.Container();
            this.rtfExportFilter1 = new NineRays.Reporting.Export.RTF.RTFExportFilter(this.components);
            this.htmlExportFilter1 = new NineRays.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.pdfExportFilter1 = new NineRays.Reporting.Export.PDF.PDFExportFilter(this.components);
            this.excelExportFilter1 = new NineRays.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXMLExportFilter1 = new NineRays.Reporting.Export.ExcelXML.ExcelXMLExportFilter(this.components);
            this.csvExportFilter1 = new NineRays.Reporting.Export.CSV.CSVExportFilter(this.components);
        }

        public static DMSGUIService CurrentService
        {
            get
            {
                return _CurrentService;
            }
        }

        public DMSDataSourceInfo ActiveDataSource
        {
            get {return _ActiveDataSource;  }
            set {
                     _ActiveDataSource = value;
                    // The setter copies the source's schema into the static
                    // ObjectSpacesRepository.RepositoryTablesSchema, so choosing a data source
                    // changes a process-wide setting.
                    ObjectSpacesRepository.RepositoryTablesSchema = _ActiveDataSource.RepositoryTablesSchema;
                }
        }

        public bool UseStandardControls
        {
            // Set only from the guiStyle element in LoadConfig; without that element it stays
            // false.
            get { return _UseStandardControls; }
        }

        public bool UseToolbarCustomization
        {
            get { return _UseToolbarCustomization; }
        }

        public string PainterStyle
        {
            get { return _PainterStyle; }
        }

        public string ControlStyle
        {
            get { return _ControlStyle; }
        }

        public string ControlSkin
        {
            get { return _ControlSkin; }
        }

        /// <summary>
        /// DMSService readonly property
        /// </summary>
        public IDMSService DMSService 
        {
            get {return _IDMSService;}
        }

        /// <summary>
        /// Module collection
        /// </summary>
        public DMSGUIModuleList Modules 
        {
            get {return _DMSGUIModules;}
        }

        public ArrayList Commands
        {
            get {return _Commands;}
        }

        /// <summary>
        /// Recursively searches the specified Command by the name parameter in the commands list and child folders
        /// </summary>
        private AbstractCommand FindCommandInternal(string commandName, ArrayList commands)
        {
            // An empty list ends the recursion. All names at the current level are checked before
            // any child list is searched, so a match at a shallower level wins over a deeper one
            // with the same name. Among deeper matches, the first child subtree in list order
            // wins.
            if(commands.Count==0) return null;
            for(int i=0;i<commands.Count;i++)
               if(((AbstractCommand)commands[i]).Name == commandName)return (AbstractCommand)commands[i];

            for(int i=0;i<commands.Count;i++)
               {
                 AbstractCommand tmp1  = FindCommandInternal(commandName, ((AbstractCommand)commands[i]).Children);
                 if(tmp1 != null) return tmp1;
               }
            return null;
        }

        /// <summary>
        /// Searches the specified Command by the name parameter
        /// </summary>
        public AbstractCommand FindCommand(string commandName)
        {
            // Returns null when no node anywhere in the tree has this name; the comparison is
            // case-sensitive.
            return FindCommandInternal(commandName, this.Commands);
        }

        /// <summary>
        /// Retrieves hash code for command tree
        /// </summary>
        public int GetCommandsHashCode()
        {
            // XORs the hash codes of the top-level commands only, so their order doesn't matter.
            // Equal codes cancel: one command yields its own code, and the same command listed
            // twice yields 0.
            int res = 0;
            foreach(AbstractCommand cmd in this.Commands)
            {
                res = res ^ cmd.GetHashCode();
            }
            return res;
        }

        public NLSManager NLSManager
        {
            get {return _NLSManager;}
        }

        public string NLSLanguage 
        {
            get {return _NLSLanguage;}
        }

        /// <summary>
        /// DMSGUIService initialization
        /// Step1: LoadConfig() load configuration file
        /// Step2: LoadModules() create GUI plugins for all settled modules
        /// </summary>
        public bool Initialize()
        {
            // LoadConfig must come first: it supplies the styles, language and module list used
            // below. If DMS.config is missing or malformed, it throws a wrapped exception that
            // leaves Initialize.
            this.LoadConfig();
            this.ApplicationMainForm.Service = this;
            string lowerControlStyle;
            // The value is upper-cased, so matching is case-insensitive; for example "office2003"
            // selects the Office 2003 style. A value matching no branch leaves the look and feel
            // unchanged, and SKIN uses the skin name read from config.
            lowerControlStyle = _ControlStyle.ToUpper();
            if(lowerControlStyle == "WINDOWSXP") DevExpress.LookAndFeel.UserLookAndFeel.Default.SetWindowsXPStyle();
            else if(lowerControlStyle == "OFFICE2003") DevExpress.LookAndFeel.UserLookAndFeel.Default.SetOffice2003Style();
            else if(lowerControlStyle == "FLAT") DevExpress.LookAndFeel.UserLookAndFeel.Default.SetFlatStyle();
            else if(lowerControlStyle == "3D") DevExpress.LookAndFeel.UserLookAndFeel.Default.SetStyle3D();
            else if(lowerControlStyle == "SKIN") DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(_ControlSkin);
            DevExpress.XtraBars.BarAndDockingController.Default.PaintStyleName = _PainterStyle;

            // Plugin load failures are shown but don't stop startup. A module whose plugin failed
            // keeps a null field, so DMSGUIPlugin retries creation during plugin initialization
            // below.
            try
            {
                this.LoadModules();
            }
            catch(Exception e)
            {
                ExceptionForm.ShowException(e, "Error");
            }
            _IDMSService.Initialize();
            // NLSManager is available only from here on; LoadModules ran earlier, so its messages
            // came from the GetNLSText defaults. The GUI language file is added to a clone of the
            // BOF layer's NLS table.
            _NLSManager = ((NLSManager)((HashtableCollection)_IDMSService.BOFService.NLSManager).Clone());
            _NLSManager.AddNLSFile(_ServiceBaseDirectory+"DMSGUI" + _NLSLanguage + "NLS.xml");
           
            bool bOk = false;
            bool execResult;
            // Create Splash screen
            SplashForm SplashScreen = _SplashScreenImage ==
                                      String.Empty ? new SplashForm() : new SplashForm(_ServiceBaseDirectory + _SplashScreenImage);
           
            // Select data source
            do
            {
                // Each pass shows the data-source dialog, and cancelling returns false from
                // Initialize at once. Otherwise the splash is shown and the service loads. A load
                // exception disconnects, shows the error, hides the splash and sets bOk, which
                // sends the user back to the dialog.
                bOk = false;
                execResult = DataSourcesForm.Execute(this);
                if(execResult) 
                {
                    // Update forces the splash to paint before the load below blocks the UI
                    // thread.
                    SplashScreen.Show();
                    SplashScreen.Update();
                }
                if(!execResult) return execResult;

                try 
                {
                    _IDMSService.Load();
                    _TrialCode = this._IDMSService.BOFService.TrialStatus;
                }
                catch(Exception exc)
                {
                    bOk = true;
                    // Disconnecting before the retry means the next pass does not start on the
                    // failed connection.
                    this.DMSService.BOFService.Disconnect();
                    ExceptionForm.ShowException(exc,NLSManager["nls_Error"]);
                    SplashScreen.Hide();
                }


            }while(bOk);

            // Data-service modules are initialized before the GUI plugins. Each failure is wrapped
            // and shown, and the loop continues with the remaining modules.
            foreach(IDMSModule module in this.DMSService.Modules.Values)
            {
                try
                {
                    module.GetPlugin().Initialize(module);
                }
                catch(Exception exc)
                {
                    Exception e = 
                        new Exception(NLSManager["err_DMSInitializeModuleError"],exc);
                    ExceptionForm.ShowException(e,NLSManager["nls_Error"]);
                }
            }

            // GUI plugins receive this service. A plugin that failed in LoadModules is created
            // again by the DMSGUIPlugin getter, and a null plugin or a throwing Initialize ends in
            // the catch below.
            foreach (DMSGUIModule module in this._DMSGUIModules)
            {
                try
                {
                    module.DMSGUIPlugin.Initialize(this);
                }
                catch (Exception exc)
                {
                    Exception e = new Exception(NLSManager["err_DMSInitializeModuleError"], exc);
                    ExceptionForm.ShowException(e, NLSManager["nls_Error"]);
                }
            }

            // Create Export, Import & Merge schema commands
            CreateExportSchemaCommand();
            // Each schema-command method finds or creates the BOF_Configuration folder, so at most
            // one folder is created and the later calls reuse it. Running them after the plugins
            // also reuses a folder a plugin has already added.
            CreateImportSchemaCommand();
            CreateMergeSchemaCommand();

            // Every leaf command, including the schema commands just added, is registered with the
            // permission manager by name. Folders are left out because GetCommandsList keeps only
            // CommandType.Command nodes.
            ArrayList commandsList = GetCommandsList();
            StringCollection commandNames = new StringCollection();
            for(int i=0; i < commandsList.Count; i++)commandNames.Add( ((AbstractCommand)commandsList[i]).Name);
            this.DMSService.BOFService.PermissionManager.SystemCommands = commandNames;

                this.DMSService.BOFService.Configuration.ApplicationName = this.ActiveDataSource.Description;
                this.ApplicationMainForm.CreateCommandArrayGUI(this.Commands);
                this.ApplicationMainForm.Service = this;
                this.ApplicationMainForm.Text = this.ActiveDataSource.Description + " - Business Applications Architect";
                // Status 0 fills the status bar, runs AutoRun if present and returns. Statuses 1
                // and 2 add a title suffix and then fall to case 0. Status 3 shows the trial-over
                // dialog. Any other value throws.
                switch(this.DMSService.BOFService.TrialStatus)
                {
                case 0:
                    this.ApplicationMainForm.StatusBarText = this.DMSService.BOFService.SecurityInformation.UserName + " | " + this.DMSService.BOFService.DALProvider.ServerVersion;
                    // Find returns a row index, so any value above -1 means a subroutine named
                    // AutoRun exists. Its Run is called with no arguments, and a failure is shown
                    // without aborting startup.
                    if(this.DMSService.BOFService.Subroutines.Find("NAME","AutoRun") >-1)
                    {
                        try
                        {
                            this.DMSService.BOFService.RunSubroutine("AutoRun","Run", new object[] {});
                            
                        }
                        catch(Exception exc)
                        {
                            ExceptionForm.ShowException(exc,NLSManager["nls_Error"]);
                        }
                    }
                    SplashScreen.Hide();
                    SplashScreen.Dispose();
                    // execResult is true here, because the loop above returns as soon as the
                    // dialog yields false.
                    return execResult;
                case 1:
                    this.ApplicationMainForm.Text+= " unregistered";
                    goto case 0;
                case 2:
                    this.ApplicationMainForm.Text+= " beta 1";
                    goto case 0;
                case 3:
                    TrialOverForm trialOverForm = new TrialOverForm(this);
                    if(trialOverForm.ShowDialog() != DialogResult.OK) 
                    {
                        // Environment.Exit ends the whole process, so Initialize never returns
                        // when the trial dialog isn't confirmed with OK.
                        Environment.Exit(0);
                    }
                    // Accepting the dialog clears the stored trial code, which TrialStatus then
                    // reports as 0.
                    this._TrialCode = 0;
                    goto case 0;
                default:
                    // Any status outside 0 to 3 aborts Initialize with this exception.
                    Exception exc1 = new Exception("Incorrect trial status");
                    throw exc1;
                }
        }

        public void ReloadService()
        {
            // Table masters are reloaded first so plugins see the current definitions, and
            // commands are cleared so each plugin re-adds its own. The rest repeats Initialize's
            // module and command steps, without the data-source dialog, styles or AutoRun.
            this.DMSService.BOFService.ReloadTableMasters();
            this.Commands.Clear();

            foreach(IDMSModule module in this.DMSService.Modules.Values)
            {
                try
                {
                    module.GetPlugin().Initialize(module);
                }
                catch(Exception exc)
                {
                    Exception e = 
                        new Exception(NLSManager["err_DMSInitializeModuleError"],exc);
                    ExceptionForm.ShowException(e,NLSManager["nls_Error"]);
                }
            }

            foreach (DMSGUIModule module in this._DMSGUIModules)
            {
                try
                {
                    module.DMSGUIPlugin.Initialize(this);
                }
                catch (Exception exc)
                {
                    Exception e = new Exception(NLSManager["err_DMSInitializeModuleError"], exc);
                    ExceptionForm.ShowException(e, NLSManager["nls_Error"]);
                }
            }

            // Create Export, Import & Merge schema commands
            CreateExportSchemaCommand();
            CreateImportSchemaCommand();
            CreateMergeSchemaCommand();

            ArrayList commandsList = GetCommandsList();
            StringCollection commandNames = new StringCollection();
            for(int i=0; i < commandsList.Count; i++)commandNames.Add( ((AbstractCommand)commandsList[i]).Name);
            this.DMSService.BOFService.PermissionManager.SystemCommands = commandNames;

            // Menus are rebuilt from the new command tree; at startup, Initialize used
            // CreateCommandArrayGUI for this instead.
            this.ApplicationMainForm.RecreateMenus();

            this.ApplicationMainForm.Service = this;

        }

        private void CreateImportSchemaCommand()
        {
            AbstractCommand baseFolder;
            // The localized caption is used only if the folder has to be created.
            string baseFolderCaption = NLSManager["ConfigurationItem.Text"];
            // FindCommand searches the whole tree, so a BOF_Configuration node nested anywhere is
            // reused rather than a top-level one being created.
            baseFolder = this.FindCommand("BOF_Configuration");
            if(baseFolder == null)
            {
                baseFolder = new CommandFolder();
                baseFolder.Name = "BOF_Configuration";
                baseFolder.Caption = baseFolderCaption;
                this.Commands.Add(baseFolder);
            }
            ImportSchemaCommand importSchemaCom = new ImportSchemaCommand();
            importSchemaCom.Name = "ImportSchema";
            importSchemaCom.Service = this;
            importSchemaCom.Caption = NLSManager["nls_ImportSchema"];
            // The command is attached only by setting Parent; it is never added to Commands
            // directly.
            importSchemaCom.Parent = baseFolder;
        }

        private void CreateMergeSchemaCommand()
        {
            AbstractCommand baseFolder;
            string baseFolderCaption = NLSManager["ConfigurationItem.Text"];
            // Same find-or-create of the configuration folder as CreateImportSchemaCommand.
            baseFolder = this.FindCommand("BOF_Configuration");
            if(baseFolder == null)
            {
                baseFolder = new CommandFolder();
                baseFolder.Name = "BOF_Configuration";
                baseFolder.Caption = baseFolderCaption;
                this.Commands.Add(baseFolder);
            }
            MergeSchemaCommand mergeSchemaCom = new MergeSchemaCommand();
            mergeSchemaCom.Service = this;
            mergeSchemaCom.Caption = NLSManager["nls_MergeSchema"];
            mergeSchemaCom.Name = "MergeSchema";
            mergeSchemaCom.Parent = baseFolder;
        }

        private void CreateExportSchemaCommand()
        {
            AbstractCommand baseFolder;
            string baseFolderCaption = NLSManager["ConfigurationItem.Text"];
            baseFolder = this.FindCommand("BOF_Configuration");
            if(baseFolder == null)
            {
                baseFolder = new CommandFolder();
                baseFolder.Name = "BOF_Configuration";
                baseFolder.Caption = baseFolderCaption;
                this.Commands.Add(baseFolder);
            }
            ExportSchemaCommand exportSchamaCom = new ExportSchemaCommand();
            exportSchamaCom.Service = this;
            exportSchamaCom.Caption = NLSManager["nls_ExportSchema"];
            // No Name is set here, so the command keeps "ExportConfiguration" from the
            // ExportSchemaCommand constructor.
            exportSchamaCom.Parent = baseFolder;
        }

        /// <summary>
        /// Load modules and create plugins
        /// </summary>
        protected void LoadModules()
        {
            // Every module is attempted even after one fails. Each failure replaces exc_mod, so
            // the exception finally thrown carries only the last failing module and its cause.
            Exception exc_mod = null;

            try
            {
                foreach(DMSGUIModule module in _DMSGUIModules)
                {
                    try
                    {
                        // The return value is ignored because the plugin is cached in the module.
                        // A null result, meaning no plugin type was found, is not treated as an
                        // error here.
                        module.CreatePlugin();
                    }
                    catch(Exception exc)
                    {
                        if(exc_mod == null) 
                            exc_mod = new Exception(GetNLSText("err_DMSLoadModuleError", "The module could not be loaded: ") + module.ModuleName, exc);
                        else 
                            exc_mod = new Exception(GetNLSText("err_DMSLoadModuleError", "The module could not be loaded: ") + module.ModuleName, exc);
                    }
                }
                // The outer catch wraps this again, giving nesting of modules error, then module
                // error, then the original exception.
                if(exc_mod != null) throw exc_mod;
            }
            catch(Exception exc)
            {
                Exception e =
                    new Exception(GetNLSText("err_DMSLoadModulesError", "The modules could not be loaded."),exc);
                throw e;
            }
        }

        private string GetNLSText(string key, string defaultText)
        {
            // Falls back to the given default while _NLSManager is null, which is the case during
            // the LoadModules call in Initialize.
            return _NLSManager != null ? _NLSManager[key] : defaultText;
        }

        /// <summary>
        /// Load configuration (DMS.config)
        /// Configuration example:
        /// <configuration>
        ///     <DMS>
        ///        <localization NLSLanguage=".EN" />
        ///        <PLPlugins>
        ///			<PLPlugin fileName = "AppGUI1.dll" />
        ///        </PLPlugins>
        ///     </DMS>
        /// </configuration>
        /// </summary>
        protected void LoadConfig()
        {
            // Any failure here, such as a missing file, element or attribute, ends in one wrapped
            // exception. Modules added before the failure stay in the list.
            try
            {
                XmlDocument configDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                configDoc.XmlResolver = null;
                using (StreamReader reader = new StreamReader(_ServiceBaseDirectory+"DMS.config"))
                {
                    configDoc.Load(reader);
                    XmlNode mainNode = configDoc.SelectSingleNode("configuration");
                    // configuration/DMS must exist; otherwise SelectSingleNode returns null, the
                    // next call throws, and the catch below wraps the error.
                    mainNode = mainNode.SelectSingleNode("DMS");
                    
                    XmlNode tmpNode = mainNode.SelectSingleNode("splashScreen");
                    // The splash element is optional, but when present its image attribute is
                    // required.
                    if(tmpNode != null)
                    _SplashScreenImage = tmpNode.Attributes["image"].Value;

                    tmpNode = mainNode.SelectSingleNode("guiStyle");
                    // guiStyle is optional, but when present all five attributes are required. The
                    // two flags are true only for a case-insensitive "true", such as "True" or
                    // "TRUE"; any other text gives false.
                    if(tmpNode != null)
                    {
                        _PainterStyle = tmpNode.Attributes["painter"].Value;
                        _ControlStyle = tmpNode.Attributes["style"].Value;
                        _ControlSkin = tmpNode.Attributes["skin"].Value;
                        _UseStandardControls = (tmpNode.Attributes["useStandardControls"].Value.ToUpper() == "TRUE");
                        _UseToolbarCustomization = (tmpNode.Attributes["useToolbarCustomization"].Value.ToUpper() == "TRUE");
                    }

                    // Both PLPlugins and localization are required; a missing one leads to a null
                    // reference inside this try.
                    XmlNode plugins = mainNode.SelectSingleNode("PLPlugins");
                    mainNode = mainNode.SelectSingleNode("localization");
                   
                    _NLSLanguage = mainNode.Attributes["NLSLanguage"].Value;
                    // Only element children become modules, so comments and whitespace nodes are
                    // skipped. Modules are appended without clearing the list, so a second
                    // LoadConfig call would add each entry again.
                    foreach (XmlNode childNode in plugins.ChildNodes)
                    {
                        if (childNode.NodeType == XmlNodeType.Element)
                        {
                            DMSGUIModule module = new DMSGUIModule(this);
                            module.ModuleName = childNode.Attributes["fileName"].Value;
                            // The file name is taken relative to the base directory; for example
                            // AppGUI1.dll becomes the base directory followed by AppGUI1.dll.
                            module.AssemblyFileName = _ServiceBaseDirectory + module.ModuleName;
                            Modules.Add(module);
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                Exception e =
                    new Exception("An error was occured while trying to load configuration settings", exc);
                throw e;
            }
        }

        /// <summary>
        /// Service path 
        /// </summary>
        public string ServiceBaseDirectory
        {
            get {return _ServiceBaseDirectory;}
        }

        /// <summary>
        /// Specific interface of application main form, define by DMSGUIApplication
        /// </summary>
        public IApplicationMainForm ApplicationMainForm
        {
            get { return _ApplicationMainForm; }
            set { _ApplicationMainForm = value; }
        }

        public DMSDataSourceInfoList DataSourceInfoList
        {
            get { return _DMSDataSourceInfoList; }
            set { _DMSDataSourceInfoList = value; }
        }

        public void LoadDataSources()
        {
            //If System.SpecialFolder.CommonDocuments folder doesn't exists  data sources may be loaded either
            //from DMSService directory or from System.SpecialFolder.CommonApplicationData folder
            try
            {
                // The file is looked up in order: a fixed subfolder of CommonDocuments, then the
                // base directory, then the same subfolder of CommonApplicationData. The first
                // location where the file exists is used.
                string DataSourceFileName = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
                DataSourceFileName += @"\DM Automation\Business Applications Architect\";
                string DataSourcesFilePath = DataSourceFileName + @"DMSDataSources.config";
                if(!System.IO.File.Exists(DataSourcesFilePath))
                {
                    DataSourceFileName = ServiceBaseDirectory;
                    DataSourcesFilePath = DataSourceFileName + @"DMSDataSources.config";
                    if(!System.IO.File.Exists(DataSourcesFilePath))
                    {
                        DataSourceFileName = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                        DataSourceFileName += @"\DM Automation\Business Applications Architect\";
                        DataSourcesFilePath = DataSourceFileName + @"DMSDataSources.config";
                    }
                }
                    
                // When no file is found, the method returns and the current list is kept
                // unchanged.
                if(!System.IO.File.Exists(DataSourcesFilePath)) return;

                // Any error from here on is swallowed by the empty catch. Because the list is
                // cleared first, a bad entry leaves only the entries before it in the list.
                XmlDocument DataSourceDoc = new XmlDocument();
                DataSourceDoc.XmlResolver = null;
                DataSourceInfoList.Clear();
                using (StreamReader reader = new StreamReader(DataSourcesFilePath))
                {
                    DataSourceDoc.Load(reader);
                    XmlNode MainNode = DataSourceDoc.SelectSingleNode("configuration");
                    MainNode = MainNode.SelectSingleNode("DMS");
                    MainNode = MainNode.SelectSingleNode("DataSources");
                    XmlNodeList DataSourcesList = MainNode.SelectNodes("connection");
                    _DMSDataSourceInfoList.Clear();
                    foreach (XmlNode DataSourseNode in DataSourcesList)
                    {
                        DMSDataSourceInfo dsInfo = new DMSDataSourceInfo();
                        dsInfo.Description = DataSourseNode.Attributes["description"].Value;
                        // The connection string is decrypted with the same key string that
                        // SaveDataSources encrypts with, so files written by this class load back
                        // correctly.
                        dsInfo.ConnectionString = RC2Cryptor.DecryptString(DataSourseNode.Attributes["connectionString"].Value, "ConnectionString");
                        dsInfo.PermanentConnection = Boolean.Parse(DataSourseNode.Attributes["permanentConnection"].Value);
                        // Stored as the enum's integer value, which matches what SaveDataSources
                        // writes.
                        dsInfo.AuthorizationType = (AuthorizationType)Int32.Parse(DataSourseNode.Attributes["authorizationType"].Value);
                        // The schema attribute is optional; when it is absent, the info object
                        // keeps its default schema.
                        if (DataSourseNode.Attributes.GetNamedItem("repositoryTablesSchema") != null)//For backward compatibility
                        {
                            dsInfo.RepositoryTablesSchema = DataSourseNode.Attributes["repositoryTablesSchema"].Value;
                        }
                        _DMSDataSourceInfoList.Add(dsInfo);
                    }
                }
            }
            catch 
            {}
        }

        public void SaveDataSources()
        {
            try
            {
                // Files are always written to the CommonDocuments subfolder, created if needed,
                // whichever location LoadDataSources read from. Since that folder is checked
                // first, the next load finds this file.
                string DataSourceFileName = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
                DataSourceFileName += @"\DM Automation\Business Applications Architect";
                if(!System.IO.Directory.Exists(DataSourceFileName))
                    System.IO.Directory.CreateDirectory(DataSourceFileName);

                XmlDocument DataSourceDoc = new XmlDocument();

                // Elements are created with no namespace, matching the plain names that
                // LoadDataSources selects.
                XmlNode MainNode = DataSourceDoc.CreateNode(System.Xml.XmlNodeType.Element, "configuration", "");

                XmlNode DMSNode = DataSourceDoc.CreateNode(System.Xml.XmlNodeType.Element, "DMS", "");
                MainNode.AppendChild(DMSNode);

                XmlNode MainDatasourceNode = DataSourceDoc.CreateNode(System.Xml.XmlNodeType.Element, "DataSources", "");
                DMSNode.AppendChild(MainDatasourceNode);

                for (int i = 0; i < _DMSDataSourceInfoList.Count; i++)
                {
                    XmlNode dsNode = DataSourceDoc.CreateNode(System.Xml.XmlNodeType.Element, "connection", "");
                    XmlAttribute attr = DataSourceDoc.CreateAttribute("description");
                    attr.Value = _DMSDataSourceInfoList[i].Description;
                    dsNode.Attributes.Append(attr);
                    attr = DataSourceDoc.CreateAttribute("connectionString");
                    // Encrypted with the key string that LoadDataSources uses to decrypt.
                    attr.Value = RC2Cryptor.EncryptString(_DMSDataSourceInfoList[i].ConnectionString, "ConnectionString");
                    dsNode.Attributes.Append(attr);
                    attr = DataSourceDoc.CreateAttribute("permanentConnection");
                    attr.Value = _DMSDataSourceInfoList[i].PermanentConnection.ToString();
                    dsNode.Attributes.Append(attr);
                    // Appending a node that is already a child moves it to the end, so the
                    // repeated AppendChild calls still leave one connection element per data
                    // source.
                    MainDatasourceNode.AppendChild(dsNode);
                    attr = DataSourceDoc.CreateAttribute("authorizationType");
                    attr.Value = ((int)_DMSDataSourceInfoList[i].AuthorizationType).ToString();
                    dsNode.Attributes.Append(attr);
                    MainDatasourceNode.AppendChild(dsNode);
                    attr = DataSourceDoc.CreateAttribute("repositoryTablesSchema");
                    attr.Value = _DMSDataSourceInfoList[i].RepositoryTablesSchema;
                    dsNode.Attributes.Append(attr);
                    MainDatasourceNode.AppendChild(dsNode);
                }
                DataSourceDoc.AppendChild(MainNode);
                // Passing false overwrites any existing file instead of appending to it.
                using (StreamWriter writer = new StreamWriter(DataSourceFileName + @"\DMSDataSources.config", false))
                {
                    DataSourceDoc.Save(writer);
                }
            }
            catch(Exception exc)
            {
                // A failure is rethrown with the localized err_DMSSaveConfig message wrapped
                // around the original exception.
                Exception e = 
                    new Exception(NLSManager["err_DMSSaveConfig"],exc);
                throw e;
            }
        }

        private void AddCommandTreeToArray(AbstractCommand rootCommand, ArrayList commands)
        {
            // Post-order walk: children are added before their parent, and only Command-type nodes
            // are added, so a folder contributes only its descendants. For example, folder F
            // holding commands A and B gives [A, B], and command C with child D gives [D, C].
            if(rootCommand.Children != null && rootCommand.Children.Count > 0)
            {
                for(int i = 0; i < rootCommand.Children.Count; i++)
                {
                    this.AddCommandTreeToArray((AbstractCommand)rootCommand.Children[i], commands);
                }
            }
            if(rootCommand.CommandType == CommandType.Command)commands.Add(rootCommand);
        }

        public ArrayList GetCommandsList()
        {
            ArrayList commands = new ArrayList();

            // Top-level nodes are walked in list order, so the result follows the tree's
            // left-to-right order.
            for(int i = 0; i < this.Commands.Count; i++)
            {
                this.AddCommandTreeToArray((AbstractCommand)this.Commands[i], commands);
            }
            return commands;
        }
        internal int TrialStatus
        {
            get {return this._TrialCode;}
        }

        /// <summary>
        /// call the reportgenerator to display the report with preferred style
        /// </summary>
        /// <param name="reportSubroutineName">the name of subroutine having the template</param>
        /// <param name="parameters">the parameters to build the document</param>
        public void PreviewReport(string reportSubroutineName, params object[] parameters)
        {
            // The generator is created inside components; the finally block detaches it and clears
            // its template, document and data sources.
            ReportGenerator templateDocument = new ReportGenerator(components);
            try
            {
                // The subroutine record is loaded by its name as the only key value.
                IBusinessObjectBLL subroutineBLL = this.DMSService.BOFService.BLLayers["BOF__SUBROUTINE"];
                // This is the same reference as subroutineBLL, not a separate object.
                IBusinessObjectBLL subroutineBLLCloned = subroutineBLL;
                TableMaster subroutineTM = this.DMSService.BOFService.Tables["BOF__SUBROUTINE"];
                //Extract template
                BusinessObject subroutine = subroutineBLLCloned.Load(subroutineTM, new object[] { reportSubroutineName });
                //Create datasources
                DataSet tables = this.DMSService.BOFService.Tables.GenerateDataSet();
                // The parameters are copied into these generated datasets, and AddBOToDataSet
                // finds each target table by the business object's table name.
                DataSet qrytags = this.DMSService.BOFService.QueryTags.GenerateDataSet();
                // Per-parameter errors are counted and only the first ten are shown; for example,
                // 15 failing parameters show 10 dialogs.
                int errorCounter = 0;
                //insert parameters 
                for (int i = 0; i < parameters.Length; i++)
                {
                    try
                    {
                        // Null parameters are skipped, and values that are neither a business
                        // object nor a list are ignored.
                        if (parameters[i] != null)
                        {
                            if (parameters[i] is BusinessObject)
                            {
                                this.AddBOToDataSet((BusinessObject)parameters[i], tables, qrytags);
                            }
                            else if (parameters[i] is BusinessObjectList)
                            {
                                // If GetList does not return a BusinessObjectDisplayList, the
                                // as-cast gives null. AddListToDataSet then throws, and that is
                                // counted as a parameter error.
                                this.AddListToDataSet(((BusinessObjectList)parameters[i]).GetList() as BusinessObjectDisplayList, tables, qrytags);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        if (errorCounter < 10)
                        {
                            ExceptionForm.ShowException(exc, NLSManager["nls_Error"]);
                        }
                        errorCounter++;
                    }

                }
                //fill document
                if (Convert.ToInt32(subroutine["ITEM_TYPE"].Value) == 1)
                {
                    // Reached only when ITEM_TYPE converts to 1. The two datasets are registered
                    // under the names Tables and QueryTags.
                    templateDocument.DataSources.Clear();
                    templateDocument.DataSources.Add("Tables", tables);
                    templateDocument.DataSources.Add("QueryTags", qrytags);
                }
                else
                {
                    MessageBox.Show(this.ApplicationMainForm as Form, "This feature does not implemented yet", "Cube Reports", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Returning here still runs the finally block's cleanup.
                    return;
                }
                if (subroutine["SCRIPT"].Value != null && subroutine["SCRIPT"].Value.ToString().Trim() != string.Empty)
                {
                    // SCRIPT holds the template as Base64 text. When it is null or blank, nothing
                    // is shown and the method ends quietly.
                    byte[] templateBytes = Convert.FromBase64String(subroutine["SCRIPT"].Value.ToString());
                    MemoryStream templateStream = new MemoryStream(templateBytes);
                    templateDocument.LoadTemplate(templateStream);


                    //show document
                    templateDocument.Prepare();
                    // The preview is modal and maximized over the main form; the template is
                    // prepared just before it opens.
                    using (PreviewForm f = new PreviewForm(templateDocument))
                    {
                        f.WindowState = FormWindowState.Maximized;
                        f.ShowDialog(this.ApplicationMainForm as Form);
                    }
                }




            }
            finally
            {

                //Dispose all resources
                templateDocument.Template = null;
                templateDocument.Document = null;
                templateDocument.DataSources.Clear();
                // Remove detaches the generator from the container so repeated previews don't
                // accumulate entries in it.
                this.components.Remove(templateDocument);
                templateDocument = null;
            }
        }

        /// <summary>
        /// this function adds all the objects of list to the dataset (recursively)
        /// </summary>
        /// <param name="list">the objects list </param>
        /// <param name="ds">the dataset</param>
        private void AddListToDataSet(BusinessObjectDisplayList list, DataSet ds, DataSet queryTagDataSet)
        {
            // Each item is added through AddBOToDataSet, so the duplicate and link handling there
            // applies to every element.
            for (int i = 0; i < list.Count; i++)
            {
                this.AddBOToDataSet(list[i], ds, queryTagDataSet);
            }
        }

        /// <summary>
        /// this function adds a business object (recursively) to the dataset
        /// </summary>
        /// <param name="bo">the business object</param>
        /// <param name="tableDataSet">the dataset of tables</param>
        /// <param name="queryTagDataSet">the dataset of query tags</param>
        private void AddBOToDataSet(BusinessObject bo, DataSet tableDataSet, DataSet queryTagDataSet)
        {
            // Objects whose table is neither a known table nor a query tag are skipped. When a
            // name is both, the tables dataset is used.
            if(!this.DMSService.BOFService.Tables.ContainsKey(bo.TableName) && 
                !this.DMSService.BOFService.QueryTags.ContainsKey(bo.TableName))return;

            DataTable dt = (this.DMSService.BOFService.Tables.ContainsKey(bo.TableName)) ? 
                tableDataSet.Tables[bo.TableName] : queryTagDataSet.Tables[bo.TableName];
            //if the object exists in ds, don't add it
            if (bo.TableMaster.KeyFields != "")
            {
                // With key fields, the view is sorted by them and Find checks for an existing row,
                // so each object is added once. Because the row is added before links are
                // followed, a cycle of linked objects stops once it revisits an added object.
                // Without key fields, every call adds a row.
                DataView cDV = dt.DefaultView;
                // Find needs KeyFieldValues in the same order as the columns listed in KeyFields.
                cDV.Sort = bo.TableMaster.KeyFields;
                if (cDV.Find(bo.KeyFieldValues) != -1)
                {
                    return;
                }
            }
            DataRow newRow = dt.NewRow();
            foreach (BusinessObjectField field in bo.Fields.Values)
            {
                // Null field values become DBNull. Every field name must exist as a column in the
                // table, or the assignment throws.
                newRow[field.FieldName] = field.Value == null ? DBNull.Value : field.Value;
            }
            dt.Rows.Add(newRow);
            foreach (BusinessObjectField field in bo.Fields.Values)
            {
                //if it has linkobject add it too
                if (field.LinkObject != null)
                {
                    // Linked objects are added recursively into whichever dataset matches their
                    // own table.
                    this.AddBOToDataSet(field.LinkObject, tableDataSet, queryTagDataSet);
                }
            }
        }

        /// <summary>
        /// Nothing is released here, so the components container and its filters are not disposed
        /// by this method.
        /// </summary>
        public void Dispose()
        {
                        
        }


    }

    public class ExportSchemaCommand:AbstractCommand
    {
        /// <summary>
        /// One dialog per command instance, reused on every run, so it keeps the last chosen file
        /// name.
        /// </summary>
        SaveFileDialog saveFileDialog;
        
        public ExportSchemaCommand()
        {
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "schema";
            saveFileDialog.Filter = "Schema files (*.schema)|*.schema";
            ShowOnToolbar = false;
            // FindCommand locates this command under this name, since CreateExportSchemaCommand
            // does not assign another one.
            Name = "ExportConfiguration";
        }

        public override object Execute()
        {
            try
            {
                // Exceptions from the permission check, the dialog or the export are shown to the
                // user and turned into a false result.
                CheckPermissions();
                saveFileDialog.Title = this.Service.NLSManager["nls_ExportSchema"];
                // Cancel returns false; OK passes the chosen path to Execute(object).
                if(this.saveFileDialog.ShowDialog() == DialogResult.OK) return Execute(saveFileDialog.FileName);
                return false;
            }
            catch(Exception exc)
            {
                ExceptionForm.ShowException(exc, this.Service.NLSManager["nls_Error"]);
                return false;
            }
        }

        public override object Execute(object argument)
        {
            // The argument must be a string path. Callers of this overload get exceptions
            // directly, since only the parameterless Execute catches them.
            string fileName = (string)argument;

            // FileMode.Create truncates an existing file, and FileShare.Read lets others read it
            // during the write. The using block closes the stream even if the export throws.
            using(FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                this.Service.DMSService.BOFService.ExportRepository(fs);
            } 
            return true;
        }
    }

}
