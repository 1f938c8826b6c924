/*
 * Builds the cost voucher rows for this bill by registering two row handlers on TemplateOrder.
 * Each handler builds a LineConfig and a LineDbConfig holding a SQL amount expression, and the
 * second also gets row models from AtypeUtilis; each then passes these to QueryUtilis to produce
 * the rows.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Buy
{
    public class BuyBackBill : BaseCostBill
    {
        protected override void TemplateRowSort()
        {
            // Handlers on TemplateOrder are added in this order, so the fixed-code 1407 row is
            // registered before the product cost row.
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
            var lineModels = AtypeUtilis.PtypeCostAuto(this, null, null);
            var dbOptions = new LineDbConfig()
            {
                SqlText = " (-detail.DiscountTotal)-(-detail.CostTotal) "//利用借贷抵消原理
            };
            // This row uses the same amount expression as the 1407 row, with Direction set to true
            // and the value 2 passed to QueryUtilis.
            QueryUtilis.ItemPtypeStockAtuoProcess(this, 2, lineConfigOptions, lineModels, dbOptions);
        }
        #endregion
    }
}
