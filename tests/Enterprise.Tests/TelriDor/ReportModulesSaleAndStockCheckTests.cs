using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using TelriDor.Web.Core.DataProviderQuery;
using Enterprise.Tests.TelriDorBasicConfig;
using Xunit;
using SimplePromoPricePage = TelriDor.Web.ReportModules.Sale.SimplePromoPrice.SimplePromoPrice;
using SimplePromoPriceDataProvider = TelriDor.Web.ReportModules.Sale.SimplePromoPrice.SimplePromoPriceDataProvider;
using SimplePromoPricePagaParams = TelriDor.Web.ReportModules.Sale.SimplePromoPrice.SimplePromoPricePagaParams;
using PromoRuleDataProvider = TelriDor.Web.ReportModules.Sale.PromoRule.PromoRuleDataProvider;
using PromoRulePageParam = TelriDor.Web.ReportModules.Sale.PromoRule.PromoRulePageParam;
using StockCheckDataProvider = TelriDor.Web.ReportModules.StockCheck.StockCheck.StockCheckDataProvider;
using StockCheckPageParam = TelriDor.Web.ReportModules.StockCheck.StockCheck.StockCheckPageParam;
using VipSaleQueryDataProvider = TelriDor.Web.ReportModules.VIP.VipSaleQuery.VipSaleQueryDataProvider;
using VipSaleQueryPageParams = TelriDor.Web.ReportModules.VIP.VipSaleQuery.VipSaleQueryPageParams;
using SaleCostFyDetailDataProvider = TelriDor.Web.ReportModules.Sale.SaleCostAnalysis.SaleCostFyDetailDataProvider;
using SaleCostFyDetailPageParams = TelriDor.Web.ReportModules.Sale.SaleCostAnalysis.SaleCostFyDetailPageParams;
using SaleTypeGatherDetailBaseDataProvider = TelriDor.Web.ReportModules.Sale.SaleTypeGatherDetailBase.SaleTypeGatherDetailBaseDataProvider;
using SaleTypeGatherDetailBasePagaParams = TelriDor.Web.ReportModules.Sale.SaleTypeGatherDetailBase.SaleTypeGatherDetailBasePagaParams;
using SaleOrderNotCompleteQueryPage = TelriDor.Web.ReportModules.Sale.SaleOrderNotCompleteQuery.SaleOrderNotCompleteQuery;
using ColumnExpandInfoList = Galbenia.Web.Script.ColumnExpandInfoList;
using HashObject = Galbenia.Web.Script.HashObject;
using SummaryItemCollection = Galbenia.Web.Script.SummaryItemCollection;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// The sale and stock check reports (051 Sale, StockCheck), behind the login: a page's web method and the reports'
    /// queries with the filters their pages post, up to the account database (nothing listens there: the connection
    /// error counts as reached); then the rules they add in memory (the expense shares, the fee columns) and the
    /// order-to-bill right. BasicConfigBoot boots the basic configuration module, not the report module.
    /// </summary>
    [Collection("ContentRoot")]
    public class ReportModulesSaleAndStockCheckTests
    {
        private static void AssertReached(Action job)
        {
            var error = Record.Exception(job);
            // a missing registration or a null reference before the database fails here with its own message
            Assert.True(error is SqlException || error?.InnerException is SqlException, error?.ToString() ?? "no query was sent");
        }

        [Fact]
        public void TheSpecialPricePageDeletesARowInTheAccountDatabase()
        {
            using (BasicConfigBoot.LoggedIn())
                AssertReached(() => new SimplePromoPricePage().DelRecord(new SimplePromoPricePagaParams { PromoteId = "9", UId = "1" }));
        }

        [Fact]
        public void TheSpecialPriceReportRunsItsProcedureWithOpenDates()
        {
            using (BasicConfigBoot.LoggedIn())
                AssertReached(() => { var rows = new SimplePromoPriceDataProvider(new SimplePromoPricePagaParams { PId = "00001", StartDate = "", EndDate = null }).QueryData; });
        }

        [Fact]
        public void ThePromotionRuleReportReadsItsProcedure()
        {
            using (BasicConfigBoot.LoggedIn())
                AssertReached(() => { var rows = new PromoRuleDataProvider(new PromoRulePageParam { BillCode = "CX-1" }).QueryData; });
        }

        [Fact]
        public void TheStockCheckReportQueriesTheAccountDatabase()
        {
            using (BasicConfigBoot.LoggedIn())
                AssertReached(() => { var rows = new StockCheckDataProvider(new StockCheckPageParam()).QueryData; });
        }

        [Fact]
        public void TheVipSaleReportAddsNoTotalRowWhenItsQueryFoundNothing()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var items = new SummaryItemCollection();
                new VipSaleQueryDataProvider(new VipSaleQueryPageParams()).AddSummaryItems(items, new HashObject());
                Assert.Empty(items);
            }
        }

        [Fact]
        public void TheExpenseShareDetailGivesEachDocumentsLastLineTheRestOfItsFee()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // two documents in one result, each sharing its fee over its lines by line amount: a third of 1 is cut at
                // 28 digits, so the last line takes the rest
                var table = new DataTable();
                table.Columns.Add("billcode");
                table.Columns.Add("fyje", typeof(decimal));
                table.Columns.Add("ftfytotal", typeof(decimal));
                table.Columns.Add("fydtotal", typeof(decimal));
                for (int i = 0; i < 3; i++) table.Rows.Add("FY-1", 1m, 1m, 3m);
                for (int i = 0; i < 2; i++) table.Rows.Add("FY-2", 1m, 10m, 2m);
                var rows = new SaleCostFyDetailDataProvider(new SaleCostFyDetailPageParams()).dealTable(table).Select();
                Assert.Equal(1m, rows.Where(r => (string)r["billcode"] == "FY-1").Sum(r => (decimal)r["sharetotal"]));
                Assert.Equal(10m, rows.Where(r => (string)r["billcode"] == "FY-2").Sum(r => (decimal)r["sharetotal"]));
            }
        }

        [Fact]
        public void TheSaleSummaryExpandsNoFeeColumnsBeforeAQueryHasNamedThem()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var columns = new ColumnExpandInfoList();
                new SaleTypeGatherDetailBaseDataProvider(new SaleTypeGatherDetailBasePagaParams()).ExpandColumns(columns);
                Assert.Empty(Assert.Single(columns).Captions);
            }
        }

        [Fact]
        public void TheOpenSaleOrdersMakeNoOutboundBillForAUserWithoutThatRight()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // the account database gives this user no rights: refused before the database
                var result = Assert.Single(new SaleOrderNotCompleteQueryPage().OrderToBill(new List<int> { 12, 15 }, false, false, 0));
                Assert.Contains("没有权限", result.data);
            }
        }
    }
}
