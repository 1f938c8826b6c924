using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;
using Enterprise.Tests.TelriDorWeb;

namespace Enterprise.Tests.TelriDorManufactureGenerate
{
    /// <summary>
    /// The generate actions of 048's task, dispatch, hand-over and subcontract task report pages, behind the test
    /// login: through the Ajax host to 049's services, up to the account database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the program's login check
    [Collection("ContentRoot")]
    public class ManufactureGenerateTests : IClassFixture<ErpHostFixture>
    {
        private const string Task = "/Manufacture/Reports/SelfMadeReports/SelfMadeTask/SelfMadeTaskDetail.gspx.ajax/";
        private const string Dispatch = "/Manufacture/Reports/SelfMadeReports/SelfMadeDispatch/SelfMadeDispatchDetail.gspx.ajax/";
        private const string HandOver = "/Manufacture/Reports/SelfMadeReports/SelfMadeHandle/SelfMadeHandleDetail.gspx.ajax/";
        private const string Subcontract = "/Manufacture/Reports/SubcontractReports/SubcontractTask/SubcontractTaskDetail.gspx.ajax/";
        private const string TwoRows = "[{\"BillNumberID\":1,\"ID\":1,\"BillCode\":\"RW-1\"},{\"BillNumberID\":2,\"ID\":5,\"BillCode\":\"RW-2\"}]";
        private const string Unreachable = "establishing a connection to SQL Server";

        private readonly HttpClient client;

        public ManufactureGenerateTests(ErpHostFixture host)
        {
            client = host.Client;
        }

        /// <summary>the generate dialog's input: merged bills of up to ten rows, grouped by the given codes</summary>
        private static string Input(string genScope, string rows) =>
            "{\"input\":{\"PageId\":\"gen\",\"GenType\":1,\"GenBillIsPass\":0,\"GenScope\":\"" + genScope + "\",\"GridCount\":10,\"Record\":false,\"ShowType\":\"1\",\"Details\":" + rows + "}}";

        /// <summary>calls the pages behind the login, in a session of their own</summary>
        private async Task LoggedIn(System.Func<System.Func<string, string, Task<string>>, Task> calls)
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = new global::TelriDor.Web.Authorizations.CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress };
            async Task<string> Call(string path, string json) =>
                Regex.Unescape(await (await own.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
            try
            {
                Assert.Equal("\"in\"", await Call("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", "{}"));
                await calls(Call);
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        [Fact]
        public Task AReportPagesGenerateOverTwoRowsReachesItsServiceAndTheDatabase() => LoggedIn(async call =>
        {
            // the task page's three generations (PQ-send, material and material-back bills) load each task bill first
            foreach (var action in new[] { "AutoGeSelfMadePQSendBill", "AutoGeSelfMadeMaterialBill", "AutoGeSelfMadeMaterialBackBill" })
            {
                string answer = await call(Task + action, Input("0,3,4", TwoRows));
                Assert.StartsWith("[{\"IsOk\":false,\"Result\":2,\"data\":\"A network-related", answer);
                Assert.Contains(Unreachable, answer);
            }
            Assert.Contains(Unreachable, await call(Dispatch + "AutoGeSelfMadePQSendBill", Input("0,4", TwoRows)));
            Assert.Contains(Unreachable, await call(Subcontract + "AutoGenPQSendBill", Input("5,3", TwoRows)));
        });

        [Fact]
        public Task AGenerateOverNoRowsOrByAnUnknownGroupingIsRefusedBeforeTheDatabase() => LoggedIn(async call =>
        {
            Assert.Equal("[{\"IsOk\":false,\"Result\":2,\"data\":\"数据不能为空\"}]", await call(Task + "AutoGeSelfMadePQSendBill", Input("0", "[]")));
            Assert.Equal("[{\"IsOk\":false,\"Result\":1,\"data\":\"数据不能为空\"}]", await call(Task + "AutoGeSelfMadeMaterialBill", Input("0", "[]")));
            Assert.Equal("[{\"IsOk\":false,\"Result\":1,\"data\":\"数据不能为空\"}]", await call(Task + "AutoGeSelfMadeMaterialBackBill", Input("3", "[]")));
            // each page knows its own grouping codes: the subcontract task's are 5, 3 and 4
            string unknown = "[{\"IsOk\":false,\"Result\":2,\"data\":\"Specified argument was out of the range of valid values. (Parameter '不存在的汇总规则值')\"}]";
            Assert.Equal(unknown, await call(Task + "AutoGeSelfMadePQSendBill", Input("0,5", TwoRows)));
            Assert.Equal(unknown, await call(Dispatch + "AutoGeSelfMadePQSendBill", Input("1", TwoRows)));
            Assert.Equal(unknown, await call(Subcontract + "AutoGenPQSendBill", Input("0", TwoRows)));
        });

        [Fact]
        public Task TheChosenRowsMakeOneBillEachOfTheirBillsAndEachFailureIsListed() => LoggedIn(async call =>
        {
            // three hand-over rows of two bills: one ticket bill a hand-over bill, whose load can't be had
            string rows = "[{\"billnumberid\":1,\"billcode\":\"JJ-1\",\"id\":3},{\"billnumberid\":1,\"billcode\":\"JJ-1\",\"id\":4},{\"billnumberid\":2,\"billcode\":\"JJ-2\",\"id\":5}]";
            Assert.Equal("{\"success\":[],\"error\":[{\"billnumberid\":1,\"billcode\":\"JJ-1\",\"id\":3,\"message\":\"【JJ-1】单据不存在！\"},{\"billnumberid\":2,\"billcode\":\"JJ-2\",\"id\":5,\"message\":\"【JJ-2】单据不存在！\"}]}",
                await call(HandOver + "GenerateBillData", "{\"ids\":" + rows + ",\"generatetype\":1,\"showtype\":0}"));
            // a task bill's dispatch bill: the service answers its failure with errors and no result
            string dispatch = await call(Task + "GenerateBillData", "{\"ids\":[{\"billnumberid\":7,\"billcode\":\"RW-7\",\"id\":3}],\"billtype\":707,\"showtype\":1}");
            Assert.StartsWith("{\"success\":[],\"error\":[{\"billnumberid\":7,\"billcode\":\"RW-7\",\"id\":3,\"message\":\"【RW-7】任务单生成派工单失败！", dispatch);
            // a dispatch bill's tickets (709) and receive bill (705): the bill that can't be loaded is an error, not a success
            foreach (var billtype in new[] { 709, 705 })
                Assert.Equal("{\"success\":[],\"error\":[{\"billnumberid\":8,\"billcode\":\"PG-8\",\"id\":2,\"message\":\"【PG-8】单据不存在！\"}]}",
                    await call(Dispatch + "GenerateBillData", "{\"ids\":[{\"billnumberid\":8,\"billcode\":\"PG-8\",\"id\":2}],\"Billtype\":" + billtype + ",\"showtype\":1}"));
        });
    }
}
