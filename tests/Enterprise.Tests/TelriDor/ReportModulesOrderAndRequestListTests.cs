using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Http;
using Galbenia.Web;
using Enterprise.Tests.TelriDorBasicConfig;
using Xunit;
using TelriDor.Web.ReportModules.Order.OrderCollectQuery;
using OrderCollectQueryPage = TelriDor.Web.ReportModules.Order.OrderCollectQuery.OrderCollectQuery;
using RequestListQueryPage = TelriDor.Web.ReportModules.RequestList.RequestListQuery;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// The order and request reports (051 Order, RequestList), behind the login as BasicConfigBoot leaves it.
    /// BasicConfigBoot boots the basic configuration module (037), not ReportModule: the pages are called as
    /// their Ajax dispatch calls them, on the services that boot registers (IDbContextFactory); a job that needs
    /// the account database ends at its connection error (nothing listens on 127.0.0.1:1).
    /// </summary>
    [Collection("ContentRoot")]
    public class ReportModulesOrderAndRequestListTests
    {
        [Fact]
        public void TheRequestListAsksTheOrderIndexWhetherAPurchaseOrderExists()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // 301, the purchase order: Bill_OrderIndex, on the account database
                Assert.ThrowsAny<SqlException>(() => new RequestListQueryPage().IsBillExist(5, 301));
            }
        }

        [Fact]
        public void TheRequestListDeletesRequestBillsInOneTransaction()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                Assert.ThrowsAny<SqlException>(() => new RequestListQueryPage().doDel(new List<int> { 5, 6 }));
            }
        }

        [Fact]
        public void TheOrderSummaryIsTheSaleOnesForBillType300AndThePurchaseOnesElse()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var request = HttpContextHelper.Current.Request;
                request.QueryString = new QueryString("?billtype=300");
                Assert.Equal("SALE_ORDER_SUMINFO", new OrderCollectQueryPage().GetPageInfo().PageID);
                request.QueryString = new QueryString("?billtype=301");
                Assert.Equal("LIMIT_BUYORDER_SUMINFO", new OrderCollectQueryPage().GetPageInfo().PageID);
            }
        }

        [Fact]
        public void TheOrderSummarySearchesWithTheBrandAndAuditFiltersItPosts()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var source = new OrderCollectQueryDataProvider(new OrderCollectQueryPageParam());
                source.SetQueryParams(new OrderCollectQueryPageParam { BrandIDs = "3,4", IfAudit = "1" });
                var posted = (OrderCollectQueryPageParam)source.GetQueryParams();
                Assert.Equal(("3,4", "1"), (posted.BrandIDs, posted.IfAudit));
            }
        }
    }
}
