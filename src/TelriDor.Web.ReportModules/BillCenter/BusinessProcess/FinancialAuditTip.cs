/*
 * Page subclass for the financial audit process, whose initialization only runs the base
 * Page.Initialize.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessProcess
{
    /// <summary>
    /// 财务审核流程页面
    /// </summary>
    public class FinancialAuditTip : Page
    {
        /// <summary>
        /// 初始化调用
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
