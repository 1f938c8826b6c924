/*
 * Uses the reverse of PrePayInBill's order. The 112301 line read from the money columns of
 * Bill_ARAPIndex is registered first, and the account lines picked by
 * AtypeUtilis.DetailAccountForPay follow.
 */
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay
{
    /// <summary>
    /// 预付冲应付
    /// </summary>
    public class PrePayOutBill : BaseBill
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemManuaSelectionProcess1;
            TemplateOrder += ItemDetailAccountProcess;
        }
        protected override void ItemDetailAccountProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            // Here Direction is forced on the account lines rather than on the 112301 line, the
            // reverse of PrePayInBill.
            conf.Direction = true;
            var aList = AtypeUtilis.DetailAccountForPay(voucherInfo);
            QueryUtilis.ItemDetailAccountProcessForPay(this, conf, aList);
        }
        /// <summary>
        /// 抛预付账款-往来单位
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            // The amounts come straight from main.TotalMoney and main.NTotalMoney of
            // Bill_ARAPIndex through QueryUtilis.ProcessForOneTable.
            LineDefaultAtype pd = new LineDefaultAtype()
            {
                UserCode = "112301",
                NSqlText = $"main.NTotalMoney",
                SqlText = $"main.TotalMoney"
            };
            QueryUtilis.ProcessForOneTable(this, conf, pd, "Bill_ARAPIndex");
        }
    }
}
