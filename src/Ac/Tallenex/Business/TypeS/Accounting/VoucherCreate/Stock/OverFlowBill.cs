/*
 * Sets up two voucher rows for the stock overage/loss bill, both against Bill_StockIndex with
 * ValidCurrency off. The first is a stock row over Bill_OverFlowBill detail lines using
 * detail.Total. The second is a row on fixed user code 1901 using the header's TotalMoney.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Stock
{
    /// <summary>
    /// 盘盈损
    /// </summary>
    public class OverFlowBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //明细核算科目行
            TemplateOrder += ItemPtypeStockAtuoProcess;
            //单据科目
            TemplateOrder += ItemManuaSelectionProcess1;
        }

        protected override void ItemPtypeStockAtuoProcess()
        {
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false
            };

            // Accounts are fetched for Bill_OverFlowBill, the same name as detailTableName below.
            var atypeStockList = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Bill_OverFlowBill");

            var dbModel = new LineDbConfig()
            {
                mainTableName = "Bill_StockIndex",
                detailTableName = "Bill_OverFlowBill",
                SqlText = "detail.Total"
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this, configModel, atypeStockList, dbModel);
        }

        protected override void ItemManuaSelectionProcess1()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };

            // Only SqlText is set, so this row has no NSqlText; Direction is set here but not on
            // the stock row.
            var defaultAtypeModel = new LineDefaultAtype
            {
                UserCode = "1901",
                SqlText = "main.TotalMoney"
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtypeModel, "Bill_StockIndex");
        }
    }
}
