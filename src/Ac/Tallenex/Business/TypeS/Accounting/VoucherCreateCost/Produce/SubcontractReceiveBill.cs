/*
 * Builds the voucher rows for this bill from three handlers chained onto TemplateOrder. The
 * product stock row reads CostTotal from Main_InOutStockTable. The business type row reads the
 * negated CostTotal from Main_InOutStockTable_Subcontract. The third row takes TotalFee from
 * Bill_SubcontractReceiveBill_Product under user code 140802. Each handler builds its LineConfig
 * and LineDbConfig and passes them, with any row models from AtypeUtilis, to QueryUtilis.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Produce
{
    public class SubcontractReceiveBill : BaseCostBill
    {
        protected override void TemplateRowSort()
        {
            // The handlers are registered in this order: stock row, then business type row, then
            // the 140802 fee row.
            this.TemplateOrder += this.ItemPtypeStockAtuoProcess;
            this.TemplateOrder += this.ItemIndexAtypeProcess;
            this.TemplateOrder += this.ItemManuaSelectionProcess1;
        }
        /// <summary>
        /// 产品仓库自动科目
        /// </summary>
        protected override void ItemPtypeStockAtuoProcess()
        {
            var lineConfigOptions = new LineConfig(true);
            var lineModels = AtypeUtilis.PtypeStockAtuo(this, null, "Main_InOutStockTable");
            // CostTotal is used unsigned here, while the business type row negates it; CostTotal
            // 200 gives 200 here and -200 there.
            var dbOptions = new LineDbConfig()
            {
                SqlText = " detail.CostTotal ",
                detailTableName = "Main_InOutStockTable"
            };

            QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, lineConfigOptions, lineModels, dbOptions);
        }
        /// <summary>
        /// 根据属性值自动安排
        /// </summary>
        protected override void ItemIndexAtypeProcess()
        {
            var lineConfigOptions = new LineConfig(true);
            // Direction is set to true here but not on the stock row.
            lineConfigOptions.Direction = true;
            var lineModels = AtypeUtilis.IndexBusinessTypeAccount(this, null);
            var dbOptions = new LineDbConfig()
            {
                SqlText = " -detail.CostTotal ",
                detailTableName = "Main_InOutStockTable_Subcontract"
            };
            QueryUtilis.ItemBusinessTypeProcess(this, lineConfigOptions, lineModels, dbOptions);
        }
        /// <summary>
        /// 自动科目1
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            var lineConfigOptions = new LineConfig(true);
            lineConfigOptions.Direction = true;
            // This row reads TotalFee from the product table rather than CostTotal from the stock
            // tables. Like the business type row, it sets Direction to true.
            var dbOptions = new LineDbConfig()
            {
                UserCode = "140802",
                SqlText = "detail.TotalFee",
                detailTableName = "Bill_SubcontractReceiveBill_Product"
            };

            QueryUtilis.ProcessForTowTable(this, lineConfigOptions, dbOptions);
        }
    }
}
