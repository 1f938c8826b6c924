/*
 * Builds the voucher rows for bills in Bill_AdjustPriceIndex by adding two row builders to
 * TemplateOrder. The first takes stock entries from Main_InOutStockTable, and the second adds a
 * row under UserCode 1407 that joins the same two tables. Both builders take their amount from
 * detail.CostTotal, and both turn off the Ptype and quantity checks.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Cost
{
    public class CostPriceBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            // The handlers run in the order they are added, so the automatic stock rows are built
            // before the UserCode 1407 row.
            TemplateOrder += ItemPtypeStockAtuoProcess;
            TemplateOrder += ItemManuaSelectionProcess1;
        }
        protected override void ItemPtypeStockAtuoProcess()
        {
            //说明：凭证的造单，物料是实值，可自动提取
            LineConfig config = new LineConfig(true) {
                CheckBtype= false,
                ValidCurrency=false,
                CheckPtype = false,
                ValidQty = false
            };
            // Gathers the stock entries for the bills in voucherInfo, and the shared helper then
            // prices each one from detail.CostTotal.
            var list = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Main_InOutStockTable");
            LineDbConfig line = new LineDbConfig()
            {
                mainTableName = "Bill_AdjustPriceIndex",
                detailTableName = "Main_InOutStockTable",
                SqlText = "detail.CostTotal"
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this, config, list, line);
        }
        protected override void ItemManuaSelectionProcess1()
        {
            // Only Direction differs from the stock rows here, since this builder leaves the Btype
            // and currency checks on.
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction=true
            };
            LineDbConfig line = new LineDbConfig()
            {
                UserCode = "1407",
                mainTableName = "Bill_AdjustPriceIndex",
                detailTableName = "Main_InOutStockTable",
                SqlText = "detail.CostTotal"
            };
            QueryUtilis.ProcessForTowTable(this,config,line,null);
        }
    }
}
