/*
 * Bank reconciliation query-condition page; Initialize only runs the base setup and adds nothing
 * to the page context.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Web.Core;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 出纳银行勾对账-查询对象
    /// </summary>
    public class CashierBankReconciliationCheckCondition : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
