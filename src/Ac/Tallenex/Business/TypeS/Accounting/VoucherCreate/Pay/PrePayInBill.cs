/*
 * Registers two kinds of lines. The account lines come first, for the accounts that
 * AtypeUtilis.DetailAccountForPay picks for the voucher. A 2203 line follows, read from the money
 * columns of Bill_ARAPIndex through QueryUtilis.ProcessForOneTable.
 */
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay
{
    /// <summary>
    /// 预收冲应收
    /// </summary>
    public class PrePayInBill : BaseBill
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemDetailAccountProcess;
            TemplateOrder += ItemManuaSelectionProcess1;
        }
        protected override void ItemDetailAccountProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            var aList = AtypeUtilis.DetailAccountForPay(voucherInfo);
            QueryUtilis.ItemDetailAccountProcessForPay(this, conf, aList);
        }
        /// <summary>
        /// 抛预收账款-往来单位
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            // In this class only the 2203 line sets Direction to true.
            conf.Direction = true;
            // SqlText gives the expression for the amount and NSqlText gives its N-prefixed
            // counterpart. Both are read from the main alias of Bill_ARAPIndex.
            LineDefaultAtype pd = new LineDefaultAtype()
            {
                UserCode = "2203",
                NSqlText = $"main.NTotalMoney",
                SqlText = $"main.TotalMoney"
            };
            QueryUtilis.ProcessForOneTable(this, conf, pd, "Bill_ARAPIndex");
        }
    }
}
