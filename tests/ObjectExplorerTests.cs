using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using CalnoDor.DMS;
using CalnoDor.DMS.GUI;
using CalnoDor.DMS.GUI.DMSObjectExplorer;
using Xunit;

namespace CalnoDor.Tests
{
	/// <summary>
	/// The main window of the class explorer tests, after the rows the object explorer reads have
	/// been added and the service reloaded: customers with orders, a self-referencing table, the
	/// cube SALES with its cache table, menu entries for a list, a grid, a tree, a stored query,
	/// SALES and the cube TOTALS that a test defines, and print, action, report and macro
	/// subroutines, one report of no table among them.
	/// </summary>
	public class ObjectExplorerWindow : MainWindow
	{
		public ObjectExplorerWindow()
		{
			IDALProvider dal = Database.Service.DALProvider;
			object[] customers = new object[] { Save("CUSTOMERS", "NAME", "Alpha"), Save("CUSTOMERS", "NAME", "Beta"), Save("CUSTOMERS", "NAME", "Gamma") };
			foreach (object[] order in new object[][] { new object[] { 0, 10m }, new object[] { 0, 5m }, new object[] { 1, 7m }, new object[] { 2, 100m } })
				Save("ORDERS", "CUSTOMER_ID", customers[(int)order[0]], "AMOUNT", order[1], "ORDERED", new DateTime(2024, 1, 10));
			dal.ExecuteNonQuery("CREATE TABLE FOLDERS (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAME NVARCHAR(50), PARENT_ID INT)");
			Database.Describe("FOLDERS", "ID:IDENTITY", "NAME:NVARCHAR", "PARENT_ID:INTEGER:FOLDERS");

			dal.ExecuteNonQuery("CREATE TABLE SALES_CACHE (CUSTOMER_ID INT, AMOUNT DECIMAL(18,2), ORDERED DATETIME)");
			Save("BOF__CUBE_MASTER", "CUBE_NAME", "SALES", "IS_STATEFULL", 1);
			foreach (object[] table in new object[][] { new object[] { "ORDERS", 0 }, new object[] { "SALES_CACHE", 1 } })
			{
				object id = Save("BOF__CUBE_TABLES", "CUBE_NAME", "SALES", "TABLE_NAME", table[0], "ORDER_NUMBER", table[1], "TABLE_TYPE", table[1],
					"DATE_HISTORY_FIELD", "ORDERED");
				Save("BOF__CUBE_TABLE_FIELDS", "CUBE_TABLE_ID", id, "FIELD_NAME", "CUSTOMER_ID", "ORDER_NUMBER", 1, "CALCULATION_TYPE", 0);
				Save("BOF__CUBE_TABLE_FIELDS", "CUBE_TABLE_ID", id, "FIELD_NAME", "AMOUNT", "ORDER_NUMBER", 2, "CALCULATION_TYPE", 1, "AGGREGATE_FUNCTION", "SUM");
			}

			Explorer("Customers list", "CUSTOMERS", 0, 0, "qt_customers", false);
			Explorer("Customers grid", "CUSTOMERS", 0, 1, null, true);
			Explorer("Folders tree", "FOLDERS", 0, 2, null, false);
			Explorer("Customers by name", "sq_customers", 2, 1, "qt_customers", false);
			Explorer("Sales cube", "SALES", 1, 1, null, false);
			Explorer("Totals cube", "TOTALS", 1, 1, null, false);
			Explorer("Orders grid", "ORDERS", 0, 1, null, false);
			Save("BOF__STORED_QUERIES", "NAME", "sq_customers", "QUERY_NAME", "Customers by name",
				"SCRIPT", "SELECT ID, NAME FROM CUSTOMERS WHERE NAME LIKE ? ORDER BY NAME");
			Subroutine("PRINT_CUSTOMERS", 2, "CUSTOMERS", Script("PRINT_CUSTOMERS", "current As Object, list As Object, tag As Object", "list"));
			Subroutine("MARK_CUSTOMER", 0, "CUSTOMERS", Script("MARK_CUSTOMER", "current As Object, list As Object, tag As Object", "current"));
			Subroutine("MACRO_TEST", 3, null, Script("MACRO_TEST", "", "\"ran\""));
			Permit("MACRO_TEST", "SYSTEM_FUNCTIONS");
			NineRays.Reporting.DOM.Document template = new NineRays.Reporting.DOM.Document();
			template.Name = "Customers";
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			NineRays.Reporting.Parsers.TemplateSerializer.Save(template, stream);
			Subroutine("CUSTOMERS_REPORT", 1, "CUSTOMERS", Convert.ToBase64String(stream.ToArray()));
			Subroutine("ORDERS_REPORT", 1, "ORDERS", Convert.ToBase64String(stream.ToArray()));
			Subroutine("LOOSE_REPORT", 1, null, Convert.ToBase64String(stream.ToArray()));

			Ui.Run(() => Assert.Empty(Ui.Answering(Service.ReloadService)));
		}

