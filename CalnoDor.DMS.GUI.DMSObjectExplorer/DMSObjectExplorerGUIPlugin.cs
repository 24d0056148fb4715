/*
 * Builds this plugin's menu and toolbar commands in the service's command tree. Initialize sets
 * the service, loads a language file and then runs four steps in order. The first step turns
 * object-explorer rows, plus one in-memory cube master row, into table editor, OLAP or stored
 * query commands. The next two add the query builder and cube manager commands under fixed
 * folders, and the last adds macro commands from subroutine rows. Menu paths are resolved by
 * CreateCommandFoldersMenu, which finds or creates one folder per path segment. A failing row is
 * reported and skipped, so the remaining rows are still added.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;

namespace CalnoDor.DMS.GUI.DMSObjectExplorer
{
	public class DMSObjectExplorerGUIPlugin: IDMSGUIPlugin
	{
		/// <summary>
		/// Set by Initialize; every other method reads it, so Initialize must run first.
		/// </summary>
		private DMSGUIService		_Service						= null;
		private Hashtable			_MenuItems						= null;

		public DMSGUIService Service
		{
			get{return _Service;}
		}

		public DMSObjectExplorerGUIPlugin()
		{
		}
		public void Initialize (DMSGUIService service)
		{
			try
			{
				_Service	= service;
				// The path is the base directory joined directly with TE, the language code and
				// NLS.xml, with no separator added; e.g. code EN gives base + TEENNLS.xml.
				_Service.NLSManager.AddNLSFile(_Service.ServiceBaseDirectory+"TE"+_Service.NLSLanguage+"NLS.xml");

				// The table editor step can already add a top-level BOF_Configuration folder
				// through the cube master row, which InitializeCubeManager may then find instead
				// of creating a new one.
				InitializeTableEditor();

				InitializeQueryBuilder();
				InitializeCubeManager();
				InitializeMacros();
				
			}
			catch(Exception ex)
			{
				// Any exception stops the remaining steps; it is shown, not rethrown.
				BOF.GUI.ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
			}
		}
		public void InitializeQueryBuilder()
		{

			// Used only if the BOF_Tools folder does not exist yet.
			string caption			  = Service.NLSManager["TE_ToolsItem.Text"];
			AbstractCommand toolsCommand = Service.FindCommand("BOF_Tools");
            if (toolsCommand == null)
            {
                toolsCommand = new CommandFolder();
                toolsCommand.Name = "BOF_Tools";
                toolsCommand.Caption = caption;
                toolsCommand.ShowOnToolbar = false; ;
                Service.Commands.Add(toolsCommand);
            }

			QueryBuilderCommand command = new QueryBuilderCommand();
			command.Service			    = Service;
			command.Name					= "QueryBuilder";
			command.Caption				    = Service.NLSManager["TE_QueryBuilderItem.Text"];
			command.ShowOnToolbar			= true;

			// base.GetType() returns the same runtime type as GetType(), so the resource is this
			// class's namespace plus .Find.gif; a missing resource makes the Bitmap constructor
			// throw.
			Stream stream1 = GetType().Assembly.GetManifestResourceStream(base.GetType().Namespace + ".Find.gif");
			System.Drawing.Image image = new System.Drawing.Bitmap(stream1);
			command.Icon							= image;
			// Parent is the only link made to the menu tree; the command is never added to
			// Service.Commands, as in CreateCommandFoldersMenuInternal, where Parent stands in for
			// that.
			command.Parent					= toolsCommand;
		}
		/// <summary>
		/// Same pattern as InitializeQueryBuilder, but under BOF_Configuration and with no toolbar
		/// button.
		/// </summary>
		public void InitializeCubeManager()
		{
			string caption			  = Service.NLSManager["ConfigurationItem.Text"];
			AbstractCommand toolsCommand = Service.FindCommand("BOF_Configuration");
			if(toolsCommand == null)
			{
				toolsCommand				  = new CommandFolder();
				toolsCommand.Name = "BOF_Configuration";
				toolsCommand.Caption		    = caption;
				toolsCommand.ShowOnToolbar      = false; 
				Service.Commands.Add(toolsCommand);
			}

			CubeManagerCommand command = new CubeManagerCommand();
			command.Service			    = Service;
			command.Name					= "CubeManager";
			command.Caption = Service.NLSManager["CubeCacheManagerForm.Text"];
			command.ShowOnToolbar			= false;
			Stream stream1 = GetType().Assembly.GetManifestResourceStream(base.GetType().Namespace + ".CubeManager.gif");
			System.Drawing.Image image = new System.Drawing.Bitmap(stream1);
			command.Icon					= image;
			command.Parent					= toolsCommand;
		}
        public void InitializeTableEditor()
        {
            // Every object-explorer row is loaded; each row that passes the checks below becomes
            // one command.
            BusinessObjectList objectList = _Service.DMSService.BOFService.BLLayers["BOF__OBJECT_EXPLORER"].GetObjectList(_Service.DMSService.BOFService.Tables["BOF__OBJECT_EXPLORER"]);

            // This row is built only in memory, with ID -1, and makes the cube master table
            // editable from the BOF_Configuration menu; ORDER_NUMBER 1000000 puts it after rows
            // with lower order numbers once sorted.
            BusinessObject cubeMasterEntry = _Service.DMSService.BOFService.BusinessObjectFactories["BOF__OBJECT_EXPLORER"].CreateBusinessObject(_Service.DMSService.BOFService.Tables["BOF__OBJECT_EXPLORER"]);
            cubeMasterEntry["ID"].Value = -1;
            cubeMasterEntry["OBJECT_NAME"].Value = "BOF__CUBE_MASTER";
            cubeMasterEntry["OBJECT_TYPE"].Value = (int)OBJECT_TYPE.DBObject;
            cubeMasterEntry["SHOW_SHORTCUT"].Value = false;
            cubeMasterEntry["USES_GRID_STYLE"].Value = 1;
            cubeMasterEntry["MENU_NLS_KEY"].Value = "BOF_Configuration";
            // Used both as the command name and as the language key for its caption.
            cubeMasterEntry["MENU_ITEM_NLS_KEY"].Value = "Cubes configuration";
            cubeMasterEntry["ORDER_NUMBER"].Value = 1000000;
            cubeMasterEntry["IS_MASTER_DETAIL"].Value = true;
            cubeMasterEntry["READ_ONLY"].Value = false;
            cubeMasterEntry["INPLACE_EDIT"].Value = false;
            objectList.Add(cubeMasterEntry);

            objectList.Sort("ORDER_NUMBER");

            _MenuItems = new Hashtable();
            foreach (BusinessObject bo in objectList)
            {
                try
                {
                    // Rows of other object types go on with a null table and use OBJECT_NAME
                    // itself as the item name.
                    TableMaster table				= _Service.DMSService.BOFService.Tables[(string)bo["OBJECT_NAME"].Value];
                    if (table == null && Convert.ToInt32(bo["OBJECT_TYPE"].Value) == (int)OBJECT_TYPE.DBObject)//not OLAP
                        continue;
                    // The key is passed untranslated as a slash path;
                    // CreateCommandFoldersMenuInternal translates each segment. Rows without a key
                    // go under TE_DocumentItem.Text.
                    string rootName					= bo["MENU_NLS_KEY"].Value != null && bo["MENU_NLS_KEY"].Value.ToString().Length > 0?bo["MENU_NLS_KEY"].Value.ToString():"TE_DocumentItem.Text";
                    AbstractCommand folder			= CreateCommandFoldersMenu(rootName);
                    TableItemDesc item				= new TableItemDesc();

                    if (Convert.ToInt32(bo["OBJECT_TYPE"].Value) == (int)OBJECT_TYPE.DBObject)
                        item.tableName				= table.TableName;
                    else
                        item.tableName				= (string)bo["OBJECT_NAME"].Value;

                    // An empty or null QUERY_TAG gives no query tag; otherwise it is looked up by
                    // name.
                    item.queryTag					= bo["QUERY_TAG"].Value == null || (bo["QUERY_TAG"].Value as string).Length == 0?(TableMaster)null:_Service.DMSService.BOFService.QueryTags[(bo["QUERY_TAG"].Value as string)];
                    item.readOnly					= bo["READ_ONLY"].Value == null?false:(bool)bo["READ_ONLY"].Value;
                    item.IsMasterDetail             = bo["IS_MASTER_DETAIL"].Value == null?false:(bool)bo["IS_MASTER_DETAIL"].Value;
                    item.inplaceEdit				= bo["INPLACE_EDIT"].Value == null?false:(bool)bo["INPLACE_EDIT"].Value;
                    // Stored icon bytes take precedence over ICON_FILE_NAME. Files ending in .ico,
                    // in any letter case, load as Icon and others as Bitmap. Any load failure
                    // leaves the item without an icon rather than dropping the row.
                    try
                    {
                        if (bo["ICON"].Value != null)
                        {
                            MemoryStream stream = new MemoryStream((byte[])bo["ICON"].Value);
                            System.Drawing.Image image = new System.Drawing.Bitmap(stream);
                            item.icon = image;
                        }
                        else
                        {
                            string iconString = bo["ICON_FILE_NAME"].Value == null? null:bo["ICON_FILE_NAME"].Value.ToString();
                            if(iconString == null || iconString.Length == 0)
                                item.icon = null;
                            else
                            {
                                if (Path.GetExtension(iconString).ToUpper() == ".ICO")
                                {
                                    item.icon = new System.Drawing.Icon(iconString);
                                }
                                else
                                {
                                    System.Drawing.Image image = new System.Drawing.Bitmap(iconString);
                                    item.icon = image;
                                }
                            }
                        }
                    }
                    catch
                    {
                        item.icon = null;
                    }
                    // A null value defaults to Detail; otherwise the integer is cast, e.g. 1 for
                    // the cube master row.
                    item.listViewStyle				= bo["USES_GRID_STYLE"].Value == null?ListViewStyle.Detail:(ListViewStyle)Convert.ToInt32(bo["USES_GRID_STYLE"].Value);
                    AbstractCommand command			= null;
                    string caption					= string.Empty;
                    // OBJECT_TYPE chooses the command kind: DBObject gives a table editor, 1 an
                    // OLAP command and 2 a stored query. Any other value leaves command null, so
                    // the row fails at item.caption and is reported by the catch below.
                    if (Convert.ToInt32(bo["OBJECT_TYPE"].Value) == (int)OBJECT_TYPE.DBObject)
                    {
                        command						= new TableEditorCommand();
                        // With a menu item key, the key is the name and its translation the
                        // caption; without one, the table name and display name are used.
                        command.Name				= bo["MENU_ITEM_NLS_KEY"].Value != null && bo["MENU_ITEM_NLS_KEY"].Value.ToString().Length > 0?(string)bo["MENU_ITEM_NLS_KEY"].Value:table.TableName;
                        command.Caption				= bo["MENU_ITEM_NLS_KEY"].Value != null && bo["MENU_ITEM_NLS_KEY"].Value.ToString().Length > 0?_Service.NLSManager[bo["MENU_ITEM_NLS_KEY"].Value.ToString()]:table.DisplayName;
                    }
                    else if (Convert.ToInt32(bo["OBJECT_TYPE"].Value) == 1)
                    {
                        command = new OlapCommand();
                        command.Name = bo["MENU_ITEM_NLS_KEY"].Value != null && bo["MENU_ITEM_NLS_KEY"].Value.ToString().Length > 0 ? (string)bo["MENU_ITEM_NLS_KEY"].Value : item.tableName;
                        command.Caption = bo["MENU_ITEM_NLS_KEY"].Value != null && bo["MENU_ITEM_NLS_KEY"].Value.ToString().Length > 0 ? _Service.NLSManager[bo["MENU_ITEM_NLS_KEY"].Value.ToString()] : item.tableName;
                    }
                    else if (Convert.ToInt32(bo["OBJECT_TYPE"].Value) == 2)
                    {
                        command = new StoredQueryCommand();
                        command.Name = bo["MENU_ITEM_NLS_KEY"].Value != null && bo["MENU_ITEM_NLS_KEY"].Value.ToString().Length > 0 ? (string)bo["MENU_ITEM_NLS_KEY"].Value : item.tableName;
                        command.Caption = bo["MENU_ITEM_NLS_KEY"].Value != null && bo["MENU_ITEM_NLS_KEY"].Value.ToString().Length > 0 ? _Service.NLSManager[bo["MENU_ITEM_NLS_KEY"].Value.ToString()] : item.tableName;
                    }

                    item.caption = command.Caption;
                    // The row ID keeps rows that share a menu key apart; e.g. the cube master row
                    // gets UniqueName "Cubes configuration -1".
                    command.UniqueName				= command.Name + " " + bo["ID"].Value.ToString();
                    command.Id						= bo.TableName + "_" + bo["ID"].Value.ToString();

                    // The permission is looked up for the current user under SYSTEM_FUNCTIONS,
                    // keyed by the command Id, and stored on the item; nothing here enforces it.
                    BusinessObjectPermission permission = Service.DMSService.BOFService.PermissionManager.GetPermission("SYSTEM_FUNCTIONS", Service.DMSService.BOFService.SecurityInformation.UserName, command.Id);
                    item.permission					= permission;
                    command.Service					= Service;
                    // Tag and item.command link command and description both ways.
                    command.Tag						= item;

                    item.command					= command;

                    command.ShowOnToolbar			= bo["SHOW_SHORTCUT"].Value == null?false:(bool)bo["SHOW_SHORTCUT"].Value;
                    // Toolbar icons must be Bitmaps, so an Icon is converted; images from the
                    // loading code above are already Bitmaps.
                    if (item.icon != null)
                        command.Icon					= item.icon is System.Drawing.Icon?(item.icon as System.Drawing.Icon).ToBitmap():item.icon as System.Drawing.Bitmap;
                    else
                        command.Icon					= null;
                    command.Parent					= folder;
                }
                catch (Exception ex)
                {
                    ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
                }
            }
        }
		public void InitializeMacros()
		{
			// Only subroutine rows with ITEM_TYPE 3 become macros, read through the
			// object-explorer business layer and sorted like the table items.
			BusinessObjectList objectList = _Service.DMSService.BOFService.BLLayers["BOF__OBJECT_EXPLORER"].GetObjectList(_Service.DMSService.BOFService.Tables["BOF__SUBROUTINE"], "ITEM_TYPE = 3", new object[0]);

			objectList.Sort("ORDER_NUMBER");

			_MenuItems						= new Hashtable();
			foreach(BusinessObject bo in objectList)
			{
				try
				{
					// Unlike the table items, the menu key is translated before splitting, and
					// each segment is translated again when its folder is created.
					string rootName					  = bo["MENU_NLS_KEY"].Value != null && bo["MENU_NLS_KEY"].Value.ToString().Length > 0?_Service.NLSManager[bo["MENU_NLS_KEY"].Value.ToString()]:_Service.NLSManager["TE_MacroItem.Text"];
					AbstractCommand folder			  = CreateCommandFoldersMenu(rootName);
					// Holds an Image, an Icon or null, like TableItemDesc.icon.
					object item;
					try
					{
						if (bo["ICON"].Value != null)
						{
							MemoryStream stream = new MemoryStream((byte[])bo["ICON"].Value);
							System.Drawing.Image image = new System.Drawing.Bitmap(stream);
							item = image;
						}
						else
						{
							string iconString = bo["ICON_FILE_NAME"].Value == null ? null : bo["ICON_FILE_NAME"].Value.ToString();
							if (iconString == null || iconString.Length == 0)
								item = null;
							else
							{
								if (Path.GetExtension(iconString).ToUpper() == ".ICO")
								{
									item = new System.Drawing.Icon(iconString);
								}
								else
								{
									System.Drawing.Image image = new System.Drawing.Bitmap(iconString);
									item = image;
								}
							}
						}
					}
					catch
					{
						item = null;
					}
					AbstractCommand macro		  = new SubroutineMacroCommand();
					string description				  = (string)bo["DESCRIPTION"].Value;
					macro.Name							  = (string)bo["NAME"].Value;
					// DESCRIPTION is used as the caption's language key when non-empty; otherwise
					// NAME is.
					macro.Caption						  = description == null || description.Length == 0?Service.NLSManager[(string)bo["NAME"].Value]:Service.NLSManager[description];
					macro.Service			  = Service;
					// The Tag is the subroutine row itself, not a TableItemDesc.
					macro.Tag							  = bo;
					macro.ShowOnToolbar					  = bo["SHOW_SHORTCUT"].Value == null?false:(bool)bo["SHOW_SHORTCUT"].Value;
					if (item != null)
						macro.Icon  = item is System.Drawing.Icon?(item as System.Drawing.Icon).ToBitmap():item as System.Drawing.Bitmap;
					else
						macro.Icon  = null;
					macro.Parent							  = folder;
				}
				catch (Exception ex)
				{
					ExceptionForm.ShowException(ex, _Service.NLSManager["nls_Error"]);
				}
			}
		}
		
		/// <summary>
		/// Splits on backslash or slash and drops empty segments; e.g. "A//B/C" gives A, B, C. A
		/// path with no non-empty segment gives an empty collection, and menus[0] in the internal
		/// method then throws.
		/// </summary>
		public AbstractCommand CreateCommandFoldersMenu(string folders)
		{
			StringCollection menus = new StringCollection();
			string menu = string.Empty;
			for (int i=0; i<folders.Length; i++)
			{
				if (folders[i] == '\\' || folders[i] == '/')
				{
					if (menu.Length > 0)
						menus.Add(menu);
					menu = string.Empty;
				}
				else
					menu += folders[i];

			}

			if (menu.Length > 0)
				menus.Add(menu);

			return	CreateCommandFoldersMenuInternal(menus, 0, null);
		}
		/// <summary>
		/// Recursive: level 0 searches Service.Commands and deeper levels the parent's Children. A
		/// missing folder is created with the raw segment as name and its translation as caption.
		/// The folder for the last segment is returned.
		/// </summary>
		private AbstractCommand CreateCommandFoldersMenuInternal(StringCollection menus, int currentIndex, AbstractCommand parentCommand)
		{
			ArrayList commands		  = parentCommand == null?Service.Commands:parentCommand.Children;
			AbstractCommand folder	  = FindCommandInternal(menus[currentIndex], commands);
			if (folder == null)
			{
				folder				  = new CommandFolder();
				folder.Name				  = menus[currentIndex];
				folder.Caption			  = Service.NLSManager[menus[currentIndex]];
				folder.ShowOnToolbar	  = false;
				if (parentCommand == null)
					Service.Commands.Add(folder);
				else
					folder.Parent		  = parentCommand;
			}
			if (currentIndex != menus.Count -1)
				return CreateCommandFoldersMenuInternal(menus, currentIndex + 1, folder);
			return folder;
		}
		/// <summary>
		/// Linear search by exact, case-sensitive name; the first match wins.
		/// </summary>
		private AbstractCommand FindCommandInternal(string commandName, ArrayList commands)
		{
			if (commands.Count == 0)
				return null;

			for(int i=0;i<commands.Count;i++)
			{
				if ((commands[i] as AbstractCommand).Name == commandName)
					return (AbstractCommand)commands[i];
			}
			return null;
		}
	}
}
