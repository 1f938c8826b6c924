/*
 * Builds the voucher from Bill_SubcontractShareFeeIndex in three steps registered on
 * TemplateOrder. First come expense lines for the fee types that
 * AtypeUtilis.DetailExpensesTypeAtuo picks. Next come account lines from
 * AtypeUtilis.DetailAccountForMulAccount. Last comes a 220202 line for TotalMoney less
 * TotalInMoney. All three steps turn off product and quantity checks, and the last two set
 * Direction to true.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreate.Pay;
using System.Collections.Generic;
using Ac.Business.TypeS.Accounting.VoucherCreate;
using Ac.Model.Accounting.VoucherCreate;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreate.Produce
{
    /// <summary>
    /// 委外加工运费
    /// </summary>
    public class SubcontractingFeeBill : BaseBill
    {
        /// <summary>
        /// 模板行排序
        /// </summary>
        protected override void TemplateRowSort()
        {
            TemplateOrder += ItemDetailFeeProcess;
            TemplateOrder += ItemDetailAccountProcess;
            TemplateOrder += ItemManuaSelectionProcess1;
        }
        /// <summary>
        /// 分摊费用 
        /// </summary>
        protected override void ItemDetailFeeProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            List<LineConfig> aList = AtypeUtilis.DetailExpensesTypeAtuo(voucherInfo);
            QueryUtilis.ItemDetailSubcontractFeeProcessForCost(this, conf, aList);
        }
        protected override void ItemDetailAccountProcess()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            conf.Direction = true;
            var aList = AtypeUtilis.DetailAccountForMulAccount(voucherInfo);
            // The index table is passed by name, so the multi-account query reads
            // Bill_SubcontractShareFeeIndex.
            QueryUtilis.ItemDetailAccountProcessForMulAccount(this, conf, aList, "Bill_SubcontractShareFeeIndex");
        }
        /// <summary>
        /// 应付
        /// </summary>
        protected override void ItemManuaSelectionProcess1()
        {
            LineConfig conf = new LineConfig(true);
            conf.CheckPtype = false;
            conf.ValidQty = false;
            conf.Direction = true;
            // The 220202 amount is the difference of two index columns. For example, TotalMoney
            // 1000 and TotalInMoney 300 give 700, and the N-prefixed pair is subtracted the same
            // way.
            LineDefaultAtype pd = new LineDefaultAtype()
            {
                UserCode = "220202",
                SqlText = $"main.TotalMoney-main.TotalInMoney",
                NSqlText = $"main.NTotalMoney-main.NTotalInMoney"
            };   
            QueryUtilis.ProcessForOneTable(this, conf, pd, "Bill_SubcontractShareFeeIndex");
        }
    }
}
