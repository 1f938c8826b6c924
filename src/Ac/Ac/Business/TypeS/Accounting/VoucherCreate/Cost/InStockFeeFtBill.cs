/*
 * Builds voucher rows for bills in Bill_SharedFeeIndex. Stock rows priced from detail.CostTotal in
 * Main_InOutStockTable come first, and fee rows taken from the bill's detail accounts follow. Both
 * builders turn off the same Btype, currency, Ptype and quantity checks, and only the fee rows set
 * Direction.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using SqlSugar;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Cost
{
    public class InStockFeeFtBill: BaseBill
    {
        protected override void TemplateRowSort()
        {
            // Stock rows must be added before fee rows because TemplateOrder runs its handlers in
            // the order they were added.
            TemplateOrder += ItemPtypeStockAtuoProcess;
            TemplateOrder += ItemDetailFeeProcess;
        }
        protected override void ItemPtypeStockAtuoProcess()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckBtype = false,
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false
            };
            var list = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Main_InOutStockTable");
            LineDbConfig line = new LineDbConfig()
            {
                mainTableName = "Bill_SharedFeeIndex",
                detailTableName = "Main_InOutStockTable",
                SqlText = "detail.CostTotal"
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this, config, list, line);
        }
        protected override void ItemDetailFeeProcess()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckBtype = false,
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false,
                Direction=true
            };
            // Uses the same detail-account lookup as the pay bills, but passes its result to the
            // cost variant of the fee processor.
            var list = AtypeUtilis.DetailAccountForPay(voucherInfo);
            QueryUtilis.ItemDetailFeeProcessForCost(this, config, list);
        }
    }
}
