using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using CalnoDor.DMS;
using CalnoDor.DMS.GUI;
using CalnoDor.DMS.GUI.DMSClassExplorer;
using Xunit;

namespace CalnoDor.Tests
{
	/// <summary>
	/// The main window as DMSGUIService.Initialize builds it, on the repository of the DAL tests:
	/// the configuration, the plug-ins, the logon and the load, which the licence check ends (the
	/// BOFService is a CheckedBOFService: what the check would have set is set after it has
	/// refused); then ReloadService runs the rest: the plug-ins add their commands and the menus
	/// are built.
	/// </summary>
	public class MainWindow : IDisposable
	{
		public RepositoryDatabase Database = new RepositoryDatabase();
		public DMSGUIService Service;

		public MainWindow()
		{
			Ui.Run(delegate
			{
				Service = new DMSGUIService();
				// The test host names its base directory without the separator the program's has.
				string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
				Set(Service, "_ServiceBaseDirectory", baseDirectory);
				Service.DMSService.ServiceBaseDirectory = baseDirectory;
				CheckedBOFService bof = new CheckedBOFService(0);
				bof.GlobalVariables.Add("DMSService", Service.DMSService);
				Set(Service.DMSService, "_BOFService", bof);
				TableMaster.DefaultService = bof;
				Call(Service, "LoadConfig");
				Service.ApplicationMainForm.Service = Service;
				Call(Service, "LoadModules");
				Service.DMSService.Initialize();
				Set(Service, "_NLSManager", bof.NLSManager.Clone());
				Service.NLSManager.AddNLSFile(Service.ServiceBaseDirectory + "DMSGUI" + Service.NLSLanguage + "NLS.xml");

				DMSDataSourceInfo source = new DMSDataSourceInfo();
				source.Description = "Tests";
				source.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Database.DatabaseFile;
				bof.Configuration.ConnectionString = source.ConnectionString;
				Service.ActiveDataSource = source;
				bof.SecurityInformation.UserName = "Administrator";
				bof.SecurityInformation.Password = "";
				bof.SecurityInformation.AuthorizationType = AuthorizationType.ApplicationServer;
				bof.Connect();
				Service.DMSService.Load();
				Service.ReloadService();
				Service.ApplicationMainForm.Show();
			});
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
		}

		public static void Set(object target, string field, object value)
		{
			Type t = target.GetType();
			while (t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null)
				t = t.BaseType;
			t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		public void Dispose()
		{
			Ui.Run(delegate { Service.ApplicationMainForm.Dispose(); Service.DMSService.BOFService.Disconnect(); });
			Database.Dispose();
		}
	}

	/// <summary>
	/// The forms live on one thread, as in the program; a test hands its steps to it. The modal
	/// dialogs a step opens are answered in turn from the message loop that shows them; one that
	/// no answer expects is cancelled.
	/// </summary>
	public static class Ui
	{
		static readonly BlockingCollection<Action> _Steps = new BlockingCollection<Action>();
		static int _Depth;
		static Exception _Unhandled;

