/*
 * Page class for the bill detail view of sales billing statistics; its Initialize override does
 * nothing beyond calling the base Page implementation.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Config;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    public class SalesBillingStatisticsBillDetail:Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
