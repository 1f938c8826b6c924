/*
 * Sets up the five voucher rows of the sales outbound bill, all tied to the Bill_SaleIndex header.
 * TemplateRowSort registers, in that order, a bill total row on code 1122, a per-detail account
 * row, a PreferenceMoney row, a revenue row over Bill_SaleBill detail lines and a TaxMoney row.
 * Each row method fills a LineConfig plus either a LineDefaultAtype (with a fixed user code and
 * SQL column expressions) or an account list with a LineDbConfig. It then passes them, with this
 * bill, to a QueryUtilis routine.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale
{
    /// <summary>
    /// 销售出库单
    /// </summary>
    public class SaleOutStockBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //单据科目
            TemplateOrder += ItemIndexBtypeProcess;

            // Per-detail account row, placed between the bill total and PreferenceMoney rows.
            TemplateOrder += ItemDetailAccountProcess;

            //手选科目行1-收取金额
            TemplateOrder += ItemManuaSelectionProcess2;

            //销售出库单明细科目核算行
            TemplateOrder += ItemPtypeRevenueAtuoProcess;

            //手选科目行1-增值税
            TemplateOrder += ItemManuaSelectionProcess1;

        }


        #region [单据公共科目 行名最后2字]

        protected override void ItemIndexBtypeProcess()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };

            // The amount is TotalMoney minus PreferenceMoney minus TotalInMoney, e.g. 500 − 10 −
            // 200 = 290; NSqlText repeats this on the N columns.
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
        protected override void ItemPtypeRevenueAtuoProcess()
        {
            // Direction is set on this revenue row and the tax row only; SaleBackBill reverses
            // every row's setting.
            var configModel = new LineConfig(true)
            {
                Direction = true
            };

            // The detail table here is Bill_SaleBill, used for both the account lookup and
            // detailTableName, not a table named after this class.
            var atypeRecenueList = AtypeUtilis.PtypeRevenueAtuo(voucherInfo, "Bill_SaleBill");

            var dbModel = new LineDbConfig()
            {
                mainTableName = "Bill_SaleIndex",
                detailTableName = "Bill_SaleBill",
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

        #endregion
    }
}
