/*
 * Cost carry-forward handler for points exchange bills; it registers two entry rules, and each
 * pairs a debit side with a credit of the negated detail cost total.
 */
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Model.Accounting.VoucherCreate;
using System.Collections.Generic;
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;

namespace Ac.Business.TypeS.Accounting.VoucherCreateCost.Vip
{
    /// <summary>
    /// 积分兑换
    /// </summary>
    public class PointExchangeBill : BaseCostBill
    {
        protected override void TemplateRowSort()
        {
            // TemplateOrder handlers run in the order they are added, so the manual-selection rule
            // comes before the stock-type rule.
            TemplateOrder += ItemManuaSelectionProcess1;
            TemplateOrder += ItemPtypeStockAtuoProcess;
        }

        #region  长款手动选择分录的处理规则   
        protected override void ItemManuaSelectionProcess1()
        {
            // 会员积分兑换
            // 1)手动设置  借)  
            LineConfig debitConfig = new LineConfig(true) { };
            // 2) 固定科目    贷)
            LineDbConfig creditConfig = new LineDbConfig()
            {
                UserCode = "6601",
                SqlText = "-detail.CostTotal"  //销售成本
            };
            // The credit is tied to user code 6601, and its amount is the negated CostTotal of the
            // detail rows.
            QueryUtilis.ProcessForTowTable(this, debitConfig, creditConfig);
        }
        #endregion

        #region  长款分类判断的处理规则
        // 借) 自动取“ptypestocktype.accountitemid”对应科目
        protected override void ItemPtypeStockAtuoProcess()
        {
            LineConfig debitConfig = new LineConfig(true) { };
            debitConfig.Direction = true;
            // One debit account for each distinct stock account found for this bill type and
            // period, with service products left out.
            List<LineConfig> debitConfigs = AtypeUtilis.PtypeStockAtuo(this);
            LineDbConfig creditConfig = new LineDbConfig()
            {
                SqlText = " -detail.CostTotal"   //销售成本
            };
            QueryUtilis.ItemPtypeStockAtuoProcess(this,1, debitConfig, debitConfigs, creditConfig);
        }
        #endregion
    }
}
