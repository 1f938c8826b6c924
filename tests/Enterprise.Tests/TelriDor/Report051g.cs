using System.Collections.Generic;
using System.Data.Common;
using Galbenia.Web.Script;
using TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalLine;
using TelriDor.Web.ReportModules.Stocks.ProduceModel;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;

namespace Enterprise.Tests.TelriDorReport051g
{
    /// <summary>
    /// 051's stock reports: the in/out stock total line report's query, with the filters its page posts, up to
    /// the procedure it sends; the summary row it builds from the totals; the template list's delete right. BasicConfigBoot boots the basic
    /// configuration module, not ReportModule: the provider is built as its page builds it.
    /// </summary>
    [Collection("ContentRoot")]
    public class Report051g
    {
        [Fact]
        public void LineQueryReachesTheDatabaseWithThePostedFilters()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var filters = new InOutStockTotalLinePageParam { StartDate = "2024-01-01", EndDate = "2024-01-31", PID = 0, KID = "", unittype = 1575 };
                var provider = new InOutStockTotalLineDataProvider(filters);
                // the first load is not skipped: counting the rows runs Comm_StockChangeRepLine at once
                Assert.ThrowsAny<DbException>(() => provider.GetItemCount());
            }
        }

        [Fact]
        public void NoTotalsRowLeavesTheSummaryEmpty()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var provider = new InOutStockTotalLineDataProvider(new InOutStockTotalLinePageParam());
                var items = new SummaryItemCollection();
                provider.AddSummaryItems(items, new HashObject());
                Assert.Empty(items);
            }
        }

        [Fact]
        public void ATemplateBatchDeleteIsRefusedToAUserWithoutTheTemplateRight()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // the account database gives this user no rights: refused before any template is deleted
                var output = new ProduceModelList().BatchDeleteModel(new List<long> { 3, 4 });
                Assert.False(output.Result);
                Assert.Equal("没有模板删除权限！", output.Message);
            }
        }
    }
}
