/*
 * Builds voucher rows for a cost-price bill by adding two row builders to the base class's
 * template order. The first builds stock rows automatically from the Main_InOutStockTable detail;
 * the second builds a row for account code 1407. Both turn off business-party and currency checks,
 * take their amount from the detail CostTotal column and hand the querying to QueryUtilis.
 */
using System.Diagnostics.CodeAnalysis;
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using SqlSugar;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Cost
{
    public class CostPriceBill : BaseCostBill
    {
        protected override void TemplateRowSort()
        {
            // Delegates run in the order they are added, so the automatic stock rows come before
            // the 1407 row.
            TemplateOrder += ItemPtypeStockAtuoProcess;
            TemplateOrder += ItemManuaSelectionProcess1; //科目2
        }


        /// <summary>
        /// 库存自动根据类型、产品
        /// </summary>
        protected override void ItemPtypeStockAtuoProcess()
        {
            var lineConfig = new LineConfig(true);
            lineConfig.CheckBtype = false;
            lineConfig.ValidCurrency = false;

            var lineConfigDataList =
                AtypeUtilis.PtypeStockAtuo(
                    this,
                    null,
                    "Main_InOutStockTable");

            // This names the same detail table as the PtypeStockAtuo call above, so the amounts
            // and the row data come from one table.
            var lineDbConfig = new LineDbConfig()
            {
                SqlText =
                    $" detail.CostTotal ",
                detailTableName = "Main_InOutStockTable"
            };

            QueryUtilis.ItemPtypeStockAtuoProcess(
                this,
                1,
                lineConfig,
                lineConfigDataList,
                lineDbConfig);
        }


        /// <summary>
        /// 科目表2-级次1-科目1407存货-存在自动跳转
        /// </summary>
        protected override void ItemManuaSelectionProcess1() //科目2
        {
            var lineConfig = new LineConfig(true);
            lineConfig.CheckBtype = false;
            lineConfig.ValidCurrency = false;
            // Only this row sets Direction; the stock rows above leave it at the LineConfig
            // default.
            lineConfig.Direction = true;

            var lineDbConfig = new LineDbConfig()
            {
                UserCode = "1407",
                SqlText = $"detail.CostTotal"
            };

            QueryUtilis.ProcessForTowTable(
                this,
                lineConfig,
                lineDbConfig);
        }
    }
}
