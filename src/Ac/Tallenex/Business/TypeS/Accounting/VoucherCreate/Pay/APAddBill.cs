/*
 * Builds this bill type's voucher by adding two handlers to TemplateOrder. Each handler turns off
 * product and quantity checks on a fresh LineConfig and passes it, with a template user code, to
 * ArApBaseBIll, which queries the amounts.
 */
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay
{
    /// <summary>
    /// 应付增债凭证
    /// </summary>
    public class APAddBill : ArApBaseBIll
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            // Added before the 220201 handler, so its 6711 line is registered first.
            TemplateOrder += ItemIndexBtypeProcess;
            TemplateOrder += ItemManuaSelectionProcess1;
        }
        /// <summary>
        /// 抛应付账款-往来单位
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            LineProcessByTotal(conf, "220201");
        }
        protected override void ItemIndexBtypeProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            LineProcessByTotalMoney(conf, "6711");
        }
    }
}
