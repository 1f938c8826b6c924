/*
 * Builds voucher rows in two ordered steps. The first makes fee rows from the bill's detail
 * accounts. The second makes rows for the bill's several accounts, read through Bill_FeeIndex.
 * Only the second step sets Direction and skips the Btype check.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Cost
{
    /// <summary>
    /// 银行存取款，现金存取款单
    /// </summary>
    public class MoneyFeeBIll : BaseBill
    {
        protected override void TemplateRowSort()
        {
            TemplateOrder += this.ItemDetailFeeProcess;
            TemplateOrder += this.ItemDetailAccountProcess;
        }

        protected override void ItemDetailFeeProcess()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            var list = AtypeUtilis.DetailAccountForPay(voucherInfo);
            // Uses the same DetailAccountForPay lookup as the pay bills, but a processor written
            // for MoneyFeeBill.
            QueryUtilis.ItemDetailFeeProcessForMoneyFeeBill(this, config, list);
        }

        protected override void ItemDetailAccountProcess()
        {
            //银行存款存支出账户和收入账户的科目是银行
            LineConfig config = new LineConfig(true)
            {
                CheckBtype = false,
                CheckPtype = false,
                ValidQty=false,
                Direction=true,
            };
            var list = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);
            // Passing the table name is what ties this step to Bill_FeeIndex, and OtherIncomeBill
            // passes Bill_FundIndex to the same processor.
            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, config, list, "Bill_FeeIndex");
        }
    }
}
