using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Authorizations;
using TelriDor.Web.Caches;
using TelriDor.Web.Caches.ClientCaches;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.Manufacture.Import;
using TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeQCBill;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using Enterprise.Tests.TelriDorWeb;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorManufactureSelectors
{
    /// <summary>
    /// 048's self-made source selectors, opened behind the test login as the program opens a page: each up to
    /// the SQL its load sends.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the program's login check
    [Collection("ContentRoot")]
    public class ManufactureSelectorsTests : IClassFixture<ErpHostFixture>
    {
        private const string ConnectionError = "error occurred while establishing a connection to SQL Server";

        private readonly HttpClient client;

        public ManufactureSelectorsTests(ErpHostFixture host)
        {
            client = host.Client;
        }

        [Fact]
        public async Task EachSelfMadeSelectorsLoadReachesTheDatabase()
        {
            // a page sends the browser its client cache versions, as the program's caches module registers them
            IocManager.Instance.RegisterIfNot<ICacheDefineConfiguration, CacheDefineConfiguration>(DependencyLifeStyle.Singleton);
            IocManager.Instance.RegisterIfNot<IUserClientCacheVersionManager, UserClientCacheVersionManager>(DependencyLifeStyle.Singleton);
            Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress }; // a session of its own
            try
            {
                var login = await own.PostAsync("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", new StringContent("{}", Encoding.UTF8, "application/json"));
                Assert.Equal("\"in\"", await login.Content.ReadAsStringAsync());

                // the order selector of a task bill lists the sale orders it may take
                string orders = await own.GetStringAsync("/Manufacture/SelfMade/Selectors/SelfMadeSelectOrder/SelfMadeSelectOrderBill.gspx?__Params=" + System.Uri.EscapeDataString("{\"BillType\":701,\"OrderBillType\":300}"));
                Assert.Contains(ConnectionError, orders);
                string receipts = await own.GetStringAsync("/Manufacture/SelfMade/SelfMadeReceive/LoadSelfMadeReceiveBill.gspx");
                Assert.Contains(ConnectionError, receipts);
                // the QC selector opens with its state list and empty grids, which it fills when the user queries
                string qc = await own.GetStringAsync("/Manufacture/SelfMade/Selectors/SelectSelfMadeQCBill/SelectSelfMadeQCBill.gspx");
                Assert.Contains("<td>4</td><td>未引用转单</td>", qc);
                Assert.DoesNotContain(ConnectionError, qc);
                using (BasicConfigBoot.LoggedIn())
                    Assert.ThrowsAny<SqlException>(() => new SelectSelfMadeQCBillDataProvider(new SelectSelfMadeQCBillPageParams()).QueryData);
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

    }

    /// <summary>
    /// The standard BOM's Excel import (048 Import): its read of a sheet and its save, each up to its first
    /// lookup in the account database, and the rules it checks before.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class ManufactureBomImportTests
    {
        private const string ConnectionError = "error occurred while establishing a connection to SQL Server";

        [Fact]
        public void TheStandardBomImportReadsItsSheetAndStopsAtItsFirstLookupInTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var columns = new List<Column>
            {
                new Column { DataField = "BomCode", Caption = "BOM编号", IsMustInput = true },
                new Column { DataField = "BomName", Caption = "BOM名称" },
                new Column { DataField = "MaterialQty", Caption = "物料数量" },
                new Column { DataField = "LossRateStr", Caption = "损耗率" },
            };
            var sheet = new DataTable();
            foreach (var column in columns) sheet.Columns.Add(column.DataField);
            sheet.Columns.Add("ErrMsg");
            sheet.Rows.Add("B01", "主板", "10", "5", "");
            sheet.Rows.Add("B<2", "电源", "4", "", "");
            var import = new StandaradBomImport("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false", 0, 0, 0);

            // the sheet's rows are read and checked, then the import asks the database for the BOM's user columns
            Assert.ThrowsAny<SqlException>(() => import.LoadVerify(sheet, columns));
            Assert.Equal(10.5m, decimal.Parse(sheet.Rows[0]["RequireQtyStr"].ToString()));
            Assert.Equal("", sheet.Rows[0]["ErrMsg"]);
            Assert.Contains("BOM编号中包含特殊字符", sheet.Rows[1]["ErrMsg"].ToString());
        }

        [Fact]
        public void ABomWithoutItsCodeIsRefusedOnItsRowsBeforeTheDatabaseAndTheNextStopsAtItsLookup()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var import = new StandaradBomImport("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false", 0, 0, 0);
            var noCode = new HashObject { { "BomName", "主板" }, { "MaxRow", 2 } };
            var next = new HashObject { { "BomCode", "B02" }, { "BomName", "电源" }, { "MaxRow", 1 } };

            var results = import.SaveExcelData(new List<IHashObject> { noCode, next });

            // a bill spans its rows: its own message on the first, the import's on the others
            Assert.Equal(new[] { 0, 1, 2 }, results.Select(r => r.RowID));
            Assert.All(results, r => Assert.Equal(-2, r.ReturnID));
            Assert.Equal(("导入失败：验证失败：请录入BOM编号", "导入验证失败！"), (results[0].ErrMsg, results[1].ErrMsg));
            // the next bill is looked up by its code in the account's BOMs
            Assert.Contains(ConnectionError, results[2].ErrMsg);
        }
    }
}
