/*
 * Detail page of the bill index statistics report; Initialize only runs the base page setup and
 * adds nothing.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportDetail
{
    /// <summary>
    /// 单据指数统计明细
    /// </summary>
    public class BillIndexStatReportDetail : Page
    {
        #region Override Methods

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion
    }
}
