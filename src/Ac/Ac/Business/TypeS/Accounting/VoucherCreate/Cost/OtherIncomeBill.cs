/*
 * Builds voucher rows for bills in Bill_FundIndex in three ordered steps. First come the account
 * rows for each account on the bill. Next comes one UserCode 1122 row for TotalMoney less
 * TotalInMoney. Last come the revenue rows from the detail accounts, with Direction set. None of
 * these steps turns off the Btype or currency checks, unlike the cost bills.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Cost
{
    public class OtherIncomeBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            TemplateOrder += this.ItemDetailAccountProcess;
            TemplateOrder += ItemIndexBtypeProcess;
            TemplateOrder += this.ItemDetailRevenueProcess;
        }

        protected override void ItemDetailAccountProcess()
        {
            //银行存款存支出账户和收入账户的科目是银行
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            var list = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);
            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, config, list, "Bill_FundIndex");
        }

        protected override void ItemIndexBtypeProcess()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            LineDefaultAtype line = new LineDefaultAtype()
            {
                UserCode = "1122",
                SqlText = "main.TotalMoney-main.TotalInMoney",
                NSqlText = "main.NTotalMoney-main.NTotalInMoney"
            };
            QueryUtilis.ProcessForOneTable(this, config, line,"Bill_FundIndex");
        }
        protected override void ItemDetailRevenueProcess()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction=true
            };
            var list = AtypeUtilis.DetailAccountForPay(voucherInfo);
            // Revenue rows go through the same cost fee processor that InStockFeeFtBill uses for
            // its fee rows.
            QueryUtilis.ItemDetailFeeProcessForCost(this, config, list);
        }
    }
}
