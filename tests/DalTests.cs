using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using CalnoDor.BOF;
using Xunit;

namespace CalnoDor.Tests
{
	/// <summary>
	/// A repository made by the DAL's own script in a temporary database file and logged on to
	/// as the program does it. Two user tables and a query tag are then described through the
	/// repository tables, and the table masters are loaded again.
	/// </summary>
	public class RepositoryDatabase : IDisposable
	{
		/// <summary>
		/// Each fixture gets a new GUID so runs never share a database file; Dispose deletes it.
		/// </summary>
		public string DatabaseFile = Path.Combine(Path.GetTempPath(), "DalTests" + Guid.NewGuid().ToString("N") + ".mdb");
		public BOFService Service;
		public bool ExistedBeforeCreate;
		public StringCollection CreateLog;
		public Exception LoadError;

		public RepositoryDatabase()
		{
			// Logon_WithAWrongPassword_IsRefused depends on the administrator's password being
			// empty here.
			Service = NewService(DatabaseFile, "");
			// The provider connects on its own, without the service's logon, because the
			// repository tables are only made by the following calls. RepositoryExists is read
			// first so the test can show the file held none.
			Service.DALProvider.Connect(Service.SecurityInformation);
			ExistedBeforeCreate = Service.DALProvider.RepositoryExists();
			CreateLog = Service.DALProvider.CreateRepositoryObjects();
			Service.DALProvider.Disconnect();

			Service.Connect();
			// LoadObjects must run before Describe and New, which look up the repository tables in
			// Service.Tables.
			LoadError = LoadObjects(Service);

			// These tables exist in the file, but the service knows them only after Describe and
			// ReloadTableMasters.
			Service.DALProvider.ExecuteNonQuery("CREATE TABLE CUSTOMERS (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAME NVARCHAR(50) NOT NULL, ACTIVE INT)");
			Service.DALProvider.ExecuteNonQuery("CREATE TABLE ORDERS (ID INTEGER PRIMARY KEY AUTOINCREMENT, CUSTOMER_ID INT REFERENCES CUSTOMERS(ID), " +
				"AMOUNT DECIMAL(18,2), ORDERED DATETIME, NOTE NTEXT)");
			Describe("CUSTOMERS", "ID:IDENTITY", "NAME:NVARCHAR", "ACTIVE:BOOL");
			// The third part names the link table. CUSTOMERS is described first so ORDERS can link
			// to it.
			Describe("ORDERS", "ID:IDENTITY", "CUSTOMER_ID:INTEGER:CUSTOMERS", "AMOUNT:DECIMAL", "ORDERED:DATETIME", "NOTE:NTEXT");

			BusinessObject tag = New("BOF__QUERY_TAGS", "TABLE_NAME", "qt_customers", "DISPLAY_NAME", "Customers filter");
			// The NAME field and its "like" operation, which the query tag test reads back, come
			// from these child rows saved with the tag.
			tag.Children = new BusinessObjectList(Service.Tables["BOF__QUERY_TAGS_PROPS"]);
			tag.Children.Add(New("BOF__QUERY_TAGS_PROPS", "TABLE_NAME", "qt_customers", "FIELD_NAME", "NAME", "DATATYPE", "NVARCHAR",
				"QUERY_FIELD", "CUSTOMERS.NAME", "QUERY_OPERATION", "like"));
			Service.BLLayers["BOF__QUERY_TAGS"].Save(tag);
			try
			{
				// Any exception is dropped, and the tests check the reloaded masters directly.
				Service.ReloadTableMasters();
			}
			catch
			{
			}
		}

		public static BOFService NewService(string databaseFile, string password)
		{
			BOFService service = new BOFService();
			service.Configuration.NLSFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ENNLS.xml");
			service.Configuration.DALProviderFileName = typeof(CalnoDor.BOF.DALProviders.OleDbDALProvider).Assembly.Location;
			service.Configuration.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + databaseFile;
			service.Initialize();
			service.SecurityInformation.UserName = "Administrator";
			service.SecurityInformation.Password = password;
			service.SecurityInformation.AuthorizationType = AuthorizationType.ApplicationServer;
			return service;
		}

		/// <summary>
		/// The licence check at the end of LoadObjects fails without its resources; what it loaded
		/// before stays.
		/// </summary>
		public static Exception LoadObjects(BOFService service)
		{
			try
			{
				service.LoadObjects();
			}
			catch (Exception ex)
			{
				return ex;
			}
			return null;
		}

