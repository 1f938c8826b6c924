/*
 * Sets up the voucher rows for the fee-sharing bill. TemplateRowSort registers a stock row and
 * then a fee row on TemplateOrder. Each row method fills a LineConfig and fetches its account list
 * from AtypeUtilis, then hands both, with this bill, to a QueryUtilis routine.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce
{
    /// <summary>
    /// 自制费用分摊单
    /// </summary>
    public class ProduceFeeFtBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //档案核算科目
            TemplateOrder += ItemPtypeStockAtuoProcess;
            TemplateOrder += ItemFeeAutoProcess;

        }

        protected override void ItemPtypeStockAtuoProcess()
        {
            var configModel = new LineConfig(true)
            {
                CheckBtype = false,
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false
            };

            // The stock accounts are looked up against Main_InOutStockTable, the same table the
            // query below reads detail.CostTotal from; no NSqlText is set for this row.
            var atypeStockList = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Main_InOutStockTable");

            var dbModel = new LineDbConfig
            {
                mainTableName = "Bill_SelfMadeShareFeeIndex",
                detailTableName = "Main_InOutStockTable",
                SqlText = "detail.CostTotal"
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this, configModel, atypeStockList,dbModel);
        }

        protected override void ItemFeeAutoProcess()
        {
            var configModel = new LineConfig(true)
            {
                CheckBtype = false,
                ValidCurrency=false,
                CheckPtype=false,
                ValidQty=false,
                Direction = true
            };

            // Both extra arguments are null, and only this fee row sets Direction.
            var detailFeeList = AtypeUtilis.DetailAccountForPay(voucherInfo,null,null);

            QueryUtilis.ItemDetailFeeProcessForCost(this, configModel, detailFeeList);
        }


    }
}
