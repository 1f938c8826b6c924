/*
 * Builds the voucher rows for this bill from two handlers on TemplateOrder. One reads CostTotal
 * from Main_InOutStockTable for the product stock rows. The other reads CostTotal from
 * Main_InOutStockTable_Subcontract for the business type rows. Each handler gathers row models
 * from AtypeUtilis and hands them to QueryUtilis together with its LineConfig and LineDbConfig.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Produce
{
    public class SubcontractMaterialBackBill : BaseCostBill
    {
        protected override void TemplateRowSort()
        {
            // The stock row is registered before the business type row, so it runs first.
            this.TemplateOrder += this.ItemPtypeStockAtuoProcess;
            this.TemplateOrder += this.ItemIndexAtypeProcess;
        }
        /// <summary>
        /// 根据属性值自动安排
        /// </summary>
        protected override void ItemIndexAtypeProcess()
        {
            var lineConfigOptions = new LineConfig(true);
            lineConfigOptions.Direction = true;//借贷方向 true借
            var lineModels = AtypeUtilis.IndexBusinessTypeAccount(this, null);
            // This row negates CostTotal, while the stock row uses it as is, so a detail with
            // CostTotal 50 yields -50 here and 50 there.
            var dbOptions = new LineDbConfig()
            {
                SqlText = " -detail.CostTotal ",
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
            // Row models are looked up against Main_InOutStockTable, the same table named in
            // detailTableName below.
            var lineModels = AtypeUtilis.PtypeStockAtuo(this, null, "Main_InOutStockTable");
            var dbOptions = new LineDbConfig()
            {
                SqlText = " detail.CostTotal ",
                detailTableName = "Main_InOutStockTable"
            };

            QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, lineConfigOptions, lineModels, dbOptions);
        }
    }
}
