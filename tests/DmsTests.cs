using System;
using System.Collections;
using System.IO;
using System.Xml;
using CalnoDor.BOF;
using CalnoDor.DMS;
using Xunit;

namespace CalnoDor.Tests
{
	/// <summary>
	/// The repository of the DAL tests with orders of two active customers and an inactive one,
	/// the cube SALES over ORDERS joined to CUSTOMERS with the cache table SALES_CACHE, the query
	/// tag qt_sales that lists customers, and a DMSService started from the shipped DMS.config and
	/// logged on to it.
	/// </summary>
	public class DmsDatabase : RepositoryDatabase
	{
		public DMSService DMSService = new DMSService();
		public Exception DMSLoadError;
		public object[] CustomerIds;

		public DmsDatabase()
		{
			CustomerIds = new object[] { Customer("Alpha", true), Customer("Beta", true), Customer("Gamma", false) };
			Order(0, 10m, new DateTime(2024, 1, 10));
			Order(0, 5m, new DateTime(2024, 3, 1));
			Order(1, 7m, new DateTime(2024, 2, 1));
			Order(2, 100m, new DateTime(2024, 1, 15));
			Service.DALProvider.ExecuteNonQuery("CREATE TABLE SALES_CACHE (CUSTOMER_ID INT, AMOUNT DECIMAL(18,2), ORDERED DATETIME)");

			Service.BLLayers["BOF__CUBE_MASTER"].Save(New("BOF__CUBE_MASTER", "CUBE_NAME", "SALES", "DESCRIPTION", "Sales"));
			object orders = CubeTable("ORDERS", 1, 0, "CUSTOMERS.ACTIVE = 1");
			Service.BLLayers["BOF__CUBE_LINKED_TABLES"].Save(New("BOF__CUBE_LINKED_TABLES", "CUBE_TABLE_ID", orders, "TABLE_NAME", "CUSTOMERS"));
			object cache = CubeTable("SALES_CACHE", 2, 1, null);
			foreach (object table in new object[] { orders, cache })
			{
				CubeField(table, "CUSTOMER_ID", 1, 0, null);
				CubeField(table, "AMOUNT", 2, 1, "SUM");
			}

			BusinessObject tag = New("BOF__QUERY_TAGS", "TABLE_NAME", "qt_sales", "DISPLAY_NAME", "Sales filter");
			tag.Children = new BusinessObjectList(Service.Tables["BOF__QUERY_TAGS_PROPS"]);
			tag.Children.Add(New("BOF__QUERY_TAGS_PROPS", "TABLE_NAME", "qt_sales", "FIELD_NAME", "CUSTOMER_ID", "DATATYPE", "NVARCHAR",
				"QUERY_FIELD", "CUSTOMER_ID", "QUERY_OPERATION", "in"));
			Service.BLLayers["BOF__QUERY_TAGS"].Save(tag);

			DMSService.ServiceBaseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
			DMSService.Initialize();
			IBOFService bof = DMSService.BOFService;
			bof.Configuration.ConnectionString = Service.Configuration.ConnectionString;
			bof.SecurityInformation.UserName = "Administrator";
			bof.SecurityInformation.Password = "";
			bof.SecurityInformation.AuthorizationType = AuthorizationType.ApplicationServer;
			bof.Connect();
			DMSLoadError = Record.Exception(() => DMSService.Load());
		}

		object Customer(string name, bool active)
		{
			BusinessObject customer = New("CUSTOMERS", "NAME", name, "ACTIVE", active);
			Service.BLLayers["CUSTOMERS"].Save(customer);
			return customer["ID"].Value;
		}

		void Order(int customer, decimal amount, DateTime ordered)
		{
			Service.BLLayers["ORDERS"].Save(New("ORDERS", "CUSTOMER_ID", CustomerIds[customer], "AMOUNT", amount, "ORDERED", ordered));
		}

		object CubeTable(string table, int order, int type, string condition)
		{
			BusinessObject cubeTable = New("BOF__CUBE_TABLES", "CUBE_NAME", "SALES", "TABLE_NAME", table, "ORDER_NUMBER", order,
				"TABLE_TYPE", type, "DATE_HISTORY_FIELD", "ORDERED", "CONDITION_FORMULA", condition);
			Service.BLLayers["BOF__CUBE_TABLES"].Save(cubeTable);
			return cubeTable["ID"].Value;
		}

		void CubeField(object table, string field, int order, int calculation, string aggregate)
		{
			Service.BLLayers["BOF__CUBE_TABLE_FIELDS"].Save(New("BOF__CUBE_TABLE_FIELDS", "CUBE_TABLE_ID", table, "FIELD_NAME", field,
				"ORDER_NUMBER", order, "CALCULATION_TYPE", calculation, "AGGREGATE_FUNCTION", aggregate));
		}
	}

