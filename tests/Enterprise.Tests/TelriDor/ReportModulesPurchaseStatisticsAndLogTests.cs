/*
 * Runs the purchase and log report classes under a BasicConfigBoot login, where the account's
 * database cannot be reached. The tests check how each report reacts. The purchase detail count
 * surfaces a SqlException, and the delete actions report failure through their return values. The
 * log pages keep the filters set on them, the delete-log power maps to a limit, the purchase
 * totals add fee items, and an empty generation request fails.
 */
using System;
using System.Data.SqlClient;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.ReportModules.Buy.BuyCount.Detail;
using TelriDor.Web.ReportModules.EventLog;
using Enterprise.Tests.TelriDorBasicConfig;
using Xunit;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// 051's purchase statistics and event log reports, behind the login. BasicConfigBoot boots the basic
    /// configuration module, not ReportModule; the report classes share the ERP's one assembly.
    /// </summary>
    [Collection("ContentRoot")]
    public class ReportModulesPurchaseStatisticsAndLogTests
    {
        [Fact]
        public void ThePurchaseDetailReportAsksTheAccountDatabaseWithThePostedFilters()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // the filters the purchase detail page posts: by product, one month
                var source = new StatTypeBuyDetailBaseDataProvider(new StatTypeBuyDetailBasePageParam { InputType = "G", StartDate = "2024-01-01", EndDate = "2024-01-31" });
                // Clears the cached result so the count goes to the database.
                source.InvalidateCache();
                var ex = Record.Exception(() => source.GetItemCount());
                // The SqlException may arrive wrapped, in which case its base exception is
                // checked; no exception at all leaves null and fails the check.
                Assert.IsType<SqlException>(ex is SqlException ? ex : ex?.GetBaseException());
            }
        }

        [Fact]
        public void TheBillDeleteLogPageReportsFalseWhenTheDatabaseCannotBeReached()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // Both deletes absorb the connection failure: Delete returns false and DeleteLog
                // returns -1.
                Assert.False(new BillDelLog().Delete("1,2"));
                Assert.Equal(-1, new global::TelriDor.Web.ReportModules.EventLog.EventLog().DeleteLog(new EventLogPageParam { StartDate = "2024-01-01", EndDate = "2024-01-31" }));
            }
        }

        [Fact]
        public void TheLogPagesSearchTheDatesAndFiltersTheUserPosts()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // each log page opens on its own parameters, then the user searches one month
                var deletes = new BillDelLogDataProvider(new BillDelParam());
                // The provider starts from empty parameters; SetQueryParams replaces them, and
                // GetQueryParams must give back the posted dates.
                deletes.SetQueryParams(new BillDelParam { StartDate = "2024-01-01", EndDate = "2024-01-31" });
                var deleted = (BillDelParam)deletes.GetQueryParams();
                Assert.Equal(("2024-01-01", "2024-01-31"), (deleted.StartDate, deleted.EndDate));
                var events = new EventLogDataProvider(new EventLogPageParam());
                events.SetQueryParams(new EventLogPageParam { StartDate = "2024-01-01", EndDate = "2024-01-31" });
                var evented = (EventLogPageParam)events.GetQueryParams();
                Assert.Equal(("2024-01-01", "2024-01-31"), (evented.StartDate, evented.EndDate));
                // the formula log also filters by the design caption and the field name
                var formulas = new FormulaLogDataProvider(new FormulaLogPageParam());
                // The formula log carries two more filters, which are kept alongside the dates.
                formulas.SetQueryParams(new FormulaLogPageParam { StartDate = "2024-01-01", EndDate = "2024-01-31", DesignCaption = "销售单", DatafieldName = "qty" });
                var formulaed = (FormulaLogPageParam)formulas.GetQueryParams();
                Assert.Equal(("2024-01-01", "2024-01-31", "销售单", "qty"), (formulaed.StartDate, formulaed.EndDate, formulaed.DesignCaption, formulaed.DatafieldName));
            }
        }

        [Fact]
        public void OnlyTheDeletePowerOfTheBillDeleteLogIsTheOperatorsLimit()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var validator = new BillDelLimitValidator();
                // Invoke returns an object: true for seeing the page, which needs no limit, and
                // the limit constant for deleting.
                Assert.True(validator.Invoke(new DefaultLimitData { LimitEnum = BillDelLogPagePowerItem.SeePage }));
                Assert.Equal(LimitSetting.LIMIT_DELETE_BILLLOG, validator.Invoke(new DefaultLimitData { LimitEnum = BillDelLogPagePowerItem.Delete }));
            }
        }

        [Fact]
        public void TheFeeColumnsOfThePurchaseDetailTotalsPairNamesWithValuesAndAddTheirSum()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var source = new StatTypeBuyDetailBaseDataProvider(new StatTypeBuyDetailBasePageParam { InputType = "B" });
                var sum = new HashObject();
                // Every figure the totals read is present, each with the value 1.
                foreach (var key in new[] { "qty", "munitqty", "total", "ntotal", "discounttotal", "ndiscounttotal", "taxtotal", "ntaxtotal", "discountge", "ndiscountge", "taxge", "ntaxge" })
                    sum.Add(key, 1m);
                sum.Add("sumnamestr", "运费,杂费");
                // Names and totals are comma lists paired by position: the first fee is 1.5 and
                // the second is 2.
                sum.Add("sumtotalstr", "1.5,2");
                var items = new SummaryItemCollection();
                source.AddSummaryItems(items, sum);
                Assert.Equal("1.5", items.Find(i => i.DataField == "运费").Value);
                // The fee sum 1.5 + 2 = 3.5 is added as a decimal under its own item, while each
                // fee keeps its text value.
                Assert.Equal(3.5m, items.Find(i => i.DataField == "费用合计").Value);
                // No nqty item is produced from this sum.
                Assert.DoesNotContain(items, i => i.DataField == "nqty");
            }
        }

        [Fact]
        public void GeneratingQcBillsFromTheSendListWithNothingPickedIsRefused()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var result = new global::TelriDor.Web.ReportModules.Buy.BuyPQSendList.BuyPQSendList().GenerateBuyQCBill(null);
                // A null selection yields one result with status Fail instead of an exception.
                Assert.Equal(GenBillOutputStatus.Fail, Assert.Single(result).Result);
            }
        }
    }
}
