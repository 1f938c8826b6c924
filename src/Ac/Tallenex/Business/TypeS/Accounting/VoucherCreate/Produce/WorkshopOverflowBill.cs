/*
 * Registers a 500101 line and then business-type account lines. Both read detail.CostTotal, with
 * Main_InOutStockTable_WorkShop as the detail table and Bill_SelfMadeStockIndex as the main table.
 * Business unit and currency are turned off for both, and only the second sets Direction to true.
 */
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce
{
    /// <summary>
    /// 制造费用溢缴
    /// </summary>
    public class WorkshopOverflowBill : BaseBill
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemManuaSelectionProcess1;
            TemplateOrder += ItemIndexAtypeProcess;
        }
        /// <summary>
        /// 生产成本
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckBtype = false;
            conf.ValidCurrency = false;
            LineDbConfig pd = new LineDbConfig()
            {
                UserCode = "500101",
                mainTableName = "Bill_SelfMadeStockIndex",
                detailTableName = "Main_InOutStockTable_WorkShop",
                SqlText = $"detail.CostTotal"
            };
            // Uses the two-table helper because the amount, detail.CostTotal, sits on the detail
            // table.
            QueryUtilis.ProcessForTowTable(this, conf, pd);
        }
        protected override void ItemIndexAtypeProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckBtype = false;
            conf.ValidCurrency = false;
            conf.Direction = true;
            // The accounts for these lines come from IndexBusinessTypeAccount for this voucher.
            // They are filled with the same cost expression and tables as the 500101 line.
            var bList = AtypeUtilis.IndexBusinessTypeAccount(voucherInfo);
            LineDbConfig pd = new LineDbConfig()
            {
                mainTableName = "Bill_SelfMadeStockIndex",
                detailTableName = "Main_InOutStockTable_WorkShop",
                SqlText = $"detail.CostTotal"
            };
            QueryUtilis.ItemBusinessTypeAtuoProcess(this, conf, bList, pd);
        }
    }
}
