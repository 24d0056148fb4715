using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using CalnoDor.BOF;
using Xunit;

namespace CalnoDor.Tests
{
	/// <summary>
	/// A BOFService started the way DMSService starts it (NLS file, DAL provider by file name,
	/// LoadObjects) over table masters and rows held in memory.
	/// </summary>
	public class LoadedService
	{
		/// <summary>
		/// xUnit shares one LoadedService across every test in CoreTests, so a test that changes
		/// the service's configuration or security information sets it back in a finally block.
		/// </summary>
		public BOFService Service = new BOFService();
		public Exception LoadError;
		public string NLSFile = Path.Combine(Path.GetTempPath(), "CoreTestsENNLS.xml");

		/// <summary>
		/// The module is named after the table with a leading underscore.
		/// BusinessObject_RunsTableAndFieldScripts calls it as "_orders", so the name has to stay
		/// this way.
		/// </summary>
		const string OrdersScript =
			"Imports CalnoDor.BOF\n" +
			"Module _ORDERS\n" +
			"	Public Function AfterCreate(CurrentObject As BusinessObject) As Object\n" +
			"		CurrentObject(\"NOTE\").Value = \"new\"\n" +
			"		Return Nothing\n" +
			"	End Function\n" +
			"End Module\n";
		/// <summary>
		/// OnChange writes NOTE from the new quantity. After QTY is set to 3 inside an edit,
		/// BusinessObject_RunsTableAndFieldScripts expects NOTE to read "qty 3".
		/// </summary>
		const string QtyScript =
			"Imports CalnoDor.BOF\n" +
			"Module _QTY_Field\n" +
			"	Public Function OnChange(Field As BusinessObjectField) As Object\n" +
			"		Field.Owner(\"NOTE\").Value = \"qty \" & CStr(Field.Value)\n" +
			"		Return Nothing\n" +
			"	End Function\n" +
			"End Module\n";
		/// <summary>
		/// OnCalculate returns QTY times PRICE. With PRICE 2.5 and QTY 3 the test expects TOTAL to
		/// be 7.5, although TOTAL itself is never assigned.
		/// </summary>
		const string TotalScript =
			"Imports CalnoDor.BOF\n" +
			"Module _TOTAL_Field\n" +
			"	Public Function OnCalculate(Field As BusinessObjectField) As Object\n" +
			"		Return Field.Owner(\"QTY\").Value * Field.Owner(\"PRICE\").Value\n" +
			"	End Function\n" +
			"End Module\n";

