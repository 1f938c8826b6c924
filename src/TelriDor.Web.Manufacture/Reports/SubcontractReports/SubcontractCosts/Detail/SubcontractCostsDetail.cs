using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractCosts.Detail
{
    /// <summary>
    /// Detail page of the subcontract cost report; it only runs the base page setup.
    /// </summary>
    public class SubcontractCostsDetail : Page
    {
        public override void Initialize()
        {
            base.Initialize();

        }
    }
    public class SubcontractCostsDetailDataProvider
    {

    }
    public class SubcontractCostsDetailPageParams
    {

    }
}
