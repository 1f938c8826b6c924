/*
 * Sets up the five voucher rows of the sales return bill, all tied to the Bill_SaleIndex header.
 * TemplateRowSort registers, in that order, a revenue row over Bill_SaleBackBill detail lines, a
 * TaxMoney row, a bill total row on code 1122, a per-detail account row and a PreferenceMoney row.
 * Each row method passes this bill, a LineConfig and its account source to a QueryUtilis routine.
 * Every row's Direction setting is the reverse of the matching row in SaleOutStockBill: it is set
 * on the total, per-detail and PreferenceMoney rows and unset on the revenue and tax rows.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale
{
    /// <summary>
    /// 销售退单
    /// </summary>
    public class SaleBackBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //销售退货单明细科目行
            TemplateOrder += ItemPtypeRevenueAtuoProcess;

            //手选科目确认行1
            TemplateOrder += ItemManuaSelectionProcess1;

            //单据科目
            TemplateOrder += ItemIndexBtypeProcess;

            TemplateOrder += ItemDetailAccountProcess;

            //手选科目确认行2
            TemplateOrder += ItemManuaSelectionProcess2;
        }

        protected override void ItemIndexBtypeProcess()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };

            // The amount is TotalMoney minus PreferenceMoney minus TotalInMoney, e.g. 800 − 20 −
            // 100 = 680; the spaces inside the expression do not change the SQL.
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
            var configModel =new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction = true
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
                ValidQty = false,
                Direction = true
            };

            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "6711",
                SqlText = "main.PreferenceMoney",
                NSqlText = "main.NPreferenceMoney"
            };

            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SaleIndex");
        }

        protected override void ItemPtypeRevenueAtuoProcess()
        {
            // No flag is changed, so this revenue row keeps every LineConfig default.
            var configModel = new LineConfig(true);

            // Accounts are fetched for Bill_SaleBackBill, matching detailTableName below; the
            // amount columns carry the detail. prefix for that table.
            var atypeRecenueList = AtypeUtilis.PtypeRevenueAtuo(voucherInfo, "Bill_SaleBackBill");

            var dbModel = new LineDbConfig
            {
                mainTableName = "Bill_SaleIndex",
                detailTableName = "Bill_SaleBackBill",
                SqlText = "detail.DiscountTotal",
                NSqlText = "detail.NDiscountTotal"
            };
            QueryUtilis.ItemPtypeRevenueAtuoProcess(this, configModel, atypeRecenueList, dbModel);
        }

        protected override void ItemManuaSelectionProcess1()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };

            // User code 22210105 on main.TaxMoney, the same code the other sale bills use for
            // their tax row.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "22210105",
                SqlText = "main.TaxMoney",
                NSqlText = "main.NTaxMoney"
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SaleIndex");
        }
    }
}
