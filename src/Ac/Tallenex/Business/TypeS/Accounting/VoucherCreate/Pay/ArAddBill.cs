/*
 * Adds two handlers to TemplateOrder: a 1122 line summed by LineProcessByTotal, then a 6301 line
 * summed by LineProcessByTotalMoney. Both have product and quantity checks turned off.
 */
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay
{
    /// <summary>
    /// 应收增项
    /// </summary>
    public class ArAddBill : ArApBaseBIll
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemIndexBtypeProcess;
            TemplateOrder += ItemManuaSelectionProcess1;
        }
        /// <summary>
        /// 抛营业收入
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            conf.Direction = true;
            LineProcessByTotalMoney(conf, "6301");
        }
        protected override void ItemIndexBtypeProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            // The amount comes from detail-line totals. The index table is joined only when a
            // main-table dimension or currency is grouped.
            LineProcessByTotal(conf, "1122");
        }
    }
}
