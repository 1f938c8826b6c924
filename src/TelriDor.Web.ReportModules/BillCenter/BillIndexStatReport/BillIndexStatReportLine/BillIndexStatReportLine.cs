/*
 * Line-view page of the bill index statistics report; Initialize only calls the base Page setup,
 * so it registers no data source or context values.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportLine
{
    /// <summary>
    /// 单据指数统计表
    /// </summary>
    public class BillIndexStatReportLine : Page
    {
        #region Override Methods

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion
    }
}
