/*
 * Registers the 6301 handler before the 1122 handler, the reverse of ArAddBill's order. The
 * amounts come from LineProcessByTotalMoney and LineProcessByTotal respectively.
 */
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay
{
    /// <summary>
    /// 应收减项
    /// </summary>
    public class ArReduceBill : ArApBaseBIll
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemManuaSelectionProcess1;
            TemplateOrder += ItemIndexBtypeProcess;
        }
        /// <summary>
        /// 抛营业收入
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;

            // LineProcessByTotalMoney copies Aid and Direction from the 6301 template onto conf
            // before it queries.
            LineProcessByTotalMoney(conf, "6301");
        }
        protected override void ItemIndexBtypeProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            conf.Direction = true;
            LineProcessByTotal(conf, "1122");
        }
    }
}
