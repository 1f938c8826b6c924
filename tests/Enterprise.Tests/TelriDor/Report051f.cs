using System;
using System.Data;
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
using HashObject = Galbenia.Web.Script.HashObject;
using SummaryItemCollection = Galbenia.Web.Script.SummaryItemCollection;

namespace Enterprise.Tests.TelriDorReports
{
    /// <summary>
    /// The sale and stock check reports (051 Sale, StockCheck), behind the login: a page's web method and the reports'
    /// queries with the filters their pages post, up to the account database (nothing listens there: the connection
    /// error counts as reached). BasicConfigBoot boots the basic configuration module, not the report module.
    /// </summary>
    [Collection("ContentRoot")]
    public class Report051fTests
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
    }
}