		public LoadedService()
		{
			// The texts are keyed by table name, and by table name, a dot and the field name; the
			// first test reads both back as display names.
			File.WriteAllText(NLSFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<NLS>\n" +
				"  <Text Key=\"ORDERS\">Orders</Text>\n  <Text Key=\"ORDERS.QTY\">Quantity</Text>\n</NLS>\n");

			TableMasterList tables = new TableMasterList();
			Hashtable rows = new Hashtable();
			// Row takes its values in the order the fields are listed here, so a users row is
			// USER_NAME, USER_PASSWORD, USER_ENABLED, IS_ROLE.
			TableMaster users = Table(tables, "BOF__SYSTEM_USERS", "USER_NAME", "USER_NAME:NVARCHAR", "USER_PASSWORD:NVARCHAR", "USER_ENABLED:INTEGER", "IS_ROLE:INTEGER");
			TableMaster roles = Table(tables, "BOF__SYSTEM_USER_ROLES", "USER_NAME,ROLE_NAME", "USER_NAME:NVARCHAR", "ROLE_NAME:NVARCHAR");
			TableMaster permissions = Table(tables, "BOF__OBJECT_PERMISSIONS", "OBJECT_NAME,TABLE_NAME,USER_NAME", "OBJECT_NAME:NVARCHAR", "TABLE_NAME:NVARCHAR", "USER_NAME:NVARCHAR",
				"SELECT_PERM:BOOL", "INSERT_PERM:BOOL", "UPDATE_PERM:BOOL", "EXECUTE_PERM:BOOL", "DELETE_PERM:BOOL");
			// These two tables get no entry in rows, so GetObjectList gives them an empty list.
			Table(tables, "BOF__SUBROUTINE", "NAME", "NAME:NVARCHAR", "DESCRIPTION:NVARCHAR", "SCRIPT:NTEXT", "SCRIPT_PE:NTEXT", "SCRIPT_PD:NTEXT", "ITEM_TYPE:INTEGER");
			Table(tables, "BOF__FORMAT_STYLE", "FORMAT_STYLE_NAME", "FORMAT_STYLE_NAME:NVARCHAR");
			TableMaster orders = Table(tables, "ORDERS", "ID", "ID:IDENTITY", "QTY:INTEGER", "PRICE:DECIMAL", "TOTAL:DECIMAL", "NOTE:NVARCHAR");
			orders.Script = OrdersScript;
			orders.Fields["QTY"].Script = QtyScript;
			orders.Fields["TOTAL"].Script = TotalScript;
			orders.Fields["TOTAL"].FieldType = FieldType.Calculated;
			orders.Fields["TOTAL"].AutoCalculate = true;

			// IS_ROLE holds the BOFUserType value, which makes "clerks" a role and the other three
			// users.
			rows[users.TableName] = new object[] {
				Row(users, "anna", null, 1, (int)BOFUserType.ApplicationServerUser),
				Row(users, "bob", null, 1, (int)BOFUserType.ApplicationServerUser),
				Row(users, "clerks", null, 1, (int)BOFUserType.Role),
				Row(users, "Anonymous", null, 1, (int)BOFUserType.ApplicationServerUser)};
			// Because anna is in clerks, her rights on ORDERS combine her own row (select) with
			// the role's row (update).
			rows[roles.TableName] = new object[] { Row(roles, "anna", "clerks") };
			// The booleans follow the field order SELECT, INSERT, UPDATE, EXECUTE, DELETE, not the
			// order of the Can properties.
			rows[permissions.TableName] = new object[] {
				Row(permissions, "ORDERS", "BOF__TABLE_MASTER", "anna", true, false, false, false, false),
				Row(permissions, "ORDERS", "BOF__TABLE_MASTER", "clerks", false, false, true, false, false),
				Row(permissions, "BOF__SUBROUTINE", "BOF__TABLE_MASTER", "clerks", true, false, false, false, false),
				Row(permissions, "BOF__FORMAT_STYLE", "BOF__TABLE_MASTER", "anna", true, false, false, false, false)};
			// These are static because the service builds its own provider instance from the
			// assembly file. They must be set before LoadObjects reads them.
			MemoryDALProvider.Tables = tables;
			MemoryDALProvider.Rows = rows;

			Service.Configuration.NLSFileName = NLSFile;
			Service.Configuration.DALProviderFileName = typeof(MemoryDALProvider).Assembly.Location;
			Service.Initialize();
			Service.SecurityInformation.UserName = "anna";
			// LoadObjects ends in a licence check that throws here. The exception is kept instead
			// of failing the fixture, and what loaded before it stays in the service for the
			// tests.
			try
			{
				Service.LoadObjects();
			}
			catch (Exception ex)
			{
				LoadError = ex;
			}
		}

		/// <summary>
		/// Fields are given as NAME:DATATYPE, with DATATYPE as stored in BOF__FIELD_MASTER.
		/// </summary>
		static TableMaster Table(TableMasterList tables, string name, string keyFields, params string[] fields)
		{
			TableMaster tableMaster = new TableMaster();
			tableMaster.TableName = name;
			tableMaster.KeyFields = keyFields;
			// The display field is the first key field, so for "USER_NAME,ROLE_NAME" it is
			// USER_NAME.
			tableMaster.DisplayField = keyFields.Split(',')[0];
			tableMaster.OrderBy = string.Empty;
			tableMaster.Browseable = true;
			for (int i = 0; i < fields.Length; i++)
			{
				string[] parts = fields[i].Split(':');
				FieldMaster fieldMaster = new FieldMaster();
				fieldMaster.FieldName = parts[0];
				fieldMaster.DisplayName = parts[0];
				// The type name must be one GetFieldDataType knows, such as BOOL or IDENTITY.
				fieldMaster.DataType = FieldMaster.GetFieldDataType(parts[1]);
				fieldMaster.Category = string.Empty;
				fieldMaster.Formula = string.Empty;
				// Row fills values by position in GetFieldList, which relies on this order number.
				fieldMaster.OrderNumber = i;
				// Nothing else here puts the field on the table. Lookups such as
				// orders.Fields["QTY"] find it through this assignment.
				fieldMaster.Owner = tableMaster;
			}
			tables.Add(name, tableMaster);
			return tableMaster;
		}

		/// <summary>
		/// A row as the DAL loads it: values in field order, state Unchanged.
		/// </summary>
		static BusinessObject Row(TableMaster tableMaster, params object[] values)
		{
			// Values fill fields by position. Fewer values leave the remaining fields unset, and
			// more values than fields index past the ArrayList and throw.
			BusinessObject row = new BusinessObject(tableMaster);
			ArrayList fields = tableMaster.GetFieldList();
			for (int i = 0; i < values.Length; i++)
				row[((FieldMaster)fields[i]).FieldName].Value = values[i];
			row.UpdateKeyFields();
			// The state is set last so the row looks freshly loaded, whatever the value
			// assignments changed.
			row.State = BusinessObjectState.Unchanged;
			return row;
		}
	}

