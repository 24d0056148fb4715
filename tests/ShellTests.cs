using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.DMS;
using CalnoDor.DMS.GUI;
using Xunit;

namespace CalnoDor.Tests
{
	/// <summary>
	/// The repository of the DAL tests with a start-up subroutine AutoRun and without the right of
	/// the administrators to merge schemas; the data-source file lives in a temporary
	/// configuration folder.
	/// </summary>
	public class ShellDatabase : RepositoryDatabase
	{
		public ShellDatabase()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "ShellTests" + Guid.NewGuid().ToString("N")));
			Service.BLLayers["BOF__SUBROUTINE"].Save(New("BOF__SUBROUTINE", "NAME", "AutoRun", "DESCRIPTION", "autorun", "ITEM_TYPE", 0,
				"ORDER_NUMBER", 0, "SCRIPT", "Module _AutoRun\n\tPublic Function Run() As Object\n" +
				"\t\tSystem.AppDomain.CurrentDomain.SetData(\"AutoRun\", \"ran\")\n\t\tReturn Nothing\n\tEnd Function\nEnd Module\n"));
			Service.BLLayers["BOF__OBJECT_PERMISSIONS"].Save(New("BOF__OBJECT_PERMISSIONS", "OBJECT_NAME", "AutoRun", "TABLE_NAME", "BOF__SUBROUTINE",
				"USER_NAME", "Administrators", "SELECT_PERM", true, "INSERT_PERM", false, "UPDATE_PERM", false, "EXECUTE_PERM", true, "DELETE_PERM", false));
			Service.DALProvider.ExecuteNonQuery("DELETE FROM BOF__OBJECT_PERMISSIONS WHERE OBJECT_NAME=? AND TABLE_NAME=?", "MergeConfiguration", "SYSTEM_FUNCTIONS");
		}

		public DMSDataSourceInfo Source(string description, string databaseFile)
		{
			DMSDataSourceInfo source = new DMSDataSourceInfo();
			source.Description = description;
			source.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + databaseFile;
			source.AuthorizationType = AuthorizationType.ApplicationServer;
			return source;
		}
	}

	/// <summary>
	/// The BOFService of the program, for the tests behind the licence check: each time the check
	/// has thrown at the end of ReloadTableMasters, what it would have set, the trial status, is
	/// set here.
	/// </summary>
	public class CheckedBOFService : BOFService
	{
		readonly int _Status;

		public CheckedBOFService(int status)
		{
			_Status = status;
		}

		public override void ReloadTableMasters()
		{
			Assert.Contains("InternalCheck", Record.Exception(() => base.ReloadTableMasters()).StackTrace);
			MainWindow.Set(this, "_TrialCode", _Status);
		}
	}

	/// <summary>
	/// The shell as BAArchitectApp starts it: DMSGUIService.Initialize with its dialogs answered.
	/// </summary>
	public class ShellTests : IClassFixture<ShellDatabase>
	{
		readonly ShellDatabase _Database;

		public ShellTests(ShellDatabase database)
		{
			_Database = database;
		}

		/// <summary>
		/// A trial status of -1 leaves the licence check as it is; any other value is set each
		/// time the check has refused. The data-source file is written with the given sources.
		/// </summary>
		static DMSGUIService NewService(int trialStatus, params DMSDataSourceInfo[] sources)
		{
			DMSGUIService service = new DMSGUIService();
			// The test host names its base directory without the separator the program's has.
			string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
			MainWindow.Set(service, "_ServiceBaseDirectory", baseDirectory);
			service.DMSService.ServiceBaseDirectory = baseDirectory;
			if (trialStatus != -1)
			{
				CheckedBOFService bof = new CheckedBOFService(trialStatus);
				bof.GlobalVariables.Add("DMSService", service.DMSService);
				MainWindow.Set(service.DMSService, "_BOFService", bof);
				TableMaster.DefaultService = bof;
			}
			service.DataSourceInfoList.Clear();
			foreach (DMSDataSourceInfo source in sources)
				service.DataSourceInfoList.Add(source);
			service.SaveDataSources();
			return service;
		}

		static List<Form> Initialize(DMSGUIService service, bool expected, params Action<Form>[] answers)
		{
			return Ui.Answering(delegate { Assert.Equal(expected, service.Initialize()); }, answers);
		}

		static string[] Names(List<Form> shown)
		{
			return shown.Select(f => f.GetType().Name).ToArray();
		}

		static T Find<T>(Control root, string name) where T : Control
		{
			return Ui.Find<T>(root).First(c => c.Name == name);
		}

		static void Click(Form form, string button)
		{
			Find<Button>(form, button).PerformClick();
		}

		static void Select(Form dataSources, string description)
		{
			ListViewItem item = Ui.Find<ListView>(dataSources).Single().Items.Cast<ListViewItem>().First(i => i.Text == description);
			item.Selected = true;
			item.Focused = true;
		}

		static Action<Form> Logon(string description)
		{
			return delegate (Form dataSources)
			{
				Select(dataSources, description);
				Click(dataSources, "logonButton");
				// A logon that did not get through leaves the dialog open: it is closed, so that
				// Initialize returns.
				if (dataSources.DialogResult != DialogResult.OK)
					dataSources.DialogResult = DialogResult.Cancel;
			};
		}

		static void AsAdministrator(Form logon)
		{
			Find<TextBox>(logon, "userNameText").Text = "Administrator";
			Click(logon, "okButton");
		}

		static ToolStripMenuItem Menu(Form mainForm, params string[] path)
		{
			ToolStripItemCollection items = mainForm.MainMenuStrip.Items;
			ToolStripMenuItem item = null;
			foreach (string text in path)
			{
				item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
				items = item.DropDownItems;
			}
			return item;
		}

		static void Dispose(DMSGUIService service)
		{
			service.ApplicationMainForm.Dispose();
			service.DMSService.BOFService.Disconnect();
		}

		DMSGUIService StartMainWindow(int trialStatus)
		{
			DMSGUIService service = NewService(trialStatus, _Database.Source("Shell tests", _Database.DatabaseFile));
			Initialize(service, true, Logon("Shell tests"), AsAdministrator);
			return service;
		}

		[Fact]
		public void Start_OpensTheDataSourceDialog()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = NewService(-1, _Database.Source("Shell tests", _Database.DatabaseFile));
				List<Form> shown = Initialize(service, false, delegate (Form f)
				{
					Assert.Equal("Shell tests", Ui.Find<ListView>(f).Single().Items[0].Text);
					f.DialogResult = DialogResult.Cancel;
				});
				Assert.Equal(new[] { "DataSourcesForm" }, Names(shown));
			});
		}

		[Fact]
		public void DataSources_NewEditDelete_AreWrittenAndReadBack()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = NewService(-1);
				string connection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/tmp/orders.mdb";
				string created = null, file = null, edited = null;
				int left = -1;
				List<Form> shown = Initialize(service, false,
					delegate (Form dataSources)
					{
						Click(dataSources, "newButton");
						service.LoadDataSources();
						DMSDataSourceInfo source = service.DataSourceInfoList[0];
						created = source.ConnectionString + " " + source.PermanentConnection + " " + source.AuthorizationType;
						file = File.ReadAllText(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") + "/DM Automation/Business Applications Architect/DMSDataSources.config");
						Select(dataSources, "Orders");
						Click(dataSources, "editButton");
						service.LoadDataSources();
						edited = service.DataSourceInfoList[0].Description + " " + service.DataSourceInfoList[0].PermanentConnection;
						Select(dataSources, "Orders 2");
						Click(dataSources, "deleteButton");
						service.LoadDataSources();
						left = service.DataSourceInfoList.Count;
						dataSources.DialogResult = DialogResult.Cancel;
					},
					delegate (Form edit)
					{
						Find<TextBox>(edit, "descriptionTextBox").Text = "Orders";
						Click(edit, "buildButton");
						Find<ComboBox>(edit, "authorizationTypeCombo").SelectedIndex = 2;
						Click(edit, "okButton");
					},
					delegate (Form dataLink)
					{
						Ui.Find<TextBox>(dataLink).Single().Text = connection;
						Ui.Ok(dataLink);
					},
					delegate (Form edit)
					{
						Find<TextBox>(edit, "descriptionTextBox").Text = "Orders 2";
						Find<CheckBox>(edit, "permanentConnectionCheck").Checked = false;
						Click(edit, "okButton");
					},
					Ui.Yes);

				Assert.Equal(new[] { "DataSourcesForm", "DataSourcesEditForm", "Form", "DataSourcesEditForm", "MessageBoxForm" }, Names(shown));
				Assert.Equal(connection + " True Trusted", created);
				Assert.Contains("description=\"Orders\"", file);
				Assert.DoesNotContain("orders.mdb", file);
				Assert.Equal("Orders 2 False", edited);
				Assert.Equal(0, left);
			});
		}

		[Fact]
		public void CreateRepository_RunsTheScriptAndShowsItsLog()
		{
			string databaseFile = Path.Combine(Path.GetTempPath(), "ShellTests" + Guid.NewGuid().ToString("N") + ".mdb");
			string log = null;
			Ui.Run(delegate
			{
				DMSGUIService service = NewService(-1, _Database.Source("New repository", databaseFile));
				List<Form> shown = Initialize(service, false,
					delegate (Form dataSources)
					{
						Select(dataSources, "New repository");
						Click(dataSources, "createRepositoryButton");
						dataSources.DialogResult = DialogResult.Cancel;
					},
					Ui.Yes,
					AsAdministrator,
					delegate (Form creator)
					{
						log = Find<TextBox>(creator, "logTextBox").Text;
						Click(creator, "closeButton");
					});
				Assert.Equal(new[] { "DataSourcesForm", "MessageBoxForm", "LogonForm", "RepositoryCreatorForm" }, Names(shown));
			});
			Assert.Contains("BOF__TABLE_MASTER", log);
			Assert.DoesNotContain("Error", log);
			BOFService created = RepositoryDatabase.NewService(databaseFile, "");
			created.Connect();
			Assert.Equal(3, created.DALProvider.RepositoryVersion);
			created.Disconnect();
			File.Delete(databaseFile);
		}

		[Fact]
		public void Logon_ToAnOlderRepository_UpgradesItFirst()
		{
			string databaseFile = Path.Combine(Path.GetTempPath(), "ShellTests" + Guid.NewGuid().ToString("N") + ".mdb");
			BOFService older = RepositoryDatabase.NewService(databaseFile, "");
			older.DALProvider.Connect(older.SecurityInformation);
			older.DALProvider.CreateRepositoryObjects();
			older.DALProvider.ExecuteNonQuery("UPDATE BOF__REPOSITORY_PROPERTIES SET PROPERTY_VALUE=? WHERE PROPERTY_NAME=?", "2", "RepositoryVersion");
			string log = null;
			Ui.Run(delegate
			{
				DMSGUIService service = NewService(-1, _Database.Source("Older", databaseFile));
				List<Form> shown = Initialize(service, false, Logon("Older"), AsAdministrator, Ui.Yes,
					delegate (Form creator)
					{
						log = Find<TextBox>(creator, "logTextBox").Text;
						Click(creator, "closeButton");
					});
				Assert.Equal(new[] { "DataSourcesForm", "LogonForm", "MessageBoxForm", "RepositoryCreatorForm", "ExceptionForm", "DataSourcesForm" }, Names(shown));
				// Left to the finalizer, a form lays out its owner's controls from that thread.
				Assert.True(shown[1].IsDisposed && shown[3].IsDisposed);
				Dispose(service);
			});
			Assert.Contains("Schema was merged", log);
			Assert.Equal(3, older.DALProvider.RepositoryVersion);
			older.DALProvider.Disconnect();
			File.Delete(databaseFile);
		}

		[Fact]
		public void Logon_TheLicenceCheckRefuses_AndTheDataSourceDialogComesBack()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = NewService(-1, _Database.Source("Shell tests", _Database.DatabaseFile));
				string error = null;
				List<Form> shown = Initialize(service, false, Logon("Shell tests"), AsAdministrator,
					delegate (Form exception)
					{
						error = string.Join(" ", Ui.Find<TextBox>(exception).Select(t => t.Text));
						Ui.Ok(exception);
					});
				Assert.Equal(new[] { "DataSourcesForm", "LogonForm", "ExceptionForm", "DataSourcesForm" }, Names(shown));
				Assert.Contains("InternalCheck", error);
				Assert.Equal(-1, service.DMSService.BOFService.TrialStatus);
				Dispose(service);
			});
		}

		[Fact]
		public void MainWindow_MenusHoldThePermittedCommands_AndTheStatusText()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = StartMainWindow(0);
				Form main = service.ApplicationMainForm;
				main.Show();
				Assert.Equal("Shell tests - Business Applications Architect", main.Text);
				string[] menus = main.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
				Assert.Contains("Configuration", menus);
				Assert.Equal(new[] { "Window", "Help" }, menus.Skip(menus.Length - 2));
				string[] configuration = Menu(main, "Configuration").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
				Assert.Contains("Export schema...", configuration);
				Assert.Contains("Import schema...", configuration);
				Assert.DoesNotContain("Merge schema...", configuration);
				Assert.Contains("Class explorer", Ui.Find<ToolStrip>(main).Where(s => !(s is MenuStrip) && !(s is StatusStrip))
					.SelectMany(s => s.Items.Cast<ToolStripItem>()).Select(i => i.ToolTipText));
				Assert.Equal("Administrator | " + service.DMSService.BOFService.DALProvider.ServerVersion, service.ApplicationMainForm.StatusBarText);
				Dispose(service);
			});
		}

		[Fact]
		public void StandardControls_ReloadService_KeepsTheFullMenus_AlsoForAMaximisedWindow()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = NewService(0, _Database.Source("Shell tests", _Database.DatabaseFile));
				MainWindow.Set(service, "_UseStandardControls", true);
				Initialize(service, true, Logon("Shell tests"), AsAdministrator);
				DMSGUIMainForm main = service.ApplicationMainForm;
				main.Show();
				int frame = main.Height - main.ClientSize.Height;
				System.Drawing.Size size = main.Size;
				for (int i = 0; i < 2; i++)
				{
					service.ReloadService();
					Application.DoEvents();
				}
				string[] menus = main.MainMenu.MenuItems.Cast<MenuItem>().Select(i => i.Text).ToArray();
				Assert.Contains("Configuration", menus);
				Assert.Equal(new[] { "Window", "Help" }, menus.Skip(menus.Length - 2));
				Assert.Equal(frame, main.Height - main.ClientSize.Height);
				Assert.Equal(size, main.Size);
				// While a window is maximised Mono shows a copy of the menu, and only if the form has no menu strip.
				Form child = new Form();
				child.MdiParent = main;
				child.WindowState = FormWindowState.Maximized;
				child.Show();
				Application.DoEvents();
				Assert.Null(main.MainMenuStrip);
				MenuItem configuration = main.MainMenu.CloneMenu().MenuItems.Cast<MenuItem>().First(i => i.Text == "Configuration");
				configuration.MenuItems.Cast<MenuItem>().First(i => i.Text == "Cubes configuration").PerformClick();
				Assert.Contains("Cubes configuration", main.MdiChildren.Select(f => f.Text));
				Dispose(service);
			});
		}

		[Fact]
		public void WindowMenu_TilesAndClosesAll()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = StartMainWindow(0);
				Form main = service.ApplicationMainForm;
				main.Show();
				Form[] children = { new Form(), new Form() };
				foreach (Form child in children)
				{
					child.MdiParent = main;
					child.Show();
				}
				Menu(main, "Window", "&Tile").PerformClick();
				Assert.False(children[0].Bounds.IntersectsWith(children[1].Bounds));
				Menu(main, "Window", "Close &all").PerformClick();
				Assert.Empty(main.MdiChildren);
				Dispose(service);
			});
		}

		[Fact]
		public void About_ShowsTheRepositoryVersion()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = StartMainWindow(0);
				Form main = service.ApplicationMainForm;
				main.Show();
				string version = null;
				List<Form> shown = Ui.Answering(() => Menu(main, "Help", "About").PerformClick(), delegate (Form about)
				{
					version = Find<Label>(about, "versionLabel").Text;
					Ui.Ok(about);
				});
				Assert.Equal(new[] { "AboutForm" }, Names(shown));
				Assert.EndsWith("Repository version 3", version);
				Dispose(service);
			});
		}

		[Fact]
		public void Unregistered_TheTitleSaysSo_AndTheRegistrationIsRefused()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = StartMainWindow(1);
				Form main = service.ApplicationMainForm;
				bool refused = false;
				// The trial timer opens the registration two seconds after the window.
				List<Form> shown = Ui.Answering(delegate
				{
					main.Show();
					for (int i = 0; i < 300 && !refused; i++)
					{
						Application.DoEvents();
						Thread.Sleep(20);
					}
				},
					delegate (Form register)
					{
						Find<TextBox>(register, "nameTextBox").Text = "Tester";
						Find<TextBox>(register, "keyTextBox").Text = "0000-0000";
						Click(register, "registerButton");
						Assert.Equal(DialogResult.None, register.DialogResult);
						register.DialogResult = DialogResult.Cancel;
						refused = true;
					},
					Ui.Ok);
				Assert.EndsWith(" unregistered", main.Text);
				Assert.Equal(new[] { "RegisterProductForm", "MessageBoxForm" }, Names(shown));
				Dispose(service);
			});
		}

		[Fact]
		public void TrialOver_OffersARegistrationThatIsRefused()
		{
			Ui.Run(delegate
			{
				DMSGUIService service = StartMainWindow(0);
				MainWindow.Set(service.DMSService.BOFService, "_TrialCode", 3);
				Form trialOver = (Form)Activator.CreateInstance(typeof(DMSGUIService).Assembly.GetType("CalnoDor.DMS.GUI.TrialOverForm"), service);
				DialogResult result = DialogResult.None;
				List<Form> shown = Ui.Answering(() => result = trialOver.ShowDialog(),
					delegate (Form f)
					{
						Click(f, "registerButton");
						Click(f, "exitButton");
					},
					delegate (Form register)
					{
						Click(register, "registerButton");
						Click(register, "evaluateButton");
					},
					Ui.Ok);
				Assert.Equal(new[] { "TrialOverForm", "RegisterProductForm", "MessageBoxForm" }, Names(shown));
				Assert.Equal(DialogResult.Cancel, result);
				Dispose(service);
			});
		}

		[Fact]
		public void Schema_ExportImportMerge_CarryTheTableMasters()
		{
			string databaseFile = Path.Combine(Path.GetTempPath(), "ShellTests" + Guid.NewGuid().ToString("N") + ".mdb");
			BOFService empty = RepositoryDatabase.NewService(databaseFile, "");
			empty.DALProvider.Connect(empty.SecurityInformation);
			empty.DALProvider.CreateRepositoryObjects();
			empty.DALProvider.Disconnect();
			string full = databaseFile + ".full.schema", plain = databaseFile + ".plain.schema", merged = databaseFile + ".merged.schema";
			using (FileStream stream = File.Create(full))
				_Database.Service.ExportRepository(stream);
			Ui.Run(delegate
			{
				DMSGUIService service = NewService(0, _Database.Source("Empty", databaseFile));
				Initialize(service, true, Logon("Empty"), AsAdministrator);
				IBOFService bof = service.DMSService.BOFService;
				service.FindCommand("ExportConfiguration").Execute(plain);
				service.FindCommand("MergeSchema").Execute(full);
				bof.ReloadTableMasters();
				Assert.Equal("CUSTOMERS", bof.Tables["ORDERS"].Fields["CUSTOMER_ID"].LinkTable.TableName);
				service.FindCommand("ExportConfiguration").Execute(merged);
				service.FindCommand("ImportSchema").Execute(plain);
				bof.ReloadTableMasters();
				Assert.False(bof.Tables.ContainsKey("ORDERS"));
				service.FindCommand("ImportSchema").Execute(merged);
				bof.ReloadTableMasters();
				Assert.Equal("CUSTOMERS", bof.Tables["ORDERS"].Fields["CUSTOMER_ID"].LinkTable.TableName);
				Dispose(service);
			});
			foreach (string file in new[] { databaseFile, full, plain, merged })
				File.Delete(file);
		}

		[Fact]
		public void AutoRun_RunsAtStart_AndReloadServiceRebuildsTheMenus()
		{
			Ui.Run(delegate
			{
				AppDomain.CurrentDomain.SetData("AutoRun", null);
				DMSGUIService service = StartMainWindow(0);
				Assert.Equal("ran", AppDomain.CurrentDomain.GetData("AutoRun"));
				Form main = service.ApplicationMainForm;
				main.Show();
				BusinessObject entry = _Database.New("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "CUSTOMERS", "OBJECT_TYPE", 0,
					"MENU_NLS_KEY", "Sales", "MENU_ITEM_NLS_KEY", "Customers", "USES_GRID_STYLE", 0, "IS_MASTER_DETAIL", false,
					"INPLACE_EDIT", false, "READ_ONLY", false);
				_Database.Service.BLLayers["BOF__OBJECT_EXPLORER"].Save(entry);
				_Database.Service.BLLayers["BOF__OBJECT_PERMISSIONS"].Save(_Database.New("BOF__OBJECT_PERMISSIONS", "OBJECT_NAME", "BOF__OBJECT_EXPLORER_" + entry["ID"].Value,
					"TABLE_NAME", "SYSTEM_FUNCTIONS", "USER_NAME", "Administrators", "SELECT_PERM", false, "INSERT_PERM", false, "UPDATE_PERM", false,
					"EXECUTE_PERM", true, "DELETE_PERM", false));
				Assert.DoesNotContain("Sales", main.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
				service.ReloadService();
				Assert.Equal("Customers", Menu(main, "Sales", "Customers").Text);
				_Database.Service.BLLayers["BOF__OBJECT_EXPLORER"].Delete(entry);
				Dispose(service);
			});
		}
	}
}