		object Save(string table, params object[] values)
		{
			BusinessObject bo = Database.New(table, values);
			Database.Service.BLLayers[table].Save(bo);
			return bo[bo.TableMaster.ParseKeyFields()[0]].Value;
		}

		/// <summary>
		/// A menu entry under "Tests" that the administrators may run.
		/// </summary>
		void Explorer(string caption, string objectName, int objectType, int style, string queryTag, bool inplaceEdit)
		{
			Permit("BOF__OBJECT_EXPLORER_" + Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", objectName, "OBJECT_TYPE", objectType,
				"MENU_NLS_KEY", "Tests", "MENU_ITEM_NLS_KEY", caption, "QUERY_TAG", queryTag, "USES_GRID_STYLE", style,
				"IS_MASTER_DETAIL", true, "INPLACE_EDIT", inplaceEdit, "READ_ONLY", false), "SYSTEM_FUNCTIONS");
		}

		/// <summary>
		/// A script whose Run stores a value in the application domain's data under its name.
		/// </summary>
		static string Script(string name, string parameters, string value)
		{
			return "Module _" + name + "\n\tPublic Function Run(" + parameters + ") As Object\n" +
				"\t\tSystem.AppDomain.CurrentDomain.SetData(\"" + name + "\", " + value + ")\n\t\tReturn Nothing\n\tEnd Function\nEnd Module\n";
		}

		void Subroutine(string name, int itemType, string table, string script)
		{
			Save("BOF__SUBROUTINE", "NAME", name, "DESCRIPTION", name.ToLower(), "ITEM_TYPE", itemType, "ORDER_NUMBER", 0, "TABLE_NAME", table,
				"SCRIPT", script);
			Permit(name, "BOF__SUBROUTINE");
		}

