/*
 * Sets up the five voucher rows of the sales exchange bill, all tied to the Bill_SaleIndex header.
 * TemplateRowSort registers, in that order, a bill total row on code 1122, a per-detail account
 * row, a PreferenceMoney row, a TaxMoney row and a revenue row over Bill_SaleGoodsExchangeBill
 * detail lines. Each row method passes this bill, a LineConfig and its account source to a
 * QueryUtilis routine; only the tax and revenue rows set Direction. The revenue amount is signed
 * per detail line by its InOrOut flag.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale
{
    /// <summary>
    /// 销售换货单
    /// </summary>
    public class SaleGoodsExchangeBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //明细科目行2
            TemplateOrder += ItemIndexBtypeProcess;

            TemplateOrder += ItemDetailAccountProcess;

            //手选科目行1-收取金额
            TemplateOrder += ItemManuaSelectionProcess2;

            //手选科目行1-增值税
            TemplateOrder += ItemManuaSelectionProcess1;

            //核算科目行1
            TemplateOrder += ItemPtypeRevenueAtuoProcess;
        }
        protected override void ItemIndexBtypeProcess()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false

            };

            // The amount is TotalMoney minus PreferenceMoney minus TotalInMoney, e.g. 1200 − 0 −
            // 500 = 700.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "1122",
                SqlText = "main.TotalMoney- main.PreferenceMoney-main.TotalInMoney",
                NSqlText = "main.NTotalMoney- main.NPreferenceMoney-main.NTotalInMoney "
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SaleIndex");
        }

        protected override void ItemDetailAccountProcess()
        {
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false

            };

            var detailAccountList = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);

            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, configModel, detailAccountList, "Bill_SaleIndex");
        }

        protected override void ItemManuaSelectionProcess2()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false

            };

            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "6711",
                SqlText = "main.PreferenceMoney",
                NSqlText = "main.NPreferenceMoney"
            };

            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SaleIndex");
        }

        protected override void ItemManuaSelectionProcess1()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };

            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "22210105",
                SqlText = "main.TaxMoney",
                NSqlText = "main.NTaxMoney"
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SaleIndex");
        }

        protected override void ItemPtypeRevenueAtuoProcess()
        {
            // Only Direction is set, leaving CheckPtype and ValidQty at their defaults.
            var configModel = new LineConfig(true)
            {
                Direction = true
            };

            // Accounts are fetched for Bill_SaleGoodsExchangeBill, the same name as
            // detailTableName below.
            var atypeRecenueList = AtypeUtilis.PtypeRevenueAtuo(voucherInfo, "Bill_SaleGoodsExchangeBill");

            // Each detail line adds DiscountTotal when InOrOut is 1 and subtracts it when InOrOut
            // is 0, e.g. lines (1, 300) and (0, 120) give 300 and −120. With no ELSE branch, any
            // other InOrOut value yields SQL NULL. NSqlText applies the same rule to
            // NDiscountTotal.
            var dbModel = new LineDbConfig()
            {
                mainTableName = "Bill_SaleIndex",
                detailTableName = "Bill_SaleGoodsExchangeBill",
                SqlText = "case detail.InOrOut when 1 then detail.DiscountTotal when 0 then -detail.DiscountTotal END",
                NSqlText = "case detail.InOrOut when 1 then detail.NDiscountTotal when 0 then -detail.NDiscountTotal END",
            };
            QueryUtilis.ItemPtypeRevenueAtuoProcess(this, configModel, atypeRecenueList, dbModel);
        }

    }
}