		static Ui()
		{
			// Mono, with no user at the screen, ends the application on an exception a window's
			// message handler leaves: every form is closed and the loop of an outer dialog waits
			// for ever. Such an exception fails the step instead.
			Application.ThreadException += delegate (object sender, ThreadExceptionEventArgs e) { _Unhandled = _Unhandled ?? e.Exception; };
			Thread thread = new Thread(delegate () { foreach (Action step in _Steps.GetConsumingEnumerable()) step(); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public static void Run(Action step)
		{
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			_Steps.Add(delegate
			{
				try
				{
					Answering(step);
				}
				catch (Exception ex)
				{
					error = ex;
				}
				error = _Unhandled ?? error;
				_Unhandled = null;
				done.Set();
			});
			if (!done.WaitOne(TimeSpan.FromMinutes(2)))
			{
				Form[] forms = Application.OpenForms.Cast<Form>().ToArray();
				throw new TimeoutException("A dialog stayed open: " + string.Join("; ", forms.Where(f => f.Modal).Select(Describe)) +
					" (open forms: " + string.Join(", ", forms.Select(f => f.GetType().Name)) + ")");
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>
		/// Runs the step; each dialog it shows gets the next answer, or is cancelled once the
		/// answers are used up. A dialog still open two seconds after its answer is cancelled
		/// too. Dialogs open before the step are left alone, and while an answer runs a step of
		/// its own, that inner step alone answers. Returns the dialogs shown.
		/// </summary>
		public static List<Form> Answering(Action step, params Action<Form>[] answers)
		{
			int level = ++_Depth;
			List<Form> shown = new List<Form>();
			List<Form> open = Application.OpenForms.Cast<Form>().ToList();
			List<Form> left = new List<Form>();
			Dictionary<Form, DateTime> answered = new Dictionary<Form, DateTime>();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				if (_Depth != level)
					return;
				foreach (Form dialog in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (!dialog.Modal || !dialog.Visible || open.Contains(dialog))
						continue;
					if (!shown.Contains(dialog))
					{
						Action<Form> answer = shown.Count < answers.Length ? answers[shown.Count] : Cancel;
						shown.Add(dialog);
						answered[dialog] = DateTime.Now;
						dialog.BeginInvoke(answer, dialog);
					}
					else if (DateTime.Now - answered[dialog] > TimeSpan.FromSeconds(2) && !left.Contains(dialog))
					{
						left.Add(dialog);
						dialog.Tag = "left open";
						dialog.BeginInvoke((Action<Form>)Cancel, dialog);
					}
				}
			};
			timer.Start();
			try
			{
				step();
			}
			finally
			{
				timer.Dispose();
				_Depth--;
			}
			return shown;
		}

		/// <summary>
		/// The answer to a dialog no answer expects: its texts are kept in its Tag.
		/// </summary>
		public static void Cancel(Form dialog)
		{
			dialog.Tag = (dialog.Tag == null ? "" : dialog.Tag + ": ") + string.Join("|", Find<TextBox>(dialog).Select(t => t.Text));
			dialog.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// A dialog as a timeout names it: its type, caption and texts (a message box keeps its
		/// text in a field of its own).
		/// </summary>
		static string Describe(Form dialog)
		{
			FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			IEnumerable<string> texts = Find<Control>(dialog).Where(c => (c is Label || c is TextBoxBase) && c.Text != "").Select(c => c.Text);
			if (message != null)
				texts = texts.Concat(new[] { (string)message.GetValue(dialog) });
			return dialog.GetType().Name + " \"" + dialog.Text + "\" [" + string.Join(" | ", texts) + "]" + (dialog.Tag is string ? " " + dialog.Tag : "");
		}

		public static IEnumerable<T> Find<T>(Control root) where T : Control
		{
			foreach (Control c in root.Controls)
			{
				if (c is T)
					yield return (T)c;
				foreach (T inner in Find<T>(c))
					yield return inner;
			}
		}

		public static void Yes(Form messageBox)
		{
			messageBox.DialogResult = DialogResult.Yes;
		}

		public static void Ok(Form dialog)
		{
			dialog.DialogResult = DialogResult.OK;
		}
	}

	/// <summary>
	/// The jobs of the class explorer plug-in, from the main window's commands.
	/// </summary>
	public class ClassExplorerTests : IClassFixture<MainWindow>
	{
		readonly MainWindow _Window;
		readonly DMSGUIService _Service;

		public ClassExplorerTests(MainWindow window)
		{
			_Window = window;
			_Service = window.Service;
		}

		static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		static Button Button(Control root, string name)
		{
			return Ui.Find<Button>(root).Single(b => b.Name == name);
		}

		static void Click(Form dialog, string button)
		{
			Button(dialog, button).PerformClick();
		}

		static void Click(ToolBar bar, ToolBarButton button)
		{
			MainWindow.Call(bar, "OnButtonClick", new ToolBarButtonClickEventArgs(button));
		}

		static string Names(List<Form> shown)
		{
			return string.Join(",", shown.Select(f => f.GetType().Name + (f.Tag is string ? "(" + f.Tag + ")" : "")));
		}

		void Save(string table, params object[] values)
		{
			_Window.Database.Service.BLLayers[table].Save(_Window.Database.New(table, values));
		}

		object Scalar(string sql, params object[] values)
		{
			return _Service.DMSService.BOFService.DALProvider.ExecuteScalar(sql, values);
		}

		/// <summary>
		/// Opens the class explorer from its command, runs the steps on it and closes it; an
		/// edit still pending when it closes is dropped.
		/// </summary>
		void Explore(Action<DMSClassExplorerForm, TableMasterExplorer> steps)
		{
			Ui.Run(delegate
			{
				Assert.True((bool)_Service.FindCommand("ClassExplorer").Execute());
				DMSClassExplorerForm form = _Service.ApplicationMainForm.MdiChildren.OfType<DMSClassExplorerForm>().Last();
				try
				{
					steps(form, Ui.Find<TableMasterExplorer>(form).Single());
				}
				finally
				{
					Ui.Answering(form.Close);
					form.Dispose();
				}
			});
		}

		/// <summary>
		/// Selects the node of a root (by its caption) or of one of its objects (by its first
		/// key value).
		/// </summary>
		static TreeNode Select(TableMasterExplorer explorer, string root, object key)
		{
			TreeNode node = explorer.TMTreeView.InnerTreeView.Nodes.Cast<TreeNode>().Single(n => n.Text == root);
			node.Expand();
			if (key != null)
				node = node.Nodes.OfType<BOTreeNode>().First(n => key.Equals(n.BusinessObject.KeyFieldValues[0]));
			explorer.TMTreeView.SelectedNode = node;
			return node;
		}

		/// <summary>
		/// An inspector takes a text when its box loses the focus.
		/// </summary>
		static void Type(Control inspector, string field, string text)
		{
			Control box = Ui.Find<Control>(inspector).First(c => c.Tag is BusinessObjectField && ((BusinessObjectField)c.Tag).FieldName == field);
			box.Focus();
			box.Text = text;
		}

		/// <summary>
		/// The Configure button opens the dialog the object's class names; the explorer then saves
		/// the object, with the user's Yes.
		/// </summary>
		static string ConfigureAndSave(DMSClassExplorerForm form, TableMasterExplorer explorer, params Action<Form>[] answers)
		{
			string shown = Names(Ui.Answering(Button(explorer, "ConfigureButton").PerformClick, answers));
			return shown + ";" + Names(Ui.Answering(form.SaveObject, Ui.Yes));
		}

		[Fact]
		public void ClassExplorer_ListsTheRepositoryAndSavesAnEdit()
		{
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Assert.Contains("Explorer menu", explorer.TMTreeView.InnerTreeView.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Select(explorer, "Tables", "CUSTOMERS");
				Type(explorer, "DISPLAY_NAME", "Clients");
				Assert.Equal("MessageBoxForm", Names(Ui.Answering(form.SaveObject, Ui.Yes)));
			});
			Assert.Equal("Clients", Scalar("SELECT DISPLAY_NAME FROM BOF__TABLE_MASTER WHERE TABLE_NAME=?", "CUSTOMERS"));
		}

		[Fact]
		public void ScriptEditor_CompilesASubroutine()
		{
			Save("BOF__SUBROUTINE", "NAME", "CE_Macro", "ITEM_TYPE", 3, "ORDER_NUMBER", 0);
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Select(explorer, "Subroutines", "CE_Macro");
				Assert.Equal("ScriptEditorForm;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form editor)
				{
					ToolBar bar = Ui.Find<ToolBar>(editor).Single();
					Click(bar, Field<ToolBarButton>(editor, "InsertTemplateButton"));
					Click(bar, Field<ToolBarButton>(editor, "CompileButton"));
					Click(editor, "OkBtn");
				}));
			});
			Assert.StartsWith("TVqQ", (string)Scalar("SELECT SCRIPT_PE FROM BOF__SUBROUTINE WHERE NAME=?", "CE_Macro"));
		}

		[Fact]
		public void ReportDesigner_StoresTheTemplateOfAReportSubroutine()
		{
			Save("BOF__SUBROUTINE", "NAME", "CE_Report", "ITEM_TYPE", 1, "ORDER_NUMBER", 0);
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Select(explorer, "Subroutines", "CE_Report");
				Assert.Equal("ReportDesignerForm;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form designer)
				{
					Field<MenuItem>(designer, "newMenuItem").PerformClick();
					Field<MenuItem>(designer, "applyChangesMenuItem").PerformClick();
				}));
			});
			Assert.NotEmpty(Convert.FromBase64String((string)Scalar("SELECT SCRIPT FROM BOF__SUBROUTINE WHERE NAME=?", "CE_Report")));
		}

