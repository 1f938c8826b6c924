/*
 * Builds voucher rows for bills in Bill_ARAPIndex in three ordered steps. First come rows for the
 * bill's detail accounts. Then comes a UserCode 6301 row for PreferenceMoney. Last comes a
 * UserCode 1122 row for TotalMoney plus PreferenceMoney, with Direction set. The last row's amount
 * therefore includes the PreferenceMoney that the second row books on its own.
 */
using Ac.Business;
using Ac.Model.Accounting.VoucherCreate;
using Models;
using Tallenex.Business.TypeS.Accounting.VoucherCreate;

namespace Ac.Business.TypeS.Accounting.VoucherCreate.Pay
{
    public class PayInBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            TemplateOrder += this.ItemDetailAccountProcess;
            TemplateOrder += this.ItemManuaSelectionProcess1;
            TemplateOrder += this.ItemIndexBtypeProcess;
        }
        protected override void ItemDetailAccountProcess()
        {
            //说明：凭证的造单，可配置的，自动生成明细科目相关的行分录
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            var list = AtypeUtilis.DetailAccountForPay(voucherInfo);
            // Uses the pay variant of the detail-account processor. PayOutBill calls the same
            // processor with Direction set, but here Direction is left unset.
            QueryUtilis.ItemDetailAccountProcessForPay(this, config, list);
        }
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };
            LineDefaultAtype line = new LineDefaultAtype()
            {
                UserCode = "6301"
                ,
                NSqlText = "main.NPreferenceMoney",
                SqlText = "main.PreferenceMoney"
            };
            // Reads PreferenceMoney straight from the index row of each bill, so it needs no
            // detail table.
            QueryUtilis.ProcessForOneTable(this, config, line,"Bill_ARAPIndex");
        }
        protected override void ItemIndexBtypeProcess()
        {
            LineConfig config = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction=true
            };
            LineDefaultAtype line = new LineDefaultAtype()
            {
                UserCode = "1122",
                NSqlText = "main.NTotalMoney + main.NPreferenceMoney",
                SqlText = "main.TotalMoney + main.PreferenceMoney"
            };
            QueryUtilis.ProcessForOneTable(this, config, line,"Bill_ARAPIndex");
        }
    }
}