		public BusinessObject New(string table, params object[] values)
		{
			BusinessObject bo = Service.BusinessObjectFactories[table].CreateBusinessObject(Service.Tables[table]);
			// Values come in name and value pairs. An odd count throws IndexOutOfRangeException on
			// the last name.
			for (int i = 0; i < values.Length; i += 2)
				bo[(string)values[i]].Value = values[i + 1];
			return bo;
		}

		/// <summary>
		/// Fields are NAME:DATATYPE[:LINK_TABLE]; the first one is the key. The role of the
		/// administrator gets every right on the table.
		/// </summary>
		public void Describe(string table, params string[] fields)
		{
			// The first field is the key and the second is the display field, so at least two
			// fields are needed.
			string key = fields[0].Split(':')[0];
			BusinessObject master = New("BOF__TABLE_MASTER", "TABLE_NAME", table, "DISPLAY_NAME", table, "KEY_FIELDS", key,
				"DISPLAY_FIELD", fields[1].Split(':')[0], "USES_EDITOR", true);
			master.Children = new BusinessObjectList(Service.Tables["BOF__FIELD_MASTER"]);
			for (int i = 0; i < fields.Length; i++)
			{
				string[] parts = fields[i].Split(':');
				master.Children.Add(New("BOF__FIELD_MASTER", "TABLE_NAME", table, "FIELD_NAME", parts[0], "DATATYPE", parts[1],
					"ORDER_NUMBER", i, "LINK_TABLE", parts.Length > 2 ? parts[2] : null));
			}
			Service.BLLayers["BOF__TABLE_MASTER"].Save(master);
			Service.BLLayers["BOF__OBJECT_PERMISSIONS"].Save(New("BOF__OBJECT_PERMISSIONS", "OBJECT_NAME", table,
				"TABLE_NAME", "BOF__TABLE_MASTER", "USER_NAME", "Administrators", "SELECT_PERM", true, "INSERT_PERM", true,
				"UPDATE_PERM", true, "DELETE_PERM", true));
		}

		public void Dispose()
		{
			// The connection is closed first so the open database does not keep the file in use
			// for File.Delete.
			Service.Disconnect();
			File.Delete(DatabaseFile);
		}
	}

	public class DalTests : IClassFixture<RepositoryDatabase>
	{
		readonly RepositoryDatabase _Database;
		readonly BOFService _Service;

		public DalTests(RepositoryDatabase database)
		{
			_Database = database;
			_Service = database.Service;
		}

		[Fact]
		public void CreateRepository_OnAnEmptyFile_GivesAVersion3Repository()
		{
			Assert.False(_Database.ExistedBeforeCreate);
			// A failed statement would appear in the log under that separator.
			Assert.False(_Database.CreateLog.Contains("\r\n------ Error -------\r\n"));
			Assert.True(_Service.DALProvider.RepositoryExists());
			Assert.Equal(3, _Service.DALProvider.RepositoryVersion);
		}

		[Fact]
		public void ConnectAndLoad_ReadsTheRepositoryUpToTheLicenceCheck()
		{
			Assert.Contains("InternalCheck", _Database.LoadError.StackTrace);
			TableMaster fields = _Service.Tables["BOF__FIELD_MASTER"];
			Assert.Same(_Service.Tables["BOF__TABLE_MASTER"], fields.Fields["TABLE_NAME"].LinkTable);
			Assert.Equal("CalnoDor.BOF.GUI.UserConfigureDialog", _Service.Tables["BOF__SYSTEM_USERS"].ConfigureDialog);
			Assert.Equal(0, _Service.Subroutines.Count);
			Assert.True(_Service.PermissionManager.GetPermission("SYSTEM_FUNCTIONS", "Administrator", "ClassExplorer").CanExecute);
			Assert.False(_Service.PermissionManager.GetPermission("SYSTEM_FUNCTIONS", "Administrator", "Unknown").CanExecute);
		}

		[Fact]
		public void Logon_WithAWrongPassword_IsRefused()
		{
			BOFService service = RepositoryDatabase.NewService(_Database.DatabaseFile, "secret");
			Assert.Throws<SystemAuthorizationException>(() => service.Connect());
		}

