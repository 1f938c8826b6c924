/*
 * Tree-view page of the bill index statistics report; its Initialize only calls the base setup and
 * registers nothing else.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportTree
{
    public class BillIndexStatReportTree : Page
    {

        #region Override Methods

        public override void Initialize()
        {
            base.Initialize();

        }
        #endregion
    }
}
