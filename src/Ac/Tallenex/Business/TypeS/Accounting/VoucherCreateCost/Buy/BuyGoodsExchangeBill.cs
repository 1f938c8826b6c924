/*
 * Produces the cost voucher rows for this bill through two handlers chained onto TemplateOrder.
 * Each handler fills a LineConfig and a LineDbConfig carrying a SQL amount. The product handler
 * also asks AtypeUtilis for row models. Each handler then passes its settings to QueryUtilis,
 * which builds the rows.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Buy
{
    public class BuyGoodsExchangeBill : BaseCostBill
    {
        protected override void TemplateRowSort()
        {
            // Added first, so the row for user code 1407 is registered ahead of the product row.
            this.TemplateOrder += this.ItemManuaSelectionProcess1;
            this.TemplateOrder += this.ItemPtypeCostAutoProcess;
        }
        #region 自动科目 ItemManuaSelectionProcess1
        protected override void ItemManuaSelectionProcess1()
        {
            var lineConfigOptions = new LineConfig(true);
            var dbOptions = new LineDbConfig()
            {
                UserCode = "1407",
                // BalanceDirection逻辑反了，所以SQL要用负看来
                SqlText = "(-detail.DiscountTotal)-(-detail.CostTotal)"//利用借贷抵消原理
            };
            QueryUtilis.ProcessForTowTable(this, lineConfigOptions, dbOptions);
        }
        /// <summary>
        /// 产品自动科目取值
        /// </summary>
        protected override void ItemPtypeCostAutoProcess()
        {
            var lineConfigOptions = new LineConfig(true);
            lineConfigOptions.Direction = true;
            // Row models come from PtypeCostAuto with both optional arguments null. The amount
            // expression matches the 1407 row.
            var lineModels = AtypeUtilis.PtypeCostAuto(this, null, null);
            var dbOptions = new LineDbConfig()
            {
                SqlText = " (-detail.DiscountTotal)-(-detail.CostTotal) "//利用借贷抵消原理
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this, 2, lineConfigOptions, lineModels, dbOptions);
        }
        #endregion
    }
}
