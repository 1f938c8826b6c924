using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Enterprise.Tests.TelriDorWeb;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Authorizations;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.Audit.AuditList;
using TelriDor.Web.ReportModules.BillCenter.BusinessDaily;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// 051's batch posting (PassVchBatch) and the pages that create it (draft bill list, audit lists, business daily),
    /// behind the test login: an empty selection is answered, the posting's licence check stays in force, the batch red
    /// word runs each bill's red word; the pages' lists end at the database; the open API and TelriDor.VelraLia resolve IPassVchBatch to PassVchBatch.
    /// </summary>
    [Collection("ContentRoot")]
    public class ReportModulesBatchPostingTests
    {
        private static BillBatchPassInfoDto Two() => new BillBatchPassInfoDto
        {
            BillInfos = new List<BillBatchPassInfoDetail>
            {
                new BillBatchPassInfoDetail { BillNumberID = 101, BillType = BillType.SALE_VCHTYPE, BillCode = "XS-1", BillDate = new DateTime(2026, 1, 5) },
                new BillBatchPassInfoDetail { BillNumberID = 102, BillType = BillType.BUY_VCHTYPE, BillCode = "JH-1", BillDate = new DateTime(2026, 1, 6) },
            }
        };

        [Fact]
        public void AnEmptySelectionIsAnsweredByTheBatchPostingAndTheBatchRedWord()
        {
            using var login = LoggedIn();
            Assert.Equal("请选择需要批量过账的单据!", new BusinessDraftBill().AuditingBill(new BillBatchPassInfoDto()).Result.Message);
            Assert.Equal("请选择需要红冲的单据！", new BusinessDaily().RedWordBill(new BillBatchPassInfoDto { BillInfos = new List<BillBatchPassInfoDetail>() }).Result.Message);
        }

        [Fact]
        public void TheBusinessDailysBatchRedWordRedWordsEachBillAndCountsTheOnesThatFail()
        {
            using var login = LoggedIn();
            // each bill goes through the single-bill red word, which reads the bill from the account database
            var output = new BusinessDaily().RedWordBill(Two());
            Assert.Equal("已有0张单据红冲成功，2张单据未红冲成功，请确认后重试！", output.Result.Message);
        }

        [Fact]
        public void TheAuditListAndBusinessDailyListsReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            var audit = new AuditListPageParam { StartDate = "2026-01-01", EndDate = "2026-01-31", BillType = "11", BillNumberID = 101 };
            // the list opens without a query (its first-load skip), the search after it runs Web_QueryAuditList
            var list = new AuditListDataProvider(audit);
            Assert.Equal(0, list.GetDataTable(0, 20).Rows.Count);
            Assert.ThrowsAny<SqlException>(() => list.GetItemList(0, 20));
            Assert.ThrowsAny<SqlException>(() => new AuditingProcessDataProvider(audit).QueryData);
            Assert.ThrowsAny<SqlException>(() => new global::TelriDor.Web.ReportModules.Audit.BillAuditList.BillAuditingProcessDataProvider(audit).QueryData);
            // the business daily opens empty, then queries Web_Query_BusinessDaily
            Assert.Equal(0, new BusinessDailyDataProvider(new BusinessDailyPageParam { IsFirst = true }).QueryData.Rows.Count);
            Assert.ThrowsAny<SqlException>(() => new BusinessDailyDataProvider(new BusinessDailyPageParam { StartDate = "2026-01-01", EndDate = "2026-01-31" }).QueryData);
        }

        [Fact]
        public void TheOpenApiAndVelraLiaResolveIPassVchBatchToPassVchBatch()
        {
            using var login = LoggedIn();
            Assert.IsType<PassVchBatch>(IocManager.Instance.Resolve<global::TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>());
            Assert.IsType<PassVchBatch>(IocManager.Instance.Resolve<global::TelriDor.Web.CoreModules.UI.Tools.AuditCheck.IPassVchBatch>());

            // FxApi.PassVchBatch: the invoker binds, then looks up its caller on the master database
            var api = new global::TelriDor.Web.Api.Invoker.Bill.PassVchBatchInvoker();
            api.IocBinding(IocManager.Instance);
            var call = new ApiParameter(new System.Web.HttpRequest(new Microsoft.AspNetCore.Http.DefaultHttpContext().Request))
            {
                UserId = 5,
                ApiInfo = new ApiInfoDto { DBName = "erp_3" },
                ApiMethod = new ApiMethodInfo("FxApi.PassVchBatch.BatchPass"),
                Body = "{\"BillInfos\":[]}",
            };
            Assert.Equal((int)ApiCode.ExecuteFailed, api.Invoke(call).Code);

            // FxVelraLia.PassVchBatch.BatchPass: the invoker resolves the service and hands back its answer
            var result = new global::TelriDor.VelraLia.Invoker.Bill.PassVchBatchInvoker(typeof(global::TelriDor.Web.CoreModules.Application.Common.IPassVchBatch), "BatchPass", new object[] { Two() }, BillType.NOT_VCHTYPE).Invoke();
            Assert.Equal(global::TelriDor.VelraLia.Dto.ApiCode.Success, result.ResCode);
            Assert.IsType<global::TelriDor.Web.Core.Billings.BillResultOutput>(result.ResData);
        }
    }

    /// <summary>
    /// The draft bill list's batch posting through its Ajax address, behind the test login page
    /// </summary>
    // alone: its host's login must not be dropped by the direct calls' logins
    [Collection("ContentRoot")]
    public class ReportModulesBatchPostingAjaxTests : IClassFixture<ErpHostFixture>
    {
        private const string TwoBills = "{\"bills\":{\"BillInfos\":[{\"BillNumberID\":101,\"BillType\":11,\"BillCode\":\"XS-1\",\"BillDate\":\"2026-01-05\"},{\"BillNumberID\":102,\"BillType\":34,\"BillCode\":\"JH-1\",\"BillDate\":\"2026-01-06\"}]}}";
        private readonly HttpClient client;

        public ReportModulesBatchPostingAjaxTests(ErpHostFixture host)
        {
            client = host.Client;
        }

        [Fact]
        public async Task TheDraftBillListsBatchPostingOfTwoBillsRunsPassVchBatchWhoseLicenceCheckStaysInForce()
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            try
            {
                Assert.Equal("\"in\"", await (await client.PostAsync("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", new StringContent("{}", Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
                var response = await client.PostAsync("/ReportModules/BillCenter/BusinessDraftBill/BusinessDraftBill.gspx.ajax/AuditingBill", new StringContent(TwoBills, Encoding.UTF8, "application/json"));
                string answer = Regex.Unescape(await response.Content.ReadAsStringAsync());
                // the online user is over the licence's user count (no licence record here)
                Assert.Contains("软件中登录的【ERP用户数】已超过授权的0个用户", answer);
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }
    }
}
