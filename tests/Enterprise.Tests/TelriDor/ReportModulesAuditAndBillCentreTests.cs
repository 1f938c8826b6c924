using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TelriDor.Web.ReportModules.Audit.BillAuditList;
using TelriDor.Web.ReportModules.BillCenter;
using TelriDor.Web.ReportModules.BillCenter.BillIndexDayReport;
using TelriDor.Web.ReportModules.BillCenter.BusinessProcess;
using TelriDor.Web.ReportModules.BillCodeSeed;
using TelriDor.Web.ReportModules.Common.Dtos;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// The audit and bill centre reports of 051 (the bill audit list, the business process, the bill index day
    /// report, the bill code seed log, the bill copy service): each report's query with the filters its page posts and a bill's copy to the drafts, behind the login, up to
    /// the account database; then the rules the reports add (the first load without a query, the bill type lists
    /// matched by whole items).
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class ReportModulesAuditAndBillCentreTests
    {
        [Fact]
        public void TheBusinessProcessReportsQueryWithItsFiltersReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            // the page posts its filters; Web_QueryBusinessProcess runs once it is no longer the first load
            var source = new BusinessProcessDataProvider(new BusinessProcessPageParam { IsFirst = false, BillType = "11,34", StartDate = "2026-01-01", EndDate = "2026-01-31", MinTotal = 10 });
            Assert.ThrowsAny<SqlException>(() => source.QueryData);
        }

        [Fact]
        public void TheBusinessProcessReportsFirstLoadOpensEmptyWithoutTheDatabase()
        {
            using var login = LoggedIn();
            var table = new BusinessProcessDataProvider(new BusinessProcessPageParam { IsFirst = true }).QueryData;
            Assert.Equal(0, table.Rows.Count);
        }

        [Fact]
        public void TheAuditListDayReportAndSeedLogQueriesReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            // Web_QueryBillAuditList, with the dates and bill type the audit list page posts
            var audit = new BillAuditListDataProvider(new BillAuditListPageParam { StartDate = "2026-01-01", EndDate = "2026-01-31", BillType = "11" });
            // the list opens without a query (its first-load skip), the search after it runs the procedure
            Assert.Equal(0, audit.GetDataTable(0, 20).Rows.Count);
            Assert.ThrowsAny<SqlException>(() => audit.GetItemList(0, 20));
            Assert.ThrowsAny<SqlException>(() => new BillIndexDayReportDataProvider(new BillIndexDayReportPageParam()).GetItemList(0, 20));
            var seeds = new BillCodeSeedLog.BillCodeSeedLogDataProvider(new BillCodeSeedLogPageParam { StartDate = "2026-01-01", EndDate = "2026-01-31" });
            Assert.ThrowsAny<SqlException>(() => seeds.QueryData);
        }

        [Fact]
        public void ABatchOverTheDraftCopyLimitIsRefusedWholeWithoutTheDatabase()
        {
            using var login = LoggedIn();
            // the user settings are off here, so the draft copy limit is 0: the one bill posted is over it
            var bills = new List<BillTypeIdDto> { new BillTypeIdDto { BillNumberId = 9, BillType = 11, BillCode = "XS-001" } };
            var result = Assert.Single(new BillCopyService().doCopyBill(bills, false, 1));
            Assert.False(result.Result);
        }

        [Fact]
        public void ARestrictedBillTypeListMatchesWholeItemsOnly()
        {
            using var login = LoggedIn();
            var source = new BusinessProcessDataProvider(new BusinessProcessPageParam());
            // the cost price list holds 34, not 3: a sale (11) beside a purchase (34) is restricted, 1 alone is not
            Assert.True(source.IsContain("34,6,145,17", "11,34"));
            Assert.False(source.IsContain("34,6,145,17", "3,4"));
            Assert.False(source.IsContain("34,6,145,17", ""));
        }
    }
}
