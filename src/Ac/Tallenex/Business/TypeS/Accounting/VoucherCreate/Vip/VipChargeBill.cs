/*
 * Sets up four voucher rows for the charge bill, all on the Bill_VIPChargeIndex header. In order,
 * these are a per-detail account row, a PreferenceMoney row on code 6603, a bill total row on code
 * 1122 and a TotalMoney row on code 2203. Every row switches ValidCurrency off, no row supplies
 * NSqlText, and only the last row sets Direction.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Vip
{
    /// <summary>
    /// 续费单
    /// </summary>
    public class VipChargeBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //明细科目行
            TemplateOrder += ItemDetailAccountProcess;

            //手选科目行1-贷-续费金额
            TemplateOrder += ItemManuaSelectionProcess1;

            //单据科目行
            TemplateOrder += ItemIndexBtypeProcess;

            //手选科目行1-借-实收金额
            TemplateOrder += ItemManuaSelectionProcess2;
        }
        protected override void ItemDetailAccountProcess()
        {
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false

            };

            // ValidCurrency is off here too, unlike the sale bills whose per-detail rows keep it.
            var detailAccountList = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);

            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, configModel, detailAccountList, "Bill_VIPChargeIndex");
        }
        protected override void ItemManuaSelectionProcess1()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false
                 
            };

            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "6603",
                SqlText = "main.PreferenceMoney"
            };

            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_VIPChargeIndex");
        }
        protected override void ItemIndexBtypeProcess()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false

            };

            // The amount is TotalMoney minus PreferenceMoney minus TotalInMoney, e.g. 300 − 30 − 0
            // = 270.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "1122",
                SqlText = "main.TotalMoney- main.PreferenceMoney-main.TotalInMoney"
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_VIPChargeIndex");
        }
        protected override void ItemManuaSelectionProcess2()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                ValidCurrency = false,
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };

            // The full TotalMoney is used here with no deduction, so with the numbers above this
            // row takes 300 while the 1122 row takes 270 and the 6603 row takes 30.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "2203",
                SqlText = "main.TotalMoney"
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_VIPChargeIndex");
        }

    }
}
