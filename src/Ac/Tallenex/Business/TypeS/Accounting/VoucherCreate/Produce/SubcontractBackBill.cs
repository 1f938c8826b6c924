/*
 * Sets up the five voucher rows of the subcontract return bill. TemplateRowSort registers them on
 * TemplateOrder in a fixed order: a per-detail account row, a PreferenceMoney row, a bill total
 * row, a TaxMoney row and a fee row. Each row method fills a LineConfig plus an account source and
 * passes them, with this bill, to a QueryUtilis routine. The first four rows read the
 * Bill_SubcontractIndex header, while the fee row also names the Bill_SubcontractBackBill_Product
 * detail table.
 */
using Flee.PublicTypes;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce
{
    /// <summary>
    /// 加工退单
    /// </summary>
    public class SubcontractBackBill : BaseBill
    {
        protected override void TemplateRowSort()
        {
            //明细科目行
            TemplateOrder += ItemDetailAccountProcess;

            //手选科目行1-付款金额
            TemplateOrder += ItemManuaSelectionProcess1;

            //单据科目
            TemplateOrder += ItemIndexBtypeProcess;

            //手选科目行1-增值税
            TemplateOrder += ItemManuaSelectionProcess2;

            //手选科目行1-加工费用
            TemplateOrder += ItemManuaSelectionProcess3;
        }
        protected override void ItemDetailAccountProcess()
        {
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };

            var detailAccountList = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);

            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, configModel, detailAccountList, "Bill_SubcontractIndex");
        }
        protected override void ItemManuaSelectionProcess1()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };

            // Fixed user code 6603 on the header's PreferenceMoney, with NSqlText carrying the
            // same column under its N name.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "6603",
                SqlText = "main.PreferenceMoney",
                NSqlText = "main.NPreferenceMoney"
            };

            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SubcontractIndex");
        }
        protected override void ItemIndexBtypeProcess()
        {
            //权限配置
            var configModel = new LineConfig(true)
            {
                CheckPtype = false,
                ValidQty = false
            };

            // The amount is TotalMoney minus PreferenceMoney minus TotalInMoney, e.g. 1000 − 50 −
            // 300 = 650; NSqlText repeats the subtraction on the N columns.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "220202",
                SqlText = "main.TotalMoney-main.PreferenceMoney-main.TotalInMoney",
                NSqlText = "main.NTotalMoney-main.NPreferenceMoney-main.NTotalInMoney"
            };

            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SubcontractIndex");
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

            // Direction is set on this tax row and on the fee row, but not on the first three
            // rows.
            var defaultAtype = new LineDefaultAtype
            {
                UserCode = "22210101",
                SqlText = "main.TaxMoney",
                NSqlText = "main.NTaxMoney"
            };
            QueryUtilis.ProcessForOneTable(this, configModel, defaultAtype, "Bill_SubcontractIndex");
        }

        /// <summary>
        /// 行[1802]明细加工费用
        /// </summary>
        protected void ItemManuaSelectionProcess3()
        {
            // Declared without override, so it is this class's own method and runs only because
            // TemplateRowSort registers it. Its LineConfig sets only Direction, leaving CheckPtype
            // and ValidQty at their defaults, unlike every other row here.
            var configModel = new LineConfig(true)
            {
                Direction = true
            };
            var defaultAtype = new LineDbConfig
            {
                UserCode = "140802",
                mainTableName = "Bill_SubcontractIndex",
                detailTableName = "Bill_SubcontractBackBill_Product",
                SqlText = "detail.TotalFee",
                NSqlText = "detail.NTotalFee"
            };
            // ProcessForTowTable takes the user code and both table names from the one
            // LineDbConfig; the last argument is null.
            QueryUtilis.ProcessForTowTable(this, configModel, defaultAtype, null);
        }
    }
}
