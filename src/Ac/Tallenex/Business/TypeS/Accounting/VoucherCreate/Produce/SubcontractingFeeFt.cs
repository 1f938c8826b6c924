/*
 * Books an allocation in two steps. First come product stock lines costed from detail.CostTotal,
 * with Main_InOutStockTable as the detail table and Bill_SubcontractShareFeeIndex as the main
 * table. Then come fee lines for the accounts AtypeUtilis.DetailAccountForPay returns. Both steps
 * turn off business-unit, currency, product and quantity checks, and only the fee lines set
 * Direction to true.
 */
using System.Collections.Generic;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce
{
    /// <summary>
    /// 委外加工运费分摊
    /// </summary>
    public class SubcontractingFeeFt : BaseBill
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemPtypeStockAtuoProcess;
            TemplateOrder += ItemFeeAutoProcess;
        }
        /// <summary>
        /// 产品相关科目
        /// </summary>
        protected override void ItemPtypeStockAtuoProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckBtype = false;
            conf.ValidCurrency = false;
            conf.CheckPtype = false;
            conf.ValidQty = false;
            // The stock accounts are looked up from Main_InOutStockTable, the same table that
            // LineDbConfig names below as the detail table.
            List<AtypePtypeAtuo> aList = AtypeUtilis.PtypeStockAtuo(voucherInfo, "Main_InOutStockTable");
            LineDbConfig db = new LineDbConfig()
            {
                mainTableName = "Bill_SubcontractShareFeeIndex",
                detailTableName = "Main_InOutStockTable",
                SqlText = "detail.CostTotal"
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this, conf, aList, db);
        }
        /// <summary>
        /// 分摊费用 
        /// </summary>
        protected override void ItemFeeAutoProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckBtype = false;
            conf.ValidCurrency = false;
            conf.CheckPtype = false;
            conf.ValidQty = false;
            conf.Direction = true;
            // These accounts come from the same helper that the prepayment bills use, but they are
            // costed through ItemDetailFeeProcessForCost.
            List<LineConfig> aList = AtypeUtilis.DetailAccountForPay(voucherInfo);
            QueryUtilis.ItemDetailFeeProcessForCost(this, conf, aList);
        }
    }
}