	public class CoreTests : IClassFixture<LoadedService>
	{
		readonly BOFService _Service;
		readonly LoadedService _Loaded;

		public CoreTests(LoadedService loaded)
		{
			_Loaded = loaded;
			_Service = loaded.Service;
		}

		[Fact]
		public void LoadObjects_LoadsTheRepositoryThenFailsTheLicenceCheck()
		{
			// The licence check is expected to fail; the remaining asserts show that the NLS names
			// and subroutines loaded before it.
			Assert.Contains("InternalCheck", _Loaded.LoadError.StackTrace);
			Assert.Equal(-1, _Service.TrialStatus);
			Assert.Equal("Orders", _Service.Tables["ORDERS"].DisplayName);
			Assert.Equal("Quantity", _Service.Tables["ORDERS"].Fields["QTY"].DisplayName);
			Assert.NotNull(_Service.Subroutines);
		}

		[Fact]
		public void BusinessObject_RunsTableAndFieldScripts()
		{
			TableMaster orders = _Service.Tables["ORDERS"];
			// Creating through the factory runs AfterCreate, which sets NOTE to "new".
			BusinessObject order = _Service.BusinessObjectFactories["ORDERS"].CreateBusinessObject(orders);
			Assert.Equal("new", order["NOTE"].Value);

			// The change script runs only inside an edit;
			// FieldChange_OutsideAnEdit_RunsNoChangeScript checks the case without BeginEdit.
			order.BeginEdit();
			order["PRICE"].Value = 2.5m;
			order["QTY"].Value = 3;
			Assert.Equal("qty 3", order["NOTE"].Value);
			Assert.Equal(7.5m, order["TOTAL"].Value);
			// A method the module does not have gives null; names match without regard to case.
			Assert.Null(_Service.GetScriptSite(orders).Run("_orders", "AfterLoadList", order));
		}

		[Fact]
		public void FieldChange_OutsideAnEdit_RunsNoChangeScript()
		{
			BusinessObject order = _Service.BusinessObjectFactories["ORDERS"].CreateBusinessObject(_Service.Tables["ORDERS"]);
			// Without BeginEdit, this change leaves NOTE as AfterCreate set it.
			order["QTY"].Value = 4;
			Assert.Equal("new", order["NOTE"].Value);
		}

		[Fact]
		public void Compile_ReportsErrorsWithModuleAndLine()
		{
			ScriptSite site = _Service.GetScriptSite();
			// The undeclared name is on the third line of the source, which is the line the error
			// must report.
			site.AddScript("_BROKEN", "Module _BROKEN\n	Public Function Run() As Object\n		Return Undeclared + 1\n	End Function\nEnd Module\n");
			byte[] pe, pd;
			Assert.False(site.Compile(out pe, out pd));
			Assert.Null(pe);
			ScriptError error = null;
			// Warnings may come before the error, so the first entry that is not a warning is
			// taken.
			foreach (ScriptError item in site.CompilerErrors)
				if (!item.IsWarning && error == null)
					error = item;
			Assert.Equal("_BROKEN", error.FileName);
			Assert.Equal(3, error.Line);
			Assert.False(error.IsWarning);
			// Running a module whose compile failed throws instead of returning null.
			Assert.Throws<ScriptExecutionException>(() => site.Run("_BROKEN", "Run"));
		}

		[Fact]
		public void StoredImage_IsRunInsteadOfTheSource()
		{
			ScriptSite compiler = _Service.GetScriptSite();
			compiler.AddScript("_CALC", "Module _CALC\n	Public Function Run() As Object\n		Return 42\n	End Function\nEnd Module\n");
			byte[] pe, pd;
			Assert.True(compiler.Compile(out pe, out pd));

			ScriptSite site = _Service.GetScriptSite();
			// The source is only a comment, so a result of 42 can come only from the stored image.
			site.AddScript("_CALC", "'N/A");
			site.ScriptPE = Convert.ToBase64String(pe);
			site.ScriptPD = Convert.ToBase64String(pd);
			site.PrepareScript();
			Assert.Equal(42, site.Run("_CALC", "Run", null));

			// Forced compiling takes the source, which holds no module.
			_Service.Configuration.ForceScriptCompile = true;
			try
			{
				site.UpdateScript(true);
				Assert.Null(site.Run("_CALC", "Run", null));
			}
			finally
			{
				// This is reset because the other tests use the same service.
				_Service.Configuration.ForceScriptCompile = false;
			}
		}

