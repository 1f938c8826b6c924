/*
 * Produces the voucher rows for this bill with two handlers on TemplateOrder. A business type row
 * reads CostTotal from Main_InOutStockTable_Subcontract. A product stock row reads CostTotal from
 * Main_InOutStockTable. Each handler collects row models through AtypeUtilis and passes them with
 * its LineConfig and LineDbConfig to QueryUtilis.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Produce
{
    public class SubcontractMaterialBill : BaseCostBill
    {
        protected override void TemplateRowSort()
        {
            // Here the business type row is registered ahead of the stock row.
            this.TemplateOrder += this.ItemIndexAtypeProcess;
            this.TemplateOrder += this.ItemPtypeStockAtuoProcess;
        }
        /// <summary>
        /// 根据属性值自动安排
        /// </summary>
        protected override void ItemIndexAtypeProcess()
        {
            var lineConfigOptions = new LineConfig(true);
            var lineModels = AtypeUtilis.IndexBusinessTypeAccount(this, null);
            // CostTotal is used unsigned and Direction is left as LineConfig(true) sets it, so
            // CostTotal 50 yields 50 on this row.
            var dbOptions = new LineDbConfig()
            {
                SqlText = " detail.CostTotal ",
                detailTableName = "Main_InOutStockTable_Subcontract"
            };
            QueryUtilis.ItemBusinessTypeProcess(this, lineConfigOptions, lineModels, dbOptions);
        }
        /// <summary>
        /// 产品仓库自动科目
        /// </summary>
        protected override void ItemPtypeStockAtuoProcess()
        {
            var lineConfigOptions = new LineConfig(true);
            // This row sets Direction to true and negates CostTotal, so the same CostTotal 50
            // yields -50 here.
            lineConfigOptions.Direction = true;
            var lineModels = AtypeUtilis.PtypeStockAtuo(this, null, "Main_InOutStockTable");
            var dbOptions = new LineDbConfig()
            {
                SqlText = " -detail.CostTotal ",
                detailTableName = "Main_InOutStockTable"
            };

            QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, lineConfigOptions, lineModels, dbOptions);
        }
    }
}
