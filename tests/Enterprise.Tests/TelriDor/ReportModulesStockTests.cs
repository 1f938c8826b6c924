using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Galbenia.Web.Script;
using TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalLine;
using TelriDor.Web.ReportModules.Stocks.ProduceModel;
using TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Line;
using TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Tree;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// 051's stock reports: the in/out stock total line report's query, with the filters its page posts, up to
    /// the procedure it sends; the summary row it builds from the totals; the template list's delete right. BasicConfigBoot boots the basic
    /// configuration module, not ReportModule: the provider is built as its page builds it.
    /// </summary>
    [Collection("ContentRoot")]
    public class ReportModulesStockTests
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

        [Fact]
        public void TheVirtualStockLinesFirstAuxiliaryQuantitySplitsTheBaseQuantityIntoLargeAndSmallUnits()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // a row as Gp_VirtualStockStatus_Line gives it: 25 packs in stock, 1 box = 10 packs
                var table = new DataTable();
                foreach (var name in new[] { "baseunitname", "unitname", "unit2" })
                    table.Columns.Add(name, typeof(string));
                foreach (var name in new[] { "sonnum", "unitrate", "qty", "borrowqty", "lendqty", "factqty", "rqty", "cqty", "kfhqty", "buyorderqty", "saleorderqty", "salecanqty", "virtualqty", "saleqty", "buyreferqty", "salereferqty" })
                    table.Columns.Add(name, typeof(decimal)).DefaultValue = 0m;
                var row = table.NewRow();
                row["baseunitname"] = "包";
                row["unitname"] = row["unit2"] = "箱";
                row["unitrate"] = 10m;
                row["qty"] = 25m;
                table.Rows.Add(row);

                var result = new VirtualStockStatusLineDataProvider(new VirtualStockStatusLinePageParam()).GetResultTable(table);

                Assert.Equal("2箱5包", result.Rows[0]["fzsl1"]);
            }
        }

        [Fact]
        public void SavingTheVirtualStockSaleQuantitySettingsReportsAFailedSave()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // the account database does not answer: the settings are not saved, and the page must not hear success
                var settings = new SaleQtySetParams { BillTypes = "11,45", StartDate = "2026-01-01", EndDate = "2026-01-31" };
                Assert.ThrowsAny<DbException>(() => new SaleQtySet().DoSaveConfig(settings));
            }
        }
    }
}
