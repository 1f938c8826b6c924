using System;
using System.Data;
using System.Data.Common;
using TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Detail;
using TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail;
using TelriDor.Web.ReportModules.Arap.ArApCheckeSkList;
using TelriDor.Web.ReportModules.Arap.OverduePayable;
using TelriDor.Web.ReportModules.Arap.OverdueReceivables;
using TelriDor.Web.ReportModules.Arap.PTypeJsCxList;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;
using OverduePayablePage = TelriDor.Web.ReportModules.Arap.OverduePayable.OverduePayable;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// The receivables and payables reports of 051 (the overdue payables, the collections by bill maker): each
    /// report's query with the filters its page posts, behind the login, up to the account database; a page's
    /// [WebMethod] that runs a procedure; then the rules the reports add (the first load opens empty without a query,
    /// a failed procedure answered with the page's own message, the audit
    /// account's running balance and the bill types its summary masks).
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class ReportModulesReceivablesAndPayablesTests
    {
        [Fact]
        public void TheOverduePayablesQueryReachesTheAccountDatabaseWithItsFilters()
        {
            using var login = LoggedIn();
            // Web_OutDate_Pay, with the due-date range, supplier and bill type the page posts
            var source = new OverduePayableDataProvider(new OverduePayablePageParam { LDDate1 = "2026-01-01", LDDate2 = "2026-01-31", BId = "00001", Billtype = "34", QueryType = 3 });
            Assert.ThrowsAny<DbException>(() => source.QueryData);
        }

        [Fact]
        public void TheCollectionsByBillMakerReportOpensEmptyThenReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            // GP_GetMarkTotoal, with the bill types, currency and dates the page posts; its customers expand as columns
            var source = new ArApCheckeSkListDataProvider(new ArApCheckeSkListPageParam { BilltypeId = "4,66", Cid = 0, startdata = new DateTime(2026, 1, 1), enddata = new DateTime(2026, 1, 31), ColumnPageSize = 10 });
            Assert.Equal(0, source.QueryData.Rows.Count);
            source.InvalidateCache();
            Assert.ThrowsAny<DbException>(() => source.GetItemList(0, 20));
        }

        [Fact]
        public void ANewOverdueReceivablesSearchSendsTheCompanyExplanationQueryTypeAndOpeningFiltersItIsGiven()
        {
            using var login = LoggedIn();
            // the page opened as the overdue list; the user then searches the no-deadline list of one company
            var source = new OverdueReceivablesDataProvider(new OverdueReceivablesPageParam { QueryType = 1, IncludeQc = 0 });
            source.SetQueryParams(new OverdueReceivablesPageParam { SID = "00002", Explain = "spring", QueryType = 3, IncludeQc = 1 });
            var sent = (OverdueReceivablesPageParam)source.GetQueryParams();
            Assert.Equal(("00002", "spring", (int?)3, (int?)1), (sent.SID, sent.Explain, sent.QueryType, sent.IncludeQc));
        }

        [Fact]
        public void TheGoodsSettlementDetailAndLineViewsSearchWithTheFiltersTheyAreGiven()
        {
            using var login = LoggedIn();
            var detail = new PTypeJsCxDetailDataProvider(new PTypeJsCxDetailPageParam { QueryType = 1 });
            detail.SetQueryParams(new PTypeJsCxDetailPageParam { Cid = 2, Did = "00003", Kid = "00004", Pid = "00005", QueryType = 2, BillType = "11", BillCode = "XS-1" });
            var d = (PTypeJsCxDetailPageParam)detail.GetQueryParams();
            Assert.Equal(((int?)2, "00003", "00004", "00005", 2, "11", "XS-1"), (d.Cid, d.Did, d.Kid, d.Pid, d.QueryType, d.BillType, d.BillCode));

            var line = new PTypeJsCxLineDataProvider(new PTypeJsCxLinePageParam { QueryType = 1 });
            line.SetQueryParams(new PTypeJsCxLinePageParam { Cid = 2, Did = "00003", Kid = "00004", Pid = "00005", QueryType = 2, BillType = "11", BillCode = "XS-1" });
            var l = (PTypeJsCxLinePageParam)line.GetQueryParams();
            Assert.Equal(((int?)2, "00003", "00004", "00005", 2, "11", "XS-1"), (l.Cid, l.Did, l.Kid, l.Pid, l.QueryType, l.BillType, l.BillCode));
        }

        [Fact]
        public void StoppingAnOverdueBillAnswersThePagesMessageWhenTheProcedureFails()
        {
            using var login = LoggedIn();
            // the page's StopGatheringBill runs Gp_OutDate_GatheringBillDeal; the connection error is logged and
            // the page answers its own message
            var e = Assert.Throws<Exception>(() => new OverduePayablePage().StopGatheringBill("1001", 1, "34", 0));
            Assert.Equal("执行删除操作出错！", e.Message);
        }

        [Fact]
        public void TheAuditAccountDetailRunsItsBalanceOnWithNoDetailLevelChosen()
        {
            using var login = LoggedIn();
            // WhichDetail left unset, as Query allows; an ordinary bill row follows the row that seeds the balance
            var table = new DataTable();
            foreach (var column in new[] { "bid", "billtype", "billcode" }) table.Columns.Add(column);
            foreach (var column in new[] { "qmtotal", "artotal", "aptotal", "preartotal", "preaptotal" }) table.Columns.Add(column, typeof(double));
            table.Rows.Add("1", "-1", "", 100d, 0d, 0d, 0d, 0d);
            table.Rows.Add("1", "4", "SK-001", 0d, 50d, 20d, 0d, 0d);
            var result = new ArApAuditAccountDetailDataProvider(new ArApAuditAccountDetailPageParam()).GetDataTableTB(table);
            Assert.Equal(130d, result.Rows[1]["qmtotal"]);
        }

        [Fact]
        public void TheAuditAccountSummaryFindsABillTypeListedAfterACommaAndASpace()
        {
            using var login = LoggedIn();
            // the payable list the masking checks is written "34, 6, 145, ..."
            var source = new ArApAuditAccountSummaryDetailDataProvider(new ArApAuditAccountSummaryDetailPageParam());
            Assert.True(source.IsContain("34, 6, 145, 17, 21, -10,-2", "6"));
        }
    }
}
