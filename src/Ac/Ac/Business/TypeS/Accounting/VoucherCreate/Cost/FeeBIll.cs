/*
 * Each step is a delegate added to TemplateOrder. Each one builds a LineConfig and passes it, with
 * an account list or a fixed account line, to a QueryUtilis helper that adds voucher lines. The
 * fee step leaves Direction at its default. The account and payable steps set Direction to true
 * and read amounts from Bill_FundIndex, so their lines sit on the side opposite the fee lines.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Cost
{
    /// <summary>
    /// Builds an expense voucher: fee lines, then the paying accounts, then any unpaid part to
    /// 220201.
    /// </summary>
    public class FeeBIll : BaseBill
    {
        protected override void TemplateRowSort()
        {
            // The order of the += calls is the order in which the line groups are added to the
            // voucher.
            TemplateOrder += this.ItemDetailFeeProcess;
            TemplateOrder += this.ItemDetailAccountProcess;
            TemplateOrder += ItemManuaSelectionProcess1;
        }

        protected override void ItemDetailFeeProcess()
        {
            // Item and quantity checks are off, since fee lines carry no item.
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false
                ,ValidQty = false
            };
            var list = AtypeUtilis.DetailAccountForPay(voucherInfo);
            QueryUtilis.ItemDetailFeeProcessForCost(this, config, list);
        }

        protected override void ItemDetailAccountProcess()
        {
            //这里需要注意，现金银行支出账户和收入账户的科目是现金或银行，如果我们这里使用ItemManuaSelectionProcess，则会将科目删除，仅保留应收应付科目
            //而ItemManuaSelectionProcess会处理应收应付科目
            //银行存款存支出账户和收入账户的科目是银行
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false
            ,
                ValidQty = false
            ,
                Direction = true,
            };
            // The list comes from DetailAccountForMulAccount, so a bill that pays from several
            // accounts can give several lines.
            var list = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);
            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, config, list, "Bill_FundIndex");
        }
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction=true
            };
            // Only the part not paid from the accounts is left payable; e.g. TotalMoney 500 and
            // TotalInMoney 300 leave 200 on 220201.
            LineDefaultAtype line = new LineDefaultAtype()
            {
                UserCode = "220201"
                ,
                SqlText = "main.TotalMoney-main.TotalInMoney"
                ,
                NSqlText = "main.NTotalMoney-main.NTotalInMoney"
            };
            // The amount comes from the bill's main row in Bill_FundIndex, so a bill paid in full
            // adds a zero amount to 220201.
            QueryUtilis.ProcessForOneTable(this, config, line, "Bill_FundIndex");
        }
    }
}