		[Fact]
		public void AddField_TakesANewColumnOfTheTable()
		{
			_Window.Database.Service.DALProvider.ExecuteNonQuery("ALTER TABLE ORDERS ADD COLUMN SHIPPED NVARCHAR(20)");
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Select(explorer, "Tables", "ORDERS");
				Assert.Equal("AddFieldMasterDialog;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form dialog)
				{
					ListView columns = Ui.Find<ListView>(dialog).Single();
					Assert.Equal(new[] { "SHIPPED" }, columns.Items.Cast<ListViewItem>().Select(i => i.Text));
					columns.Items[0].Selected = true;
					Click(dialog, "OkBtn");
				}));
			});
			Assert.Equal("NVARCHAR", Scalar("SELECT DATATYPE FROM BOF__FIELD_MASTER WHERE TABLE_NAME=? AND FIELD_NAME=?", "ORDERS", "SHIPPED"));
			Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT MANDATORY FROM BOF__FIELD_MASTER WHERE TABLE_NAME=? AND FIELD_NAME=?", "ORDERS", "SHIPPED")));
		}

		[Fact]
		public void EditField_ChangesAFieldMaster()
		{
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				TreeNode fields = Select(explorer, "Fields", null);
				explorer.TMTreeView.SelectedNode = fields.Nodes.OfType<BOTreeNode>().First(n =>
					"ORDERS".Equals(n.BusinessObject["TABLE_NAME"].Value) && "NOTE".Equals(n.BusinessObject["FIELD_NAME"].Value));
				Assert.Equal("EditFieldMasterDialog;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form dialog)
				{
					Type(dialog, "DISPLAY_NAME", "Remark");
					Click(dialog, "OkBtn");
				}));
			});
			Assert.Equal("Remark", Scalar("SELECT DISPLAY_NAME FROM BOF__FIELD_MASTER WHERE TABLE_NAME=? AND FIELD_NAME=?", "ORDERS", "NOTE"));
		}

		[Fact]
		public void NewObject_IsDroppedOnNo_AndDeleteAsksNothingMore()
		{
			Save("BOF__FORMAT_STYLE", "FORMAT_STYLE_NAME", "CE_Old", "FONT", "Tahoma", "FONT_SIZE", 8, "FORE_COLOR", -16777216, "BACK_COLOR", -1,
				"VALIGNMENT", "Top", "HALIGNMENT", "Left");
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				TreeNode styles = Select(explorer, "Format styles", "CE_Old").Parent;
				int count = styles.Nodes.Count;
				form.NewObject();
				Type(explorer, "FORMAT_STYLE_NAME", "CE_New");
				Assert.Equal("MessageBoxForm", Names(Ui.Answering(() => Select(explorer, "Tables", null), delegate (Form box) { box.DialogResult = DialogResult.No; })));
				Assert.Equal(count, styles.Nodes.Count);
				Select(explorer, "Format styles", "CE_Old");
				Assert.Equal("MessageBoxForm", Names(Ui.Answering(form.DeleteObject, Ui.Yes)));
				Assert.Equal(count - 1, styles.Nodes.Count);
			});
			Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM BOF__FORMAT_STYLE WHERE FORMAT_STYLE_NAME=?", "CE_Old")));
		}

		[Fact]
		public void FormatStyle_IsConfigured()
		{
			Save("BOF__FORMAT_STYLE", "FORMAT_STYLE_NAME", "CE_Style", "FONT", "Tahoma", "FONT_SIZE", 8, "FORE_COLOR", -16777216, "BACK_COLOR", -1,
				"VALIGNMENT", "Top", "HALIGNMENT", "Left");
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Select(explorer, "Format styles", "CE_Style");
				Assert.Equal("FormatStyleConfigureDialog;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form dialog)
				{
					Ui.Find<CheckBox>(dialog).Single(c => c.Name == "BoldCheckBox").Checked = true;
					Click(dialog, "OkButton");
				}));
			});
			Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT FONT_BOLD FROM BOF__FORMAT_STYLE WHERE FORMAT_STYLE_NAME=?", "CE_Style")));
		}

		/// <summary>
		/// A password mismatch keeps the dialog open with what was typed, until it is cancelled.
		/// </summary>
		[Fact]
		public void UserConfigure_GivesAUserARoleAndEveryFunctionButOne()
		{
			Save("BOF__SYSTEM_USERS", "USER_NAME", "ce_user", "USER_ENABLED", true, "IS_ROLE", 0);
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Select(explorer, "Users and roles", "ce_user");
				Assert.Equal("UserConfigureDialog;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form dialog)
				{
					Ui.Find<ListBox>(dialog).Single(l => l.Name == "availableRolesListBox").SelectedIndex = 0;
					Click(dialog, "addRoleButton");
					Ui.Find<TabControl>(dialog).Single().SelectedIndex = 1;
					Click(dialog, "addAllFunctionsButton");
					Assert.Empty(Ui.Find<ListBox>(dialog).Single(l => l.Name == "availableFunctionsListBox").Items);
					Ui.Find<ListBox>(dialog).Single(l => l.Name == "assignedFunctionsListBox").SelectedIndex = 0;
					Click(dialog, "removeFunctionButton");
					Assert.Single(Ui.Find<ListBox>(dialog).Single(l => l.Name == "availableFunctionsListBox").Items);
					Click(dialog, "okButton");
				}));
				Assert.Equal("UserConfigureDialog(left open: Secret|secret)", Names(Ui.Answering(Button(explorer, "ConfigureButton").PerformClick, delegate (Form dialog)
				{
					Ui.Find<TextBox>(dialog).Single(t => t.Name == "passwordTextBox1").Text = "secret";
					Ui.Find<TextBox>(dialog).Single(t => t.Name == "passwordTextBox2").Text = "Secret";
					Assert.Equal("MessageBoxForm", Names(Ui.Answering(() => Click(dialog, "okButton"), Ui.Ok)));
				})));
			});
			Assert.Equal("Administrators", Scalar("SELECT ROLE_NAME FROM BOF__SYSTEM_USER_ROLES WHERE USER_NAME=?", "ce_user"));
			Assert.Equal(_Service.DMSService.BOFService.PermissionManager.SystemCommands.Count - 1, Convert.ToInt32(Scalar(
				"SELECT COUNT(*) FROM BOF__OBJECT_PERMISSIONS WHERE USER_NAME=? AND TABLE_NAME=? AND EXECUTE_PERM<>0", "ce_user", "SYSTEM_FUNCTIONS")));
		}

		[Fact]
		public void MasterDetail_AddsAChildToTheList()
		{
			Save("BOF__LIST", "LIST_NAME", "CE_Colours");
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Select(explorer, "Lists", "CE_Colours");
				Assert.Equal("MasterDetailConfigureDialog;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form dialog)
				{
					ToolBar bar = Ui.Find<ToolBar>(dialog).Single();
					Ui.Answering(() => Click(bar, Field<ToolBarButton>(dialog, "AddFieldButton")), delegate (Form edit)
					{
						Type(edit, "NAME", "red");
						Click(edit, "OKBtn");
					});
					Click(dialog, "OkBtn");
				}));
			});
			Assert.Equal("red", Scalar("SELECT NAME FROM BOF__LIST_ENTRY WHERE LIST_NAME=?", "CE_Colours"));
		}

		[Fact]
		public void ExplorerItem_GetsAQueryTag()
		{
			Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "CUSTOMERS", "OBJECT_TYPE", 0, "MENU_NLS_KEY", "CE_Filtered", "ORDER_NUMBER", 1);
			Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "CUSTOMERS", "OBJECT_TYPE", 0, "MENU_NLS_KEY", "CE_Typed", "ORDER_NUMBER", 2);
			// A tag whose condition has no operation yet.
			BusinessObject loose = _Window.Database.New("BOF__QUERY_TAGS", "TABLE_NAME", "qt_loose", "DISPLAY_NAME", "Loose");
			loose.Children = new BusinessObjectList(_Window.Database.Service.Tables["BOF__QUERY_TAGS_PROPS"]);
			loose.Children.Add(_Window.Database.New("BOF__QUERY_TAGS_PROPS", "TABLE_NAME", "qt_loose", "FIELD_NAME", "NAME", "DATATYPE", "NVARCHAR",
				"QUERY_FIELD", "NAME", "MULTISELECT", false));
			_Window.Database.Service.BLLayers["BOF__QUERY_TAGS"].Save(loose);
			Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "CUSTOMERS", "OBJECT_TYPE", 0, "MENU_NLS_KEY", "CE_Loose", "ORDER_NUMBER", 3, "QUERY_TAG", "qt_loose");
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				TreeNode folder = Select(explorer, "Explorer menu", null).Nodes.Cast<TreeNode>().Single(n => n.Text == "CE_Filtered");
				explorer.TMTreeView.SelectedNode = folder.Nodes[0];
				Assert.Equal("QueryTagBuilderForm;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form builder)
				{
					ComboBox fields = Ui.Find<ComboBox>(builder).Single(c => c.Name == "fieldCombo");
					fields.SelectedIndex = fields.Items.Cast<FieldMaster>().ToList().FindIndex(f => f.FieldName == "NAME");
					Ui.Find<TextBox>(builder).Single(t => t.Name == "valueTextBox").Text = "A%";
					Click(builder, "addButton");
					Click(builder, "OKBtn");
				}));
				// A condition typed as SQL alone is kept as the tag's condition.
				explorer.TMTreeView.SelectedNode = Select(explorer, "Explorer menu", null).Nodes.Cast<TreeNode>().Single(n => n.Text == "CE_Typed").Nodes[0];
				Assert.Equal("QueryTagBuilderForm;MessageBoxForm", ConfigureAndSave(form, explorer, delegate (Form builder)
				{
					Ui.Find<Talvoria.Scintilla.ScintillaEditor>(builder).Single(e => e.Name == "queryEditor").Text = "NAME LIKE 'B%'";
					Click(builder, "OKBtn");
				}));
				explorer.TMTreeView.SelectedNode = Select(explorer, "Explorer menu", null).Nodes.Cast<TreeNode>().Single(n => n.Text == "CE_Loose").Nodes[0];
				Assert.Equal("QueryTagBuilderForm;MessageBoxForm", ConfigureAndSave(form, explorer, builder => Click(builder, "OKBtn")));
			});
			string tag = (string)Scalar("SELECT QUERY_TAG FROM BOF__OBJECT_EXPLORER WHERE MENU_NLS_KEY=?", "CE_Filtered");
			Assert.Equal("A%", Scalar("SELECT DEFAULT_VALUE FROM BOF__FIELD_MASTER WHERE TABLE_NAME=?", tag));
			string typed = (string)Scalar("SELECT QUERY_TAG FROM BOF__OBJECT_EXPLORER WHERE MENU_NLS_KEY=?", "CE_Typed");
			Assert.Equal("NAME LIKE 'B%'", Scalar("SELECT ORDER_BY FROM BOF__QUERY_TAGS WHERE TABLE_NAME=?", typed));
		}

		/// <summary>
		/// A table's rights are kept under its name; a menu entry's under the system function its
		/// command is checked as, where the dialog shows and changes the row already given.
		/// </summary>
		[Fact]
		public void Permissions_AreGivenToAUser()
		{
			Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "ORDERS", "OBJECT_TYPE", 0, "MENU_NLS_KEY", "CE_Rights", "ORDER_NUMBER", 1);
			string command = "BOF__OBJECT_EXPLORER_" + Scalar("SELECT ID FROM BOF__OBJECT_EXPLORER WHERE MENU_NLS_KEY=?", "CE_Rights");
			Save("BOF__OBJECT_PERMISSIONS", "OBJECT_NAME", command, "TABLE_NAME", "SYSTEM_FUNCTIONS", "USER_NAME", "Administrators",
				"SELECT_PERM", false, "INSERT_PERM", false, "UPDATE_PERM", false, "EXECUTE_PERM", true, "DELETE_PERM", false);
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Select(explorer, "Tables", "ORDERS");
				Assert.Equal("ACLEditorForm", Names(Ui.Answering(Button(explorer, "PermissionButton").PerformClick, delegate (Form dialog)
				{
					ComboBox users = Ui.Find<ComboBox>(dialog).Single();
					users.SelectedIndex = users.Items.Cast<object>().ToList().FindIndex(u => u.ToString() == "Administrator");
					Click(dialog, "AddBtn");
					Click(dialog, "OKBtn");
				})));
				explorer.TMTreeView.SelectedNode = Select(explorer, "Explorer menu", null).Nodes.Cast<TreeNode>().Single(n => n.Text == "CE_Rights").Nodes[0];
				Assert.Equal("ACLEditorForm", Names(Ui.Answering(Button(explorer, "PermissionButton").PerformClick, delegate (Form dialog)
				{
					DataGridView grid = Ui.Find<DataGridView>(dialog).Single();
					grid.Rows.Cast<DataGridViewRow>().Single(r => "Administrators".Equals(r.Cells[0].Value)).Cells[2].Value = true;
					Click(dialog, "OKBtn");
				})));
			});
			Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM BOF__OBJECT_PERMISSIONS WHERE OBJECT_NAME=? AND TABLE_NAME=? AND USER_NAME=?",
				"ORDERS", "BOF__TABLE_MASTER", "Administrator")));
			Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT INSERT_PERM FROM BOF__OBJECT_PERMISSIONS WHERE OBJECT_NAME=? AND TABLE_NAME=? AND EXECUTE_PERM<>0",
				command, "SYSTEM_FUNCTIONS")));
		}

		[Fact]
		public void MenuEditor_MovesAndRenamesEntries()
		{
			Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "CUSTOMERS", "OBJECT_TYPE", 0, "MENU_NLS_KEY", "CE_Sales", "ORDER_NUMBER", 1);
			Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "ORDERS", "OBJECT_TYPE", 0, "MENU_NLS_KEY", "CE_Sales", "ORDER_NUMBER", 2);
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				TreeNode folder = Select(explorer, "Explorer menu", null).Nodes.Cast<TreeNode>().Single(n => n.Text == "CE_Sales");
				explorer.TMTreeView.MoveNodeUp(folder.Nodes.Cast<TreeNode>().Single(n => n.Text == "ORDERS"));
				Ui.Answering(() => explorer.TMTreeView.SelectedNode = folder, Ui.Yes);
				folder.BeginEdit();
				Ui.Find<TextBox>(explorer.TMTreeView.InnerTreeView).Single().Text = "CE_Orders";
				folder.EndEdit(false);
			});
			Assert.Equal("ORDERS", Scalar("SELECT OBJECT_NAME FROM BOF__OBJECT_EXPLORER WHERE MENU_NLS_KEY=? ORDER BY ORDER_NUMBER", "CE_Orders"));
			Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM BOF__OBJECT_EXPLORER WHERE MENU_NLS_KEY=?", "CE_Orders")));
		}

		[Fact]
		public void ApplicationWizard_ImportsATableAndAddsItsMenuCommand()
		{
			_Window.Database.Service.DALProvider.ExecuteNonQuery("CREATE TABLE PRODUCTS (ID INTEGER PRIMARY KEY AUTOINCREMENT, TITLE NVARCHAR(40), PRICE DECIMAL(10,2))");
			Ui.Run(delegate
			{
				Assert.Equal("ApplicationWizzardForm,MessageBoxForm", Names(Ui.Answering(() => _Service.FindCommand("ApplicationWizzard").Execute(), delegate (Form wizard)
				{
					Click(wizard, "nextButton");
					ListView tables = Ui.Find<ListView>(wizard).Single();
					tables.Items.Cast<ListViewItem>().Single(i => i.Text == "PRODUCTS").Checked = true;
					Click(wizard, "nextButton");
					Ui.Find<CheckedListBox>(wizard).Single().SetItemChecked(0, true);
					Click(wizard, "finishButton");
				}, Ui.Ok)));
			});
			Assert.Equal("ID", Scalar("SELECT KEY_FIELDS FROM BOF__TABLE_MASTER WHERE TABLE_NAME=?", "PRODUCTS"));
			object id = Scalar("SELECT ID FROM BOF__OBJECT_EXPLORER WHERE OBJECT_NAME=?", "PRODUCTS");
			Assert.NotNull(_Service.FindCommand("BOF__OBJECT_EXPLORER_" + id, "Id"));
		}

		[Fact]
		public void ImportTables_TurnsATableIntoATableMaster()
		{
			_Window.Database.Service.DALProvider.ExecuteNonQuery("CREATE TABLE SUPPLIERS (CODE NVARCHAR(10) PRIMARY KEY, NAME NVARCHAR(40) NOT NULL)");
			Explore(delegate (DMSClassExplorerForm form, TableMasterExplorer explorer)
			{
				Assert.Equal("ApplicationWizzardForm", Names(Ui.Answering(() => MainWindow.Call(form, "ImportTables"), delegate (Form wizard)
				{
					Ui.Find<ListView>(wizard).Single().Items.Cast<ListViewItem>().Single(i => i.Text == "SUPPLIERS").Checked = true;
					Click(wizard, "finishButton");
				})));
				Select(explorer, "Tables", "SUPPLIERS");
			});
			Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT MANDATORY FROM BOF__FIELD_MASTER WHERE TABLE_NAME=? AND FIELD_NAME=?", "SUPPLIERS", "NAME")));
			Assert.NotNull(_Service.DMSService.BOFService.Tables["SUPPLIERS"]);
		}

		[Fact]
		public void Reload_RebuildsTheMenus()
		{
			Save("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "ORDERS", "OBJECT_TYPE", 0, "MENU_NLS_KEY", "CE_Reloaded", "ORDER_NUMBER", 1);
			object id = Scalar("SELECT ID FROM BOF__OBJECT_EXPLORER WHERE MENU_NLS_KEY=?", "CE_Reloaded");
			Assert.Null(_Service.FindCommand("BOF__OBJECT_EXPLORER_" + id, "Id"));
			Explore((form, explorer) => form.ReloadTableMasters());
			Assert.NotNull(_Service.FindCommand("BOF__OBJECT_EXPLORER_" + id, "Id"));
			Ui.Run(() => Assert.Contains("CE_Reloaded", _Service.ApplicationMainForm.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text)));
		}
	}
}
