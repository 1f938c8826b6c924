/*
 * Builds the voucher for this receive bill from five template rows: input tax, the per-line
 * processing fee, the multi-account detail, the discount and the payable. Amounts are read from
 * Bill_SubcontractIndex, and the fee row also reads the product detail table. The tax row and the
 * fee row keep the default Direction, while the other three set it. TemplateRowSort fixes the
 * order in which these rows are added.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce
{
    /// <summary>
    /// 委外收回(入库单)
    /// </summary>
    public class SubcontractReceiveBill : BaseBill
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            // Each handler is added to TemplateOrder, so the rows run in this order: tax, fee,
            // account detail, discount, payable. Their lines land on the voucher in the same
            // sequence.
            TemplateOrder += ItemManuaSelectionProcess1;
            TemplateOrder += ItemManuaSelectionProcess2;
            TemplateOrder += ItemDetailAccountProcess;
            TemplateOrder += ItemManuaSelectionProcess3;
            TemplateOrder += ItemIndexBtypeProcess;
        }
        /// <summary>
        /// 抛进项税额
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            // Goods and quantity are off because the tax amount is a header figure. There is no
            // detail table here to group by pid.
            conf.ValidQty = false;
            LineDefaultAtype pd = new LineDefaultAtype()
            {
                UserCode = "22210101",
                SqlText = $"main.TaxMoney",
                NSqlText = $"main.NTaxMoney"
            };
            QueryUtilis.ProcessForOneTable(this, conf, pd, "Bill_SubcontractIndex");
        }
        /// <summary>
        /// 计入成本
        /// </summary>
        protected override void ItemManuaSelectionProcess2()
        {
            // This config keeps every dimension flag at its constructor default. When the template
            // line also enables goods or quantity, the fee can be split per pid and carry a summed
            // qty.
            LineConfig conf = new LineConfig(true);
            LineDbConfig pd = new LineDbConfig()
            {
                UserCode = "140802",
                mainTableName = "Bill_SubcontractIndex",
                detailTableName = "Bill_SubcontractReceiveBill_Product",
                SqlText = $"detail.TotalFee",
                NSqlText = $"detail.NTotalFee"
            };
            QueryUtilis.ProcessForTowTable(this, conf, pd);
        }
        /// <summary>
        /// 应付(备注多条)
        /// </summary>
        protected override void ItemDetailAccountProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            // The account detail, discount and payable rows all set Direction, which puts them on
            // the opposite side from the tax and fee rows.
            conf.Direction = true;
            var aList = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);
            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, conf, aList, "Bill_SubcontractIndex");
        }
        /// <summary>
        /// This handler does not override a base member. It runs only because TemplateRowSort adds
        /// it to TemplateOrder.
        /// </summary>
        protected void ItemManuaSelectionProcess3()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            conf.Direction = true;
            LineDefaultAtype pd = new LineDefaultAtype()
            {
                UserCode = "6603",
                SqlText = $"main.PreferenceMoney",
                NSqlText = $"main.NPreferenceMoney"
            };
            QueryUtilis.ProcessForOneTable(this, conf, pd, "Bill_SubcontractIndex");
        }
        protected override void ItemIndexBtypeProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            conf.Direction = true;
            // The payable is total minus discount minus the amount already paid in. For example,
            // 1000 - 50 - 200 gives a 220202 line of 750.
            LineDefaultAtype pd = new LineDefaultAtype()
            {
                UserCode = "220202",
                SqlText = $"main.TotalMoney-main.PreferenceMoney-main.TotalInMoney",
                NSqlText = $"main.NTotalMoney-main.NPreferenceMoney-main.NTotalInMoney"
            };
            QueryUtilis.ProcessForOneTable(this, conf, pd, "Bill_SubcontractIndex");
        }
    }
}
