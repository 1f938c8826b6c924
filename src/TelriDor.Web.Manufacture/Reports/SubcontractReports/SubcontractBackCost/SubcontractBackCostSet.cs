using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractBackCost
{
    /// <summary>
    /// 委外退货成本设置单
    /// </summary>
    public class SubcontractBackCostSet : Page
    {
        /// <summary>
        /// Page for the subcontract return cost setting; only the base page setup runs here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