		[Fact]
		public void QueryTag_SavedThroughTheRepositoryTables_IsLoadedWithItsFields()
		{
			TableMaster tag = _Service.QueryTags["qt_customers"];
			Assert.Equal(TableMasterType.QueryTag, tag.TableMasterType);
			Assert.Equal("like", tag.Fields["NAME"].QueryOperation);
			Assert.False(_Service.Tables.Contains("qt_customers"));
		}

		[Fact]
		public void BusinessObject_IsInsertedWithItsIdentityUpdatedAndDeleted()
		{
			IBusinessObjectBLL orders = _Service.BLLayers["ORDERS"];
			// ID is left unset; the save fills it from the identity column.
			BusinessObject order = _Database.New("ORDERS", "AMOUNT", 12.5m, "ORDERED", new DateTime(2024, 5, 1, 10, 30, 0), "NOTE", "first");
			orders.Save(order);
			Assert.IsType<int>(order["ID"].Value);

			order["AMOUNT"].Value = 20m;
			orders.Save(order);
			BusinessObject loaded = orders.Load(_Service.Tables["ORDERS"], order["ID"].Value);
			Assert.Equal(20m, loaded["AMOUNT"].Value);
			Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 0), loaded["ORDERED"].Value);

			orders.Delete(loaded);
			// Loading a deleted key gives null rather than throwing.
			Assert.Null(orders.Load(_Service.Tables["ORDERS"], order["ID"].Value));
		}

		[Fact]
		public void GetObjectList_FiltersAndStopsAtMaxRowsLimit()
		{
			// The database is shared by all DalTests, so each test makes its own customer and
			// filters by its ID.
			BusinessObject customer = SaveCustomer("Filtered");
			foreach (decimal amount in new decimal[] { 1m, 2m, 3m })
				_Service.BLLayers["ORDERS"].Save(_Database.New("ORDERS", "CUSTOMER_ID", customer["ID"].Value, "AMOUNT", amount));
			TableMaster orders = _Service.Tables["ORDERS"];

			// The ? markers take the parameters in order. Of the amounts 1, 2 and 3, two exceed
			// 1.5.
			Assert.Equal(2, _Service.BLLayers["ORDERS"].GetObjectList(orders, "CUSTOMER_ID=? and AMOUNT>?", customer["ID"].Value, 1.5m).Count);
			// MaxRowsLimit is on the shared table master, so it is set back to 0 in finally.
			orders.MaxRowsLimit = 1;
			try
			{
				BusinessObjectList first = _Service.BLLayers["ORDERS"].GetObjectList(orders, "CUSTOMER_ID=?", customer["ID"].Value);
				Assert.Equal(1, first.Count);
				Assert.Equal(1m, first[0]["AMOUNT"].Value);
			}
			finally
			{
				orders.MaxRowsLimit = 0;
			}
		}

		[Fact]
		public void ChildList_AndLookup_FollowTheLinkField()
		{
			BusinessObject customer = SaveCustomer("Parent");
			_Service.BLLayers["ORDERS"].Save(_Database.New("ORDERS", "CUSTOMER_ID", customer["ID"].Value, "AMOUNT", 5m));

			_Service.BLLayers["CUSTOMERS"].LoadChildren(customer);
			Assert.Equal(1, customer.Children.Count);
			BusinessObjectList orders = _Service.BLLayers["ORDERS"].GetObjectList(_Service.Tables["ORDERS"], "CUSTOMER_ID=?", customer["ID"].Value);
			Assert.Equal("Parent", orders[0]["CUSTOMER_ID"].LinkObject["NAME"].Value);
			// The ACTIVE column is stored as INT but was described as BOOL, so it reads back as
			// true.
			Assert.Equal(true, orders[0]["CUSTOMER_ID"].LinkObject["ACTIVE"].Value);
		}

		[Fact]
		public void RolledBackTransaction_LeavesNoRow()
		{
			_Service.DALProvider.StartTransaction();
			BusinessObject customer = SaveCustomer("Rolled back");
			// The rollback removes the row, but the object keeps the ID it was given inside the
			// transaction.
			_Service.DALProvider.RollbackTransaction();

			Assert.Null(_Service.BLLayers["CUSTOMERS"].Load(_Service.Tables["CUSTOMERS"], customer["ID"].Value));
		}

		/// <summary>
		/// A schema read inside a transaction keeps the transaction's work, and a BeforeSave
		/// script that throws rolls back the transaction its save began, so the next save commits.
		/// </summary>
		[Fact]
		public void Transaction_OutlivesASchemaRead_AndEndsWithAFailedBeforeSave()
		{
			_Service.DALProvider.StartTransaction();
			BusinessObject customer = SaveCustomer("Kept over a schema read");
			// The schema read falls between start and commit, and Committed then counts the row
			// through another connection.
			_Service.DALProvider.GetSchemaTable(DALSchemaGuid.Tables, null);
			_Service.DALProvider.CommitTransaction();
			Assert.Equal(1, Committed("SELECT COUNT(*) FROM CUSTOMERS WHERE ID=?", customer["ID"].Value));

			TableMaster orders = _Service.Tables["ORDERS"];
			// The site is fetched before the script changes; AddScript and UpdateScript(true)
			// compile the new module into it.
			ScriptSite site = _Service.GetScriptSite(orders);
			orders.Script = "Imports CalnoDor.BOF\n" +
				"Module _ORDERS\n" +
				"	Public Function BeforeSave(CurrentObject As BusinessObject) As Object\n" +
				"		If CStr(CurrentObject(\"NOTE\").Value) = \"refused\" Then Throw New System.ApplicationException(\"refused\")\n" +
				"		Return Nothing\n" +
				"	End Function\n" +
				"End Module\n";
			site.AddScript("_ORDERS", orders.Script);
			site.UpdateScript(true);
			try
			{
				Assert.ThrowsAny<Exception>(() => _Service.BLLayers["ORDERS"].Save(_Database.New("ORDERS", "NOTE", "refused")));
				_Service.BLLayers["ORDERS"].Save(_Database.New("ORDERS", "NOTE", "saved after a refusal"));
			}
			finally
			{
				// Clearing the script stops BeforeSave from refusing saves in the other tests of
				// this shared fixture.
				orders.Script = null;
				site.ClearScript();
				site.UpdateScript(true);
			}
			Assert.Equal(1, Committed("SELECT COUNT(*) FROM ORDERS WHERE NOTE=?", "saved after a refusal"));
		}

		/// <summary>
		/// The list a grid shows: sorting by a yes/no field puts no first, a new row taken out of
		/// the view leaves the list, and a cancelled edit shows the list's own objects again.
		/// </summary>
		[Fact]
		public void ObjectListView_SortsByAYesNoField_DropsANewRow_AndCancelsAnEdit()
		{
			// The list is never saved; its objects live in memory only.
			BusinessObjectList list = new BusinessObjectList(_Service.Tables["CUSTOMERS"]);
			foreach (bool active in new bool[] { true, false, true, false })
				list.Add(_Database.New("CUSTOMERS", "NAME", "Listed", "ACTIVE", active));
			list.Sort("ACTIVE");
			Assert.Equal(new object[] { false, false, true, true },
				new object[] { list[0]["ACTIVE"].Value, list[1]["ACTIVE"].Value, list[2]["ACTIVE"].Value, list[3]["ACTIVE"].Value });

			BusinessObjectDisplayList view = (BusinessObjectDisplayList)list.GetList();
			// The removed row was never saved, and removing it through the view also removes it
			// from the list.
			view.RemoveAt(0);
			Assert.Equal(3, list.Count);

			view.BeginEdit();
			view[0]["NAME"].Value = "Edited";
			view.CancelEdit();
			Assert.Same(list[0], view[0]);
			Assert.Equal("Listed", view[0]["NAME"].Value);
		}

		[Fact]
		public void ExplorerRecords_NumberOnFromTheIncrementsTable()
		{
			IBusinessObjectBLL explorer = _Service.BLLayers["BOF__OBJECT_EXPLORER"];
			BusinessObject first = _Database.New("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "CUSTOMERS");
			BusinessObject second = _Database.New("BOF__OBJECT_EXPLORER", "OBJECT_NAME", "ORDERS");
			explorer.Save(first);
			explorer.Save(second);

			// Each save takes the next number, and BOF__INCREMENTS holds the last number handed
			// out.
			Assert.Equal((int)first["ID"].Value + 1, second["ID"].Value);
			Assert.Equal(second["ID"].Value, Convert.ToInt32(_Service.DALProvider.ExecuteScalar(
				"SELECT ID FROM BOF__INCREMENTS WHERE TABLE_NAME=?", "BOF__OBJECT_EXPLORER")));
		}

		[Fact]
		public void ExportedSchema_ImportsBackThroughTheRepositoryTables()
		{
			string count = "SELECT COUNT(*) FROM BOF__CLASS_MASTER WHERE TABLE_NAME=? OR TABLE_NAME=?";
			MemoryStream schema = new MemoryStream();
			_Service.ExportRepository(schema);
			schema.Position = 0;
			// The import goes back into the same file. The count staying at two for CUSTOMERS and
			// qt_customers shows the rows are not doubled.
			_Service.ImportRepository(schema);

			Assert.Equal(2, Convert.ToInt32(_Service.DALProvider.ExecuteScalar(count, "CUSTOMERS", "qt_customers")));
			Assert.Equal(3, _Service.DALProvider.RepositoryVersion);
		}

		[Fact]
		public void SchemaRowsets_DescribeTheFileAsTheImportWizardReadsThem()
		{
			IDALProvider dal = _Service.DALProvider;
			DataTable catalogs = dal.GetSchemaTable(DALSchemaGuid.Catalogs, null);
			Assert.Equal(dal.DatabaseName, catalogs.Rows[0]["CATALOG_NAME"]);
			DataTable tables = dal.GetSchemaTable(dal.DatabaseName, DALSchemaGuid.Tables, null);
			Assert.Equal("TABLE", tables.Select("TABLE_NAME='CUSTOMERS'")[0]["TABLE_TYPE"]);
			Assert.Equal("VIEW", tables.Select("TABLE_NAME='BOF__CLASS_MASTER'")[0]["TABLE_TYPE"]);

			DataTable columns = dal.GetSchemaTable(dal.DatabaseName, DALSchemaGuid.Columns, new object[] { null, null, "ORDERS" });
			// The columns, sorted by position, map back to their CREATE TABLE types; for example
			// AUTOINCREMENT gives Identity and NTEXT gives WideText. CHARACTER_MAXIMUM_LENGTH is
			// DBNull for non-text columns and is passed as 0.
			Assert.Equal(new FieldDataType[] { FieldDataType.Identity, FieldDataType.Integer, FieldDataType.Decimal, FieldDataType.Date, FieldDataType.WideText },
				Array.ConvertAll(columns.Select("", "ORDINAL_POSITION"), row => FieldMaster.GetFieldDataType((DBTYPEENUM)Convert.ToInt32(row["DATA_TYPE"]),
					(DBCOLUMNFLAGSENUM)Convert.ToInt32(row["COLUMN_FLAGS"]), row["CHARACTER_MAXIMUM_LENGTH"] == DBNull.Value ? 0 : Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]))));
			Assert.Equal(2, Convert.ToInt32(columns.Select("COLUMN_NAME='AMOUNT'")[0]["NUMERIC_SCALE"]));

			DataRow key = dal.GetSchemaTable(dal.DatabaseName, DALSchemaGuid.Primary_Keys, new object[] { null, null, "ORDERS" }).Rows[0];
			Assert.Equal("ID", key["COLUMN_NAME"]);
			DataRow link = dal.GetSchemaTable(dal.DatabaseName, DALSchemaGuid.Foreign_Keys, new object[0]).Select("FK_TABLE_NAME='ORDERS'")[0];
			Assert.Equal(new object[] { "CUSTOMERS", "ID", "CUSTOMER_ID" }, new object[] { link["PK_TABLE_NAME"], link["PK_COLUMN_NAME"], link["FK_COLUMN_NAME"] });
		}

		/// <summary>
		/// Counts through a connection of its own, which sees committed rows alone.
		/// </summary>
		int Committed(string sql, object value)
		{
			// Each call opens and closes its own connection on the fixture's file.
			BOFService other = RepositoryDatabase.NewService(_Database.DatabaseFile, "");
			other.DALProvider.Connect(other.SecurityInformation);
			try
			{
				return Convert.ToInt32(other.DALProvider.ExecuteScalar(sql, value));
			}
			finally
			{
				other.DALProvider.Disconnect();
			}
		}

		BusinessObject SaveCustomer(string name)
		{
			BusinessObject customer = _Database.New("CUSTOMERS", "NAME", name, "ACTIVE", true);
			_Service.BLLayers["CUSTOMERS"].Save(customer);
			return customer;
		}
	}
}
