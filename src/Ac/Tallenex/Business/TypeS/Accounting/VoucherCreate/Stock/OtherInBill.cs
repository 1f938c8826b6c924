/*
 * Sets up two voucher rows for the other-inbound bill, both against Bill_StockIndex with
 * ValidCurrency off and no NSqlText. The first is a stock row over Bill_OtherInOutBill lines using
 * detail.Total. The second is a header row on main.TotalMoney whose accounts come from
 * IndexInOrOurtStouckAccount.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Stock
{
    /// <summary>
    /// 其他入库单
    /// </summary>
    public class OtherInBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //明细核算科目行
            TemplateOrder += ItemPtypeStockAtuoProcess;
            //单据科目
            TemplateOrder += ItemIndexAtypeProcess;
        }

        protected override void ItemPtypeStockAtuoProcess()
        {
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false
            };

            var atypeStockList = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Bill_OtherInOutBill");

            var dbModel = new LineDbConfig()
            {
                mainTableName = "Bill_StockIndex",
                detailTableName = "Bill_OtherInOutBill",
                SqlText = "detail.Total"
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this, configModel, atypeStockList, dbModel);
        }

        protected override void ItemIndexAtypeProcess()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };

            // This row's LineDbConfig names no detail table, so its amount is the header's
            // main.TotalMoney. Only this row sets Direction and switches CheckPtype and ValidQty
            // off.
            var atypeStockList = AtypeUtilis.IndexInOrOurtStouckAccount(voucherInfo);

            var dbModel = new LineDbConfig()
            {
                mainTableName = "Bill_StockIndex",
                SqlText = "main.TotalMoney"
            };
            QueryUtilis.ItemStockAtuoProcess(this, configModel, atypeStockList, dbModel);
        }

    }
}