		/// <summary>
		/// Every right: a menu entry's rights are also those of its table editor.
		/// </summary>
		void Permit(string objectName, string table)
		{
			Save("BOF__OBJECT_PERMISSIONS", "OBJECT_NAME", objectName, "TABLE_NAME", table, "USER_NAME", "Administrators",
				"SELECT_PERM", true, "INSERT_PERM", true, "UPDATE_PERM", true, "EXECUTE_PERM", true, "DELETE_PERM", true);
		}
	}

	public class ObjectExplorerTests : IClassFixture<ObjectExplorerWindow>
	{
		readonly DMSGUIService _Service;

		public ObjectExplorerTests(ObjectExplorerWindow window)
		{
			_Service = window.Service;
		}

		object Scalar(string sql, params object[] values)
		{
			return _Service.DMSService.BOFService.DALProvider.ExecuteScalar(sql, values);
		}

		static T Named<T>(Control root, string name) where T : Control
		{
			return Ui.Find<T>(root).First(c => c.Name == name);
		}

		static void Key(Control c, Keys keys)
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(keys) });
		}

		/// <summary>
		/// The dialogs the step opened, answered in turn: their types, comma-separated.
		/// </summary>
		static string Shown(Action step, params Action<Form>[] answers)
		{
			return string.Join(",", Ui.Answering(step, answers).Select(f => f.GetType().Name));
		}

		/// <summary>
		/// Runs the step and fails if it opened any dialog, such as an error box.
		/// </summary>
		static void Quiet(Action step)
		{
			Assert.Equal("", Shown(step));
		}

		/// <summary>
		/// Sets fields of the object a BOEditDialog shows, then presses OK.
		/// </summary>
		static Action<Form> Edit(params object[] values)
		{
			return delegate (Form f)
			{
				BusinessObject bo = Ui.Find<BusinessObjectInspector>(f).First().BusinessObject;
				for (int i = 0; i < values.Length; i += 2)
					bo[(string)values[i]].Value = values[i + 1];
				Named<Button>(f, "OKBtn").PerformClick();
			};
		}

		/// <summary>
		/// Types the path into a file dialog and accepts it.
		/// </summary>
		static Action<Form> File(string path)
		{
			return delegate (Form f)
			{
				Ui.Find<ComboBox>(f).First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				Ui.Find<Button>(f).First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
			};
		}

		T Open<T>(string command, params Action<Form>[] answers) where T : Form
		{
			Assert.Equal(answers.Length, Ui.Answering(() => Assert.True((bool)_Service.FindCommand(command).Execute()), answers).Count);
			return _Service.ApplicationMainForm.MdiChildren.OfType<T>().Last();
		}

		static string[] Names(DMSTableEditorForm editor)
		{
			return editor.listView.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
		}

		static void Select(DMSTableEditorForm editor, string name)
		{
			BusinessObjectDisplayList rows = (BusinessObjectDisplayList)editor.xtragrid.DataSource;
			editor.xtragrid.BindingContext[rows].Position = Enumerable.Range(0, rows.Count).First(i => (string)rows[i]["NAME"].Value == name);
		}

		/// <summary>
		/// The items the editor's bars show.
		/// </summary>
		static ToolStripItem[] BarItems(DMSTableEditorForm editor)
		{
			return Ui.Find<ToolStrip>(editor).Where(s => s.Visible).SelectMany(s => s.Items.Cast<ToolStripItem>())
				.Where(i => i.Available && !(i is ToolStripSeparator)).ToArray();
		}

		/// <summary>
		/// The commands the editor shows, on the toolbar of the standard controls and on its bars.
		/// </summary>
		static string[] Commands(DMSTableEditorForm editor)
		{
			return Ui.Find<ToolBar>(editor).Single().Buttons.Cast<ToolBarButton>().Where(b => b.Visible).Select(b => b.Text)
				.Concat(BarItems(editor).Select(i => i.Text.Trim())).ToArray();
		}

		[Fact]
		public void TableEditor_ListMode_FiltersByTheTagEditsOpensTheOrdersAndCopies()
		{
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("Customers list", Edit("NAME", "%m%"));
				Assert.Equal(new[] { "Gamma" }, Names(editor));
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.Control | Keys.N), Edit("NAME", "Mia")));
				editor.listView.SelectedIndex = 1;
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.Control | Keys.Shift | Keys.N), Edit("NAME", "Mio")));
				Assert.Equal(new[] { "Gamma", "Mia", "Mio" }, Names(editor));
				editor.listView.SelectedIndex = 2;
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.Control | Keys.O), Edit("NAME", "Moe")));
				Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOMERS WHERE NAME=? OR NAME=?", "Mia", "Moe")));
				Assert.Equal(new[] { "Gamma", "Mia", "Moe" }, Names(editor));

				editor.listView.SelectedIndex = 0;
				Quiet(() => Key(editor, Keys.Enter));
				Assert.Equal("ORDERS", editor.TableMaster.TableName);
				Assert.Equal(100m, editor.objectList[0]["AMOUNT"].Value);
				Quiet(() => Key(editor, Keys.Back));
				Assert.Equal("CUSTOMERS", editor.TableMaster.TableName);
				Quiet(() => Key(editor, Keys.Shift | Keys.Enter));
				DMSTableEditorForm orders = _Service.ApplicationMainForm.MdiChildren.OfType<DMSTableEditorForm>().Last();
				Assert.Equal(100m, orders.objectList.Cast<BusinessObject>().Single()["AMOUNT"].Value);
				// The new window starts at the customer, and a list view is not edited in place.
				Assert.DoesNotContain("Parent", Commands(orders));
				Assert.DoesNotContain(Commands(orders), c => c.StartsWith("Save"));
				Quiet(orders.Close);

				Quiet(editor.CopyList);
				string html = new System.IO.StreamReader((System.IO.Stream)Clipboard.GetData(DataFormats.Html)).ReadToEnd();
				// The offsets in the header mark the fragment.
				int start = int.Parse(System.Text.RegularExpressions.Regex.Match(html, "StartFragment:(\\d+)").Groups[1].Value);
				int end = int.Parse(System.Text.RegularExpressions.Regex.Match(html, "EndFragment:(\\d+)").Groups[1].Value);
				Assert.Matches("^<HTML>.*</TR>$", html.Substring(start, end - start));
				Assert.Contains("<TD>Mia</TD>", html);
				Assert.Contains("<TD>Mia</TD>", Clipboard.GetText());
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.F5), Edit("NAME", "Mi%")));
				Assert.Equal(new[] { "Mia" }, Names(editor));
				Quiet(editor.Close);
			});
		}

		[Fact]
		public void TableEditor_GridMode_SavesInPlaceDeletesAndExportsAndImportsAnObject()
		{
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ObjectExplorerTests" + Guid.NewGuid().ToString("N") + ".obj");
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("Customers grid");
				// A click on a row's header makes the row the one the commands act on.
				DataGridView grid = Ui.Find<DataGridView>(editor.xtragrid).Single();
				MainWindow.Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 2, grid.GetRowDisplayRectangle(1, false).Y + 2, 0));
				Assert.Equal(1, editor.xtragrid.BindingContext[editor.xtragrid.DataSource].Position);
				Quiet(() => Key(editor.xtragrid, Keys.Control | Keys.N));
				editor.SelectedObject["NAME"].Value = "Hal";
				Quiet(() => Key(editor, Keys.Control | Keys.S));
				Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOMERS WHERE NAME=?", "Hal")));
				Select(editor, "Hal");
				Assert.Equal("MessageBoxForm", Shown(() => Key(editor.xtragrid, Keys.Control | Keys.Delete), Ui.Yes));
				Quiet(() => Key(editor, Keys.Control | Keys.S));
				Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOMERS WHERE NAME=?", "Hal")));

				Select(editor, "Beta");
				Assert.Equal("DialogForm", Shown(() => editor.ExportObject(editor.SelectedObject), File(file)));
				_Service.DMSService.BOFService.DALProvider.ExecuteNonQuery("UPDATE CUSTOMERS SET NAME=? WHERE NAME=?", "Bert", "Beta");
				Assert.Equal("DialogForm,MessageBoxForm", Shown(editor.ImportObject, File(file), Ui.Yes));
				Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CUSTOMERS WHERE NAME=?", "Beta")));
				Select(editor, "Beta");
				Quiet(() => Key(editor, Keys.Shift | Keys.Enter));
				DMSTableEditorForm orders = _Service.ApplicationMainForm.MdiChildren.OfType<DMSTableEditorForm>().Last();
				Assert.Equal(2, Commands(orders).Count(c => c.StartsWith("Save")));
				Assert.DoesNotContain("Parent", Commands(orders));
				Quiet(orders.Close);
				Quiet(editor.Close);
			});
			System.IO.File.Delete(file);
		}

		[Fact]
		public void TableEditor_TreeMode_NestsANewFolderUnderItsParent()
		{
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("Folders tree");
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.Control | Keys.N), Edit("NAME", "Docs")));
				object docs = Scalar("SELECT ID FROM FOLDERS WHERE NAME=?", "Docs");
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.Control | Keys.N), Edit("NAME", "Letters", "PARENT_ID", Convert.ToInt32(docs))));
				DevExpress.XtraTreeList.Nodes.TreeListNode root = editor.treeView.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single();
				root.Expanded = true;
				Assert.Equal("Docs", ((BusinessObject)root.Tag)["NAME"].Value);
				Assert.Equal("Letters", ((BusinessObject)root.Nodes[0].Tag)["NAME"].Value);
				// A tree has no list to copy.
				Quiet(editor.CopyList);
				Quiet(editor.Close);
			});
		}

		[Fact]
		public void PrintAndActionsMenus_RunTheTableSubroutinesAndPreviewTheReport()
		{
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("Customers grid");
				Select(editor, "Alpha");
				ToolBar toolbar = Ui.Find<ToolBar>(editor).Single();
				Menu print = toolbar.Buttons.Cast<ToolBarButton>().Single(b => b.Text == "Print").DropDownMenu;
				Menu actions = toolbar.Buttons.Cast<ToolBarButton>().Single(b => b.Text == "Actions").DropDownMenu;
				Assert.Equal(new[] { "print_customers", "customers_report", "Print" }, print.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
				Quiet(print.MenuItems[0].PerformClick);
				Assert.Same(editor.objectList, AppDomain.CurrentDomain.GetData("PRINT_CUSTOMERS"));
				Quiet(actions.MenuItems[0].PerformClick);
				Assert.Equal("Alpha", ((BusinessObject)AppDomain.CurrentDomain.GetData("MARK_CUSTOMER"))["NAME"].Value);
				Assert.Equal("PreviewForm", Shown(() => print.MenuItems[1].PerformClick(), Ui.Ok));
				Quiet(editor.Close);
				editor = Open<DMSTableEditorForm>("Orders grid");
				print = Ui.Find<ToolBar>(editor).Single().Buttons.Cast<ToolBarButton>().Single(b => b.Text == "Print").DropDownMenu;
				Assert.Equal("PreviewForm", Shown(() => print.MenuItems[0].PerformClick(), Ui.Ok));
				Quiet(editor.Close);
			});
		}

		/// <summary>
		/// The bars of the default style show their items; Print, with no printer on the machine,
		/// previews the list's pages.
		/// </summary>
		[Fact]
		public void TableEditor_Bars_ShowTheirItemsAndPrintPreviewsTheList()
		{
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("Customers grid");
				ToolStripItem[] items = BarItems(editor);
				Assert.Equal(new[] { "New Object", "Edit object", "Delete object", "Save changes", "Open", "Copy", "Refresh", "Print", "Actions", "Export/Import" },
					items.Select(i => i.Text.Trim()).ToArray());
				ToolStripItem print = ((ToolStripSplitButton)items[7]).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Print");
				int pages = 0;
				Assert.Equal("GridPreviewForm", Shown(print.PerformClick, f => { pages = Ui.Find<PictureBox>(f).Count(p => p.Image != null); f.Close(); }));
				Assert.Equal(1, pages);
				Quiet(editor.Close);
			});
		}

		[Fact]
		public void StoredQuery_ShowsTheRowsOfItsParameter()
		{
			Ui.Run(delegate
			{
				Form form = Open<DMSStoredQueryDisplayForm>("Customers by name", Edit("NAME", "Al%"));
				System.Data.DataSet result = (System.Data.DataSet)Ui.Find<DevExpress.XtraGrid.GridControl>(form).Single().DataSource;
				Assert.Equal("Alpha", result.Tables[0].Rows.Cast<System.Data.DataRow>().Single()["NAME"]);
				// The row the print and action subroutines are run on.
				Assert.Equal("Alpha", ((DMSStoredQueryDisplayForm)form).SelectedObject["NAME"]);
				Quiet(form.Close);
			});
		}

		[Fact]
		public void Macro_RunsItsSubroutine()
		{
			Ui.Run(() => Quiet(() => Assert.True((bool)_Service.FindCommand("MACRO_TEST").Execute())));
			Assert.Equal("ran", AppDomain.CurrentDomain.GetData("MACRO_TEST"));
		}

		[Fact]
		public void QueryBuilder_OpensTheTableWithConditionsThenWithSql()
		{
			Func<string, Action<Form>> choose = table => delegate (Form f)
			{
				DevExpress.XtraGrid.GridControl grid = Ui.Find<DevExpress.XtraGrid.GridControl>(f).Single();
				BusinessObjectDisplayList tables = (BusinessObjectDisplayList)grid.DataSource;
				grid.BindingContext[tables].Position = Enumerable.Range(0, tables.Count).First(i => (string)tables[i]["TABLE_NAME"].Value == table);
				Named<Button>(f, "OKBtn").PerformClick();
			};
			// Conditions on the fields; a field with no text keeps the value its picker left.
			Func<string[], Action<Form>> conditions = values => delegate (Form f)
			{
				Named<Button>(f, "BrowseTableButton").PerformClick();
				ComboBox fields = Named<ComboBox>(f, "fieldCombo");
				for (int i = 0; i < values.Length; i += 2)
				{
					fields.SelectedItem = fields.Items.Cast<FieldMaster>().Single(m => m.FieldName == values[i]);
					if (values[i + 1] != null)
						Named<TextBox>(f, "valueTextBox").Text = values[i + 1];
					Named<Button>(f, "addButton").PerformClick();
				}
				Named<Button>(f, "OKBtn").PerformClick();
			};
			Action<Form> sql = delegate (Form f)
			{
				Named<Talvoria.Scintilla.ScintillaEditor>(f, "queryEditor").Text = "NAME = 'Beta'";
				Named<Button>(f, "OKBtn").PerformClick();
			};
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("QueryBuilder", conditions(new[] { "NAME", "Gamma" }), choose("CUSTOMERS"));
				Assert.Equal("Gamma", editor.objectList.Cast<BusinessObject>().Single()["NAME"].Value);
				Assert.Equal("QueryBuilderForm", Shown(() => Key(editor, Keys.F5), sql));
				Assert.Equal("Beta", editor.objectList.Cast<BusinessObject>().Single()["NAME"].Value);
				Quiet(editor.Close);

				// An empty pick list asks for no parent, as the SQL shows it.
				_Service.DMSService.BOFService.DALProvider.ExecuteNonQuery("INSERT INTO FOLDERS (NAME) VALUES (?)", "Loose");
				editor = Open<DMSTableEditorForm>("QueryBuilder", conditions(new[] { "PARENT_ID", null, "NAME", "Loose" }), choose("FOLDERS"));
				Assert.Equal("Loose", editor.objectList.Cast<BusinessObject>().Single()["NAME"].Value);
				Quiet(editor.Close);
			});
		}

		[Fact]
		public void OlapEntry_ShowsTheCubeRowsReadOnly()
		{
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("Sales cube");
				Assert.True(editor.ReadOnly);
				Assert.Equal(new object[] { 15m, 7m, 100m }, editor.objectList.Cast<BusinessObject>().Select(b => b["AMOUNT"].Value).ToArray());
				Quiet(editor.Close);
			});
		}

		[Fact]
		public void CubeDefinitions_DefineACubeThatShowsItsSums()
		{
			Ui.Run(delegate
			{
				DMSTableEditorForm editor = Open<DMSTableEditorForm>("Cubes configuration");
				Assert.Equal("SALES", editor.objectList.Cast<BusinessObject>().Single()["CUBE_NAME"].Value);
				// The administrators may add, edit and delete cube definitions.
				ToolBarButton[] buttons = Ui.Find<ToolBar>(editor).Single().Buttons.Cast<ToolBarButton>().ToArray();
				Assert.All(new[] { "New Object", "Edit object", "Delete object" }, text => Assert.True(buttons.Single(b => b.Text == text).Visible));
				Quiet(() => Key(editor, Keys.Enter));
				Assert.Equal(new object[] { "ORDERS", "SALES_CACHE" }, editor.objectList.Cast<BusinessObject>().Select(b => b["TABLE_NAME"].Value).ToArray());
				Quiet(editor.OpenParentObject);
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.Control | Keys.N), Edit("CUBE_NAME", "TOTALS", "DESCRIPTION", "Totals")));
				Assert.Equal("Totals", Scalar("SELECT DESCRIPTION FROM BOF__CUBE_MASTER WHERE CUBE_NAME=?", "TOTALS"));
				// The cube's table and its fields are each given in their edit dialog.
				BusinessObjectDisplayList cubes = (BusinessObjectDisplayList)editor.xtragrid.DataSource;
				editor.xtragrid.BindingContext[cubes].Position = Enumerable.Range(0, cubes.Count).First(i => (string)cubes[i]["CUBE_NAME"].Value == "TOTALS");
				Quiet(() => Key(editor, Keys.Enter));
				Assert.Equal("BOEditDialog", Shown(() => Key(editor, Keys.Control | Keys.N), Edit("TABLE_NAME", "ORDERS", "ORDER_NUMBER", 1)));
				Quiet(() => Key(editor, Keys.Enter));
				Ui.Find<TabControl>(editor).Single().SelectedTab = Ui.Find<TabPage>(editor).Single(p => p.Text == "Cube fields");
				Assert.Equal("BOEditDialog,BOEditDialog", Shown(() => { Key(editor, Keys.Control | Keys.N); Key(editor, Keys.Control | Keys.N); },
					Edit("FIELD_NAME", "CUSTOMER_ID", "ORDER_NUMBER", 1), Edit("FIELD_NAME", "AMOUNT", "ORDER_NUMBER", 2, "CALCULATION_TYPE", 1, "AGGREGATE_FUNCTION", "SUM")));
				Quiet(editor.Close);
				DMSTableEditorForm cube = Open<DMSTableEditorForm>("Totals cube");
				Assert.Equal(new object[] { 15m, 7m, 100m }, cube.objectList.Cast<BusinessObject>().Select(b => b["AMOUNT"].Value).ToArray());
				Quiet(cube.Close);
			});
		}

		[Fact]
		public void CubeCacheManager_AddsListsAndDropsACache()
		{
			DateTime key = new DateTime(2024, 2, 15);
			Ui.Run(delegate
			{
				Form form = Open<CubeCacheManagerForm>("CubeManager");
				ListBox keys = Named<ListBox>(form, "keyValuesListBox");
				Assert.Empty(keys.Items);
				Assert.Equal("CacheValueInputForm", Shown(() => Key(form, Keys.Control | Keys.N), f => { Named<DateTimePicker>(f, "cacheValuePicker").Value = key; Named<Button>(f, "OKBtn").PerformClick(); }));
				Assert.Equal(new object[] { key }, keys.Items.Cast<object>().ToArray());
				keys.SelectedIndex = 0;
				Assert.Equal("MessageBoxForm", Shown(() => Key(form, Keys.Delete), Ui.Yes));
				Assert.Empty(keys.Items);
				Quiet(form.Close);
			});
		}
	}
}
