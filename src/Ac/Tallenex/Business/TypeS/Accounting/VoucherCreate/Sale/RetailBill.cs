/*
 * Sets up the four voucher rows of the retail bill, all tied to the Bill_RetailIndex header.
 * TemplateRowSort registers, in that order, a per-detail account row, a PreferenceMoney row, a
 * revenue row over Bill_RetailBill detail lines and a TaxMoney row. Each row method passes this
 * bill, a LineConfig and its account source to a QueryUtilis routine. Only the revenue and tax
 * rows set Direction.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale
{
    /// <summary>
    /// 零售单
    /// </summary>
    public class RetailBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //明细科目行
            TemplateOrder += ItemDetailAccountProcess;

            //手选科目行1-收取金额
            TemplateOrder += ItemManuaSelectionProcess2;

            //核算科目行2
            TemplateOrder += ItemPtypeRevenueAtuoProcess;

            //手选科目行1-增值税
            TemplateOrder += ItemManuaSelectionProcess1;

        }
        protected override void ItemDetailAccountProcess()
        {
            // Only CheckPtype and ValidQty are switched off; Direction keeps its default on this
            // row.
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false

            };

            var detailAccountList = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);

            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, configModel, detailAccountList, "Bill_RetailIndex");
        }
        protected override void ItemManuaSelectionProcess2()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };

            // Fixed user code 6711 on the header's PreferenceMoney.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "6711",
                SqlText = "main.PreferenceMoney",
                NSqlText = "main.NPreferenceMoney"
            };

            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_RetailIndex");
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

            // User code 22210105 on main.TaxMoney, with the N column for NSqlText.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "22210105",
                SqlText = "main.TaxMoney",
                NSqlText = "main.NTaxMoney"
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_RetailIndex");
        }
        protected override void ItemPtypeRevenueAtuoProcess()
        {
            // Only Direction is set, so CheckPtype and ValidQty keep their defaults on this
            // revenue row, unlike the other three rows.
            var configModel = new LineConfig(true)
            {
                Direction = true
            };

            // The account lookup and detailTableName below both use Bill_RetailBill, the detail
            // table paired with Bill_RetailIndex.
            var atypeRecenueList = AtypeUtilis.PtypeRevenueAtuo(voucherInfo, "Bill_RetailBill");

            var dbModel = new LineDbConfig()
            {
                mainTableName = "Bill_RetailIndex",
                detailTableName = "Bill_RetailBill",
                SqlText = "DiscountTotal",
                NSqlText = "NDiscountTotal"
            };
            QueryUtilis.ItemPtypeRevenueAtuoProcess(this, configModel, atypeRecenueList, dbModel);
        }
    }
}
