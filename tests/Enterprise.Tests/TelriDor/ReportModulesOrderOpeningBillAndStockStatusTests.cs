using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Enterprise.Tests.TelriDorWeb;
using TelriDor.Web.Authorizations;
using TelriDor.Web.Caches;
using TelriDor.Web.Caches.ClientCaches;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// 051's order search, opening-bill query and stock status tree pages at the program's addresses
    /// (/ReportModules/..., the folder the test host's PathMap names), behind the test login: each page opens
    /// up to the account database, its Ajax methods answer or reach it; then the rules they check first (the
    /// purchase send bills' grouping, the BOM check of the manufacture editions, the bill kinds' load rights,
    /// the batch delete's limit, the tree's several-warehouse answer).
    /// </summary>
    // alone: it boots the modules into the shared container and sets the program's login check
    [Collection("ContentRoot")]
    public class ReportModulesOrderOpeningBillAndStockStatusTests : IClassFixture<ErpHostFixture>
    {
        private const string SearchOrder = "/ReportModules/Common/SearchOrder/SearchOrderBill/SearchOrderBill.gspx";
        private const string IniBillQuery = "/ReportModules/IniReports/IniBillReports/IniBillQueryReport.gspx";
        private const string StockStatusTree = "/ReportModules/Stocks/StockStatus/Tree/StockStatusTree.gspx";
        private const string NoSqlServer = "error occurred while establishing a connection to SQL Server";
        private readonly HttpClient client;

        public ReportModulesOrderOpeningBillAndStockStatusTests(ErpHostFixture host)
        {
            client = host.Client;
            // the client cache versions a page controller binds, as the program's caches module registers them
            IocManager.Instance.RegisterIfNot<ICacheDefineConfiguration, CacheDefineConfiguration>();
            IocManager.Instance.RegisterIfNot<IUserClientCacheVersionManager, UserClientCacheVersionManager>();
        }

        private async Task<string> Post(HttpClient own, string path, string json) => await (await own.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();

        private async Task Behind(System.Func<HttpClient, Task> calls)
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress }; // a session of its own
            try
            {
                Assert.Equal("\"in\"", await Post(own, "/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", "{}"));
                await calls(own);
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        [Fact]
        public Task TheOrderSearchOpensAndItsFilteredQueryEndsAtTheAccountDatabase() => Behind(async own =>
        {
            Assert.Contains(NoSqlServer, await own.GetStringAsync(SearchOrder + "?type=buy"));
            // the purchase bill made from one sale order
            Assert.Contains(NoSqlServer, await Post(own, SearchOrder + ".ajax/GetBuyBillCode", "{\"BillNumberID\":1}"));
        });

        [Fact]
        public Task PurchaseSendBillsFromOrdersGroupOnlyByTheKnownRulesAndTheBomCheckIsTheManufactureEditionsOwn() => Behind(async own =>
        {
            const string generate = SearchOrder + ".ajax/AutoGenBuyPQSendBill";
            // a grouping no rule names is refused before any order is read
            string refused = Regex.Unescape(await Post(own, generate, "{\"input\":{\"GenScope\":\"9\",\"GenType\":1,\"Details\":[{\"BillNumberID\":1}]}}"));
            Assert.Contains("\"Result\":2", refused);
            Assert.Contains("不存在的汇总规则值", refused);
            Assert.DoesNotContain(NoSqlServer, refused);
            // by supplier and employee, the orders are read from the account database
            Assert.Contains(NoSqlServer, await Post(own, generate, "{\"input\":{\"GenScope\":\"0,3\",\"GenType\":1,\"GridCount\":10,\"Details\":[{\"BillNumberID\":1}]}}"));
            // outside the manufacture editions no order is looked up for a BOM
            Assert.Equal("\"\"", await Post(own, SearchOrder + ".ajax/GetSetBomSaleOrderBillCode", "{\"BillNumberIDList\":[1],\"BillType\":300}"));
        });

        [Fact]
        public Task TheOpeningBillQueryPassesABillKindsLoadRightAndOpensUpToTheAccountDatabase() => Behind(async own =>
        {
            // a sale order is no kind the page restricts: its load passes
            Assert.Equal("true", await Post(own, IniBillQuery + ".ajax/GetLoadBillLimit", "{\"billtype\":300}"));
            // the page reads whether the books are opened and the opening period's end from the account database
            Assert.Contains(NoSqlServer, await own.GetStringAsync(IniBillQuery));
        });

        [Fact]
        public Task TheStockStatusTreeOpensUnderTheDatedCostingMethodUpToTheAccountDatabase() => Behind(async own =>
        {
            // no setting is read without the database: the costing method is 0, 移动加权, the one the page
            // tests for its batch columns; the page reads its price kinds from the account database
            Assert.Contains(NoSqlServer, await own.GetStringAsync(StockStatusTree));
            Assert.Contains(NoSqlServer, await Post(own, StockStatusTree + ".ajax/GetStockSonNum", "{\"kid\":\"7\"}"));
        });

        [Fact]
        public Task TheOpeningBillKindsFollowTheirLoadRightsAndABatchDeleteIsLimitedFirst() => Behind(async own =>
        {
            // the sale bill and the asset depreciation bill follow their load rights, which no operator has here
            Assert.Equal("false", await Post(own, IniBillQuery + ".ajax/GetLoadBillLimit", "{\"billtype\":11}"));
            Assert.Equal("false", await Post(own, IniBillQuery + ".ajax/GetLoadBillLimit", "{\"billtype\":" + (int)global::TelriDor.Web.Models.BillType.FIXED_DEPRECIATION_ASSET_VCHTYPE + "}"));
            Assert.Contains("\"url\":\"[FxCoreUI]/Sale/SaleBill/SaleBill.gspx\"", await Post(own, IniBillQuery + ".ajax/GetLoadUrl", "{\"billtype\":11}"));
            // more drafts than the setting allows at once (none without it) are refused before the database
            string refused = await Post(own, IniBillQuery + ".ajax/doBatDelDraft", "{\"dtos\":[{\"BillNumberId\":1,\"BillType\":11,\"Sid\":2}]}");
            Assert.Contains("\"Result\":false", refused);
            Assert.Contains("一次最多能删除0张单据！", Regex.Unescape(refused));
            // within it, the check whether the stores opened their books goes to the account database
            Assert.Contains(NoSqlServer, await Post(own, IniBillQuery + ".ajax/doBatDelDraft", "{\"dtos\":[]}"));
        });

        [Fact]
        public Task TheStockStatusTreeAnswersForSeveralWarehousesWithoutTheDatabase() => Behind(async own =>
        {
            Assert.Equal("\"1\"", await Post(own, StockStatusTree + ".ajax/GetStockSonNum", "{\"kid\":\"3,4\"}"));
        });
    }
}
