/*
 * Sets up the desktop interface. It reads DMS.config for look-and-feel, splash image, language and
 * the list of GUI plugin assemblies, then loads those plugins, connects to a data source chosen by
 * the user and initializes core modules and GUI plugins. Initialize must run first: it builds the
 * command tree, gives command Ids and names to the permission manager and handles the trial status
 * before the main form is shown. ReloadService repeats the module and command steps. PreviewReport
 * turns business objects into DataSets for a stored report template, and three commands export,
 * import and merge the schema under one configuration folder.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using NineRays.Reporting;
using NineRays.Reporting.DOM;
using NineRays.Reporting.Components;
using NineRays.Reporting.View;
using NineRays.Reporting.Parsers;

namespace CalnoDor.DMS.GUI
{
	/// <summary>
	/// —ервис, управл¤ющий интерфейсом системы и реализующий поддержку модулей ——
	/// </summary>
	public class DMSGUIService : AbstractGUIService
    {
        #region inner private members

        /// <summary>
        /// Filled by LoadConfig with one entry per element under PLPlugins, in file order.
        /// </summary>
        private DMSGUIModuleList _DMSGUIModules;
		private IApplicationMainForm _ApplicationMainForm;
		/// <summary>
		/// Stays empty unless DMS.config has a splashScreen node, and empty selects the default
		/// splash form.
		/// </summary>
		private string _SplashScreenImage = string.Empty;
		/// <summary>
		/// These defaults stay in use when DMS.config has no guiStyle node.
		/// </summary>
		private string _PainterStyle="OfficeXP";
		private string _ControlStyle="WindowsXP";
		private string _ControlSkin="OfficeXP";
    	private bool _UseStandardControls=false;
		private bool _UseToolbarCustomization=false;
		private bool _StoreGridLayout=true;
		/// <summary>
		/// Copied from the BOF trial status after a successful load, and set to 0 once the
		/// trial-over dialog is accepted.
		/// </summary>
		private int _TrialCode;
		private System.ComponentModel.IContainer components;
		private NineRays.Reporting.Export.RTF.RTFExportFilter rtfExportFilter1;
		private NineRays.Reporting.Export.PDF.PDFExportFilter pdfExportFilter1;
		private NineRays.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
		private NineRays.Reporting.Export.ExcelXML.ExcelXMLExportFilter excelXMLExportFilter1;
		private NineRays.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
		private NineRays.Reporting.Export.CSV.CSVExportFilter csvExportFilter1;

        #endregion
        #region DMSGUIService
        public DMSGUIService()
		{
			_DMSGUIModules = new DMSGUIModuleList();
			
			//–абочий интерфейс приложени¤ по умолчанию
			_ApplicationMainForm = new DMSGUIMainForm();
            // The export filters are registered in this container. PreviewReport also creates its
            // ReportGenerator in it and removes it again when done.
            components = new System.ComponentModel.Container();
            this.rtfExportFilter1 = new NineRays.Reporting.Export.RTF.RTFExportFilter(components);
            this.htmlExportFilter1 = new NineRays.Reporting.Export.Html.HtmlExportFilter(components);
            this.pdfExportFilter1 = new NineRays.Reporting.Export.PDF.PDFExportFilter(this.components);
            this.excelExportFilter1 = new NineRays.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXMLExportFilter1 = new NineRays.Reporting.Export.ExcelXML.ExcelXMLExportFilter(this.components);
            this.csvExportFilter1 = new NineRays.Reporting.Export.CSV.CSVExportFilter(this.components);			
		}

        #endregion
        #region public service properties

	
		public bool UseStandardControls
		{
			get
            {
                return _UseStandardControls;
            }
		}

		public bool UseToolbarCustomization
		{
			get { return _UseToolbarCustomization; }
		}

		public bool StoreGridLayout
		{
			get { return _StoreGridLayout; }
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

		public DMSGUIModuleList Modules
		{
			get
			{
				return _DMSGUIModules;
			}
        }

        #endregion
        #region Initialize service
        /// <summary>
        /// Returns false only when the user cancels the data source dialog. Otherwise it returns
        /// true after the main form is set up, or throws on an unknown trial status. Config is read
        /// before styles and modules, modules load before the NLS manager exists, and the
        /// repository is loaded before modules and commands are initialized.
        /// </summary>
        public bool Initialize()
        {

			LoadConfig();

            ApplicationMainForm.Service = this;

            //load control style
			string controlStyle = _ControlStyle.ToUpper();
			if(controlStyle=="WINDOWSXP")
			{
				UserLookAndFeel.Default.SetWindowsXPStyle();
			}
			else if(controlStyle=="OFFICE2003")
			{
				UserLookAndFeel.Default.SetOffice2003Style();
			}
			else if(controlStyle=="FLAT")
			{
				UserLookAndFeel.Default.SetFlatStyle();
			}
			else if(controlStyle=="3D")
			{
				UserLookAndFeel.Default.SetStyle3D();
			}
			else if(controlStyle=="SKIN")
			{
				UserLookAndFeel.Default.SetSkinStyle(_ControlSkin);
			}

			//load xp painter style
			BarAndDockingController.Default.PaintStyleName=_PainterStyle;
            
			//Загружаем модули ——
            try
            {
                // A load failure is shown but does not stop start-up. A module whose plugin was
                // not created here is tried again through DMSGUIPlugin during initialization,
                // since GetPlugin creates it while the cache is null.
                LoadModules();
            }
            catch (Exception exc)
            {
                ExceptionForm.ShowException(exc, "Error");
            }


			_IDMSService.Initialize();

            // From here on GetNLSText uses this manager instead of its English fallback texts.
            _NLSManager = (NLSManager) _IDMSService.BOFService.NLSManager.Clone();

            // With NLSLanguage "EN" the file read is ServiceBaseDirectory + "DMSGUIENNLS.xml".
            NLSManager.AddNLSFile(this.ServiceBaseDirectory+"DMSGUI" + NLSLanguage + "NLS.xml");

            //Load configuration data
			bool error=false;
			bool resultOK;

			// Uses the default splash form when DMS.config names no image, otherwise the named
			// file under the service directory.
			SplashForm f=_SplashScreenImage==string.Empty?new SplashForm():new SplashForm(this.ServiceBaseDirectory+_SplashScreenImage);
			// Shows the data source dialog again after each failed load, disconnecting first,
			// until a load succeeds or the user cancels.
			do
			{
				error=false;
				resultOK = DataSourcesForm.Execute(this);
				if(resultOK)
				{
					f.Show();
					f.Update();
				}
				if(!resultOK)
				{
					return resultOK;
				}
				try
				{
					_IDMSService.Load(); 
					_TrialCode=_IDMSService.BOFService.TrialStatus;
				}
				catch(Exception exc)
				{
					error=true;
					DMSService.BOFService.Disconnect();
					ExceptionForm.ShowException(exc, NLSManager["nls_Error"]);
					f.Hide();
				}
			}while(error==true);





			//Initialize modules
			foreach(IDMSModule m in DMSService.Modules.Values)
			{
				// Core modules are initialized before GUI plugins. Each failure is wrapped, shown
				// and skipped, so one bad module does not stop the rest.
				try
				{
					m.GetPlugin().Initialize(m);
				}
				catch(Exception exc)
				{
					Exception exc1;
					exc1 = new Exception(NLSManager["err_DMSInitializeModuleError"], exc);
					ExceptionForm.ShowException(exc1,NLSManager["nls_Error"]);
				}
			}

			foreach(DMSGUIModule m in _DMSGUIModules)
			{
				try
				{
					// DMSGUIPlugin goes through GetPlugin, so a plugin that was not created during
					// LoadModules is created here.
					m.DMSGUIPlugin.Initialize(this);
				}
				catch(Exception exc)
				{
					Exception exc1;
					exc1 = new Exception(NLSManager["err_DMSInitializeModuleError"], exc);
					ExceptionForm.ShowException(exc1,NLSManager["nls_Error"]);
				}
			}

             
			// Whichever of these runs first creates the shared BOF_Configuration folder, and the
			// other two reuse it.
			CreateExportSchemaCommand();
			CreateImportSchemaCommand();
			CreateMergeSchemaCommand();
			//»нициализируем все комманды разрешЄнными
			ArrayList cl = this.GetCommandsList();
			// Command Ids must be unique here: Hashtable.Add throws on a duplicate key, which
			// would abort Initialize.
			Hashtable commands = new Hashtable();
			for(int i=0; i<cl.Count;i++)
			{
				commands.Add((cl[i] as AbstractCommand).Id, (cl[i] as AbstractCommand).Name);
			}

			// The permission manager receives the Id and Name of every command in the list built
			// above.
			DMSService.BOFService.PermissionManager.SystemCommands = commands;

            DMSService.BOFService.Configuration.ApplicationName = ActiveDataSource.Description;

        	ApplicationMainForm.CreateCommandArrayGUI(Commands);
            ApplicationMainForm.Service = this;
            ApplicationMainForm.Text=ActiveDataSource.Description + " - Business Applications Architect";
            // Status 1 and 2 tag the window title, and status 3 requires the trial-over dialog.
            // All three then continue in case 0, and any other value throws. For example, status 2
            // gives the title "<description> - Business Applications Architect beta".
            switch(DMSService.BOFService.TrialStatus)
            {
                case 1:
                    ApplicationMainForm.Text +=" unregistered";
                    goto case 0;
                case 2:
                    ApplicationMainForm.Text +=" beta";
                    goto case 0;
                case 3:
                    TrialOverForm tf = new TrialOverForm(this);
                    if(tf.ShowDialog()!=DialogResult.OK)
                    {
                        // Any dialog result other than OK ends the process at once with exit code
                        // 0.
                        Environment.Exit(0);
                    }
                    this._TrialCode=0;
                    goto case 0;
                default:
                    Exception e = new Exception("Incorrect trial status");
                    throw e;
                case 0:
                    ApplicationMainForm.StatusBarText = DMSService.BOFService.SecurityInformation.UserName + " | " + DMSService.BOFService.DALProvider.ServerVersion;

                    // Find returns -1 when no subroutine is named AutoRun. A failure inside
                    // AutoRun is shown and start-up still continues.
                    if(DMSService.BOFService.Subroutines.Find("NAME","AutoRun")>-1)
                    {
                        //выполн¤ем AutoRun скрипт - входную подпрограмму дл¤ приложени¤
                        //пользователь может определить в ней в зависимости от его роли тот интерфейс, который ему необходим
                        try
                        {
                            DMSService.BOFService.RunSubroutine("AutoRun","Run");
                        }
                        catch(Exception exc1)
                        {
                            ExceptionForm.ShowException(exc1, NLSManager["nls_Error"]);
                        }
                    }
            

					//—кройны прогресс сплеш скрин и показываем главную форму
					f.Hide();
					f.Dispose();
					// resultOK is always true here, because a false result has already returned
					// inside the loop.
					return resultOK;//start application
            }
        }
        #endregion
        #region Reloads service
		/// <summary>
		/// Rebuilds commands from scratch. Table masters are reloaded before any module runs, and
		/// after Commands is cleared the modules and plugins add theirs again. Then the schema
		/// commands are recreated, permissions get the new list and the menus are rebuilt.
		/// </summary>
		public void ReloadService()
		{
			DMSService.BOFService.ReloadTableMasters();
			//—брасываем все команды
			Commands.Clear();

			//Initialize modules
			foreach(IDMSModule m in DMSService.Modules.Values)
			{
				try
				{
					m.GetPlugin().Initialize(m);
				}
				catch(Exception exc)
				{
					Exception exc1;
					exc1 = new Exception(NLSManager["err_DMSInitializeModuleError"], exc);
					ExceptionForm.ShowException(exc1,NLSManager["nls_Error"]);
				}
			}

			foreach(DMSGUIModule m in _DMSGUIModules)
			{
				try
				{
					m.DMSGUIPlugin.Initialize(this);
				}
				catch(Exception exc)
				{
					Exception exc1;
					exc1 = new Exception(NLSManager["err_DMSInitializeModuleError"], exc);
					ExceptionForm.ShowException(exc1,NLSManager["nls_Error"]);
				}
			}

			// These must be created again, because Commands was cleared above.
			CreateExportSchemaCommand();
			CreateImportSchemaCommand();
			CreateMergeSchemaCommand();
			ArrayList cl = this.GetCommandsList();
			Hashtable commands = new Hashtable();
			for(int i=0; i<cl.Count;i++)
			{
				commands.Add((cl[i] as AbstractCommand).Id, (cl[i] as AbstractCommand).Name);
			}

			DMSService.BOFService.PermissionManager.SystemCommands = commands;

			ApplicationMainForm.RecreateMenus();
			ApplicationMainForm.Service = this;
			ApplicationMainForm.StatusBarText = DMSService.BOFService.SecurityInformation.UserName + " | " + DMSService.BOFService.DALProvider.ServerVersion; 

		}
		#endregion
        #region Create commands
        /// <summary>
        /// Finds or creates the BOF_Configuration folder, then attaches the command to it through
        /// Parent rather than adding it to Commands.
        /// </summary>
        private void CreateImportSchemaCommand()
        {
            AbstractCommand commandFolder;
            string folderCaption = NLSManager["ConfigurationItem.Text"];

            commandFolder = FindCommand("BOF_Configuration");
            if (commandFolder == null)
            {
                commandFolder = new CommandFolder();
                commandFolder.Name = "BOF_Configuration";
                commandFolder.Caption = folderCaption;
                Commands.Add(commandFolder);
            }

            ImportSchemaCommand obj = new ImportSchemaCommand();
            obj.Name = "ImportSchema";
            obj.Service = this;
            obj.Caption = NLSManager["nls_ImportSchema"];
            obj.Parent = commandFolder;
            return;
        }

		private void CreateMergeSchemaCommand()
		{
			AbstractCommand commandFolder;
			string folderCaption = NLSManager["ConfigurationItem.Text"];

			commandFolder = FindCommand("BOF_Configuration");
			if(commandFolder==null)
			{
				commandFolder = new CommandFolder();
				commandFolder.Name = "BOF_Configuration";
				commandFolder.Caption = folderCaption;
				Commands.Add(commandFolder);
			}

			MergeSchemaCommand obj = new MergeSchemaCommand();
			obj.Service = this;
			obj.Caption = NLSManager["nls_MergeSchema"];
			obj.Name = "MergeSchema";
			obj.Parent = commandFolder;
			return;
		}

		private void CreateExportSchemaCommand()
		{
			AbstractCommand commandFolder;
			string folderCaption = NLSManager["ConfigurationItem.Text"];

			commandFolder = FindCommand("BOF_Configuration");
			if(commandFolder==null)
			{
				commandFolder = new CommandFolder();
                commandFolder.Name = "BOF_Configuration";
				commandFolder.Caption = folderCaption;
				Commands.Add(commandFolder);
			}

			// Unlike the import and merge commands, its Name is not set here, so it keeps
			// "ExportConfiguration" from its constructor.
			ExportSchemaCommand obj = new ExportSchemaCommand();
			obj.Service = this;
			obj.Caption = NLSManager["nls_ExportSchema"];
			obj.Parent = commandFolder;
			return;
		}
		#endregion
        #region Load modules
		/// <summary>
		/// Tries every module even after a failure. e keeps only the most recent failure, which is
		/// then wrapped once more in a general modules error, so the caller sees at most one module
		/// name.
		/// </summary>
		protected void LoadModules()
		{
			Exception e = null;
			try
			{
				foreach(DMSGUIModule m in _DMSGUIModules)
				{
					try
					{
						m.CreatePlugin();
					}
					catch(Exception exc)
					{
						if (e == null)
						{		
							e = new Exception(GetNLSText("err_DMSLoadModuleError", "The module could not be loaded: ") + m.ModuleName, exc);
						}
						else 
						{
							e = new Exception(GetNLSText("err_DMSLoadModuleError", "The module could not be loaded: ") + m.ModuleName, exc);
						}
					}
				}
				if(e!=null)
				{
					throw e;
				}
			}
			catch(Exception exc)
			{
				Exception exc1;
				exc1 = new Exception(GetNLSText("err_DMSLoadModulesError", "The modules could not be loaded."), exc);
				throw exc1;
			}
		}

		// Modules load before the NLS manager is made, so their errors fall back to the English text.
		private string GetNLSText(string key, string defaultText)
		{
			return _NLSManager != null ? _NLSManager[key] : defaultText;
		}

        #endregion
        #region LoadConfig
        /// <summary>
        /// Reads configuration/DMS from DMS.config in the service directory after the base
        /// settings. Any failure, including a missing required node or attribute, is rethrown
        /// wrapped in one general configuration error.
        /// </summary>
        protected override void LoadConfig()
        {
            try
            {
                base.LoadConfig();

				XmlDocument doc = new XmlDocument();
				// With no resolver, external resources referenced by the XML are not fetched.
				doc.XmlResolver = null;
                using (StreamReader _Reader = new StreamReader(_ServiceBaseDirectory + "DMS.config"))
                {
				doc.Load(_Reader);
				XmlNode root = doc.SelectSingleNode("configuration");
				root = root.SelectSingleNode("DMS");

				XmlNode splashScreenNode = root.SelectSingleNode("splashScreen");
				if(splashScreenNode!=null)
				{
					_SplashScreenImage = splashScreenNode.Attributes["image"].Value;
				}

                XmlNode guiStyleNode = root.SelectSingleNode("guiStyle");

				// When guiStyle is present, all six attributes must be present, or reading Value
				// throws. The flags are true only for "true" in any letter case, so "True" gives
				// true and "yes" gives false.
				if(guiStyleNode!=null)
				{
					_PainterStyle = guiStyleNode.Attributes["painter"].Value;
					_ControlStyle = guiStyleNode.Attributes["style"].Value;
					_ControlSkin = guiStyleNode.Attributes["skin"].Value;
					_UseStandardControls = guiStyleNode.Attributes["useStandardControls"].Value.ToUpper() == "TRUE";
					_UseToolbarCustomization = guiStyleNode.Attributes["useToolbarCustomization"].Value.ToUpper() == "TRUE";
					_StoreGridLayout = guiStyleNode.Attributes["storeGridLayout"].Value.ToUpper() == "TRUE";
				}

				//загрузка параметров плагинов
				XmlNode plugins = root.SelectSingleNode("PLPlugins");

				// root is reused here, which is why PLPlugins had to be read from the DMS node
				// first.
				root = root.SelectSingleNode("localization");
				_NLSLanguage=root.Attributes["NLSLanguage"].Value;

				foreach(XmlNode pluginNode in plugins.ChildNodes)
				{
                    // Only element children become modules, so comments and whitespace inside
                    // PLPlugins are skipped.
                    if (pluginNode.NodeType == XmlNodeType.Element)
                    {
                        DMSGUIModule m = new DMSGUIModule(this);
                        m.ModuleName=pluginNode.Attributes["fileName"].Value;
                        // fileName is relative to the service directory, so fileName "Reports.dll"
                        // gives ServiceBaseDirectory + "Reports.dll".
                        m.AssemblyFileName=_ServiceBaseDirectory+m.ModuleName;
                        Modules.Add(m);
                    }
				}
                }
			}
			catch (Exception exc)
			{
				Exception exc1 = new Exception("An error was occured while trying to load configuration settings", exc);
				throw exc1;
			}
        }

        #endregion

		#region Service properties
		/// <summary>
		/// The getter casts, so an assigned form that is not a DMSGUIMainForm throws
		/// InvalidCastException when read.
		/// </summary>
		public DMSGUIMainForm ApplicationMainForm
		{
			get
			{
				return (DMSGUIMainForm)_ApplicationMainForm;
			}
			set
			{
				_ApplicationMainForm = value;
			}
		}

        internal int TrialStatus
        {
            get { return this._TrialCode; }
        }

		#endregion

        #region PreviewReport
        /// <summary>
        /// Loads the named BOF__SUBROUTINE object and fills one DataSet for tables and one for
        /// query tags from the BusinessObject and BusinessObjectList arguments. It then loads the
        /// Base64 template from the SCRIPT field and shows a modal, maximized preview. Only
        /// ITEM_TYPE 1 is previewed, other types show a message and return, and an empty SCRIPT
        /// shows nothing.
        /// </summary>
        public void PreviewReport(string reportSubroutineName, params object[] parameters)
        {
            ReportGenerator report = new ReportGenerator(this.components);
            try
            {
                #region Load report template and prepare report engine for work
                BusinessObject obj = DMSService.BOFService.BLLayers["BOF__SUBROUTINE"].Load(DMSService.BOFService.Tables["BOF__SUBROUTINE"], reportSubroutineName);

                DataSet ds = DMSService.BOFService.Tables.GenerateDataSet();
                DataSet qtDs = DMSService.BOFService.QueryTags.GenerateDataSet();
                // Counts failed arguments, and only the first ten failures are shown; 15 failing
                // arguments show 10 dialogs and skip the other 5.
                int tag = 0;

                for (int i = 0; i < parameters.Length; i++)
                {
                    try
                    {
                        // Null arguments and arguments of any other type are ignored.
                        if (parameters[i] != null)
                        {
                            if (parameters[i] is BusinessObject)
                            {
                                AddBOToDataSet((BusinessObject)parameters[i], ds, qtDs);
                            }
                            else if (parameters[i] is BusinessObjectList)
                            {
                                // List items are added without the query-tag DataSet, so only
                                // table-backed objects from a list reach the report.
                                AddListToDataSet(((BusinessObjectList)parameters[i]).GetList() as BusinessObjectDisplayList
                                    , ds);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        if (tag < 10)
                        {
                            ExceptionForm.ShowException(exc, NLSManager["nls_Error"]);
                        }
                        tag++;
                    }
                }

                if (Convert.ToInt32(obj["ITEM_TYPE"].Value) == 1)
                {
                    report.DataSources.Clear();
                    report.DataSources.Add("Tables", ds);
                    report.DataSources.Add("QueryTags", qtDs);
                }
                else
                {
                    MessageBox.Show(this.ApplicationMainForm as Form, "This feature does not implemented yet"
                        , "Cube Reports", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                if (obj["SCRIPT"].Value != null && obj["SCRIPT"].Value.ToString().Trim() != string.Empty)
                {
                    byte[] binData = Convert.FromBase64String(obj["SCRIPT"].Value.ToString());
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(binData);
                    report.LoadTemplate(ms);

                    #endregion

                    report.Prepare();
                    using (PreviewForm previewForm = new PreviewForm(report))
                    {
                        previewForm.WindowState = FormWindowState.Maximized;
                        previewForm.ShowDialog((ApplicationMainForm as Form));
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early return. It detaches template, document
                // and data and removes the generator from the shared container.
                report.Template = null;
                report.Document = null;
                report.DataSources.Clear();
                components.Remove(report);
                report = null;
            }
        }
        private void AddListToDataSet(BusinessObjectDisplayList list, DataSet ds)
        {
            for (int i = 0; i < list.Count; i++)
            {
                AddBOToDataSet(list[i], ds, null);
            }
        }

        /// <summary>
        /// Adds bo and then, recursively, its linked objects. An object whose TableName is neither
        /// a table nor a query tag is skipped, and query tags only count when queryTagDataSet is
        /// given.
        /// </summary>
        private void AddBOToDataSet(BusinessObject bo, DataSet tableDataSet, DataSet queryTagDataSet)
        {
            bool isTable = this.DMSService.BOFService.Tables.ContainsKey(bo.TableName);

            if (!isTable && (queryTagDataSet == null || !this.DMSService.BOFService.QueryTags.ContainsKey(bo.TableName)))
            {
                return;
            }
            DataTable table = isTable ? tableDataSet.Tables[bo.TableName] : queryTagDataSet.Tables[bo.TableName];


            // DataView.Find needs the Sort set just before it. With key fields, an object whose
            // key already has a row is skipped, so one customer linked from two orders adds a
            // single row.
            if (bo.TableMaster.KeyFields != string.Empty)
            {
                table.DefaultView.Sort = bo.TableMaster.KeyFields;
                if (table.DefaultView.Find(bo.KeyFieldValues) != -1)
                {
                    return;
                }
            }
            
            
            DataRow row = table.NewRow();
            foreach (BusinessObjectField field in bo.Fields.Values)
            {
                // Every field name must exist as a column in the table, otherwise the row indexer
                // throws.
                row[field.FieldName] = field.Value == null ? DBNull.Value : field.Value;
            }
            // The row is added before its linked objects, so a reference cycle finds it present.
            table.Rows.Add(row);
            foreach (BusinessObjectField field in bo.Fields.Values)
            {
                if (field.LinkObject != null)
                {
                    AddBOToDataSet(field.LinkObject, tableDataSet, queryTagDataSet);
                }
            }
        }
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion
	}

    public class ExportSchemaCommand : AbstractWinFormsCommand
	{
		private SaveFileDialog saveFileDialog;

		public ExportSchemaCommand()
		{
			saveFileDialog = new SaveFileDialog();
			saveFileDialog.DefaultExt = "schema";
			saveFileDialog.Filter = "Schema files (*.schema)|*.schema";
			this.ShowOnToolbar = false; 
			Name="ExportConfiguration"; 
        }

		/// <summary>
		/// Returns the result of the file export. It returns false when the dialog is cancelled, or
		/// when any step fails after the error has been shown.
		/// </summary>
		public override object Execute()
		{
			try
			{
				CheckPermissions();
				this.saveFileDialog.Title = Service.NLSManager["nls_ExportSchema"];

				if(this.saveFileDialog.ShowDialog()==DialogResult.OK)
				{
					return this.Execute(this.saveFileDialog.FileName);
				}
				else
				{
					return false;
				}

			}
			catch(Exception exc)
			{
				ExceptionForm.ShowException(exc, Service.NLSManager["nls_Error"]);
				return false;
			}
		}

		public override object Execute(object argument)
		{
			string fileName = (string)argument;
			// Removes an existing file first. File.Delete does nothing when the file is absent.
			File.Delete(fileName);
			using(FileStream fs=new FileStream(fileName,FileMode.Create,FileAccess.Write, FileShare.Read))
			{
				Service.DMSService.BOFService.ExportRepository(fs);
			}
			return true;
		}
	}

    public class ImportSchemaCommand:AbstractWinFormsCommand
	{
		private OpenFileDialog openFileDialog;

		public ImportSchemaCommand()
		{
			openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = "schema";
			openFileDialog.Filter = "Schema files (*.schema)|*.schema";
			this.ShowOnToolbar = false;
			Name="ImportConfiguration"; 
        }
        #region Execute
		public override object Execute()
		{
			try
			{
				CheckPermissions();
				this.openFileDialog.Title = Service.NLSManager["nls_ImportSchema"];
				if(this.openFileDialog.ShowDialog()==DialogResult.OK)
				{
					// The import runs only after the user confirms the warning prompt. Table
					// masters are reloaded after it, before the success message.
					if(MessageBox.Show(null, Service.NLSManager["nls_ImportSchemaPrompt"], Service.NLSManager["nls_ImportSchema"], MessageBoxButtons.YesNo, MessageBoxIcon.Warning)== DialogResult.Yes)
					{
						(Service.ApplicationMainForm as Form).Cursor = Cursors.WaitCursor;
						object o= this.Execute(this.openFileDialog.FileName);
						Service.DMSService.BOFService.ReloadTableMasters();
						(Service.ApplicationMainForm as Form).Cursor = Cursors.Default;
						MessageBox.Show(null, Service.NLSManager["nls_ImportSchemaOK"], Service.NLSManager["nls_ImportSchema"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return o;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			catch(Exception exc)
			{
				(Service.ApplicationMainForm as Form).Cursor = Cursors.Default;
				// The wait cursor is reset just above, because the failure may come from inside
				// the import.
				ExceptionForm.ShowException(exc, Service.NLSManager["nls_Error"]);
				return false;
			}
		}

		public override object Execute(object argument)
		{
			string fileName = (string)argument;
			using(FileStream fs=new FileStream(fileName,FileMode.Open,FileAccess.Read, FileShare.Read))
			{
				Service.DMSService.BOFService.ImportRepository(fs);
			}
			return true;
		}
        #endregion      
    }
}