		[Fact]
		public void Permission_UserRowAndRoleRowsAddUp()
		{
			// anna's own row grants select and the clerks row grants update; neither grants
			// delete.
			BusinessObjectPermission anna = _Service.PermissionManager.GetPermission("BOF__TABLE_MASTER", "anna", "ORDERS");
			Assert.True(anna.CanSelect);
			Assert.True(anna.CanUpdate);
			Assert.False(anna.CanDelete);

			// A known user without a row has no rights, except reading the security tables.
			BusinessObjectPermission bob = _Service.PermissionManager.GetPermission("BOF__TABLE_MASTER", "bob", "ORDERS");
			Assert.False(bob.CanSelect || bob.CanUpdate || bob.CanInsert || bob.CanDelete || bob.CanExecute);
			Assert.True(_Service.PermissionManager.GetPermission("BOF__TABLE_MASTER", "bob", "BOF__SYSTEM_USERS").CanSelect);

			// An anonymous logon keeps the rights of a new permission where no row names the object.
			_Service.SecurityInformation.AnonymousLogon = true;
			try
			{
				Assert.True(_Service.PermissionManager.GetPermission("BOF__TABLE_MASTER", "anna", "ORDERS").CanDelete);
			}
			finally
			{
				// This is reset because the other tests use the same service.
				_Service.SecurityInformation.AnonymousLogon = false;
			}
		}

		[Fact]
		public void NLSManager_MissingKeyGivesTheKey_CloneTakesFilesAlone()
		{
			Assert.Equal("err_NoSuchText", _Service.NLSManager["err_NoSuchText"]);

			string file = Path.Combine(Path.GetTempPath(), "CoreTestsGUIENNLS.xml");
			File.WriteAllText(file, "<NLS><Text Key=\"ORDERS\">Bestellungen</Text><Text Key=\"nls_Error\">Error</Text></NLS>");
			// Adding a file to the clone overrides ORDERS there but keeps ORDERS.QTY from the
			// service's file. The service's own manager keeps "Orders" and never gains nls_Error.
			NLSManager copy = (NLSManager)_Service.NLSManager.Clone();
			copy.AddNLSFile(file);
			Assert.Equal("Bestellungen", copy["ORDERS"]);
			Assert.Equal("Quantity", copy["ORDERS.QTY"]);
			Assert.Equal("Orders", _Service.NLSManager["ORDERS"]);
			Assert.False(_Service.NLSManager.ContainsKey("nls_Error"));
		}

		[Fact]
		public void GenerateDataSet_DescribesTablesKeysAndLinks()
		{
			// These table masters are built apart from the service and are never loaded into it.
			TableMasterList tables = new TableMasterList();
			TableMaster customers = new TableMaster();
			customers.TableName = "CUSTOMERS";
			customers.KeyFields = "CODE";
			AddField(customers, "CODE", FieldDataType.WideString, null);
			TableMaster orders = new TableMaster();
			orders.TableName = "ORDERS";
			orders.KeyFields = "ID";
			AddField(orders, "ID", FieldDataType.Identity, null);
			// Linking to customers makes GenerateDataSet add a relation with CUSTOMERS as parent,
			// and DisplayName becomes the column caption.
			AddField(orders, "CUSTOMER", FieldDataType.WideString, customers).DisplayName = "Customer";
			tables.Add(customers.TableName, customers);
			tables.Add(orders.TableName, orders);

			DataSet dataSet = tables.GenerateDataSet();
			DataTable table = dataSet.Tables["ORDERS"];
			Assert.Equal("ID", table.PrimaryKey[0].ColumnName);
			Assert.Equal(typeof(int), table.Columns["ID"].DataType);
			Assert.Equal("Customer", table.Columns["CUSTOMER"].Caption);
			// This is the only linked field, so the only relation is Relations[0].
			DataRelation link = dataSet.Relations[0];
			Assert.Equal("CUSTOMERS", link.ParentTable.TableName);
			Assert.Equal("CUSTOMER", link.ChildColumns[0].ColumnName);
		}

		static FieldMaster AddField(TableMaster tableMaster, string name, FieldDataType type, TableMaster linkTable)
		{
			FieldMaster fieldMaster = new FieldMaster();
			fieldMaster.FieldName = name;
			fieldMaster.DataType = type;
			fieldMaster.LinkTable = linkTable;
			fieldMaster.Owner = tableMaster;
			return fieldMaster;
		}
	}

