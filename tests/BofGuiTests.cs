using System.Linq;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace CalnoDor.Tests
{
	/// <summary>
	/// The DAL tests' repository with two customers, display names on the customer fields, and
	/// the self-referencing table FOLDERS: Root (no parent), Self (its own parent), Child under
	/// Root, Grandchild under Child.
	/// </summary>
	public class GuiRepository : RepositoryDatabase
	{
		public GuiRepository()
		{
			Service.DALProvider.ExecuteNonQuery("CREATE TABLE FOLDERS (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAME NVARCHAR(50), PARENT_ID INT)");
			Describe("FOLDERS", "ID:IDENTITY", "NAME:NVARCHAR", "PARENT_ID:INTEGER:FOLDERS");
			Service.DALProvider.ExecuteNonQuery("UPDATE BOF__FIELD_MASTER SET DISPLAY_NAME = ? || FIELD_NAME WHERE TABLE_NAME = ?", "Customer ", "CUSTOMERS");
			try
			{
				Service.ReloadTableMasters();
			}
			catch
			{
			}
			foreach (string name in new string[] { "Alpha", "Beta" })
				Service.BLLayers["CUSTOMERS"].Save(New("CUSTOMERS", "NAME", name, "ACTIVE", true));
			object root = Folder("Root", null);
			Folder("Self", null);
			Service.DALProvider.ExecuteNonQuery("UPDATE FOLDERS SET PARENT_ID = ID WHERE NAME = ?", "Self");
			Folder("Grandchild", Folder("Child", root));
		}

		object Folder(string name, object parent)
		{
			BusinessObject folder = New("FOLDERS", "NAME", name, "PARENT_ID", parent);
			Service.BLLayers["FOLDERS"].Save(folder);
			return folder["ID"].Value;
		}
	}

	public class BofGuiTests : IClassFixture<GuiRepository>
	{
		readonly GuiRepository _Database;
		readonly BOFService _Service;

		public BofGuiTests(GuiRepository database)
		{
			_Database = database;
			_Service = database.Service;
		}

		static string[] Names(TreeListNodes nodes)
		{
			return nodes.Cast<TreeListNode>().Select(n => (string)((BusinessObject)n.Tag)["NAME"].Value).ToArray();
		}

		[Fact]
		public void DataListView_ShowsAColumnPerFieldAndFollowsTheList()
		{
			Ui.Run(delegate
			{
				TableMaster customers = _Service.Tables["CUSTOMERS"];
				customers.Fields["ACTIVE"].Hidden = true;
				try
				{
					BusinessObjectList list = _Service.BLLayers["CUSTOMERS"].GetObjectList(customers);
					DataListView view = new DataListView();
					view.SetObjectList(list);

					Assert.Equal(new string[] { "Customer ID", "Customer NAME" },
						view.Columns.Cast<ColumnHeader>().Select(c => c.Text).ToArray());
					Assert.Equal(new string[] { "Alpha", "Beta" }, view.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());

					BusinessObject alpha = list[0];
					view.ObjectList.Add(_Database.New("CUSTOMERS", "NAME", "Gamma"));
					view.ObjectList.RemoveAt(0);
					view.ObjectList[0]["NAME"].Value = "Bravo";
					view.RedrawItems(0, 0);
					Assert.Equal(new string[] { "Bravo", "Gamma" }, view.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
					// The removal stays in the list as a deletion to save.
					Assert.Equal(BusinessObjectState.Deleted, alpha.State);
					Assert.Equal(3, list.Count);
				}
				finally
				{
					customers.Fields["ACTIVE"].Hidden = false;
				}
			});
		}

		[Fact]
		public void BusinessObjectTreeList_BuildsTheRootsAndLoadsChildrenOnExpand()
		{
			Ui.Run(delegate
			{
				Form form = new Form();
				BusinessObjectTreeList tree = new BusinessObjectTreeList();
				tree.Parent = form;
				tree.TableMaster = _Service.Tables["FOLDERS"];
				form.Show();
				try
				{
					tree.BuildTreeView();
					Assert.Equal(new string[] { "Root", "Self" }, Names(tree.Nodes));

					tree.Nodes[0].Expanded = true;
					Assert.Equal(new string[] { "Child" }, Names(tree.Nodes[0].Nodes));
					tree.Nodes[0].Nodes[0].Expanded = true;
					Assert.Equal(new string[] { "Grandchild" }, Names(tree.Nodes[0].Nodes[0].Nodes));
					tree.Nodes[1].Expanded = true;
					Assert.Equal(0, tree.Nodes[1].Nodes.Count);
				}
				finally
				{
					form.Close();
				}
			});
		}

		[Fact]
		public void BOEditDialog_ExecuteWithSave_SavesTheTypedValue()
		{
			Ui.Run(delegate
			{
				BusinessObject customer = _Database.New("CUSTOMERS", "ACTIVE", true);
				BOEditDialog dialog = new BOEditDialog();
				dialog.Service = _Service;
				bool saved = false;
				Ui.Answering(() => saved = dialog.ExecuteWithSave(customer, "New customer"), delegate (Form f)
				{
					Assert.Equal("New customer", f.Text);
					Type(f, "NAME", "Typed");
					Ui.Find<Button>(f).First(b => b.Text == "OK").PerformClick();
				});

				Assert.True(saved);
				Assert.Equal("Typed", _Service.BLLayers["CUSTOMERS"].Load(_Service.Tables["CUSTOMERS"], customer["ID"].Value)["NAME"].Value);
			});
		}

		[Fact]
		public void BOEditDialog_Cancel_RollsTheEditBack()
		{
			Ui.Run(delegate
			{
				BusinessObject customer = _Service.BLLayers["CUSTOMERS"].GetObjectList(_Service.Tables["CUSTOMERS"], "NAME=?", "Alpha")[0];
				bool ok = true;
				Ui.Answering(() => ok = BOEditDialog.Execute(customer), delegate (Form f)
				{
					Type(f, "NAME", "Changed");
					Ui.Find<Button>(f).First(b => b.Text == "OK").Focus();
					f.DialogResult = DialogResult.Cancel;
				});

				Assert.False(ok);
				Assert.Equal("Alpha", customer["NAME"].Value);
			});
		}

		[Fact]
		public void SelectListItemForm_OpensAgainAtTheSizeItWasLeftAt()
		{
			Ui.Run(delegate
			{
				int[] widths = new int[2];
				foreach (int i in new int[] { 0, 1 })
					Ui.Answering(() => new SelectListItemForm().Execute(_Service.Tables["CUSTOMERS"], null, "Customers", ""), delegate (Form f)
					{
						widths[i] = f.Width;
						Ui.Ok(f);
					});
				Assert.Equal(widths[0], widths[1]);
			});
		}

		/// <summary>
		/// A table's list asks its display query first: the query's script can cancel it.
		/// </summary>
		[Fact]
		public void SelectListItemForm_IsCancelledByTheDisplayQuerysScript()
		{
			TableMaster customers = _Service.Tables["CUSTOMERS"];
			TableMaster tag = _Service.QueryTags["qt_customers"];
			ScriptSite site = _Service.GetScriptSite(tag);
			tag.Script = "Imports CalnoDor.BOF\n" +
				"Module _qt_customers\n" +
				"	Public Function BeforeDisplayConfigureDialog(CurrentObject As BusinessObject) As Object\n" +
				"		Return False\n" +
				"	End Function\n" +
				"End Module\n";
			site.AddScript("_qt_customers", tag.Script);
			site.UpdateScript(true);
			customers.DisplayQueryTagName = "qt_customers";
			try
			{
				Ui.Run(() => Assert.Empty(Ui.Answering(() => Assert.False(new SelectListItemForm().Execute(customers, null, "Customers", "")))));
			}
			finally
			{
				customers.DisplayQueryTagName = "";
				tag.Script = null;
				site.ClearScript();
				site.UpdateScript(true);
			}
		}

		/// <summary>
		/// Typing in the search box of a one-column table goes to the first row that starts with
		/// the text, also when the column's name has a space.
		/// </summary>
		[Fact]
		public void SelectListItemForm_SearchesAOneColumnTable()
		{
			System.Data.DataTable names = new System.Data.DataTable();
			names.Columns.Add("Full name");
			names.Rows.Add("Alpha");
			names.Rows.Add("Beta");
			int position = -1;
			Ui.Run(() => Ui.Answering(() => new SelectListItemForm { MultiSelect = true }.Execute(names, null, "Names", "Be"), delegate (Form f)
			{
				DevExpress.XtraGrid.GridControl grid = Ui.Find<DevExpress.XtraGrid.GridControl>(f).Single();
				position = grid.BindingContext[grid.DataSource].Position;
				Ui.Ok(f);
			}));
			Assert.Equal(1, position);
		}

		/// <summary>
		/// The inspector takes a text when its box loses the focus.
		/// </summary>
		static void Type(Form f, string field, string text)
		{
			Control box = Ui.Find<Control>(f).First(c => c.Tag is BusinessObjectField && ((BusinessObjectField)c.Tag).FieldName == field);
			box.Focus();
			box.Text = text;
		}
	}
}