	public class DmsTests : IClassFixture<DmsDatabase>
	{
		readonly DmsDatabase _Database;
		readonly IDMSOlapService _Olap;

		public DmsTests(DmsDatabase database)
		{
			_Database = database;
			_Olap = (IDMSOlapService)database.DMSService.Modules["DMSOLAP"].GetPlugin();
		}

		[Fact]
		public void InitializeAndLoad_WithTheShippedConfig_CreateTheOlapModuleAndLoadUpToTheLicenceCheck()
		{
			DMSService service = _Database.DMSService;
			Assert.Contains("InternalCheck", _Database.DMSLoadError.ToString());
			Assert.Same(service, ((DMSPlugin)_Olap).Module.Service);
			Assert.Equal("DMSOLAP.dll", Path.GetFileName(service.Modules["DMSOLAP"].AssemblyFileName));
			Assert.Equal(service.ServiceBaseDirectory + "CalnoDor.BOF.DALProviders.dll", service.BOFService.Configuration.DALProviderFileName);
			Assert.Equal("CalnoDor.BOF.DALProviders", service.BOFService.DALProvider.GetType().Assembly.GetName().Name);
			Assert.NotNull(service.BOFService.Tables["ORDERS"]);
		}

		[Fact]
		public void Initialize_WithAConfigMissingARequiredNode_GivesTheLoadConfigText()
		{
			string directory = Path.Combine(Path.GetTempPath(), "DmsTests" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(directory);
			XmlDocument config = new XmlDocument();
			config.Load(_Database.DMSService.ServiceBaseDirectory + "DMS.config");
			XmlNode other = config.SelectSingleNode("configuration/objectspaces/configuration");
			other.ParentNode.RemoveChild(other);
			config.Save(directory + "DMS.config");
			DMSService service = new DMSService();
			service.ServiceBaseDirectory = directory;
			try
			{
				Exception error = Assert.Throws<Exception>(() => service.Initialize());
				Assert.Equal(service.BOFService.NLSManager["err_DMSLoadConfig"], error.Message);
				Assert.IsType<NullReferenceException>(error.InnerException);
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}

		[Fact]
		public void GetData_GroupsAndSumsTheJoinedRowsThatMeetTheCondition()
		{
			BusinessObjectList rows = _Olap.GetData("SALES", null, null);

			Assert.Equal(2, rows.Count);
			Assert.Equal(new object[] { _Database.CustomerIds[0], 15m, "Alpha" },
				new object[] { rows[0]["CUSTOMER_ID"].Value, rows[0]["AMOUNT"].Value, rows[0]["CUSTOMER_ID"].LinkObject["NAME"].Value });
			Assert.Equal(new object[] { _Database.CustomerIds[1], 7m, "Beta" },
				new object[] { rows[1]["CUSTOMER_ID"].Value, rows[1]["AMOUNT"].Value, rows[1]["CUSTOMER_ID"].LinkObject["NAME"].Value });

			// Only sums asked for: one row of totals.
			BusinessObjectList totals = _Olap.GetData("SALES", new string[] { "AMOUNT" }, null);
			Assert.Equal(new object[] { 1, 22m }, new object[] { totals.Count, totals[0]["AMOUNT"].Value });
		}

		[Fact]
		public void GetData_KeepsTheRowsInTheTagsList_AndNoneForAnEmptyList()
		{
			BusinessObject tag = new BusinessObject(_Database.DMSService.BOFService.QueryTags["qt_sales"]);
			tag["CUSTOMER_ID"].Value = "(" + _Database.CustomerIds[0] + ", " + _Database.CustomerIds[2] + ")";
			BusinessObjectList rows = _Olap.GetData("SALES", null, tag);
			Assert.Equal(new object[] { 1, _Database.CustomerIds[0] }, new object[] { rows.Count, rows[0]["CUSTOMER_ID"].Value });

			tag["CUSTOMER_ID"].Value = null;
			Assert.Equal(0, _Olap.GetData("SALES", null, tag).Count);
		}

		[Fact]
		public void RebuildCache_StoresTheRowsUpToTheKey_AndDropCacheRemovesThem()
		{
			DateTime key = new DateTime(2024, 2, 15);
			IDALProvider dal = _Database.Service.DALProvider;
			_Olap.RebuildCache("SALES", key);
			try
			{
				Assert.Equal(new ArrayList { key }, _Olap.GetCubeCacheKeys("SALES"));
				Assert.Equal(17m, Convert.ToDecimal(dal.ExecuteScalar("SELECT SUM(AMOUNT) FROM SALES_CACHE WHERE ORDERED=?", key)));
			}
			finally
			{
				_Olap.DropCache("SALES", key);
			}
			Assert.Empty(_Olap.GetCubeCacheKeys("SALES"));
		}
	}
}