	/// <summary>
	/// DAL provider over the table masters and rows a test puts into Tables and Rows. BOFService
	/// finds it by the file name of this assembly.
	/// </summary>
	public class MemoryDALProvider : IDALProvider, ITableMasterDAL, IBusinessObjectDAL
	{
		/// <summary>
		/// These are static, so every provider instance shares them and LoadedService fills them
		/// before LoadObjects.
		/// </summary>
		internal static TableMasterList Tables;
		internal static Hashtable Rows;

		public TableMasterList Load() { return Tables; }

		public BusinessObjectList GetObjectList(TableMaster tableMaster, string[] joinedTables, string filterExpression, params object[] Parameters)
		{
			BusinessObjectList list = new BusinessObjectList(tableMaster);
			// Rows maps a table name to an object[] of rows. The join and filter arguments are not
			// used, so every call returns the same row objects for that table, and a table with no
			// entry gives an empty list.
			object[] rows = (object[])Rows[tableMaster.TableName];
			if (rows != null)
				foreach (BusinessObject row in rows)
					list.Add(row);
			return list;
		}

		public IBusinessObjectDAL BusinessObjectDAL { get { return this; } }
		public ITableMasterDAL TableMasterDAL { get { return this; } }
		public IBOFService Service { get; set; }
		public string ConnectionString { get; set; }
		public int CommandTimeout { get; set; }
		public bool ConnectionPooling { get; set; }

		/// <summary>
		/// Every other member throws NotSupportedException, so any path that needs a connection, a
		/// query or a save fails loudly in CoreTests.
		/// </summary>
		public void Connect(SecurityInfo securityInfo) { throw new NotSupportedException(); }
		public void Disconnect() { throw new NotSupportedException(); }
		public void StartTransaction() { throw new NotSupportedException(); }
		public void CommitTransaction() { throw new NotSupportedException(); }
		public void RollbackTransaction() { throw new NotSupportedException(); }
		public DataSet ExecuteDataSet(string statement, params object[] parameters) { throw new NotSupportedException(); }
		public DataSet ExecuteDataSet(IDbCommand cmd) { throw new NotSupportedException(); }
		public object ExecuteScalar(string statement, params object[] parameters) { throw new NotSupportedException(); }
		public object ExecuteScalar(IDbCommand cmd) { throw new NotSupportedException(); }
		public void ExecuteNonQuery(string statement, params object[] parameters) { throw new NotSupportedException(); }
		public void ExecuteNonQuery(IDbCommand cmd) { throw new NotSupportedException(); }
		public IDbConnection Connection { get { throw new NotSupportedException(); } }
		public IDbCommand GetCommand() { throw new NotSupportedException(); }
		public string DatabaseName { get { throw new NotSupportedException(); } }
		public IDbDataAdapter CreateDataAdapter() { throw new NotSupportedException(); }
		public DataTable GetSchemaTable(Guid schema, object[] restrictions) { throw new NotSupportedException(); }
		public DataTable GetSchemaTable(string catalog, Guid schema, object[] restrictions) { throw new NotSupportedException(); }
		public string ServerVersion { get { throw new NotSupportedException(); } }
		public int RepositoryVersion { get { throw new NotSupportedException(); } }
		public bool UpgradeRepository(out StringCollection results) { throw new NotSupportedException(); }
		public bool TableExists(string tableName) { throw new NotSupportedException(); }
		public bool RepositoryExists() { throw new NotSupportedException(); }
		public StringCollection CreateRepositoryObjects() { throw new NotSupportedException(); }
		public bool ExecuteScript(string script, out StringCollection results) { throw new NotSupportedException(); }
		public bool ExecuteScriptFromFile(string scriptFileName, out StringCollection results) { throw new NotSupportedException(); }

		public void Delete(BusinessObject businessObject) { throw new NotSupportedException(); }
		public void Delete(TableMaster tableMaster, string filterExpression, params object[] Parameters) { throw new NotSupportedException(); }
		public DataTable GetDataTable(TableMaster tableMaster, string[] joinedTables, string filterExpression, params object[] Parameters) { throw new NotSupportedException(); }
		public DataTable GetDataTable(string tableName, string filterExpression, params object[] Parameters) { throw new NotSupportedException(); }
		public BusinessObject Load(TableMaster tableMaster, params object[] KeyFields) { throw new NotSupportedException(); }
		public void Save(BusinessObject businessObject) { throw new NotSupportedException(); }
		public void UpdateDataTable(DataTable dataSet) { throw new NotSupportedException(); }
		public BusinessObject LoadFromDataRow(DataRow dr, TableMaster tm) { throw new NotSupportedException(); }
	}
}
