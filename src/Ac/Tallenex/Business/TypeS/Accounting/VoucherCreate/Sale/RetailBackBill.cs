/*
 * Sets up the four voucher rows of the retail return bill, all tied to the Bill_RetailIndex
 * header. TemplateRowSort registers, in that order, a revenue row over Bill_RetailBackBill detail
 * lines, a TaxMoney row, a per-detail account row and a PreferenceMoney row. Each row method
 * passes this bill, a LineConfig and its account source to QueryUtilis. Every row here sets
 * Direction exactly where the matching row of RetailBill leaves it unset, and the reverse.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Sale
{
    /// <summary>
    /// 零售退单
    /// </summary>
    public class RetailBackBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //明细科目行
            TemplateOrder += ItemPtypeRevenueAtuoProcess;

            TemplateOrder += ItemManuaSelectionProcess1;

            TemplateOrder += ItemDetailAccountProcess;

            //手选科目行1-收取金额
            TemplateOrder += ItemManuaSelectionProcess2;
        }
        protected override void ItemDetailAccountProcess()
        {
            // Direction is set here and on the PreferenceMoney row, while the revenue and tax rows
            // keep its default.
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false,
                Direction = true
            };

            var detailAccountList = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);

            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, configModel, detailAccountList, "Bill_RetailIndex");
        }
        protected override void ItemManuaSelectionProcess2()
        {
            //权限配置
            var configModel=new LineConfig(true)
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

            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_RetailIndex");
        }
        protected override void ItemManuaSelectionProcess1()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };

            // Fixed user code 22210105 on the header's TaxMoney, the same code and column
            // RetailBill uses.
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
            // No flag is changed, so this revenue row keeps every LineConfig default, CheckPtype
            // and ValidQty included.
            var configModel=new LineConfig(true);
            // The product accounts are fetched for Bill_RetailBackBill, the same name given as
            // detailTableName below.
            var atypeRecenueList = AtypeUtilis.PtypeRevenueAtuo(voucherInfo, "Bill_RetailBackBill");

            var dbModel = new LineDbConfig()
            {
                mainTableName = "Bill_RetailIndex",
                detailTableName = "Bill_RetailBackBill",
                SqlText = "DiscountTotal",
                NSqlText = "NDiscountTotal"
            };
            QueryUtilis.ItemPtypeRevenueAtuoProcess(this, configModel, atypeRecenueList,dbModel);
        }
    }
}
